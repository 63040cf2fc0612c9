/*
 * Links a support request, through its unique id, to a business and market, with a deletion flag.
 */
using System;

namespace Norritor.PPM.Mobile.Shared.Models
{
    public class SupportRequestMarket
    {
        public int Id { get; set; }
        public int BusinessId { get; set; }
        public int MarketId { get; set; }
        public DateTime ModifiedOn { get; set; }
        public bool IsDeleted { get; set; }
        public string SupportRequestUniqueId { get; set; } = string.Empty;
    }
}
