/*
 * Stores a product type row filled from JSON, where Prod_Type_Name maps to Name. IsSelected has no
 * [Ignore], so the selection is persisted.
 */
using Newtonsoft.Json;
using SQLite;
using System;

namespace Norritor.PPM.Mobile.Shared.Models
{
    public class ProductType
    {
        [PrimaryKey]
        public int Id { get; set; }
        [JsonProperty("Prod_Type_Name")]
        public string Name { get; set; } = string.Empty;
        public bool IsSelected { get; set; }
        public DateTime ModifiedOn { get; set; }
        public int? LanguageId { get; set; }
    }
}
