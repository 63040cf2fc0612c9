using System.IO;
using Android.StandIn;
using Norritor.PPM.Mobile.Shared.Models;
using Norritor.PPM.Mobile.Shared.Service;
using Xunit;

namespace Norritor.PPM.Tests
{
    // Pest Partners 365 and Secure Choice, the US (North America) tiles of Home, for a signed-in user.
    [Collection("AppSession")]
    public class PestPartnerSecureChoiceTests
    {
        /// <summary>
        /// Starts a host with no server seed folder and signs in one fixed NA user; the caller owns
        /// the returned host and disposes it with using, which stops the server and deletes the
        /// device data folder.
        /// </summary>
        static AppTestHost NorthAmerica()
        {
            var app = new AppTestHost();
            // SignIn registers and verifies the user, picks country row 0 on the device and
            // asserts the login reaches HomeActivity, so every test here begins on Home with the
            // NA tiles.
            app.SignIn("pp.na@example.com", true, "Passw0rd1");
            return app;
        }

        [Fact]
        public void J42_PestPartnersLandingShowsTheProgramAndItsFourSections()
        {
            using (var app = NorthAmerica())
            {
                // Run returns only the output of its last command, here the screen dump taken
                // after the landing opens.
                var screen = app.Run("tap pp_navigation", "wait", "screen");
                Assert.Contains("activity: PestPartners365Activity", screen);
                Assert.Contains("headerDesc  TextView  \"PestPartner rewards program 2026\"", screen);
                foreach (var tile in new[] { "ProgramOverView", "ProductsRebates", "KeyProgramDates", "Summerpay", "btn_DoYouHaveOne" })
                {
                    // The two trailing spaces match an id as a whole field, so "Summerpay  " does
                    // not pass just because "SummerpayURL  " is on screen.
                    Assert.Contains(tile + "  ", screen);
                }

                // A programme held from before that the server no longer lists as active goes at the next update check.
                PestPartnerService.Instance.AddPestPartner(new PestPartner { Id = 3, LanguageId = 1, KeyProgramDates = { new PestPartnerKeyProgramDate { Id = 301, PestPartnerId = 3 } } });
                PestPartnerService.Instance.CheckForUpdates();
                Assert.Empty(PestPartnerService.Instance.GetPestPartnerKeyProgramDates(3));
                // Programme 1 is the control: its dates must survive, so the check dropped only
                // the programme the server does not list rather than clearing everything.
                Assert.NotEmpty(PestPartnerService.Instance.GetPestPartnerKeyProgramDates(1));
            }
        }

        [Fact]
        public void J43_ProgramOverviewOpensASectionAndItsImagesAndTheBanner()
        {
            using (var app = NorthAmerica())
            {
                var screen = app.Run("tap pp_navigation", "wait", "tap ProgramOverView", "wait", "screen");
                Assert.Contains("\"Early order bonus\"", screen);
                // The banner is checked by its path under ppbannerimage, which is also what the
                // banner viewer must show later.
                Assert.Contains("ppbannerimage/banner1a.png", screen);
                screen = app.Run("tap tvOverviewSectionName 0", "wait", "screen");
                Assert.Contains("activity: ProgramDetailActivity", screen);
                Assert.Contains("\"Buy qualifying products and earn rebates.\"", screen);
                // Index 1 picks the section's second image, so the viewer must open section1b
                // rather than the first one.
                screen = app.Run("tap ivProgramImageLayout 1", "wait", "screen");
                Assert.Contains("activity: ImageViewActivity", screen);
                Assert.Contains("imageViewPager  ViewPager\n-  ImageView  image: file://" + Host.DataFolder + "/Documents/OfflineFiles/ppsectionimage/section1b.png", screen.Replace("\r", ""));
                // Two backs return to the overview, where tapping the banner pager opens the same
                // image viewer for the banner.
                screen = app.Run("back", "back", "tap section_viewpager", "wait", "screen");
                Assert.Contains("activity: ImageViewActivity", screen);
                Assert.Contains("ppbannerimage/banner1a.png", screen);
            }
        }

        [Fact]
        public void J44_AddingAKeyDateToTheCalendarSendsThatDateOnly()
        {
            using (var app = NorthAmerica())
            {
                // Row 1 of the key dates list is the claims deadline, so the test checks the
                // tapped row and not simply the first entry.
                var screen = app.Run("tap pp_navigation", "wait", "tap KeyProgramDates", "wait", "tap tvListTitle 1", "wait", "screen");
                Assert.Contains("tvEventDescription  TextView  \"Submit your claims\"", screen);
                screen = app.Run("tap addEventToCalendar", "wait", "screen");
                // The intent text is compared verbatim, begin time in milliseconds, all-day flag
                // and yearly rule together, so any change in how the date is converted or repeated
                // fails here.
                Assert.Contains("intent: android.intent.action.INSERT data=content://com.android.calendar/events beginTime=1793491200000 allDay=True rrule=FREQ=YEARLY", screen);
                Assert.Contains("title=Rebate claim deadline", screen);
                // The other key date's title must not appear in the intent.
                Assert.DoesNotContain("title=Early order window", screen);
            }
        }

