/*
 * Keeps the paths of four SQLite files in the platform's personal folder and prepares their
 * tables. Initialize must run first: it sets every path and then either builds all tables for a
 * new install or, when the main file already exists, hands over to UpdateDatabase. UpdateDatabase
 * moves older files forward in steps, driven by a version row kept in the user file. GetDatabase
 * then opens connections against these paths. Delete removes the main and user files, so the next
 * Initialize takes the new-install path again; the translations and country-language files are
 * left in place.
 */
using System;
using System.IO;
using System.Linq;
using Norritor.PPM.Mobile.Shared.Models;
using SQLite;

namespace Norritor.PPM.Mobile.Shared.DataAccess
{
    internal class Database
    {
        /// <summary>
        /// Exposed through SyncLock for callers to lock on; no method in this class takes this lock
        /// itself.
        /// </summary>
        private static object syncLock = new object();

        private static Database instance = new Database();

        /// <summary>
        /// Full paths are empty until Initialize sets them. IsDataBaseExists and Delete also set
        /// the main path, and Delete also sets the user path.
        /// </summary>
        private string databaseFileFullName = string.Empty;
        private string userDatabaseFileFullName = string.Empty;
        private string translationsDatabaseFileFullName = string.Empty;
        private string countryLanguageDatabaseFileFullName = string.Empty;


        /// <summary>
        /// The constructor is private, so the single static instance is the only one.
        /// </summary>
        private Database()
        {
           
        }

        public static Database Instance => instance;

        public static object SyncLock => syncLock;

        internal string UserDatabaseFileFullName => userDatabaseFileFullName;

        internal string TranslationsDatabaseFileFullName => translationsDatabaseFileFullName;

        internal string CountryLanguageDatabaseFileFullName => countryLanguageDatabaseFileFullName;

