namespace Norritor.PPM.Mobile.Shared.Config
{
    public class EnvironmentSettings
    {
        /// <summary>
        /// {0} is filled with the relative API path by string formatting.
        /// </summary>
        public const string APIBaseUrl = "http://service.example/api/{0}";

        public const string AppCenterAndroidID = "YOUR_APPCENTER_ANDROID_APP_ID";

        public const string AppCenteriOSID = "YOUR_APPCENTER_IOS_APP_ID";
        /// <summary>
        /// Minutes between background data synchronisations.
        /// </summary>
        public const int DataSyncTimeIntervalInMinutes = 30;

        /// <summary>
        /// The API base URL format: the environment variable PPM_API_BASE_URL when it is set,
        /// else the given format.
        /// </summary>
        public static string GetAPIBaseUrlFormat(string format)
        {
            string value = System.Environment.GetEnvironmentVariable("PPM_API_BASE_URL");
            return string.IsNullOrEmpty(value) ? format : value;
        }
    }
}
