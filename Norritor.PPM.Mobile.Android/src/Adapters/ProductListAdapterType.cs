namespace Norritor.PPM.Mobile.Android.Adapters
{
    /// <summary>
    /// Values for ProductListAdapter.ItemType, under the names the product-list screens use.
    /// </summary>
    public static class ProductListAdapterType
    {
        public const int ProductListAdapterTypeProduct = ProductListAdapter.TypeProduct;

        public const int ProductListAdapterTypePest = ProductListAdapter.TypePest;
    }
}
