/*
 * Fills a label detail screen with a fixed list of five rows: a product header, a row holding a
 * nested expandable list of states, markets, pests and special labels, and three document rows.
 * RecyclerView asks GetItemViewType for a row's type, then OnCreateViewHolder for the matching
 * holder, then OnBindViewHolder, which dispatches on position to one Init method per row kind. The
 * data lives in properties set from outside and read only at bind time, so rows show whatever was
 * set before they were bound. Clicks on the document rows go from ButtonRecyclerAdapterViewHolder
 * through OnClick to ItemClick, and special-label document clicks inside the nested list are
 * forwarded to SpecialDocumentItemClick.
 */
using System;
using Android.Content;
using Android.Net;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Bumptech.Glide;
using Java.IO;
using Square.Picasso;
using Norritor.PPM.Mobile.Shared.Models;
using System.Collections.Generic;
using Norritor.PPM.Mobile.Shared.Service;
using Object = Java.Lang.Object;
using Uri = Android.Net.Uri;

namespace Norritor.PPM.Mobile.Android.Adapters
{

    /// <summary>
    /// Fixed five-row page. Row 0 is the header, row 1 holds the nested expandable lists, and rows
    /// 2 to 4 are the EPA, SDS and previous-EPA document rows.
    /// </summary>
    class LabelInfoRecyclerAdapter : RecyclerView.Adapter, ICallback
    {
        /// <summary>
        /// Holds the three document URLs read by InitUIForButtons, which dereferences it without a
        /// null check, so it must be set before rows 2 to 4 are bound.
        /// </summary>
        ProductLabel productLabel;
        /// <summary>
        /// These view types double as row positions, because GetItemViewType and OnBindViewHolder
        /// both switch on position against the same constants. ViewButtons is only returned as a
        /// type, for every position from 2 onward.
        /// </summary>
        const int ViewHeader = 0;
        const int ViewList = 1;
        const int ViewButtons = 2;

        /// <summary>
        /// This must match the cases in InitUIForButtons, which handles positions 2 to 4.
        /// </summary>
        private int NumberOfItems = 5;
        /// <summary>
        /// Read by the header for its image path and name, with null-conditional access, so a null
        /// product gives the placeholder branch.
        /// </summary>
        Product product;
        List<string> approvedStatesList;
        List<ProductLabelMarket> approvedMarketsList;
        List<ProductLabelPest> labelPestsList;
        List<ProductSpecialLabel> productSpecialLabels;
        /// <summary>
        /// Starts as an empty list while the other lists start null, and is passed on unchanged to
        /// the nested adapter.
        /// </summary>
        List<ProductAdditionalDocuments> additionalDocuments = new List<ProductAdditionalDocuments>();

        /// <summary>
        /// These three header strings default to empty, so the header shows blank values until they
        /// are set.
        /// </summary>
        string activeIntegrents = "";

        string HRAC_FRAC_IRAC_Classification = "";

        string EPA = "";

        /// <summary>
        /// Assigned to TextFormatted so its spans are kept, not flattened to plain text.
        /// </summary>
        SpannableString labelDescription;

        /// <summary>
        /// Raised for any of the three buttons in rows 2 to 4. Handlers tell the document apart by
        /// Position (2, 3 or 4) and the action by InfoButton.
        /// </summary>
        public event EventHandler<LabelInfoRecyclerAdapterClickEventArgs> ItemClick;

        public event EventHandler<LabelInfoRecyclerAdapterClickEventArgs> ItemLongClick;

        /// <summary>
        /// Handed to each nested adapter built in InitUIWithList.
        /// </summary>
        public event EventHandler<SpecialLabelDocumentClickEventArgs> SpecialDocumentItemClick;

        /// <summary>
        /// Each view type gets its own layout and holder. Only the button holder receives OnClick,
        /// so only rows 2 to 4 report clicks through ItemClick.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = null;
            RecyclerView.ViewHolder viewHolder;
            switch (viewType)
            {
                case LabelInfoRecyclerAdapter.ViewHeader:
                    itemView = LayoutInflater.From(parent.Context)
                                              .Inflate(Resource.Layout.LabelInfoRecyclerAdapterInfoHeaderItem, parent, false);
                    viewHolder = new InfoRecyclerAdapterViewHolder(itemView);
                    return viewHolder;

                case LabelInfoRecyclerAdapter.ViewList:
                    itemView = LayoutInflater.From(parent.Context)
                                         .Inflate(Resource.Layout.LabelInfoRecyclerAdapterExpandListAdapterItem, parent, false);

                    viewHolder = new ExpandListRecyclerAdapterViewHolder(itemView);
                    return viewHolder;

                default:
                    itemView = LayoutInflater.From(parent.Context)
                                             .Inflate(Resource.Layout.LabelInfoRecyclerAdapterItem, parent, false);

                    viewHolder = new ButtonRecyclerAdapterViewHolder(itemView, OnClick);
                    return viewHolder;
            }
        }

