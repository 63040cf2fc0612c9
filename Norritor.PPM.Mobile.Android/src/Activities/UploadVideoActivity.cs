/*
 * Lets the user give a picked video a title, description and category, then upload it together
 * with a thumbnail. OnCreate uses the "videoUrl" extra to show the video's duration and a
 * thumbnail. The thumbnail comes from the media store by the "video_id" extra or, failing that,
 * from the video's first frame. The category is picked from a dialog filled by VideosService and
 * kept as the category's Id. Done validates the fields, resolves the video's file path, writes the
 * thumbnail to a file, then uploads on a background task and closes the screen with a result code
 * that tells the caller whether the upload succeeded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Firebase.Analytics;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Media;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using Java.Util.Concurrent;
using Microsoft.AppCenter.Analytics;
using Norritor.PPM.Mobile.Android.Adapters;
using Norritor.PPM.Mobile.Android.Utilities;
using Norritor.PPM.Mobile.Shared;
using AppSession = Norritor.PPM.Mobile.Shared.AppSession;
using Norritor.PPM.Mobile.Shared.Models;
using Norritor.PPM.Mobile.Shared.Service;
using Uri = Android.Net.Uri;


namespace Norritor.PPM.Mobile.Android.Activities
{
    [Activity(Label = "UploadVideoActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class UploadVideoActivity : BaseActivity
    {
        /// <summary>
        /// Refilled on each category tap. CategoryClicked indexes it by the tapped row, so it must
        /// be the same list the dialog was built from.
        /// </summary>
        private List<PPMVideoCategory> videoCategories = new List<PPMVideoCategory>();
        private string ScreenName = "Upload Video Screen";
        public TextView mDone;

        private EditText mVideoTitle;
        private EditText mVideoDescription;
        private TextView categoryType;

        private TextView mVideoDuration;

        /// <summary>
        /// Holds the chosen category's Id, not a list position; -1 is the "none chosen" value that
        /// ValidateFields checks.
        /// </summary>
        private int mCategorySelected = -1;
        private string filePath = "";
        private string videoThumbnailPath = "";
        /// <summary>
        /// Kept so that GetThumbnailPathFromVideoId writes the same image that is displayed.
        /// </summary>
        private Bitmap thumbnailBitmap;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.Video_Upload_Layout);
            InitToolbar();
            SetTitle(TranslationService.Instance.GetByKey("videos.navigationTitle"));
            SetScreenNameAnalytics(this, ScreenName);
            InitViews();

            mDone = FindViewById<TextView>(Resource.Id.done_tv);
            mDone.Text = TranslationService.Instance.GetByKey("labels.done");
            mDone.Visibility = ViewStates.Visible;
            mDone.Click += DoneClick;

            // The duration is read first; a "videoUrl" extra with no readable duration shows
            // "00:00".
            string duration = ConvertMillisToMinutes(GetDurationFromVideoUri());
            mVideoDuration.Text = duration;

            // A "video_id" missing from the intent defaults to 0. When the media store yields no
            // thumbnail, the first frame of the video is used instead.
            thumbnailBitmap = MediaStore.Video.Thumbnails.GetThumbnail(this.ContentResolver,
                Intent.GetLongExtra("video_id", 0),
                VideoThumbnailKind.MiniKind,
                null);
            if (thumbnailBitmap == null)
            {
                thumbnailBitmap = GetVideoThumbnail(this,(Uri) Intent.GetParcelableExtra("videoUrl"));
            }

            ImageView thumbnailImage = (ImageView)FindViewById(Resource.Id.thumbnail_image);
            thumbnailImage.SetImageBitmap(thumbnailBitmap);

        }

        /// <summary>
        /// Opening the input stream only checks that the URI can be read; MediaMetadataRetriever
        /// then takes the frame from the same URI. The frame at time 0 is scaled to 100 by 100
        /// pixels without filtering, ignoring the aspect ratio. A Java exception is printed and
        /// gives a null result, which leaves the thumbnail view empty.
        /// </summary>
        public Bitmap GetVideoThumbnail(Context context, Uri uri)
        {
            Bitmap result = null;
            var resolver = context.ContentResolver;
            try
            {
                using (var stream = resolver.OpenInputStream(uri))
                {
                    if (stream != null)
                    {
                        var mmr = new MediaMetadataRetriever();
                        mmr.SetDataSource(this, uri);
                        result = mmr.GetFrameAtTime(0);

                        if (result != null)
                        {
                            int width = 100;
                            int height = 100;
                            result = Bitmap.CreateScaledBitmap(result, width, height, false);
                        }
                        mmr.Release();
                    }
                }
            }
            catch (Java.Lang.Exception ex)
            {
                System.Console.WriteLine(ex.StackTrace);
            }
            return result;
        }

        private void InitViews()
        {

            mVideoTitle = (EditText)FindViewById(Resource.Id.videoTitleTextView);
            mVideoTitle.Hint = TranslationService.Instance.GetByKey("videos.titleText");

            mVideoDescription = (EditText)FindViewById(Resource.Id.videoDescription);
            mVideoDuration = (TextView)FindViewById(Resource.Id.video_duration);

            mVideoDescription.Hint = TranslationService.Instance.GetByKey("videos.descriptionText");

            categoryType = FindViewById<TextView>(Resource.Id.videoType_textview);
            categoryType.Text = TranslationService.Instance.GetByKey("videos.categoryText");
            FindViewById<RelativeLayout>(Resource.Id.categoryType).Click += CategoryTypeClick;
        }

        /// <summary>
        /// The categories are fetched again on every tap, and the names are added in list order so
        /// a dialog row maps straight back to videoCategories. An empty list shows a no-data alert
        /// instead of the dialog.
        /// </summary>
        private void CategoryTypeClick(object sender, EventArgs e)
        {
            videoCategories = new List<PPMVideoCategory>();
            videoCategories = VideosService.Instance.GetPPMVideoCategories();

            List<string> categoryTypes = new List<string>();

            foreach (var category in videoCategories)
            {
                categoryTypes.Add(category.Name);
            }

            if (categoryTypes.Count > 0)
            {
                ShowDialogWithStrings(categoryTypes, CategoryClicked);
            }
            else
            {
                ShowAlertDailog(TranslationService.Instance.GetByKey("pestpartner.noDataFound"));
            }
        }

        private void OnCategorySelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            mCategorySelected = e.Position;
        }

        /// <summary>
        /// The file path and the thumbnail file are resolved on the UI thread before the task
        /// starts, so the background upload finds filePath and videoThumbnailPath already set.
        /// </summary>
        private void DoneClick(object sender, EventArgs e)
        {
            if (ValidateFields())
            {
                Uri uri = (Uri)Intent.GetParcelableExtra("videoUrl");
                filePath = ImageUtils.GetVideoPath(this, uri);
                videoThumbnailPath = GetThumbnailPathFromVideoId();
                HideKeyboard();
                ShowProgress(TranslationService.Instance.GetByKey("videos.uploading"));
                // The upload runs off the UI thread so the progress dialog stays responsive while
                // VideosService works.
                var task = new Task(UploadVideoToServer);
                task.Start();
            }
        }

        /// <summary>
        /// Runs on a background task; the screen finishes with Result.Ok when the upload was
        /// stored, else with Result.Canceled, which the list reports as a failed upload.
        /// </summary>
        private async void UploadVideoToServer()
        {
            // PPMVideoCategoryId receives the category Id stored by CategoryClicked, not a row
            // position.
            PPMVideo video = new PPMVideo
            {
                Title = mVideoTitle.Text.Trim(),
                Description = mVideoDescription.Text.Trim(),
                PPMVideoCategoryId = mCategorySelected,
            };


            bool status = VideosService.Instance.Upload2(filePath,videoThumbnailPath, video);

            // Hiding the progress indicator, setting the result and finishing all touch the
            // activity, so they are posted back to the UI thread.
            RunOnUiThread(() =>
            {
                HideProgress();

                SetResult(status ? Result.Ok : Result.Canceled);
                Finish();

            });

        }

        /// <summary>
        /// Leaving without uploading reports the same Canceled code that a failed upload gives.
        /// </summary>
        public override void OnBackPressed()
        {
            SetResult(Result.Canceled);
            base.OnBackPressed();
        }

        private string GetRealPathFromURI(long videoId)
        {
            string[] filePathColumn = { MediaStore.Video.Media.InterfaceConsts.Data };
            var uri = Uri.WithAppendedPath(MediaStore.Video.Media.ExternalContentUri, videoId.ToString());
            var selection = "_id=?";
            var selectionArgs = new string[] { videoId.ToString() };

            var projection = new[] { MediaStore.Video.Media.InterfaceConsts.Data };
            var cursor = this.ContentResolver.Query(uri, projection, null, null, null);
            if (cursor.MoveToFirst())
            {
                int column_index = cursor.GetColumnIndexOrThrow(MediaStore.Video.Media.InterfaceConsts.Data);
                filePath = cursor.GetString(column_index);
            }
            return filePath;
        }
        /// <summary>
        /// Writes the current thumbnail as PNG bytes into "Thumbnail.jpg" in the platform's
        /// personal folder, so each upload overwrites the previous file. The quality value of 100
        /// has no effect because PNG is lossless. Any exception, including one from a null
        /// thumbnail, is swallowed, and the previous value of videoThumbnailPath is returned; that
        /// value is "" if nothing was ever saved.
        /// </summary>
        private String GetThumbnailPathFromVideoId()
        {
            try
            {
                string externalFilesPath = System.IO.Path.Combine(AppSession.Instance.Platform.PersonalFolder);
                string imagePath = System.IO.Path.Combine(externalFilesPath, "Thumbnail.jpg");

                MemoryStream stream = new MemoryStream();
                thumbnailBitmap.Compress(Bitmap.CompressFormat.Png, 100, stream);
                byte[] thumbnailImageBytes = stream.ToArray();

                AppSession.Instance.Platform.SaveFile(imagePath,thumbnailImageBytes);
                videoThumbnailPath = imagePath;
            }
            catch (Exception ex)
            {
            }

            return videoThumbnailPath;
        }
        /// <summary>
        /// The checks run in a fixed order (title, category, description), and only the first
        /// failure is alerted. Because of the Trim, whitespace-only text counts as empty.
        /// </summary>
        private bool ValidateFields()
        {
            if (TextUtils.IsEmpty(mVideoTitle.Text.Trim()))
            {
                ShowAlertDailog(TranslationService.Instance.GetByKey("alert.emptyTitle"));
                return false;
            }
            else if (mCategorySelected == -1)
            {
                ShowAlertDailog(TranslationService.Instance.GetByKey("alert.selectCategory"));
                return false;
            }
            else if (TextUtils.IsEmpty(mVideoDescription.Text.Trim()))
            {
                ShowAlertDailog(TranslationService.Instance.GetByKey("alert.emptyDescription"));
                return false;
            }

            return true;
        }

        private long GetDurationFromVideoUri()
        {
            Uri uri = (Uri)Intent.GetParcelableExtra("videoUrl");
            MediaMetadataRetriever retriever = new MediaMetadataRetriever();
            retriever.SetDataSource(this, uri);
            string time = retriever.ExtractMetadata(MetadataKey.Duration);
            long.TryParse(time, out long timeInmillisec);
            
            retriever.Release();
        
            return timeInmillisec;

        }

        /// <summary>
        /// Formats the duration as minutes:seconds, each padded to two digits. For example, 125000
        /// ms gives 2 minutes and 125 - 120 = 5 seconds, so "02:05". There is no hours part: past
        /// 99 minutes the minutes simply grow to three digits.
        /// </summary>
        private string ConvertMillisToMinutes(long millis)
        {   
            string hms =
                string.Format("{0:00}:{1:00}",
                TimeUnit.Milliseconds.ToMinutes(millis) ,
                TimeUnit.Milliseconds.ToSeconds(millis) -TimeUnit.Minutes.ToSeconds(TimeUnit.Milliseconds.ToMinutes(millis)));
            return hms;
        }

        /// <summary>
        /// The row position indexes videoCategories directly, which works because CategoryTypeClick
        /// built the rows from that list in the same order.
        /// </summary>
        private void CategoryClicked(object obj, AdapterView.ItemClickEventArgs eventArgs)
        {
            dialog.Dismiss();
            PPMVideoCategory selectedCategory = videoCategories[eventArgs.Position];
            categoryType.Text = selectedCategory.Name;

            mCategorySelected = selectedCategory.Id;

        }
    }
}
