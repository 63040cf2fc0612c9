/*
 * Maps a market received as JSON, with keys MarketId and Market_Name, onto a stored table row.
 */
using System;
using Newtonsoft.Json;
using SQLite;

namespace Norritor.PPM.Mobile.Shared.Models
{
    public class Market
    {
        [PrimaryKey]
        [JsonProperty("MarketId")]
        public int Id { get; set; }
        [JsonProperty("Market_Name")]
        public string Name { get; set; } = string.Empty;
        public int BusinessId { get; set; }
        public DateTime ModifiedOn { get; set; }
        public int SortOrder { get; set; }
        /// <summary>
        /// [Ignore] keeps the selection out of the table, so every loaded market starts with it
        /// false.
        /// </summary>
        [Ignore]
        public bool IsSelected { get; set; }
    }
}
