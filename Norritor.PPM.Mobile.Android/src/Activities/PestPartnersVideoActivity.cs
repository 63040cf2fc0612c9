/*
 * Hosts NorritorVideosFragment in the LabelContainer view and sets it up in one of two modes
 * before adding it. With an "isFromMixingCalculation" extra it shows mixing-calculator videos for
 * the "ProductId" extra; otherwise it shows pest partner videos. The toolbar title follows the
 * mode.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Android.Gms.Common;
using Firebase.Iid;
using Norritor.PPM.Mobile.Android.Utilities;
using Norritor.PPM.Mobile.Android.Fragments;
using Android.Graphics;
using Norritor.PPM.Mobile.Shared.Service;

namespace Norritor.PPM.Mobile.Android.Activities
{
    [Activity(Label = "PestPartnersVideoActivity", ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait)]
    public class PestPartnersVideoActivity : BaseActivity, IClickCallback
    {
        private string ScreenName = "Pest Partners Video Screen";
        NorritorVideosFragment mNorritorVideosFragment;
        public void OnClick()
        {
            // Home icon callback: ClearTop finishes any activities above an existing HomeActivity
            // in the task.
            Intent intent = new Intent(this, typeof(HomeActivity));
            intent.AddFlags(ActivityFlags.ClearTop);
            StartActivity(intent);
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            this.SetContentView(Resource.Layout.activity_pest_partners_video);
            InitToolbar();
            SetRightIconEnabled(Resource.Drawable.ic_home, this);
            SetScreenNameAnalytics(this, ScreenName);
            InitViews();
        }

        private void InitViews()
        {
            mNorritorVideosFragment = new NorritorVideosFragment();
            // Only the presence of the extra is checked, not its value; a missing ProductId
            // becomes 0.
            if (this.Intent.HasExtra("isFromMixingCalculation"))
            {
                // The flags and product id are set before the transaction, so they are in place
                // when the fragment is attached.
                mNorritorVideosFragment.FromMixingVideo = true;
                mNorritorVideosFragment.MixinVideosProductId = Intent.GetIntExtra("ProductId", 0);
                SetTitle(TranslationService.Instance.GetByKey("mixingCalculator.videosTitle"));
            }
            else
            {
                mNorritorVideosFragment.FromPestPartnerVideo = true;
                SetTitle(TranslationService.Instance.GetByKey("pestpartner.navigationTitle"));
            }
            // A new fragment is added on every OnCreate, including after a configuration change,
            // where it replaces the restored fragment.
            AndroidX.Fragment.App.FragmentTransaction transaction = this.SupportFragmentManager.BeginTransaction();
            transaction.Replace(Resource.Id.LabelContainer, mNorritorVideosFragment);
            // Commit schedules the replacement to run later on the main thread rather than at
            // once.
            transaction.Commit();
        }

    }
}
