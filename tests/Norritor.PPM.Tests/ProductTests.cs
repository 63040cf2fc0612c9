/*
 * Exercises products, labels, label documents, bookmarks, downloads and the PDF viewers through
 * device commands, each test in its own AppTestHost. Most tests sign in through LogIn as the NA or
 * French user, and the NA path to Bifenox SC's label tab is shared by OpenBifenoxLabel; a few
 * instead pick a country and skip sign-in. Besides screen dumps, tests read the server's filters
 * and favourites tables to see what the app stored, and Downloads lists the files that reached the
 * device's OfflineFiles folders. Sharing the "AppSession" collection keeps these tests from
 * running in parallel with each other and with the other test class in it, as each host replaces
 * the static session.
 */
using System.IO;
using System.Linq;
using Norritor.PPM.Mobile.Shared;
using Xunit;

namespace Norritor.PPM.Tests
{
    // Products, labels, label documents, bookmarks, downloads and the PDF viewers, run on the device.
    [Collection("AppSession")]
    public class ProductTests
    {
        // A user registered on the server (NA ones verified with their activation code), then logged in on the device.
        private static void LogIn(AppTestHost app, bool france) => app.SignIn(france ? "paul@example.fr" : "ann@example.com", !france, "Passw0rd1");

        // The NA user on the label tab of Bifenox SC (its label: current label and SDS; no previous label).
        private static void OpenBifenoxLabel(AppTestHost app)
        {
            // False means the NA user, whose sign-in also verifies the account.
            LogIn(app, false);
            // For this signed-in user product row 0 is Bifenox SC, and tab 1 is its label tab.
            app.Run("tap products_layout", "wait", "item product_list_recyclerView 0", "wait", "item TabLayout 1", "wait");
        }

        // The documents the app holds in one OfflineFiles folder.
        private static string[] Downloads(string folder)
        {
            // Reads through the current AppSession, which each host replaces, so the folder
            // belongs to the running test's device.
            var path = Path.Combine(AppSession.Instance.Platform.PersonalFolder, "OfflineFiles", folder);
            // Returns bare file names; a missing folder gives an empty array, so a test can assert
            // nothing was downloaded even before the folder exists.
            return Directory.Exists(path) ? Directory.GetFiles(path).Select(Path.GetFileName).ToArray() : new string[0];
        }

        [Fact]
        public void J20ProductListSearchMatchesTheNameStartAndOpensTheProduct()
        {
            using (var app = new AppTestHost())
            {
                // No sign-in here: country row 0, then skipLabel, with 3000 ms for Home to load
                // before opening Products.
                app.Run("item countryrecyclerview 0", "tap textViewNext", "wait", "tap skipLabel", "wait 3000", "tap products_layout", "wait");
                // Search matches the start of names: "cy" keeps Cyclone Gel and drops Bifenox,
                // while "zz" matches nothing and shows the empty-list message.
                var screen = app.Run("type searchEditTextView cy", "screen");
                Assert.Contains("cyclone_gel.png", screen);
                Assert.DoesNotContain("bifenox", screen);
                Assert.Contains("No Products Match Criteria", app.Run("type searchEditTextView zz", "screen"));
                // With "cyclone" the list narrows to one product, so row 0 is Cyclone Gel.
                screen = app.Run("tap searchIconView", "type searchEditTextView cyclone", "item product_list_recyclerView 0", "wait", "screen");
                Assert.Contains("activity: ProductDescriptionActivity", screen);
                Assert.Contains("\"Cyclone Gel\"", screen);
            }
        }

        [Fact]
        public void J21FiltersNarrowTheListAreStoredOnTheServerAndResetRestoresIt()
        {
            using (var app = new AppTestHost())
            {
                // True logs in the French user, whose list holds Bifenox Pro and the French
                // Cyclone.
                LogIn(app, true);
                app.Run("tap products_layout", "wait", "tap iv_right", "wait");
                var screen = app.Run("item productFilterRecyclerView 1", "tap filter_apply", "wait", "screen");
                Assert.Contains("activity: ProductListActivity", screen);
                Assert.Contains("cyclone_fr.png", screen);
                Assert.DoesNotContain("bifenox_pro.png", screen);
                var filters = app.Server.Table("filters");
                // The applied filter is stored on the server as one row; Single fails on zero or
                // several rows.
                Assert.Equal(4, (int)filters.Single()["ParentId"]);
                // Reset then apply brings both products back and removes the stored filter.
                screen = app.Run("tap iv_right", "wait", "tap filter_reset_txt", "tap filter_apply", "wait", "screen");
                Assert.Contains("bifenox_pro.png", screen);
                Assert.Contains("cyclone_fr.png", screen);
                Assert.Empty(app.Server.Table("filters"));
            }
        }

