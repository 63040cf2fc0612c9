/*
 * A training video entry with an id, name, URL and active flag; the empty public constructor lets
 * it be created without arguments.
 */
using Java.Lang;
using System;

namespace Norritor.PPM.Mobile.Android.Model
{
    public class TrainingVideos : Java.Lang.Object
    {
        public TrainingVideos() { }
        public int VIDEOID { get; set; }
        public string VIDEONAME { get; set; }
        public string VIDEOURL { get; set; }
        public bool ISACTIVE { get; set; }

    }
}
