/*
 * Runs the shared library's services the way the screens call them: accounts, data download, sync
 * and uploads. They talk to one in-process server that IClassFixture starts once for the whole
 * class. Because all tests share that server and its state, each one registers a new address made
 * unique with a Guid. Each test opens an online SharedLibraryTestPlatform to act as the device.
 * Tests get codes and temporary passwords the app never sees by reading the server's stored user
 * rows or by capturing console output.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Norritor.PPM.Mobile.Shared;
using Norritor.PPM.Mobile.Shared.Models;
using Norritor.PPM.Mobile.Shared.Service;
using SQLite;
using Xunit;

namespace Norritor.PPM.Tests
{
    // The app's services against the server stand-in, as the screens call them.
    [Collection("AppSession")]
    public class ServerTests : IClassFixture<ServerTestHost>
    {
        /// <summary>
        /// The class-wide server, used to read stored users and its base URL.
        /// </summary>
        private readonly ServerTestHost server;

        public ServerTests(ServerTestHost server)
        {
            this.server = server;
        }

        /// <summary>
        /// Builds a French account, country and language 2, with one security answer. The
        /// password-reset test needs that answer.
        /// </summary>
        private static UserRegister France(string email) => new UserRegister
        {
            CountryId = 2, EmailAddress = email, Password = "Secret123", FirstName = "Jean", LastName = "Dupont", Zip = "75001", BusinessId = 3, LanguageId = 2,
            SecurityAnswers = new List<SecurityAnswer> { new SecurityAnswer { SecurityQuestionId = 1, Answer = "Rex" } },
            Markets = new List<Market> { new Market { Id = 6 } }
        };

        /// <summary>
        /// Counts the rows of one table in a SQLite file the test opens itself.
        /// </summary>
        private static int Count<T>(SQLiteConnection db) where T : new() => db.Table<T>().Count();

        [Fact]
        public void Na_user_registers_verifies_the_code_and_logs_in()
        {
            using (var platform = SharedLibraryTestPlatform.Start(online: true))
            {
                // The Guid keeps this address from clashing with accounts left on the shared
                // server.
                var email = "amy." + Guid.NewGuid().ToString("N") + "@example.com";
                var registered = AccountService.Instance.Register(new UserRegister
                {
                    CountryId = 1, EmailAddress = email, Password = "Secret123", FirstName = "Amy", LastName = "Lee", Zip = "78701", BusinessId = 1, LanguageId = 1,
                    Markets = new List<Market> { new Market { Id = 1 } }
                });
                Assert.True(registered.IsSuccess);
                // Registering does not sign the user in.
                Assert.Null(AccountService.Instance.GetCurrentUser());

                var login = new UserLogin { Username = email, Password = "Secret123", CountryId = 1, LanguageId = 1 };
                var unverified = AccountService.Instance.Login(login);
                // An account whose code is not yet verified gets LoginStatus 4 and no success.
                Assert.Equal(4, unverified.LoginStatus);
                Assert.False(unverified.IsSuccess);

                Assert.False(AccountService.Instance.ValidateTokenForNa(email, "000000x").IsSuccess);
                // The right code is read from the server's own user row.
                Assert.True(AccountService.Instance.ValidateTokenForNa(email, (string)this.server.User(email)["ActivationCode"]).IsSuccess);

                var loggedIn = AccountService.Instance.Login(login);
                Assert.True(loggedIn.IsSuccess);
                Assert.Equal(1, loggedIn.LoginStatus);
                Assert.Equal(email, AccountService.Instance.GetCurrentUser().EmailAddress);
                // The session URL fills the {0} of PPM_API_BASE_URL with NA. ServerTestHost sets
                // that variable to its URL plus /api/{0}.
                Assert.Equal(this.server.Url + "/api/NA", AppSession.Instance.APIBaseUrl);
            }
        }

        [Fact]
        public void Wrong_password_is_refused_with_the_translated_message()
        {
            using (var platform = SharedLibraryTestPlatform.Start(online: true))
            {
                var email = "wrong." + Guid.NewGuid().ToString("N") + "@example.fr";
                Assert.True(AccountService.Instance.Register(France(email)).IsSuccess);
                // Logs out so the later login starts with no current user.
                AccountService.Instance.LogoutUser(platform);

                var response = AccountService.Instance.Login(new UserLogin { Username = email, Password = "Secret124", CountryId = 2, LanguageId = 2 });

                Assert.False(response.IsSuccess);
                // ErrorCode holds the message text itself, in French because the login asks for
                // language 2.
                Assert.Equal("L'adresse e-mail ou le mot de passe est incorrect.", response.ErrorCode);
                Assert.Null(AccountService.Instance.GetCurrentUser());
            }
        }

        [Fact]
        public void Forgotten_password_gives_a_temporary_one_that_must_be_changed()
        {
            using (var platform = SharedLibraryTestPlatform.Start(online: true))
            {
                var email = "forgot." + Guid.NewGuid().ToString("N") + "@example.fr";
                Assert.True(AccountService.Instance.Register(France(email)).IsSuccess);
                AccountService.Instance.LogoutUser(platform);

                var question = AccountService.Instance.ValidateEmail(email, "FR");
                // The question comes back in French, for the FR code passed with the address.
                Assert.Equal("Quel est le nom de votre premier animal ?", question.SecurityQuestion);
                question.Answer = "Felix";
                Assert.False(AccountService.Instance.ValidateUserAnswer(question).IsSuccess);
                // The answer was registered as Rex, and lower case passes, so it is compared
                // without regard to case.
                question.Answer = "rex";
                // The server runs in this process and writes the temporary password to the
                // console. Output is captured while the answer is checked, and the finally block
                // restores it even if the assert fails.
                var log = new StringWriter();
                var console = Console.Out;
                Console.SetOut(log);
                try
                {
                    Assert.True(AccountService.Instance.ValidateUserAnswer(question).IsSuccess);
                }
                finally
                {
                    Console.SetOut(console);
                }
                // Keeps the one captured line that names this address, and takes the text after
                // its last colon and space.
                var temporary = log.ToString().Split('\n').Single(x => x.Contains("temporary password for " + email)).Split(": ").Last().Trim();

                // After the reset, the old password no longer works.
                Assert.False(AccountService.Instance.Login(new UserLogin { Username = email, Password = "Secret123", CountryId = 2, LanguageId = 2 }).IsSuccess);
                var mustChange = AccountService.Instance.Login(new UserLogin { Username = email, Password = temporary, CountryId = 2, LanguageId = 2 });
                Assert.True(mustChange.IsSuccess);
                // Status 5 means signed in, but the password must be changed.
                Assert.Equal(5, mustChange.LoginStatus);
                // A too short new password is refused, and the temporary one stays valid for the
                // next try.
                Assert.False(AccountService.Instance.UpdatePassword(new UpdatePassword { Username = email, CurrentPassword = temporary, NewPassword = "short", LanguageId = 2 }).IsSuccess);
                Assert.True(AccountService.Instance.UpdatePassword(new UpdatePassword { Username = email, CurrentPassword = temporary, NewPassword = "Better456", LanguageId = 2 }).IsSuccess);
                // With the new password, login returns status 1, the same as a normal sign-in.
                Assert.Equal(1, AccountService.Instance.Login(new UserLogin { Username = email, Password = "Better456", CountryId = 2, LanguageId = 2 }).LoginStatus);
            }
        }

        [Fact]
        public async Task Download_fills_the_catalogue_and_what_the_device_sent_comes_back()
        {
            // Declared outside both devices' blocks, because the second device logs in with the
            // same address and looks up the same report.
            var email = "report." + Guid.NewGuid().ToString("N") + "@example.fr";
            string uniqueId;
            using (var platform = SharedLibraryTestPlatform.Start(online: true))
            {
                Assert.True(AccountService.Instance.Register(France(email)).IsSuccess);
                // DownloadData reports success as a bool. The counts below are those of the
                // server's seed data.
                Assert.True(await DataService.Instance.DownloadData(new ServerTestProgress()));

                using (var db = new SQLiteConnection(platform.PathOf("Norritor.PPM.db")))
                {
                    Assert.Equal(2, Count<Product>(db));
                    Assert.Equal(2, Count<Pest>(db));
                    Assert.Equal(7, Count<CalculationField>(db));
                    Assert.Equal(3, Count<ApplicationCalculationRate>(db));
                    Assert.Equal(2, Count<Video>(db));
                    Assert.Equal(2, Count<PestPartnerRebet>(db));
                    Assert.Equal(2, Count<SecureChoiceAssurance>(db));
                    Assert.Equal(4, Count<SecureChoiceAssuranceProduct>(db));
                }
                // Product images are saved as files under OfflineFiles in the personal folder.
                Assert.True(File.Exists(Path.Combine(platform.PersonalFolder, "OfflineFiles", "productimages", "bifenox_pro.png")));

                // What the user does on this device: a filter, a favourite, a support request, a video and a report with a photo.
                FilterService.Instance.SaveVideoTypeFilters(new List<Filter> { new Filter { ParentType = "video.filters", ParentId = 3, Name = "Vidéos produits", IsSelected = true } });
                // Each change is saved locally first and then pushed by its own Sync call.
                await FilterService.Instance.SyncFilters();
                ProductService.Instance.AddToFavourites(201);
                await ProductService.Instance.SyncFavourites();
                SupportService.Instance.SaveSupportRequest(new SupportRequestForm
                {
                    FirstName = "Jean", Email = email, ProductId = 202, BusinessId = 3, Request = "Le gel reste sans effet ?", IsSaved = true, IsSynced = true,
                    Markets = new List<SupportRequestMarket> { new SupportRequestMarket { MarketId = 6 } }
                });
                await SupportService.Instance.SyncSupportRequests();

                var photo = platform.PathOf("photo.png");
                File.WriteAllBytes(photo, new byte[] { 1, 2, 3, 4 });
                var movie = platform.PathOf("clip.mp4");
                // A 600 KB file of zeros, so its size can be checked after the round trip.
                File.WriteAllBytes(movie, new byte[600 * 1024]);
                // Upload2 returns before the upload is marked synced, which is why the video is
                // polled below.
                Assert.True(VideosService.Instance.Upload2(movie, photo, new PPMVideo { Title = "Pose du gel", PPMVideoCategoryId = 1 }));
                uniqueId = TreatmentService.Instance.SaveTreatment(new TreatmentReport
                {
                    CustomerName = "Boulangerie Martin", Address = "5 rue de Paris", Date = new DateTime(2026, 1, 10), TargetPestId = 21, LabourHours = "2",
                    TreatmentProducts = new List<TreatmentProduct> { new TreatmentProduct { ProductId = 201, Quantity = "50 ml" } },
                    TreatmentImages = new List<TreatmentImage> { new TreatmentImage { Image = photo } },
                    TreatmentAbout = new TreatmentAbout { Name = "Dupont Hygiène", Phone = "0102030405", Logo = photo }
                });
                Assert.True(await TreatmentService.Instance.SyncTreatments());
                // A successful SyncTreatments marks the saved report as synced.
                Assert.True(TreatmentService.Instance.GetTreatmentById(uniqueId).IsSynced);
                // Polls up to 100 times, 100 ms apart, for about ten seconds in all.
                for (var i = 0; i < 100 && !VideosService.Instance.GetMyVideos().Single().IsSynced; i++)
                {
                    await Task.Delay(100);
                }
                Assert.True(VideosService.Instance.GetMyVideos().Single().IsSynced);
            }

            // A second device: the user logs in and gets it all back from the server.
            using (var platform = SharedLibraryTestPlatform.Start(online: true))
            {
                // A fresh platform has none of the first device's local data, so everything
                // asserted next must come from the server.
                Assert.True(AccountService.Instance.Login(new UserLogin { Username = email, Password = "Secret123", CountryId = 2, LanguageId = 2 }).IsSuccess);
                Assert.True(await DataService.Instance.DownloadData(new ServerTestProgress()));

                Assert.Equal("Boulangerie Martin", TreatmentService.Instance.GetTreatmentById(uniqueId).CustomerName);
                Assert.Equal(new[] { 201 }, ProductService.Instance.GetFavourites().Select(x => x.Id));
                var request = SupportService.Instance.GetSupportRequests().Single();
                Assert.Equal("Le gel reste sans effet ?", request.Request);
                // The Id was assigned by the server when the request was synced.
                Assert.True(request.Id > 0);
                var video = VideosService.Instance.GetMyVideos().Single();
                // Fetches the uploaded video from its URL and checks that every byte arrived.
                Assert.Equal(600 * 1024, new System.Net.Http.HttpClient().GetByteArrayAsync(video.VideoURL).Result.Length);
                using (var db = new SQLiteConnection(platform.PathOf("Norritor.PPM.User.db")))
                {
                    // Local photo paths come back as URLs on the server after the sync.
                    Assert.StartsWith(this.server.Url, db.Table<TreatmentImage>().ToList().Single(x => x.TreatmentUniqueId == uniqueId).Image);
                    Assert.Equal(201, db.Table<TreatmentProduct>().ToList().Single(x => x.TreatmentUniqueId == uniqueId).ProductId);
                    Assert.StartsWith(this.server.Url, db.Table<TreatmentAbout>().ToList().Single().Logo);
                    // PrimaryKey joins ParentType and ParentId with a dash: video.filters and 3
                    // give video.filters-3.
                    Assert.Equal("video.filters-3", db.Table<Filter>().ToList().Single().PrimaryKey);
                }
            }
        }
    }
}
