/*
 * An FAQ question and answer with active and deleted flags; the Java.Lang.Object base lets Android
 * APIs hold instances.
 */
using Java.Lang;

namespace Norritor.PPM.Mobile.Android.Model
{
    public class FAQs : Object
    {
        public int FaqId { get; set; }

        public string Faq { get; set; }

        public string FaqAnswer { get; set; }

        public bool IsActive { get; set; }

        public bool IsDeleted { get; set; }
    }
}
