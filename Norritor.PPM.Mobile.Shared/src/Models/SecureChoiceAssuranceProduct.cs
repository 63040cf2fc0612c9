using SQLite;

namespace Norritor.PPM.Mobile.Shared.Models
{
    /// <summary>
    /// A product linked to one assurance; SecureChoiceAssuranceId is the parent key and ProductId
    /// names the product.
    /// </summary>
    public class SecureChoiceAssuranceProduct
    {
        [PrimaryKey]
        public int SecureChoiceAssuranceProductId { get; set; }
        public int SecureChoiceAssuranceId { get; set; }
        public int ProductId { get; set; }
        public string ProductName { get; set; } = string.Empty;
        public string ProductImage { get; set; } = string.Empty;
    }
}
