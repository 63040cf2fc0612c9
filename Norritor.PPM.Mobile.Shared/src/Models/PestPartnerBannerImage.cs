/*
 * Banner image for a pest partner, stored locally under Id and linked by PestPartnerId.
 */
using System;

namespace Norritor.PPM.Mobile.Shared.Models
{
    public class PestPartnerBannerImage
    {
        [SQLite.PrimaryKey]
        public int Id { get; set; }
        public int PestPartnerId { get; set; }
        public string Image { get; set; } = string.Empty;
        public DateTime ModifiedOn { get; set; }
    }
}
