/*
 * Shows a Secure Choice assurance as one RecyclerView list of introduction items, outdoor
 * protocols, videos and documents, and handles taps on its video and document rows. The host sets
 * AssuranceData before the view is created. InitViews copies its videos, documents and protocols
 * into fields, builds a protocol-name dictionary and hands all of them to a
 * SecureChoiceProductAdapter. A tap arrives with the adapter position and view type, which
 * OnListItemClick converts into an index into the videos or documents list. Document taps then
 * branch to viewing, mailing or downloading, and each of these first requires a non-empty
 * OnlineURL and checks for a local copy at URL.
 */
using Android.OS;
using AndroidX.RecyclerView.Widget;
using System.Collections.Generic;
using Norritor.PPM.Mobile.Android.Activities;
using Norritor.PPM.Mobile.Android.Adapters;
using Norritor.PPM.Mobile.Android.Utilities;
using Norritor.PPM.Mobile.Shared.Models;
using Norritor.PPM.Mobile.Shared.Service;
using Android.Views;
using Android.Content;
using Android.Widget;
using Android.Content.Res;
using Android.Graphics;
using Java.Lang;
using File = System.IO.File;
using Exception = System.Exception;
using Environment = Android.OS.Environment;
using Norritor.PPM.Mobile.Android.Fragments;

namespace Norritor.PPM.Mobile.Android.Fragments
{
	public class SecureChoiceProductSolutionFragment : BaseFragment
	{

		RecyclerView mSecureChoiceRecyclerView;

		SecureChoiceProductAdapter mPestProductAdapter;

		SecureChoiceAssurance Assurance;

		/// <summary>
		/// Rebuilt in InitViews from the protocols, so any value set through the property before
		/// the view exists is replaced.
		/// </summary>
		Dictionary<string, List<StringArrayItem>> outDoorProtocolDistionary;

        List<SecureChoiceAssuranceDocument> documentDetails;

        List<SecureChoiceAssuranceVideo> videos;

        List<SecureChoiceAssuranceProtocol> protocols;

		string emailSubject;

       
		public SecureChoiceAssurance AssuranceData
		{
			get { return Assurance; }
			set { Assurance = value; }
		}

		public  Dictionary<string, List<StringArrayItem>> OutDoorProtocolDistionary
		{
			get { return outDoorProtocolDistionary; }
			set { outDoorProtocolDistionary = value; }
		}

        public  List<SecureChoiceAssuranceVideo> Videos
        {
            get { return videos; }
            set { videos = value; }
        }

        public  List<SecureChoiceAssuranceDocument> Documents
        {
            get { return documentDetails; }
            set { documentDetails = value; }
        }

        public List<SecureChoiceAssuranceProtocol> Protocols
        {
            get { return protocols; }
            set { protocols = value; }
        }

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = inflater.Inflate(Resource.Layout.secure_choice_assurance_layout, container, false);

			InitViews(view);

			return view;
		}

		void InitViews(View view)
		{

			mSecureChoiceRecyclerView = view.FindViewById<RecyclerView>(Resource.Id.secureChoiceListView);
			
            mPestProductAdapter = new SecureChoiceProductAdapter();

            // AssuranceData must be set before this point. These copies are the lists the click
            // handler later indexes into.
            Videos = Assurance.Videos;
            Documents = Assurance.Documents;
            Protocols = Assurance.Protocols;

            outDoorProtocolDistionary = new Dictionary<string, List<StringArrayItem>>();
            // Dictionary.Add throws ArgumentException if two protocols share a name.
            foreach (var entry in protocols)
            {
                string protocolName = entry.Name;
                outDoorProtocolDistionary.Add(protocolName, entry.DescriptionItems);
            }

            mPestProductAdapter.AssuranceData = Assurance;
            mPestProductAdapter.Videos = videos;
            mPestProductAdapter.DocumentDetails = documentDetails;
            mPestProductAdapter.ProtocolsList = protocols;
			mPestProductAdapter.IntroductionList = this.Assurance.IntroductionItems;
			mPestProductAdapter.OutDoorProtocolDistionary = outDoorProtocolDistionary;


			mSecureChoiceRecyclerView.SetLayoutManager(new LinearLayoutManager(Context));
			mSecureChoiceRecyclerView.SetAdapter(mPestProductAdapter);
			// Removing before adding keeps at most one subscription of this handler on the
			// adapter.
			mPestProductAdapter.ItemClick -= OnListItemClick;
			mPestProductAdapter.ItemClick += OnListItemClick;
		}

		public void OnListItemClick(object obj, SecureChoiceProductAdapter.SecureChoiceProductAdapterClickEventArgs args)
		{

			int pos = args.Position;
			int viewType = args.ViewType;

			// One extra row comes before the videos when the protocol dictionary has any entries.
			int count = OutDoorProtocolDistionary.Count > 0 ? 1 : 0;
			int videoPosition;
			int documentPosition;
            switch (viewType)
			{
				// View type 2 is a video row and type 3 a document row; any other type is ignored.
				case 2:
					// The rows before the first video are one row plus the optional protocol row.
					// For example, with protocols (count 1), position 3 gives video index 1.
					videoPosition = pos - (count + 1);
					SecureChoiceAssuranceVideo video = this.videos[videoPosition];
					Intent videosActivity = new Intent(this.Activity, typeof(YouTubeVideosActivity));
					videosActivity.PutExtra("videoDesc", video.Description);
					videosActivity.PutExtra("videoUrl", video.URL);
					videosActivity.PutExtra("productName", video.Title);
					videosActivity.PutExtra("Secure_choice_assurance_id", this.Assurance.SecureChoiceAssuranceId);
					StartActivity(videosActivity);
					break;

				case 3:

					View clickedView = args.View;
					// Documents follow the videos. For example, with protocols and two videos,
					// position 5 gives 5 - 2 - 1 - 1 = 1.
					documentPosition = pos - videos.Count - count - 1;
					SecureChoiceAssuranceDocument documentDetails = this.documentDetails[documentPosition];

					// A document row has three tappable areas, told apart by the id of the clicked
					// view.
					switch (clickedView.Id)
					{
						case Resource.Id.view_llt:
							ViewDocument(documentDetails);
							break;
						case Resource.Id.mail_llt:
							CheckDocumentForMail(documentDetails);
							break;
						case Resource.Id.download_llt:
							DownloadPDF(documentDetails);
							break;
					}
					break;

			}

		}
       

