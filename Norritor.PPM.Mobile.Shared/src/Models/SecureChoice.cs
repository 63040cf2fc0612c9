/*
 * Stores a secure choice program row with an optional language. Its assurances come from the
 * ActiveAssurances JSON key and are kept in memory only, not in this table.
 */
using Newtonsoft.Json;
using SQLite;
using System;
using System.Collections.Generic;

namespace Norritor.PPM.Mobile.Shared.Models
{
    public class SecureChoice
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string Description { get; set; } = string.Empty;
        [Ignore]
        [JsonProperty("ActiveAssurances")]
        public List<SecureChoiceAssurance> Assurances { get; set; } = new List<SecureChoiceAssurance>();
        public DateTime ModifiedOn { get; set; }
        public int? LanguageId { get; set; }
    }
}
