/*
 * Image belonging to a pay entry, linked by SummerPayId and PestPartnerId, with an optional file
 * name.
 */
using System;

namespace Norritor.PPM.Mobile.Shared.Models
{
    public class PestPartnerSummerPayImage
    {
        [SQLite.PrimaryKey]
        public int Id { get; set; }
        public int SummerPayId { get; set; }
        public int PestPartnerId { get; set; }
        public string Image { get; set; } = string.Empty;
        public DateTime ModifiedOn { get; set; }
        public string ImageName { get; set; }
    }
}
