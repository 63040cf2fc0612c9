/*
 * A list entry that pairs an integer icon value with a title text.
 */
using Java.Lang;

namespace Norritor.PPM.Mobile.Android.Model
{
    public class VideoMoreItem : Object
    {
        public int Icon { get; set; }

        public string Title { get; set; }

    }
}
