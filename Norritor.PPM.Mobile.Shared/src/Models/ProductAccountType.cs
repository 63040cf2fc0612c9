/*
 * Link row between a product and an account type, keyed locally by Id.
 */
using System;

namespace Norritor.PPM.Mobile.Shared.Models
{
    public class ProductAccountType
    {
        [SQLite.PrimaryKey]
        public int Id { get; set; }
        public int ProductId { get; set; }
        public int AccountTypeId { get; set; }
        public DateTime ModifiedOn { get; set; }
    }
}
