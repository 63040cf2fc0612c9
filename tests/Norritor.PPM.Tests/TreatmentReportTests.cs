/*
 * Tests the treatment report screens by running device commands through an AppTestHost signed in
 * by SignedIn, then checking the screen dump, the HTML the report shows and mails, and the
 * server's treatments table and upload folder. MinimalReport is the shared command list that opens
 * the reports tab and fills just the required fields; tests add fields after it, run part of it,
 * or save straight after it. Picture writes the files fed to the logo and photo pickers. Each test
 * builds its own host in a using block, and the AppSession collection keeps the tests from
 * overlapping.
 */
using System;
using System.IO;
using System.Linq;
using Android.StandIn;
using Norritor.PPM.Mobile.Shared.Service;
using Xunit;

namespace Norritor.PPM.Tests
{
    // Treatment reports, made, listed, edited, viewed and mailed on the device by a signed-in user.
    [Collection("AppSession")]
    public class TreatmentReportTests
    {
        // The smallest report the form accepts: operator, customer, address, date, pest and one product with its quantity.
        static readonly string[] MinimalReport =
        {
            "tap reports_navigation", "wait",
            "type TreatmentAboutNameEditText Olivier", "type name_et Dupont", "type address_et 1 rue Haute",
            "tap date__et", "tap \"OK\"", "tap select_pest__et", "item dialog_list_view 0",
            "tap checkbox 0", "type quantity_et 0 \"2 L\"",
        };

        // A user registered on the server as the sign-up screen does, then signed in through the app (France, French).
        static AppTestHost SignedIn()
        {
            // The second argument is the North America flag, so false signs in a France account
            // with the given password.
            var app = new AppTestHost();
            app.SignIn("op@example.com", false, "Secret#123");
            return app;
        }

