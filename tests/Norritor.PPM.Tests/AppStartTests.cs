/*
 * Drives the app through its first launch with AppTestHost. Each test builds a fresh host, sends
 * device commands through Run and checks the text of the "screen" dump for the activity name,
 * widget labels, toasts and messages. Steps within a test build on each other: picking a country
 * row and tapping Next stores the choice, so a later "start SplashActivity" routes by what is
 * stored. The tests share the AppSession collection, so xUnit runs them one after another while
 * AppTestHost resets static session and preference fields. HomeTests reuses SignUpFrenchUser to
 * store a signed-in French user on the device through AccountService.
 */
using System;
using System.Collections.Generic;
using Norritor.PPM.Mobile.Shared.Models;
using Norritor.PPM.Mobile.Shared.Service;
using Xunit;

namespace Norritor.PPM.Tests
{
    // The app starts on the device and runs its first screens against the server stand-in.
    [Collection("AppSession")]
    public class AppStartTests
    {
        // A French user stored on the device as the sign-up screen leaves it (FR sign-up logs the user in).
        internal static void SignUpFrenchUser(string email) => Assert.True(AccountService.Instance.Register(new UserRegister
        {
            CountryId = 2, EmailAddress = email, Password = "Secret123", FirstName = "Jean", LastName = "Dupont", Zip = "75001", BusinessId = 3, LanguageId = 2,
            SecurityAnswers = new List<SecurityAnswer> { new SecurityAnswer { SecurityQuestionId = 1, Answer = "Rex" } },
            Markets = new List<Market> { new Market { Id = 6 } }
        }).IsSuccess);

        /// <summary>
        /// With nothing stored, the splash routes to country selection, and the list shows the
        /// countries the server returns, here including North America and France.
        /// </summary>
        [Fact]
        public void FreshStartRoutesToCountrySelectionWithTheServersCountries()
        {
            using (var app = new AppTestHost())
            {
                var screen = app.Run("screen");
                Assert.Contains("activity: SelectCountryActivity", screen);
                Assert.Contains("\"North America\"", screen);
                Assert.Contains("\"France\"", screen);
            }
        }

        [Fact]
        public void LoggedInUserIsRoutedToTheDownloadUntilItFinishesThenHome()
        {
            using (var app = new AppTestHost())
            {
                // Row 1 is France (HomeTests maps country id 2 to row 1); picking its first
                // language and waiting stores country and language before the user is signed up.
                app.Run("item countryrecyclerview 1", "tap textViewNext", "item languagerecyclerview 0", "tap textViewNext", "wait");
                SignUpFrenchUser("route." + Guid.NewGuid().ToString("N") + "@example.com");
                // Only ID is set and the completion flags keep their defaults, so the download
                // counts as unfinished and the splash must send the signed-in user to the download
                // screen.
                DataService.Instance.SaveDownloadStatus(new DownloadStatus { ID = 1 });

                // With the network off the download cannot finish, so the relaunched splash stays
                // on DownloadProductsActivity.
                Assert.Contains("activity: DownloadProductsActivity", app.Run("net off", "start SplashActivity", "wait 2500", "screen"));
                // Back online, the download resumes by itself and reaches Home within the wait.
                Assert.Contains("activity: HomeActivity", app.Run("net on", "wait 3000", "screen"));
                // Once the status is complete, a further launch goes straight to Home.
                Assert.Contains("activity: HomeActivity", app.Run("start SplashActivity", "wait 2500", "screen"));
            }
        }

        [Fact]
        public void CountrySearchFiltersByNameStartAndNextNeedsAChoice()
        {
            using (var app = new AppTestHost())
            {
                // Tapping Next before any country is picked keeps the screen and shows a toast;
                // typing "fra" then filters the list.
                var screen = app.Run("tap textViewNext", "type searchEditText fra", "screen");
                Assert.Contains("activity: SelectCountryActivity", screen);
                Assert.Contains("toast: ", screen);
                Assert.Contains("\"France\"", screen);
                Assert.DoesNotContain("\"North America\"", screen);

                // "merica" occurs inside "North America" but not at its start, and the list shows
                // the empty text, so matching is on the start of the name, not on any substring.
                Assert.Contains("No country found", app.Run("type searchEditText merica", "screen"), StringComparison.OrdinalIgnoreCase);
            }
        }

        [Fact]
        public void CountryWithOneLanguageGoesStraightToTheStartScreenAlsoAtTheNextLaunch()
        {
            using (var app = new AppTestHost())
            {
                // Row 0 is North America; with a single language, Next skips language selection
                // and lands on MainActivity with the country and language label and English button
                // text.
                var screen = app.Run("item countryrecyclerview 0", "tap textViewNext", "wait", "screen");
                Assert.Contains("activity: MainActivity", screen);
                Assert.Contains("selectCountryLabel  TextView  \"North America (English)\"", screen);
                Assert.Contains("loginbtn  Button  \"LOGIN\"", screen);

                // The choice is kept: the next launch opens the start screen, not country selection.
                Assert.Contains("activity: MainActivity", app.Run("start SplashActivity", "wait 2500", "screen"));
            }
        }

        [Fact]
        public void LanguageChoiceTranslatesTheStartScreen()
        {
            using (var app = new AppTestHost())
            {
                // Row 1 (France) leads to language selection; tapping Next there again without a
                // choice keeps the screen with the "Select your language" toast.
                var screen = app.Run("item countryrecyclerview 1", "tap textViewNext", "tap textViewNext", "screen");
                Assert.Contains("activity: SelectLanguageActivity", screen);
                Assert.Contains("toast: Select your language", screen);
                Assert.Contains("\"Français\"", screen);

                // Picking row 0, Français, translates the start screen: the label pairs country
                // and language, and the login button text is French.
                screen = app.Run("item languagerecyclerview 0", "tap textViewNext", "wait", "screen");
                Assert.Contains("activity: MainActivity", screen);
                Assert.Contains("selectCountryLabel  TextView  \"France (Français)\"", screen);
                Assert.Contains("loginbtn  Button  \"Connexion\"", screen);
            }
        }

        [Fact]
        public void StartScreenLeadsToLoginAndSignUp()
        {
            using (var app = new AppTestHost())
            {
                // Choosing North America reaches MainActivity; login and sign-up both open from
                // it, and "back" from login returns to it.
                app.Run("item countryrecyclerview 0", "tap textViewNext", "wait");
                Assert.Contains("activity: LoginActivity", app.Run("tap loginbtn", "screen"));
                Assert.Contains("activity: MainActivity", app.Run("back", "screen"));
                Assert.Contains("activity: SignUpActivity", app.Run("tap registerbtn", "wait", "screen"));
            }
        }

        [Fact]
        public void SkipDownloadsTheContentAndOpensHomeWithoutAnAccount()
        {
            using (var app = new AppTestHost())
            {
                // Skip downloads all content with no account and opens Home; the checks also read
                // the stored download status and the local product table, not only the screen.
                var screen = app.Run("item countryrecyclerview 0", "tap textViewNext", "wait", "tap skipLabel", "wait 3000", "screen");
                Assert.Contains("activity: HomeActivity", screen);
                Assert.Contains("products_navigation  TextView  \"Products\"", screen);
                Assert.Contains("reports_navigation", screen);
                Assert.DoesNotContain("app error", screen);
                Assert.True(DataService.Instance.GetDownloadStatus().IsAllDataDownloaded);
                Assert.NotEmpty(ProductService.Instance.GetAll(false));
            }
        }
    }
}
