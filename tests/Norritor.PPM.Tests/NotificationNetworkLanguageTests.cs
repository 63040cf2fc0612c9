/*
 * Tests push notifications, the notification list and its bell, network loss and the UI language,
 * each on a fresh AppTestHost. Most tests start with SignIn, drive the device with Do and read the
 * "screen" dump. State reads one of the server's tables so a test can check what the app sent:
 * device registrations, notification read flags and support requests. A "push" command carries
 * key=value pairs; pushes missing Id or type, or with a non-numeric type, show nothing, while a
 * shown push opens the screen of its type when tapped. Network tests flip the connection with "net
 * off" and "net on".
 */
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;
using static Norritor.PPM.Tests.SupportTests;

namespace Norritor.PPM.Tests
{
    // Push notifications, the notification list and bell, network changes and the UI language.
    [Collection("AppSession")]
    public class NotificationNetworkLanguageTests
    {
        /// <summary>
        /// Shorthand for the server's table of that name.
        /// </summary>
        private static JsonArray State(AppTestHost app, string table) =>
            app.Server.Table(table);

        [Fact]
        public void PushIsRegisteredShownAndOpensTheScreenOfItsType()
        {
            using (var app = new AppTestHost())
            {
                SignIn(app, "zoe@example.com");
                // Signing in registers the device for push: a devices row keyed by the user's
                // address, with a non-empty token.
                Assert.Contains(State(app, "devices"), d => (string)d["RegistrationId"] == "zoe@example.com" && !string.IsNullOrEmpty((string)d["Token"]));
                // Opening both listed notifications and returning marks them read, so the unread
                // bell seen next comes only from the new push.
                app.Run("tap ic_notifs_bell_icon", "wait 1500", "tap notif_tv 0", "wait 1000", "tap notif_tv 1", "wait 1000", "back", "wait", "back", "wait 1500");

                // Type 3 shows a system notification and sets the bell to unread; tapping it opens
                // the notification list and removes it from the tray.
                var screen = Do(app, "push Id=9 NotificationTypeId=3 message=Bonjour", "screen");
                Assert.Contains("notification: PPM Notification: Bonjour", screen);
                Assert.Contains("ic_notifs_bell_icon  ImageView  image: drawable/ic_notificationbell_unread", screen);
                screen = Do(app, "tap Bonjour", "wait 1500", "screen");
                Assert.Contains("activity: NotificationActivity", screen);
                Assert.DoesNotContain("notification: PPM Notification: Bonjour", screen);

                // Type 5 with Id 202 opens that product's description; type 1 with Id 3 opens that
                // video.
                screen = Do(app, "push Id=202 NotificationTypeId=5 message=Produit", "tap Produit", "wait 1500", "screen");
                Assert.Contains("activity: ProductDescriptionActivity", screen);
                Assert.Contains("\"Cyclone Gel FR\"", screen);
                screen = Do(app, "push Id=3 NotificationTypeId=1 message=Video", "tap Video", "wait 1500", "screen");
                Assert.Contains("activity: YouTubeVideosActivity", screen);
                Assert.Contains("\"Bifenox Pro en extérieur\"", screen);
            }
        }

        [Fact]
        public void PushOfASupportResponseOpensThatRequestAndOneWithoutItsKeysShowsNothing()
        {
            using (var app = new AppTestHost())
            {
                SignIn(app, "zoe@example.com");
                Do(app, "tap support_navigation", "wait 2000", "tap \"Need Votre Assistance\"", "tap select_product_tv", "item listview 0", "tap select_pest_tv", "item listview 0",
                    "tap select_business_type_market_tv", "item listview 1", "tap support_market_name_tv 0", "type phone_number_et 0612345678", "type request_et Fourmis au jardin", "tap send_btn", "wait 1500", "tap OK");
                // Single also checks that the form sent exactly one request.
                var id = (int)State(app, "supportRequests").Single()["Id"];

                // One push lacks Id and type and the other has a non-numeric type; neither is
                // shown.
                var screen = Do(app, "push message=Incomplet", "push Id=1 NotificationTypeId=x message=Mauvais", "screen");
                Assert.DoesNotContain("notification:", screen);
                // Type 4 with the request's id opens that support request.
                screen = Do(app, "push Id=" + id + " NotificationTypeId=4 message=Reponse", "tap Reponse", "wait 1500", "screen");
                Assert.Contains("activity: SupportRequestActivity", screen);
                Assert.Contains("\"Fourmis au jardin\"", screen);
            }
        }

