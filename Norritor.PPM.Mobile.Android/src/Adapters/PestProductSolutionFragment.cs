/*
 * Fragment that inflates its layout and puts an empty PestProductAdapter into a vertical
 * RecyclerView. It subscribes to the adapter's ItemClick. No data is passed to the adapter here.
 * AssuranceData reads and writes the Assurances field.
 */
using System.Collections.Generic;
using Android.OS;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using PdfPrint;
using Norritor.PPM.Mobile.Android.Model;
using Norritor.PPM.Mobile.Shared.Models;
using Norritor.PPM.Mobile.Shared.Service;

namespace Norritor.PPM.Mobile.Android.Adapters
{
    class PestProductSolutionFragment : BaseFragment
    {
        private RecyclerView mSecureChoiceRecyclerView;
        private PestProductAdapter mPestProductAdapter;
        private SecureChoiceAssurance Assurances;
        private Pests pest;
        private List<SecureChoiceAssuranceProduct> productsList;
        private List<StringArrayItem> introductionList;
        private List<SecureChoiceAssuranceDocument> documentDetails;
        private List<SecureChoiceAssuranceVideo> videos;
        private List<SecureChoiceDetails> otherInformationList;
        private Dictionary<string, List<SecureChoiceDetails>> outDoorProtocolDistionary;
        private List<SecureChoiceDetails> secureChoices;



        /// <summary>
        /// Reads and writes the Assurances field directly; OnCreateView and InitViews never read
        /// it.
        /// </summary>
        public SecureChoiceAssurance AssuranceData { get => Assurances; set => Assurances = value; }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // attachToRoot is false because the fragment framework adds the returned view to the
            // container itself.
            var view = inflater.Inflate(Resource.Layout.pestproductsolution_fragment, container, false);
            InitViews(view);
            return view;
        }

        /// <summary>
        /// Must run after the layout is inflated, since it looks up the RecyclerView inside that
        /// view.
        /// </summary>
        private void InitViews(View view)
        {
            mSecureChoiceRecyclerView = view.FindViewById<RecyclerView>(Resource.Id.secureChoiceRecyclerView);
            mPestProductAdapter = new PestProductAdapter();
            // A RecyclerView lays out no rows until it has a layout manager; LinearLayoutManager
            // gives a vertical list.
            mSecureChoiceRecyclerView.SetLayoutManager(new LinearLayoutManager(Context));
            mSecureChoiceRecyclerView.SetAdapter(mPestProductAdapter);
            mPestProductAdapter.ItemClick += OnListItemClick;
        }

        public void OnListItemClick(object obj, PestProductAdapter.PestProductAdapterClickEventArgs args)
        {
        }
    }
}
