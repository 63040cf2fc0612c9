/*
 * Holds the signed-in user's profile, access token and preferences as a row in the local SQLite
 * table, plus lists and fields used only in memory. Properties marked Ignore are not stored in the
 * table, so an instance read back from it carries only their initial values.
 */
using System.Collections.Generic;

namespace Norritor.PPM.Mobile.Shared.Models
{
    public class AppUser
    {
        [SQLite.PrimaryKey]
        public int Id { get; set; }

        public string FirstName { get; set; } = string.Empty;

        public string LastName { get; set; } = string.Empty;

        public int CountryId { get; set; }

        public string CountryCode { get; set; } = string.Empty;

        public string CountryName { get; set; } = string.Empty;

        public string AccessToken { get; set; } = string.Empty;

        public bool IsNotificationAllow { get; set; } = true;

        public string EmailAddress { get; set; } = string.Empty;

        [SQLite.Ignore]
        public string Zip { get; set; } = string.Empty;

        [SQLite.Ignore]
        public string State { get; set; } = string.Empty;

        [SQLite.Ignore]
        public int? BusinessId { get; set; } = 0;

        [SQLite.Ignore]
        public List<Business> Businesses { get; set; } = new List<Business>();

        [SQLite.Ignore]
        public List<AppUserMarkets> Markets { get; set; } = new List<AppUserMarkets>();

        [SQLite.Ignore]
        public List<Language> Languages { get; set; } = new List<Language>();

        public int? LanguageId { get; set; }

        public bool IsPrivacyPolicyExists { get; set; }

        [SQLite.Ignore]
        public int? OktaUserId { get; set; }

        [SQLite.Ignore]
        public string OktaId { get; set; }

    }
}