        public void Initialize(IPlatformSpecific platform)
        {

            // Init is called before any path is built from PersonalFolder.
            platform.Init();
            // The file names are fixed strings, and the same names are built again in
            // IsDataBaseExists, Delete and UpdateDatabase, so renaming a file means changing every
            // one of those places.
            countryLanguageDatabaseFileFullName = Path.Combine(platform.PersonalFolder, "Norritor.PPM.CountryLanguage.db");
            translationsDatabaseFileFullName = Path.Combine(platform.PersonalFolder, "Norritor.PPM.Translations.db");
            databaseFileFullName = Path.Combine(platform.PersonalFolder, "Norritor.PPM.db");
            userDatabaseFileFullName = Path.Combine(platform.PersonalFolder, "Norritor.PPM.User.db");
            // The folder must exist before any connection below opens a file in it.
            if (!platform.DirectoryExists(platform.PersonalFolder))
            {
                platform.CreateDirectory(platform.PersonalFolder);
            }

            // Only the main file decides the branch. If it is missing, all four files get their
            // tables. If it is present, only the upgrade steps run, whatever state the other three
            // files are in.
            if (!platform.FileExists(databaseFileFullName))
            {
               
                // Any exception stops table creation at that point and is shown through
                // ShowMessage instead of being rethrown, so Initialize returns normally and any
                // tables already made remain.
                try
                {
                    // Each using block closes its connection before the next file is opened.
                    using (var db = new SQLiteConnection(countryLanguageDatabaseFileFullName))
                    {
                        db.CreateTable<Models.Language>();
                        db.CreateTable<Models.Country>();
                        db.CreateTable<Models.CountryLanguage>();
                        db.CreateTable<Models.UserPreference>();
                    }
                    using (var db = new SQLiteConnection(translationsDatabaseFileFullName))
                    {
                        db.CreateTable<Models.Translation>();
                    }
                    using (var db = new SQLiteConnection(databaseFileFullName))
                    {
                        db.CreateTable<Models.AccountType>();
                        db.CreateTable<Models.ApplicationCalculationRate>();
                        db.CreateTable<Models.ApplicationMetdhod>();
                        db.CreateTable<Models.ApplicationRate>();

                        db.CreateTable<Models.Business>();
                        
                        db.CreateTable<Models.CalculationFormula>();
                        db.CreateTable<Models.CalculationField>();

                        db.CreateTable<Models.Distributor>();
                        db.CreateTable<Models.DownloadStatus>();

                        db.CreateTable<Models.InfestationLevel>();
                        db.CreateTable<Models.LabelMarket>();
                        db.CreateTable<Models.LabelledPest>();
                        db.CreateTable<Models.Market>();
                        db.CreateTable<Models.IndicationType>();
                        db.CreateTable<Models.PPMVideoCategory>();

                        db.CreateTable<Models.Pest>();
                        db.CreateTable<Models.PestPartner>();
                        db.CreateTable<Models.PestPartnerRebet>();
                        db.CreateTable<Models.PestPartnerRebetCategory>();
                        db.CreateTable<Models.PestPartnerRebetCategoryProduct>();
                        db.CreateTable<Models.PestPartnerVideo>();

                        db.CreateTable<Models.Product>();
                        db.CreateTable<Models.ProductAdditionalDocuments>();
                        db.CreateTable<Models.ProductAccountType>();
                        db.CreateTable<Models.ProductLabel>();
                        db.CreateTable<Models.ProductLabelMarket>();
                        db.CreateTable<Models.ProductLabelPest>();
                        db.CreateTable<Models.ProductLabelState>();
                        db.CreateTable<Models.ProductPest>();
                        db.CreateTable<Models.ProductSpecialLabel>();
                        db.CreateTable<Models.ProductSpecialLabelUseAgainst>();
                        db.CreateTable<Models.ProductType>();
                        db.CreateTable<Models.ProductVenue>();
                        db.CreateTable<Models.SecureChoice>();
                        db.CreateTable<Models.SecureChoiceAssurance>();
                        db.CreateTable<Models.SecureChoiceAssuranceDocument>();
                        db.CreateTable<Models.SecureChoiceAssurancePest>();
                        db.CreateTable<Models.SecureChoiceAssuranceProduct>();
                        db.CreateTable<Models.SecureChoiceAssuranceProtocol>();
                        db.CreateTable<Models.SecureChoiceAssuranceVideo>();
                        db.CreateTable<Models.State>();
                        db.CreateTable<Models.StringArrayItem>();
                        db.CreateTable<Models.SupportContact>();
                        db.CreateTable<Models.TankSize>();
                        db.CreateTable<Models.Territory>();
                        db.CreateTable<Models.TerritoryManager>();
                        db.CreateTable<Models.TerritoryManagerState>();

                        db.CreateTable<Models.Venue>();
                        db.CreateTable<Models.Video>();
                        db.CreateTable<Models.VideoCategory>();
                        db.CreateTable<Models.VideoProduct>();

                        db.CreateTable<Models.ClientWebJob>();
                        db.CreateTable<Models.ClientWebJobDetails>();
                        db.CreateTable<Models.MobileException>();
                        db.CreateTable<Models.Translation>();
                        db.CreateTable<IndicationType>();
                        db.CreateTable<Models.PestPartnerKeyProgramDate>();
                        db.CreateTable<Models.PestPartnerProgramOverview>();
                        db.CreateTable<Models.PestPartnerBannerImage>();
                        db.CreateTable<Models.PestPartnerSectionImage>();
                        db.CreateTable<Models.PestPartnerSummerPay>();
                        db.CreateTable<Models.PestPartnerSummerPayImage>();
                    }
                    using (SQLiteConnection db = new SQLiteConnection(userDatabaseFileFullName))
                    {
                        db.CreateTable<Models.AppUser>();
                        db.CreateTable<Models.Favourite>();
                        db.CreateTable<Models.Filter>();
                        db.CreateTable<Models.PPMVideo>();
                        db.CreateTable<Models.SupportRequestForm>();
                        db.CreateTable<Models.SupportRequestMarket>();
                        db.CreateTable<Models.TreatmentReport>();
                        db.CreateTable<Models.TreatmentProduct>();
                        db.CreateTable<Models.TreatmentUserProduct>();
                        db.CreateTable<Models.TreatmentImage>();
                        db.CreateTable<Models.TreatmentAbout>();
                        db.CreateTable<Models.UserDownload>();
                        db.CreateTable<Models.BaseModel>();
                        db.CreateTable<Models.PrivacyPolicy>();
                        db.CreateTable<Models.TermAndCondition>();
                        db.CreateTable<Models.TreatmentMethod>();
                       
                        db.CreateTable<Models.VersionModel>();
                        // A new user file starts at version 4. On later starts UpdateDatabase
                        // therefore matches none of its tests (below 2, exactly 2, exactly 3) and
                        // changes nothing.
                        db.Execute("INSERT INTO VersionModel (Id,VersionCode,CreatedOn) VALUES (1,4,DATETime()) ");
                    }
                }
                catch (Exception e)
                {
                    platform.ShowMessage(e.Message);
                }
            }
            else
            {
                UpdateDatabase(platform);
            }
        }

