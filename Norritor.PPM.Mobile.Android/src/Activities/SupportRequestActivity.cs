/*
 * Shows the user's support requests in an expandable list, with one group per request and at most
 * one group open at a time. Requests are loaded from SupportService on background tasks, and the
 * results are handed to the adapter on the UI thread. SetData runs on every resume. It fetches
 * either the single request named by the Id extra of a SupportResponse notification intent or the
 * whole list, then NotFoundText shows or hides the empty message. An intent carrying uniqueid
 * opens a delete confirmation that deletes the request, syncs the deletion, and on success clears
 * the intent and reloads. The notification and deeplink flags also choose what the back button
 * does.
 */
using Android.OS;
using Android.Widget;
using Norritor.PPM.Mobile.Android.Adapters;
using Norritor.PPM.Mobile.Android.Utilities;
using Norritor.PPM.Mobile.Shared.Service;
using System;
using System.Threading.Tasks;
using AndroidX.RecyclerView.Widget;
using Norritor.PPM.Mobile.Shared.Models;
using System.Collections.Generic;
using Android.Util;
using Android.Content;
using Android.Content.PM;
using Firebase.Analytics;
using Android.App;
using Android.Views;

namespace Norritor.PPM.Mobile.Android.Activities
{

    [Activity(Label = "SupportRequestActivity",ScreenOrientation = ScreenOrientation.Portrait)]
    public class SupportRequestActivity : BaseActivity
    {
        /// <summary>
        /// Used only as the log tag when SetData logs each intent extra.
        /// </summary>
        private static readonly string TAG = "SupportRequestActivity";
        private ExpandableListView supportExpandableList;
        private SupportRequestAdapter SupportRequestAdapter;
        private Button needSupportBtn;
        /// <summary>
        /// Set in SetData from a SupportResponse intent and never cleared in this class, so
        /// OnBackPressed still sees them after the list has reloaded.
        /// </summary>
        private bool IsFromDeeplink = false;
        private bool IsFromNotifList = false;
        private bool IsDelete = false;
        /// <summary>
        /// Position of the last expanded group, starting at -1; the GroupExpand handler uses it to
        /// collapse that group when another one opens.
        /// </summary>
        private int previousGroup = -1;
        /// <summary>
        /// This field is replaced rather than cleared on each load, so every load hands the new
        /// reference to the adapter; NotFoundText counts this field, so it must run after the
        /// replacement.
        /// </summary>
        private List<SupportRequestForm> SupportRequestList = new List<SupportRequestForm>(); 
        private TextView noRequestFound;
        public ImageView EditButton;
        private string ScreenName = "Support Request Screen";
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.supporte_request);
            InitToolbar();
            SetTitle(TranslationService.Instance.GetByKey("account.supportRequest.text"));
            InitViews();
            // InitViews must come first because SetExpandableList uses the list view that
            // InitViews looks up.
            SetExpandableList();

            //Firebase Analytics
            SetScreenNameAnalytics(this, ScreenName);

            // Only OnCreate checks the uniqueid extra, so the delete prompt appears once per
            // launch and not on later resumes.
            if (this.Intent.HasExtra("uniqueid"))
            {
                string unique = this.Intent.GetStringExtra("uniqueid");
                global::Android.App.AlertDialog.Builder builder = new global::Android.App.AlertDialog.Builder(this);
                global::Android.App.AlertDialog dialog = builder.Create();
                dialog.SetMessage(TranslationService.Instance.GetByKey("assurance.supportrequestformdeleteconfirm"));
                dialog.SetButton(TranslationService.Instance.GetByKey("alert.ok"), (c, ev) =>
                {
                    RunOnUiThread(ShowProgress);
                    // The request is deleted through the service first; the background task below
                    // then waits for SyncDeleteSupportRequest, blocking only that worker thread
                    // and not the UI.
                    SupportService.Instance.DeleteSupportRequest(unique);
                    new Task(() =>
                    {
                        var task = SupportService.Instance.SyncDeleteSupportRequest();
                        task.Wait();
                        if (task.Result)
                        {
                            RunOnUiThread(() =>
                            {
                                // Clearing the intent makes SetData skip the notification branch,
                                // so the full list is fetched again without the deleted request,
                                // on this call and on later resumes.
                                Intent = null;
                                SetData();
                            });
                        }
                    }).Start();
                });
                dialog.SetButton2(TranslationService.Instance.GetByKey("alert.cancel"), (c, ev) =>
                {
                }); 
                dialog.Show();
            }

            // The banner flag is reset after it is logged, so one banner tap produces only one
            // analytics event.
            bool isFromBanner = SharedPreferenceUtils.ReadBoolean(ApplicationContext, "isBannerNotification");

            if (Intent != null && isFromBanner)
            {
                //firebase analytics param
                var analyticsTap = new Bundle();
                analyticsTap.PutString("screen_name", this.ScreenName);
                FirebaseAnalytics.GetInstance(this).LogEvent("UserBannerNotification_Android", analyticsTap);

                SharedPreferenceUtils.WriteBoolean(ApplicationContext, "isBannerNotification", false);
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Exceptions from SetData are swallowed here, including a non-numeric Id extra that
            // makes int.Parse throw; the same call from the delete callback has no such catch.
            try
            {
                SetData();
            }
            catch (Exception)
            {
            }
        }

