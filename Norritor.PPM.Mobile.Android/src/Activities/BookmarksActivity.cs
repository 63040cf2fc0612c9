/*
 * Hosts the bookmarks list in a toolbar screen. OnCreate sets the layout, toolbar, home icon,
 * translated title and analytics screen name, then places a new BookmarksFragment in the
 * container. This activity is the home icon's callback, and its OnClick returns to Home.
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
    /// Opened from Home's bookmark icon; hosts the bookmarks fragment, which reloads the
    /// bookmarked products on every resume.
    /// </summary>
    [Activity(Label = "BookmarksActivity", ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait)]
    public class BookmarksActivity : BaseActivity, IClickCallback
    {
        private string ScreenName = "Bookmarks Screen";
        BookmarksFragment mBookmarksFragment;

        public void OnClick()
        {
            Intent intent = new Intent(this, typeof(HomeActivity));
            // ClearTop brings back the Home already in the back stack and finishes the screens
            // above it, instead of stacking another Home.
            intent.AddFlags(ActivityFlags.ClearTop);
            StartActivity(intent);
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            this.SetContentView(Resource.Layout.activity_bookmarks);
            InitToolbar();
            SetRightIconEnabled(Resource.Drawable.ic_home, this);
            SetTitle(TranslationService.Instance.GetByKey("bookmarks.navigationTitle"));
            SetScreenNameAnalytics(this, ScreenName);

            // This runs on every create, including recreation, so Replace swaps out any fragment
            // the system restored into the container.
            mBookmarksFragment = new BookmarksFragment();
            AndroidX.Fragment.App.FragmentTransaction transaction = this.SupportFragmentManager.BeginTransaction();
            transaction.Replace(Resource.Id.bookmarksContainer, mBookmarksFragment);
            transaction.Commit();
        }
    }
}