        [Fact]
        public void J21FiltersNarrowTheNorthAmericanListToo()
        {
            using (var app = new AppTestHost())
            {
                LogIn(app, false);
                app.Run("tap products_layout", "wait", "tap iv_right", "wait");
                // Product type Rodenticide: Rodex Blocks only.
                var screen = app.Run("item productFilterRecyclerView 1", "tap filter_apply", "wait", "screen");
                Assert.Contains("rodex.png", screen);
                Assert.DoesNotContain("cyclone_gel.png", screen);
            }
        }

        [Fact]
        public void J21PestAndStateFiltersCombineWithinAGroupByOr()
        {
            using (var app = new AppTestHost())
            {
                LogIn(app, true);
                app.Run("tap products_layout", "wait", "tap iv_right", "wait");
                // Pests: Fourmis (Bifenox Pro only); states: Ile-de-France or Occitanie (both products).
                var screen = app.Run("item tabs 1", "item productFilterRecyclerView 1", "item tabs 2", "item productFilterRecyclerView 0", "item productFilterRecyclerView 1", "tap filter_apply", "wait", "screen");
                // The two states together keep both products, yet only Bifenox Pro is left, so the
                // pest choice still narrows the result on top of the states.
                Assert.Contains("bifenox_pro.png", screen);
                Assert.DoesNotContain("cyclone_fr.png", screen);
            }
        }

        [Fact]
        public void J22ProductDescriptionShowsTheOverviewAndTheLabelTab()
        {
            using (var app = new AppTestHost())
            {
                // As a guest, product row 1 is Bifenox SC.
                var screen = app.Run("item countryrecyclerview 0", "tap textViewNext", "wait", "tap skipLabel", "wait 3000", "tap products_layout", "wait", "item product_list_recyclerView 1", "wait", "screen");
                Assert.Contains("tv_title  TextView  \"Bifenox SC\"", screen);
                Assert.Contains("bifenox_logo.png", screen);
                Assert.Contains("\"Low odor\"", screen);
                Assert.Contains("\"Fast control of Bifenox SC target pests\"", screen);
                Assert.Contains("\"Broad-spectrum suspension concentrate for indoor and perimeter use.\"", screen);
                Assert.Contains("mixingApplicationRates", screen);
                // The label tab title is checked as text on the description page.
                Assert.Contains("\"Labelinformation\"", screen);
            }
        }

        [Fact]
        public void J23LabelInformationShowsApprovedStatesAndSpecialLabelsByState()
        {
            using (var app = new AppTestHost())
            {
                OpenBifenoxLabel(app);
                // Section row 0 shows active ingredient, registration number and approved states,
                // and the dump must hold no "app error" text.
                var screen = app.Run("tap parentTextView 0", "wait", "screen");
                Assert.Contains("\"Bifenthrin 7.9%\"", screen);
                Assert.Contains("\"101-1011\"", screen);
                Assert.Contains("\"California\"", screen);
                Assert.Contains("\"Texas\"", screen);
                Assert.DoesNotContain("app error", screen);
                // Row 3 is the special labels section; its state spinner starts on Texas and shows
                // that state's 24(c) directions.
                screen = app.Run("tap parentTextView 3", "wait", "screen");
                Assert.Contains("stateSpinner  AppCompatSpinner  selected: \"Texas\"", screen);
                Assert.Contains("\"24(c) Special Local Need - Texas use directions\"", screen);
                Assert.DoesNotContain("app error", screen);
                // From Home, the Labels tab's product spinner item 1 picks Cyclone Gel and shows
                // its label.
                screen = app.Run("tap fl_home", "wait", "tap labels_navigation", "wait", "item product_spinner 1", "wait", "screen");
                Assert.Contains("\"Cyclone Gel label\"", screen);
                // Back from the Bookmarked tab, Find label keeps its page: each product once, and its label.
                screen = app.Run("item tabs 1", "wait", "item tabs 0", "wait", "screen");
                // The trailing "\n" ends the line right after Rodex Blocks, so any repeated
                // product appended to the items fails the match.
                Assert.Contains("selected: \"Cyclone Gel\"  items: Bifenox SC | Cyclone Gel | Rodex Blocks\n", screen);
                Assert.Contains("\"Cyclone Gel label\"", screen);
            }
        }

