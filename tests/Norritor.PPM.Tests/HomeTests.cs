/*
 * Tests the first content download, the background sync pass and Home, each on a fresh
 * AppTestHost. Local helpers read the device's state directly: Personal builds paths under the
 * platform's personal folder, ProductName reads one product from the local database, and
 * SignedUpAs picks a country on the device and stores a signed-in user of it. Tests then relaunch
 * SplashActivity so the app downloads and routes on its own. They check both the screen dump and
 * what DataService, TreatmentService and the server's tables hold. Failures are caused from
 * outside: a directory blocking an image path, the network switched off, or the server disposed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using Norritor.PPM.Mobile.Shared;
using Norritor.PPM.Mobile.Shared.Models;
using Norritor.PPM.Mobile.Shared.Service;
using SQLite;
using Xunit;

namespace Norritor.PPM.Tests
{
    // The first data download, the background sync pass and Home, on the device against the server stand-in.
    [Collection("AppSession")]
    public class HomeTests
    {
        /// <summary>
        /// Prefixes the parts with the personal folder, e.g. Personal("OfflineFiles",
        /// "productimages", "x.png") gives &lt;personal&gt;/OfflineFiles/productimages/x.png, where
        /// the tests look for downloaded files.
        /// </summary>
        private static string Personal(params string[] parts) => Path.Combine(new[] { AppSession.Instance.Platform.PersonalFolder }.Concat(parts).ToArray());

        private static string ProductName(int id)
        {
            string name = null;
            // The value leaves the lambda through the captured local; it stays null when no
            // product has the id.
            DataService.Instance.Execute(db => name = db.Table<Product>().Where(x => x.Id == id).FirstOrDefault()?.Name);
            return name;
        }

        // After the country (and for FR the first language) is chosen, a user of that country (1 NA, 2 FR) as sign-up or login stores it.
        private static string SignedUpAs(AppTestHost app, int countryId)
        {
            // A new address on each call, so no two users made in a run share one.
            var email = "home." + Guid.NewGuid().ToString("N") + "@example.com";
            // Maps the country id to its list row: 1 gives row 0 (North America), 2 gives row 1
            // (France).
            app.Run("item countryrecyclerview " + (countryId - 1), "tap textViewNext", "wait");
            if (countryId == 2)
            {
                // France also needs a language; row 0 is taken, then the user is signed up on the
                // device, which for France also logs in.
                app.Run("item languagerecyclerview 0", "tap textViewNext", "wait");
                AppStartTests.SignUpFrenchUser(email);
                return email;
            }
            // North America: the user is created and verified on the server by HTTP, then logged
            // in through AccountService so that the device stores the user too.
            app.Register(email, true);
            Assert.True(AccountService.Instance.Login(new UserLogin { Username = email, Password = "Secret123", CountryId = 1, LanguageId = 1 }).IsSuccess);
            return email;
        }

        [Fact]
        public void FirstDownloadShowsItsProgressAndResumesAfterAFailedSection()
        {
            using (var app = new AppTestHost())
            {
                // North America is chosen, with no user signed in.
                app.Run("item countryrecyclerview 0", "tap textViewNext", "wait");
                // A folder where an image of Images.zip must go: the images section fails after the sections before it.
                var obstacle = Directory.CreateDirectory(Personal("OfflineFiles", "productimages", "bifenox_logo.png"));
                // Skip starts the download; the directory sitting at the image's path makes the
                // images section fail, leaving progress at 92/100 and the error alert on screen.
                var screen = app.Run("tap skipLabel", "wait 2000", "screen");
                Assert.Contains("activity: DownloadProductsActivity", screen);
                Assert.Contains("downloadingProgressBar  ProgressBar  progress: 92/100", screen);
                Assert.Contains("message: Downloading Data Error Alert", screen);
                // The flags of the sections before the images are set and the zip and overall
                // flags are not, which is what lets a resumed run skip the finished sections.
                var status = DataService.Instance.GetDownloadStatus();
                Assert.True(status.IsMasterDataDownloaded && status.IsProductsDownloaded && status.IsVideosDownloaded);
                Assert.False(status.IsZipDownloaded || status.IsAllDataDownloaded);

                // The sections already stored are not fetched again: a local edit of a product outlives the resumed run.
                DataService.Instance.Execute(db => db.Execute("UPDATE Product SET Name = ? WHERE Id = ?", "Kept locally", 101));
                // Removing the directory lets the images section succeed on the next attempt.
                obstacle.Delete();
                // Turning the network off shows the stopped text; turning it on resumes the
                // download, which completes and opens Home.
                Assert.Contains("Downloadingstopped", app.Run("net off", "screen"));
                Assert.Contains("activity: HomeActivity", app.Run("net on", "wait 2000", "screen"));
                Assert.True(DataService.Instance.GetDownloadStatus().IsAllDataDownloaded);
                Assert.True(File.Exists(Personal("OfflineFiles", "productimages", "bifenox_logo.png")));
                // The local rename made before resuming survives, so the products section was not
                // fetched again.
                Assert.Equal("Kept locally", ProductName(101));
            }
        }

        [Fact]
        public void FailedDownloadAlertLogsTheUserOutToLogin()
        {
            using (var app = new AppTestHost())
            {
                // A signed-up French user whose content was never downloaded.
                SignedUpAs(app, 2);
                // With the server gone, the download started by the launch fails and the alert
                // dialog appears.
                app.Server.Dispose();
                var screen = app.Run("start SplashActivity", "wait 2500", "wait", "screen");
                Assert.Contains("dialog: AlertDialog", screen);
                // Confirming the alert opens login with no current user, and the master data is
                // still unmarked.
                Assert.Contains("activity: LoginActivity", app.Run("tap \"OK\"", "wait", "screen"));
                Assert.Null(AccountService.Instance.GetCurrentUser());
                Assert.False(DataService.Instance.GetDownloadStatus().IsMasterDataDownloaded);
            }
        }

        [Fact]
        public void LoginDownloadsTheContentZipWhenTheServerHoldsOne()
        {
            // The bundle is written under the test output's data folder for the server to offer at
            // login; the finally block deletes it so later tests find no bundle.
            var contentZip = Path.Combine(AppContext.BaseDirectory, "data", "Content.zip");
            using (var app = new AppTestHost())
            {
                var email = SignedUpAs(app, 2);
                // Logging out leaves the download to the login flow below.
                AccountService.Instance.LogoutUser(AppSession.Instance.Platform);
                // The bundle: the content database with one of the country's products, and that product's image.
                var db = Path.Combine(app.Server.StateDir, "Norritor.PPM.db");
                // The device's own database is copied into the server's state folder as the
                // bundle's database, so it has the schema the app opens; product 201 is added to
                // this copy only.
                File.Copy(Personal("Norritor.PPM.db"), db);
                using (var connection = new SQLiteConnection(db))
                {
                    connection.Insert(new Product { Id = 201, Name = "Zipped product", ModifiedOn = new DateTime(2030, 1, 1), Image = "productimages/Zipped.png" });
                }
                try
                {
                    // The zip holds the database and a small image file at
                    // OfflineFiles/productimages/zipped.png.
                    using (var zip = ZipFile.Open(contentZip, ZipArchiveMode.Create))
                    {
                        zip.CreateEntryFromFile(db, "Norritor.PPM.db");
                        using (var png = new StreamWriter(zip.CreateEntry("OfflineFiles/productimages/zipped.png").Open())) { png.Write("png"); }
                    }
                    // Logging in through the screens fetches and unpacks the bundle before Home.
                    var screen = app.Run("tap loginbtn", "type emailEtext " + email, "type passwordEtext Secret123", "tap loginbtn", "wait 2000", "screen");
                    Assert.Contains("activity: HomeActivity", screen);
                }
                finally
                {
                    File.Delete(contentZip);
                }
                // Product 201 exists locally only through the bundle, and its image path was
                // rewritten from "productimages/Zipped.png" to the file under the personal folder,
                // which exists.
                Assert.Equal("Zipped product", ProductName(201));
                string image = null;
                DataService.Instance.Execute(c => image = c.Table<Product>().Where(x => x.Id == 201).First().Image);
                Assert.Equal(Personal("OfflineFiles", "productimages", "zipped.png"), image);
                Assert.True(File.Exists(image));
                Assert.True(DataService.Instance.GetDownloadStatus().IsAllDataDownloaded);
                // The downloaded zip no longer sits in the personal folder after unpacking.
                Assert.False(File.Exists(Personal("Content.zip")));
            }
        }

        [Fact]
        public void SyncPassBringsInChangesMadeElsewhereAndSendsUnsyncedReportsAndErrors()
        {
            using (var app = new AppTestHost())
            {
                var email = SignedUpAs(app, 2);
                // The French user's relaunch downloads the content and reaches Home.
                Assert.Contains("activity: HomeActivity", app.Run("start SplashActivity", "wait 2500", "wait 2000", "screen"));

                // A report written on this device, not yet sent, and one the same user saved from another device.
                TreatmentService.Instance.SaveTreatment(new TreatmentReport { CustomerName = "Written here", Date = DateTime.UtcNow, TargetPestId = 1, ModifiedOn = DateTime.UtcNow.AddMinutes(-5) });
                // An exception logged on the device, for the sync pass to send.
                LogService.Instance.LogException(new InvalidOperationException("Logged on the device"));
                using (var http = new HttpClient())
                {
                    // The user's access token from the server's records authorises a report posted
                    // as if from another device.
                    http.DefaultRequestHeaders.TryAddWithoutValidation("Authorization", (string)app.Server.User(email)["AccessToken"]);
                    var body = new JsonObject { ["UniqueId"] = Guid.NewGuid().ToString(), ["CustomerName"] = "Written elsewhere", ["Date"] = "2026-02-01T10:00:00", ["TargetPestId"] = 1 };
                    Assert.True(http.PostAsync(app.Server.Url + "/api/FR/Treatment/SyncTreatmentReport", new StringContent(body.ToJsonString(), Encoding.UTF8, "application/json")).Result.IsSuccessStatusCode);
                }

                // Offline the pass does nothing.
                app.Run("net off");
                // With the network off, CheckForUpdates sends nothing, so the server's state file
                // does not hold the local report.
                DataService.Instance.CheckForUpdates();
                Assert.DoesNotContain("Written here", File.ReadAllText(Path.Combine(app.Server.StateDir, "state.json")));

                app.Run("net on");
                // Online, the pass runs in the background; the loop polls every 100 ms, at most 50
                // times (about 5 seconds), until each local report is marked synced.
                DataService.Instance.CheckForUpdates();
                List<TreatmentReport> local = null;
                for (int i = 0; i < 50; i++)
                {
                    TreatmentService.Instance.UserExecute(db => local = db.Table<TreatmentReport>().ToList());
                    if (local.All(x => x.IsSynced)) { break; }
                    Thread.Sleep(100);
                }
                // Both reports are now local, each synced with a positive id, the local one
                // reached the server's treatments and the logged exception its exceptions table.
                Assert.Equal(new[] { "Written elsewhere", "Written here" }, local.Select(x => x.CustomerName).OrderBy(x => x));
                Assert.All(local, x => Assert.True(x.IsSynced && x.Id > 0));
                Assert.Contains(app.Server.Table("treatments"), x => (string)x["CustomerName"] == "Written here");
                Assert.Contains("Logged on the device", app.Server.Table("exceptions").ToJsonString());
            }
        }

        [Fact]
        public void HomeShowsTheTilesHeaderAndNavigationOfTheUsersCountry()
        {
            using (var app = new AppTestHost())
            {
                // North America's Home: pp and secure choice tabs, no reports tab, and the bell
                // showing unread.
                SignedUpAs(app, 1);
                var screen = app.Run("start SplashActivity", "wait 2500", "wait 2000", "screen");
                Assert.Contains("activity: HomeActivity", screen);
                Assert.Contains("\npp_navigation  TextView", screen);
                Assert.Contains("secure_choice_navigation", screen);
                Assert.DoesNotContain("reports_navigation", screen);
                Assert.Contains("ic_notifs_bell_icon  ImageView  image: drawable/ic_notificationbell_unread", screen);

                // The bell, bookmark and account icons each open their screen, and "back" returns
                // to Home.
                Assert.Contains("activity: NotificationActivity", app.Run("tap ic_notifs_bell_icon", "wait", "screen"));
                Assert.Contains("activity: BookmarksActivity", app.Run("back", "tap bookmark_icon", "wait", "screen"));
                Assert.Contains("activity: AccountActivity", app.Run("back", "tap ic_user_account_icon", "wait", "screen"));
                // The last feature visited joins the bottom navigation of the next one.
                screen = app.Run("back", "tap pests_layout", "wait", "menu navigation_product", "wait", "screen");
                Assert.Contains("activity: ProductListActivity", screen);
                Assert.Contains("navigation_product  BottomNavigationItemView  [x] \"Products\"", screen);
                Assert.Contains("-  BottomNavigationItemView  [ ] \"Pests\"", screen);
                // Relaunched, Home is the task's root again and clears that item.
                app.Device.Start();
                screen = app.Run("wait 2500", "wait 2000", "tap products_layout", "wait", "screen");
                Assert.Contains("navigation_product  BottomNavigationItemView  [x] \"Products\"", screen);
                Assert.DoesNotContain("\"Pests\"", screen);
            }
            // A second host for France: the reports tab has its French label and the North America
            // tabs are gone.
            using (var app = new AppTestHost())
            {
                SignedUpAs(app, 2);
                var screen = app.Run("start SplashActivity", "wait 2500", "wait 2000", "screen");
                Assert.Contains("reports_navigation  TextView  \"Traitement Rapport\"", screen);
                Assert.DoesNotContain("\npp_navigation", screen);
                Assert.DoesNotContain("secure_choice_navigation", screen);
            }
        }
    }
}
