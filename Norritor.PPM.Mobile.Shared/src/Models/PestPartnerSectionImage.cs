/*
 * Image belonging to a program overview section, linked by ProgramOverviewId and PestPartnerId.
 */
using System;

namespace Norritor.PPM.Mobile.Shared.Models
{
    public class PestPartnerSectionImage
    {
        [SQLite.PrimaryKey]
        public int Id { get; set; }
        public int ProgramOverviewId { get; set; }
        public int PestPartnerId { get; set; }
        public string Image { get; set; } = string.Empty;
        public DateTime ModifiedOn { get; set; }
    }
}
