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
        private List<PestPartnerRebetCategoryProduct> pestPartner365List;
        public override int GroupCount => pestPartner365List.Count;
        public override bool HasStableIds => false;

        public List<PestPartnerRebetCategoryProduct> PestPartner365List { get { return pestPartner365List; } set { pestPartner365List = value; } }

        public override Java.Lang.Object GetChild(int groupPosition, int childPosition)
        {
            return null;
        }

        public override long GetChildId(int groupPosition, int childPosition)
        {
            return childPosition;
        }

        public override int GetChildrenCount(int groupPosition)
        {
            return 1;
        }

        public override global::Android.Views.View GetChildView(int groupPosition, int childPosition, bool isLastChild, global::Android.Views.View convertView, global::Android.Views.ViewGroup parent)
        {
            ChildViewHolder holder = null;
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
            holder.SetData(PestPartner365List[groupPosition]);

            return convertView;
        }

        public override Java.Lang.Object GetGroup(int groupPosition)
        {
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

            holder.groupImageView.Rotation = isExpanded ? 180 : 0;
            holder.groupTextView.Text = GetGroup(groupPosition).ToString();
            holder.groupDesc.Text = TranslationService.Instance.GetByKey("pestpartner.packageSizeHeader") + pestPartner365List[groupPosition].PackageSize;
            holder.groupDesc.Visibility = ViewStates.Visible;
            return convertView;
        }


        public override bool IsChildSelectable(int groupPosition, int childPosition)
        {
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
                packageSizeValueTv.Text = global::Android.Text.TextUtils.IsEmpty(partner.PackageSize) ? TranslationService.Instance.GetByKey("labels.na") : partner.PackageSize;

                agencyPriceLabelTv.Text = TranslationService.Instance.GetByKey("pestpartner.agencyPrice");
                var agencyValue = Convert.ToString(partner.AgencyPrice);
                agencyPriceValueTv.Text = global::Android.Text.TextUtils.IsEmpty(agencyValue) ? TranslationService.Instance.GetByKey("labels.na") : agencyValue;

                diamondLevelLabelTv.Text = TranslationService.Instance.GetByKey("pestpartner.levelRebate");
                diamondLevelValueTv.Text = global::Android.Text.TextUtils.IsEmpty(partner.PremiumLevelRebate) ? TranslationService.Instance.GetByKey("labels.na") : string.Format("${0}", partner.PremiumLevelRebate);

                netPriceLabelTv.Text = TranslationService.Instance.GetByKey("pestpartner.netPriceAfterRebate");
                netPriceValueTv.Text = global::Android.Text.TextUtils.IsEmpty(partner.NetPriceAfterRebate) ? TranslationService.Instance.GetByKey("labels.na") : string.Format("${0}", partner.NetPriceAfterRebate);
            }
        }
    }
}

namespace Norritor.PPM.Mobile.Android.Adapters
{
    using global::Android.Content;
    using global::Android.Graphics;
    using global::Android.Views;
    using global::Android.Widget;
    using global::AndroidX.RecyclerView.Widget;
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using Norritor.PPM.Mobile.Android.Model;
    using Norritor.PPM.Mobile.Shared.Models;
    using Norritor.PPM.Mobile.Shared.Service;
    using static global::Android.Views.ViewGroup;
    using Exception = System.Exception;
    using View = global::Android.Views.View;

    public class InfoItemAdapter : global::AndroidX.RecyclerView.Widget.RecyclerView.Adapter, global::Android.Widget.AdapterView.IOnItemSelectedListener
    {
        public const int TypeProduct = 2;
        public const int TypePest = 1;

        private global::Android.Content.Context mContext;
        private int mOpenPosition = -1;
        int itemType;
        private List<bool> visibilityStatusList;
        private List<string> groupList;
        private Products product;
        private List<ProductSpecialLabel> selectedProductSpecialLabels = new List<ProductSpecialLabel>();
        private List<string> approvedStatesList;
        private List<ProductLabelMarket> approvedMarketsList;
        private List<ProductLabelPest> labelPestsList;
        private List<ProductSpecialLabel> productSpecialLabels ;
        private Dictionary<string, List<StringArrayItem>> outDoorProtocolDistionary;
        InfoItemChildAdapter infoAdapter;
        List<State> states = new List<State>();
        private List<ProductAdditionalDocuments> additionalDocuments = new List<ProductAdditionalDocuments>();

        public Products Product
        {
            get => product;
            set => product = value;
        }

