/*
 * Link row between a product and a venue, keyed locally by Id.
 */
using System;

namespace Norritor.PPM.Mobile.Shared.Models
{
    public class ProductVenue
    {
        [SQLite.PrimaryKey]
        public int Id { get; set; }
        public int ProductId { get; set; }
        public int VenueId { get; set; }
        public DateTime ModifiedOn { get; set; }
    }
}
