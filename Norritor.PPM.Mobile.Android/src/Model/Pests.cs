/*
 * A SQLite-mapped pest record with an auto-assigned id, a name and an image URL.
 */
using Java.Lang;
using SQLite;

namespace Norritor.PPM.Mobile.Android.Model
{
    public class Pests : Object
    {
        [PrimaryKey, AutoIncrement]
        public int PestId { get; set; }

        public string PestName { get; set; }

        public string ImageUrl { get; set; }
    }
}
