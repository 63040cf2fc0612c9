/*
 * Links a pest id to a product id and carries the product's name, its image and an active flag.
 */
namespace Norritor.PPM.Mobile.Android.Model
{
    public class PestProductMapping
    {
        public int PestId { get; set; }

        public int ProductId { get; set; }

        public string ProductName { get; set; }

        public string ProductImage { get; set; }

        public bool IsActive { get; set; }
    }
}
