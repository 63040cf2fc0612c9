/*
 * Checks the pest catalogue, the product filters and both calculators in two ways. One way scripts
 * screens through an AppTestHost, whose Run takes commands such as tap, item, type, ime, wait and
 * screen, and returns the last screen as text to search. The other calls MasterService and
 * MixingApplicationService on a SharedLibraryTestPlatform after rows are inserted by hand. Screen
 * tests first reach Home by skipping onboarding or by signing in. The filter test also reads the
 * server's saved tables through app.Server. The collection attribute groups these tests with the
 * others that share the app session, so xUnit runs them one after another.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Norritor.PPM.Mobile.Shared.Models;
using Norritor.PPM.Mobile.Shared.Service;
using Xunit;

namespace Norritor.PPM.Tests
{
    // Pests, their products and filters, and the two calculators, run on the device.
    [Collection("AppSession")]
    public class PestCalculatorTests
    {
        /// <summary>
        /// Password passed to every SignIn call in this class.
        /// </summary>
        private const string Password = "Passw0rd1";

        // A fresh start in France (French) through Skip and the data download to Home.
        private static void SkipToHomeInFrance(AppTestHost app) =>
            app.Run("item countryrecyclerview 1", "tap textViewNext", "wait", "item languagerecyclerview 0", "tap textViewNext", "wait", "tap skipLabel", "wait 3000");

        [Fact]
        public void PestListShowsTheCountrysPestsInItsLanguage()
        {
            using (var app = new AppTestHost())
            {
                SkipToHomeInFrance(app);
                var screen = app.Run("tap pests_layout", "wait", "screen");
                // The dump names the current activity, so this confirms the tap opened the pest
                // list.
                Assert.Contains("activity: PestsActivity", screen);
                Assert.Contains("\"Blattes\"", screen);
                Assert.Contains("\"Fourmis\"", screen);
                // The English name must be absent, which shows the list is in the chosen language
                // only.
                Assert.DoesNotContain("\"Cockroaches\"", screen);
            }
        }

        [Fact]
        public void PestDetailsShowItsProductsAndAssuranceAndOpenAProduct()
        {
            using (var app = new AppTestHost())
            {
                SkipToHomeInFrance(app);
                // Item 0 opens the first pest, whose products appear as images; both paths must be
                // present while no filter is set.
                var products = app.Run("tap pests_layout", "wait", "item rv_pests 0", "wait", "screen");
                Assert.Contains("activity: PestDetailsActivity", products);
                Assert.Contains("productimages/bifenox_pro.png", products);
                Assert.Contains("productimages/cyclone_fr.png", products);

                // Item 1 of the tabs switches to the assurance content.
                var assurance = app.Run("item tabs 1", "wait", "screen");
                Assert.Contains("\"Traitement initial\"", assurance);

                // Back on the products tab, item 1 opens the second image's product, and the
                // description screen shows its title.
                var product = app.Run("item tabs 0", "wait", "item fragment_pest_product_image_rv 1", "wait", "screen");
                Assert.Contains("activity: ProductDescriptionActivity", product);
                Assert.Contains("tv_title  TextView  \"Cyclone Gel FR\"", product);
            }
        }

        [Fact]
        public void PestFilterNarrowsThePestsProductsAndIsStoredForTheUser()
        {
            using (var app = new AppTestHost())
            {
                // The test signs in rather than skipping, because the applied filter is stored per
                // user and checked on the server.
                app.SignIn("filters@example.com", false, Password);
                // iv_right on the details screen opens the filter screen for that pest.
                var filters = app.Run("tap pests_layout", "wait", "item rv_pests 0", "wait", "tap iv_right", "wait", "screen");
                Assert.Contains("activity: PestFilterActivity", filters);
                Assert.Contains("\"Commercial\"", filters);

                // Picking the second filter option and applying it returns to the details screen,
                // where only the first product is left.
                var screen = app.Run("item productFilterRecyclerView 1", "tap applyButton", "wait", "screen");
                Assert.Contains("activity: PestDetailsActivity", screen);
                Assert.Contains("productimages/bifenox_pro.png", screen);
                Assert.DoesNotContain("productimages/cyclone_fr.png", screen);

                // Single fails unless applying left exactly one filter row on the server.
                var filter = app.Server.Table("filters").OfType<JsonObject>().Single();
                // The row records which list it filters in ParentType, the chosen option in
                // ParentId and its owner in AppUserId, which must equal the server's id for this
                // user.
                Assert.Equal("pest.21.accounttype.filters", (string)filter["ParentType"]);
                Assert.Equal(4, (int)filter["ParentId"]);
                Assert.Equal((int)app.Server.User("filters@example.com")["Id"], (int)filter["AppUserId"]);

                // Reset, then Apply: the cleared choice is saved and every product is back.
                screen = app.Run("tap iv_right", "wait", "tap resetButton", "tap applyButton", "wait", "screen");
                Assert.Contains("productimages/cyclone_fr.png", screen);
                // Applying with no choice removes the stored row instead of keeping an empty one.
                Assert.Empty(app.Server.Table("filters"));
            }
        }

        [Fact]
        public void NaMixingCalculatorGivesTheAmountForTankRateAndTheRatesPerimeter()
        {
            using (var app = new AppTestHost())
            {
                // This sign-in passes true as the second argument. The same menu tap then opens
                // ActivityMixingCalculator, while the rate test signs in with false and gets
                // MixingCalculatorActivity.
                app.SignIn("mixing@example.com", true, Password);
                var screen = app.Run("tap mixing_and_app_navigation", "wait",
                    "item mixingCalculationTankValueSpinner 1", "item mixingCalculationApplicationRatesSpinner 1", "screen");
                Assert.Contains("activity: ActivityMixingCalculator", screen);
                // Choosing tank size and rate fills the perimeter spinner, here with one choice
                // only.
                Assert.Contains("mixingCalculationPerimeterValuesSpinner  Spinner  selected: \"1000 sq ft\"  items: 1000 sq ft", screen);
                Assert.Contains("tvMixingValue  TextView  \"1 fl oz\"", screen);

                // A product with no tank-size rows: its stored amount times the tank size.
                screen = app.Run("item mixingCalculationHomeProductsSpinner 1", "item mixingCalculationTankValueSpinner 2",
                    "item mixingCalculationApplicationRatesSpinner 1", "screen");
                // A new product and tank size, with the rate picked again, move the perimeter to
                // another value.
                Assert.Contains("mixingCalculationPerimeterValuesSpinner  Spinner  selected: \"2000 sq ft\"", screen);
                Assert.Contains("tvMixingValue  TextView  \"6 oz\"", screen);
            }
        }

        [Fact]
        public void ApplicationRateCalculatorComputesTheFormulaFromPickedAndTypedValues()
        {
            using (var app = new AppTestHost())
            {
                app.SignIn("rates@example.com", false, Password);
                // dropDownLayout 3 opens the fourth field's list, and the result updates as soon
                // as item 1 is picked.
                var screen = app.Run("tap mixing_and_app_navigation", "wait", "tap dropDownLayout 3", "item listview 1", "screen");
                Assert.Contains("activity: MixingCalculatorActivity", screen);
                Assert.Contains("\"5 L\"", screen);
                Assert.Contains("\"100 ml\"", screen); // formula 5: 20 ml / L × 5 L

                // The typed area is committed with the ime command, and only then is the result
                // recomputed.
                screen = app.Run("tap dropDownLayout 0", "item listview 1", "type enterValueEt 80", "ime enterValueEt", "screen");
                Assert.Contains("\"Cyclone Gel FR\"", screen);
                Assert.Contains("\"16.0 g\"", screen); // formula 2: 80 m² × 0.2
            }
        }

        [Fact]
        public void PestProductsKeepThoseOfEveryChosenFilterKindAndAllWithoutFilters()
        {
            // No screens are involved: the shared library runs alone, and rows go straight into
            // the master database.
            using (SharedLibraryTestPlatform.Start())
            {
                // Pest 5 has products 1 to 3. Account type 10 covers products 1 and 2, type 11
                // covers product 3, and venue 20 covers products 1 and 3.
                MasterService.Instance.Execute(db =>
                {
                    db.Insert(new Pest { Id = 5, Name = "Wasps" });
                    db.InsertAll(new[] { 1, 2, 3 }.Select(i => new Product { Id = i, Name = "P" + i }));
                    db.InsertAll(new[] { 1, 2, 3 }.Select(i => new ProductPest { Id = i, ProductId = i, PestId = 5 }));
                    db.InsertAll(new[] { new ProductAccountType { Id = 1, ProductId = 1, AccountTypeId = 10 }, new ProductAccountType { Id = 2, ProductId = 2, AccountTypeId = 10 },
                        new ProductAccountType { Id = 3, ProductId = 3, AccountTypeId = 11 } });
                    db.InsertAll(new[] { new ProductVenue { Id = 1, ProductId = 1, VenueId = 20 }, new ProductVenue { Id = 2, ProductId = 3, VenueId = 20 } });
                });
                // Returns the sorted product ids of pest 5 for the given account-type and venue
                // filters. Only ParentId is set on each filter.
                List<int> Ids(List<Filter> accountTypes, List<Filter> venues) => MasterService.Instance.GetPestById(5, accountTypes, venues).Products.Select(x => x.Id).OrderBy(x => x).ToList();
                var account10 = new List<Filter> { new Filter { ParentId = 10 } };
                var venue20 = new List<Filter> { new Filter { ParentId = 20 } };

                // Null for both kinds means no filtering, so all three products stay.
                Assert.Equal(new[] { 1, 2, 3 }, Ids(null, null));
                Assert.Equal(new[] { 1, 2 }, Ids(account10, null));
                // With both kinds given, a product must match each: 1 stays, 2 has no venue 20 and
                // 3 has account type 11.
                Assert.Equal(new[] { 1 }, Ids(account10, venue20));
                // An empty list is not treated like null: nothing matches it, so no product is
                // kept.
                Assert.Empty(Ids(new List<Filter>(), null));
                // An unknown pest id gives null, not an empty pest.
                Assert.Null(MasterService.Instance.GetPestById(6, null, null));
            }
        }

        [Fact]
        public void MixingRatesFollowTheTankSizeOnlyForProductsThatHaveTankRows()
        {
            using (SharedLibraryTestPlatform.Start())
            {
                // Product 1 has rows for tank sizes 1 and 2. Product 2 has a single row with
                // TankSize 0.
                MasterService.Instance.Execute(db => db.InsertAll(new[]
                {
                    new ApplicationRate { Id = 1, ProductId = 1, AppRate = "1 oz", SquareFeet = "500 sq ft", TankSize = 1, Units = "oz", Result = 1.5 },
                    new ApplicationRate { Id = 2, ProductId = 1, AppRate = "2 oz", SquareFeet = "900 sq ft", TankSize = 2, Units = "oz", Result = 4 },
                    new ApplicationRate { Id = 3, ProductId = 2, AppRate = "3 g", SquareFeet = "100 sq ft", TankSize = 0, Units = "g", Result = 0.5 },
                }));
                var mixing = MixingApplicationService.Instance;

                // Rates are filtered by tank size: tank 2 keeps only the 2 oz row.
                Assert.Equal(new[] { "2 oz" }, mixing.GetApplicationRatesByProductId(1, 2));
                // No product 1 row pairs tank 1 with 2 oz, so there is no perimeter to offer.
                Assert.Empty(mixing.GetSquareFeetsByProductIdAndRate(1, "2 oz", 1));
                // The result is the row's Result followed by its Units: 4 and oz give 4 oz.
                Assert.Equal("4 oz", mixing.GetResultByTankSizeWithRateAndSquareFeet(2, "2 oz", "900 sq ft", 1));
                // A tank size that matches no row gives an empty string, not null.
                Assert.Equal(string.Empty, mixing.GetResultByTankSizeWithRateAndSquareFeet(1, "2 oz", "900 sq ft", 1));

                // Product 2's row has TankSize 0, so its rate is offered whatever tank size is
                // passed, here 7.
                Assert.Equal(new[] { "3 g" }, mixing.GetApplicationRatesByProductId(2, 7));
                // Without tank rows the stored amount is scaled: Result 0.5 times tank size 4
                // gives 2 g.
                Assert.Equal("2 g", mixing.GetResultByTankSizeWithRateAndSquareFeet(4, "3 g", "100 sq ft", 2));
            }
        }
    }
}
