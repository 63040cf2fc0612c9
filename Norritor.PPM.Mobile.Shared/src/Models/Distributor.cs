/*
 * Maps a distributor's contact details to a SQLite table row, with every string property starting
 * as empty rather than null.
 */
using System;
using SQLite;

namespace Norritor.PPM.Mobile.Shared.Models
{
    /// <summary>
    /// Distributor master row keyed by Id. LanguageId may be null.
    /// </summary>
    public class Distributor
    {
        /// <summary>
        /// The key has no AutoIncrement, so each Id must be supplied before a row is stored.
        /// </summary>
        [PrimaryKey]
        public int Id { get; set; }
        public string Name { get; set; } = string.Empty;
        public string Phone { get; set; } = string.Empty;
        public string Email { get; set; } = string.Empty;
        public string Website { get; set; } = string.Empty;
        public string Address { get; set; } = string.Empty;
        public DateTime ModifiedOn { get; set; }
        public int? LanguageId { get; set; }
    }
}
