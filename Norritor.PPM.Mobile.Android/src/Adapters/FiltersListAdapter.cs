/*
 * Shows a list of Filter items as selectable text rows in a RecyclerView and flips an item's
 * selection when its row is tapped. Every holder is built from one row layout and forwards its
 * text view's click to the adapter's OnClick, along with the holder's adapter position at tap
 * time. OnClick raises ItemClick first, then writes the toggled state into the Filter and redraws
 * the whole list. OnBindViewHolder then maps IsSelected back onto the view's Selected state.
 */
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using System;
using System.Collections.Generic;
using Norritor.PPM.Mobile.Shared.Models;


namespace Norritor.PPM.Mobile.Android.Adapters
{
    /// <summary>
    /// Filters and filterItems give access to the same list, and the adapter keeps a reference to
    /// it. Changes that OnClick makes to IsSelected are therefore visible to whoever supplied the
    /// list.
    /// </summary>
    class FiltersListAdapter : RecyclerView.Adapter
    {

        public List<Filter> Filters
        {
            get
            {
                return filterItems;
            }
            set
            {
                filterItems = value;
            }

        }

        public event EventHandler<FiltersListAdapterClickEventArgs> ItemClick;
        public List<Filter> filterItems;
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.FilterItemRow, parent, false);
            FiltersListAdapterViewHolder vh = new FiltersListAdapterViewHolder(itemView, OnClick);
            return vh;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            FiltersListAdapterViewHolder vh = viewHolder as FiltersListAdapterViewHolder;
            vh.FilterTextView.Text = Filters[position].Name;
            // Both branches are needed because holders are reused: a recycled row that was showing
            // as selected has to be cleared explicitly.
            if (filterItems[position].IsSelected)
                vh.FilterTextView.Selected = true;
            else
                vh.FilterTextView.Selected = false;
        }

        public override int ItemCount
        {
            get
            {
                // A null list yields zero rows instead of an exception.
                return Filters == null ? 0 : Filters.Count;
            }
        }


        void OnClick(FiltersListAdapterClickEventArgs args)
        {
            args.CheckStatus = args.View.Pressed;
            ItemClick?.Invoke(this, args);
            // The new state is the opposite of the view's Selected flag, which binding last set
            // from IsSelected. NotifyDataSetChanged then rebinds every row so the views catch up.
            // ItemClick handlers run before this write, so they still see the old IsSelected.
            Filters[args.Position].IsSelected = !args.View.Selected;
            NotifyDataSetChanged();

        }
    }

    public class FiltersListAdapterClickEventArgs : EventArgs
    {
        public View View { get; set; }
        public int Position { get; set; }

        public bool CheckStatus { get; set; }
    }

    public class FiltersListAdapterViewHolder : RecyclerView.ViewHolder
    {
        public TextView FilterTextView { get; set; }

        public FiltersListAdapterViewHolder(View itemView, Action<FiltersListAdapterClickEventArgs> clickListener) : base(itemView)
        {
            FilterTextView = itemView.FindViewById<TextView>(Resource.Id.FilterItemText);
            FilterTextView.Click += (sender, e) => clickListener(new FiltersListAdapterClickEventArgs { View = FilterTextView, Position = AdapterPosition });
        }
    }
}
