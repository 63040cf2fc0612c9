using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json.Nodes;
using Android.StandIn;
using Norritor.PPM.Mobile.Shared.Models;
using Norritor.PPM.Mobile.Shared.Service;
using Xunit;

namespace Norritor.PPM.Tests
{
    // The support screens, run on the device by a signed-in user.
    [Collection("AppSession")]
    public class SupportTests
    {
        // A France user reading French (the country's own language), or a North America user, signed in through the app.
        internal static void SignIn(AppTestHost app, string email, bool northAmerica = false) => app.SignIn(email, northAmerica);

        // Runs the device commands in order, failing on the first one the device refuses; returns what the last printed.
        internal static string Do(AppTestHost app, params string[] lines)
        {
            // Stays empty when no line is given, so a call with no commands returns an empty
            // string.
            string output = string.Empty;
            foreach (var line in lines)
            {
                output = app.Run(line);
                // The ordinal check only looks at the start of the output, and the failure message
                // pairs the refused command with what the device printed.
                Assert.False(output.StartsWith("error", StringComparison.Ordinal), line + " -> " + output);
            }
            // Only the output of the last command is kept, which is why tests end their lists with
            // "screen" to get the full screen dump.
            return output;
        }

        /// <summary>
        /// Reads the contact page's HTML on the UI thread through Host.RunOnUi, finding the web
        /// view by its id; tests call it only after tapping the support tab and waiting.
        /// </summary>
        private static string SupportPage() => Host.RunOnUi(() => ((Android.Webkit.WebView)Screen.Find("faq_web_view")).Html);

        /// <summary>
        /// Reads the table straight from the server's saved state, so it sees only what was synced
        /// and is an empty array before the first request arrives.
        /// </summary>
        private static JsonArray Requests(AppTestHost app) =>
            app.Server.Table("supportRequests");

        // Fills and sends the need-your-support form (tab 4): product 1, pest 0, business 0 with its second market.
        private static string SendForm(AppTestHost app, string request, string phone = "+33612345678") => Do(app, 
            "tap \"Need Votre Assistance\"", "tap select_product_tv", "item listview 1", "tap select_pest_tv", "item listview 0",
            "tap select_business_type_market_tv", "item listview 0", "tap support_market_name_tv 1",
            "type phone_number_et " + phone, "type request_et " + request, "tap send_btn", "wait 1500", "screen");

        /// <summary>
        /// A France user opening the support tab gets SupportActivity with the form's tab label and
        /// the French contact page: the phone as a tel link, the mail address and both mail
        /// headings.
        /// </summary>
        [Fact]
        public void SupportTabShowsTheCountrysContactPage()
        {
            using (var app = new AppTestHost())
            {
                SignIn(app, "zoe@example.com");
                var screen = Do(app, "tap support_navigation", "wait 2000", "screen");
                Assert.Contains("activity: SupportActivity", screen);
                Assert.Contains("\"Need Votre Assistance\"", screen);
                var page = SupportPage();
                Assert.Contains("href=\"tel:01 40 00 00 00\"", page);
                Assert.Contains("support.fr@company.example", page);
                Assert.Contains("Envoyer Mail", page);
                Assert.Contains("Envoyer E-mail À", page);
                // The three expected '#' strings are removed first, so any other '#' still in the
                // page makes the test fail.
                Assert.DoesNotContain("#", page.Replace("#696d6f", "").Replace("#3c4350", "").Replace("#0696de", ""));
            }
        }

        /// <summary>
        /// Replaces the stored contact with one that has only an emergency number, and checks that
        /// the page drops both headings and the empty phone link while keeping tel:15.
        /// </summary>
        [Fact]
        public void ContactPageLeavesOutTheHeadingsOfAMissingMailAndEmailAddress()
        {
            using (var app = new AppTestHost())
            {
                SignIn(app, "zoe@example.com");
                // Stored under a new id, as a later sync would, so it takes the place of the contact held before.
                MasterService.Instance.AddSupportContact(new SupportContact { Id = 3, Introduction = "Intro", Contact = "", Email = "", MailAddress = "", EmergencyContact = "15", LanguageId = 2 });
                Do(app, "tap support_navigation", "wait 2000");
                var page = SupportPage();
                Assert.DoesNotContain("Envoyer Mail", page);
                Assert.DoesNotContain("Envoyer E-mail", page);
                // An empty contact number must not turn into a "tel:-" link.
                Assert.DoesNotContain("tel:-", page);
                Assert.Contains("href=\"tel:15\"", page);
            }
        }

