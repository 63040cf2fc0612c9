/*
 * Lists program overview entries by section name and raises ItemClick with the row position when a
 * name is tapped. Each ProgramOverviewViewHolder receives the private OnClick when it is created.
 * A null ProgramOverviewList counts as an empty list.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Norritor.PPM.Mobile.Shared.Models;

namespace Norritor.PPM.Mobile.Android.Adapters
{
    class ProgramOverviewAdapter : RecyclerView.Adapter
    {
        public List<PestPartnerProgramOverview> ProgramOverviewList;

        public event EventHandler<ProgramOverviewClickEventArgs> ItemClick;


        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.program_overview_list_item, parent, false);
            ProgramOverviewViewHolder viewHolder = new ProgramOverviewViewHolder(itemView, OnClick);
            return viewHolder;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            ProgramOverviewViewHolder holder = viewHolder as ProgramOverviewViewHolder;

            // Only the section name is bound here; taps are wired once in the holder instead.
            holder.SectionNameItemView.Text = ProgramOverviewList[position].SectionName;
        }


        public override int ItemCount
        {
            get { return ProgramOverviewList == null ? 0 : ProgramOverviewList.Count; }
        }

        private void OnClick(ProgramOverviewClickEventArgs args) => ItemClick?.Invoke(this, args);
    }
}
