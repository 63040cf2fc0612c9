/*
 * Stores one approved state or country of a product label.
 */
using System;
using SQLite;

namespace Norritor.PPM.Mobile.Shared.Models
{
    public class ProductLabelState
    {
        /// <summary>
        /// StateOrCountryId, StateId and CountryId all read and write this one field. Setting
        /// StateId to 12 makes CountryId read 12 too, and whichever property is assigned last wins.
        /// </summary>
        private int stateOrCountryId;

        [PrimaryKey]
        public int Id { get; set; }
        public int ProductId { get; set; }
        public int ProductLabelId { get; set; }
        public int StateOrCountryId
        {
            get => stateOrCountryId;
            set => stateOrCountryId = value;
        }
        public int StateId
        {
            get => stateOrCountryId;
            set => stateOrCountryId = value;
        }
        public int CountryId
        {
            get => stateOrCountryId;
            set => stateOrCountryId = value;
        }

        public DateTime ModifiedOn { get; set; }
    }
}
