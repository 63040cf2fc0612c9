/*
 * Feeds a RecyclerView with one section of product details: approved states, approved markets,
 * labeled pests, special labels, additional documents or bullet text. Each adapter instance shows
 * a single kind of row, chosen by GroupPosition and ViewType, and those must be set together with
 * the matching list before the RecyclerView asks for counts or holders. OnCreateViewHolder picks
 * the layout and holder from that state, ItemCount sizes the list, and OnBindViewHolder fills each
 * holder, using GetChild for the plain text rows. Button taps from special-label holders come back
 * through OnClick and are raised as ItemClick.
 */
using System;
using Java.Lang;
using AndroidX.RecyclerView.Widget;
using Android.Content;
using Android.Views;
using Norritor.PPM.Mobile.Shared.Models;
using System.Collections.Generic;
using Norritor.PPM.Mobile.Shared.Service;
using Android.Widget;
using System.Linq;
using Object = Java.Lang.Object;

namespace Norritor.PPM.Mobile.Android.Adapters
{
    public class InfoItemChildAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Row-kind codes. 0 and 1 are stored as the Tag of plain child rows and read by GetString;
        /// 4 and 5 are compared with itemType to select the list-wide modes.
        /// </summary>
        public const int ViewApprovedStates = 0;
        public const int ViewApprovedMarkets = 1;
        public const int ViewLabeledPests = 2;
        public const int ViewWorkerSafety = 3;
        public const int ViewBulletText = 4;
        public const int ViewAdditionalDocuments = 5;
        /// <summary>
        /// Set through the ViewType property. Only 4 (bullet text) and 5 (additional documents)
        /// change which path is taken below.
        /// </summary>
        int itemType;
        /// <summary>
        /// -1 means no section is selected. Then itemType 4 or 5 selects a list-wide mode;
        /// otherwise 0, 1, 2, 3 and 5 pick a section.
        /// </summary>
        private int groupPosition = -1;
        List<string> groupList;
        List<string> approvedStatesList;
        List<ProductLabelMarket> approvedMarketsList;
        List<ProductLabelPest> labelPestsList;
        List<ProductSpecialLabel> productSpecialLabels;
        List<ProductAdditionalDocuments> additionalDocuments;
        /// <summary>
        /// Backs bullet-text rows. GetChild's else branch reads it and ItemCount counts it.
        /// </summary>
        List<StringArrayItem> secureChoiceDetailsList;

        public List<string> GroupList { get => groupList; set => groupList = value; }
        public List<string> ApprovedStatesList { get => approvedStatesList; set => approvedStatesList = value; }
        public List<ProductLabelMarket> ApprovedMarketsList { get => approvedMarketsList; set => approvedMarketsList = value; }
        public List<ProductLabelPest> LabelPestsList { get => labelPestsList; set => labelPestsList = value; }
        public List<ProductSpecialLabel> ProductSpecialLabels { get => productSpecialLabels; set => productSpecialLabels = value; }
        public List<ProductAdditionalDocuments> AdditionalDocuments { get => additionalDocuments; set => additionalDocuments = value; }

        /// <summary>
        /// Raised when a special-label or additional-document button is tapped. The args carry the
        /// pressed button and the row's adapter position.
        /// </summary>
        public event EventHandler<SpecialLabelDocumentClickEventArgs> ItemClick;

        /// <summary>
        /// Passed to each SpecialLabelViewHolder as its callback, so holders can raise ItemClick
        /// without a reference to the adapter.
        /// </summary>
        private void OnClick(SpecialLabelDocumentClickEventArgs args) => ItemClick?.Invoke(this, args);
        
        /// <summary>
        /// The viewType argument is not read. The holder type depends only on groupPosition and
        /// itemType, so every row of one instance gets the same holder type.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = null;
            RecyclerView.ViewHolder viewHolder = null;

            var layoutInflater = LayoutInflater.From(parent.Context);