        /// <summary>
        /// Returns whether the personal folder exists, not whether the main file does. It also sets
        /// the main path, so GetDatabase with a blank name can open that file afterwards.
        /// </summary>
        public bool IsDataBaseExists(IPlatformSpecific platform)
        {
            databaseFileFullName = Path.Combine(platform.PersonalFolder, "Norritor.PPM.db");
            return platform.DirectoryExists(platform.PersonalFolder);
        }

        /// <summary>
        /// Only the main and user files are removed, and each one is deleted only if present. The
        /// paths are rebuilt here, so this works even without a prior Initialize.
        /// </summary>
        internal void Delete(IPlatformSpecific platform)
        {
            databaseFileFullName = Path.Combine(platform.PersonalFolder, "Norritor.PPM.db");
            if (platform.FileExists(databaseFileFullName))
            {
                platform.DeleteFile(databaseFileFullName);
            }

            userDatabaseFileFullName = Path.Combine(platform.PersonalFolder, "Norritor.PPM.User.db");
            if (platform.FileExists(userDatabaseFileFullName))
            {
                platform.DeleteFile(userDatabaseFileFullName);
            }
        }

        /// <summary>
        /// A null, empty or whitespace name opens the main file. Any other value is used as a full
        /// path, for example UserDatabaseFileFullName. Each call returns a new connection that this
        /// class keeps no reference to, so closing it is up to the caller.
        /// </summary>
        internal SQLiteConnection GetDatabase(string databaseFileName)
        {
            if (string.IsNullOrWhiteSpace(databaseFileName))
            {
                return new SQLiteConnection(databaseFileFullName);
            }
            return new SQLiteConnection(databaseFileName);
        }

