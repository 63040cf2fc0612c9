namespace Norritor.PPM.Mobile.Shared
{
    /// <summary>
    /// Application constants
    /// </summary>
    public class Constants
    {
        /// <summary>
        /// Gets the name of the DataBase file.
        /// </summary>
        public const string DatabaseFileName = "Norritor.PPM.db";

        /// <summary>
        /// User DataBase file name
        /// </summary>
        public const string UserDatabaseFileName = "Norritor.PPM.User.db";

        /// <summary>
        /// The translations database file name
        /// </summary>
        public const string TranslationsDatabaseFileName = "Norritor.PPM.Translations.db";

        /// <summary>
        /// The CountryLanguag database file name
        /// </summary>
        public const string CountryLanguageDatabaseFileName = "Norritor.PPM.CountryLanguage.db";

        /// <summary>
        /// The sqlite database version
        /// This value must be increased, if data base structure was changed
        /// </summary>
        public const int SqliteDBVersion = 3;

        /// <summary>
        /// Document constants
        /// </summary>
        public class Document
        {
            /// <summary>
            /// The offline files path
            /// </summary>
            public const string OfflineFilesPath = "OfflineFiles";

            /// <summary>
            /// The secure choice assurance documents path prefix
            /// </summary>
            public const string SecureChoiceDocumentsPathPrefix = "securechoicedocuments";

            /// <summary>
            /// The secure choice images path prefix
            /// </summary>
            public const string SecureChoiceImagesPathPrefix = "securechoiceimages";

            /// <summary>
            /// The product images documents path prefix
            /// </summary>
            public const string ProductImagesDocumentsPathPrefix = "productimages";

            /// <summary>
            /// The product images documents path prefix
            /// </summary>
            public const string PestImagesDocumentsPathPrefix = "pestimages";

            /// <summary>
            /// The label documents path prefix
            /// </summary>
            public const string LabelDocumentsPathPrefix = "labeldocuments";

            /// <summary>
            /// The special label document path prefix
            /// </summary>
            public const string SpclLabelDocPathPrefix = "speciallabeldocuments";

            /// <summary>
            /// The pest partner banner images path prefix
            /// </summary>
            public const string PestPartnerBannerImagesPathPrefix = "ppbannerimage";

            /// <summary>
            /// The pest partner standard section images path prefix
            /// </summary>
            public const string PestPartnerSectionImagesPathPrefix = "ppsectionimage";

            /// <summary>
            /// The pest partner summer pay images path prefix
            /// </summary>
            public const string PestPartnerSummerPayImagesPathPrefix = "ppsummerpayimage";

            /// <summary>
            /// The product additional documents path prefix
            /// </summary>
            public const string AdditionalDocumentsPathPrefix = "productadditionaldocuments";
        }

        /// <summary>
        /// The favourite parent types
        /// </summary>
        internal class ParentType
        {
            /// <summary>
            /// The favourite product
            /// </summary>
            internal const string FavouriteProduct = "favourite.product";

            /// <summary>
            /// The product key features
            /// </summary>
            internal const string ProductKeyFeatures = "product.keyfeatures";

            /// <summary>
            /// The product key benefits
            /// </summary>
            internal const string ProductKeyBenefits = "product.keybenefits";

            /// <summary>
            /// The product product type filters
            /// </summary>
            internal const string ProductProductTypeFilters = "product.producttype.filters";

            /// <summary>
            /// The product pest filters
            /// </summary>
            internal const string ProductPestFilters = "product.pest.filters";

            /// <summary>
            /// The video filters
            /// </summary>
            internal const string VideoFilters = "video.filters";

            /// <summary>
            /// The product state filters
            /// </summary>
            internal const string ProductStateFilters = "product.state.filters";

            /// <summary>
            /// The secure choice assurance introduction
            /// </summary>
            internal const string SecureChoiceAssuranceIntroduction = "securechoiceassurance.introduction";

            /// <summary>
            /// The secure choice assurance documents
            /// </summary>
            internal const string SecureChoiceAssuranceProtocolDescription = "securechoiceassuranceprotocol.description";

            /// <summary>
            /// The pest account type filters
            /// </summary>
            internal const string PestAccountTypeFilters = "pest.{0}.accounttype.filters";

            /// <summary>
            /// The pest venue filters
            /// </summary>
            internal const string PestVenueFilters = "pest.{0}.venue.filters";
        }

        /// <summary>
        /// Type of Country
        /// </summary>
        public enum CountryType
        {
            /// <summary>
            /// N/A
            /// </summary>
            NA = 1,

            /// <summary>
            /// US: the same country as NA (id 1), under the name the feature checks use
            /// </summary>
            US = NA
        }

        /// <summary>
        /// Type of Formula
        /// </summary>
        public enum Formula
        {
            /// <summary>
            /// Application rate divided by Perimeter application volume multiplied by tank size
            /// </summary>
            ApplicationRateDivideByPerimeterApplicationVolumeMultiplyTankSize = 1,

            /// <summary>
            /// Area to treat multiply result multiplier
            /// </summary>
            AreatoTreatMultipyResultMultiplier = 2,

            /// <summary>
            /// Area to treat divide by Application rate plus 1 multiply result multiplier
            /// </summary>
            AreatoTreatDivideByApplicationRatePlusOneMultiplyResultMultiplier = 3,

            /// <summary>
            /// Area to treat divide by Application rate plus 1
            /// </summary>
            AreatoTreatDivideByApplicationRatePlusOne = 4,

            /// <summary>
            /// Application rate multipliy with tank size
            /// </summary>
            ApplicationRateMultipliyWithTankSize = 5,

            /// <summary>
            /// Number of spots multipliy with application rate
            /// </summary>
            NumberOfSpotsMultipliyWithApplicationRate = 6,

            /// <summary>
            /// Application rate multiply with area to treat divide by 100
            /// </summary>
            ApplicationRateMultiplyWithAreaToTreatDivideByHundred = 7,

            /// <summary>
            /// Application rate multiply with number of treatment
            /// </summary>
            ApplicationRateMultiplyWithNumberOfTreatment = 8,

            /// <summary>
            /// Number of bait stations multiply with application rate
            /// </summary>
            NumberOfBaitStationsMultiplyWithApplicationRate = 9,

            /// <summary>
            /// Number of bait stations multiply with number of blocks per bait Station
            /// </summary>
            NumberOfBaitStationsMultiplyWithNumberOfBlocksPerBaitStation = 10,

            /// <summary>
            /// Application Rate divided by Perimeter Application Volume multiplied by Tank size  then multiply by 1000
            /// </summary>
            ApplicationRateDivideByPerimeterApplicationVolumeMultiplyTankSizeMultiply1000 = 11
        }

        /// <summary>
        /// Type of Calculation Field
        /// </summary>
        public enum CalculationFieldType
        {
            /// <summary>
            /// Dropdown
            /// </summary>
            Dropdown = 1,

            /// <summary>
            /// Dropdown with MasterData
            /// </summary>
            DropdownWithMasterData = 2,

            /// <summary>
            /// Text
            /// </summary>
            Text = 3,

            /// <summary>
            /// Display
            /// </summary>
            Display = 4,

            /// <summary>
            /// Display with Formula
            /// </summary>
            DisplayWithFormula = 5
        }

        /// <summary>
        /// Type of Notification
        /// </summary>
        public enum NotificationType
        {
            /// <summary>
            /// Norritor video added type
            /// </summary>
            NorritorVideoAdded = 1,

            /// <summary>
            /// Text notification type
            /// </summary>
            Text = 3,

            /// <summary>
            /// Support response type
            /// </summary>
            SupportResponse = 4,

            /// <summary>
            /// Add New Product
            /// </summary>
            Product = 5
        }

        /// <summary>
        /// Status for WebJobs
        /// </summary>
        public enum WebJobStatus
        {
            /// <summary>
            /// NotStarted status
            /// </summary>
            NotStarted = 1,

            /// <summary>
            /// Started status
            /// </summary>
            Started = 2,

            /// <summary>
            /// Succeeded status
            /// </summary>
            Succeeded = 3,

            /// <summary>
           /// Faileds status
           /// </summary>
            Failed = 4
        }

        /// <summary>
        /// Type of Calculation Field
        /// </summary>
        public enum CalculationField
        {
            /// <summary>
            /// Product
            /// </summary>
            Product = 1,

            /// <summary>
            /// Pest
            /// </summary>
            Pest = 2,

            /// <summary>
            /// Venue
            /// </summary>
            Venue = 3,

            /// <summary>
            /// InfestationLevel
            /// </summary>
            Infestationlevel = 4,

            /// <summary>
            /// ApplicationMethod
            /// </summary>
            ApplicationMethod = 5,

            /// <summary>
            /// TankSize
            /// </summary>
            TankSize = 6,

            /// <summary>
            /// ApplicationRate
            /// </summary>
            ApplicationRate = 7,

            /// <summary>
            /// PerimeterApplicationVolume
            /// </summary>
            PerimeterApplicationVolume = 8,

            /// <summary>
            /// DilutionRate
            /// </summary>
            DilutionRate = 9,

            /// <summary>
            /// Application Size
            /// </summary>
            ApplicationSize = 10,

            /// <summary>
            /// AreaToTreat
            /// </summary>
            AreaToTreat = 11,

            /// <summary>
            /// NumberOfBaitStations
            /// </summary>
            NumberOfBaitStations = 12,

            /// <summary>
            /// ApplicationTool
            /// </summary>
            ApplicationTool = 13,

            /// <summary>
            /// NumberOfSpots
            /// </summary>
            NumberOfSpots = 14,

            /// <summary>
            /// NumberOfTreatment
            /// </summary>
            NumberOfTreatment = 15,

            /// <summary>
            /// NumberOfBaitStationsInput
            /// </summary>
            NumberOfBaitStationsInput = 16,

            /// <summary>
            /// NumberOfBlocksPerBaitStation
            /// </summary>
            NumberOfBlocksPerBaitStation = 17,

            /// <summary>
            /// Result
            /// </summary>
            Result = 30,

            /// <summary>
            /// CalculatedRates: the result field, which shows "RTU" when the rate has no formula
            /// </summary>
            CalculatedRates = Result
        }
    }
}
