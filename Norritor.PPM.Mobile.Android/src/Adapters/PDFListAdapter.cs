/*
 * Shows a user's downloaded files in a RecyclerView, one row per UserDownload, with the row text
 * set to the file name without its directory. The adapter hands each PDFViewHolder two callbacks
 * when it is created. The holder wires them to the whole row and to its iv_more icon, and the
 * adapter turns them into the ItemClick and EmailIconClick events. Each event carries the row view
 * and the adapter position read at the moment of the click.
 */
using System;
using System.Collections.Generic;
using AndroidX.RecyclerView.Widget;
using Android.Views;
using Android.Widget;
using Norritor.PPM.Mobile.Shared.Models;

namespace Norritor.PPM.Mobile.Android.Adapters
{
    /// <summary
    /// PDF List Adapter class.
    /// </summary>
    public class UserDownloadsListAdapter : RecyclerView.Adapter
    {
        List<UserDownload> userDownloads;

        /// <summary>
        /// Listener,This event is for item click on grid
        /// </summary>
        public event EventHandler<PDFListAdapterClickEventArgs> ItemClick;
        public event EventHandler<PDFListAdapterClickEventArgs> EmailIconClick;

        /// <summary>
        /// The list is kept by reference, and a null list yields zero rows.
        /// </summary>
        public UserDownloadsListAdapter(List<UserDownload> videoMoreItems)
        {
            userDownloads = videoMoreItems;
        }

        public override int ItemCount
        {
            get
            {
                return userDownloads != null ? userDownloads.Count : 0;
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.pdf_list_adapter_item, parent, false);
            var vh = new PDFViewHolder(itemView, OnClick, OnEmailIconClick);
            return vh;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var viewHolder = holder as PDFViewHolder;
            // Path.GetFileName keeps only the part after the last directory separator, so a
            // FileName of "docs/report.pdf" is shown as "report.pdf".
            viewHolder.PDFNameTextView.Text = System.IO.Path.GetFileName (userDownloads [position].FileName);
        }

        /// <summary>
        /// Both handlers raise their event only when it has subscribers, so a click with none
        /// attached does nothing.
        /// </summary>
        void OnClick(PDFListAdapterClickEventArgs args) => ItemClick?.Invoke(this, args);
        void OnEmailIconClick(PDFListAdapterClickEventArgs args) => EmailIconClick?.Invoke(this, args);
    }

    /// <summary>
    /// Custom view holder for PDF Adapter
    /// </summary>
    public class PDFViewHolder : RecyclerView.ViewHolder
    {
        public ImageView MoreImageView { get; set; }
        public TextView PDFNameTextView { get; set; }

        public PDFViewHolder(View itemView, Action<PDFListAdapterClickEventArgs> clickListener,
                               Action<PDFListAdapterClickEventArgs> moreIconClickListener) : base(itemView)
        {
            MoreImageView = itemView.FindViewById<ImageView>(Resource.Id.iv_more);
            PDFNameTextView = itemView.FindViewById<TextView>(Resource.Id.tv_pdf_name);
            // AdapterPosition is read inside the handler, so it reflects the row's current
            // position rather than its position when the holder was created.
            itemView.Click += (sender, e) => clickListener(new PDFListAdapterClickEventArgs { View = itemView, Position = AdapterPosition });
            MoreImageView.Click += (sender, e) => moreIconClickListener(new PDFListAdapterClickEventArgs { View = itemView, Position = AdapterPosition });
        }
    }

    public class PDFListAdapterClickEventArgs : EventArgs
    {
        public View View { get; set; }
        public int Position { get; set; }
    }
}
