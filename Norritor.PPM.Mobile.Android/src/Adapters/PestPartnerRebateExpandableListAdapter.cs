/*
 * Feeds an ExpandableListView with one group per PestPartnerRebetCategoryProduct in
 * PestPartner365List, each with exactly one child row. The group row shows the product name and
 * package size, with an arrow that turns when the group is expanded. The child row shows package
 * size, agency price, premium-level rebate and net price, with the translated not-available text
 * for any empty value. Both rows reuse inflated views through holders kept in the view's Tag, and
 * both read the list directly by group position.
 */
namespace Norritor.PPM.Mobile.Android.Adapters
{
    using global::Android.Content;
    using global::Android.Graphics;
    using global::Android.Views;
    using global::Android.Widget;
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using Norritor.PPM.Mobile.Shared.Models;
    using Norritor.PPM.Mobile.Shared.Service;
    using static global::Android.Views.ViewGroup;

    internal class PestPartnerRebateExpandableListAdapter : global::Android.Widget.BaseExpandableListAdapter
    {
        public const int TypePestPartner = 1;
        /// <summary>
        /// GroupCount reads this list's Count, so the list must be assigned before the list view
        /// queries the adapter.
        /// </summary>
        private List<PestPartnerRebetCategoryProduct> pestPartner365List;
        public override int GroupCount => pestPartner365List.Count;
        /// <summary>
        /// Ids are plain positions, so they are not stable across changes to the list.
        /// </summary>
        public override bool HasStableIds => false;

        public List<PestPartnerRebetCategoryProduct> PestPartner365List { get { return pestPartner365List; } set { pestPartner365List = value; } }

        public override Java.Lang.Object GetChild(int groupPosition, int childPosition)
        {
            // No child object is exposed; GetChildView reads the product itself by group position.
            return null;
        }

        public override long GetChildId(int groupPosition, int childPosition)
        {
            return childPosition;
        }

        public override int GetChildrenCount(int groupPosition)
        {
            // Each product has a single detail row, so the only child position is 0.
            return 1;
        }

        public override global::Android.Views.View GetChildView(int groupPosition, int childPosition, bool isLastChild, global::Android.Views.View convertView, global::Android.Views.ViewGroup parent)
        {
            ChildViewHolder holder = null;
            // A fresh view gets a new holder stored in its Tag, while a recycled view brings back
            // its holder. This means the lookups by id happen once per inflated view.
            if (convertView == null)
            {
                convertView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.expanded_pest_partner_list_item, parent, false);
                holder = new ChildViewHolder(convertView);
                convertView.Tag = holder;

            }
            else
            {
                holder = convertView.Tag as ChildViewHolder;
            }
            // The child of group n shows item n of the list.
            holder.SetData(PestPartner365List[groupPosition]);

            return convertView;
        }

        public override Java.Lang.Object GetGroup(int groupPosition)
        {
            // The group object is the product name, which GetGroupView turns back into text with
            // ToString.
            return pestPartner365List[groupPosition].ProductName;
        }

        public override long GetGroupId(int groupPosition)
        {
            return groupPosition;
        }

        public override global::Android.Views.View GetGroupView(int groupPosition, bool isExpanded, global::Android.Views.View convertView, global::Android.Views.ViewGroup parent)
        {
            ParentHolder holder = null;

            if (convertView == null)
            {
                convertView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.product_detail_item, parent, false);
                holder = new ParentHolder(convertView);

                convertView.Tag = holder;
            }
            else
            {
                holder = convertView.Tag as ParentHolder;
            }

