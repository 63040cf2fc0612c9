/*
 * Pest partner pay entry with a URL and description. Its image list starts empty and is not stored
 * in this table.
 */
using System;
using System.Collections.Generic;

namespace Norritor.PPM.Mobile.Shared.Models
{
    public class PestPartnerSummerPay
    {
        [SQLite.PrimaryKey]
        public int Id { get; set; }
        public int PestPartnerId { get; set; }
        public string Url { get; set; } = string.Empty;
        public string Description { get; set; } = string.Empty;

        [SQLite.Ignore]
        public virtual List<PestPartnerSummerPayImage> SummerPayImages { get; set; } = new List<PestPartnerSummerPayImage>();
        public DateTime ModifiedOn { get; set; }
    }
}
