using System;

namespace Norritor.PPM.Mobile.Shared.Models
{
    /// <summary>
    /// Product and quantity used in a treatment, stored under a key built from the treatment and
    /// product.
    /// </summary>
    public class TreatmentProduct
    {
        public int Id { get; set; }
        public string TreatmentUniqueId { get; set; } = string.Empty;
        private string primaryKey = string.Empty;

        /// <summary>
        /// Always TreatmentUniqueId-ProductId, so "abc" with product 7 gives "abc-7", and an empty
        /// treatment id gives "-7". The setter does not change what the getter returns.
        /// </summary>
        [SQLite.PrimaryKey]
        public string PrimaryKey
        {
            get { return this.TreatmentUniqueId + "-" + ProductId.ToString(); }
            set { this.primaryKey = value; }
        }
        public int ProductId { get; set; }
        /// <summary>
        /// Held as text, not as a number.
        /// </summary>
        public string Quantity { get; set; } = string.Empty;
        public DateTime ModifiedOn { get; set; }
        public bool IsDeleted { get; set; }
    }
}
