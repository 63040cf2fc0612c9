/*
 * Row holder for the language list: it keeps the label and card views and reports taps on the
 * label as a position.
 */
using System;
using Android.Views;
using Android.Widget;
using AndroidX.CardView.Widget;
using AndroidX.RecyclerView.Widget;

namespace Norritor.PPM.Mobile.Android.Adapters
{
    public class SelectLanguageViewHolder : RecyclerView.ViewHolder
    {
        public TextView SelectLanguageTextView { get; set; }
        public CardView CardViewItem { get; set; }
        public EventHandler BindClickHandler;
        /// <summary>
        /// Only the label text is wired for clicks, so taps on the card outside the text raise
        /// nothing. AdapterPosition is read at tap time.
        /// </summary>
        public SelectLanguageViewHolder(View itemView, Action<LanguageClickEventArgs> clickListener) : base(itemView)
        {
            SelectLanguageTextView = itemView.FindViewById<TextView>(Resource.Id.select_language_list_view_tv);
            SelectLanguageTextView.Click += (sender, e) => clickListener(new LanguageClickEventArgs { Position = AdapterPosition });
            CardViewItem = itemView.FindViewById<CardView>(Resource.Id.language_card_view);
        }
    }
}