        [Fact]
        public void J24LabelDocumentsViewDownloadAndEmail()
        {
            using (var app = new AppTestHost())
            {
                OpenBifenoxLabel(app);
                // The current label: online viewer first, e-mail only once downloaded.
                var screen = app.Run("tap viewButton 0", "wait", "screen");
                Assert.Contains("activity: PdfWebViewActivity", screen);
                // The online viewer gets the server's document URL with the file name as a query.
                Assert.Contains("GetDocument/labeldocuments/?fileName=bifenox_label.pdf", screen);
                Assert.Contains("Download Attachment Before Email", app.Run("back", "tap mailButton 0", "screen"));
                Assert.Contains("Document Download Success Alert", app.Run("tap \"OK\"", "tap downloadButton 0", "wait", "screen"));
                // Equal compares the whole array: exactly one file, the current label, is on disk.
                Assert.Equal(new[] { "bifenox_label.pdf" }, Downloads("labeldocuments"));
                Assert.Contains("Document Already Downloaded", app.Run("tap \"OK\"", "tap downloadButton 0", "screen"));
                // Once downloaded, E-mail raises a SEND intent whose subject is the product name
                // and the label type.
                screen = app.Run("tap \"OK\"", "tap mailButton 0", "screen");
                Assert.Contains("android.intent.action.SEND", screen);
                Assert.Contains("SUBJECT=Bifenox SC : Current EPAApproved Label", screen);
                // View now opens the downloaded file in PDFLibraryActivity.
                screen = app.Run("tap viewButton 0", "wait", "screen");
                Assert.Contains("activity: PDFLibraryActivity", screen);
                Assert.Contains("labeldocuments/bifenox_label.pdf", screen);
                // A special label's document downloads into its own folder.
                Assert.Contains("Document Download Success Alert", app.Run("back", "tap parentTextView 3", "wait", "tap downloadButton 0", "wait", "screen"));
                // The special label's PDF lands in speciallabeldocuments, apart from the current
                // label's folder.
                Assert.Equal(new[] { "bifenox_sln_tx.pdf" }, Downloads("speciallabeldocuments"));
            }
        }

        [Fact]
        public void J24AdditionalDocumentsDownloadEmailAndViewOutsideNorthAmerica()
        {
            using (var app = new AppTestHost())
            {
                LogIn(app, true);
                // For the French user product row 0 is Bifenox Pro, whose label tab lists an
                // additional document.
                app.Run("tap products_layout", "wait", "item product_list_recyclerView 0", "wait", "item TabLayout 1", "wait");
                Assert.Contains("\"Guide de dilution\"", app.Run("screen"));
                // Download, then OK dismisses the success alert before the folder is checked.
                app.Run("tap addDocDownload", "wait", "tap \"OK\"");
                Assert.Equal(new[] { "bifenoxpro_guide.pdf" }, Downloads("productadditionaldocuments"));
                Assert.Contains("STREAM=file://", app.Run("tap addDocmail", "screen"));
                Assert.Contains("productadditionaldocuments/bifenoxpro_guide.pdf", app.Run("tap addDocView", "wait", "screen"));
            }
        }

        [Fact]
        public void J24MissingPreviousLabelAndNoConnectionAreToldNotFetched()
        {
            using (var app = new AppTestHost())
            {
                OpenBifenoxLabel(app);
                // Row 2 is the previous label, which Bifenox SC lacks, so both download and view
                // stop at the same message.
                Assert.Contains("No Previous EPALabel Data", app.Run("tap downloadButton 2", "screen"));
                Assert.Contains("No Previous EPALabel Data", app.Run("tap \"OK\"", "tap viewButton 2", "wait", "screen"));
                // After "net off" the device stays offline for the rest of the test.
                app.Run("tap \"OK\"", "net off");
                Assert.Contains("No internet connection", app.Run("tap downloadButton 1", "wait", "screen"));
                // The failed SDS download leaves no file behind.
                Assert.Empty(Downloads("labeldocuments"));
                var screen = app.Run("tap \"OK\"", "tap viewButton 1", "wait", "screen");
                // Offline, View on the SDS stays on the product page with the connection message
                // instead of opening a viewer.
                Assert.Contains("activity: ProductDescriptionActivity", screen);
                Assert.Contains("No internet connection", screen);
            }
        }

