/*
 * Shows languages as cards and highlights the card at mSelectedPosition. The Languages property
 * and the public reports field refer to the same list. Tapping a card stores its bound position
 * and refreshes all rows so the highlight moves. OnClick, which raises ItemClick, is passed to
 * SelectLanguageViewHolder when each holder is created.
 */
using System;
using System.Collections.Generic;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.CardView.Widget;
using AndroidX.RecyclerView.Widget;
using Norritor.PPM.Mobile.Shared.Models;

namespace Norritor.PPM.Mobile.Android.Adapters
{
    class SelectLanguageAdapter : RecyclerView.Adapter
    {
        public List<Language> reports;

        /// <summary>
        /// A value of -1 highlights no row until a card is tapped.
        /// </summary>
        public int mSelectedPosition = -1;

        public event EventHandler<LanguageClickEventArgs> ItemClick;

        public List<Language> Languages { get => reports; set => reports = value; }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.language_full_list_item, parent, false);
            SelectLanguageViewHolder viewHolder = new SelectLanguageViewHolder(itemView, OnClick);
            return viewHolder;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            SelectLanguageViewHolder holder = viewHolder as SelectLanguageViewHolder;
            holder.SelectLanguageTextView.Text = Languages[position].Language1;

            // The highlight follows row position. For example, tapping row 2 sets
            // mSelectedPosition to 2, and the refresh paints only that row white with blue text.
            if (position == mSelectedPosition)
            {
                holder.CardViewItem.SetBackgroundColor(Color.ParseColor("#FFFFFF"));
                holder.SelectLanguageTextView.SetTextColor(Color.ParseColor("#0696de"));
            }
            else
            {
                holder.CardViewItem.SetBackgroundColor(Color.ParseColor("#cc006ca4"));
                holder.SelectLanguageTextView.SetTextColor(Color.ParseColor("#FFFFFF"));
            }

            // The handler from the previous bind is removed before a new one is added, so one tap
            // runs a single copy capturing the current bind-time position.
            if (holder.BindClickHandler != null)
            {
                holder.CardViewItem.Click -= holder.BindClickHandler;
            }
            holder.BindClickHandler = (s, e) =>
            {
                // NotifyDataSetChanged rebinds every row, which repaints both the old and new
                // selection and recaptures each row's position.
                mSelectedPosition = position;
                NotifyDataSetChanged();
            };
            holder.CardViewItem.Click += holder.BindClickHandler;
        }

        public override int ItemCount
        {
            // A null list counts as empty, so the adapter can be attached before Languages is set.
            get { return Languages == null ? 0 : Languages.Count; }
        }

        private void OnClick(LanguageClickEventArgs args) => ItemClick?.Invoke(this, args);
    }


    /// <summary>
    /// Event data for a tapped language card, carrying its adapter position.
    /// </summary>
    public class LanguageClickEventArgs : EventArgs
    {
        public View View { get; set; }

        public int Position { get; set; }
    }
}
