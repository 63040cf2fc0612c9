/*
 * Shows support contact details in a WebView, using one of two HTML pages chosen by a feature
 * check. When the check passes, the contact from MasterService is kept in supportContact, and
 * RenderPdfDocumnet fills a template's placeholders with its values and translated headings. If
 * there is no contact, the WebView is hidden and a translated no-data text is shown instead. When
 * the check fails, a fixed page with hard-coded contact details is loaded. Both pages reach the
 * WebView as UTF-8 HTML with no base URL.
 */
using System;
using AndroidX.RecyclerView.Widget;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Norritor.PPM.Mobile.Android.Activities;
using Norritor.PPM.Mobile.Android.Adapters;
using Norritor.PPM.Mobile.Android.Utilities;
using Norritor.PPM.Mobile.Shared.Helpers;
using Norritor.PPM.Mobile.Shared.Models;
using Norritor.PPM.Mobile.Shared.Service;

namespace Norritor.PPM.Mobile.Android.Fragments
{
    public class SupportFragment : BaseFragment
    {
        /// <summary>
        /// Fetched on each OnCreateView and read by RenderPdfDocumnet; null means no contact, which
        /// selects the no-data text.
        /// </summary>
        private SupportContact supportContact;
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_support_territory_manager_support, container, false);

            supportContact = MasterService.Instance.GetSupportContact();

            WebView supportWebView = view.FindViewById<WebView>(Resource.Id.faq_web_view);
            WebSettings webSettings = supportWebView.Settings;
            // The encoding is set here and also passed with the page below, so non-ASCII text from
            // translations and contact fields shows as written.
            webSettings.DefaultTextEncodingName = "utf-8";
            webSettings.AllowContentAccess = true;
            webSettings.AllowFileAccess = true;

