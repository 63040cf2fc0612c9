/*
 * Builds one scrolling page for a pest assurance: a header row with the assurance image and
 * introduction lines, an optional row holding a nested protocol list, one row per video and one
 * row per document. GetItemViewType decides each row's kind purely from its position. GetObject
 * uses the same offsets to map a position back to its video or document, so ItemCount, IsVideoType
 * and GetObject must agree on this layout. The caller sets the data properties before the
 * RecyclerView first queries the adapter. Clicks on video and document rows are reported through
 * ItemClick together with the row's view type.
 */
using System.Collections.Generic;
using System;
using AndroidX.RecyclerView.Widget;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.Preferences;
using Norritor.PPM.Mobile.Shared.Models;
using Bumptech.Glide;
using Android.Net;
using Norritor.PPM.Mobile.Android.Model;
using Norritor.PPM.Mobile.Shared.Service;
using Android.Runtime;

namespace Norritor.PPM.Mobile.Android.Adapters
{
    public class SecureChoiceProductAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Its Image is read as a local file path when the header row is bound, so it must be set
        /// before binding.
        /// </summary>
        SecureChoiceAssurance Assurance;
        Pests pest;

        /// <summary>
        /// Must be non-null when the header is bound, because its items become the introduction
        /// lines.
        /// </summary>
        List<StringArrayItem> introductionList;
        List<SecureChoiceDetails> otherInformationList;
        /// <summary>
        /// A non-empty dictionary adds the protocol row at position 1. It must be non-null, because
        /// ItemCount, GetItemViewType and GetObject read its Count without a check.
        /// </summary>
        Dictionary<string, List<StringArrayItem>> outDoorProtocolDistionary;

        List<SecureChoiceDetails> secureChoices;
        List<SecureChoiceAssuranceDocument> documentDetails;
        List<SecureChoiceAssuranceVideo> videos;
        List<SecureChoiceAssuranceProduct> productsList;
        List<SecureChoiceAssuranceProtocol> protocolsList;

        public SecureChoiceAssurance AssuranceData { get => Assurance; set => Assurance = value; }
        public Pests Pest { get => pest; set => pest = value; }

        public List<SecureChoiceDetails> SecureChoices { get => secureChoices; set => secureChoices = value; }
        public List<SecureChoiceDetails> OtherInformationList { get => otherInformationList; set => otherInformationList = value; }
        public Dictionary<string, List<StringArrayItem>> OutDoorProtocolDistionary { get => outDoorProtocolDistionary; set => outDoorProtocolDistionary = value; }
        public List<SecureChoiceAssuranceDocument> DocumentDetails { get => documentDetails; set => documentDetails = value; }
        public List<SecureChoiceAssuranceVideo> Videos { get => videos; set => videos = value; }
        public List<SecureChoiceAssuranceProduct> ProductsList { get => productsList; set => productsList = value; }
        public List<StringArrayItem> IntroductionList { get => introductionList; set => introductionList = value; }

        public List<SecureChoiceAssuranceProtocol> ProtocolsList { get => protocolsList; set => protocolsList = value; }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // The view type is recomputed from the position rather than taken from the holder, so
            // the cast below matches what OnCreateViewHolder built for the same type.
            int viewType = GetItemViewType(position);

