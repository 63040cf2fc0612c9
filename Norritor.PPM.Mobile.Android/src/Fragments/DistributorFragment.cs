/*
 * Lists distributors supplied by the code that creates this fragment, and lets the user call,
 * email or open the website of one by tapping a link in its row. The list must be assigned through
 * MDistributorsList before the view is created, because InitViews hands it to SearchResultsAdapter
 * and reads its Count. Tapping a link raises the adapter's ItemClick. OnLinkClick maps the
 * reported position and link type back to a Distributor and starts the matching action.
 */
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Norritor.PPM.Mobile.Android.Activities;
using Norritor.PPM.Mobile.Android.Adapters;
using Norritor.PPM.Mobile.Android.Utilities;
using Norritor.PPM.Mobile.Shared.Models;
using Norritor.PPM.Mobile.Shared.Service;

namespace Norritor.PPM.Mobile.Android.Fragments
{
    public class DistributorFragment : BaseFragment
    {
        private RecyclerView mDistribitionRecyclerView;
        SearchResultsAdapter mSearchResultsAdapter;
        List<Distributor> mDistributorsList;
        /// <summary>
        /// Must be set before OnCreateView runs. A null list makes InitViews throw when it reads
        /// Count.
        /// </summary>
        public List<Distributor> MDistributorsList { get => mDistributorsList; set => mDistributorsList = value; }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.PPM_distribution_fragment, container, false);
            InitViews(view);
            return view;
        }

        private void InitViews(View view)
        {
            mDistribitionRecyclerView = view.FindViewById<RecyclerView>(Resource.Id.distribution_recycler_view);
            // Header and empty-state texts come from TranslationService rather than from layout
            // strings.
            view.FindViewById<TextView>(Resource.Id.distributorHeader).Text = TranslationService.Instance.GetByKey("support.distributorHeader");
            view.FindViewById<TextView>(Resource.Id.noDistributorsFound).Text = TranslationService.Instance.GetByKey("support.noDistributorsFound");

            mSearchResultsAdapter = new SearchResultsAdapter() { ItemType = SearchResultsAdapter.TypeDistributor, MDistributorsList = this.mDistributorsList };
            this.mSearchResultsAdapter.ItemClick += OnLinkClick;
            mDistribitionRecyclerView.SetLayoutManager(new LinearLayoutManager(Activity));
            this.mDistribitionRecyclerView.SetAdapter(mSearchResultsAdapter);
            // With no distributors, the recycler view is removed from layout and the translated
            // empty-state text is shown. Otherwise the layout's default visibility is kept.
            if (mDistributorsList.Count == 0)
            {
                view.FindViewById<TextView>(Resource.Id.noDistributorsFound).Visibility = ViewStates.Visible;
                this.mDistribitionRecyclerView.Visibility = ViewStates.Gone;
            }

            // Turns off nested scrolling, so the list does not scroll on its own and movement is
            // left to any scrolling parent.
            mDistribitionRecyclerView.NestedScrollingEnabled = false;
        }

        void OnLinkClick(object obj, SearchResultsAdapterClickEventArgs args)
        {
            int position = args.Position;
            // The position indexes mDistributorsList, the same list that was given to the adapter.
            Distributor dist = mDistributorsList[position];

            switch (args.Link)
            {
                case UITextViewLinkType.TELEPHONE:
                    string mobileNumberToCall = dist.Phone;


                    // The cast means the fragment must be hosted by a BaseActivity, which AppUtils
                    // receives to place the call.
                    AppUtils.MakePhoneCall((BaseActivity)Activity, mobileNumberToCall);

                    break;
                case UITextViewLinkType.EMAIL:
                    AppUtils.SendMail((BaseActivity)Activity, dist.Email);
                    break;
                // Link values 1 and 2 both open the distributor's website.
                case 1:
                case 2:
                    try
                    {
                        string url = args.Link == 1 ? dist.Website : dist.Website;
                        if (!url.StartsWith("http://") && !url.StartsWith("https://"))
                        {
                            url = "http://" + url;
                        }
                        var uri = global::Android.Net.Uri.Parse(url);
                        var intent = new Intent(Intent.ActionView, uri);
                        StartActivity(intent);
                    }
                    catch (System.Exception)
                    {
                        Toast.MakeText(this.Context, "Unable to perform this action", ToastLength.Short).Show();
                    }
                    break;
            }
        }
    }

}