        private void InitViews()
        {
            supportExpandableList = FindViewById<ExpandableListView>(Resource.Id.supportExpandableList);
            needSupportBtn = FindViewById<Button>(Resource.Id.needSupportBtn);
            needSupportBtn.Text = TranslationService.Instance.GetByKey("support.needsupport");
            needSupportBtn.Click += NeedSupportClick;
            noRequestFound = FindViewById<TextView>(Resource.Id.noRequestFound);
            noRequestFound.Text = TranslationService.Instance.GetByKey("account.data.notfound");
            needSupportBtn.Text = TranslationService.Instance.GetByKey("support.needsupport");
            EditButton = FindViewById<ImageView>(Resource.Id.EditButton);
        }

        private void SetExpandableList()
        {
            LinearLayoutManager layoutManager = new LinearLayoutManager(this);
            supportExpandableList.NestedScrollingEnabled = false;
            SupportRequestAdapter = new SupportRequestAdapter(this,SupportRequestList);
            SupportRequestAdapter.SupportRequestList = SupportRequestList;
            supportExpandableList.SetAdapter(SupportRequestAdapter);

            // Keeps one group expanded at a time: with group 1 open, expanding group 3 collapses 1
            // and records 3 in previousGroup.
            supportExpandableList.GroupExpand += delegate (object sender, ExpandableListView.GroupExpandEventArgs e)
            {
                if (e.GroupPosition != previousGroup)
                    supportExpandableList.CollapseGroup(previousGroup);
                previousGroup = e.GroupPosition;
            };
        }

        private void SetData()
        {
            int supportId = -1;
            if (Intent != null)
            {
                // A missing extra gives -1, which is cast to the enum and does not match
                // SupportResponse, so the code falls through to the full-list fetch below.
                var notificationId = (AppConstants.NotificationTypeId)(Intent.GetIntExtra("NotificationTypeId", -1));

                Log.Debug("NotificationType", "Value: " + notificationId.ToString());
                if (notificationId == AppConstants.NotificationTypeId.SupportResponse)
                {
                    string parentId = "-1";
                    // Every extra is logged, but only the one under the key Id is kept as the
                    // request id; if that key is absent, parentId stays "-1".
                    foreach (string key in Intent.Extras.KeySet())
                    {
                        if (key != null)
                        {
                            if (key == "Id")
                            {
                                parentId = Intent.Extras.GetString(key);
                            }
                            string value = Intent.Extras.GetString(key);
                            Log.Debug(TAG, "Key: {0} Value: {1}", key, value);
                        }
                    }
                    IsFromNotifList = Intent.GetBooleanExtra("is_notification_list", false);
                    IsFromDeeplink = Intent.GetBooleanExtra("is_from_deeplink", false);
                    // With no network this returns before either fetch, including the full-list
                    // fetch further down.
                    if (!IsNetworkAvailable(this))
                    {
                        HideProgress();
                        OnNoInternet();
                        return;
                    }
                    if (parentId != null)
                    {
                        // An Id of "42" gives supportId 42 and a single-request fetch, while "-1"
                        // leaves supportId at -1 so the full list is fetched instead.
                        supportId = int.Parse(parentId);
                        // The list is emptied before the fetch, so if the service returns null the
                        // empty message is shown.
                        SupportRequestList = new List<SupportRequestForm>();
                        if (supportId != -1)
                        {
                            ShowProgress();
                            new Task(() =>
                            {
                                var supportOnDemand = SupportService.Instance.GetOnDemandSupportResponse(supportId);
                                RunOnUiThread(() =>
                                {
                                    if (supportOnDemand != null)
                                    {
                                        SupportRequestList.Add(supportOnDemand);
                                        SupportRequestAdapter.SupportRequestList = SupportRequestList;
                                        SupportRequestAdapter.NotifyDataSetChanged();
                                    }
                                    NotFoundText();
                                    HideProgress();
                                });
                            }).Start();
                        }
                    }

                }
            }
            // The full list is fetched only when neither flag was set and no single request is being
            // fetched. Both flags keep their value across later resumes, so opening from a
            // notification keeps the screen on the single request.
            if (IsFromDeeplink == false && IsFromNotifList == false && supportId == -1)
            {
                ShowProgress();
                new Task(() =>
                {
                    // The field is assigned on the worker thread, but the adapter and the empty
                    // message are updated only inside RunOnUiThread.
                    SupportRequestList = SupportService.Instance.GetSupportRequests();

                    IsDelete = true;
                    RunOnUiThread(() =>
                    {
                        SupportRequestAdapter.SupportRequestList = SupportRequestList;
                        SupportRequestAdapter.NotifyDataSetChanged();
                        NotFoundText();
                        HideProgress();
                    });
                }).Start();
            }
        }

        /// <summary>
        /// Called after every load, including a failed single-request fetch, so the message
        /// reflects the current list instance.
        /// </summary>
        private void NotFoundText()
        {
            if (this.SupportRequestList.Count == 0)
            {
                noRequestFound.Visibility = ViewStates.Visible;
            }
            else
            {
                noRequestFound.Visibility = ViewStates.Gone;
            }
        }

        private void NeedSupportClick(object objext, EventArgs eventArgs)
        {
            // The extra tells SupportActivity that it was opened from the need-support button on
            // this screen.
            Intent intent = new Intent(this, typeof(SupportActivity));
            intent.PutExtra("is_need_your_support",true);
            this.StartActivity(intent);
        }

        public override void OnBackPressed()
        {
            // The base handling runs first; the flags then decide the rest: from the notification
            // list the activity finishes, and from a deeplink HomeActivity is started with
            // ClearTop so that HomeActivity instance is brought to the top of the back stack.
            base.OnBackPressed();
            if(IsFromNotifList)
            {
                this.Finish();
            }
            else if(IsFromDeeplink)
            {
                Intent intent = new Intent(this, typeof(HomeActivity));
                intent.AddFlags(ActivityFlags.ClearTop);
                this.StartActivity(intent);
            }
           
        }
    }
}
