/*
 * Shows a list of filters in a RecyclerView, or a translated "no filters" message when the list is
 * empty, and records each tap on a filter as a selection change. The host sets Filters before the
 * view is created. InitViews hands that list to a FiltersListAdapter, and NotifyDataSetChanged
 * pushes a replaced list to the adapter later. Each click updates the tapped Filter and asks the
 * host activity to recheck whether any filter is selected.
 */
using Android.OS;
using AndroidX.RecyclerView.Widget;
using System.Collections.Generic;
using Norritor.PPM.Mobile.Android.Activities;
using Norritor.PPM.Mobile.Android.Adapters;
using Norritor.PPM.Mobile.Shared.Models;
using Norritor.PPM.Mobile.Shared.Service;
using Android.Views;
using Android.Widget;
using Norritor.PPM.Mobile.Android.Fragments;

namespace Norritor.PPM.Mobile.Android.Fragments
{
	public class FiltersFragment : BaseFragment
	{
		RecyclerView mProductFiltersRecyclerView;
		TextView mFilterNotFoundTv;
		FiltersListAdapter mFiltersAdapter;
		public List<Filter> filterItems;
		int itemType;
		public List<Filter> Filters {

			get { return filterItems; }
			set { filterItems = value; }
		}
		
		public int ItemType
		{
			get { return itemType; }
			set { itemType = value; }
		}
		

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{

			var view = inflater.Inflate(Resource.Layout.filter_layout, container, false);

			InitViews(view);

			return view;
		}

		void InitViews(View view)
		{

			mProductFiltersRecyclerView = view.FindViewById<RecyclerView>(Resource.Id.productFilterRecyclerView);

			mFilterNotFoundTv = view.FindViewById<TextView>(Resource.Id.filtersNotFoundTv);
			mFilterNotFoundTv.Text = TranslationService.Instance.GetByKey("products.noFiltersAvailable");

			mFiltersAdapter = new FiltersListAdapter();
			// Filters must be set before the view is created, because CheckFilterStatus reads
			// Filters.Count right after this.
			mFiltersAdapter.Filters = Filters;
			mFiltersAdapter.ItemClick += OnListItemClick;

			mProductFiltersRecyclerView.SetLayoutManager(new LinearLayoutManager(Activity));
			mProductFiltersRecyclerView.SetAdapter(mFiltersAdapter);

			CheckFilterStatus();
		}


		public void NotifyDataSetChanged()
		{
			// Does nothing until OnCreateView has built the adapter. The list is reassigned so
			// that a new list object reaches the adapter, not just changes made to the old one.
			if (mFiltersAdapter != null) {
				mFiltersAdapter.Filters = Filters;
				CheckFilterStatus();
				mFiltersAdapter.NotifyDataSetChanged();
			}
		}

		void CheckFilterStatus()
		{
			if (Filters.Count == 0) {
				mFilterNotFoundTv.Visibility = ViewStates.Visible;
				mProductFiltersRecyclerView.Visibility = ViewStates.Gone;
			} else {
				mFilterNotFoundTv.Visibility = ViewStates.Gone;
				mProductFiltersRecyclerView.Visibility = ViewStates.Visible;
			}
		}

		public void OnListItemClick(object obj, FiltersListAdapterClickEventArgs eventArgs)
		{
            // The two flags always end up opposite: a CheckStatus of true gives IsSelected false
            // and IsDeSelected true.
            Filters[eventArgs.Position].IsSelected = !eventArgs.CheckStatus;
            Filters[eventArgs.Position].IsDeSelected = eventArgs.CheckStatus;
            // Any host that is not a ProductsFilterActivity is treated as a PestFilterActivity.
            if(Activity is ProductsFilterActivity)
            {
                (Activity as ProductsFilterActivity).checkAnyFiltersIsSeleted();
            } else
            {
                (Activity as PestFilterActivity).CheckAnyFiltersIsSeleted();
            }

		}

    }
}
