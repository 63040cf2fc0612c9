/*
 * Tests how the shared library starts on a folder of SQLite files: each test builds a test
 * platform, optionally seeds database files with raw SQL, calls AppSession.Instance.Initialize,
 * and then inspects the files directly. The helpers open their own short-lived connections, so
 * checks see what the start wrote to disk. Schema upgrades are tracked by the VersionCode row in
 * the user database. Translation lookup and feature flags are checked through their services after
 * a start.
 */
using System.Collections.Generic;
using System.IO;
using Norritor.PPM.Mobile.Shared;
using Norritor.PPM.Mobile.Shared.Models;
using Norritor.PPM.Mobile.Shared.Service;
using SQLite;
using Xunit;

namespace Norritor.PPM.Tests
{
    // The start of the shared library: the databases, translations and feature flags.
    [Collection("AppSession")]
    public class SharedLibraryStartTests
    {
        /// <summary>
        /// Reads the schema version from the single VersionModel row with Id 1 in the user
        /// database; the using block closes the connection before the next check opens one.
        /// </summary>
        private static int Version(SharedLibraryTestPlatform platform)
        {
            using (var db = new SQLiteConnection(platform.PathOf("Norritor.PPM.User.db")))
            {
                return db.ExecuteScalar<int>("SELECT VersionCode FROM VersionModel WHERE Id = 1");
            }
        }

        /// <summary>
        /// GetTableInfo lists the table's columns, so this is false both when the column is absent
        /// and when the table itself has no rows of info, as for a missing table.
        /// </summary>
        private static bool HasColumn(string file, string table, string column)
        {
            using (var db = new SQLiteConnection(file))
            {
                return db.GetTableInfo(table).Exists(c => c.Name == column);
            }
        }

        /// <summary>
        /// Runs the statements in the given order on one connection, so a CREATE can be followed by
        /// INSERTs into the new table.
        /// </summary>
        private static void Sql(string file, params string[] statements)
        {
            using (var db = new SQLiteConnection(file))
            {
                foreach (var statement in statements) { db.Execute(statement); }
            }
        }

        [Fact]
        public void Start_on_a_fresh_folder_creates_every_table_at_version_4()
        {
            using (var platform = SharedLibraryTestPlatform.Start())
            {
                // Messages collects both shown messages and logged exceptions, so an empty list
                // means the start reported no errors.
                Assert.Empty(platform.Messages);
                Assert.Equal(4, Version(platform));
                Assert.True(HasColumn(platform.PathOf("Norritor.PPM.CountryLanguage.db"), "UserPreference", "Abbrivation"));
                Assert.True(HasColumn(platform.PathOf("Norritor.PPM.Translations.db"), "Translation", "Key"));
                Assert.True(HasColumn(platform.PathOf("Norritor.PPM.db"), "Distributor", "Website"));
                Assert.True(HasColumn(platform.PathOf("Norritor.PPM.db"), "SecureChoiceAssuranceDocument", "OnlineURL"));
                Assert.True(HasColumn(platform.PathOf("Norritor.PPM.User.db"), "SupportRequestForm", "IsDeleted"));
                Assert.True(HasColumn(platform.PathOf("Norritor.PPM.User.db"), "TreatmentAbout", "Logo"));
            }
        }

        [Fact]
        public void Start_on_a_database_made_before_versioning_runs_the_first_step()
        {
            // Built with new instead of Start so the files can be seeded before the library first
            // runs on the folder.
            using (var platform = new SharedLibraryTestPlatform())
            {
                // The folder must exist first, because opening a SQLite file does not create its
                // parent directories.
                Directory.CreateDirectory(platform.PersonalFolder);
                // These tables have no VersionModel, which is how a database from before
                // versioning looks to the start.
                Sql(platform.PathOf("Norritor.PPM.db"), "CREATE TABLE Product (Id integer primary key, Name varchar)");
                Sql(platform.PathOf("Norritor.PPM.User.db"), "CREATE TABLE AppUser (Id integer primary key, FirstName varchar)");

                AppSession.Instance.Initialize(platform);

                // After one start from this state the test expects the version to reach 2, not 4.
                Assert.Equal(2, Version(platform));
                Assert.True(HasColumn(platform.PathOf("Norritor.PPM.User.db"), "AppUser", "LanguageId"));
                Assert.True(HasColumn(platform.PathOf("Norritor.PPM.User.db"), "TreatmentAbout", "UniqueId"));
                Assert.True(HasColumn(platform.PathOf("Norritor.PPM.CountryLanguage.db"), "UserPreference", "CountryId"));
            }
        }