            // Bullet text needs both itemType 4 and no section. A section combined with itemType 4
            // falls through to the switch.
            if (itemType == InfoItemChildAdapter.ViewBulletText && groupPosition == -1)
            {
                itemView = layoutInflater.Inflate(Resource.Layout.BulletText, parent, false);
                viewHolder = new BulletTextViewHolder(itemView);
                return viewHolder;
            }

            switch (groupPosition)
            {
                case 0:
                    itemView = layoutInflater.Inflate(Resource.Layout.InfoItemExpandableListChildItem, parent, false);
                    // The Tag must be set before the ChildViewHolder constructor runs, because it
                    // unboxes the Tag as the row kind later used for the empty-state message.
                    itemView.Tag = ViewApprovedStates;
                    viewHolder = new ChildViewHolder(itemView);

                    break;
                case 1:
                    itemView = layoutInflater.Inflate(Resource.Layout.InfoItemExpandableListChildItem, parent, false);
                    itemView.Tag = ViewApprovedMarkets;
                    viewHolder = new ChildViewHolder(itemView);
                    break;
                case 2:
                    itemView = layoutInflater.Inflate(Resource.Layout.PestInfoItemExpandableListChildItem, parent, false);
                    viewHolder = new WorkSafetyViewHolder(itemView);
                    break;
                case 3:
                    itemView = layoutInflater.Inflate(Resource.Layout.SpecialLabelExpandableListChildItem, parent, false);
                    viewHolder = new SpecialLabelViewHolder(itemView, OnClick);
                    break;
                // Additional documents reuse the special-label layout and holder, but only the
                // document title and the buttons are filled for them.
                case 5:
                // With no section set, itemType 5 also reaches this case.
                case -1 when itemType == InfoItemChildAdapter.ViewAdditionalDocuments:
                    itemView = layoutInflater.Inflate(Resource.Layout.SpecialLabelExpandableListChildItem, parent, false);
                    viewHolder = new SpecialLabelViewHolder(itemView, OnClick);
                    break;

            }
            // Any other combination leaves viewHolder null, for example section 4, or section -1
            // with an itemType other than 4 or 5.
            return viewHolder;

        }

        /// <summary>
        /// Returns the display text for a row with newlines stripped. A null entry gives an empty
        /// string. Any group other than 0, 1 or 2 returns an empty string.
        /// </summary>
        public Object GetChild(int groupPosition, int childPosition)
        {
            string child = "";

            // When itemType is ViewBulletText or the passed group is -1, the row comes from
            // secureChoiceDetailsList.
            if (itemType != InfoItemChildAdapter.ViewBulletText && groupPosition != -1)
            {
                switch (groupPosition)
                {
                    case 0:
                        child = ApprovedStatesList[childPosition];
                        break;
                    case 1:
                        // Group 1 returns the market name unchanged, without the empty-string
                        // fallback or the newline removal applied below.
                        return ApprovedMarketsList[childPosition]?.Name;
                    case 2:
                        child = LabelPestsList[childPosition]?.Name;
                        break;
                }
            }
            else
            {
                child = secureChoiceDetailsList[childPosition]?.Value;
            }

            // Only "\n" is removed, so "A\nB" becomes "AB" and any "\r" stays.
            return (child ?? string.Empty).Replace("\n", string.Empty);
        }

        /// <summary>
        /// Branches in the same order as ItemCount and OnCreateViewHolder, so each cast below meets
        /// the holder type created for the same adapter state.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            if (itemType != InfoItemChildAdapter.ViewBulletText && groupPosition != -1)
            {
                string newData = "";
                switch (groupPosition)
                {
                    case 2:
                        WorkSafetyViewHolder workSafetyViewHolder = viewHolder as WorkSafetyViewHolder;

                        // Row 0 doubles as the empty-state row, because ItemCount reports 1 for an
                        // empty pest list.
                        if (position == 0)
                        {
                            Context context = workSafetyViewHolder.childTitleTextView.Context;

                            // An empty list shows the "there are no" text followed by the
                            // labeled-pests text, joined by one space; otherwise row 0 shows the
                            // first pest name.
                            newData = IsListEmpty(this.groupPosition) 
                                ? TranslationService.Instance.GetByKey("labels.thereAreNo") + " " + TranslationService.Instance.GetByKey("labels.labeledPests") 
                                : (string)GetChild(groupPosition, position);

                            workSafetyViewHolder.childTitleTextView.Visibility = IsListEmpty(this.groupPosition) ? ViewStates.Gone : ViewStates.Visible;

                            workSafetyViewHolder.childTitleTextView.Visibility = ViewStates.Gone;

                            workSafetyViewHolder.childdescriptionTextView.Text = newData;
                        }
                        else
                        {
                            workSafetyViewHolder.childTitleTextView.Visibility = ViewStates.Gone;
                            workSafetyViewHolder.childdescriptionTextView.Text = (string)GetChild(groupPosition, position);
                        }

                        break;
                    case 3:
                        SpecialLabelViewHolder holder = viewHolder as SpecialLabelViewHolder;

                        // Header fills both the title and the document title views.
                        holder.titleTextView.Text = ProductSpecialLabels[position].Header;
                        // The translated label is concatenated directly with the formatted date;
                        // no separator is added here.
                        holder.effectiveTextView.Text = TranslationService.Instance.GetByKey("labels.effective") + ProductService.Instance.GetFormattedDateString(ProductSpecialLabels[position].EffectiveDate);
                        holder.expiresTextView.Text = TranslationService.Instance.GetByKey("labels.expires") + ProductService.Instance.GetFormattedDateString(ProductSpecialLabels[position].ExpiresDate);
                        holder.descriptionTextView.Text = ProductSpecialLabels[position].Description;
                        // Builds the "use against" line from this label's entries; see
                        // GetUseAgainstText.
                        holder.forUseAgainstTextView.Text = GetUseAgainstText(ProductSpecialLabels[position].SpecialLabelUseAgainst);
                        holder.documentTitleTextView.Text = ProductSpecialLabels[position].Header;

                        // Renewal is shown only when the date renders as non-empty text and the NA
                        // special-label feature is off, and is set to Gone otherwise.
                        if (!string.IsNullOrEmpty(ProductSpecialLabels[position].RenewalDate.ToString()) && !FeatureService.Instance.IsSpecialLabelsForNA())
                        {
                            holder.renewelTextView.Text = TranslationService.Instance.GetByKey("labels.renewal") + ProductService.Instance.GetFormattedDateString(ProductSpecialLabels[position].RenewalDate);
                            holder.renewelTextView.Visibility = ViewStates.Visible;
                        }
                        else
                        {
                            holder.renewelTextView.Visibility = ViewStates.Gone;
                        }

                        break;
                    case 5:
                        SpecialLabelViewHolder additionalDocumentHolder = viewHolder as SpecialLabelViewHolder;
                        // Only the document title is bound; the buttons report taps through
                        // ItemClick with this row's position.
                        additionalDocumentHolder.documentTitleTextView.Text = AdditionalDocuments[position].DocumentName;
                        break;
                    // Reached for groups 0 and 1 and for any group without its own case.
                    default:
                        ChildViewHolder childViewHolder = viewHolder as ChildViewHolder;
                        Context childContext = childViewHolder.childTextView.Context;

                        int viewType = childViewHolder.viewType;

                        // Example: a null ApprovedMarketsList makes IsListEmpty true and ItemCount
                        // 1. Row 0 then shows the "there are no" text, a space and the
                        // approved-markets text, chosen by the holder's Tag rather than by
                        // groupPosition.
                        newData = IsListEmpty(this.groupPosition) ? GetString(viewType) : (string)GetChild(groupPosition, position);

                        childViewHolder.childTextView.Text = newData;
                        break;
                }

            }
            else if (itemType == InfoItemChildAdapter.ViewAdditionalDocuments)
            {
                // Additional documents shown with no section selected. This is the same binding as
                // case 5.
                SpecialLabelViewHolder additionalDocumentHolder = viewHolder as SpecialLabelViewHolder;
                additionalDocumentHolder.documentTitleTextView.Text = AdditionalDocuments[position].DocumentName;
            }
            else
            {
                BulletTextViewHolder childViewHolder = viewHolder as BulletTextViewHolder;
                // With itemType 4, GetChild receives 4 as its group and takes its else branch,
                // reading secureChoiceDetailsList.
                childViewHolder.childTextView.Text = (string)GetChild(itemType, position);
            }
        }

        /// <summary>
        /// Example: entries with UseAgainst "X" and "Y" give the useAgainst label followed by "X,
        /// Y". An empty list gives the useAgainst label followed by the na label.
        /// </summary>
        private string GetUseAgainstText(List<ProductSpecialLabelUseAgainst> items)
        {
            string useagainst = TranslationService.Instance.GetByKey("labels.useAgainst");

            if (items.Any())
            {
                var list = items.Select(x => x.UseAgainst).ToList();
                useagainst += string.Join(", ", list);
            }
            else {
                useagainst += TranslationService.Instance.GetByKey("labels.na");
            }
            return useagainst;
        }

        /// <summary>
        /// Only tag values 0 and 1 have a message; any other value gives an empty string.
        /// </summary>
        private string GetString(int viewType)
        {
            string str = "";
            if (viewType == InfoItemChildAdapter.ViewApprovedMarkets)
                str = TranslationService.Instance.GetByKey("labels.thereAreNo") + " " + TranslationService.Instance.GetByKey("labels.currentlyApprovedMarkets");
            else if (viewType == InfoItemChildAdapter.ViewApprovedStates)
                str = TranslationService.Instance.GetByKey("labels.thereAreNo") + " " + TranslationService.Instance.GetByKey("labels.currentlyApprovedStatesOrCountires");
            return str;
        }

        /// <summary>
        /// States and markets count a null list as empty. Pests have no null check. Groups without
        /// a case count as empty.
        /// </summary>
        private bool IsListEmpty(int groupPosition)
        {
            switch (groupPosition)
            {
                case 2:
                    return LabelPestsList.Count == 0;
                case 1:
                    return (ApprovedMarketsList?.Count ?? 0) == 0;
                case 0:
                    return (ApprovedStatesList?.Count ?? 0) == 0;
                default:
                    return true;
            }
        }

        public override int ItemCount
        {
            get
            {

                // Groups 0 to 2 always report at least 1 row, so an empty-state message can be
                // shown. Special labels report their exact count, which may be 0. Group 5 counts
                // additional documents. Other unknown groups fall to the default and count approved states.
                if (itemType != InfoItemChildAdapter.ViewBulletText && groupPosition != -1)
                {
                    switch (groupPosition)
                    {
                        case 0:
                            return ApprovedStatesList?.Count > 0 ? ApprovedStatesList.Count : 1;
                        case 1:
                            return ApprovedMarketsList?.Count > 0 ? ApprovedMarketsList.Count : 1;
                        case 2:
                            var count = LabelPestsList.Count;
                            return count > 0 ? count : 1;
                        case 3:
                            return  ProductSpecialLabels.Count;
                        case 5:
                            return AdditionalDocuments.Count;
                        default:
                            return ApprovedStatesList?.Count > 0 ? ApprovedStatesList.Count : 1;
                    }
                }
                else
                {
                    // With no section selected, itemType 5 counts documents and any other itemType
                    // counts bullet items.
                    if (itemType == InfoItemChildAdapter.ViewAdditionalDocuments)
                    {
                        return AdditionalDocuments.Count;
                    }
                    else
                    {
                        return secureChoiceDetailsList.Count;
                    }
                }
            }
        }

        /// <summary>
        /// These setters only store values; nothing here tells the RecyclerView to reload after
        /// they change.
        /// </summary>
        public int GroupPosition { get => groupPosition; set => groupPosition = value; }
        public List<StringArrayItem> SecureChoiceDetailsList { get => secureChoiceDetailsList; set => secureChoiceDetailsList = value; }
        /// <summary>
        /// Stores itemType, the adapter's mode. It is unrelated to the viewType argument of
        /// OnCreateViewHolder.
        /// </summary>
        public int ViewType { get => itemType; set => itemType = value; }
    }
}
