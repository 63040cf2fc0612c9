/*
 * Records one product and quantity used in a treatment, tied to it by TreatmentUniqueId. IsDeleted
 * marks the record as removed.
 */
using System;

namespace Norritor.PPM.Mobile.Shared.Models
{
    public class TreatmentUserProduct
    {
        public int Id { get; set; }
        public string ProductName { get; set; } = string.Empty;
        public string TreatmentUniqueId { get; set; } = string.Empty;
        public string Quantity { get; set; } = string.Empty;
        public DateTime ModifiedOn { get; set; }
        public bool IsDeleted { get; set; }
    }
}