        [Fact]
        public void Start_on_version_2_runs_every_step_up_to_4_in_one_start()
        {
            using (var platform = new SharedLibraryTestPlatform())
            {
                Directory.CreateDirectory(platform.PersonalFolder);
                var user = platform.PathOf("Norritor.PPM.User.db");
                var main = platform.PathOf("Norritor.PPM.db");
                // The single Distributor row lets the later count show whether the upgrade kept or
                // dropped existing rows.
                Sql(main, "CREATE TABLE Distributor (Id integer primary key, DistributorName varchar)", "INSERT INTO Distributor VALUES (1, 'Old')");
                Sql(platform.PathOf("Norritor.PPM.Translations.db"), "CREATE TABLE Translation (Key varchar, Value varchar, ModifiedOn datetime)");
                // Version row Id 1 holds VersionCode 2, so the start should run only the steps
                // after 2.
                Sql(user, "CREATE TABLE AppUser (Id integer primary key, CountryCode varchar)",
                    "CREATE TABLE VersionModel (Id integer, VersionCode integer, CreatedOn datetime)", "INSERT INTO VersionModel VALUES (1, 2, 0)");
                // Each of these eight user tables gets one row with only a UniqueId column, giving
                // the upgrade old-shaped tables that hold data.
                foreach (var table in new[] { "TreatmentAbout", "TreatmentReport", "TreatmentProduct", "TreatmentUserProduct", "TreatmentMethod", "TreatmentImage", "SupportRequestForm", "SupportRequestMarket" })
                {
                    Sql(user, $"CREATE TABLE {table} (UniqueId varchar)", $"INSERT INTO {table} VALUES ('x')");
                }

                AppSession.Instance.Initialize(platform);

                Assert.Equal(4, Version(platform));
                Assert.True(HasColumn(user, "SupportRequestForm", "IsSaved"));
                using (var db = new SQLiteConnection(user))
                {
                    // Zero rows here means the upgrade emptied these tables rather than carrying
                    // the seeded 'x' rows over.
                    Assert.Equal(0, db.ExecuteScalar<int>("SELECT COUNT(*) FROM SupportRequestForm"));
                    Assert.Equal(0, db.ExecuteScalar<int>("SELECT COUNT(*) FROM TreatmentReport"));
                }
                Assert.True(HasColumn(main, "Distributor", "Phone"));
                using (var db = new SQLiteConnection(main))
                {
                    Assert.Equal(0, db.ExecuteScalar<int>("SELECT COUNT(*) FROM Distributor"));
                }
            }
        }

        [Fact]
        public void Translation_lookup_prefers_downloaded_text_then_built_in_text_then_the_key()
        {
            using (SharedLibraryTestPlatform.Start())
            {
                // Add stores a downloaded value and Load is called before lookup; the three
                // asserts then show the order: downloaded text, built-in text, and finally the key
                // itself.
                TranslationService.Instance.Add(new List<Translation> { new Translation { Key = "alert.ok", Value = "D'accord" } });
                TranslationService.Instance.Load();

                Assert.Equal("D'accord", TranslationService.Instance.GetByKey("alert.ok"));
                Assert.Equal("LOGIN", TranslationService.Instance.GetByKey("account.login"));
                Assert.Equal("no.such.key", TranslationService.Instance.GetByKey("no.such.key"));
            }
        }

        [Theory]
        [InlineData(1, true)]
        [InlineData(2, false)]
        public void Feature_flags_follow_the_stored_users_country(int countryId, bool isNA)
        {
            // Start runs first so the user database and its tables exist before a user is
            // inserted.
            using (var platform = SharedLibraryTestPlatform.Start())
            {
                // The second Initialize is needed so the feature service sees the newly stored
                // user's country.
                AccountService.Instance.UserExecute(db => db.Insert(new AppUser { Id = 5, CountryId = countryId, CountryCode = "C" + countryId }));
                AppSession.Instance.Initialize(platform);
                var features = FeatureService.Instance;

                // With country 1 these four flags are all true and the next five all false; with
                // country 2 every flag flips.
                Assert.Equal(new[] { isNA, isNA, isNA, isNA }, new[] { features.IsSecureChoiceEnabled(), features.IsPestParnterEnabled(), features.IsMixingCalculatorForNA(), features.IsSpecialLabelsForNA() });
                Assert.Equal(new[] { !isNA, !isNA, !isNA, !isNA, !isNA }, new[] { features.IsNeedYourSupportEnabled(), features.IsTreatmentReportEnabled(), features.IsSupportContactsForNonNA(), features.IsDecisionTreeForPestProductsEnabled(), features.IsTerritoryManagerForNonNA() });
            }
        }
    }
}
