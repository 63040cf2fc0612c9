/*
 * Shows the videos of one category. OnCreate builds the toolbar with a home icon and a translated
 * title and records the analytics screen name. It then hands the category id from the starting
 * intent to a new NorritorVideosFragment placed in its container. OnClick, the home icon's
 * callback, returns to Home.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Norritor.PPM.Mobile.Android.Fragments;
using Norritor.PPM.Mobile.Android.Utilities;
using Norritor.PPM.Mobile.Shared.Service;

namespace Norritor.PPM.Mobile.Android.Activities
{
    /// <summary>
    /// Videos of one category, opened from the video categories list with the category id in
    /// the "video_category_id" extra.
    /// </summary>
    [Activity(Label = "NorritorVideosActivity", ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait)]
    public class NorritorVideosActivity : BaseActivity, IClickCallback
    {
        private string ScreenName = "Norritor Videos Screen";
        NorritorVideosFragment mNorritorVideosFragment;

        public void OnClick()
        {
            Intent intent = new Intent(this, typeof(HomeActivity));
            // ClearTop returns to the Home already in the back stack and closes the screens above
            // it.
            intent.AddFlags(ActivityFlags.ClearTop);
            StartActivity(intent);
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            this.SetContentView(Resource.Layout.activity_norritor_videos);
            InitToolbar();
            SetRightIconEnabled(Resource.Drawable.ic_home, this);
            SetTitle(TranslationService.Instance.GetByKey("videos.navigationTitle"));
            SetScreenNameAnalytics(this, ScreenName);

            mNorritorVideosFragment = new NorritorVideosFragment();
            // The id is set before the transaction is committed, so the fragment has it when it
            // loads. A missing extra gives 0.
            mNorritorVideosFragment.VideoCategoryId = Intent.GetIntExtra(AppConstants.Video_Category_Id, 0);
            AndroidX.Fragment.App.FragmentTransaction transaction = this.SupportFragmentManager.BeginTransaction();
            transaction.Replace(Resource.Id.norritorVideosContainer, mNorritorVideosFragment);
            transaction.Commit();
        }
    }
}
