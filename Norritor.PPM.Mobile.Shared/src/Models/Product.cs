/*
 * Maps a product from JSON onto a stored row that keeps only scalar fields. Keys such as
 * Product_Name, Logo_SM and Mobile_Overview_Desc become shorter property names, while the column
 * names stay the property names. The labels, pests, rates, documents, account types, venues and
 * text items arrive in the same JSON graph but are marked [Ignore] for SQLite. They are lost on
 * save unless they are stored and reloaded as rows in their own tables.
 */
using Newtonsoft.Json;
using SQLite;
using System;
using System.Collections.Generic;

namespace Norritor.PPM.Mobile.Shared.Models
{
    public class Product
    {
        [PrimaryKey]
        public int Id { get; set; }
        [JsonProperty("Product_Name")]
        public string Name { get; set; } = string.Empty;
        [JsonProperty("Mobile_Overview_Desc")]
        public string Description { get; set; } = string.Empty;
        /// <summary>
        /// The key benefit lines are held as StringArrayItem entries, not inside the Description
        /// column.
        /// </summary>
        [Ignore]
        public List<StringArrayItem> KeyBenefitsItems { get; set; } = new List<StringArrayItem>();
        [JsonProperty("Logo_SM")]
        public string Image { get; set; } = string.Empty;
        /// <summary>
        /// ProductTypeName is filled from the Product_Type JSON key, while ProductTypeId is matched
        /// by its own name. Both are stored.
        /// </summary>
        [JsonProperty("Product_Type")]
        public string ProductTypeName { get; set; } = string.Empty;
        public int ProductTypeId { get; set; }
        public int SortOrder { get; set; }
        public DateTime ModifiedOn { get; set; }
        public bool IsSprayable { get; set; }
        [Ignore]
        public List<ProductLabel> ProductLabel { get; set; } = new List<ProductLabel>();
        [Ignore]
        public List<StringArrayItem> KeyFeatureItems { get; set; } = new List<StringArrayItem>();
        /// <summary>
        /// [JsonProperty] still fills this list during deserialization, even though [Ignore] keeps
        /// it out of the table.
        /// </summary>
        [Ignore]
        [JsonProperty("ProductPests")]
        public List<ProductPest> Pests { get; set; } = new List<ProductPest>();
        [Ignore]
        public List<ApplicationRate> ApplicationRates { get; set; } = new List<ApplicationRate>();
        [Ignore]
        public List<ApplicationCalculationRate> ApplicationCalculationRates { get; set; } = new List<ApplicationCalculationRate>();
        [Ignore]
        [JsonProperty("ProductSpecialLabels")]
        public List<ProductSpecialLabel> SpecialLabels { get; set; } = new List<ProductSpecialLabel>();
        [Ignore]
        [JsonProperty("AccountTypes")]
        public List<ProductAccountType> AccountTypes { get; set; } = new List<ProductAccountType>();
        [Ignore]
        public List<ProductAdditionalDocuments> ProductAdditionalDocuments { get; set; } = new List<ProductAdditionalDocuments>();
        [Ignore]
        [JsonProperty("Venues")]
        public List<ProductVenue> Venues { get; set; } = new List<ProductVenue>();
        /// <summary>
        /// This is nullable, so a product can be stored without a language.
        /// </summary>
        public int? LanguageId { get; set; }
    }
}
