/*
 * Product overview screen. Once a caller has set Product, the two bullet lists and
 * IsProductSynced, creating the view fills in the image, the translated headers, the HTML-rendered
 * key features, key benefits and description, and shows a mixing-rates link for sprayable
 * products. OnCreateView inflates the layout, InitViews binds the data, and InitListeners then
 * wires the link. The link opens one of two mixing calculator activities, chosen by a feature
 * flag.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using Bumptech.Glide;
using Newtonsoft.Json.Linq;
using Norritor.PPM.Mobile.Android.Activities;
using Norritor.PPM.Mobile.Shared.Models;
using Norritor.PPM.Mobile.Shared.Service;

namespace Norritor.PPM.Mobile.Android
{
    public class OverViewFragment : BaseFragment
    {
        private ImageView mProductImageView;
        private TextView mProductDescriptionTextView;
        private TextView mMixingTextView;
        private LinearLayout mKeyFeaturesLinearLayout;
        private LinearLayout mKeyBenefitsLinearLayout;
        private List<StringArrayItem> keyFeaturesList;
        private List<StringArrayItem> keyBenefitsList;
        private Shared.Models.Product product;
        private string activeIngredient;
        public Shared.Models.Product Product { get => product; set => product = value; }
        public string ActiveIngredient { get => activeIngredient; set => activeIngredient = value; }
        /// <summary>
        /// This list must be non-null before the view is created, because InitViews reads Count
        /// directly; the same holds for KeyBenefitsList.
        /// </summary>
        public List<StringArrayItem> KeyFeaturesList { get => keyFeaturesList; set => keyFeaturesList = value; }
        public List<StringArrayItem> KeyBenefitsList { get => keyBenefitsList; set => keyBenefitsList = value; }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // attachToRoot is false because the fragment manager adds the returned view to the
            // container itself.
            View view = inflater.Inflate(Resource.Layout.activity_product_overview, container, false);
            InitViews(view);
            InitListeners();
            return view;
        }

        public void InitViews(View view)
        {
            mMixingTextView = view.FindViewById<TextView>(Resource.Id.mixingApplicationRates);
            mMixingTextView.Text = TranslationService.Instance.GetByKey("products.MixingApplicationRates");
            mProductImageView = view.FindViewById<ImageView>(Resource.Id.noImageView);
            var mNoImageTextView = view.FindViewById<TextView>(Resource.Id.noNewTextView);
            var mKeyFeaturesTitle = view.FindViewById<TextView>(Resource.Id.keyFeaturesHeader);
            mKeyFeaturesTitle.Text = TranslationService.Instance.GetByKey("products.keyfeatures");
            var mKeyBenefitsTitle = view.FindViewById<TextView>(Resource.Id.keyBenefitsHeader);
            mKeyBenefitsTitle.Text = TranslationService.Instance.GetByKey("products.keybenefits");
            // There are three image cases. With no image, a placeholder drawable is shown with the
            // product name over it. For a synced product, Image is a local file path that is
            // turned into a file Uri. Otherwise the Image string goes to Glide unchanged.
            if (string.IsNullOrEmpty(Product?.Image))
            {
                mNoImageTextView.Visibility = ViewStates.Visible;
                mNoImageTextView.Text = Product?.Name;
                mProductImageView.SetImageResource(Resource.Drawable.product_no_image);
            }
            else if (IsProductSynced)
            {
                var fileUri = global::Android.Net.Uri.FromFile(new Java.IO.File(product?.Image));
                Glide.With(Activity)
                         .Load(fileUri)
                         .FitCenter()
                         .Into(mProductImageView);
                mNoImageTextView.Visibility = ViewStates.Gone;
            }
            else
            {
                Glide.With(Activity)
                          .Load(product?.Image)
                          .FitCenter()
                          .Into(mProductImageView);
                mNoImageTextView.Visibility = ViewStates.Gone;
            }

            mProductDescriptionTextView = view.FindViewById<TextView>(Resource.Id.productOverView);
            mKeyFeaturesLinearLayout = view.FindViewById<LinearLayout>(Resource.Id.keyLinFeatures);
            mKeyBenefitsLinearLayout = view.FindViewById<LinearLayout>(Resource.Id.keyLinBenefits);
            // An empty list still gets one row showing the translated "labels.na" text, with its
            // bullet icon made Invisible rather than Gone so the icon's space is kept and the text
            // lines up with normal rows.
            if (KeyFeaturesList.Count == 0)
            {
                var featuresBullentPoint = LayoutInflater.From(Context).Inflate(Resource.Layout.bullet_points, null);
                var mKeyFeaturesIconText = featuresBullentPoint.FindViewById<TextView>(Resource.Id.pointName);
                mKeyFeaturesIconText.Text = TranslationService.Instance.GetByKey("labels.na");
                var mKeyFeaturesIcon = featuresBullentPoint.FindViewById<ImageView>(Resource.Id.banner);
                mKeyFeaturesIcon.Visibility = ViewStates.Invisible;
                mKeyFeaturesLinearLayout.AddView(featuresBullentPoint);
            }
            else
            {
                foreach (StringArrayItem element in KeyFeaturesList)
                {
                    // Each item gets its own inflated bullet_points row; with a null root, the
                    // row's own layout_ attributes are dropped and the LinearLayout's defaults
                    // apply.
                    var featuresBullentPoint = LayoutInflater.From(Context).Inflate(Resource.Layout.bullet_points, null);
                    TextView txtview = featuresBullentPoint.FindViewById<TextView>(Resource.Id.pointName);
                    // Below API 24 only the obsolete single-argument FromHtml exists; from N on,
                    // ModeLegacy is passed, which separates block elements with blank lines as the
                    // old parser did.
                    if (global::Android.OS.Build.VERSION.SdkInt < BuildVersionCodes.N)
                    {
#pragma warning disable CS0618 // Type or member is obsolete
                        txtview.TextFormatted = Html.FromHtml(element.Value);
#pragma warning restore CS0618 // Type or member is obsolete
                    }
                    else
                    {
                        //Use This For Android "N" And Above Version
                        txtview.TextFormatted = Html.FromHtml(element.Value, FromHtmlOptions.ModeLegacy);
                    }

                    mKeyFeaturesLinearLayout.AddView(featuresBullentPoint);
                }
            }


            // Benefits follow the same empty-row and per-item rules as the features above.
            if (KeyBenefitsList.Count == 0)
            {
                var benefitsBullentPoint = LayoutInflater.From(Context).Inflate(Resource.Layout.bullet_points, null);
                var mKeyBenefitsIconText = benefitsBullentPoint.FindViewById<TextView>(Resource.Id.pointName);
                mKeyBenefitsIconText.Text = TranslationService.Instance.GetByKey("labels.na");
                var mKeyBenefitsIcon = benefitsBullentPoint.FindViewById<ImageView>(Resource.Id.banner);
                mKeyBenefitsIcon.Visibility = ViewStates.Invisible;
                mKeyBenefitsLinearLayout.AddView(benefitsBullentPoint);
            }
            else
            {
                foreach (StringArrayItem element in KeyBenefitsList)
                {
                    var benefitsBullentPoint = LayoutInflater.From(Context).Inflate(Resource.Layout.bullet_points, null);
                    TextView txtview = benefitsBullentPoint.FindViewById<TextView>(Resource.Id.pointName);
                    if (global::Android.OS.Build.VERSION.SdkInt < BuildVersionCodes.N)
                    {
#pragma warning disable CS0618 // Type or member is obsolete
                        txtview.TextFormatted = Html.FromHtml(element.Value);
#pragma warning restore CS0618 // Type or member is obsolete
                    }
                    else
                    {
                        //Use This For Android "N" And Above Version
                        txtview.TextFormatted = Html.FromHtml(element.Value, FromHtmlOptions.ModeLegacy);
                    }

                    mKeyBenefitsLinearLayout.AddView(benefitsBullentPoint);
                }
            }

            // Any exception in the description or mixing-link steps is logged and swallowed, so
            // the rest of the screen still shows; whichever of those views was not yet set keeps
            // its state from the layout.
            try
            {

                if (global::Android.OS.Build.VERSION.SdkInt < BuildVersionCodes.N)
                {
#pragma warning disable CS0618 // Type or member is obsolete
                    // HTML ignores raw line breaks, so on older versions newlines are turned into
                    // <br/> tags first; the N branch does no such replacement.
                    mProductDescriptionTextView.TextFormatted = Html.FromHtml(Product?.Description.Replace("\n", "<br/>"));
#pragma warning restore CS0618 // Type or member is obsolete
                }
                else
                {
                    mProductDescriptionTextView.TextFormatted = Html.FromHtml(Product?.Description, FromHtmlOptions.ModeLegacy);
                }
                mMixingTextView.Visibility = Product.IsSprayable ? ViewStates.Visible : ViewStates.Gone;
            }
            catch (Exception e)
            {
                global::Android.Util.Log.Debug("OverViewFragmentE", "OverViewFragment Exception: " + e);
            }
        }

        /// <summary>
        /// Decides how Image is loaded. It defaults to true, so a caller showing a product that is
        /// not stored as a local file must set it to false before the view is created.
        /// </summary>
        public bool IsProductSynced = true;
        public void InitListeners()
        {
            // Relies on InitViews having found mMixingTextView, so it must run after InitViews.
            mMixingTextView.Click += OnMixingClick;
        }

        public void OnMixingClick(object obj, EventArgs eventArgs)
        {
            // FeatureService picks the calculator activity; either one receives isFromHome set to
            // false and the product id as extras.
            var type = FeatureService.Instance.IsMixingCalculatorForNA() ? typeof(ActivityMixingCalculator) : typeof(MixingCalculatorActivity);
            Intent intent = new Intent(Activity, type);
            intent.PutExtra("isFromHome", false);
            intent.PutExtra("ProductId", Product.Id);
            StartActivity(intent);
        }
    }
}
