/*
 * Stores territory managers from JSON, where TerritoryManagerId and Manager_ZipCode map to Id and
 * ZipCode. The states each manager covers are TerritoryManagerState rows that carry the manager's
 * id. Those rows are kept outside the manager's table and are held on the manager only as an
 * in-memory list.
 */
using Newtonsoft.Json;
using SQLite;
using System;
using System.Collections.Generic;

namespace Norritor.PPM.Mobile.Shared.Models
{
	public class TerritoryManager
	{
        [PrimaryKey]
        [JsonProperty("TerritoryManagerId")]
        public int Id { get; set; }
        public string Name { get; set; } = string.Empty;
        [JsonProperty("Manager_ZipCode")]
        public string ZipCode { get; set; } = string.Empty;
        public string EmailAddress { get; set; }
        public string Address { get; set; } = string.Empty;
        public string Phone { get; set; }
        public DateTime ModifiedOn { get; set; }
        public int? LanguageId { get; set; }

        [Ignore]
        public List<TerritoryManagerState> TerritoryManagerStates { get; set; } = new List<TerritoryManagerState>();
    }

    /// <summary>
    /// One row per manager-and-state pair, with a copy of the state name.
    /// </summary>
    public class TerritoryManagerState
    {
        [PrimaryKey]
        public int Id { get; set; }
        public int TerritoryManagerId { get; set; }
        public int StateId { get; set; }
        public string StateName { get; set; } = string.Empty;
        public DateTime ModifiedOn { get; set; }
    }
}