        [Fact]
        public void NotificationListSendsTheReadStateAndTheBellClears()
        {
            using (var app = new AppTestHost())
            {
                SignIn(app, "zoe@example.com");
                var screen = Do(app, "screen");
                // The user starts with unread notifications, so the bell shows its unread image.
                Assert.Contains("image: drawable/ic_notificationbell_unread", screen);
                screen = Do(app, "tap ic_notifs_bell_icon", "wait 1500", "screen");
                Assert.Contains("activity: NotificationActivity", screen);
                Assert.Contains("\"Nouvelle vidéo : Bifenox Pro\"", screen);
                Assert.Contains("\"Bienvenue dans l'application !\"", screen);
                Assert.DoesNotContain("Cyclone Gel label updated", screen);

                // The first item opens a video screen; opening the second and returning marks both
                // read.
                screen = Do(app, "tap notif_tv 0", "wait 1500", "screen");
                Assert.Contains("activity: YouTubeVideosActivity", screen);
                Do(app, "back", "wait", "tap notif_tv 1", "wait 1000", "back", "wait 1500");
                var userId = (int)app.Server.User("zoe@example.com")["Id"];
                // The server's rows marked read for this user are exactly notifications 3 and 4.
                Assert.Equal(new[] { 3, 4 }, State(app, "notificationReads").Where(r => (int)r["AppUserId"] == userId && (bool)r["IsRead"]).Select(r => (int)r["NotificationId"]).OrderBy(x => x));
                screen = Do(app, "screen");
                Assert.Contains("activity: HomeActivity", screen);
                // Back on Home with nothing unread, the bell shows its plain image.
                Assert.Contains("image: drawable/ic_notifs_bell", screen);
                Assert.DoesNotContain("ic_notificationbell_unread", screen);
            }
        }

        [Fact]
        public void DownloadStopsWhenTheNetworkGoesAndResumesWhenItReturns()
        {
            using (var app = new AppTestHost())
            {
                SignIn(app, "zoe@example.com");
                var screen = Do(app, "net off", "start DownloadProductsActivity", "wait", "screen");
                Assert.Contains("activity: DownloadProductsActivity", screen);
                // Spaces are removed and case is ignored before matching the stopped text.
                Assert.Contains("Downloadingstopped", screen.Replace(" ", ""), System.StringComparison.OrdinalIgnoreCase);
                // Online again, the download resumes and ends on Home.
                screen = Do(app, "net on", "wait 3000", "screen");
                Assert.Contains("activity: HomeActivity", screen);
            }
        }

        [Fact]
        public void OfflineScreensShowTheNoInternetAlertEachTime()
        {
            using (var app = new AppTestHost())
            {
                SignIn(app, "zoe@example.com");
                // Offline, each screen shows the no-internet alert, also on a second visit.
                var screen = Do(app, "net off", "tap ic_notifs_bell_icon", "wait 1500", "screen");
                Assert.Contains("activity: NotificationActivity", screen);
                Assert.Contains("message: Non internet connexion.", screen);
                screen = Do(app, "tap OK", "back", "wait", "screen");
                Assert.Contains("activity: HomeActivity", screen);
                // Home's own offline alert, and the one for its failed unread-count request.
                Assert.Contains("message: Non internet connexion\n", screen);
                Assert.Contains("message: Non internet connexion.", screen);
                // With both alerts dismissed, reopening the notification list shows its alert
                // again.
                screen = Do(app, "tap OK", "tap OK", "tap ic_notifs_bell_icon", "wait 1500", "screen");
                Assert.Contains("message: Non internet connexion.", screen);
            }
        }

        [Fact]
        public void ScreensShowTheChosenLanguageAndSwitchWithIt()
        {
            using (var app = new AppTestHost())
            {
                // France with language row 0 gives French texts.
                var screen = Do(app, "item countryrecyclerview 1", "tap textViewNext", "wait", "item languagerecyclerview 0", "tap textViewNext", "wait", "screen");
                Assert.Contains("loginbtn  Button  \"Connexion\"", screen);
                Assert.Contains("\"France (Français)\"", screen);
                // selecteLanguageView reopens language selection; row 1 switches to English, and
                // the start screen and the login hint follow.
                screen = Do(app, "tap selecteLanguageView", "wait", "item languagerecyclerview 1", "tap textViewNext", "wait", "screen");
                Assert.Contains("activity: MainActivity", screen);
                Assert.Contains("loginbtn  Button  \"LOGIN\"", screen);
                Assert.Contains("\"France (English)\"", screen);
                screen = Do(app, "tap loginbtn", "wait", "screen");
                Assert.Contains("hint: \"Password\"", screen);
            }
        }
    }
}
