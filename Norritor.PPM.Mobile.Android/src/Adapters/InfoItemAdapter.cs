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

    /// <summary>
    /// One adapter for two kinds of accordion list. With ItemType TypeProduct the rows are
    /// GroupList's titles; otherwise they are the keys of OutDoorProtocolDistionary. At most one
    /// row is open. VisibilityStatusList holds each row's open flag and must have an entry for
    /// every position.
    /// </summary>
    public class InfoItemAdapter : global::AndroidX.RecyclerView.Widget.RecyclerView.Adapter, global::Android.Widget.AdapterView.IOnItemSelectedListener
    {
        public const int TypeProduct = 2;
        public const int TypePest = 1;

        private global::Android.Content.Context mContext;
        /// <summary>
        /// -1 means no row is open.
        /// </summary>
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

        /// <summary>
        /// Only the list of the current mode has to be set; the other may stay null.
        /// </summary>
        public override int ItemCount => itemType == TypeProduct ? GroupList.Count : outDoorProtocolDistionary.Count;

        public Dictionary<string, List<StringArrayItem>> OutDoorProtocolDistionary { get { return outDoorProtocolDistionary; } set { outDoorProtocolDistionary = value; } }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            InfoItemHolder infoItemHolder = (InfoItemHolder) holder;
            infoItemHolder.ProductDetailRecyclerView.Visibility =
                visibilityStatusList[position]  ? ViewStates.Visible : ViewStates.Gone;
                // Positions follow the dictionary's key enumeration order, and SetAdapter looks up
                // the same order, so the dictionary must not change while the list is shown.
                infoItemHolder.ParentTextView.Text = itemType == TypeProduct ? GroupList[position] :
                    OutDoorProtocolDistionary.Keys.ElementAt(position);
                // The special-labels group is recognised by its translated title, so GroupList
                // must hold exactly the string this key returns.
                if (itemType == TypeProduct && GroupList[position]
                        .Equals(TranslationService.Instance.GetByKey("labels.specialLabels")))
                {
                    if (FeatureService.Instance.IsSpecialLabelsForNA())
                    {
                        if (ProductSpecialLabelsList.Count > 0)
                        {
                            var productStateIDs = ProductSpecialLabelsList.Select(s => s.StateId).ToList();
                            // states is replaced on every bind of this row, and the spinner items
                            // are built from it in the same order. That lets OnItemSelected index
                            // it by spinner position.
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
                // An open row gets a fresh child adapter on every bind, and MOpenPosition follows
                // it.
                if (visibilityStatusList[position])
                {
                    MOpenPosition = position;
                    infoItemHolder.SetAdapter(mContext, this);
                    infoItemHolder.ArrrowImageView.Rotation = 180;
                } else{
                    infoItemHolder.ArrrowImageView.Rotation = 0;
                }
            
        }

        /// <summary>
        /// position is the spinner index into states. The child adapter is the one created by the
        /// last bind of an open row.
        /// </summary>
        public void OnItemSelected(global::Android.Widget.AdapterView parent, View view, int position, long id)
        {
            if (states.Any())
            {
                var stateId = states[position].Id;
                // Filtered by StateId. The child list is swapped and redrawn in place, without
                // rebinding the outer row.
                selectedProductSpecialLabels = productSpecialLabels.Where(s => s.StateId == stateId).ToList();
                infoAdapter.ProductSpecialLabels = selectedProductSpecialLabels;
                infoAdapter.NotifyDataSetChanged();
            }
        }
        public void OnNothingSelected(global::Android.Widget.AdapterView parent)
        { }
        /// <summary>
        /// Every row uses the same layout; viewType is not read.
        /// </summary>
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
                // Tapping the open row closes it; tapping another row closes the open one and
                // opens this one. NotifyDataSetChanged rebinds every row, which builds the new
                // child list.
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
                        // AdapterPosition is read at tap time because this holder is reused for
                        // other positions.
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
                    // With the NA special-labels feature, the child starts with the labels of the
                    // last selected state, which is none before the first selection. Otherwise it
                    // gets all special labels.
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
                    // This copies the subscribers ItemClick has at this moment, so handlers added
                    // later reach the child only after the next bind. The -= keeps a single copy.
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
                // Posted so the scroll runs after the new adapter has been laid out; each opening
                // starts the child list at the top.
                ProductDetailRecyclerView.Post(() => { ProductDetailRecyclerView.SmoothScrollToPosition(0); });
            }
          
           

        }


    }

}
