/*
 * Special label for a product, stored locally under Id and filled from server JSON through the
 * JsonProperty names. The server's Spl_Lbl_ID, Spl_Label_Header, Effetive_Date, Expires_Date and
 * File_Name fields fill SpecialLabelId, Header, EffectiveDate, ExpiresDate and DocumentUrl.
 * RenewalDate and DocumentOnlineUrl bind by their own names.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Norritor.PPM.Mobile.Shared.Models
{
    public class ProductSpecialLabel
    {
        [SQLite.PrimaryKey]
        public int Id { get; set; }
        public int ProductId { get; set; }
        [JsonProperty("Spl_Lbl_ID")]
        public string SpecialLabelId { get; set; } = string.Empty;
        
        [JsonProperty("Spl_Label_Header")]
        public string Header { get; set; } = string.Empty;
        public string Description { get; set; } = string.Empty;
        public int StateId { get; set; }
        [JsonProperty("Effetive_Date")]
        public DateTime EffectiveDate { get; set; }
        [JsonProperty("Expires_Date")]
        public DateTime ExpiresDate { get; set; }
        public DateTime RenewalDate { get; set; }
        [JsonProperty("File_Name")]
        public string DocumentUrl { get; set; } = string.Empty;
        public string DocumentOnlineUrl { get; set; } = string.Empty;
        public DateTime ModifiedOn { get; set; }
        [SQLite.Ignore]
        public List<ProductSpecialLabelUseAgainst> SpecialLabelUseAgainst { get; set; } = new List<ProductSpecialLabelUseAgainst>();
    }
}
