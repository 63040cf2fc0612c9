/*
 * Holds the nested RecyclerView found in an item view, so an adapter can fill that inner list when
 * it binds the item.
 */
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Norritor.PPM.Mobile.Android.Fragments;
using Norritor.PPM.Mobile.Shared;
using Norritor.PPM.Mobile.Shared.Models;

namespace Norritor.PPM.Mobile.Android.Adapters
{
    public class ExpandListRecyclerAdapterViewHolder : RecyclerView.ViewHolder
    {
        RecyclerView infoExpandableListView;

        public ExpandListRecyclerAdapterViewHolder(View itemView) : base(itemView)
        {
            // The lookup runs once per holder, and the found view is reused each time the holder
            // is rebound.
            infoExpandableListView = itemView.FindViewById<RecyclerView>(Resource.Id.protocol_expandable_recyclerview);
        }

        public RecyclerView InfoExpandableListView { get => infoExpandableListView; set => infoExpandableListView = value; }

    }
}
