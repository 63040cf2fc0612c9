/*
 * Shows a list of image paths in a RecyclerView. A sentinel entry "add_image_button" is drawn as
 * an add icon, and every other entry is drawn as a picture with a cancel badge. SetData swaps in a
 * new path list and refreshes every row. OnCreateViewHolder gives each AddImageViewHolder the
 * private OnClick, so taps on the picture or the badge come back through ItemClick with the row
 * position. Each picture is loaded by Glide or set straight from a URI, depending on the text of
 * its path.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Net;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Bumptech.Glide;
using Norritor.PPM.Mobile.Shared.Models;
using Java.IO;

namespace Norritor.PPM.Mobile.Android.Adapters
{
    internal class AddImageAdapter : RecyclerView.Adapter
    {
        public List<TreatmentImage> TreatmentAddImageList;
        public List<string> AddImagePathList;
        public const int ImageViewType = 1;
        public const int ButtonViewType = 2;

        public event EventHandler<AddImageClickEventArgs> ItemClick;

        /// <summary>
        /// Keeps the caller's list reference, not a copy, so later edits to that list only appear
        /// after another notify call. Passing null makes ItemCount report zero.
        /// </summary>
        public void SetData(List<string> treatmentImagePath)
        {
            AddImagePathList = treatmentImagePath;

            NotifyDataSetChanged();
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.add_image_list_item, parent, false);
            AddImageViewHolder viewHolder = new AddImageViewHolder(itemView, OnClick);
            return viewHolder;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            AddImageViewHolder holder = viewHolder as AddImageViewHolder;
            var context = holder.ImageItemView.Context;
            // The sentinel string marks the add-button slot. Its cancel badge is hidden, so only
            // rows that hold a path show one.
            if (AddImagePathList[position] == "add_image_button")
            {
                holder.ImageItemView.SetImageResource(Resource.Drawable.ic_add);
                holder.CancelImageItem.Visibility = ViewStates.Gone;
            }
            else
            {
                if (AddImagePathList[position] != null)
                {
                    holder.CancelImageItem.Visibility = ViewStates.Visible;
                    // Paths are sorted by substring: anything containing "http" goes to Glide as a
                    // URL, anything containing "storage" that is not a content URI is treated as a
                    // local file, and
                    // everything else is parsed as a URI.
                    if (AddImagePathList[position].Contains("http"))
                    {
                        Glide.With(context).Load(AddImagePathList[position]).FitCenter().Into(holder.ImageItemView); // download image
                    }
                    else if (AddImagePathList[position].Contains("storage") && !AddImagePathList[position].StartsWith("content://", StringComparison.OrdinalIgnoreCase))
                    {
                        global::Android.Net.Uri uri = global::Android.Net.Uri.FromFile(new File(AddImagePathList[position]));
                        Glide.With(context).Load(uri).FitCenter().Into(holder.ImageItemView);
                    }
                    else
                    {
                        // Content URIs and any other strings are handed straight to the ImageView,
                        // which resolves them itself on the calling thread without Glide.
                        holder.ImageItemView.SetImageURI(global::Android.Net.Uri.Parse(AddImagePathList[position]));
                    }

                }


            }
        }


        public override int ItemCount
        {
            // A null list counts as empty, so the RecyclerView can be attached before SetData is
            // called.
            get { return AddImagePathList == null ? 0 : AddImagePathList.Count; }
        }

        private void OnClick(AddImageClickEventArgs args) => ItemClick?.Invoke(this, args);
    }
}
