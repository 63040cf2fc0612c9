using System.Collections.Generic;

namespace Norritor.PPM.Mobile.Shared.Models
{
    /// <summary>
    /// Reply of the login, register and profile calls. When IsSuccess is true its profile fields
    /// are copied into the stored AppUser row; AppUserId becomes AppUser.Id.
    /// </summary>
    public class UserLoginResponse
    {
        public bool IsSuccess { get; set; }
        /// <summary>
        /// 4 means the account is not activated yet, 5 that the password must be changed.
        /// </summary>
        public int LoginStatus { get; set; }
        public string ErrorCode { get; set; } = string.Empty;
        public bool DownLoadDataAsZipContent { get; set; }
        public int AppUserId { get; set; }
        public string FirstName { get; set; } = string.Empty;
        public string LastName { get; set; } = string.Empty;
        public string EmailAddress { get; set; } = string.Empty;
        public int CountryId { get; set; }
        public string CountryCode { get; set; } = string.Empty;
        public string CountryName { get; set; } = string.Empty;
        public string AccessToken { get; set; } = string.Empty;
        public bool? IsNotificationAllow { get; set; }
        public int? LanguageId { get; set; }
        public bool IsPrivacyPolicyExists { get; set; }
        public string Zip { get; set; } = string.Empty;
        public string State { get; set; } = string.Empty;
        public int? BusinessId { get; set; }
        public List<AppUserMarkets> AppUserMarkets { get; set; } = new List<AppUserMarkets>();
    }
}
