namespace Norritor.PPM.Mobile.Shared
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using Norritor.PPM.Mobile.Shared.Config;
    using Norritor.PPM.Mobile.Shared.DataAccess;
    using Norritor.PPM.Mobile.Shared.Formulas;
    using Norritor.PPM.Mobile.Shared.Helpers;
    using Norritor.PPM.Mobile.Shared.Models;
    using Norritor.PPM.Mobile.Shared.Service;

    /// <summary>
    /// Session manager
    /// </summary>
    public class AppSession
    {
        /// <summary>
        /// The instance of AppSession
        /// </summary>
        private static AppSession instance = new AppSession();

        /// <summary>
        /// The dictionary to saved values which is not saved on DB
        /// </summary>
        private Dictionary<string, object> dictionary;

        /// <summary>
        /// User who logined for current session
        /// </summary>
        private AppUser currentUser;

        /// <summary>
        /// Default country code
        /// </summary>
        private readonly string globalCountryCode = "Global";

        /// <summary>
        /// The platform specific instance
        /// </summary>
        private IPlatformSpecific platform;

        /// <summary>
        /// The HTTP client
        /// </summary>
        private IHttpClientHelper httpClient = new HttpClientHelper();

        /// <summary>
        /// Prevents a default instance of the <see cref="AppSession"/> class from being created.
        /// Creates new instance of AppSession
        /// </summary>
        private AppSession()
        {
            // Holds the literal "{0}" placeholder until InitializeCountry formats it with a
            // country code.
            this.APIBaseUrl = EnvironmentSettings.GetAPIBaseUrlFormat("https://pest-app.example/api/{0}");

            this.dictionary = new Dictionary<string, object>();
        }

        /// <summary>
        /// Gets the current instance
        /// </summary>
        /// <value>The current instance.</value>
        public static AppSession Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// Gets the platform.
        /// </summary>
        /// <value>The platform.</value>
        public IPlatformSpecific Platform
        {
            get
            {
                return this.platform;
            }
        }

        /// <summary>
        /// Gets the baseUrl.
        /// </summary>
        /// <value>The baseUrl.</value>
        public string APIBaseUrl { get; private set; }

        /// <summary>
        /// Initializes the specified platform.
        /// </summary>
        /// <param name="platform">The platform.</param>
        public void Initialize(IPlatformSpecific platform)
        {
            // Must be set before the next line, because the Platform property reads this field and
            // the database is initialised with it.
            this.platform = platform;
            Database.Instance.Initialize(this.Platform);

            // Initialize FormulaFactory
            FormulaFactory.Instance.Load();

            // Initialize Calculation Fields
            CalculationFields.CalculationFieldFactory.Instance.Load();

            // Initialize Translations
            TranslationService.Instance.Load();

            // A saved user restores that user's country; otherwise the app starts on the Global
            // server. Neither path waits for downloads during startup.
            AppUser currentUser = AccountService.Instance.GetCurrentUser();
            if (currentUser != null)
            {
                this.SetUser(currentUser, false);
            }
            else
            {
                this.InitializeCountry(this.globalCountryCode, false);
            }
        }

        /// <summary>
        /// Check whether database exists, for previous version of database deletion
        /// </summary>
        /// <param name="platform">The platform.</param>
        /// <returns>True or false</returns>
        public bool IsDataBaseExists(IPlatformSpecific platform)
        {
            return Database.Instance.IsDataBaseExists(platform);
        }

        /// <summary>
        /// Called when [device activated].
        /// </summary>
        public void OnDeviceActivated()
        {
            VideosService.Instance.VideoSync();
        }

        /// <summary>
        /// Add an item to dictionary
        /// </summary>
        /// <param name="key">The key of the value</param>
        /// <param name="value">The value</param>
        public void Add(string key, object value)
        {
            // The indexer overwrites an existing key rather than throwing on duplicates; a null
            // key throws ArgumentNullException.
            this.dictionary[key] = value;
        }

        /// <summary>
        /// Gets the item from dictionary
        /// </summary>
        /// <typeparam name="T">Type of result</typeparam>
        /// <param name="key">The key</param>
        /// <returns>Returns the saved value by key</returns>
        public T Get<T>(string key)
        {
            // A missing key returns default(T), for example null or 0, rather than throwing.
            if (this.dictionary.Keys.Contains(key))
            {
                // Throws InvalidCastException if the stored value is not a T.
                return (T)this.dictionary[key];
            }

            return default(T);
        }

        /// <summary>
        /// Initialize based on the country selection
        /// </summary>
        /// <param name="countryCode">Country Code</param>
        /// <param name="waitOnTranslations">Wait for translations to complete</param>
        public void InitializeCountry(string countryCode, bool waitOnTranslations)
        {
            this.APIBaseUrl = string.Format(EnvironmentSettings.GetAPIBaseUrlFormat("https://pest-app.example/api/{0}"), countryCode);
            Task task = null;
            // Ordinal, case-sensitive match, so "global" takes the country branch.
            if (countryCode == this.globalCountryCode)
            {
                task = TranslationService.Instance.GetTranslationsByLanguage("EN");
            }
            else
            {
                // Both fetches start here, but the variable keeps only the second task, so a wait
                // below covers the terms request alone.
                task = TermsPolicyService.Instance.GetPrivacyPolicy();
                task = TermsPolicyService.Instance.GetTerms();
            }

            if (waitOnTranslations)
            {
                // Blocks the calling thread until the task ends; a failure surfaces as an
                // AggregateException.
                task.Wait();
            }
        }

        /// <summary>
        /// Send User model
        /// </summary>
        /// <param name="user">The user.</param>
        /// <param name="waitOnTranslations">Wait for translations to complete</param>
        internal void SetUser(AppUser user, bool waitOnTranslations)
        {
            this.currentUser = user;
            // The user is stored before the country switch, so GetUser already returns it while
            // those fetches run.
            this.InitializeCountry(user.CountryCode, waitOnTranslations);
        }

        /// <summary>
        /// Gets the user.
        /// </summary>
        /// <returns>Returns the current user</returns>
        internal AppUser GetUser()
        {
            return this.currentUser;
        }

        /// <summary>
        /// Gets the token.
        /// </summary>
        /// <returns>Returns the token of current user</returns>
        internal Task<string> GetToken()
        {
            // With no user signed in, callers receive an empty token rather than null.
            return Task.FromResult(this.currentUser == null ? string.Empty : this.currentUser.AccessToken);
        }

        /// <summary>
        /// Deletes the data base.
        /// </summary>
        /// <param name="platform">The platform.</param>
        internal void DeleteDataBase(IPlatformSpecific platform)
        {
            // Only the user is cleared; APIBaseUrl keeps the last country until InitializeCountry
            // runs again.
            this.currentUser = null;
            Database.Instance.Delete(platform);
        }

        /// <summary>
        /// Deletes the folder.
        /// </summary>
        /// <param name="platform">The platform.</param>
        /// <param name="folderName">Name of the folder.</param>
        internal void DeleteFolder(IPlatformSpecific platform, string folderName)
        {
            // The folder name is resolved under the platform's personal folder.
            string folder = Path.Combine(platform.PersonalFolder, folderName);
            platform.DeleteDirectory(folder);
        }
    }
}
