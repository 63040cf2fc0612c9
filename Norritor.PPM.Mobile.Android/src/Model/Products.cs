/*
 * A product record stored through SQLite with an auto-assigned id, holding its name, description,
 * type, image, status flags and whether it shows on the home page.
 */
using System;
using Java.Lang;
using SQLite;

namespace Norritor.PPM.Mobile.Android.Model
{
    /// <summary>
    /// Marked serializable for both .NET and Java.
    /// </summary>
    [Serializable()]
    public class Products : Java.Lang.Object, Java.IO.ISerializable
    {
        [PrimaryKey, AutoIncrement]
        public int ProductId { get; set; }

        public string ProductName { get; set; }

        public string Description { get; set; }

        public string ProductType { get; set; }

        public bool IsActive { get; set; }

        public bool IsDeleted { get; set; }

        public string ProductImage { get; set; }

        public bool ShowInHomePage { get; set; }




    }
}