        /// <summary>
        /// For a North America user the territory manager search uses the zip code while one is
        /// typed and the chosen state once it is empty, then opens a call and a mail for the listed
        /// manager.
        /// </summary>
        [Fact]
        public void TerritoryManagerIsFoundByZipOrStateAndCalledOrMailed()
        {
            using (var app = new AppTestHost())
            {
                SignIn(app, "nat@example.com", northAmerica: true);
                // 78701 lists only Dana Miller, so the zip search leaves out Lee Chen.
                var screen = Do(app, "tap support_navigation", "wait 2000", "tap \"Teritory Manager\"", "type pincode_edit_text 78701", "screen");
                Assert.Contains("\"Results By 78701\"", screen);
                Assert.Contains("\"Dana Miller\"", screen);
                Assert.DoesNotContain("\"Lee Chen\"", screen);
                // With 78701 still typed, choosing spinner entry 1 yields no manager at all.
                screen = Do(app, "item places_spinner 1", "screen");
                Assert.Contains("\"Teritory Manager Not Found\"", screen);
                // Clearing the zip falls back to the chosen state, shown as California, where only
                // Lee Chen is found.
                screen = Do(app, "type pincode_edit_text \"\"", "screen");
                Assert.Contains("\"Results By California\"", screen);
                Assert.Contains("\"Lee Chen\"", screen);
                Assert.DoesNotContain("\"Dana Miller\"", screen);
                // Both buttons act on the shown manager: the phone as an ACTION_CALL intent with
                // the tel number, the mail as an intent whose EMAIL extra holds the address.
                screen = Do(app, "tap phoneButon", "tap emailButon", "screen");
                Assert.Contains("intent: android.intent.action.CALL data=tel:510-555-0191", screen);
                Assert.Contains("android.intent.extra.EMAIL=lee.chen@company.example", screen);
            }
        }

        /// <summary>
        /// The France user sees only the French distributors, not the North America one, and each
        /// row's website, phone and mail open the matching intents.
        /// </summary>
        [Fact]
        public void DistributorsAreListedWithCallMailAndWebsiteLinks()
        {
            using (var app = new AppTestHost())
            {
                SignIn(app, "zoe@example.com");
                var screen = Do(app, "tap support_navigation", "wait 2000", "tap \"Distributeur Text\"", "screen");
                Assert.Contains("\"Distri Nuisibles\"", screen);
                Assert.Contains("\"Sud Hygiène\"", screen);
                Assert.DoesNotContain("Acme Pest Supply", screen);
                // The website tap is on row 1 and the phone and mail taps on row 0, which is why
                // the website belongs to the second distributor and the phone and mail to the
                // first.
                screen = Do(app, "tap mailTextView1 1", "tap phoneButon 0", "tap emailButon 0", "screen");
                Assert.Contains("intent: android.intent.action.VIEW data=http://sud.example", screen);
                Assert.Contains("intent: android.intent.action.CALL data=tel:01 23 45 67 89", screen);
                Assert.Contains("android.intent.extra.EMAIL=contact@distri.example", screen);
            }
        }

