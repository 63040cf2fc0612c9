/*
 * One use-against entry for a special label, linked by ProductSpecialLabelId and ProductId.
 */
using System;

namespace Norritor.PPM.Mobile.Shared.Models
{
    public class ProductSpecialLabelUseAgainst
    {
        [SQLite.PrimaryKey]
        public int Id { get; set; }
        public int ProductId { get; set; }
        public int ProductSpecialLabelId { get; set; }
        public string UseAgainst { get; set; } = string.Empty;
        public DateTime ModifiedOn { get; set; }
    }
}
