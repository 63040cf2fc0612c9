/*
 * Lets the user pick a product from a spinner and shows that product's label information in a
 * child LabelInfoRecyclerFragment placed in the fragment_label_content container. InitViews loads
 * all products once and fills the spinner with their names in the same order, so a spinner
 * position indexes productsList directly. Each selection runs LoadData. LoadData fetches the
 * product's label, approved states, special labels and favourite status from ProductService,
 * copies them into this fragment's properties and then onto the child fragment. The child is added
 * with a fragment transaction on the first selection and told to reload on every later one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.CardView.Widget;
using AndroidX.Fragment.App;
using Norritor.PPM.Mobile.Android.Model;
using Norritor.PPM.Mobile.Shared.Models;
using Norritor.PPM.Mobile.Shared.Service;

namespace Norritor.PPM.Mobile.Android.Fragments
{
    /// <summary>
    /// Registers itself as the spinner's selection listener, so the spinner calls OnItemSelected
    /// and OnNothingSelected here.
    /// </summary>
    public class FindLabelFragment : BaseFragment, global::Android.Widget.AdapterView.IOnItemSelectedListener
    {
        /// <summary>
        /// Spinner component to display all available products in PPM
        /// </summary>
        private Spinner mProductSpinner;

        /// <summary>
        /// Spinner adapter component to display all available products in PPM
        /// </summary>
        private ArrayAdapter<string> mProductAdapter;

        /// <summary>
        /// Mandatory instance variable to load label Info fragment container view
        /// </summary>
        LabelInfoRecyclerFragment mLabelInfoRecyclerFragment;

        /// <summary>
        /// Instance variable to store all product names from PPM
        /// </summary>
        List<string> productsStringList = new List<string>();

        /// <summary>
        /// Instance variable to store all products from PPM
        /// </summary>
        List<Product> productsList;

        /// <summary>
        ///  Instance variable to set the flag if fragment is already there or not
        /// </summary>
        bool mIsFragmentLoaded = false;

        /// <summary>
        ///  Instance variable to show the bookmark button
        /// </summary>
        private ImageView mBookMarkImageView;

        /// <summary>
        ///  store the selected product
        /// </summary>
        Product mSelectedProduct = null;

        /// <summary>
        /// LoadData copies these label details from the selected product's label. They start empty
        /// and keep their last loaded values if a later product has no label.
        /// </summary>
        List<ProductAttributes> productAttributes = new List<ProductAttributes>();
        string labelDescription = null;
        List<string> labelApprovedStates = new List<string>();
        List<ProductLabelMarket> labelApprovedMarkets = new List<ProductLabelMarket>();
        List<ProductLabelPest> labelPests = new List<ProductLabelPest>();
        List<ProductAdditionalDocuments> additionalDocuments = new List<ProductAdditionalDocuments>();
        string labelActiveIngredients = null;
        string labelHRAC = null;
        string labelEPA = null;

        List<ProductAttributes> labelSection3Labels = new List<ProductAttributes>();
        List<ProductAttributes> labelSection2eeLabels = new List<ProductAttributes>();
        List<ProductLabelPest> labelLabeledPests = new List<ProductLabelPest>();

        /// <summary>
        /// Key features and benefits come from the Product itself rather than its label, but they
        /// are only updated when a label exists.
        /// </summary>
        List<StringArrayItem> productKeyFeatures = new List<StringArrayItem>();
        List<StringArrayItem> productKeyBenefits = new List<StringArrayItem>();

        /// <summary>
        /// Public wrappers over the fields above. LoadData writes through them before passing the
        /// values on to the child fragment.
        /// </summary>
        public List<ProductAttributes> ProductAttributes { get => productAttributes; set => productAttributes = value; }
        public string LabelDescription { get => labelDescription; set => labelDescription = value; }
        public List<string> LabelApprovedStates { get => labelApprovedStates; set => labelApprovedStates = value; }
        public List<ProductLabelMarket> LabelApprovedMarkets { get => labelApprovedMarkets; set => labelApprovedMarkets = value; }
        public List<ProductLabelPest> LabelPests { get => labelPests; set => labelPests = value; }
        public List<ProductAdditionalDocuments> AdditionalDocuments { get => additionalDocuments; set => additionalDocuments = value; }
        public string LabelActiveIngredients { get => labelActiveIngredients; set => labelActiveIngredients = value; }
        public string LabelHRAC { get => labelHRAC; set => labelHRAC = value; }
        public string LabelEPA { get => labelEPA; set => labelEPA = value; }
        public List<ProductLabelPest> LabelLabeledPests { get => labelLabeledPests; set => labelLabeledPests = value; }
        public List<StringArrayItem> ProductKeyFeatures { get => productKeyFeatures; set => productKeyFeatures = value; }
        public List<StringArrayItem> ProductKeyBenefits { get => productKeyBenefits; set => productKeyBenefits = value; }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {

            View view = inflater.Inflate(Resource.Layout.PPM_findLabel_Screen_Fragment, container, false);
            InitViews(view);
            return view;
        }

        private void InitViews(View view)
        {

            view.FindViewById<TextView>(Resource.Id.select_product_tv).Text = TranslationService.Instance.GetByKey("labels.selectProduct");

            view.FindViewById<TextView>(Resource.Id.read_product_tv).Text = TranslationService.Instance.GetByKey("labels.readProduct");

            // Products are fetched once per view creation. The spinner names and OnItemSelected
            // both depend on this list staying unchanged afterwards.
            productsList = ProductService.Instance.GetAll(false);

            // The field outlives the view, and OnCreateView runs again whenever the view is
            // recreated, so the list is cleared first to avoid duplicate names.
            productsStringList.Clear();
            if (productsList.Count > 0)
            {
                foreach (var product in productsList)
                {
                    productsStringList.Add(product.Name);
                }
            }

            // A fresh child fragment is created with each view and mIsFragmentLoaded is reset. The
            // first selection after that adds the child with a transaction instead of reloading
            // one that was never attached.
            mLabelInfoRecyclerFragment = new LabelInfoRecyclerFragment();
            mIsFragmentLoaded = false;
            mLabelInfoRecyclerFragment.FromFindLabelScreen = true;
            mProductSpinner = view.FindViewById<Spinner>(Resource.Id.product_spinner);
            mProductAdapter = new ArrayAdapter<string>(this.Context, Resource.Layout.spinner_list_item, productsStringList);
            mProductAdapter.SetDropDownViewResource(Resource.Layout.spinner_list_item);
            mProductSpinner.Adapter = mProductAdapter;
            // Android's Spinner also reports its initial selection, so the first product's label
            // is normally loaded as soon as the spinner is laid out.
            mProductSpinner.OnItemSelectedListener = this;
        }

        public void OnItemSelected(global::Android.Widget.AdapterView parent, View view, int position, long id)
        {
            // The positions match because productsStringList was built from productsList in the
            // same order.
            Product selectedProduct = productsList[position];
            LoadData(selectedProduct);
        }

        /// <summary>
        /// Nothing is cleared here, so the last loaded label stays visible.
        /// </summary>
        public void OnNothingSelected(global::Android.Widget.AdapterView parent)
        {

        }

        /// <summary>
        /// Adds mSelectedProduct to, or removes it from, the favourites kept by ProductService. A
        /// product must have been selected first.
        /// </summary>
        public void SetBookMarkEnabled(bool enable)
        {
            
            if (enable)
            {
                ProductService.Instance.AddToFavourites(mSelectedProduct.Id);
            }
            else
            {
                ProductService.Instance.RemoveFromFavourites(mSelectedProduct.Id);
            }
            
        }

        /// <summary>
        /// Inverts the button's current Selected state: a selected button removes the favourite and
        /// an unselected one adds it. The button's own Selected flag is not changed here.
        /// </summary>
        private void OnButonClick(object obj, System.EventArgs args)
        {
            var btn = obj as View;
            SetBookMarkEnabled(!btn.Selected);
        }

        /// <summary>
        /// Load Data for the given product
        /// </summary>
        /// <param name="product"></param>
        private void LoadData(Product product)
        {
            
            // Stored before the null check, so bookmark actions target the latest selection even
            // when that product has no label.
            mSelectedProduct = product;
            if (product != null)
            {
                var productLabel = ProductService.Instance.GetPoductLabelByProductId(product.Id); ;
                // Without a label nothing else is updated, and the child fragment keeps showing
                // the previous product.
                if (productLabel != null)
                {
                    LabelDescription = productLabel.Description;
                    LabelApprovedStates = ProductService.Instance.GetApprovedStateNames(productLabel.Id);
                    LabelApprovedMarkets = productLabel.ApprovedMarkets;
                    LabelPests = productLabel.Pests;
                    AdditionalDocuments = productLabel.AdditionalDocuments;
                    LabelActiveIngredients = productLabel.ActiveIngredient;
                    LabelHRAC = productLabel.Classification;
                    LabelEPA = productLabel.EPA;

                    ProductKeyFeatures = product.KeyFeatureItems;
                    ProductKeyBenefits = product.KeyBenefitsItems;

                    // Special labels are fetched by product id, separately from the label object.
                    var productAdditionalSpecialLabels = ProductService.Instance.GetProductSpecialLabelsByProductID(product.Id);
                    mLabelInfoRecyclerFragment.ProductSpecialLabelsList = productAdditionalSpecialLabels;
                    mLabelInfoRecyclerFragment.Product = product;
                    mLabelInfoRecyclerFragment.ProductLabel = productLabel;
                    
                    mLabelInfoRecyclerFragment.LabelDescription = LabelDescription;
                    mLabelInfoRecyclerFragment.ApprovedStatesList = LabelApprovedStates;
                    mLabelInfoRecyclerFragment.ApprovedMarketsList = LabelApprovedMarkets;
                    mLabelInfoRecyclerFragment.LabelPestsList = LabelPests;
                    mLabelInfoRecyclerFragment.AdditionalDocuments = AdditionalDocuments;
                    mLabelInfoRecyclerFragment.CurrentEpaPdfName = LabelEPA;
                    // On this screen the safety and previous EPA PDF names are empty strings; only
                    // the current EPA name comes from the label.
                    mLabelInfoRecyclerFragment.SafetyLabelPdfName = "";
                    mLabelInfoRecyclerFragment.PreviousEpsPdfName = "";

                    // The EPA value is passed twice: as the PDF name above and as EPA1.
                    mLabelInfoRecyclerFragment.EPA1 = LabelEPA;
                    mLabelInfoRecyclerFragment.ActiveIntegrents = LabelActiveIngredients;
                    mLabelInfoRecyclerFragment.HRAC_FRAC_IRAC_Classification1 = LabelHRAC;

                    // Bookmark state is looked up on every selection by matching product ids in
                    // the current favourites, so it reflects changes made since the last load.
                    var favourites = ProductService.Instance.GetFavourites();
                    var contains = favourites.Any(p => p.Id == product.Id);
                    mLabelInfoRecyclerFragment.ShowBookMark = contains;

                    // The first selection commits a Replace into fragment_label_content. Later
                    // selections reuse the child already added and call ReloadScreen, so it
                    // redraws from the properties just set.
                    if (mIsFragmentLoaded == false)
                    {
                        mIsFragmentLoaded = true;

                        // Uses the hosting activity's SupportFragmentManager, so the container id
                        // is resolved in the activity's view hierarchy.
                        var transaction = Activity.SupportFragmentManager.BeginTransaction();
                        transaction.Replace(Resource.Id.fragment_label_content, mLabelInfoRecyclerFragment);
                        transaction.Commit();
                    }
                    else
                    {
                        mLabelInfoRecyclerFragment.ReloadScreen();
                    }
                }
            }
        }

    }
}
