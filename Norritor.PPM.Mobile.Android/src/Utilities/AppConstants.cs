/*
 * Groups the app's fixed strings and enums: font asset paths, preference keys, notification hub
 * and push payload keys, Firebase analytics event and parameter names, legal page URLs, extra
 * keys, and enums for launch state, image lists, notification types and menu items. The nested
 * classes only scope the names. SubscriptionTags is the one settable member, and because it is
 * static its value is shared by the whole process. Most strings are lookup keys, so the writer and
 * the reader of a value must use the same constant, or the lookup finds nothing.
 */
namespace Norritor.PPM.Mobile.Android.Utilities
{
    /// <summary>
    /// Holds only nested types, constants, enums and static members, with no instance members.
    /// </summary>
    public class AppConstants
    {
        /// <summary>
        /// Font asset paths under Assets.
        /// </summary>
        public class FontConstants
        {
            /// <summary>
            /// Each path must match a file under Assets exactly, including case, or the asset
            /// lookup fails.
            /// </summary>
            public const string Nunito_LIGHT = "Fonts/NunitoSansLight.ttf";

            public const string Nunito_BOLD = "Fonts/NunitoSansBold.ttf";

            /// <summary>
            /// Medium maps to the bold file, so medium and bold text look the same.
            /// </summary>
            public const string Nunito_MEDIUM = "Fonts/NunitoSansBold.ttf";

            /// <summary>
            /// Semi-bold is the only weight between regular and bold here, and it goes by the name
            /// narrow medium.
            /// </summary>
            public const string Nunito_NARROW_MEDIUM = "Fonts/NunitoSansSemiBold.ttf";

            public const string Nunito_Book = "Fonts/NunitoSansRegular.ttf";
        }

        /// <summary>
        /// Changing one of these key names leaves any values saved under the old name unreadable.
        /// </summary>
        public class Preferences
        {
            public const string First_Launch = "FirstLaunch";

            /// <summary>
            /// The text a DateTime.MinValue gives when formatted as a US date, for comparison with
            /// the stored acceptance time.
            /// </summary>
            public const string PolicyAcceptedTime = "1/1/0001 12:00:00 AM";
        }

        /// <summary>
        /// Members get the default numbers FirstLaunch 0, NotFirstLaunch 1 and Created 2. If a
        /// state is saved as a number, reordering the members changes what earlier saved values
        /// mean.
        /// </summary>
        public enum PreferenceEnum
        {
            FirstLaunch,

            NotFirstLaunch,

            Created
        }


        public class Notifications
        {
            public const string ListenConnectionString = "<LISTEN_CONNECTION_STRING>";

            public const string NotificationHubName = "<NOTIFICATION_HUB_NAME>";

            public const string FCM_TOKEN = "fcm_token";

            public const string INTENT_FCM_NOTIFICATION = "intent_fcm_notification";

            /// <summary>
            /// A broadcast matches its receiver only when the sender and the filter use this exact
            /// action text.
            /// </summary>
            public const string INTENT_FCM_NOTIFICATION_ACTION = "com.norritor.ppm_na.fcm.OnMessageReceived";

            public const string IS_FROM_Deeplink = "is_from_deeplink";

            public const string NOTIFICATION_TITLE = "PPM Notifications";

            public const string IS_NOTIFICATION_LIST = "is_notification_list";

            public const string Is_Product_Synced = "is_product_synced";

            /// <summary>
            /// Tags the device registers under with the notification hub; replace the whole array
            /// rather than editing it in place.
            /// </summary>
            public static string[] SubscriptionTags { get; set; } = { "default" };

            /// <summary>
            /// On Android 8.0 and later, a notification posted to this id shows only after a
            /// channel with the same id has been created.
            /// </summary>
            public static readonly string CHANNEL_ID = "ppm_notification_channel";

            /// <summary>
            /// One fixed id, so each new notification replaces the one shown before.
            /// </summary>
            public static readonly int NOTIFICATION_ID = 100;

            /// <summary>
            /// Keys read from a push message. Their case differs, for example Id against message,
            /// so each must match the sender's key exactly.
            /// </summary>
            public class Payload
            {
                public const string Id = "Id";
                public const string Message = "message";
                public const string Pay_load = "payload";
                public const string Notification_TypeId = "NotificationTypeId";
            }

        }

        public class Firebase
        {
            public const string DEVICE_ID = "DeviceId";

            /// <summary>
            /// Firebase allows event names of up to 40 letters, digits and underscores, starting
            /// with a letter. Each name here keeps that rule, and any new name must keep it too.
            /// </summary>
            public class Event
            {
                public const string EventAddLoginInfo = "add_login_info";
                public const string EventAddRegisterInfo = "add_register_info";
                public const string EventAddToBoomark = "add_to_bookmark";
                public const string EventAddToFilter = "add_to_filter";
                public const string EventViewPdf = "view_pdf";
                public const string EventDownloadPdf = "download_pdf";
                public const string EventMailingPdf = "pdf_mail";
                public const string EventProductSearch = "product_search";
                public const string EventCountrySearch = "country_search";
                public const string EventSupportRequest = "support_request";
                public const string EventTreatmentReportSend = "treatmentreport_mail";
                public const string EventScreenView = "screen_view_log_event";
                public const string NotificationBannerClick = "UserBannerNotification_Android";
            }
            /// <summary>
            /// Parameter keys attached to the events above. Email_Address has the same text as the
            /// top-level AppConstants.Email_Address.
            /// </summary>
            public class Bundle
            {
                public const string Email_Address = "email_address";
                public const string Registered_Country_Name = "registered_country_name";
                public const string Product_Name = "product_name";
                public const string Product_Id = "product_id";
                public const string File_Name = "file_name";
                public const string File_Online_Path = "file_online_path";
                public const string Country_Id = "country_id";
                public const string Country_Name = "country_name";
                public const string Pest_Id = "pest_id";
                public const string Business_Id = "business_id";
                public const string SCREEN_NAME = "screen_name";
                public const string SCREEN_CLASS = "screen_class";
            }
        }

