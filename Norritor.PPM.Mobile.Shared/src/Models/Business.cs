/*
 * Business record that binds to server JSON names through JsonProperty and is stored locally under
 * Id. IsSelected and the Markets list exist only in memory and are not written to the table.
 */
using System;
using System.Collections.Generic;

namespace Norritor.PPM.Mobile.Shared.Models
{
    public class Business
    {
        [SQLite.PrimaryKey]
        [Newtonsoft.Json.JsonProperty("BusinessId")]
        public int Id { get; set; }

        [Newtonsoft.Json.JsonProperty("Business_Code")]
        public string Code { get; set; } = string.Empty;

        [Newtonsoft.Json.JsonProperty("Business_Name")]
        public string Name { get; set; } = string.Empty;

        [SQLite.Ignore]
        public bool IsSelected { get; set; }

        [SQLite.Ignore]
        public List<Market> Markets { get; set; } = new List<Market>();

        public int? LanguageId { get; set; }

        public DateTime ModifiedOn { get; set; }
    }
}