        [Fact]
        public void J25BookmarksAddListOpenAndRemove()
        {
            using (var app = new AppTestHost())
            {
                OpenBifenoxLabel(app);
                // Tapping the icon on a label both saves the bookmark and opens the bookmarks
                // list, where Bifenox SC's logo appears.
                var screen = app.Run("tap ibBookMark", "wait", "screen");
                Assert.Contains("activity: LabelActivity", screen);
                Assert.Contains("bookmarks_recycler_view", screen);
                Assert.Contains("bifenox_logo.png", screen);
                var favourites = app.Server.Table("favourites");
                // The server holds exactly one favourite, with ParentId 101.
                Assert.Equal(101, (int)favourites.Single()["ParentId"]);
                // From Home, bookmark_icon opens the list and row 0 reopens Bifenox SC, whose
                // bookmark icon shows as selected.
                screen = app.Run("back", "back", "back", "wait", "tap bookmark_icon", "wait", "item bookmarks_recycler_view 0", "wait", "screen");
                Assert.Contains("ibBookMark  ImageView  (selected)", screen);
                Assert.Contains("\"Bifenthrin 7.9%\"", screen);
                // Tapping the selected icon removes the bookmark; back then lands on an empty
                // bookmarks screen and the server table is empty too.
                screen = app.Run("tap ibBookMark", "wait", "back", "wait", "screen");
                Assert.Contains("activity: BookmarksActivity", screen);
                Assert.Contains("no_bookmarks_found", screen);
                Assert.Empty(app.Server.Table("favourites"));
            }
        }

        [Fact]
        public void J25ABookmarkOpensItsOwnProductWhileAnotherDescriptionIsOpen()
        {
            using (var app = new AppTestHost())
            {
                OpenBifenoxLabel(app);
                // Bookmarks Bifenox SC, returns to the list, opens Cyclone Gel's label tab and
                // taps its icon to reach the bookmarks list.
                app.Run("tap ibBookMark", "wait", "back", "back", "wait", "item product_list_recyclerView 1", "wait", "item TabLayout 1", "wait", "tap ibBookMark", "wait");
                // The Cyclone Gel description is still open below; the Bifenox SC bookmark brings it forward with its own product.
                var screen = app.Run("item bookmarks_recycler_view 0", "wait", "screen");
                // The title and ingredient are Bifenox SC's, not those of the Cyclone Gel page
                // left open.
                Assert.Contains("tv_title  TextView  \"Bifenox SC\"", screen);
                Assert.Contains("\"Bifenthrin 7.9%\"", screen);
            }
        }

        [Fact]
        public void J26MyDownloadsListsOpensAndMailsADownloadedDocument()
        {
            using (var app = new AppTestHost())
            {
                OpenBifenoxLabel(app);
                // Downloads row 1, the SDS, and dismisses the success alert.
                app.Run("tap downloadButton 1", "wait", "tap \"OK\"");
                var screen = app.Run("tap fl_home", "wait", "tap ic_user_account_icon", "wait", "tap myDownloadsLayout", "wait", "screen");
                // My Downloads is reached from Home through the account icon and lists the file by
                // name.
                Assert.Contains("\"bifenox_sds.pdf\"", screen);
                screen = app.Run("item PDFsListView 0", "wait", "screen");
                Assert.Contains("activity: PDFLibraryActivity", screen);
                Assert.Contains("file: ", screen);
                Assert.Contains("labeldocuments/bifenox_sds.pdf", screen);
                Assert.Contains("STREAM=file://", app.Run("back", "tap iv_more 0", "screen"));
            }
        }

        [Fact]
        public void J27PdfActivityPagesThroughItsDocument()
        {
            using (var app = new AppTestHost())
            {
                // Starts PDFActivity directly, with no sign-in.
                var screen = app.Run("start PDFActivity", "wait", "screen");
                Assert.Contains("previous  Button  \"Previous\"  (disabled)", screen);
                Assert.DoesNotContain("next  Button  \"Next\"  (disabled)", screen);
                // After one Next, Previous is enabled and Next is disabled, so the second page is
                // this document's last.
                screen = app.Run("tap next", "screen");
                Assert.DoesNotContain("previous  Button  \"Previous\"  (disabled)", screen);
                Assert.Contains("next  Button  \"Next\"  (disabled)", screen);
            }
        }
    }
}
