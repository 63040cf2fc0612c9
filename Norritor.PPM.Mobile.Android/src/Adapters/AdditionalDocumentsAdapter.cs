/*
 * Lists product additional documents by name. Each row offers download, email and view buttons
 * whose captions come from TranslationService. The adapter creates AdditionalAdapterViewHolder
 * rows wired to its private OnClick. A tap on any of the three buttons raises ItemClick with the
 * row position and the pressed LinearLayout, which the handler can use to tell the three actions
 * apart.
 */
using System;
using System.Collections.Generic;
using Norritor.PPM.Mobile.Shared.Models;

using Android.Views;
using AndroidX.RecyclerView.Widget;
using Android.Widget;
using Norritor.PPM.Mobile.Shared.Service;

namespace Norritor.PPM.Mobile.Android.Adapters
{
    class AdditionalDocumentsAdapter : RecyclerView.Adapter
    {
        public List<ProductAdditionalDocuments> AdditionalDocuments;

        public event EventHandler<AdditionalDocAdapterClickEventArgs> ItemClick;

        /// <summary>
        /// AdditionalDocuments must be assigned before the list is shown, because a null list
        /// throws here instead of counting as empty.
        /// </summary>
        public override int ItemCount => AdditionalDocuments.Count;

        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {             
            AdditionalAdapterViewHolder holder = viewHolder as AdditionalAdapterViewHolder;
            // Any exception while setting the name, such as one from a null entry, is swallowed,
            // and the row keeps whatever text it already had.
            try
            {
                holder.Text.Text = AdditionalDocuments[position].DocumentName;
            }
            catch (Exception)
            {
                
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.additional_document_card_item, parent, false);
            AdditionalAdapterViewHolder viewHolder = new AdditionalAdapterViewHolder(itemView, OnClick);
            return viewHolder;
        }

        private void OnClick(AdditionalDocAdapterClickEventArgs args) => ItemClick?.Invoke(this, args);
    }


    /// <summary>
    /// Holds one document row: the title view plus three action buttons. Each button raises the
    /// callback with itself as InfoButton.
    /// </summary>
    public class AdditionalAdapterViewHolder : RecyclerView.ViewHolder
    {
        LinearLayout downloadButton;
        LinearLayout mailButton;
        LinearLayout viewButton;
        private TextView text;

        public AdditionalAdapterViewHolder(View itemView, Action<AdditionalDocAdapterClickEventArgs> clickListener) : base(itemView)
        {
            Text = itemView.FindViewById<TextView>(Resource.Id.tvAdditionalDocTitle);

            downloadButton = itemView.FindViewById<LinearLayout>(Resource.Id.addDocDownload);
            mailButton = itemView.FindViewById<LinearLayout>(Resource.Id.addDocmail);
            viewButton = itemView.FindViewById<LinearLayout>(Resource.Id.addDocView);

            // AdapterPosition is read at tap time, so the reported position follows the row after
            // it is recycled or moved.
            downloadButton.Click += (sender, e) => clickListener(new AdditionalDocAdapterClickEventArgs { InfoButton = downloadButton, Position = AdapterPosition });
            mailButton.Click += (sender, e) => clickListener(new AdditionalDocAdapterClickEventArgs { InfoButton = mailButton, Position = AdapterPosition });
            viewButton.Click += (sender, e) => clickListener(new AdditionalDocAdapterClickEventArgs { InfoButton = viewButton, Position = AdapterPosition });

            // Caption text is fetched from TranslationService once, when the holder is built, and
            // is not refreshed on later binds.
            itemView.FindViewById<TextView>(Resource.Id.tvDownloadThis).Text = TranslationService.Instance.GetByKey("labels.download");
            itemView.FindViewById<TextView>(Resource.Id.tvEmailThis).Text = TranslationService.Instance.GetByKey("labels.email");
            itemView.FindViewById<TextView>(Resource.Id.tvViewThis).Text = TranslationService.Instance.GetByKey("labels.view");

        }

        public TextView Text { get => text; set => text = value; }
    }

    /// <summary>
    /// Identifies which action button was pressed and on which row.
    /// </summary>
    public class AdditionalDocAdapterClickEventArgs : EventArgs
    {
        public LinearLayout InfoButton { get; set; }

        public int Position { get; set; }
    }

}