		void ViewDocument(SecureChoiceAssuranceDocument document)
		{
            SecureChoiceAssuranceDocument secureChoiceAssuranceDocument = document;
			if (string.IsNullOrEmpty(secureChoiceAssuranceDocument.OnlineURL))
			{
				((BaseActivity)Activity).ShowAlertDailog(TranslationService.Instance.GetByKey("alert.documentNotAvailbleAlert"));
				return;
			}

			// A local copy at URL opens in PDFLibraryActivity. Otherwise the online address opens
			// in PdfWebViewActivity, with the two paths swapped between PDFUrl and product_path.
			if (DocumentService.Instance.IsFileExists(secureChoiceAssuranceDocument.URL))
			{
                Intent pdfIntent = new Intent(this.Activity, typeof(PDFLibraryActivity));
                pdfIntent.PutExtra("productName", secureChoiceAssuranceDocument.Name);
                pdfIntent.PutExtra("PDFUrl", secureChoiceAssuranceDocument.URL);
                pdfIntent.PutExtra("PDFName", this.AssuranceData.Name);            
                pdfIntent.PutExtra("product_path", secureChoiceAssuranceDocument.OnlineURL);
                pdfIntent.PutExtra("ProductId", secureChoiceAssuranceDocument.SecureChoiceAssuranceDocumentId);
                pdfIntent.PutExtra("document_type", "securechoicedocuments");
				StartActivity(pdfIntent);
			}
			else
			{
				Intent pdfWeb = new Intent(this.Activity, typeof(PdfWebViewActivity));
                pdfWeb.PutExtra("productName", secureChoiceAssuranceDocument.Name);
                pdfWeb.PutExtra("PDFUrl", secureChoiceAssuranceDocument.OnlineURL);
                pdfWeb.PutExtra("product_path", secureChoiceAssuranceDocument.URL);
                pdfWeb.PutExtra("PDFName", this.AssuranceData.Name);
                pdfWeb.PutExtra("ProductId", secureChoiceAssuranceDocument.SecureChoiceAssuranceDocumentId);
                pdfWeb.PutExtra("document_type", "securechoicedocuments");
				StartActivity(pdfWeb);
			}
		}

		void CheckDocumentForMail(SecureChoiceAssuranceDocument document)
		{
			// The subject joins the assurance name and the document name, so assurance "A" and
			// document "B" give "A : B".
			emailSubject = this.AssuranceData.Name + " : " + document.Name;

			if (string.IsNullOrEmpty(document.OnlineURL))
			{
				((BaseActivity)Activity).ShowAlertDailog(TranslationService.Instance.GetByKey("alert.documentNotAvailbleAlert"));
				return;
			}

			// Uses System.IO.File.Exists directly, and only a file already on the device can be
			// attached. Otherwise the user is told to download the document first.
			if (File.Exists(document.URL))
			{
				AppUtils.SendMail((BaseActivity)Activity, new Java.IO.File(document.URL), emailSubject);
			}
			else
			{
				((BaseActivity)Activity).ShowAlertDailog(TranslationService.Instance.GetByKey("alert.downloadAttachmentBeforeEmail"));
			}

		}

		void DownloadPDF(SecureChoiceAssuranceDocument document)
		{
			// The download record names the file after the last segment of the local URL path. It
			// is tagged with the same securechoicedocuments type used when viewing.
			UserDownload userDownload = new UserDownload()
			{
				FileName = System.IO.Path.GetFileName(document.URL),
				Id = document.SecureChoiceAssuranceDocumentId,
				Type = "securechoicedocuments",
				FilePath = document.URL,
				FileOnlinePath = document.OnlineURL
			};

			if (string.IsNullOrEmpty(document.OnlineURL))
			{
				((BaseActivity)Activity).ShowAlertDailog(TranslationService.Instance.GetByKey("alert.documentNotAvailbleAlert"));
				return;
			}

			// An existing local copy stops the download with an alert instead of fetching the file
			// again.
			if (DocumentService.Instance.IsFileExists(document.URL))
			{
				((BaseActivity)Activity).ShowAlertDailog(TranslationService.Instance.GetByKey("alert.documentAlreadyDownloaded"));
				return;
			}

			ShowProgress();

			// RemoveProgressBar is the completion callback, so the progress shown above is hidden
			// on both success and failure.
			DocumentService.Instance.DownLoadFile(document.OnlineURL, document.URL, userDownload, RemoveProgressBar);

		}

		void RemoveProgressBar(bool isSuccess)
		{
			HideProgress();


			// A failed download closes the progress without any message to the user.
			if (isSuccess)
				((BaseActivity)Activity).ShowAlertDailog(TranslationService.Instance.GetByKey("alert.documentDownloadSuccessAlert"));
		}

	}
}