        /// <summary>
        /// A filled form reaches the server as exactly one request, and the form is then cleared.
        /// </summary>
        [Fact]
        public void NeedYourSupportFormIsSentToTheServerAndReset()
        {
            using (var app = new AppTestHost())
            {
                SignIn(app, "zoe@example.com");
                Do(app, "tap support_navigation", "wait 2000");
                var screen = SendForm(app, "Les blattes reviennent");
                Assert.Contains("message: Demande Submitted", screen);
                // request_et shown with its hint and no text means the field was emptied after
                // sending.
                Assert.Contains("request_et  EditText  hint:", screen);
                // Single fails if the send created no row or more than one.
                var sent = Requests(app).Single().AsObject();
                Assert.Equal("Les blattes reviennent", (string)sent["Request"]);
                Assert.Equal("+33612345678", (string)sent["Phone"]);
                // 7 is the id the server stores for the market tapped in SendForm, the second
                // market of business 0.
                Assert.Equal(7, (int)sent["Markets"][0]["MarketId"]);
                // The request is tied to the signed-in user's server id, read from the users
                // table.
                Assert.Equal(app.Server.User("zoe@example.com")["Id"].GetValue<int>(), (int)sent["AppUserId"]);
            }
        }

        /// <summary>
        /// Sending an empty form shows every field's error, and a full form with a five-digit phone
        /// number is still refused.
        /// </summary>
        [Fact]
        public void FormWithMissingFieldsOrAShortPhoneNumberIsNotSent()
        {
            using (var app = new AppTestHost())
            {
                SignIn(app, "zoe@example.com");
                var screen = Do(app, "tap support_navigation", "wait 2000", "tap \"Need Votre Assistance\"", "tap send_btn", "wait 1000", "screen");
                // Each error view's id must appear in the screen dump.
                foreach (var error in new[] { "phone_number_error_tv", "product_error_tv", "pest_error_tv", "business_type_error_tv", "request_error_tv" })
                {
                    Assert.Contains(error, screen);
                }
                // Everything else in SendForm is valid here, so the phone number alone keeps the
                // request from being sent.
                screen = SendForm(app, "Trop court", "12345");
                Assert.DoesNotContain("Demande Submitted", screen);
                // Neither attempt reached the server.
                Assert.Empty(Requests(app));
            }
        }

        /// <summary>
        /// A sent request appears under the user's account, can be edited in the form, and on
        /// delete leaves the list while the server keeps it flagged.
        /// </summary>
        [Fact]
        public void MyRequestsAreListedEditedAndDeleted()
        {
            using (var app = new AppTestHost())
            {
                SignIn(app, "zoe@example.com");
                Do(app, "tap support_navigation", "wait 2000");
                SendForm(app, "Les blattes reviennent");
                // OK closes the confirmation, back leaves the form, and the account screen's
                // SupportResponsesLayout opens the request list; tapping the request shows its
                // details.
                var screen = Do(app, "tap OK", "back", "wait", "tap ic_user_account_icon", "wait", "tap SupportResponsesLayout", "wait 1500", "tap supportRequestTextView", "screen");
                Assert.Contains("\"Les blattes reviennent\"", screen);
                // A request just sent shows the waiting status.
                Assert.Contains("\"Waitingforresponse\"", screen);

                // The edit form comes back filled with the saved product and business type.
                screen = Do(app, "tap editSupportRequestButton", "wait 1500", "screen");
                Assert.Contains("\"Cyclone Gel FR\"", screen);
                Assert.Contains("\"Industrie agroalimentaire\"  (selected)", screen);
                Do(app, "type request_et Les blattes sont parties", "tap send_btn", "wait 1500", "tap OK", "back", "wait 1500");
                // Editing changes the same server row rather than adding one, since Single still
                // holds.
                Assert.Equal("Les blattes sont parties", (string)Requests(app).Single()["Request"]);

                // Delete asks for confirmation first.
                screen = Do(app, "tap removeSupportRequestButton", "wait 1500", "screen");
                Assert.Contains("message: Supportrequestformdeleteconfirm", screen);
                screen = Do(app, "tap OK", "wait 2000", "screen");
                Assert.Contains("noRequestFound", screen);
                Assert.DoesNotContain("Les blattes", screen);
                // The row stays on the server with IsDeleted set, while the list no longer shows
                // it.
                Assert.True(Requests(app).Single()["IsDeleted"].GetValue<bool>());
            }
        }