        public List<string> ApprovedStatesList
        {
            get => approvedStatesList;
            set => approvedStatesList = value;
        }

        public List<ProductLabelMarket> ApprovedMarketsList
        {
            get => approvedMarketsList;
            set => approvedMarketsList = value;
        }

        public List<ProductLabelPest> LabelPestsList
        {
            get => labelPestsList;
            set => labelPestsList = value;
        }

        public List<ProductSpecialLabel> ProductSpecialLabelsList
        {
            get => productSpecialLabels;
            set => productSpecialLabels = value;
        }

        public List<ProductAdditionalDocuments> AdditionalDocuments
        {
            get => additionalDocuments;
            set => additionalDocuments = value;
        }

        public event EventHandler<SpecialLabelDocumentClickEventArgs> ItemClick;
        public int ItemType { get { return itemType; } set { itemType = value; } }
        public List<bool> VisibilityStatusList { get => visibilityStatusList; set => visibilityStatusList = value; }
        public int MOpenPosition
        {
            get => mOpenPosition;
            set => mOpenPosition = value;
        }

        public List<string> GroupList
        {
            get => groupList;
            set => groupList = value;
        }

        public InfoItemAdapter(global::Android.Content.Context context)
        {
            mContext = context;
        }

        public override int ItemCount => itemType == TypeProduct ? GroupList.Count : outDoorProtocolDistionary.Count;

        public Dictionary<string, List<StringArrayItem>> OutDoorProtocolDistionary { get { return outDoorProtocolDistionary; } set { outDoorProtocolDistionary = value; } }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            InfoItemHolder infoItemHolder = (InfoItemHolder) holder;
            infoItemHolder.ProductDetailRecyclerView.Visibility =
                visibilityStatusList[position]  ? ViewStates.Visible : ViewStates.Gone;
                infoItemHolder.ParentTextView.Text = itemType == TypeProduct ? GroupList[position] :
                    OutDoorProtocolDistionary.Keys.ElementAt(position);
                if (itemType == TypeProduct && GroupList[position]
                        .Equals(TranslationService.Instance.GetByKey("labels.specialLabels")))
                {
                    if (FeatureService.Instance.IsSpecialLabelsForNA())
                    {
                        if (ProductSpecialLabelsList.Count > 0)
                        {
                            var productStateIDs = ProductSpecialLabelsList.Select(s => s.StateId).ToList();
                            states = ProductService.Instance.GetSpecialLabelStates(productStateIDs);
                            var stateList = states.Select(s => s.Name).ToList();
                            var adapter = new global::Android.Widget.ArrayAdapter<string>(infoItemHolder.SelectStateSpinner.Context, Norritor.PPM.Mobile.Android.Resource.Layout.simple_spinner_item, stateList);
                            adapter.SetDropDownViewResource(Norritor.PPM.Mobile.Android.Resource.Layout.simple_spinner_item);
                            infoItemHolder.SelectStateSpinner.Adapter = adapter;
                            infoItemHolder.SelectStateSpinner.OnItemSelectedListener = this;
                            infoItemHolder.SelectStateParentLayout.Visibility = visibilityStatusList[position] ? ViewStates.Visible : ViewStates.Gone;
                            infoItemHolder.SelectStateSpinner.Visibility = visibilityStatusList[position] ? ViewStates.Visible : ViewStates.Gone;
                        }
                    }
                    else
                    {
                        infoItemHolder.SelectStateParentLayout.Visibility = ViewStates.Gone;
                        infoItemHolder.SelectStateSpinner.Visibility = ViewStates.Gone;
                    }

                }
                else
                {
                    infoItemHolder.SelectStateParentLayout.Visibility = ViewStates.Gone;
                    infoItemHolder.SelectStateSpinner.Visibility = ViewStates.Gone;
                }
                if (visibilityStatusList[position])
                {
                    MOpenPosition = position;
                    infoItemHolder.SetAdapter(mContext, this);
                    infoItemHolder.ArrrowImageView.Rotation = 180;
                } else{
                    infoItemHolder.ArrrowImageView.Rotation = 0;
                }
            
        }

        public void OnItemSelected(global::Android.Widget.AdapterView parent, View view, int position, long id)
        {
            if (states.Any())
            {
                var stateId = states[position].Id;
                selectedProductSpecialLabels = productSpecialLabels.Where(s => s.StateId == stateId).ToList();
                infoAdapter.ProductSpecialLabels = selectedProductSpecialLabels;
                infoAdapter.NotifyDataSetChanged();
            }
        }
        public void OnNothingSelected(global::Android.Widget.AdapterView parent)
        { }
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            InfoItemHolder holder = null;
            LayoutInflater inflater = LayoutInflater.From(parent.Context);
            View view = inflater.Inflate(Norritor.PPM.Mobile.Android.Resource.Layout.product_detail_item, parent, false);
            holder = new InfoItemHolder(view, this);

