/*
 * Lists the documents the user has downloaded, as stored by DocumentService, and lets the user
 * open one or email its local file. With no downloads it shows a translated empty-state message
 * and hides the list. Otherwise it binds a UserDownloadsListAdapter, and the item and email-icon
 * events it raises are handled here by position into the same list.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Microsoft.AppCenter.Analytics;
using Newtonsoft.Json;
using Norritor.PPM.Mobile.Android.Adapters;
using Norritor.PPM.Mobile.Android.Utilities;
using Norritor.PPM.Mobile.Shared;
using Norritor.PPM.Mobile.Shared.Models;
using Norritor.PPM.Mobile.Shared.Service;
using Debug = System.Diagnostics.Debug;

namespace Norritor.PPM.Mobile.Android.Activities
{
    [Activity(Label = "PDFDownloadsActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class UserDownloadsActivity : BaseActivity
    {
        /// <summary>
        /// Loaded once in OnCreate. The adapter gets this same list and click positions index into
        /// it, so the two must stay in step.
        /// </summary>
        private List<UserDownload> UserDownloads = new List<UserDownload>();
        private string ScreenName = "User Downloads Screen";
        string emailSubject = string.Empty;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.PdfDownloads);
            InitToolbar();
            SetTitle(TranslationService.Instance.GetByKey("account.myDownloads"));
            UserDownloads = DocumentService.Instance.GetUserDownloads();
            if (UserDownloads.Count == 0)
            {
                FindViewById<TextView>(Resource.Id.noPDFsTextView).Text =
                    TranslationService.Instance.GetByKey("account.noDownloads");
                FindViewById<TextView>(Resource.Id.noPDFsTextView).Visibility = ViewStates.Visible;
                FindViewById<RecyclerView>(Resource.Id.PDFsListView).Visibility = ViewStates.Gone;
            }
            else
            {
                FindViewById<TextView>(Resource.Id.noPDFsTextView).Visibility = ViewStates.Gone;
                UserDownloadsListAdapter mPDFListAdapter = new UserDownloadsListAdapter(UserDownloads);
                LinearLayoutManager mPDFListLayoutManager = new LinearLayoutManager(this);
                RecyclerView mPDFListcView = FindViewById<RecyclerView>(Resource.Id.PDFsListView);
                mPDFListcView.SetLayoutManager(mPDFListLayoutManager);
                mPDFListAdapter.ItemClick += OnListItemClick;
                mPDFListAdapter.EmailIconClick += OnEmailIconClick;
                mPDFListcView.SetAdapter(mPDFListAdapter);
                
            }
            SetScreenNameAnalytics(this, ScreenName);
        }

        public void OnListItemClick(object obj, PDFListAdapterClickEventArgs eventArgs)
        {
            // The local FilePath goes under "PDFUrl" and FileOnlinePath under "product_path". The
            // title passed as "productName" is the translated downloads heading, not a product
            // name.
            UserDownload tmpUserDownload = UserDownloads[eventArgs.Position];
            Intent intent = new Intent(this, typeof(PDFLibraryActivity));
            intent.PutExtra("productName", TranslationService.Instance.GetByKey("account.myDownloads"));
            intent.PutExtra("PDFUrl",tmpUserDownload.FilePath);
            intent.PutExtra("PDFName", tmpUserDownload.FileName);
            intent.PutExtra("product_path", tmpUserDownload.FileOnlinePath);
            intent.PutExtra("ProductId", tmpUserDownload.Id);
            intent.PutExtra("document_type", tmpUserDownload.Type); 
            StartActivity(intent);
        }

        public void OnEmailIconClick(object obj, PDFListAdapterClickEventArgs eventArgs)
        {
            // An entry can be listed while its file is gone, so the file is checked before
            // mailing. The subject is just the stored file name.
            if (System.IO.File.Exists(UserDownloads[eventArgs.Position].FilePath))
            {
                emailSubject = UserDownloads[eventArgs.Position].FileName;
                AppUtils.SendMail(this, new Java.IO.File(UserDownloads[eventArgs.Position].FilePath), emailSubject);
            }
            else
            {
                ShowAlertDailog(TranslationService.Instance.GetByKey("alert.downloadAttachmentBeforeEmail"));
            }
        }
    }
}
