/*
 * Favourite entry stored locally under a key built from its parent type and id.
 */
using System;

namespace Norritor.PPM.Mobile.Shared.Models
{
    public class Favourite
    {
        public int ParentId { get; set; }
        public string ParentType { get; set; } = string.Empty;
        public string Name { get; set; }
        public bool IsSynced { get; set; }
        public DateTime ModifiedOn { get; set; }

        private string primaryKey = string.Empty;

        /// <summary>
        /// The getter always builds ParentType-ParentId, so ParentType "Product" with ParentId 12
        /// gives "Product-12". Values passed to the setter are kept in primaryKey but do not change
        /// what the getter returns.
        /// </summary>
        [SQLite.PrimaryKey]
        public string PrimaryKey
        {
            get { return $"{this.ParentType}-{ParentId.ToString()}"; }
            set { this.primaryKey = value; }
        }

    }
}
