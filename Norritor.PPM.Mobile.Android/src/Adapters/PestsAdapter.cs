/*
 * Shows a list of pests, each as a name and an image that Glide loads from a local file path. It
 * draws from one of two lists. When SecureChoiceDetails is set, it is used for both the count and
 * the bind; PestDetails is used only while SecureChoiceDetails is null. Each holder forwards item
 * clicks and long clicks to the ItemClick and ItemLongClick events.
 */
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Norritor.PPM.Mobile.Shared.Models;
using System;
using System.Collections.Generic;

namespace Norritor.PPM.Mobile.Android.Adapters
{
    public class PestsAdapter : RecyclerView.Adapter
    {
        private List<Shared.Models.Pest> pestDetails;
        private List<SecureChoiceAssurancePest> secureChoiceDetails;

        public List<Shared.Models.Pest> PestDetails { get => pestDetails; set => pestDetails = value; }
        public List<Shared.Models.SecureChoiceAssurancePest> SecureChoiceDetails { get => secureChoiceDetails; set => secureChoiceDetails = value; }

        public event EventHandler<PestsListAdapterClickEventArgs> ItemClick;
        public event EventHandler<PestsListAdapterClickEventArgs> ItemLongClick;

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(parent.Context).
                        Inflate(Resource.Layout.pest_list_item, parent, false);

            PestsListAdapterViewHolder vh = new PestsListAdapterViewHolder(itemView, OnClick, OnLongClick);

            return vh;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            PestsListAdapterViewHolder pestHolder = holder as PestsListAdapterViewHolder;
            var context = pestHolder.PestImageView.Context;

            // This uses the same null check as GetItemCount to pick the list, so the position
            // indexes the list that set the count.
            if (secureChoiceDetails != null)
            {
                SecureChoiceAssurancePest secureChoiceAssurancePest = secureChoiceDetails[position];
                pestHolder.PestText.Text = secureChoiceAssurancePest.PestName;
                // The image value is taken as a file path and wrapped as a file Uri for Glide.
                global::Android.Net.Uri uri = global::Android.Net.Uri.FromFile(new Java.IO.File(secureChoiceAssurancePest.PestImage));
              
                Bumptech.Glide.Glide.With(context)
                .Load(uri)
                .FitCenter()
                .Into(pestHolder.PestImageView);
            }
            else
            {
                Pest pest = pestDetails[position];
                pestHolder.PestText.Text = pest.Name;

                global::Android.Net.Uri uri = global::Android.Net.Uri.FromFile(new Java.IO.File(pest.Image));
                
                Bumptech.Glide.Glide.With(context)
                .Load(uri)
                .FitCenter()
                .Into(pestHolder.PestImageView);
            }


        }

        public override int ItemCount => GetItemCount();

        private void OnClick(PestsListAdapterClickEventArgs args) => ItemClick?.Invoke(this, args);

        private void OnLongClick(PestsListAdapterClickEventArgs args) => ItemLongClick?.Invoke(this, args);

        /// <summary>
        /// A non-null SecureChoiceDetails decides the count even when it is empty. An empty secure
        /// choice list with 5 pests gives 0, because the else branch is skipped. Two null lists
        /// also give 0.
        /// </summary>
        private int GetItemCount()
        {
            if (secureChoiceDetails != null)
            {
                if (secureChoiceDetails.Count > 0)
                {
                    return secureChoiceDetails.Count;
                }
            }
            else if (pestDetails != null)
            {
                if(pestDetails.Count > 0)
                {
                    return pestDetails.Count;
                }
            }
            return 0;
        }
    }

    public class PestsListAdapterViewHolder : RecyclerView.ViewHolder
    {
        public ImageView PestImageView;
        public TextView PestText;

        /// <summary>
        /// Click and long click both report the item view and the AdapterPosition read at the
        /// moment of the event.
        /// </summary>
        public PestsListAdapterViewHolder(View itemView, Action<PestsListAdapterClickEventArgs> clickListener, Action<PestsListAdapterClickEventArgs> longClickListener) : base(itemView)
        {
            PestImageView = itemView.FindViewById<ImageView>(Resource.Id.pest_list_image);
            PestText = itemView.FindViewById<TextView>(Resource.Id.pest_list_item);
            itemView.Click += (sender, e) => clickListener(new PestsListAdapterClickEventArgs { View = itemView, Position = AdapterPosition });
            itemView.LongClick += (sender, e) => longClickListener(new PestsListAdapterClickEventArgs { View = itemView, Position = AdapterPosition });
        }

    }

    /// <summary>
    /// Position is the adapter position of the touched item, an index into whichever list the
    /// adapter is showing.
    /// </summary>
    public class PestsListAdapterClickEventArgs : EventArgs
    {
        public View View { get; set; }
        public int Position { get; set; }
    }
}
