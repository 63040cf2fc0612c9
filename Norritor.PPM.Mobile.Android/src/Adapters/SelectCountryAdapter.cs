/*
 * Shows countries as cards with a name and a flag, highlighting the card whose Id equals
 * mSelectedCountryId. Each card has two tap handlers. One is wired once in SelectCountryViewHolder
 * and raises ItemClick with the position. The other is replaced on every bind; it stores the bound
 * position in mSelectedPosition and refreshes all rows. Flags are loaded from FlagImage by Glide
 * when FlagImage is non-empty.
 */
using System;
using System.Collections.Generic;
using Android.Graphics;
using Android.Net;
using Android.Views;
using Android.Widget;
using AndroidX.CardView.Widget;
using AndroidX.RecyclerView.Widget;
using Bumptech.Glide;
using Norritor.PPM.Mobile.Shared.Models;

namespace Norritor.PPM.Mobile.Android.Adapters
{
    public class SelectCountryAdapter : RecyclerView.Adapter
    {

        public List<Country> CountriesList;

        /// <summary>
        /// Starts at -1, meaning no card has been tapped yet. The bind-time handler overwrites it
        /// with the tapped row.
        /// </summary>
        public int mSelectedPosition = -1;

        /// <summary>
        /// Starts at -1. OnBindViewHolder compares each country's Id against this field, not
        /// against mSelectedPosition, to choose the highlight.
        /// </summary>
        public int mSelectedCountryId = -1;

        public event EventHandler<CountryClickEventArgs> ItemClick;

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.country_item_page, parent, false);
            SelectCountryViewHolder viewHolder = new SelectCountryViewHolder(itemView, OnClick);
            return viewHolder;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            SelectCountryViewHolder holder = viewHolder as SelectCountryViewHolder;
            var context = holder.FlagImageItemView.Context;
            holder.SelectCountryTextView.Text = CountriesList[position].Name;

            // The matching card gets a white background with blue text. All other cards get a
            // translucent blue background with white text.
            if (CountriesList[position].Id == mSelectedCountryId)
            {
                holder.CardViewItem.SetBackgroundColor(Color.ParseColor("#FFFFFF"));
                holder.SelectCountryTextView.SetTextColor(Color.ParseColor("#0696de"));
            }
            else
            {
                holder.CardViewItem.SetBackgroundColor(Color.ParseColor("#80006ca4"));
                holder.SelectCountryTextView.SetTextColor(Color.ParseColor("#FFFFFF"));
            }

            // The handler from the previous bind is removed before a new one is added, so one tap
            // runs a single copy capturing the current bind-time position.
            if (holder.BindClickHandler != null)
            {
                holder.CardViewItem.Click -= holder.BindClickHandler;
            }
            holder.BindClickHandler = (s, e) =>
            {
                // The position here is the one captured at bind time. NotifyDataSetChanged rebinds
                // every row, so each handler is replaced with fresh positions.
                mSelectedPosition = position;
                NotifyDataSetChanged();
            };
            holder.CardViewItem.Click += holder.BindClickHandler;

            // Glide only runs when FlagImage is non-empty.
            if (!string.IsNullOrEmpty(CountriesList[position].FlagImage))
            {
                Glide.With(context).Load(CountriesList[position].FlagImage).FitCenter().Into(holder.FlagImageItemView);
            }

        }


        public override int ItemCount
        {
            get { return CountriesList == null ? 0 : CountriesList.Count; }
        }

        private void OnClick(CountryClickEventArgs args) => ItemClick?.Invoke(this, args);
    }


    /// <summary>
    /// Event data for a tapped country card, carrying its adapter position.
    /// </summary>
    public class CountryClickEventArgs : EventArgs
    {
        public View View { get; set; }

        public int Position { get; set; }
    }


    /// <summary>
    /// Holds the flag, name and card views of one country row.
    /// </summary>
    public class SelectCountryViewHolder : RecyclerView.ViewHolder
    {

        public ImageView FlagImageItemView { get; set; }

        public TextView SelectCountryTextView { get; set; }

        public CardView CardViewItem { get; set; }

        /// <summary>
        /// The click handler added by the latest bind, kept so the next bind can detach it.
        /// </summary>
        public EventHandler BindClickHandler;

        public SelectCountryViewHolder(View itemView, Action<CountryClickEventArgs> clickListener) : base(itemView)
        {
            FlagImageItemView = itemView.FindViewById<ImageView>(Resource.Id.iv_flag);
            SelectCountryTextView = itemView.FindViewById<TextView>(Resource.Id.tv_select_country_name);
            CardViewItem = itemView.FindViewById<CardView>(Resource.Id.languageCountryItemView);


            // This handler is added once per holder and never removed, so it runs alongside
            // whichever BindClickHandler is current.
            CardViewItem.Click += (sender, e) => clickListener(new CountryClickEventArgs { Position = AdapterPosition });
        }
    }
}
