/*
 * A secure choice entry with an id, name and image, plus active and deleted flags, usable where
 * Java objects are required.
 */
using Java.Lang;

namespace Norritor.PPM.Mobile.Android.Model
{
    public class SecureChoices : Object
    {
        public int SecureChoiceId { get; set; }

        public string SecureChoiceName { get; set; }

        public string SecureChoiceImage { get; set; }

        public bool IsActive { get; set; }

        public bool IsDeleted { get; set; }
    }
}
