/*
 * Carries a new account's details, security answers and chosen markets.
 */
using System.Collections.Generic;

namespace Norritor.PPM.Mobile.Shared.Models
{
    public class UserRegister
    {
        public int CountryId { get; set; }
        public string EmailAddress { get; set; }
        public string Password { get; set; }
        /// <summary>
        /// Both acceptance flags default to true, so they are sent as accepted unless a caller sets
        /// them to false.
        /// </summary>
        public bool IsTCAccepted { get; set; } = true;
        public bool IsPolicyAccepted { get; set; } = true;
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Zip { get; set; }
        public int BusinessId { get; set; }
        public List<SecurityAnswer> SecurityAnswers { get; set; } = new List<SecurityAnswer>();
        public List<Market> Markets { get; set; } = new List<Market>();
        public int LanguageId { get; set; }
    }
}
