/*
 * Defines one SQLite-mapped row that pairs a product's id, name and image with one attribute's id,
 * name, value and type, plus an active flag.
 */
using Java.Lang;
using SQLite;
using System;
namespace Norritor.PPM.Mobile.Android.Model
{
    /// <summary>
    /// ID is the table's one auto-increment primary key.
    /// </summary>
    public class ProductAttributes : Java.Lang.Object
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        /// <summary>
        /// ProductId and AttributeId carry no key or unique attribute, so the table allows several
        /// rows with the same pair.
        /// </summary>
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