            return holder;
        }

        public class InfoItemHolder : RecyclerView.ViewHolder
        {
            public TextView ParentTextView { get; private set; }
            public ImageView ArrrowImageView { get; private set; }
            public global::AndroidX.RecyclerView.Widget.RecyclerView ProductDetailRecyclerView { get; private set; }
            public FrameLayout SelectStateParentLayout { get; private set; }
            public global::AndroidX.AppCompat.Widget.AppCompatSpinner SelectStateSpinner { get; private set; }
            public InfoItemHolder(View view, InfoItemAdapter infoItemAdapter) : base(view)
            {
                ParentTextView = view.FindViewById<TextView>(Resource.Id.parentTextView);
                ArrrowImageView = view.FindViewById<ImageView>(Resource.Id.arrowImageView);
                ProductDetailRecyclerView = view.FindViewById<global::AndroidX.RecyclerView.Widget.RecyclerView>(Resource.Id.productInfoRecyclerView);
                SelectStateParentLayout = view.FindViewById<global::Android.Widget.FrameLayout>(Resource.Id.select_state);
                SelectStateSpinner = view.FindViewById<global::AndroidX.AppCompat.Widget.AppCompatSpinner>(Resource.Id.stateSpinner);
                view.Click += (a, ab) =>
                {

                    if (AdapterPosition == infoItemAdapter.MOpenPosition)
                    {
                        if (!(infoItemAdapter.MOpenPosition == -1))
                        {
                            infoItemAdapter.VisibilityStatusList[infoItemAdapter.MOpenPosition] = false;
                        }
                        infoItemAdapter.MOpenPosition = -1;
                        infoItemAdapter.NotifyDataSetChanged();
                    }
                    else
                    {
                        
                         if(!(infoItemAdapter.MOpenPosition == -1)){
                            infoItemAdapter.VisibilityStatusList[infoItemAdapter.MOpenPosition] = false;
                         }
                        infoItemAdapter.MOpenPosition = AdapterPosition;
                        infoItemAdapter.VisibilityStatusList[AdapterPosition] = true;
                        infoItemAdapter.NotifyDataSetChanged();

                    }
                };
            }

            public void SetAdapter(Context context, InfoItemAdapter infoItemAdapter)
            {
                if (infoItemAdapter.ItemType == InfoItemAdapter.TypeProduct)
                {
                    infoItemAdapter.infoAdapter = new InfoItemChildAdapter()
                    {
                        ApprovedMarketsList = infoItemAdapter.ApprovedMarketsList,
                        ApprovedStatesList = infoItemAdapter.ApprovedStatesList,
                        LabelPestsList = infoItemAdapter.LabelPestsList,
                        ProductSpecialLabels = 
                            FeatureService.Instance.IsSpecialLabelsForNA() ?
                                infoItemAdapter.selectedProductSpecialLabels :
                                infoItemAdapter.productSpecialLabels,
                        AdditionalDocuments  = infoItemAdapter.AdditionalDocuments
                    };
                    infoItemAdapter.infoAdapter.GroupPosition = AdapterPosition;
                    infoItemAdapter.infoAdapter.ItemClick -= infoItemAdapter.ItemClick;
                    infoItemAdapter.infoAdapter.ItemClick += infoItemAdapter.ItemClick;
                }
                else
                {
                    var key = infoItemAdapter.outDoorProtocolDistionary.Keys.ElementAt(AdapterPosition);
                    infoItemAdapter.infoAdapter = new InfoItemChildAdapter()
                    {
                        ViewType = 4,
                        SecureChoiceDetailsList = infoItemAdapter.outDoorProtocolDistionary.GetValueOrDefault(key)
                    };
                }

                var linearLayoutManager =
                    new global::AndroidX.RecyclerView.Widget.LinearLayoutManager(context);
                ProductDetailRecyclerView.SetLayoutManager(linearLayoutManager);
                ProductDetailRecyclerView.SetAdapter(infoItemAdapter.infoAdapter);
                ProductDetailRecyclerView.Post(() => { ProductDetailRecyclerView.SmoothScrollToPosition(0); });
            }
          
           

        }


    }

}
