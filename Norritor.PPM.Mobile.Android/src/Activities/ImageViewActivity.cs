/*
 * Shows the current pest partner's images in a swipeable pager that opens at a chosen image.
 * OnCreate builds the screen and then calls SetDataToView. SetDataToView reads the list type and
 * start position from the launching intent and lets one of three loaders append image values to
 * ScrollImageList. It then hands that list and the position to SetImageViewPager.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using AndroidX.ViewPager.Widget;
using Square.Picasso;
using Norritor.PPM.Mobile.Android.Utilities;
using Norritor.PPM.Mobile.Shared.Models;
using Norritor.PPM.Mobile.Shared.Service;
using System.Collections.Generic;
using System.Linq;

namespace Norritor.PPM.Mobile.Android.Activities
{
    [Activity(Label = "ImageViewActivity", ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait)]
    public class ImageViewActivity : BaseActivity
    {
        /// <summary>
        /// Shared buffer filled by whichever loader the list type selects and then passed to the
        /// pager. Nothing here clears it.
        /// </summary>
        private List<string> ScrollImageList = new List<string>();
        private string ScreenName = "ImageView Detail Screen";
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.image_view_layout);
            InitToolbar();
            SetRightIconEnabled(Resource.Drawable.ic_close, this);
            SetScreenNameAnalytics(this, ScreenName);
            // Runs last because it looks up the pager in the layout set above.
            SetDataToView();
        }

        private void SetDataToView()
        {
            var pestPartner = PestPartnerService.Instance.Get();
            // With no current pest partner the method returns before the pager is set up, so no
            // images are shown.
            if (pestPartner == null)
                return;

            var pestPartnerId = pestPartner.Id;
            // Stays 0 when there is no intent or no image_position extra, so the pager then opens
            // at the first image.
            var imagePosition = 0;
            if (Intent != null)
            {

                //GET THE image LIST FROM INTENT
                imagePosition = Intent.GetIntExtra("image_position", 0);

                // A missing extra gives -1. If that or any other value matches none of the cases,
                // no loader runs and the pager receives an empty list.
                var imageListType = (AppConstants.ImageListType)Intent.GetIntExtra("image_list_type", -1);
                switch (imageListType)
                {
                    case AppConstants.ImageListType.ProgramOverview:
                        {
                            var programOverviewId = Intent.GetIntExtra("program_overview_id", -1);
                            GetProgramOverview(programOverviewId, pestPartnerId);
                            break;
                        }
                    case AppConstants.ImageListType.Summerpay:
                        GetSummerPay(pestPartnerId);
                        break;
                    case AppConstants.ImageListType.Banner:
                        GetBannerImage(pestPartnerId);
                        break;
                }
            }

            var imageViewPager = FindViewById<ViewPager>(Resource.Id.imageViewPager);
            // For example, image_position 2 with three loaded images opens the pager on the third
            // one.
            SetImageViewPager(ScrollImageList, imageViewPager, imagePosition);
        }

        private void GetProgramOverview(int programId, int pestPartnerId)
        {
            var pestPartnerProgramOverviewsList = PestPartnerService.Instance.GetPestPartnerProgramOverviews(pestPartnerId);
            // FirstOrDefault gives null when no overview has this id, and then no images are
            // added.
            var filteredPestPartnerProgramOverview = pestPartnerProgramOverviewsList.Where(x => x.Id == programId).FirstOrDefault();
            if (filteredPestPartnerProgramOverview == null)
                return;
            // Images are appended in the order of SectionImages.
            foreach (var sectionImage in filteredPestPartnerProgramOverview.SectionImages)
            {
                ScrollImageList.Add(sectionImage.Image);
            }
        }
        private void GetSummerPay(int pestPartnerId)
        {
            var summerPayList = PestPartnerService.Instance.GetPestPartnerSummerPays(pestPartnerId);
            if (summerPayList == null)
                return;
            // The result is a single object, not a list; only the Image value of each
            // SummerPayImages entry is kept, in order.
            foreach (var sectionImage in summerPayList.SummerPayImages)
            {
                ScrollImageList.Add(sectionImage.Image);
            }
        }

        private void GetBannerImage(int pestPartnerId)
        {
            var bannerImageList = PestPartnerService.Instance.GetPestPartnerBannerImages(pestPartnerId);
            // Banner image values are appended in the order the service returns them.
            foreach (var bannerImage in bannerImageList)
            {
                ScrollImageList.Add(bannerImage.Image);
            }
        }
    }
}
