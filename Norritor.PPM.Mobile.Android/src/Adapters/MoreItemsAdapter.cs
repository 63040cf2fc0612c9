/*
 * Supplies rows for an Android list widget from a list of VideoMoreItem entries, each showing an
 * icon resource and a title. Rows are inflated from more_items_adapter_cell once and then reused:
 * the view holder that caches the two child views is stored in the row's Tag, so later calls to
 * GetView only look it up and rebind.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Preferences;
using Bumptech.Glide;
using Norritor.PPM.Mobile.Shared.Models;
using Norritor.PPM.Mobile.Android.Model;

namespace Norritor.PPM.Mobile.Android.Adapters
{
    [Activity(Label = "MoreItemsAdapter")]
    public class MoreItemsAdapter : BaseAdapter
    {

        /// <summary>
        /// May be null, in which case Count reports zero rows. The list is held by reference, so
        /// changes to the caller's list appear once the widget refreshes.
        /// </summary>
        List<VideoMoreItem> videoMoreItems;
        LayoutInflater inflater;

        public MoreItemsAdapter(List<VideoMoreItem> videoMoreItems, Context context)
        {
            this.videoMoreItems = videoMoreItems;
            inflater = LayoutInflater.From(context);
        }
        public override int Count
        {
            get
            {
                return videoMoreItems != null ? videoMoreItems.Count : 0;
            }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return videoMoreItems[position];
        }

        public override long GetItemId(int position)
        {
            return 0;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            MoreItemsViewHolder holder;
            // A null convertView means no recycled row is available. Otherwise its Tag already
            // holds the holder stored below.
            if (convertView == null)
            {
                convertView = inflater.Inflate(Resource.Layout.more_items_adapter_cell, parent, false);
                holder = new MoreItemsViewHolder (convertView);
                convertView.Tag = holder;
            }
            else
            {
                holder = (MoreItemsViewHolder)convertView.Tag;
            }
            holder.IvIcon.SetImageResource(videoMoreItems[position].Icon);
            holder.TextTitle.Text = videoMoreItems[position].Title;
            return convertView;
        }
        /// <summary>
        /// Caches the title and icon lookups, so FindViewById runs once per inflated row rather
        /// than on every bind.
        /// </summary>
        class MoreItemsViewHolder : Java.Lang.Object
        {
            public TextView TextTitle;
            public ImageView IvIcon;
            public MoreItemsViewHolder (View item)
            {
                TextTitle = (TextView)item.FindViewById(Resource.Id.more_item_title);
                IvIcon = (ImageView)item.FindViewById(Resource.Id.more_item_icon);
            }
        }
    }
}
