namespace Norritor.PPM.Mobile.Android.Adapters
{
    /// <summary>
    /// Link codes carried by SearchResultsAdapterClickEventArgs.Link: the adapter raises 3 for the
    /// phone button and 4 for the e-mail button.
    /// </summary>
    public static class UITextViewLinkType
    {
        public const int TELEPHONE = 3;

        public const int EMAIL = 4;
    }
}
