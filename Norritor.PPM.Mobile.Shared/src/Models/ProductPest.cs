/*
 * Link row between a product and a pest, keyed locally by Id.
 */
using System;

namespace Norritor.PPM.Mobile.Shared.Models
{
    public class ProductPest
    {
        [SQLite.PrimaryKey]
        public int Id { get; set; }
        public int ProductId { get; set; }
        public int PestId { get; set; }
        public DateTime ModifiedOn { get; set; }
    }
}