            if (FeatureService.Instance.IsSupportContactsForNonNA())
            {
                TextView supportTextView = view.FindViewById<TextView>(Resource.Id.support_text);
                // The no-data text is set before the null check but becomes visible only when
                // there is no contact.
                supportTextView.Text = TranslationService.Instance.GetByKey("pestpartner.noDataFound");
                if (supportContact != null)
                {
                    supportTextView.Visibility = ViewStates.Gone;
                    // Each #NAME# token is a placeholder that RenderPdfDocumnet replaces; the
                    // phone and emergency tokens appear twice, in the tel: link target and as
                    // visible text, and one plain Replace swaps both.
                    string supportTextTemplate = @"<html> <head> <title>Support</title> </head> <body style=""max-width:300pt;width:auto;margin:0 auto;padding: 22pt;font-family: 'Nunito';""> <p style = ""font-size: 12pt ; line-height: 20px;color:#696d6f;text-align: center;font-weight:400;margin:0px;padding-bottom:30px;"">#INTRODUCTION#</p> <h4 style=""color:#3c4350;font-size: 14pt;margin: 0px;padding-bottom:10px;"">#NORRITOR_CUSTOMER_CENTER#</h4> <p style = ""font-size: 12pt ; line-height: 22px;color:#696d6f;margin: 0px;padding-bottom: 10px;font-weight:400;"">#FOR_PRODUCT_SUPPORT#</p> <a href=""tel:#PHONENUMBER#"" style=""color:#0696de;font-size: 12pt;text-decoration: none;font-weight:600;padding-bottom:25px;display:block;"">#PHONENUMBER#</a> <h4 style=""color:#3c4350;font-size: 14pt;margin: 0px;padding-bottom:10px;"">#FOR_EMERGENCIES#</h4> <a href=""tel:#EMERGENCYCONTACT#"" style=""color:#0696de;font-size: 12pt;text-decoration: none;font-weight:600;display: block;padding-bottom: 25px;"">#EMERGENCYCONTACT#</a> <h4 style=""color:#3c4350;font-size: 14pt;margin: 0px;padding-bottom:10px;"">#SEND_MAIL_TO#</h4> <ul style=""list-style-type: none;margin: 0px;padding-bottom:10px;padding-left:0px;""><li style=""font-size: 12pt ;margin-bottom:5px;padding-bottom:25px;color:#696d6f;font-weight:400;"">#MAILADDRESS#</li> <h4 style=""color:#3c4350;font-size: 14pt;margin: 0px;padding-bottom:10px;"">#SEND_EMAIL_TO#</h4> <ul style=""list-style-type: none;margin: 0px;padding-bottom:10px;padding-left:0px;""><li style=""font-size: 12pt ;margin-bottom:5px;padding:0px;color:#696d6f;font-weight:400;"">#EMAILADDRESS#</li> </ul></body></html>";
                    // If rendering throws, an empty string comes back and the WebView shows a
                    // blank page.
                    supportWebView.LoadDataWithBaseURL(null, RenderPdfDocumnet(supportTextTemplate), "text/html; charset=utf-8", "utf-8", null);
                }
                else
                {
                    supportWebView.Visibility = ViewStates.Gone;
                    supportTextView.Visibility = ViewStates.Visible;
                }
            }
            else
            {
                // Fixed page used when the feature check fails; it has no placeholders and ignores
                // supportContact.
                string supportText = "<html>\n" +
"<head> \n" +
"<title>Support</title>\n" +
"</head>\n" +
"<body style=\"max-width:300pt;width:auto;margin:0 auto;padding: 22pt;font-family: 'Nunito';\">\n" +
"<p style = \"font-size: 12pt ; line-height: 20px;color:#696d6f;text-align: center;font-weight:400;margin:0px;padding-bottom:30px;\">Our team is always ready to assist with your pest mangement needs. Contact a Norritor representative in your region.</p>\n" +
"<h4 style=\"color:#3c4350;font-size: 14pt;margin: 0px;padding-bottom:10px;\">Norritor Customer Center</h4>\n" +
"<p style = \"font-size: 12pt ; line-height: 22px;color:#696d6f;margin: 0px;padding-bottom: 10px;font-weight:400;\">For Product Support and Compilance, including any technical questions about Norritor prodcuts:</p>\n" +
"<a style=\"font-size: 12pt;text-decoration: none;font-weight:600;display: block;padding-bottom: 10px;\">1-800-555-HELP</a>\n" +
"<a href=\"tel:1-800-555-0100\" style=\"color:#0696de;font-size: 12pt;text-decoration: none;font-weight:600;padding-bottom:25px;display:block;\">(1-800-555-0100)</a>\n" +
"<h4 style=\"color:#3c4350;font-size: 14pt;margin: 0px;padding-bottom:10px;\">For emergencies, exposure concerns, spills or leaks: (24/7)</h4>\n" +
"<a href=\"tel:1-800-555-0199\" style=\"color:#0696de;font-size: 12pt;text-decoration: none;font-weight:600;display: block;padding-bottom: 25px;\">1-800-555-0199</a>\n" +
"<h4 style=\"color:#3c4350;font-size: 14pt;margin: 0px;padding-bottom:10px;\">Send Mail to:</h4>\n" +
"<ul style=\"list-style-type: none;margin: 0px;padding-bottom:10px;padding-left:0px;\"><li style=\"font-size: 12pt ;margin-bottom:5px;padding:0px;color:#696d6f;font-weight:400;\">Norritor Professional Pest Management</li>\n" +
"<li style=\"font-size: 12pt ; color:#696d6f;font-weight:400;margin-bottom:5px;padding:0px;\">P.O.Box 1000</li>\n" +
"<li style=\"font-size: 12pt ;color:#696d6f;font-weight:400;margin-bottom:5px;padding:0px;\">Springfield. ST 00000</li>\n" +
"</ul></body></html>";
                supportWebView.LoadDataWithBaseURL(null, supportText, "text/html; charset=utf-8", "utf-8", null);
            }
            return view;
        }

        /// <summary>
        /// Fills the template's placeholders one Replace at a time and returns the result; with no
        /// contact the template comes back unchanged, and any exception is written to the console
        /// and yields an empty string.
        /// </summary>
        private string RenderPdfDocumnet(string htmlString)
        {
            try
            {
                if (supportContact != null)
                {

                    // A null Introduction simply removes the placeholder, since string.Replace
                    // treats a null new value as empty.
                    htmlString = htmlString.Replace("#INTRODUCTION#", supportContact.Introduction);
                    htmlString = htmlString.Replace("#NORRITOR_CUSTOMER_CENTER#", TranslationService.Instance.GetByKey("support.customerCenter"));
                    htmlString = htmlString.Replace("#FOR_PRODUCT_SUPPORT#", TranslationService.Instance.GetByKey("support.forProductSupport"));
                    htmlString = htmlString.Replace("#FOR_EMERGENCIES#", TranslationService.Instance.GetByKey("support.forEmergencies"));

                    // A present number fills both the link target and the link text: for example
                    // "12345" turns href="tel:#PHONENUMBER#" into href="tel:12345" and the visible
                    // token into 12345.
                    if (!string.IsNullOrEmpty(supportContact.Contact))
                    {
                        htmlString = htmlString.Replace("#PHONENUMBER#", supportContact.Contact);
                    }
                    else
                    {
                        // The whole href attribute is removed first, so the "-" shown instead is
                        // not a dialable link; doing the plain replace first would leave
                        // href="tel:-", because the attribute pattern would no longer match.
                        htmlString = htmlString.Replace("href=\"tel:#PHONENUMBER#\"", "");
                        htmlString = htmlString.Replace("#PHONENUMBER#", "-");
                    }

                    if (!string.IsNullOrEmpty(supportContact.EmergencyContact))
                    {
                        htmlString = htmlString.Replace("#EMERGENCYCONTACT#", supportContact.EmergencyContact);
                    }
                    else
                    {
                        // Same handling as the phone number, applied to the emergency line.
                        htmlString = htmlString.Replace("href=\"tel:#EMERGENCYCONTACT#\"", "");
                        htmlString = htmlString.Replace("#EMERGENCYCONTACT#", "-");
                    }

                    if (!string.IsNullOrEmpty(supportContact.Email))
                    {
                        htmlString = htmlString.Replace("#EMAILADDRESS#", supportContact.Email);
                    }
                    else
                    {
                        // Removing the heading token before the closing heading replaces leaves
                        // the e-mail section with neither heading nor address.
                        htmlString = htmlString.Replace("#SEND_EMAIL_TO#", "");
                        htmlString = htmlString.Replace("#EMAILADDRESS#", "");
                    }

                    if (!string.IsNullOrEmpty(supportContact.MailAddress))
                    {
                        htmlString = htmlString.Replace("#MAILADDRESS#", supportContact.MailAddress);
                    }
                    else
                    {
                        // Clears the mail heading as well, since the headings are replaced only
                        // after these branches.
                        htmlString = htmlString.Replace("#SEND_MAIL_TO#", "");
                        htmlString = htmlString.Replace("#MAILADDRESS#", "");
                    }
                    // Runs after the branches above, so it fills only the headings whose tokens
                    // were not already cleared.
                    htmlString = htmlString.Replace("#SEND_MAIL_TO#", TranslationService.Instance.GetByKey("support.sendMail"));
                    htmlString = htmlString.Replace("#SEND_EMAIL_TO#", TranslationService.Instance.GetByKey("support.sendEmailTo"));
                }
                return htmlString;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            return string.Empty;
        }
    }
}
