/*
 * Stores one label of a product, filled from JSON where long keys such as Label_Description and
 * HRAC_FRAC_IRAC_Classification map to short properties. Each document field is paired with an
 * online URL. Approved markets, states, countries, pests and documents stay in memory only, and
 * StatesOrCountries gives callers one list whichever kind of region a label uses.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using SQLite;

namespace Norritor.PPM.Mobile.Shared.Models
{
    public class ProductLabel
    {

        [PrimaryKey]
        public int Id { get; set; }
        [JsonProperty("Label_Description")]
        public string Description { get; set; } = string.Empty;
        [JsonProperty("Active_Ingredient")]
        public string ActiveIngredient { get; set; } = string.Empty;
        public int ProductId { get; set; }
        /// <summary>
        /// Classification, the EPA document fields and their URLs have no initializer. They are
        /// null unless set, unlike Description and EPA, which start empty.
        /// </summary>
        [JsonProperty("HRAC_FRAC_IRAC_Classification")]
        public string Classification { get; set; }
        [JsonProperty("Currently_EPA_Approved")]
        public string CurrentEPAApproved { get; set; }
        public string CurrentEPAApprovedOnlineUrl { get; set; }
        [JsonProperty("Previous_EPA_Approved")]
        public string PreviousEPAApproved { get; set; }
        public string PreviousEPAApprovedOnlineUrl { get; set; }
        [JsonProperty("SDS")]
        public string SDS { get; set; }
        public string SDSOnlineUrl { get; set; }
        public string EPA { get; set; } = string.Empty;
        [Ignore]
        public List<ProductLabelMarket> ApprovedMarkets { get; set; } = new List<ProductLabelMarket>();
        [Ignore]
        public List<ProductLabelState> ApprovedStates { get; set; } = new List<ProductLabelState>();
        /// <summary>
        /// This also holds ProductLabelState rows. That type aliases state and country ids to one
        /// field, so the same item type serves both lists.
        /// </summary>
        [Ignore]
        public List<ProductLabelState> ApprovedCountries { get; set; } = new List<ProductLabelState>();
        [Ignore]
        public List<ProductLabelState> StatesOrCountries
        {
            get
            {
                // Countries win when present: a label with 2 country rows and 5 state rows returns
                // the 2 countries. With no countries, or a null list, the states are returned, and
                // those can also be null.
                if (this.ApprovedCountries != null && this.ApprovedCountries.Count > 0)
                {
                    return this.ApprovedCountries;
                }
                else
                {
                    return this.ApprovedStates;
                }
            }
            // Setting writes only the country list. A value set here is read back only if it is
            // non-empty, because an empty list makes the getter fall back to the states.
            set => this.ApprovedCountries = value;
        }
        [Ignore]
        public List<ProductLabelPest> Pests { get; set; } = new List<ProductLabelPest>();
        [Ignore]
        public List<ProductAdditionalDocuments> AdditionalDocuments { get; set; } = new List<ProductAdditionalDocuments>();
        public DateTime ModifiedOn { get; set; }
    }
}
