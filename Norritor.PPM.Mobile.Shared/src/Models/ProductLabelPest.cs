/*
 * Stores one pest that a product label covers, linking label, product and pest ids and keeping a
 * copy of the pest name.
 */
using System;
using SQLite;

namespace Norritor.PPM.Mobile.Shared.Models
{
    public class ProductLabelPest
    {
        [PrimaryKey]
        public int Id { get; set; }
        public int ProductLabelId { get; set; }
        public int ProductId { get; set; }
        public int PestId { get; set; }
        public string Name { get; set; } = string.Empty;
        public DateTime ModifiedOn { get; set; }
    }
}
