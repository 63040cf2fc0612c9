/*
 * Builds one scrolling page for a pest from several lists. The page has a header item with the
 * name, image and introduction paragraphs, then an optional item that hosts a nested protocol
 * list, then one item per training video and one per document. GetItemViewType, IsVideoType and
 * IsPdfType map each position to a view type by fixed ranges. GetObject maps the same position
 * back to a video or document index using the same offsets, so these methods must change together.
 * Video and document holders report clicks through OnClick to ItemClick, tagged with their view
 * type.
 */
namespace Norritor.PPM.Mobile.Android.Adapters
{
    using global::Android.Views;
    using global::Android.Widget;
    using AndroidX.RecyclerView.Widget;
    using Norritor.PPM.Mobile.Android.Model;
    using System;
    using System.Collections.Generic;

    class PestProductAdapter : RecyclerView.Adapter
    {
        public Pests Pest { get => pest; set => pest = value; }
        /// <summary>
        /// These view type codes are returned by GetItemViewType and switched on in
        /// OnCreateViewHolder, OnBindViewHolder and GetObject;
        /// PestProductAdapterClickEventArgs.ViewType carries the video or document code.
        /// </summary>
        public const int TypeSecureChoiceInfo = 0;
        public const int TypeProtocolList = 1;
        public const int TypeVideoList = 2;
        public const int TypePdfList = 3;

        Pests pest;

        /// <summary>
        /// ItemCount and GetItemViewType read Videos, DocumentDetails and
        /// OutDoorProtocolDistionary, and the header bind reads SecureChoices and IntroductionList,
        /// so these need values before the list is shown. Only the protocol dictionary's count is
        /// used here, to decide whether its item exists.
        /// </summary>
        public List<SecureChoiceDetails> SecureChoices { get => secureChoices; set => secureChoices = value; }       
        public List<SecureChoiceDetails> DocumentDetails { get => documentDetails; set => documentDetails = value; }    
        public List<TrainingVideos> Videos { get => videos; set => videos = value; }     
        public List<SecureChoiceDetails> ProductsList { get => productsList; set => productsList = value; }     
        public List<SecureChoiceDetails> IntroductionList { get => introductionList; set => introductionList = value; }     
        public List<SecureChoiceDetails> OtherInformationList { get => otherInformationList; set => otherInformationList = value; }      
        public Dictionary<string, List<SecureChoiceDetails>> OutDoorProtocolDistionary { get => outDoorProtocolDistionary; set => outDoorProtocolDistionary = value; }
        
        List<SecureChoiceDetails> secureChoices;
        List<SecureChoiceDetails> documentDetails;
        List<TrainingVideos> videos;
        List<SecureChoiceDetails> productsList;
        List<SecureChoiceDetails> introductionList;
        List<SecureChoiceDetails> otherInformationList;
        Dictionary<string, List<SecureChoiceDetails>> outDoorProtocolDistionary;

