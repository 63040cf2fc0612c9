/*
 * One program overview section for a pest partner. Its image list starts empty and is not stored
 * with the row.
 */
using System.Collections.Generic;
using System;

namespace Norritor.PPM.Mobile.Shared.Models
{
    public class PestPartnerProgramOverview
    {
        [SQLite.PrimaryKey]
        public int Id { get; set; }
        public int PestPartnerId { get; set; }
        public string SectionName { get; set; } = string.Empty;
        public string Description { get; set; } = string.Empty;

        /// <summary>
        /// Filled in memory; the images are stored as their own rows.
        /// </summary>
        [SQLite.Ignore]
        public virtual List<PestPartnerSectionImage> SectionImages { get; set; } = new List<PestPartnerSectionImage>();

        public DateTime ModifiedOn { get; set; }
    }
}
