/*
 * Lists SecureChoiceAssurance entries as rows with an icon and a title. Each icon is found by
 * looking up a drawable resource whose field name is derived from the assurance name. getImageName
 * turns the name into that field name, and OnBindViewHolder resolves it through reflection on
 * Resource.Drawable. A tap anywhere on a row is re-raised as ItemClick with the row's adapter
 * position.
 */
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using System;
using Android.Content;
using Norritor.PPM.Mobile.Shared.Service;
using Android.Graphics;
using Android.Text.Method;
using Android.Text.Style;
using Android.Text;
using Norritor.PPM.Mobile.Shared.Models;
using System.Collections.Generic;

namespace Norritor.PPM.Mobile.Android.Adapters
{
    public class SecureChoiceAdpater : RecyclerView.Adapter
    {
        public event EventHandler<SecureChoiceListAdapterClickEventArgs> ItemClick;

        List<SecureChoiceAssurance> secureChoiceDetails;

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.secure_choice_additional_assurance_list_row, parent, false);
            SecureChoiceAdapterViewHolder vh = new SecureChoiceAdapterViewHolder(itemView, OnClick);
            return vh;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var item = SecureChoiceDetails[position];
            SecureChoiceAdapterViewHolder vh = holder as SecureChoiceAdapterViewHolder;
            // Reflection over Resource.Drawable: the first word of the name must match a drawable
            // field exactly, or GetField returns null and no icon is shown. For example "Termite
            // Cover" looks up the field "Termite".
            var imageField = typeof(Resource.Drawable).GetField(getImageName(item.Name));
            if (imageField != null)
            {
                int resImg = (int) imageField.GetValue(null);
                vh.SecureChoiceImageView.SetImageResource(resImg);
            }
            else
            {
                // Clearing the image matters on reused holders, which would otherwise keep the
                // previous row's icon.
                vh.SecureChoiceImageView.SetImageDrawable(null);
            }
            vh.SecureChoiceText.Text = item.Name;

        }

        /// <summary>
        /// A null list gives zero rows.
        /// </summary>
        public override int ItemCount => SecureChoiceDetails == null ? 0 : SecureChoiceDetails.Count;

        public List<SecureChoiceAssurance> SecureChoiceDetails { get => secureChoiceDetails; set => secureChoiceDetails = value; }

        void OnClick(SecureChoiceListAdapterClickEventArgs args) => ItemClick?.Invoke(this, args);

        /// <summary>
        /// Returns the first space-separated word. Split always returns at least one element, so
        /// the loop assigns once and breaks. For example, "Fire Ant Cover" gives "Fire", which is
        /// then mapped to "Ant", and "Rodent Plan" gives "Rodent". A null name throws inside Split.
        /// </summary>
        private string getImageName(string imageFromDB)
        {
            String fileName = "";

            String[] fileNameArray = imageFromDB.Split(new char[] { ' ' });

            foreach(string str in fileNameArray)
            {
                fileName = str;
                break;
            }
            if (fileName == "Fire" )
            {
                fileName = "Ant";
            }

            return fileName;
        }

    }

    public class SecureChoiceAdapterViewHolder : RecyclerView.ViewHolder
    {
        public ImageView SecureChoiceImageView;
        public TextView SecureChoiceText;

        public SecureChoiceAdapterViewHolder(View itemView, Action<SecureChoiceListAdapterClickEventArgs> clickListener) : base(itemView)
        {
            SecureChoiceImageView = itemView.FindViewById<ImageView>(Resource.Id.secure_choice_assurance_icon);
            SecureChoiceText = itemView.FindViewById<TextView>(Resource.Id.secure_choice_assurance_title);

            // The whole row is the click target, and Position is read at tap time.
            itemView.Click += (sender, e) => clickListener(new SecureChoiceListAdapterClickEventArgs { View = itemView, Position = AdapterPosition });
        }
    }

    public class SecureChoiceListAdapterClickEventArgs : EventArgs
    {
        public View View { get; set; }
        public int Position { get; set; }
    }
}
