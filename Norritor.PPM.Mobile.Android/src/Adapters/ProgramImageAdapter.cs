/*
 * Shows section images from local file paths in a RecyclerView and loads each one with Picasso.
 * Taps on an image are reported through ItemClick with its row position.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Net;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Bumptech.Glide;
using Square.Picasso;
using Norritor.PPM.Mobile.Shared.Models;
using Java.IO;

namespace Norritor.PPM.Mobile.Android.Adapters
{
    class ProgramImageAdapter : RecyclerView.Adapter
    {
        public List<PestPartnerSectionImage> SectionImageList;

        public event EventHandler<ProgramImageClickEventArgs> ItemClick;

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.programImageCard, parent, false);
            ProgramImageViewHolder viewHolder = new ProgramImageViewHolder(itemView, OnClick);
            return viewHolder;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {

            ProgramImageViewHolder holder = viewHolder as ProgramImageViewHolder;
            var context = holder.ImageItemView.Context;
            global::Android.Net.Uri fileUri = global::Android.Net.Uri.FromFile(new File(SectionImageList[position]?.Image));
            Picasso.With(context).Load(fileUri).Into(holder.ImageItemView);
        }


        public override int ItemCount
        {
            // A null list counts as empty, so the adapter can be attached before SectionImageList
            // is assigned.
            get { return SectionImageList == null ? 0 : SectionImageList.Count; }
        }

        private void OnClick(ProgramImageClickEventArgs args) => ItemClick?.Invoke(this, args);
    }
}
