/*
 * Pages through local image files in a ViewPager, creating a new ImageView for each page and
 * loading it with Glide. InstantiateItem adds the view to the container and returns that same view
 * as the page key. That is why IsViewFromObject compares by reference, and why DestroyItem can
 * cast the key back to a View to remove it.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Net;
using Android.Views;
using Android.Widget;
using AndroidX.ViewPager.Widget;
using Bumptech.Glide;
using Norritor.PPM.Mobile.Shared.Models;
using Java.IO;

namespace Norritor.PPM.Mobile.Android.Adapters
{
    class ScrollViewPagerAdapter : PagerAdapter
    {
        public List<string> SectionImageList;
        Context context;

        public ScrollViewPagerAdapter(Context context, List<string> sectionImages)
        {
            this.context = context;
            SectionImageList = sectionImages;
        }

        /// <summary>
        /// SectionImageList must be non-null by the time the pager asks for the count.
        /// </summary>
        public override int Count => SectionImageList.Count;

        public override bool IsViewFromObject(View view, Java.Lang.Object @object)
        {
            return view == @object;
        }

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            ImageView scrollViewImage = new ImageView(context);

            Uri fileUri = Uri.FromFile(new File(SectionImageList[position]));
            Glide.With(context).Load(fileUri).FitCenter().CenterInside().Into(scrollViewImage);

            (container).AddView(scrollViewImage);
            return scrollViewImage;
        }

        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
            ViewPager viewPager = ((ViewPager)container);
            View pageView = ((View)@object);
            viewPager.RemoveView(pageView);
        }
    }
}
