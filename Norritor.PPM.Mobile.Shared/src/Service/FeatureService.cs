using static Norritor.PPM.Mobile.Shared.Constants;

namespace Norritor.PPM.Mobile.Shared.Service
{
    /// <summary>
    /// Each check returns false when no user is logged in; otherwise the feature follows only
    /// whether the user's country is the US.
    /// </summary>
    public class FeatureService : BaseService
    {

        /// <summary>
        /// The instance
        /// </summary>
        private static FeatureService instance = new FeatureService();

        /// <summary>
        /// Initializes a new instance of the <see cref="FeatureService"/> class.
        /// </summary>
        private FeatureService() : base()
        {
        }

        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <value>The instance.</value>
        public static FeatureService Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// Checks whether SecureChoice feature is enabled or not.
        /// </summary>
        /// <returns></returns>
        public bool IsSecureChoiceEnabled()
        {
            // GetUser is called twice; the null check only covers the second call if both calls
            // return the same user.
            if (AppSession.Instance.GetUser() != null && AppSession.Instance.GetUser().CountryId == (int)CountryType.US)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Checks whether PestParnter feature is enabled or not.
        /// </summary>
        /// <returns></returns>
        public bool IsPestParnterEnabled()
        {
            if (AppSession.Instance.GetUser() != null && AppSession.Instance.GetUser().CountryId == (int)CountryType.US)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Checks whether NeedYourSupport feature is enabled or not.
        /// </summary>
        /// <returns></returns>
        public bool IsNeedYourSupportEnabled()
        {
            // With no user, this and the other non-US checks are also false, so a user-less
            // session shows neither the US nor the non-US variant.
            if (AppSession.Instance.GetUser() != null && AppSession.Instance.GetUser().CountryId != (int)CountryType.US)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Checks whether TreatmentReport feature is enabled or not.
        /// </summary>
        /// <returns></returns>
        public bool IsTreatmentReportEnabled()
        {
            if (AppSession.Instance.GetUser() != null && AppSession.Instance.GetUser().CountryId != (int)CountryType.US)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Checks whether MixingCalculator of NA feature is enabled or not.
        /// </summary>
        /// <returns></returns>
        public bool IsMixingCalculatorForNA()
        {
            if (AppSession.Instance.GetUser() != null && AppSession.Instance.GetUser().CountryId == (int)CountryType.US)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Checks whether SupportContacts for Non NA feature is enabled or not.
        /// </summary>
        /// <returns></returns>
        public bool IsSupportContactsForNonNA()
        {
            if (AppSession.Instance.GetUser() != null && AppSession.Instance.GetUser().CountryId != (int)CountryType.US)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Checks whether IsDecisionTreeForPestProductsEnabled feature is enabled or not.
        /// </summary>
        /// <returns></returns>
        public bool IsDecisionTreeForPestProductsEnabled()
        {
            if (AppSession.Instance.GetUser() != null && AppSession.Instance.GetUser().CountryId != (int)CountryType.US)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Checks whether IsSpecialLabelsForNA feature is enabled or not.
        /// </summary>
        /// <returns></returns>
        public bool IsSpecialLabelsForNA()
        {
            if (AppSession.Instance.GetUser() != null && AppSession.Instance.GetUser().CountryId == (int)CountryType.US)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Checks whether TerritoryManager feature is enabled or not.
        /// </summary>
        /// <returns></returns>
        public bool IsTerritoryManagerForNonNA()
        {
            if (AppSession.Instance.GetUser() != null && AppSession.Instance.GetUser().CountryId != (int)CountryType.US)
            {
                return true;
            }

            return false;
        }
    }
}