        /// <summary>
        /// Each start runs, in order, every step that the stored version still needs. A device at
        /// version 2 therefore reaches 4 in one start. Every step ends by writing its new code to
        /// the version row.
        /// </summary>
        public void UpdateDatabase(IPlatformSpecific options)
        {
            // The version row lives in the user file, and this same connection is used for step
            // one's user-file tables.
            SQLiteConnection _conn = new SQLiteConnection(Path.Combine(options.PersonalFolder, "Norritor.PPM.User.db"));
            //check version 
            VersionModel _versionModel = new VersionModel();
            // If the VersionModel table does not exist, the query throws and the empty catch keeps
            // the newly built VersionModel, so step one runs.
            try
            {
                // If the table exists but has no row, FirstOrDefault returns null, and a fresh
                // VersionModel with code 0 is used instead.
                _versionModel = _conn.Table<VersionModel>().Select(a => a).FirstOrDefault() ?? new VersionModel();
            }
            catch (Exception e)
            {
             
            }
           
            // Step one handles codes 0 and 1; the first test is already covered by the second. It
            // adds tables to the translations, country-language, main and user files, creates the
            // version table, inserts row 1 with code 2, and then adds columns.
            if (_versionModel.VersionCode == 0 || _versionModel.VersionCode < 2)
            {
                try
                {
                    var conTranslations = new SQLiteConnection(Path.Combine(options.PersonalFolder, "Norritor.PPM.Translations.db"));
                
                    conTranslations.CreateTable<Models.Translation>();
                    var conCountryLanguage = new SQLiteConnection(Path.Combine(options.PersonalFolder, "Norritor.PPM.CountryLanguage.db"));
                    conCountryLanguage.CreateTable<Models.Country>();
                    conCountryLanguage.CreateTable<Models.Language>();
                    conCountryLanguage.CreateTable<Models.CountryLanguage>();
                    conCountryLanguage.CreateTable<Models.UserPreference>();
                    var conShared = new SQLiteConnection(Path.Combine(options.PersonalFolder, "Norritor.PPM.db"));
                    conShared.CreateTable<Models.IndicationType>();
                    conShared.CreateTable<Models.PestPartnerBannerImage>();
                    conShared.CreateTable<Models.PestPartnerKeyProgramDate>();
                    conShared.CreateTable<Models.PestPartnerProgramOverview>();
                    conShared.CreateTable<Models.PestPartnerSectionImage>();
                    conShared.CreateTable<Models.PestPartnerSummerPay>();
                    conShared.CreateTable<Models.PestPartnerSummerPayImage>();
                    conShared.CreateTable<Models.ProductAdditionalDocuments>();
                    _conn.CreateTable<Models.TreatmentAbout>();
                    _conn.CreateTable<Models.TreatmentUserProduct>();
                    _conn.CreateTable<Models.TreatmentImage>();
                    _conn.CreateTable<Models.TreatmentMethod>();
                    // The version table must exist before the insert below writes to it.
                    _conn.CreateTable<VersionModel>();

                    var _conVersion = new SQLiteConnection(Path.Combine(options.PersonalFolder, "Norritor.PPM.User.db"));
                    // The in-memory code becomes 2 right after this insert and before the ALTER
                    // statements, so step two still runs in this same start even if an ALTER
                    // throws. If anything before this point throws, the code stays below 2 and no
                    // later step runs until the next start.
                    _conVersion.Execute("INSERT INTO VersionModel (Id,VersionCode,CreatedOn) VALUES (1,2,DATETime()) ");
                    _versionModel.VersionCode = 2;
                    // All ALTER statements share one try. The first one that throws, for example
                    // because the column already exists, skips every statement after it in this
                    // step, and the catch discards the error.
                    _conVersion.Execute("ALTER TABLE AppUser ADD IsNotificationAllow  bit default true");
                    _conVersion.Execute("ALTER TABLE AppUser ADD LanguageId  integer null");
                    _conVersion.Execute("ALTER TABLE AppUser ADD EmailAddress string");
                    _conVersion.Execute("ALTER TABLE SupportRequestForm ADD Response string");
                    _conVersion.Execute("ALTER TABLE TreatmentReport ADD ReportNumber string");
                    _conVersion.Execute("ALTER TABLE TreatmentReport ADD InspectionDescription string");
                    _conVersion.Execute("ALTER TABLE TreatmentReport ADD TreatmentDetails string");
                    _conVersion.Execute("ALTER TABLE TreatmentReport ADD Recommendations string");
                    _conVersion.Execute("ALTER TABLE TreatmentReport ADD IndicationTypeId integer null");
                    _conVersion.Execute("ALTER TABLE TreatmentReport ADD IsSaved bit default false");
                    _conVersion.Execute("ALTER TABLE TreatmentReport ADD TreatmentAboutUniqueId string");
                    _conVersion.Execute("ALTER TABLE PPMVideo ADD IsSaved bit default false");
                    _conVersion.Execute("ALTER TABLE PrivacyPolicy ADD LanguageId  integer null");
                    _conVersion.Execute("ALTER TABLE TermAndCondition ADD LanguageId  integer null");

                    // The same pattern applies to the main file. Columns added as integer null
                    // read as null on existing rows.
                    var conn = new SQLiteConnection(Path.Combine(options.PersonalFolder, "Norritor.PPM.db"));
                    conn.Execute("ALTER TABLE AccountType ADD LanguageId  integer null");
                    conn.Execute("ALTER TABLE ApplicationCalculationRate ADD LanguageId  integer null");
                    conn.Execute("ALTER TABLE ApplicationMetdhod ADD LanguageId  integer null");
                    conn.Execute("ALTER TABLE Business ADD LanguageId  integer null");
                    conn.Execute("ALTER TABLE Distributor ADD LanguageId  integer null");
                    conn.Execute("ALTER TABLE InfestationLevel ADD LanguageId  integer null");
                    conn.Execute("ALTER TABLE LabelledPest ADD LanguageId  integer null");
                    conn.Execute("ALTER TABLE LabelMarket ADD LanguageId  integer null");
                    conn.Execute("ALTER TABLE Pest ADD LanguageId  integer null");
                    conn.Execute("ALTER TABLE PestPartner ADD LanguageId  integer null");
                    conn.Execute("ALTER TABLE Product ADD LanguageId  integer null");
                    conn.Execute("ALTER TABLE ProductType ADD LanguageId  integer null");
                    conn.Execute("ALTER TABLE SecureChoice ADD LanguageId  integer null");
                    conn.Execute("ALTER TABLE SupportContact ADD LanguageId  integer null");
                    conn.Execute("ALTER TABLE TankSize ADD LanguageId  integer null");
                    conn.Execute("ALTER TABLE Territory ADD LanguageId  integer null");
                    conn.Execute("ALTER TABLE TerritoryManager ADD LanguageId  integer null");
                    conn.Execute("ALTER TABLE Venue ADD LanguageId  integer null");
                    conn.Execute("ALTER TABLE Video ADD LanguageId  integer null");
                    conn.Execute("ALTER TABLE VideoCategory ADD LanguageId  integer null");
                    conn.Execute("ALTER TABLE Country  ADD IsSelected  bit default false");
                    conn.Execute("ALTER TABLE Country ADD IsLanguageShow  bit default false");
                    conn.Execute("ALTER TABLE Country ADD LanguageId  integer default 0");
                    conn.Execute("ALTER TABLE Country ADD FlagImage string");
                }
                catch (Exception e)
                {
                }
            }
            // Step two runs from code 2, whether that code was stored or just reached in step one.
            // It adds IsDeleted and IsSaved flags to the user-file tables, empties them, and
            // records code 3.
            if (_versionModel.VersionCode == 2)
            {
                try
                {

                    var conn  = new SQLiteConnection(Path.Combine(options.PersonalFolder, "Norritor.PPM.User.db"));
                    conn.Execute("ALTER TABLE TreatmentAbout ADD IsDeleted  bit default false");
                    conn.Execute("ALTER TABLE TreatmentReport ADD IsDeleted bit default false");
                    conn.Execute("ALTER TABLE TreatmentProduct ADD IsDeleted bit default false");
                    conn.Execute("ALTER TABLE TreatmentUserProduct ADD IsDeleted bit default false");
                    conn.Execute("ALTER TABLE TreatmentMethod ADD IsDeleted bit default false");
                    conn.Execute("ALTER TABLE TreatmentImage ADD IsDeleted bit default false");
                    conn.Execute("ALTER TABLE SupportRequestForm ADD IsSaved bit default false");
                    conn.Execute("ALTER TABLE SupportRequestForm ADD IsDeleted bit default false");
                    conn.Execute("ALTER TABLE SupportRequestMarket ADD IsDeleted bit default false");
                    // These DELETE statements remove every row from the support-request and
                    // treatment tables, so any reports or requests stored on the device before
                    // this step are gone afterwards.
                    conn.Execute("DELETE FROM SupportRequestMarket");
                    conn.Execute("DELETE FROM SupportRequestForm");
                    conn.Execute("DELETE FROM TreatmentAbout");
                    conn.Execute("DELETE FROM TreatmentReport");
                    conn.Execute("DELETE FROM TreatmentProduct");
                    conn.Execute("DELETE FROM TreatmentUserProduct");
                    conn.Execute("DELETE FROM TreatmentMethod");
                    conn.Execute("DELETE FROM TreatmentImage");
                    // The UPDATE depends on row Id 1, which either the install or step one wrote.
                    // Raising the in-memory code to 3 lets step three follow at once, so a device
                    // at 0 can reach 4 in one start when nothing throws.
                    conn.Execute("UPDATE VersionModel SET VersionCode = 3, CreatedOn = DATETime() WHERE Id = 1");
                    _versionModel.VersionCode = 3;
                }
                catch (Exception ex)
                {

                }
            }
            // Step three replaces Distributor in the main file. Dropping and recreating it from
            // the current model discards its rows and gives it the model's current columns.
            if (_versionModel.VersionCode == 3)
            {
                try
                {
              

                    var _conShared = new SQLiteConnection(Path.Combine(options.PersonalFolder, "Norritor.PPM.db"));
                    var _conUser  = new SQLiteConnection(Path.Combine(options.PersonalFolder, "Norritor.PPM.User.db"));
                    // If the drop or the create throws, the update to 4 below is skipped, and this
                    // step runs again on the next start.
                    _conShared.Execute("Drop TABLE Distributor");
                    _conShared.CreateTable<Models.Distributor>();
                    // Only the stored row is set to 4; the in-memory code stays 3, and nothing
                    // after this reads it.
                    _conUser.Execute("UPDATE VersionModel SET VersionCode = 4, CreatedOn = DATETime() WHERE Id = 1");
                }
                catch (Exception ex)
                {

                }
            }
        }
    }
}