        [Fact]
        public void J45_ARebateLevelListsItsCategoriesAndProductPrices()
        {
            using (var app = NorthAmerica())
            {
                var screen = app.Run("tap pp_navigation", "wait", "tap ProductsRebates", "wait", "screen");
                // Both levels are listed in order with their ranges; spinner item 1 is therefore
                // Gold.
                Assert.Contains("items: Silver ($500-$4999) | Gold ($5000+)", screen);
                screen = app.Run("item rebatesSpinner 1", "tap viewRebates", "wait", "screen");
                Assert.Contains("activity: PestPartnersListActivity", screen);
                Assert.Contains("pestPartnerListItemName  TextView  \"Baits\"", screen);
                // Opens category 0, Baits, then expands its first product row to reveal the price
                // columns.
                screen = app.Run("tap pestPartnerListItemName 0", "wait", "tap parentTextView 0", "wait", "screen");
                Assert.Contains("parentTextView  TextView  \"Cyclone Gel\"", screen);
                Assert.Contains("agencyValueTextView  TextView  \"$80.00\"", screen);
                Assert.Contains("diamondValueTextView  TextView  \"$12.00\"", screen);
                // The three prices agree with each other: $80.00 agency less $12.00 diamond gives
                // the $68.00 net.
                Assert.Contains("netPriceValueTextView  TextView  \"$68.00\"", screen);
            }
        }

        [Fact]
        public void J46_SummerPayShowsItsTermsLinkAndImages()
        {
            using (var app = NorthAmerica())
            {
                var screen = app.Run("tap pp_navigation", "wait", "tap Summerpay", "wait", "screen");
                Assert.Contains("SummerpayURL  TextView  \"https://pestpartner.example/summerpay\"", screen);
                Assert.Contains("SummerpayDescription  TextView  \"Summer pay terms\"", screen);
                // Tapping the link raises a VIEW intent for the same URL the text view shows; Run
                // returns the dump that lists it.
                Assert.Contains("intent: android.intent.action.VIEW data=https://pestpartner.example/summerpay", app.Run("tap SummerpayURL", "screen"));
                screen = app.Run("tap summerpay_image 1", "wait", "screen");
                Assert.Contains("activity: ImageViewActivity", screen);
                // Item 1 opens the second summer pay image.
                Assert.Contains("ppsummerpayimage/summer1-b.png", screen);
            }
        }

        [Fact]
        public void J47_LearnMoreListsThePartnerVideosAndPlaysOne()
        {
            using (var app = NorthAmerica())
            {
                var screen = app.Run("tap pp_navigation", "wait", "tap btn_DoYouHaveOne", "wait", "screen");
                Assert.Contains("activity: PestPartnersVideoActivity", screen);
                Assert.Contains("videoDescTextView  TextView  \"Claiming rebates\"", screen);
                // Videos are tapped by their quoted title; "Program overview" opens the player,
                // whose embed URL and heading are then checked.
                screen = app.Run("tap \"Program overview\"", "wait", "screen");
                Assert.Contains("activity: YouTubeVideosActivity", screen);
                Assert.Contains("url: https://www.youtube.com/embed/aqz-KE-bpKQ", screen);
                Assert.Contains("\"How the program works\"", screen);
            }
        }

        [Fact]
        public void J48_SecureChoiceListsTheAssuredPestsByName()
        {
            using (var app = NorthAmerica())
            {
                var screen = app.Run("tap secure_choice_navigation", "wait", "screen");
                Assert.Contains("activity: SecureChoiceSolutionsActivity", screen);
                Assert.Contains("\"Secure Choice assurance program\"", screen);
                // [\s\S]* crosses line breaks, so the pattern requires Ants to appear before
                // Cockroaches in the dump, checking their order and not only presence.
                Assert.Matches("pest_list_item  TextView  \"Ants\"[\\s\\S]*pest_list_item  TextView  \"Cockroaches\"", screen);
                Assert.Contains("activity: SecureChoiceDetailsActivity", app.Run("tap \"Ants\"", "wait", "screen"));
            }
        }