        public const string PRIVACY_POLICY_URL = "http://www.vendor-legal.example/legal/privacypolicy.html";

        public const string TERMS_OF_USE_URL = "http://www.vendor-legal.example/legal/useragreement.html";

        /// <summary>
        /// Each key in this block must be read back with exactly the text it was written under.
        /// Similar names with different text, such as ProductId and product_id, are not the same
        /// key.
        /// </summary>
        public const string IS_TERMS = "isTerms";

        public const string IS_PRIVACY = "isPrivacy";

        public const string PRIVACY_FROM_ACCOUNT = "fromAccount";

        // ON Demand
        public const string IS_TERMS_ON_DEMAND = "isTermsOnDemand";

        public const string IS_PRIVACY_ON_DEMAND = "isPrivacyOnDemand";

        // ON Demand

        public const string IS_FROM_HOME = "isFromHome";

        public const string IS_FROM_PEST = "isFromPest";

        public const string IS_FROM_BOOKMARK = "isFromBookmark";

        /// <summary>
        /// The text differs from Firebase.Bundle.Product_Id, so the two constants name different
        /// keys.
        /// </summary>
        public const string ProductId = "ProductId";

        public const string REBATE_ID = "Rebate_id";

        public const string REBATE_CATEGORY_NAME = "Rebate_category_name";

        public const string REBATE_CATEGORY_ID = "Rebate_category_id";

        public const string SECURE_CHOICE_ASSURANCE_ID = "Secure_choice_assurance_id";

        public const string VIDEO_DESC = "videoDesc";

        public const string VIDEO_URL = "videoUrl";

        /// <summary>
        /// This is productName, while Firebase.Bundle.Product_Name is product_name, so the two
        /// cannot be swapped.
        /// </summary>
        public const string PRODUCT_NAME = "productName";

        public const string PDF_URL = "PDFUrl";

        public const string PDF_NAME = "PDFName";

        public const string PEST_ID = "pestId";

        public const string PRODUCT_ONLINE_URL = "product_online_url";

        public const string PRODUCT_PATH = "product_path";

        public const string THUMBNAIL_VIDEO_ID = "video_id";

        public const string IS_FROM_MIXING_CALCULATION = "isFromMixingCalculation";

        public const string DOCUMENT_TYPE = "document_type";

        public const string TREATMENT_UNIQUE_ID = "unique_id";

        /// <summary>
        /// Region code that selects the NA variant of features.
        /// </summary>
        public const string CountryCode = "NA";

        public const string LaunchStatus = "launchStatus";

        public const string UserPasswordNotValid = "userPasswordNotValid";

        public const string Video_Category_Id = "video_category_id";

        public const string IS_DEFAULT_MENU_ITEM = "is_default_menu_item";

        public const string MenuItemId = "MenuItemId";

        public const string CountryId = "CountryId";

        public const string IsDynamicItemPreference = "isDynamicItemPreference";

        public const string DynamicItemPreference = "dynamicItemPreference";

        public const string IsLanguageSelected = "isLanguageSelected";

        public const string IsBannerNotification = "isBannerNotification";

        /// <summary>
        /// Has the same text as Firebase.Bundle.Email_Address, so either constant reads the same
        /// key.
        /// </summary>
        public const string Email_Address = "email_address";

        public const string languageId = "languageid";

        public const string Edit_Personal_Info = "edit_personal_info";

        public const string IS_NEED_YOUR_SUPPORT = "is_need_your_support";

        public const string ADD_IMAGE_BUTTON = "add_image_button";

        public const string Program_Overview_Id = "program_overview_id";

        public const string DB_VERSION = "db_version";

        /// <summary>
        /// Platform name sent when registering the device.
        /// </summary>
        public const string Registration_Type = "Android";

        public const string ForceLogout = "forcelogout";

        public const string Image_List_Type = "image_list_type";

        public const string Image_Position = "image_position";

        /// <summary>
        /// Members take the numbers 0 to 2 in declaration order. If a value is passed as an
        /// integer, inserting a member before Banner shifts Banner from 2 to 3.
        /// </summary>
        public enum ImageListType
        {
            ProgramOverview,
            Summerpay,
            Banner
        }

        /// <summary>
        /// These numbers match the NotificationTypeId value in push payloads, so they must not be
        /// renumbered.
        /// </summary>
        public enum NotificationTypeId
        {
            /// <summary>
            /// The values start at 1, so the default 0 of an unset enum field matches no member.
            /// </summary>
            NorritorVideoAdded = 1,
            PPMVideoAdded = 2,
            Text = 3,
            SupportResponse = 4,
            Product = 5
        }

        /// <summary>
        /// Order matters if these values are stored or compared as integers.
        /// </summary>
        public enum MenuItemEnum
        {
            /// <summary>
            /// Calculator is 0 and None is 9. Adding a member anywhere before None raises None's
            /// number, along with the number of every member after the insertion point.
            /// </summary>
            Calculator,
            Products,
            Support,
            Pests,
            Labels,
            Videos,
            PestPartners,
            SecureChoice,
            TreatmentReports,
            None
        }
    }
}