        /// <summary>
        /// After an edit is sent the form stays open, and filling it again sends a separate request
        /// instead of changing the edited one.
        /// </summary>
        [Fact]
        public void ARequestSentAfterAnEditIsANewOne()
        {
            using (var app = new AppTestHost())
            {
                SignIn(app, "zoe@example.com");
                Do(app, "tap support_navigation", "wait 2000");
                SendForm(app, "Les blattes reviennent");
                // Ends on OK after sending the edit, leaving the form on screen for the second
                // request.
                Do(app, "tap OK", "back", "wait", "tap ic_user_account_icon", "wait", "tap SupportResponsesLayout", "wait 1500", "tap supportRequestTextView",
                    "tap editSupportRequestButton", "wait 1500", "type request_et Les blattes sont parties", "tap send_btn", "wait 1500", "tap OK");
                // Repeats SendForm's choices without opening the tab, since the form is already
                // shown.
                Do(app, "tap select_product_tv", "item listview 1", "tap select_pest_tv", "item listview 0", "tap select_business_type_market_tv", "item listview 0",
                    "tap support_market_name_tv 1", "type phone_number_et +33612345678", "type request_et Les fourmis aussi", "tap send_btn", "wait 1500");
                // Sorting makes the check independent of the order the server keeps rows in; the
                // edited text shows the first row was updated, and the second text shows a new row
                // was added.
                Assert.Equal(new[] { "Les blattes sont parties", "Les fourmis aussi" }, Requests(app).Select(x => (string)x["Request"]).OrderBy(x => x));
            }
        }

        /// <summary>
        /// With the network off, tapping edit keeps SupportRequestActivity open and shows a toast,
        /// whose text is not checked.
        /// </summary>
        [Fact]
        public void EditingARequestNeedsTheNetwork()
        {
            using (var app = new AppTestHost())
            {
                SignIn(app, "zoe@example.com");
                Do(app, "tap support_navigation", "wait 2000");
                SendForm(app, "Hors ligne");
                // net off comes after the request detail is open, so only the edit tap runs
                // offline.
                var screen = Do(app, "tap OK", "back", "wait", "tap ic_user_account_icon", "wait", "tap SupportResponsesLayout", "wait 1500",
                    "tap supportRequestTextView", "net off", "tap editSupportRequestButton", "wait 1000", "screen");
                Assert.Contains("activity: SupportRequestActivity", screen);
                Assert.Contains("toast: ", screen);
            }
        }

        /// <summary>
        /// FaqsActivity started directly opens without an app error, and its right icon leads to
        /// HomeActivity.
        /// </summary>
        [Fact]
        public void FaqsScreenOpensByStartAndClosesToHome()
        {
            using (var app = new AppTestHost())
            {
                SignIn(app, "zoe@example.com");
                var screen = Do(app, "start FaqsActivity", "wait", "screen");
                Assert.Contains("activity: FaqsActivity", screen);
                Assert.Contains("\"FAQs\"", screen);
                Assert.DoesNotContain("app error", screen);
                screen = Do(app, "tap iv_right", "wait", "screen");
                Assert.Contains("activity: HomeActivity", screen);
            }
        }

        /// <summary>
        /// A user who skips sign-in still gets the support screen, showing the fixed page with the
        /// 1-800 number and no request form tab.
        /// </summary>
        [Fact]
        public void SupportWithoutASignedInUserShowsTheFixedPageAndThreeTabs()
        {
            using (var app = new AppTestHost())
            {
                // Picks country 1 and language 0, then skips sign-in before opening support.
                var screen = Do(app, "item countryrecyclerview 1", "tap textViewNext", "wait", "item languagerecyclerview 0", "tap textViewNext", "wait",
                    "tap skipLabel", "wait 3000", "tap support_navigation", "wait 1500", "screen");
                Assert.Contains("activity: SupportActivity", screen);
                Assert.DoesNotContain("app error", screen);
                Assert.DoesNotContain("Need Votre Assistance", screen);
                Assert.Contains("1-800-555-0100", SupportPage());
            }
        }
    }
}