        [Fact]
        public void J49_AnAssuranceShowsIntroductionProtocolsVideosDocumentsAndProducts()
        {
            using (var app = NorthAmerica())
            {
                // Opens Cockroaches and then its "Initial treatment" entry; the one page then
                // holds introduction, protocol text, step item, video name and document header
                // together.
                var screen = app.Run("tap secure_choice_navigation", "wait", "tap \"Cockroaches\"", "wait", "tap \"Initial treatment\"", "wait", "screen");
                Assert.Contains("tv_title  TextView  \"Cockroach assurance\"", screen);
                Assert.Contains("textView  TextView  \"Two follow-up visits\"", screen);
                Assert.Contains("ItemTextTextView  TextView  \"Treat\"", screen);
                Assert.Contains("videoname_textview  TextView  \"Follow-up video\"", screen);
                Assert.Contains("js_header  TextView  \"Claim form\"", screen);

                screen = app.Run("tap \"Protocol video\"", "wait", "screen");
                Assert.Contains("url: https://www.youtube.com/embed/aqz-KE-bpKQ", screen);
                // Back leaves the player; document row 0, protocol101.pdf, has no local copy, so
                // it opens in the online PDF web view.
                screen = app.Run("back", "tap view_llt 0", "wait", "screen");
                Assert.Contains("activity: PdfWebViewActivity", screen);
                Assert.Contains("securechoicedocuments/?fileName=protocol101.pdf", screen);

                // On the Products Included tab, thumbnail 1 opens Cyclone Gel's description.
                screen = app.Run("back", "tap \"Products Included\"", "wait", "tap product_image_small 1", "wait", "screen");
                Assert.Contains("activity: ProductDescriptionActivity", screen);
                Assert.Contains("tv_title  TextView  \"Cyclone Gel\"", screen);
            }
        }

        // The document row's three buttons: without a local copy View goes online and E-mail asks for a
        // download first; Download fetches it once, after which E-mail attaches it.
        [Fact]
        public void AssuranceDocumentsViewOnlineAndMailOnlyOnceDownloaded()
        {
            using (var app = NorthAmerica())
            {
                app.Run("tap secure_choice_navigation", "wait", "tap \"Cockroaches\"", "wait");
                // The local copy must be absent at first so that View and E-mail take their
                // no-copy paths.
                var local = Path.Combine(Host.DataFolder, "Documents", "OfflineFiles", "securechoicedocuments", "claim101.pdf");
                Assert.False(File.Exists(local));

                var screen = app.Run("tap view_llt 1", "wait", "screen");
                Assert.Contains("activity: PdfWebViewActivity", screen);
                // Without a local copy View points at the server's document endpoint.
                Assert.Contains("securechoicedocuments/?fileName=", screen);
                screen = app.Run("back", "tap mail_llt 1", "wait", "screen");
                Assert.Contains("message: Download Attachment Before Email", screen);
                // The refusal dialog must not also send anything.
                Assert.DoesNotContain("android.intent.action.SEND", screen);

                // The download gets a 1000 ms wait so the file is on disk before the dump and the
                // existence check.
                screen = app.Run("tap \"OK\"", "tap download_llt 1", "wait 1000", "screen");
                Assert.Contains("message: Document Download Success Alert", screen);
                Assert.True(File.Exists(local));
                // A second download of the same document is refused with a message instead of
                // fetching it again.
                screen = app.Run("tap \"OK\"", "tap download_llt 1", "wait", "screen");
                Assert.Contains("message: Document Already Downloaded", screen);
                screen = app.Run("tap \"OK\"", "tap mail_llt 1", "wait", "screen");
                // The subject joins the assurance title and the document header with " : ", and
                // the attachment is the local file.
                Assert.Contains("android.intent.extra.SUBJECT=Cockroach assurance : Claim form", screen);
                Assert.Contains("securechoicedocuments/claim101.pdf", screen);
                screen = app.Run("tap view_llt 1", "wait", "screen");
                // With the file present, View switches from the web viewer to the local PDF viewer
                // at the same path checked earlier.
                Assert.Contains("activity: PDFLibraryActivity", screen);
                Assert.Contains("file: " + local, screen);
            }
        }

        // The feature flags follow the user's country: outside North America Home shows Reports instead.
        [Fact]
        public void OutsideNorthAmericaHomeHidesPestPartnersAndSecureChoice()
        {
            // Built without the helper, which would sign in the NA user.
            using (var app = new AppTestHost())
            {
                // False selects France; language row 1 is chosen on the device.
                app.SignIn("pp.fr@example.com", false, "Passw0rd1", 1);
                var screen = app.Run("screen");
                // The leading newline and trailing spaces match an id only at the start of a dump
                // line, so a hidden tile cannot pass by appearing inside some other text.
                Assert.DoesNotContain("\npp_navigation  ", screen);
                Assert.DoesNotContain("\nsecure_choice_navigation  ", screen);
                Assert.Contains("\nreports_navigation  ", screen);
            }
        }
    }
}