        /// <summary>
        /// Raised only for clicks on video and document items; the header and protocol items attach
        /// no click handler.
        /// </summary>
        public event EventHandler<PestProductAdapterClickEventArgs> ItemClick;

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var viewType = GetItemViewType(position);
            switch (viewType)
            {
                // Secure choice info
                case TypeSecureChoiceInfo:
                    var PestSecureChoicesItem = (Pests)GetObject(viewType, position);
                    var pestSecureChoicesViewHolder = holder as PestProductViewHolder;
                    var contextInfo = pestSecureChoicesViewHolder.PestNameTextView.Context;

                    // With no secure choice entries the name and image are not touched; when there
                    // are entries, only the first one is shown.
                    if (SecureChoices.Count > 0)
                    {
                        pestSecureChoicesViewHolder.PestNameTextView.Text = SecureChoices[0].SecureChoiceName;
                        // The image name is looked up by reflection as a drawable field name; a
                        // name with no matching field makes GetField return null, and no image is
                        // set.
                        var imageField = typeof(Resource.Drawable).GetField(SecureChoices[0].SecureChoiceImage);
                        if (imageField != null)
                        {
                            // GetValue(null) reads the static resource ID constant, which
                            // ContextCompat turns into a drawable.
                            int imageResourceIDInfo = (int)(imageField.GetValue(null));
                            pestSecureChoicesViewHolder.PestImageView.SetImageDrawable(AndroidX.Core.Content.ContextCompat.GetDrawable(contextInfo, imageResourceIDInfo));
                        }
                    }

                    // Old intro views are removed before the current ones are appended on every
                    // bind.
                    pestSecureChoicesViewHolder.IntroductionTextView.RemoveAllViews();
                    foreach (var introItem in introductionList)
                    {
                        // One description layout is inflated per introduction entry, so three
                        // entries add three text views in list order.
                        var view = global::Android.Views.LayoutInflater.From(contextInfo).Inflate(Resource.Layout.adapter_info_recycler_description_item, null);
                        var text = view.FindViewById<global::Android.Widget.TextView>(Resource.Id.info_description);
                        text.Text = introItem.Value;

                        pestSecureChoicesViewHolder.IntroductionTextView.AddView(view);
                    }

                    break;

                // Protocol list
                case TypeProtocolList:
                    // The nested list gets a fresh adapter on every bind of this item.
                    InitUIWithList(holder as PestProtocolListViewHolder);
                    break;

                //Video details
                case TypeVideoList:
                    var videoItem = (TrainingVideos)GetObject(viewType, position);
                    var videoHolder = holder as PestVideoViewHolder;
                    var context = videoHolder.VideoImageView.Context;
                    videoHolder.VideoNameTextView.Text = videoItem.VIDEONAME;
                    try
                    {
                        // The video ID is the last piece after a split on '/', so a URL ending in
                        // /abc gives abc. The thumbnail address is built from that ID and loaded
                        // by Glide, scaled with FitCenter.
                        string VideoId = ExtractYoutubeId(videoItem.VIDEOURL);
                        string img_url = "http://img.youtube.com/vi/" + VideoId + "/0.jpg";
                        Bumptech.Glide.Glide.With(context)
                        .Load(img_url)
                        .FitCenter()
                        .Into(videoHolder.VideoImageView);
                    }
                    catch (Java.Net.MalformedURLException e)
                    {
                        e.PrintStackTrace();
                    }
                    break;

                //Pdf details
                case TypePdfList:
                    var pdfViewHolder = holder as PestPdfViewHolder;
                    var pdfItem = (SecureChoiceDetails)GetObject(viewType, position);
                    pdfViewHolder.PestNameTextView.Text = pdfItem.DocumentName;
                    // The description is cleared on every bind, so a recycled holder shows no text
                    // from an earlier item.
                    pdfViewHolder.PestDescTextView.Text = "";
                    break;
            }
        }

        /// <summary>
        /// Returns everything after the last '/'. A URL with no '/' comes back whole, and one
        /// ending in '/' gives an empty string.
        /// </summary>
        private string ExtractYoutubeId(string url)
        {
            String[] array = url.Split('/');
            return array[array.Length - 1];
        }

        /// <summary>
        /// Counts one header item, one protocol item when the dictionary has entries, and every
        /// video and document. For example, 3 videos, 2 documents and a non-empty dictionary give 3
        /// + 2 + 1 + 1 = 7 items.
        /// </summary>
        public override int ItemCount
        {
            get
            {
                return Videos.Count + DocumentDetails.Count + (outDoorProtocolDistionary.Count > 0 ? 1 : 0) + 1;
            }
        }

        /// <summary>
        /// Inflates a different layout for each view type, and video and document holders get
        /// OnClick so their clicks reach ItemClick. A type outside the four codes leaves viewHolder
        /// null.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(global::Android.Views.ViewGroup parent, int viewType)
        {
            RecyclerView.ViewHolder viewHolder = null;
            var inflator = global::Android.Views.LayoutInflater.From(parent.Context);
            switch (viewType)
            {
                // Secure choice info
                case TypeSecureChoiceInfo:
                    var itemPestProduct = inflator.Inflate(Resource.Layout.adapter_pest_product_item, parent, false);
                    viewHolder = new PestProductViewHolder(itemPestProduct);
                    break;
                 case TypeProtocolList:
                    var itemCommon = inflator.Inflate(Resource.Layout.cooperative_product_maintenance_content, parent, false);
                    viewHolder = new PestProtocolListViewHolder(itemCommon);
                    break;

                // Videos list
                case TypeVideoList:
                    var itemPestVideo = inflator.Inflate(Resource.Layout.pest_video_item, parent, false);
                      
                    viewHolder = new PestVideoViewHolder(itemPestVideo, OnClick);
                    break;

                //PDF list
                case TypePdfList:
                    var itemPestPdf = inflator.Inflate(Resource.Layout.pest_document_item, parent, false);
                    viewHolder = new PestPdfViewHolder(itemPestPdf, OnClick);
                    break;
            }

            return viewHolder;
        }

