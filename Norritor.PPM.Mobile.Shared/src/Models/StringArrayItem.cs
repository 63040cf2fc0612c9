/*
 * Stores one entry of a text list owned by another record, identified by parent type, parent id
 * and its position Key.
 */
using System;
using SQLite;

namespace Norritor.PPM.Mobile.Shared.Models
{
    public class StringArrayItem
    {
        private string primaryKey = string.Empty;

        [PrimaryKey]
        public string PrimaryKey
        {
            // The key is built on each read. For example, ParentType "A", ParentId 5 and Key 2
            // give "A-5-2".
            get { return ParentType + "-" + ParentId + "-" + Key; }
            set { primaryKey = value; }
        }

        public string ParentType { get; set; } = string.Empty;
        public int ParentId { get; set; }
        public int Key { get; set; }
        public string Value { get; set; } = string.Empty;
        public DateTime ModifiedOn { get; set; }
    }
}
