/*
 * A SQLite row in the ProductBookmarks table that links a user id to a bookmarked product id, with
 * active and deleted flags.
 */
using Java.Lang;
using SQLite;

namespace Norritor.PPM.Mobile.Android.Model
{
    [Table("ProductBookmarks")]
    public class ProductBookmarks : Object
    {

        [PrimaryKey, AutoIncrement]
        public int BookMarkId { get; set; }

        public int UserId { get; set; }

        public int ProductId { get; set; }

        public bool IsActive { get; set; }

        public bool IsDeleted { get; set; }
    }
}
