using Java.Lang;
using SQLite;
using System;
namespace Norritor.PPM.Mobile.Android.Model
{
    /// <summary>
    /// Both ID and ProductId carry PrimaryKey and AutoIncrement attributes, so this table is keyed
    /// on both columns rather than on ID alone.
    /// </summary>
    public class ProductAttributes : Java.Lang.Object
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        [PrimaryKey, AutoIncrement]
        public int ProductId { get; set; }
        public int AttributeId { get; set; }
        public string ProductImage { get; set; }
        public string ProductName { get; set; }
        public string Value { get; set; }
        public string AttributeName { get; set; }
        public string Type { get; set; }
        public bool IsActive { get; set; }
    }
}
