/*
 * Stores version codes with their creation time.
 */
using System;
using SQLite;

namespace Norritor.PPM.Mobile.Shared.Models
{
    public class VersionModel
    {
        /// <summary>
        /// This is a unique index, not a primary key, so inserting a second row with the same Id
        /// fails.
        /// </summary>
        [Indexed(Order = 1, Unique = true)]
        public int Id { get; set; }
        public int VersionCode { get; set; }
        public DateTime CreatedOn { get; set; }
    }
}
