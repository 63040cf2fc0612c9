/*
 * Shows the stored treatment reports in a RecyclerView and lets the user edit, delete or open each
 * one. SetData reloads the list from TreatmentService and shows either the list or a no-reports
 * message. Item clicks are handled on a background task that chooses an action from the id of the
 * tapped view. Edit returns through OnActivityResult and delete goes through a confirmation
 * dialog, and both reload the list afterwards.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;

using Norritor.PPM.Mobile.Android.Adapters;
using Norritor.PPM.Mobile.Android.Utilities;
using Norritor.PPM.Mobile.Shared.Models;
using Norritor.PPM.Mobile.Shared.Service;

namespace Norritor.PPM.Mobile.Android.Activities
{
    [Activity(Label = "TreatmentReportsActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class TreatmentReportsListActivity : BaseActivity
    {
        /// <summary>
        /// Replaced by SetData and indexed by click position, so it must stay in the same order as
        /// the rows the adapter shows.
        /// </summary>
        List<TreatmentReport> TreatmentReports = new List<TreatmentReport>();
        private TreatmentReportsListAdapter mReportsListAdapter;
       
        private AndroidX.RecyclerView.Widget.RecyclerView mProductRecyclerView;
        private Google.Android.Material.BottomNavigation.BottomNavigationView bottomNavigation;
        private string ScreenName = "Treatment Report List Screen";
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.treatmentReports);
            
            InitToolbar();
            SetTitle(TranslationService.Instance.GetByKey("account.treatmentReports"));



            mReportsListAdapter = new TreatmentReportsListAdapter();
            var layoutManager = new AndroidX.RecyclerView.Widget.LinearLayoutManager(this);

            mProductRecyclerView = FindViewById<AndroidX.RecyclerView.Widget.RecyclerView>(Resource.Id.productsRecyclerView);
            mProductRecyclerView.SetLayoutManager(layoutManager);
            // Every tap on a row or on one of its icons reaches OnListItemClick with the row
            // position and the tapped view.
            mReportsListAdapter.ItemClick += OnListItemClick;
            mProductRecyclerView.SetAdapter(mReportsListAdapter);
            SetData();

            SetScreenNameAnalytics(this, ScreenName);
        }

        /// <summary>
        /// View changes go through RunOnUiThread, which runs at once when already on the UI thread.
        /// For example, an empty list hides the RecyclerView and shows the translated message in
        /// filterText.
        /// </summary>
        private void SetData()
        {
            TreatmentReports = TreatmentService.Instance.GetTreatmentReports();
            if (TreatmentReports.Count == 0)
            {
                RunOnUiThread(() =>
                {

                    FindViewById<TextView>(Resource.Id.filterText).Text = TranslationService.Instance.GetByKey("account.noReportsFound");
                    FindViewById<TextView>(Resource.Id.filterText).Visibility = ViewStates.Visible;
                    mProductRecyclerView.Visibility = ViewStates.Gone;
                });
            }
            else
            {
                RunOnUiThread(() =>
                {
                    FindViewById<TextView>(Resource.Id.filterText).Visibility = ViewStates.Gone;
                    mProductRecyclerView.Visibility = ViewStates.Visible;
                    // The adapter gets the same list this class indexes by position, so rows and
                    // click positions match.
                    mReportsListAdapter.Reports = TreatmentReports;
                    mReportsListAdapter.NotifyDataSetChanged();
                });
            }
        }
        public void OnListItemClick(object obj, TreatmentReportClickEventArgs eventArgs)
        {
            // The handler runs on a new task, so every view change and the dialog are posted back
            // with RunOnUiThread.
            new Task(() =>
            {
                this.RunOnUiThread(ShowProgress);
                // The tapped view's id picks the action: the edit icon, the delete icon, or any
                // other part of the row, which opens the report view.
                if (eventArgs.View.Id == Resource.Id.edit_iconview)
                {
                    this.RunOnUiThread(HideProgress);
                    Intent intent = new Intent(this, typeof(TreatmentReportActivity));
                    intent.PutExtra("unique_id", TreatmentReports[eventArgs.Position].UniqueId);
                    // Request code 111 is not checked on return; OnActivityResult reloads the list
                    // for any Ok result.
                    this.StartActivityForResult(intent, 111);
                }
                else if (eventArgs.View.Id == Resource.Id.delete_iconview)
                {
                    this.RunOnUiThread(() =>
                    {
                        this.RunOnUiThread(HideProgress);
                        // The dialog is built inside RunOnUiThread because Android dialogs must be
                        // created on the UI thread, not on the task.
                        AlertDialog.Builder dialog = new AlertDialog.Builder(this);
                        AlertDialog alert = dialog.Create();
                        alert.SetMessage(TranslationService.Instance.GetByKey("assurance.treatmentdeleteconfirm"));
                        alert.SetButton(TranslationService.Instance.GetByKey("alert.ok"), (c, ev) =>
                        {
                            this.RunOnUiThread(ShowProgress);
                            // Uses the position captured at tap time; the list is reloaded right
                            // after the delete, so later taps index into the new data.
                            TreatmentService.Instance.DeleteTreatment(TreatmentReports[eventArgs.Position].UniqueId);
                            SetData();
                            this.RunOnUiThread(HideProgress);
                            new Task(() =>
                            {
                            }).Start();
                        });
                        // Cancel only dismisses the dialog.
                        alert.SetButton2(TranslationService.Instance.GetByKey("alert.cancel"), (c, ev) =>
                        {

                        });

                        alert.Show();
                    });
                }
                else
                {
                    this.RunOnUiThread(HideProgress);
                    // Started without asking for a result, so viewing a report does not reload the
                    // list.
                    Intent intent = new Intent(this, typeof(TreatmentReportWebViewActivity));
                    intent.PutExtra("unique_id", TreatmentReports[eventArgs.Position].UniqueId);
                    this.StartActivity(intent);
                }
            }).Start();

        }
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // Any Ok result reloads the list, including the one TreatmentReportActivity returns
            // for request 111.
            if (resultCode == Result.Ok)
            {
                SetData();
            }
        }

    }


}