        /// <summary>
        /// Returns a new temporary file on each call, so the logo and the photo are separate files;
        /// the given name stays at the end of the path, extension included.
        /// </summary>
        static string Picture(string name)
        {
            var path = Path.Combine(Path.GetTempPath(), "ppm-" + Guid.NewGuid().ToString("N") + "-" + name);
            // The same fixed bytes are written for every picture.
            File.WriteAllBytes(path, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR4nGP4z8DwHwAFAAH/iZk9HQAAAABJRU5ErkJggg=="));
            return path;
        }

        /// <summary>
        /// Fills every optional part of the form as well and checks that the synced server row
        /// carries each of them and that the photo was uploaded.
        /// </summary>
        [Fact]
        public void CreatedReportIsSavedAndSyncedWithItsProductsMethodsImageAndLogo()
        {
            using (var app = SignedIn())
            {
                // Only the required fields first; the next run adds the rest on the same form.
                app.Run(MinimalReport);
                // The method dialog takes two picks before OK, and quantity_et 2 is the third
                // quantity field on screen, typed after the own product Piege is added.
                var screen = app.Run("type phone_no_et 0102", "tap LogoImageView", "pick " + Picture("logo.png"),
                    "type property__et Maison", "type report_no_et R-7", "tap infestation_level__et", "item dialog_list_view 1",
                    "tap method__et", "item dialog_list_view 0", "item dialog_list_view 1", "tap \"OK\"",
                    "tap type_of_call_btn", "item dialog_list_view 0", "type labour_et 2",
                    "tap my_products_tv", "tap my_products_btn", "type product_name_et Piege", "type quantity_et 2 \"3\"",
                    "type inspection__et Traces", "type treatment__et Gel", "type recommendations__et Nettoyer",
                    "tap add_images_btn", "pick " + Picture("photo.png"), "tap save_btn", "screen");
                // Saving shows a message before going home, and OK closes it.
                Assert.Contains("message: Find Votre Rapports", screen);
                Assert.Contains("activity: HomeActivity", app.Run("tap \"OK\"", "wait 2000", "screen"));

                // Exactly one report must have reached the server.
                var report = app.Server.Table("treatments").Single().AsObject();
                Assert.Equal("Dupont", (string)report["CustomerName"]);
                // The ids are those the server stores for the entries picked from the dialogs: the
                // second infestation level, the first pest, and the first two methods, which give
                // 3 and 4 in that order.
                Assert.Equal(4, (int)report["InfestationLevelId"]);
                Assert.Equal(21, (int)report["TargetPestId"]);
                // The quantity is kept as the typed text, unit included.
                Assert.Equal("2 L", (string)report["TreatmentProducts"][0]["Quantity"]);
                Assert.Equal("Piege", (string)report["TreatmentUserProducts"][0]["ProductName"]);
                Assert.Equal(new[] { 3, 4 }, report["TreatmentMethods"].AsArray().Select(m => (int)m["ApplicationMethodId"]));
                Assert.Equal("Olivier", (string)report["TreatmentAbout"]["Name"]);
                // The logo and the photo are stored as paths naming their upload folders.
                Assert.Contains("treatmentabout", (string)report["TreatmentAbout"]["Logo"]);
                Assert.Contains("treatmentimages", (string)report["TreatmentImages"][0]["Image"]);
                // Only the one photo sits in the treatmentimages folder.
                Assert.Single(Directory.GetFiles(Path.Combine(app.Server.StateDir, "uploads", "treatmentimages")));
            }
        }

        /// <summary>
        /// From the account's report list a report opens in a web view and is deleted only after
        /// OK, while Annuler keeps it.
        /// </summary>
        [Fact]
        public void ReportsListOpensAReportAndDeletesItAfterConfirmation()
        {
            using (var app = SignedIn())
            {
                app.Run(MinimalReport);
                // Saves, closes the message and goes to the account's report list.
                app.Run("tap save_btn", "tap \"OK\"", "wait 2000", "tap ic_user_account_icon", "wait", "tap treatmentReports_layout", "wait");
                // The report's pest has since left the master data: the report still shows, without its name.
                MasterService.Instance.DeletePest(21);
                var view = app.Run("tap view_iconview", "wait", "screen");
                Assert.Contains("activity: TreatmentReportWebViewActivity", view);
                // The HTML is read on the UI thread from the web view with id web_view.
                Assert.Contains("<td>Dupont</td>", Host.RunOnUi(() => ((Android.Webkit.WebView)Screen.Find("web_view")).Html));

                // back returns to the list, and the delete icon opens a dialog with OK and
                // Annuler.
                Assert.Contains("buttons: \"OK\" | \"Annuler\"", app.Run("back", "tap delete_iconview", "screen"));
                // After Annuler the report's row is still listed.
                Assert.Contains("treatment_product_name_textview  TextView  \"Dupont\"", app.Run("tap \"Annuler\"", "screen"));
                var list = app.Run("tap delete_iconview", "tap \"OK\"", "screen");
                Assert.DoesNotContain("Dupont", list);
                // With its only report gone, the list shows the empty text.
                Assert.Contains("filterText  TextView  \"Non Rapports Trouvé\"", list);
            }
        }

        /// <summary>
        /// Editing a report from the list opens the filled form without the bottom navigation, and
        /// saving returns to the list with the changed customer.
        /// </summary>
        [Fact]
        public void EditedReportReplacesTheSameReportInTheListAndOnTheServer()
        {
            using (var app = SignedIn())
            {
                app.Run(MinimalReport);
                app.Run("tap save_btn", "tap \"OK\"", "wait 2000", "tap ic_user_account_icon", "wait", "tap treatmentReports_layout", "wait");
                var form = app.Run("tap edit_iconview", "wait", "screen");
                Assert.Contains("name_et  EditText  \"Dupont\"", form);
                // The product chosen in MinimalReport comes back selected.
                Assert.Contains("checkbox  TextView  \"Bifenox Pro\"  (selected)", form);
                Assert.DoesNotContain("bottom_navigation_view", form);

                var list = app.Run("type name_et Martin", "tap save_btn", "tap \"OK\"", "wait 2000", "screen");
                Assert.Contains("activity: TreatmentReportsListActivity", list);
                Assert.Contains("\"Martin\"", list);
                Assert.DoesNotContain("\"Dupont\"", list);
                // The server still holds one row, now with the new name, so the edit updated it.
                Assert.Equal("Martin", (string)app.Server.Table("treatments").Single()["CustomerName"]);
            }
        }

        /// <summary>
        /// Save and send shows the report in the web view, and the mail button sends a file whose
        /// content is the report's HTML with the chosen pest and product.
        /// </summary>
        [Fact]
        public void SaveAndSendShowsTheReportAndMailsItAsPdf()
        {
            using (var app = SignedIn())
            {
                app.Run(MinimalReport);
                var view = app.Run("tap save_and_send_btn", "tap \"OK\"", "wait", "screen");
                Assert.Contains("activity: TreatmentReportWebViewActivity", view);
                var mail = app.Run("tap email_button", "screen");
                // Exactly one line of the screen dump must be the SEND intent.
                var stream = mail.Split('\n').Single(l => l.StartsWith("intent: android.intent.action.SEND"));
                var pdf = stream.Substring(stream.IndexOf("STREAM=file://") + "STREAM=file://".Length).Split(' ')[0];
                var html = File.ReadAllText(pdf);
                Assert.Contains("<td>Dupont</td>", html);
                Assert.Contains("<td>Blattes</td>", html);
                Assert.Contains("<tr><td>Bifenox Pro</td><td>2 L</td></tr>", html);
                // With no pictures added, the report shows the no_items block and no customer
                // image.
                Assert.Contains("class=\"no_items\"", html);
                Assert.DoesNotContain("<img class=\"customer-img\"", html);
            }
        }

        /// <summary>
        /// The lock icon disables the operator name field and hides itself; the edit icon enables
        /// the field again and brings the lock icon back.
        /// </summary>
        [Fact]
        public void OperatorLockIconDisablesTheOperatorFieldsAndEditIconReopensThem()
        {
            using (var app = SignedIn())
            {
                var locked = app.Run("tap reports_navigation", "wait", "tap SaveCheckdIcon", "screen");
                Assert.Contains("TreatmentAboutNameEditText  EditText  hint: \"Operator Nom\"  (disabled)", locked);
                Assert.DoesNotContain("SaveCheckdIcon", locked);
                var open = app.Run("tap EditIcon", "screen");
                // Carriage returns are dropped so the line must end right after the hint, which
                // means no (disabled) follows it.
                Assert.Contains("TreatmentAboutNameEditText  EditText  hint: \"Operator Nom\"\n", open.Replace("\r", ""));
                Assert.Contains("SaveCheckdIcon", open);
            }
        }

        /// <summary>
        /// Saving an empty form shows each required field's error without a dialog, and filling the
        /// form but clearing the quantity still stores nothing.
        /// </summary>
        [Fact]
        public void SaveShowsEachMissingFieldAndAMissingQuantityAndStoresNothing()
        {
            using (var app = SignedIn())
            {
                var empty = app.Run("tap reports_navigation", "wait", "tap save_btn", "screen");
                foreach (var error in new[] { "TreatmentAboutNameErrorText", "customer_name_error", "address_error", "date_error", "pest_error" })
                {
                    Assert.Contains(error + "  TextView", empty);
                }
                Assert.DoesNotContain("dialog:", empty);

                // Skip(2) leaves out opening the reports tab, since the form is already open.
                app.Run(MinimalReport.Skip(2).ToArray());
                // quantity_et 0 is the selected product's quantity, and typing an empty string
                // clears it.
                var noQuantity = app.Run("type quantity_et 0 \"\"", "tap save_btn", "screen");
                Assert.DoesNotContain("customer_name_error", noQuantity);
                Assert.Contains("pest_error  TextView", noQuantity);
                Assert.DoesNotContain("dialog:", noQuantity);
                // Neither save sent a report to the server.
                Assert.Empty(app.Server.Table("treatments"));
            }
        }
    }
}
