/*
 * Stores a pest row filled from JSON, where Pest_Name maps to Name. Its products and assurance are
 * in-memory links that the table does not hold.
 */
using Newtonsoft.Json;
using SQLite;
using System;
using System.Collections.Generic;

namespace Norritor.PPM.Mobile.Shared.Models
{
    public class Pest
    {
        [PrimaryKey]
        public int Id { get; set; }
        [JsonProperty("Pest_Name")]
        public string Name { get; set; } = string.Empty;
        public string Image { get; set; } = string.Empty;
        /// <summary>
        /// This has no [Ignore], unlike Market.IsSelected, so the selection is saved as a column.
        /// </summary>
        public bool IsSelected { get; set; }
        [Ignore]
        public List<Product> Products { get; set; } = new List<Product>();
        [Ignore]
        public SecureChoiceAssurance SecureChoiceAssurance { get; set; }
        public DateTime ModifiedOn { get; set; }
        public int? LanguageId { get; set; }
    }
}
