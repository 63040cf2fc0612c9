/*
 * Stores one approved market of a product label, linking ProductId, ProductLabelId and MarketId
 * and copying the market name.
 */
using System;
using SQLite;

namespace Norritor.PPM.Mobile.Shared.Models
{
    public class ProductLabelMarket
    {
        [PrimaryKey]
        public int Id { get; set; }
        public int ProductId { get; set; }
        public int ProductLabelId { get; set; }
        public int MarketId { get; set; }
        public string Name { get; set; } = string.Empty;
        public DateTime ModifiedOn { get; set; }

    }
}