            switch (viewType)
            {
                case TypeSecureChoiceInfo:
                    var pestProductsViewHolder = holder as PestProductViewHolder;

                    Context context = pestProductsViewHolder.PestImageView.Context;
                    // FromFile builds a file URI, so Glide loads the header image from device
                    // storage.
                    var imageUri = global::Android.Net.Uri.FromFile(new Java.IO.File(Assurance.Image));

                    Glide.With(context).Load(imageUri).FitCenter().Into(pestProductsViewHolder.PestImageView);
                    // The bound holder's container is cleared first, so a recycled header holder
                    // shows the introduction lines only once.
                    pestProductsViewHolder.IntroductionTextView.RemoveAllViews();
                    foreach (StringArrayItem item in introductionList)
                    {
                        // Each introduction line gets its own inflated IntroductionItem view
                        // appended to the LinearLayout, giving one text view per StringArrayItem
                        // in list order.
                        var view = LayoutInflater.From(context).Inflate(Resource.Layout.IntroductionItem, null);
                        var introductionTextView = view.FindViewById<TextView>(Resource.Id.textView);
                        introductionTextView.Text = item.Value;
                        pestProductsViewHolder.IntroductionTextView.AddView(view);
                    }
                    break;
                case TypeProtocolList:
                    // The nested protocol list gets a fresh adapter each time this row is bound.
                    InitUIWithList(holder as PestProtocolListViewHolder);
                    break;
                case TypeVideoList:
                    var video = (SecureChoiceAssuranceVideo)GetObject(viewType, position);
                    var pestVideoViewHolder = holder as PestVideoViewHolder;

                    var videoImageViewcontext = pestVideoViewHolder.VideoImageView.Context;
                    pestVideoViewHolder.VideoNameTextView.Text = video.Title;

                    try
                    {
                        // The thumbnail URL is built from the last path segment of the video URL.
                        // For example, a URL ending in "/abc123" loads the image at
                        // ".../vi/abc123/0.jpg".
                        string videoId = ExtractYoutubeId(video.URL);
                        string imageUrl = "http://img.youtube.com/vi/" + videoId + "/0.jpg";
                        Glide.With(videoImageViewcontext).Load(imageUrl).FitCenter().Into(pestVideoViewHolder.VideoImageView);
                    }
                    catch (Java.Net.MalformedURLException exception)
                    {
                        exception.PrintStackTrace();
                    }
                    break;
                case TypePdfList:
                    var pestPdfListViewHolder = holder as ButtonRecyclerAdapterViewHolder;
                    var data = (SecureChoiceAssuranceDocument)GetObject(viewType, position);
                    pestPdfListViewHolder.Text.Text = data.Name;
                    break;
            }
        }

        /// <summary>
        /// Returns the text after the last '/', or the whole string when there is no '/'. A
        /// trailing slash gives an empty result.
        /// </summary>
        private string ExtractYoutubeId(string url)
        {
            string[] array = url.Split('/');
            return array[array.Length - 1];
        }

        public override int ItemCount
        {
            get
            {
                // Counts one header row, an optional protocol row, and one row per video and per
                // document. For example, a non-empty protocol dictionary with 2 videos and 3
                // documents gives 2 + 3 + 1 + 1 = 7 rows.
                return Videos.Count + DocumentDetails.Count + (outDoorProtocolDistionary.Count > 0 ? 1 : 0) + 1;
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            RecyclerView.ViewHolder viewHolder = null;
            LayoutInflater layoutInflater = LayoutInflater.From(parent.Context);
            View itemView = null;

            switch (viewType)
            {
                case TypeSecureChoiceInfo:
                    itemView = layoutInflater.Inflate(Resource.Layout.PestProductsViewAdapterItem, parent, false);
                    viewHolder = new PestProductViewHolder(itemView);
                    break;
                case TypeProtocolList:
                    itemView = layoutInflater.Inflate(Resource.Layout.secure_choice_protocol_listitem, parent, false);
                    viewHolder = new PestProtocolListViewHolder(itemView);
                    break;
                case TypeVideoList:
                    itemView = layoutInflater.Inflate(Resource.Layout.pest_videolist_viewadapter_item, parent, false);
                    viewHolder = new PestVideoViewHolder(itemView, OnClick);
                    break;
                case TypePdfList:
                    itemView = layoutInflater.Inflate(Resource.Layout.button_recycler_adapter, parent, false);
                    viewHolder = new ButtonRecyclerAdapterViewHolder(itemView, OnClick);
                    break;
            }
            return viewHolder;
        }

        public override int GetItemViewType(int position)
        {
            // The checks run in layout order: position 0 is the header, position 1 is the protocol
            // row only when protocols exist, then come videos, then documents.
            if (position == 0)
                return TypeSecureChoiceInfo;
            else if (position == 1 && outDoorProtocolDistionary.Count > 0)
                return TypeProtocolList;
            else if (IsVideoType(position))
                return TypeVideoList;
            else if (IsPdfType(position))
                return TypePdfList;

            // Reached only for positions outside the range that ItemCount reports.
            return -1;
        }

        private bool IsVideoType(int position)
        {
            if (Videos.Count == 0)
                return false;

            // Videos occupy positions 1 to Videos.Count, shifted by one when the protocol row
            // exists. With the protocol row and 2 videos, positions 2 and 3 are videos and
            // lastVideoPosition is 3. GetItemViewType has already handled positions 0 and 1 before
            // this check runs.
            var lastVideoPosition = (OutDoorProtocolDistionary.Count > 0 ? 1 : 0) + Videos.Count;
            if (lastVideoPosition >= position)
                return true;
            return false;
        }
        private bool IsPdfType(int position)
        {
            // Only the document count is checked here. The caller has already ruled out the
            // header, protocol and video positions, so any later position is a document.
            if (DocumentDetails.Count == 0)
                return false;

            return true;
        }

        /// <summary>
        /// These values serve both as the RecyclerView view types and as the ViewType carried in
        /// click events.
        /// </summary>
        public const int TypeSecureChoiceInfo = 0;
        public const int TypeProtocolList = 1;
        public const int TypeVideoList = 2;
        public const int TypePdfList = 3;

        /// <summary>
        /// Header holder; the introduction lines go into the LinearLayout exposed as
        /// IntroductionTextView.
        /// </summary>
        public class PestProductViewHolder : RecyclerView.ViewHolder
        {
            public ImageView PestImageView { get; set; }
            public TextView PestNameTextView { get; set; }

            public LinearLayout IntroductionTextView { get; set; }

            public PestProductViewHolder(View view) : base(view)
            {
                PestImageView = view.FindViewById<ImageView>(Resource.Id.pest_image_view);
                PestNameTextView = view.FindViewById<TextView>(Resource.Id.pest_name_textview);
                IntroductionTextView = view.FindViewById<LinearLayout>(Resource.Id.introduction_textview);

            }
        }

        public class PestProtocolListViewHolder : RecyclerView.ViewHolder
        {
            public RecyclerView ProtocolRecyclerView { get; set; }

            public PestProtocolListViewHolder(View view) : base(view)
            {
                ProtocolRecyclerView = view.FindViewById<RecyclerView>(Resource.Id.protocollist_recycle_view);
            }
        }

        // View holder for pest video
        public class PestVideoViewHolder : RecyclerView.ViewHolder
        {
            public ImageView VideoImageView { get; set; }
            public TextView VideoNameTextView { get; set; }
            public PestVideoViewHolder(View view, Action<SecureChoiceProductAdapterClickEventArgs> clickListener)
                : base(view)
            {
                VideoImageView = view.FindViewById<ImageView>(Resource.Id.video_imageview);
                var playImageView = view.FindViewById(Resource.Id.play_iconview);
                // The play icon in this layout is hidden for these rows.
                playImageView.Visibility = ViewStates.Gone;
                VideoNameTextView = view.FindViewById<TextView>(Resource.Id.videoname_textview);
                // Position is read at click time. Together with ViewType, it can be passed to
                // GetObject to find the clicked video.
                view.Click += (sender, e) => clickListener(new SecureChoiceProductAdapterClickEventArgs { View = view, Position = AdapterPosition, ViewType = TypeVideoList });
            }
        }

        public class ButtonRecyclerAdapterViewHolder : RecyclerView.ViewHolder
        {
            LinearLayout downloadButton;
            LinearLayout mailButton;
            LinearLayout viewButton;
            TextView text;
            public TextView Text { get => text; set => text = value; }
            public ButtonRecyclerAdapterViewHolder(View itemView, Action<SecureChoiceProductAdapterClickEventArgs> clickListener) : base(itemView)
            {
                text = itemView.FindViewById<TextView>(Resource.Id.js_header);
                downloadButton = itemView.FindViewById<LinearLayout>(Resource.Id.download_llt);
                mailButton = itemView.FindViewById<LinearLayout>(Resource.Id.mail_llt);
                viewButton = itemView.FindViewById<LinearLayout>(Resource.Id.view_llt);

                // All three buttons report TypePdfList, so subscribers tell them apart by the View
                // in the event arguments.
                downloadButton.Click += (sender, e) => clickListener(new SecureChoiceProductAdapterClickEventArgs { View = downloadButton, Position = AdapterPosition, ViewType = TypePdfList });
                mailButton.Click += (sender, e) => clickListener(new SecureChoiceProductAdapterClickEventArgs { View = mailButton, Position = AdapterPosition, ViewType = TypePdfList });
                viewButton.Click += (sender, e) => clickListener(new SecureChoiceProductAdapterClickEventArgs { View = viewButton, Position = AdapterPosition, ViewType = TypePdfList });

                // Button captions are looked up through TranslationService once, when the holder
                // is created, and not on each bind.
                itemView.FindViewById<TextView>(Resource.Id.download).Text = TranslationService.Instance.GetByKey("labels.download");
                itemView.FindViewById<TextView>(Resource.Id.download_textview).Text = TranslationService.Instance.GetByKey("labels.email");
                itemView.FindViewById<TextView>(Resource.Id.view_textview).Text = TranslationService.Instance.GetByKey("labels.view");
            }
        }

        /// <summary>
        /// Listener,This event is for item click on grid
        /// </summary>
        public event EventHandler<SecureChoiceProductAdapterClickEventArgs> ItemClick;
        /// <summary>
        /// Raised only when ItemClick has subscribers.
        /// </summary>
        void OnClick(SecureChoiceProductAdapterClickEventArgs args) => ItemClick?.Invoke(this, args);

        public class SecureChoiceProductAdapterClickEventArgs : EventArgs
        {
            public int ViewType { get; set; }
            public View View { get; set; }
            public int Position { get; set; }
        }

        public object GetObject(int type, int position)
        {
            // protocolIndex is 1 when the protocol row exists and 0 otherwise. The extra 1
            // subtracted below skips the header row.
            int pdfIndex = 0;
            int protocolIndex = OutDoorProtocolDistionary.Count > 0 ? 1 : 0;
            switch (type)
            {
                case TypeSecureChoiceInfo:
                    return Pest;
                case TypeProtocolList:
                    return null;
                case TypeVideoList:
                    pdfIndex = position - protocolIndex - 1;
                    return videos[pdfIndex];
                case TypePdfList:
                    // Documents follow the videos. With the protocol row, 2 videos and position 4,
                    // the index is 4 - 2 - 1 - 1 = 0, the first document.
                    pdfIndex = position - Videos.Count - protocolIndex - 1;
                    return DocumentDetails[pdfIndex];
                default:
                    // Any other type returns a boxed -1 rather than null, so callers casting the
                    // result must check the type first.
                    return -1;
            }
        }

        private void InitUIWithList(PestProtocolListViewHolder viewHolder)
        {
            Context context = viewHolder.ProtocolRecyclerView.Context;
            var protocolListViewAdapter = new InfoItemAdapter(context);
            protocolListViewAdapter.OutDoorProtocolDistionary = OutDoorProtocolDistionary;
            protocolListViewAdapter.ItemType = InfoItemAdapter.TypePest;
            // One false entry per dictionary key is given to the nested adapter as its initial
            // visibility list.
            var visibilityStatus = new List<bool>();
            for (var i = 0; i < OutDoorProtocolDistionary.Count; i++)
            {
                visibilityStatus.Add(false);
            }
            protocolListViewAdapter.VisibilityStatusList = visibilityStatus;
            // A new LinearLayoutManager is set on every bind, along with the new adapter.
            viewHolder.ProtocolRecyclerView.SetLayoutManager(new LinearLayoutManager(context));
            viewHolder.ProtocolRecyclerView.SetAdapter(protocolListViewAdapter);
        }
    }
}