        /// <summary>
        /// Row positions map straight to view types. Every position from 2 onward uses the button
        /// layout.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            // Example: positions 2, 3 and 4 all return ViewButtons, so a holder bound for one
            // document row can be recycled for another, which is why InitUIForButtons sets the
            // height in both branches.
            switch (position)
            {
                case LabelInfoRecyclerAdapter.ViewHeader:
                    return LabelInfoRecyclerAdapter.ViewHeader;

                case LabelInfoRecyclerAdapter.ViewList:
                    return LabelInfoRecyclerAdapter.ViewList;
                default:
                    return LabelInfoRecyclerAdapter.ViewButtons;
            }
        }

        /// <summary>
        /// Dispatch is by position, not by the holder's type, which works because GetItemViewType
        /// maps each position to exactly one holder class. A mismatch would make the as-casts yield
        /// null.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            switch (position)
            {
                case LabelInfoRecyclerAdapter.ViewHeader:
                    InitUIWithData(viewHolder as InfoRecyclerAdapterViewHolder);
                    break;

                case LabelInfoRecyclerAdapter.ViewList:
                    InitUIWithList(viewHolder as ExpandListRecyclerAdapterViewHolder);
                    break;

                default:
                    InitUIForButtons(viewHolder as ButtonRecyclerAdapterViewHolder, position);
                    break;
            }
        }

        private void InitUIWithData(InfoRecyclerAdapterViewHolder viewHolder)
        {
            // No image path shows the product name over a placeholder. Otherwise the image is
            // loaded from a local file and the name is hidden. The text visibility is set in both
            // branches because holders are reused.
            string img = Product?.Image;
            if (string.IsNullOrEmpty(img))
            {
                viewHolder.ProductNameTextView.Visibility = ViewStates.Visible;
                viewHolder.ProductNameTextView.Text = Product?.Name;
                viewHolder.ProductNameImageView.SetImageResource(Resource.Drawable.placeholder_3);
            }
            else
            {
                viewHolder.ProductNameTextView.Visibility = ViewStates.Gone;
                // The image path is treated as a local file and turned into a file URI for Glide.
                Uri uri = Uri.FromFile(new File(Product?.Image));

                // Glide loads the image asynchronously and scales it with FitCenter into the view.
                Glide.With(viewHolder.ProductNameImageView.Context).Load(uri).FitCenter().Into(viewHolder.ProductNameImageView);
            }
            viewHolder.ProductDescriptionTextView.TextFormatted = LabelDescription;

            viewHolder.EpaTextView.Text = EPA;
            viewHolder.ClassificationTextView.Text = HRAC_FRAC_IRAC_Classification;
            viewHolder.ActiveIntegtentsTextView.Text = activeIntegrents;
            // The title labels are translated again on every bind, so they follow the current
            // translations.
            viewHolder.ActiveIntegtentsTitleTextView.Text = TranslationService.Instance.GetByKey("labels.activeIngredient");
            viewHolder.ClassificationTitletTextView.Text = TranslationService.Instance.GetByKey("labels.hracClassification");
            viewHolder.EpaTitleTextView.Text = TranslationService.Instance.GetByKey("labels.epaOrRegistration");
        }

        private void InitUIWithList(ExpandListRecyclerAdapterViewHolder viewHolder)
        {
            // This context serves both the nested adapter and its layout manager.
            Context context = viewHolder.InfoExpandableListView.Context;

            // A new nested adapter is built on every bind. Subscribing SpecialDocumentItemClick
            // copies the handlers the event holds right now, so handlers added later are not
            // forwarded.
            InfoItemAdapter infoItemAdapter = new InfoItemAdapter(context);

            // Group order fixes the group positions in the nested list: states at 0, markets at 1,
            // pests at 2 and special labels at 3, matching the group numbers InfoItemChildAdapter
            // switches on.
            infoItemAdapter.GroupList = new List<string>
            {
                TranslationService.Instance.GetByKey("labels.currentlyApprovedStatesOrCountires"),
                TranslationService.Instance.GetByKey("labels.currentlyApprovedMarkets"),
                TranslationService.Instance.GetByKey("labels.labeledPests"),
            };

            // The special-labels group is added only when there are labels, so the group count is
            // 3 or 4.
            if (ProductSpecialLabelsList != null && ProductSpecialLabelsList.Count > 0)
            {
                infoItemAdapter.GroupList.Add(TranslationService.Instance.GetByKey("labels.specialLabels"));
            }

            // The nested adapter receives the same list objects, not copies.
            infoItemAdapter.ApprovedMarketsList = ApprovedMarketsList;
            infoItemAdapter.ApprovedStatesList = ApprovedStatesList;
            infoItemAdapter.LabelPestsList = LabelPestsList;
            infoItemAdapter.ProductSpecialLabelsList = ProductSpecialLabelsList;
            infoItemAdapter.AdditionalDocuments = AdditionalDocuments;

            infoItemAdapter.ItemType = InfoItemAdapter.TypeProduct;
            infoItemAdapter.ItemClick += SpecialDocumentItemClick;

            // VisibilityStatusList is passed as shown, with four false entries followed by
            // markets, states, pests and, when the list is not null, special labels.
            infoItemAdapter.VisibilityStatusList = new List<bool>
            {
                false,
                false,
                false,
                false,
                (ApprovedMarketsList?.Count > 0),
                (ApprovedStatesList?.Count > 0),
                (LabelPestsList?.Count > 0),
            };

            // With a null special-label list the visibility list has seven entries, otherwise
            // eight. Example: two markets, an empty states list, null pests and one special label
            // give false, false, false, false, true, false, false, true, because a null Count
            // compared with > 0 is false.
            if (ProductSpecialLabelsList != null)
            {
                infoItemAdapter.VisibilityStatusList.Add(ProductSpecialLabelsList.Count > 0);
            }

            // A new layout manager and adapter replace the previous ones on each bind of row 1.
            viewHolder.InfoExpandableListView.SetLayoutManager(new LinearLayoutManager(context));
            viewHolder.InfoExpandableListView.SetAdapter(infoItemAdapter);
        }

        /// <summary>
        /// Only positions 2, 3 and 4 have a case. Any other position leaves the text empty and the
        /// layout parameters untouched.
        /// </summary>
        private void InitUIForButtons(ButtonRecyclerAdapterViewHolder viewHolder, int position)
        {
            string text = "";

            Context context = viewHolder.Text.Context;

            switch (position)
            {
                case 2:
                  
                    // A row with no URL is collapsed to height 0 instead of being removed, so
                    // positions and ItemCount stay fixed. Each such row gets its height back when a
                    // recycled holder is bound to a URL.
                    if (string.IsNullOrEmpty(productLabel.CurrentEPAApprovedOnlineUrl))
                    {
                        // A fresh LayoutParams object replaces the row's current one, with width
                        // MatchParent and height 0.
                        ViewGroup.LayoutParams parms = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                        parms.Height = 0;
                        viewHolder.ParentLayout.LayoutParameters = parms;
                    }
                    else
                    {
                        viewHolder.ParentLayout.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                    }

                    // The label text is still set on a collapsed row, so it is in place if the row
                    // is later shown.
                    text = TranslationService.Instance.GetByKey("labels.currentEPAApprovedLabel");
                    break;
                case 3:
                    // Same collapse rule as row 2, keyed on the safety data sheet URL.
                    if (string.IsNullOrEmpty(productLabel.SDSOnlineUrl))
                    {
                        ViewGroup.LayoutParams parms = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                        parms.Height = 0;
                        viewHolder.ParentLayout.LayoutParameters = parms;
                    }
                    else
                    {
                        viewHolder.ParentLayout.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                    }
                    text = TranslationService.Instance.GetByKey("labels.safetyDataSheet");
                    break;
                case 4:
                    // Same collapse rule, keyed on the previous EPA label URL.
                    if (string.IsNullOrEmpty(productLabel.PreviousEPAApprovedOnlineUrl))
                    {
                        ViewGroup.LayoutParams parms = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                        parms.Height = 0;
                        viewHolder.ParentLayout.LayoutParameters = parms;
                    }
                    else
                    {
                        viewHolder.ParentLayout.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                    }

                    text = TranslationService.Instance.GetByKey("labels.previousEPSApprovedLabel");
                    break;
            }

            // Applied after the switch, so every document row bound here gets its title.
            viewHolder.Text.Text = text;
        }

        /// <summary>
        /// The count is always 5, whatever data is set.
        /// </summary>
        public override int ItemCount => NumberOfItems;

        public ProductLabel ProductLabel { get => productLabel; set => productLabel = value; }
        public Product Product { get => product; set => product = value; }
        public List<string> ApprovedStatesList { get => approvedStatesList; set => approvedStatesList = value; }
        public List<ProductLabelMarket> ApprovedMarketsList { get => approvedMarketsList; set => approvedMarketsList = value; }
        public List<ProductLabelPest> LabelPestsList { get => labelPestsList; set => labelPestsList = value; }

        /// <summary>
        /// Whether this list is non-empty decides if the nested list gets its fourth group and its
        /// eighth visibility entry.
        /// </summary>
        public List<ProductSpecialLabel> ProductSpecialLabelsList { get => productSpecialLabels; set => productSpecialLabels = value; }

        public List<ProductAdditionalDocuments> AdditionalDocuments { get => additionalDocuments; set => additionalDocuments = value; }

        public string ActiveIntegrents { get => activeIntegrents; set => activeIntegrents = value; }
        /// <summary>
        /// Backs the field of the same name without the 1 suffix, which the header shows as the
        /// classification text.
        /// </summary>
        public string HRAC_FRAC_IRAC_Classification1 { get => HRAC_FRAC_IRAC_Classification; set => HRAC_FRAC_IRAC_Classification = value; }
        /// <summary>
        /// Backs the EPA field, which the header shows as the EPA text.
        /// </summary>
        public string EPA1 { get => EPA; set => EPA = value; }
        public SpannableString LabelDescription { get => labelDescription; set => labelDescription = value; }

        /// <summary>
        /// Forwards button clicks to ItemClick and does nothing when no handler is subscribed.
        /// </summary>
        void OnClick(LabelInfoRecyclerAdapterClickEventArgs args) =>
            ItemClick?.Invoke(this,args);
        void OnLongClick(LabelInfoRecyclerAdapterClickEventArgs args) =>
            ItemLongClick?.Invoke(this, args);

        public void OnError()
        {
        }

        public void OnSuccess()
        {
        }
    }

    /// <summary>
    /// Holds one document row and finds its child views once, when the holder is created.
    /// </summary>
    public class ButtonRecyclerAdapterViewHolder : RecyclerView.ViewHolder
    {
        private LinearLayout downloadButton;
        private LinearLayout mailButton;
        private LinearLayout viewButton;
        private TextView text;
        private RelativeLayout parentLayout;

        public RelativeLayout ParentLayout
        {
            get => parentLayout;
            set => parentLayout = value;
        }

        /// <summary>
        /// Click handlers are attached once, here, so rebinding a recycled holder does not stack
        /// them. Position is read from AdapterPosition when the click happens, so it reflects the
        /// row the holder shows at that moment, or RecyclerView's no-position value while it is
        /// pending.
        /// </summary>
        public ButtonRecyclerAdapterViewHolder(View itemView, Action<LabelInfoRecyclerAdapterClickEventArgs> clickListener) : base(itemView)
        {
            // This is the layout InitUIForButtons collapses to height 0 when a row has no URL.
            parentLayout = itemView.FindViewById<RelativeLayout>(Resource.Id.buttonRelativeLayout);
            text = itemView.FindViewById<TextView>(Resource.Id.documentTitleTextView);

            downloadButton = itemView.FindViewById<LinearLayout>(Resource.Id.downloadButton);
            mailButton = itemView.FindViewById<LinearLayout>(Resource.Id.mailButton);
            viewButton = itemView.FindViewById<LinearLayout>(Resource.Id.viewButton);

            downloadButton.Click += (sender, e) =>
            clickListener(new LabelInfoRecyclerAdapterClickEventArgs
            {
                InfoButton = downloadButton,
                Position = AdapterPosition
            });

            mailButton.Click += (sender, e) =>
            clickListener(new LabelInfoRecyclerAdapterClickEventArgs
            {
                InfoButton = mailButton,
                Position = AdapterPosition
            });

            viewButton.Click += (sender, e) =>
            clickListener(new LabelInfoRecyclerAdapterClickEventArgs
            {
                InfoButton = viewButton,
                Position = AdapterPosition
            });

            // The button captions are translated once, at creation, not on each bind.
            itemView.FindViewById<TextView>(Resource.Id.downloadButtonTextView).Text = TranslationService.Instance.GetByKey("labels.download");
            itemView.FindViewById<TextView>(Resource.Id.mailButtonTextView).Text = TranslationService.Instance.GetByKey("labels.email");
            itemView.FindViewById<TextView>(Resource.Id.viewButtonTextView).Text = TranslationService.Instance.GetByKey("labels.view");
        }

        /// <summary>
        /// The document title view that InitUIForButtons fills.
        /// </summary>
        public TextView Text {
            get => text;
            set => text = value;
        }
    }
}
