/*
 * Filter choice stored locally, keyed by its parent type and id, with selection, deselection and
 * sync flags.
 */
using System;

namespace Norritor.PPM.Mobile.Shared.Models
{
    public class Filter
    {
        private string primaryKey = string.Empty;

        /// <summary>
        /// Always computed, for example ParentType "Market" and ParentId 3 give "Market-3". Two
        /// filters with the same type and id share one key value, and the setter does not change
        /// what the getter returns.
        /// </summary>
        [SQLite.PrimaryKey]
        public string PrimaryKey
        {
            get { return $"{this.ParentType}-{ParentId.ToString()}"; }
            set { this.primaryKey = value; }
        }
        public int ParentId { get; set; }
        public string ParentType { get; set; } = string.Empty;
        public string Name { get; set; }
        public bool IsSelected { get; set; }
        public bool IsDeSelected { get; set; }
        public bool IsSynced { get; set; }
        public DateTime ModifiedOn { get; set; }
    }
}