        /// <summary>
        /// Position 0 is always the header. Position 1 is the protocol item only when the
        /// dictionary has entries; otherwise it falls into the video range. Positions past all the
        /// ranges get -1.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            if (position == 0)
            {
                return TypeSecureChoiceInfo;
            }
            else if (position == 1 && outDoorProtocolDistionary.Count>0)
            {
                return TypeProtocolList;
            }
            else if (IsVideoType(position))
            {
                return TypeVideoList;
            }
            else if (IsPdfType(position))
            {
                return TypePdfList;
            }
            return -1;
        }

        /// <summary>
        /// Videos fill the positions after the header and the optional protocol item. With a
        /// non-empty dictionary (hasHeader 1) and 3 videos, positions 2 to 4 are videos; with an
        /// empty dictionary they are positions 1 to 3.
        /// </summary>
        bool IsVideoType(int position)
        {
            int hasHeader = outDoorProtocolDistionary.Count > 0 ? 1 : 0;
            return position > hasHeader && position < (Videos.Count + hasHeader + 1);
        }

        /// <summary>
        /// Documents follow the last video. With hasHeader 1, 3 videos and 2 documents, positions 5
        /// and 6 pass, because the test is 4 &lt; position &lt; 7.
        /// </summary>
        bool IsPdfType(int position)
        {
            int hasHeader = outDoorProtocolDistionary.Count > 0 ? 1 : 0;
            return position > (videos.Count + hasHeader) && position < (documentDetails.Count + videos.Count + hasHeader + 1);
        }

        /// <summary>
        /// Turns an adapter position into the list item shown there by subtracting the header, the
        /// optional protocol item and, for documents, the videos. With hasHeader 1 and 3 videos,
        /// position 2 maps to videos[0], and position 5 maps to DocumentDetails[5 - 3 - 1 - 1] =
        /// DocumentDetails[0]. The header type returns Pest, and the protocol type returns null.
        /// </summary>
        public Java.Lang.Object GetObject(int type, int position)
        {
            int detailPosition;
            int hasHeader = OutDoorProtocolDistionary.Count > 0 ? 1 : 0;
            switch (type)
            {
                case TypeSecureChoiceInfo:
                    return Pest;
                case TypeProtocolList:
                    return null;
                case TypeVideoList:
                    detailPosition = position - hasHeader - 1;
                    return videos[detailPosition];
                case TypePdfList:
                    detailPosition = position - videos.Count - hasHeader - 1;
                    return (DocumentDetails[detailPosition]);
                default:
                    return -1;
            }
        }

        /// <summary>
        /// Gives the nested protocol list a vertical LinearLayoutManager and a new InfoItemAdapter
        /// of the pest type. Its VisibilityStatusList holds one false flag per protocol dictionary
        /// entry, so two entries give [false, false].
        /// </summary>
        void InitUIWithList(PestProtocolListViewHolder viewHolder)
        {
            global::Android.Content.Context context = viewHolder.ProtocolRecyclerView.Context;

            var infoItemAdapter = new InfoItemAdapter(context);
            // Adapter Type
            infoItemAdapter.ItemType = InfoItemAdapter.TypePest;
            var visiblityList = new List<bool>();

            for (int i = 0; i < OutDoorProtocolDistionary.Count; i++)
            {
                visiblityList.Add(false);
            }
            infoItemAdapter.VisibilityStatusList = visiblityList;

            viewHolder.ProtocolRecyclerView.SetLayoutManager(new LinearLayoutManager(context));
            viewHolder.ProtocolRecyclerView.SetAdapter(infoItemAdapter);
           
        }

        /// <summary>
        /// Forwards a holder's click to ItemClick subscribers with the adapter as sender; nothing
        /// happens when there are none.
        /// </summary>
        void OnClick(PestProductAdapterClickEventArgs args)
        {
            ItemClick?.Invoke(this, args);
        }

        //Pest Product view holder
        public class PestProductViewHolder : RecyclerView.ViewHolder
        {
            ImageView pestImageView;
            TextView pestNameTextView;
            LinearLayout introductionLinearLayout;
            /// <summary>
            /// The header item holder keeps the image, the name and the LinearLayout that
            /// OnBindViewHolder fills with introduction views.
            /// </summary>
            public PestProductViewHolder(View view) : base(view)
            {
                pestImageView = view.FindViewById<ImageView>(Resource.Id.pest_image);
                pestNameTextView = view.FindViewById<TextView>(Resource.Id.pest_name);
                introductionLinearLayout = view.FindViewById<LinearLayout>(Resource.Id.introduction_layout);
            }

            public ImageView PestImageView { get => pestImageView; set => pestImageView = value; }
            public TextView PestNameTextView { get => pestNameTextView; set => pestNameTextView = value; }      
            /// <summary>
            /// IntroductionTextView exposes the introduction LinearLayout, the container that
            /// receives one inflated description view per introduction entry.
            /// </summary>
            public LinearLayout IntroductionTextView { get => introductionLinearLayout; set => introductionLinearLayout = value; }
        }

        //Pest protocol view holder
        public class PestProtocolListViewHolder : RecyclerView.ViewHolder
        {
            RecyclerView protocolRecyclerView;
            /// <summary>
            /// Holds the nested RecyclerView that InitUIWithList sets up for the protocol item.
            /// </summary>
            public PestProtocolListViewHolder(View view) : base(view)
            {
                protocolRecyclerView = view.FindViewById<RecyclerView>(Resource.Id.protocol_expandable_recyclerview);
            }

            public RecyclerView ProtocolRecyclerView { get => protocolRecyclerView; set => protocolRecyclerView = value; }
        }

        //Video view holder
        public class PestVideoViewHolder : RecyclerView.ViewHolder
        {
            ImageView videoImageView;
            TextView videoNameTextView;

            public PestVideoViewHolder(View view, Action<PestProductAdapterClickEventArgs> clickListener) : base(view)
            {
                videoImageView = view.FindViewById<ImageView>(Resource.Id.playVideo);
                videoNameTextView = view.FindViewById<TextView>(Resource.Id.video_name);
                // AdapterPosition is read when the click happens, so it matches the item bound at
                // that moment. A handler can pass ViewType and Position to GetObject to get the
                // clicked video.
                view.Click += (sender, e) => clickListener(new PestProductAdapterClickEventArgs { View = view, Position = AdapterPosition, ViewType = TypeVideoList });
            }

            public ImageView VideoImageView { get => videoImageView; set => videoImageView = value; }
            public TextView VideoNameTextView { get => videoNameTextView; set => videoNameTextView = value; }
        }

        public class PestPdfViewHolder : RecyclerView.ViewHolder
        {
            ImageView pdfImageView;
            TextView pestNameTextView;
            TextView pestDescTextView;
            public PestPdfViewHolder(View view, Action<PestProductAdapterClickEventArgs> clickListener) : base(view)
            {
                pdfImageView = view.FindViewById<ImageView>(Resource.Id.pdf_image);
                pestNameTextView = view.FindViewById<TextView>(Resource.Id.pest_document_name);
                pestDescTextView = view.FindViewById<TextView>(Resource.Id.pest_document_description);
                // Works like the video holder but is tagged TypePdfList, so GetObject with these
                // values returns the clicked document.
                view.Click += (sender, e) => clickListener(new PestProductAdapterClickEventArgs { View = view, Position = AdapterPosition, ViewType = TypePdfList });
            }

            public ImageView PdfImageView { get => pdfImageView; set => pdfImageView = value; }
            public TextView PestNameTextView { get => pestNameTextView; set => pestNameTextView = value; }
            public TextView PestDescTextView { get => pestDescTextView; set => pestDescTextView = value; }
        }

        /// <summary>
        /// ViewType is TypeVideoList or TypePdfList and tells a handler which list Position points
        /// into.
        /// </summary>
        public class PestProductAdapterClickEventArgs : EventArgs
        {
            public int ViewType { get; set; }
            public global::Android.Views.View View { get; set; }
            public int Position { get; set; }
        }
    }
}