            // 180 degrees flips the arrow while the group is open. Setting 0 restores it, which a
            // recycled view needs because it keeps its last rotation.
            holder.groupImageView.Rotation = isExpanded ? 180 : 0;
            holder.groupTextView.Text = GetGroup(groupPosition).ToString();
            // The translated header and the package size are joined with no separator, so any
            // spacing must come from the translation text.
            holder.groupDesc.Text = TranslationService.Instance.GetByKey("pestpartner.packageSizeHeader") + pestPartner365List[groupPosition].PackageSize;
            holder.groupDesc.Visibility = ViewStates.Visible;
            return convertView;
        }


        public override bool IsChildSelectable(int groupPosition, int childPosition)
        {
            // Child rows take no selection or clicks.
            return false;
        }

        public class ParentHolder : Java.Lang.Object
        {
            public global::Android.Widget.TextView groupTextView { get; set; }
            public global::Android.Widget.TextView groupDesc { get; set; }
            public global::Android.Widget.ImageView groupImageView;
            public ParentHolder(global::Android.Views.View view)
            {
                groupTextView = view.FindViewById(Resource.Id.parentTextView) as global::Android.Widget.TextView;
                groupImageView = view.FindViewById<global::Android.Widget.ImageView>(Resource.Id.arrowImageView);
                groupDesc = view.FindViewById(Resource.Id.subTextView) as global::Android.Widget.TextView;
            }
        }

        public class ChildViewHolder : Java.Lang.Object
        {
            public global::Android.Widget.TextView packageSizeLabelTv;
            public global::Android.Widget.TextView packageSizeValueTv;
            public global::Android.Widget.TextView agencyPriceLabelTv;
            public global::Android.Widget.TextView agencyPriceValueTv;
            public global::Android.Widget.TextView diamondLevelLabelTv;
            public global::Android.Widget.TextView diamondLevelValueTv;
            public global::Android.Widget.TextView netPriceLabelTv;
            public global::Android.Widget.TextView netPriceValueTv;

            /// <summary>
            /// Looks up the eight label and value views once per inflated child row; SetData fills
            /// them on every bind.
            /// </summary>
            public ChildViewHolder(global::Android.Views.View view)
            {
                packageSizeLabelTv = view.FindViewById(Resource.Id.pestPackageSizeLabelTextView) as global::Android.Widget.TextView;
                packageSizeValueTv = view.FindViewById(Resource.Id.pestPackageSizeValueTextView) as global::Android.Widget.TextView;
                agencyPriceLabelTv = view.FindViewById(Resource.Id.agencyLabelTextView) as global::Android.Widget.TextView;
                agencyPriceValueTv = view.FindViewById(Resource.Id.agencyValueTextView) as global::Android.Widget.TextView;
                diamondLevelLabelTv = view.FindViewById(Resource.Id.diamondLabelTextView) as global::Android.Widget.TextView;
                diamondLevelValueTv = view.FindViewById(Resource.Id.diamondValueTextView) as global::Android.Widget.TextView;
                netPriceLabelTv = view.FindViewById(Resource.Id.netPriceLabelTextView) as global::Android.Widget.TextView;
                netPriceValueTv = view.FindViewById(Resource.Id.netPriceValueTextView) as global::Android.Widget.TextView;
            }

            public void SetData(PestPartnerRebetCategoryProduct partner)
            {
                packageSizeLabelTv.Text = TranslationService.Instance.GetByKey("pestpartner.packageSize");
                // TextUtils.IsEmpty treats null and an empty string alike, so either one shows the
                // labels.na text.
                packageSizeValueTv.Text = global::Android.Text.TextUtils.IsEmpty(partner.PackageSize) ? TranslationService.Instance.GetByKey("labels.na") : partner.PackageSize;

                agencyPriceLabelTv.Text = TranslationService.Instance.GetByKey("pestpartner.agencyPrice");
                // Convert.ToString yields null or an empty string for a missing value, and either
                // shows the not-available text. Other values show in their default string form.
                var agencyValue = Convert.ToString(partner.AgencyPrice);
                agencyPriceValueTv.Text = global::Android.Text.TextUtils.IsEmpty(agencyValue) ? TranslationService.Instance.GetByKey("labels.na") : agencyValue;

                diamondLevelLabelTv.Text = TranslationService.Instance.GetByKey("pestpartner.levelRebate");
                // Rebate and net price get a dollar sign, so "12.50" becomes "$12.50"; the agency
                // price above is shown without one.
                diamondLevelValueTv.Text = global::Android.Text.TextUtils.IsEmpty(partner.PremiumLevelRebate) ? TranslationService.Instance.GetByKey("labels.na") : string.Format("${0}", partner.PremiumLevelRebate);

                netPriceLabelTv.Text = TranslationService.Instance.GetByKey("pestpartner.netPriceAfterRebate");
                netPriceValueTv.Text = global::Android.Text.TextUtils.IsEmpty(partner.NetPriceAfterRebate) ? TranslationService.Instance.GetByKey("labels.na") : string.Format("${0}", partner.NetPriceAfterRebate);
            }
        }
    }
}
