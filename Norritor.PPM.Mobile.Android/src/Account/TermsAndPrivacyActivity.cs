/*
 * Shows the privacy policy or terms of use as HTML in a full-screen WebView, choosing the content
 * from which Intent extra the activity was started with. OnCreate checks the extras in a fixed
 * order, sets the toolbar and title, and either loads the HTML at once or fetches it on a
 * background task and loads it back on the UI thread. A progress indicator is shown after setup
 * and hidden by the nested chrome client once page load progress passes 80. OnDestroy clears the
 * WebView field, and the background callbacks check that field before touching the view.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Webkit;
using Norritor.PPM.Mobile.Android.Activities;
using Norritor.PPM.Mobile.Shared.Models;
using Norritor.PPM.Mobile.Shared.Service;
using Xamarin.Essentials;

namespace Norritor.PPM.Mobile.Android.Account
{
    [Activity(Label = "TermsAndPrivacyActivity", Theme = "@style/SecondaryTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class TermsAndPrivacyActivity : BaseActivity
    {
        /// <summary>
        /// Set to null in OnDestroy; background callbacks test this to know whether the screen is
        /// still alive.
        /// </summary>
        WebView mWebview;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.webview_center);

            mWebview = FindViewById<WebView>(Resource.Id.webview);

            WebSettings settings = mWebview.Settings;
            settings.DefaultTextEncodingName = "utf-8";
            settings.AllowContentAccess = true;
            settings.AllowFileAccess = true;
            // The chrome client reports load progress, which is what hides the progress indicator
            // started at the end of OnCreate.
            mWebview.SetWebChromeClient(new WebViewClientClass(this));

            // Without an Intent there is nothing to choose content from, so the activity closes
            // immediately.
            if (Intent != null)
            {
                // Extras are tested in this order and only the first match is used, so an Intent
                // carrying both isPrivacy and isTerms shows the privacy policy.
                if (Intent.HasExtra("isPrivacy"))
                {
                    SetupToolbar(true);
                    // SetTitle must come after SetupToolbar, because SetupToolbar sets its own
                    // title that this call replaces.
                    SetTitle(TranslationService.Instance.GetByKey("account.privacypolicy"));
                    PrivacyPolicy privacyPolicy = TermsPolicyService.Instance.LoadPrivacy();
                    if (privacyPolicy != null)
                    {
                        mWebview.LoadDataWithBaseURL(null, privacyPolicy.Description, "text/html; charset=utf-8", "utf-8", null);
                    } else
                    {
                        // A missing policy loads an empty page, so the view is blank rather than
                        // left unloaded.
                        mWebview.LoadDataWithBaseURL(null, "", "text/html; charset=utf-8", "utf-8", null);
                    }
                } else
                if (Intent.HasExtra("isTerms"))
                {
                    SetupToolbar(true);
                    SetTitle(TranslationService.Instance.GetByKey("account.termsofuse"));
                    TermAndCondition termsAndCondition = TermsPolicyService.Instance.LoadTermsAndCondition();
                    if (termsAndCondition != null)
                    {
                        mWebview.LoadDataWithBaseURL(null, termsAndCondition.Description, "text/html; charset=utf-8", "utf-8", null);
                    }
                    else
                    {
                        mWebview.LoadDataWithBaseURL(null, "", "text/html; charset=utf-8", "utf-8", null);
                    }
                } else
                if (Intent.HasExtra("fromAccount") && Intent.GetBooleanExtra("fromAccount", false))
                {
                    SetupToolbar(true);
                    string text = TranslationService.Instance.GetByKey("account.privacypolicy.text");
                    mWebview.LoadDataWithBaseURL(null, text, "text/html; charset=utf-8", "utf-8", null);
                }
                else
                if (Intent.HasExtra("isTermsOnDemand"))
                {
                    SetupToolbar(true);
                    SetTitle(TranslationService.Instance.GetByKey("account.termsofuse"));
                    // Content is fetched off the UI thread, so the screen and title appear before
                    // the text arrives.
                    System.Threading.Tasks.Task.Factory.StartNew(() =>
                    {
                        TermAndCondition termsAndCondition = TermsPolicyService.Instance.GetTermAndCondition();
                        // WebView may only be touched on the UI thread, so the result is handed
                        // back there.
                        RunOnUiThread(() =>
                        {
                            // The fetch may finish after the activity was destroyed and the field
                            // cleared, in which case the result is dropped.
                            if (mWebview == null)
                            {
                                return;
                            }
                            if (termsAndCondition != null)
                            {
                                mWebview.LoadDataWithBaseURL(null, termsAndCondition.Description, "text/html; charset=utf-8", "utf-8", null);
                            }
                            else
                            {
                                mWebview.LoadDataWithBaseURL(null, "", "text/html; charset=utf-8", "utf-8", null);
                            }
                        });
                    });
                }
                else
                if (Intent.HasExtra("isPrivacyOnDemand"))
                {
                    SetupToolbar(true);
                    SetTitle(TranslationService.Instance.GetByKey("account.privacypolicy"));
                    System.Threading.Tasks.Task.Factory.StartNew(() =>
                    {
                        // Same flow as the terms branch above, using the policy fetch instead.
                        PrivacyPolicy privacyPolicy = TermsPolicyService.Instance.GetPolicy();
                        RunOnUiThread(() =>
                        {
                            if (mWebview == null)
                            {
                                return;
                            }
                            if (privacyPolicy != null)
                            {
                                mWebview.LoadDataWithBaseURL(null, privacyPolicy.Description, "text/html; charset=utf-8", "utf-8", null);
                            }
                            else
                            {
                                mWebview.LoadDataWithBaseURL(null, "", "text/html; charset=utf-8", "utf-8", null);
                            }
                        });
                    });
                }

                // Runs after whichever branch was taken, including the on-demand ones whose
                // content is still loading.
                ShowProgress();
            } else
            {
                Finish();
            }
        }

        /// <summary>
        /// With true, the white privacy toolbar is shown, initialised through InitToolbar, and
        /// given a default title; with false, the other toolbar is shown and its left menu image
        /// closes the activity.
        /// </summary>
        private void SetupToolbar(bool fromAccount)
        {
            if (fromAccount)
            {
                FindViewById(Resource.Id.toolbarAdding).Visibility = global::Android.Views.ViewStates.Gone;
                FindViewById(Resource.Id.toolbarWhitePrivacy).Visibility = global::Android.Views.ViewStates.Visible;
                InitToolbar();
                SetTitle(TranslationService.Instance.GetByKey("gdpr.privacypolicy.menu"));
            } else
            {
                FindViewById(Resource.Id.toolbarAdding).Visibility = global::Android.Views.ViewStates.Visible;
                FindViewById(Resource.Id.toolbarWhitePrivacy).Visibility = global::Android.Views.ViewStates.Gone;
                FindViewById(Resource.Id.imageLeftMenu).Click += BackClick;
            }
                
        }

        void BackClick(object sender, EventArgs e)
        {
            Finish();
        }

        /// <summary>
        /// Stops any page load before clearing the field, so pending on-demand callbacks see null
        /// and skip loading.
        /// </summary>
        protected override void OnDestroy()
        {
            mWebview.StopLoading();
            mWebview = null;
            base.OnDestroy();
        }

        class WebViewClientClass : WebChromeClient
        {
            TermsAndPrivacyActivity terms;

            public WebViewClientClass(TermsAndPrivacyActivity outerClass)
            {
                terms = outerClass;
            }

            /// <summary>
            /// newProgress runs from 0 to 100; a value of 81 or more hides the progress indicator,
            /// so HideProgress can be called several times during one load.
            /// </summary>
            public override void OnProgressChanged(WebView view, int newProgress)
            {
                base.OnProgressChanged(view, newProgress);

                if (newProgress > 80)
                {
                    terms.HideProgress();
                }
            }
        }
    }
}
