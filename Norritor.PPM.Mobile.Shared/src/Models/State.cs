/*
 * Stores a state row from JSON, where State_Name maps to Name. IsSelected is a stored column.
 */
using System;
using Newtonsoft.Json;
using SQLite;

namespace Norritor.PPM.Mobile.Shared.Models
{
    public class State
    {
        [PrimaryKey]
        public int Id { get; set; }
        [JsonProperty("State_Name")]
        public string Name { get; set; } = string.Empty;
        public bool IsSelected { get; set; }
        public DateTime ModifiedOn { get; set; }
    }
}
