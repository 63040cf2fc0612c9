/*
 * Shows the user's own videos, as returned by VideosService.GetMyVideos, in a list with an
 * empty-state message, and drives picking, uploading and deleting videos. OnCreateView builds the
 * views, wires the adapter and loads the list; the same load runs again after a successful upload,
 * on each timer tick once StartTimer has been called, and after a delete. Uploading takes two
 * activity results in turn: the gallery chooser returns a content URI, whose numeric id is parsed
 * and handed to UploadVideoActivity, and that activity's result triggers a refresh or an alert.
 * Deleting is a chain of two dialogs, and the chosen video is carried between them in the
 * mDeleteVideoId and mDeletevideoUniqueId fields.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Content;
using Android.Graphics;
using Android.Util;

using AndroidX.RecyclerView.Widget;

using Norritor.PPM.Mobile.Android.Adapters;
using Norritor.PPM.Mobile.Android.Activities;
using Norritor.PPM.Mobile.Android.Model;
using Norritor.PPM.Mobile.Shared.Models;

using Norritor.PPM.Mobile.Shared;
using Norritor.PPM.Mobile.Shared.Service;
using Android.Net;
using Android.Provider;
using System.Timers;

namespace Norritor.PPM.Mobile.Android.Fragments
{
    public class MyVideosFragment : BaseFragment
    {
        RecyclerView mVideosRecyclerView;
        public LinearLayout mUploadButtonView;
        private TextView mNoVideosFoundView;
        private VideosAdapter mVideosAdapter;
        private AlertDialog dialog;
        /// <summary>
        /// Set from the tapped row in OnMoreIconClick and read only when the delete is confirmed,
        /// so the video is fixed at tap time even if the list is reloaded while the dialogs are
        /// open.
        /// </summary>
        public int mDeleteVideoId;
        string mDeletevideoUniqueId;
        private const int DIALOG_TYPE_MORE = 1;
        private const int REQUEST_CODE_SELECT_VIDEO = 1111;
        private const int REQUEST_CODE_UPLOAD_VIDEO = 2222;
        /// <summary>
        /// Replaced on every load; null or empty means the empty-state view is shown instead of the
        /// list.
        /// </summary>
        public List<PPMVideo> myVideosList { get; private set; }      

        private Timer timer;
        /// <summary>
        /// Order matters: InitViews must run before SetAdapter, because SetAdapter uses the
        /// RecyclerView it finds. SetAdapter must run before GetVideosFromServer, because the load
        /// writes into mVideosAdapter.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {            
            View view = inflater.Inflate(Resource.Layout.my_videos_fragment_layout, container, false);
            InitViews(view);
            SetAdapter();
            GetVideosFromServer();
            return view;
        }

        private void InitViews(View view)
        {
            mVideosRecyclerView = view.FindViewById<RecyclerView>(Resource.Id.recyclerview);
            mVideosRecyclerView.Visibility = ViewStates.Visible;
            mNoVideosFoundView = view.FindViewById<TextView>(Resource.Id.no_videos_found_view_txt);
            mNoVideosFoundView.Visibility = ViewStates.Gone;
            mUploadButtonView = view.FindViewById<LinearLayout>(Resource.Id.upload_video_layout);
            mUploadButtonView.Visibility = ViewStates.Visible;
            TextView txtUpload = view.FindViewById<TextView>(Resource.Id.title);
            txtUpload.Text = TranslationService.Instance.GetByKey("videos.uploadVideo");
            // When CheckStorageSetting returns true, the gallery opens only after the storage
            // permission callback reports it granted; a denial does nothing. Otherwise the gallery
            // opens at once.
            mUploadButtonView.Click += delegate
            {
                if (((BaseActivity)Activity).CheckStorageSetting())
                {
                    ((BaseActivity)Activity).CheckStoragelPermission(delegate (bool isGranted)
                    {
                        if (isGranted)
                        {
                            OnUploadButtonClick();
                        }
                    });
                }
                else
                {
                    OnUploadButtonClick();
                }
            };
        }

        private void SetAdapter()
        {
            LinearLayoutManager layoutManager = new LinearLayoutManager(Activity);
            mVideosRecyclerView.SetLayoutManager(layoutManager);
            mVideosAdapter = new VideosAdapter(false);
            mVideosAdapter.ItemClick += OnListItemClick;
            mVideosAdapter.MoreIconClick += OnMoreIconClick;
            mVideosAdapter.ItemType = VideosAdapter.TypeMyVideo;
            mVideosRecyclerView.SetAdapter(mVideosAdapter);
        }

        //Fetching Videos from PPM server and update UI.
        private void GetVideosFromServer()
        {
            // The service call is synchronous, and every caller in this class runs it on the UI
            // thread. A slow fetch therefore blocks the UI until it returns.
            myVideosList = VideosService.Instance.GetMyVideos();
            if (!CheckVideosAvailability())
            {
                UpdateUIWithNoVideos();
            }
            else
            {
                mNoVideosFoundView.Visibility = ViewStates.Gone;
                mVideosRecyclerView.Visibility = ViewStates.Visible;
                // The adapter is given the same list object as myVideosList, so a position
                // reported by the adapter indexes myVideosList directly.
                mVideosAdapter.MyVideosList = myVideosList;
                mVideosAdapter.NotifyDataSetChanged();
            }
        }

        // Start Timer to fetch Video from server every 5 seconds.
        public void StartTimer()
        {
            if (timer == null)
            {
                // An existing Timer is reused. After StopTimer drops the reference, the next call
                // creates a new one.
                timer = new Timer();
            }
            timer.Interval = 5000;
            timer.Enabled = true;
            timer.Elapsed += Timer_Elapsed;
            timer.Start();
        }
        
        /// <summary>
        /// Does nothing if no timer exists, so it can be called whether or not StartTimer ran.
        /// </summary>
        public void StopTimer()
        {
            if (timer != null)
            {
                timer.Stop();
                timer = null;
            }
        }
        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Elapsed fires on a thread-pool thread, so the fetch and the view updates are
            // marshalled to the UI thread. Activity is null once the fragment is detached, so a
            // tick arriving after that is skipped.
            var activity = Activity;
            if (activity == null)
            {
                return;
            }
            activity.RunOnUiThread(() =>
            {
                // Checked again inside the posted action, because the fragment can detach between
                // posting and running.
                if (Activity != null)
                {
                    this.GetVideosFromServer();
                }
            });
        }

        public void OnListItemClick(object obj, VideosListAdapterClickEventArgs eventArgs)
        {
        }

        /// <summary>
        /// The chooser is limited to video MIME types. Its result comes back to OnActivityResult
        /// under REQUEST_CODE_SELECT_VIDEO.
        /// </summary>
        private void OnUploadButtonClick()
        {
            var intent = new Intent();
            intent.SetType("video/*");
            intent.SetAction(Intent.ActionGetContent);
            
            // Open The Gallery
            StartActivityForResult(Intent.CreateChooser(intent, "Select Video"), REQUEST_CODE_SELECT_VIDEO);
        }

        public override void OnActivityResult(int requestCode, int resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // Selecting Video from Gallery.
            if (requestCode == REQUEST_CODE_SELECT_VIDEO)
            {
                // A cancelled pick, or a result with no URI, is ignored without any message.
                if (resultCode == (int)Result.Ok && data != null && data.Data != null)
                {
                    var selectedVideoUri = data.Data;
                    try
                    {
                        // For example, a last segment of "video:42" splits into "video" and "42"
                        // and gives 42, while a plain "42" parses directly. A non-numeric segment
                        // makes ParseLong throw, which the catch below turns into an alert.
                        long videoId;
                        // On android Q, need to remove metadata from data /5878 => 5878 
                        if(selectedVideoUri.LastPathSegment.Contains(":"))
                        {
                            videoId = Java.Lang.Long.ParseLong(selectedVideoUri.LastPathSegment.Split(':')[1]);
                        }
                        else
                        {
                            videoId = Java.Lang.Long.ParseLong(selectedVideoUri.LastPathSegment);
                        }
                        
                        // Render Upload Videos Page After Selecting video from Gallery.
                        var uploadVideoIntent = new Intent(Activity, typeof(UploadVideoActivity));
                        uploadVideoIntent.PutExtra("video_id", videoId);
                        // The full URI is sent along with the parsed id, so the upload screen
                        // receives both.
                        uploadVideoIntent.PutExtra("videoUrl", selectedVideoUri);
                        StartActivityForResult(uploadVideoIntent, REQUEST_CODE_UPLOAD_VIDEO);
                    }
                    catch (Java.Lang.Exception)
                    {
                        ((BaseActivity)Activity).ShowAlertDailog("The video path is not available in device.");
                    }
                }
            }
            else if (requestCode == REQUEST_CODE_UPLOAD_VIDEO)
            {
                // On Upload Video Success => Get Videos from server and Update UI.
                if (resultCode == (int)Result.Ok)
                {
                    GetVideosFromServer();
                }
                else if (resultCode == (int)Result.Canceled)
                {
                    ((BaseActivity)Activity).ShowAlertDailog(TranslationService.Instance.GetByKey("alert.videoUploadFailed"));
                }
            }
        }

        public void OnMoreIconClick(object obj, VideosListAdapterClickEventArgs eventArgs)
        {
            // The position indexes myVideosList, which is the same list the adapter shows. The
            // menu order here (delete at index 0, cancel at index 1) must match the positions
            // handled in MoreItemSelected.
            var position = eventArgs.Position;
            mDeleteVideoId = myVideosList[position].Id;
            mDeletevideoUniqueId = myVideosList[position].UniqueVideoId;
            var videoMoreItems = new List<VideoMoreItem>();
            var videoMoreItem1 = new VideoMoreItem();
            videoMoreItem1.Icon = Resource.Drawable.delete_icon;
            videoMoreItem1.Title = TranslationService.Instance.GetByKey("videos.deleteUploadButton");
            var videoMoreItem = new VideoMoreItem();
            videoMoreItem.Icon = Resource.Drawable.cancel_icon;
            videoMoreItem.Title = TranslationService.Instance.GetByKey("alert.cancel");
            videoMoreItems.Add(videoMoreItem1);
            videoMoreItems.Add(videoMoreItem);
            ShowMoreDialog(DIALOG_TYPE_MORE, videoMoreItems);
        }

        /// <summary>
        /// The built dialog is kept in the dialog field so that MoreItemSelected can dismiss it.
        /// RequestFeature is called before Show, because Android rejects feature requests once the
        /// window's content exists.
        /// </summary>
        private void ShowMoreDialog(int dialogType, List<VideoMoreItem> videoMoreItems)
        {
            AlertDialog.Builder alert = new AlertDialog.Builder(Activity);
            View view = LayoutInflater.Inflate(Resource.Layout.more_items, null);
            ListView listView = (ListView)view.FindViewById(Resource.Id.listView);
            MoreItemsAdapter moreItemsAdapter = new MoreItemsAdapter(videoMoreItems, Activity);
            listView.Adapter = moreItemsAdapter;
            alert.SetView(view);
            dialog = alert.Create();
            dialog.SetCanceledOnTouchOutside(true);
            Window window = dialog.Window;
            window.RequestFeature(WindowFeatures.NoTitle);
            WindowManagerLayoutParams wlp = window.Attributes;
            wlp.Gravity = GravityFlags.Bottom;
            // With bottom gravity, Y moves the dialog 100 pixels up from the bottom edge.
            wlp.Y = 100;
            window.SetBackgroundDrawable(new global::Android.Graphics.Drawables.ColorDrawable(global::Android.Graphics.Color.Transparent));
            window.Attributes = wlp;
            dialog.Show();

            switch (dialogType)
            {
                // Only DIALOG_TYPE_MORE attaches a click handler; any other type shows the list
                // with no handler.
                case DIALOG_TYPE_MORE:
                    listView.ItemClick += MoreItemSelected;
                    break;
            }
        }
        /// <summary>
        /// Position 0 and any position other than 1 open the delete confirmation; position 1 only
        /// closes the menu.
        /// </summary>
        private void MoreItemSelected(object obj, AdapterView.ItemClickEventArgs eventArgs)
        {
            dialog.Dismiss();
            var position = eventArgs.Position;
            switch (position)
            {
                //Delete video
                case 0:
                default:
                    ShowVideoDeleteAlertDailog(TranslationService.Instance.GetByKey("videos.deleteUploadButton") + "?");
                    break;
                //Cancel
                case 1:
                    break;
            }
        }

        public void ShowVideoDeleteAlertDailog(string message)
        {
            AlertDialog.Builder alert = new AlertDialog.Builder(Activity);
            alert.SetMessage(message);
            // The positive button carries the "cancel" text and does nothing but close the dialog.
            // The negative button carries "ok" and performs the delete.
            alert.SetPositiveButton(TranslationService.Instance.GetByKey("alert.cancel"), (senderAlert, args) =>
            {

            });

            alert.SetNegativeButton(TranslationService.Instance.GetByKey("alert.ok"), (senderAlert, args) =>
            {
                // Delete video from the server
                VideosService.Instance.DeleteMyVideo(mDeleteVideoId, mDeletevideoUniqueId);
                

                // Clear My Videos List before getting new List.
                myVideosList = null;
                // The adapter is emptied before the reload, so the old rows disappear even if the
                // refetch returns nothing. The delete and the reload both run synchronously on the
                // UI thread.
                mVideosAdapter.MyVideosList = myVideosList;
                mVideosAdapter.NotifyDataSetChanged();

                // Get Updated videos.
                myVideosList = VideosService.Instance.GetMyVideos();
                if (!CheckVideosAvailability())
                {
                    UpdateUIWithNoVideos();
                }
                else
                {
                    mVideosAdapter.MyVideosList = myVideosList;
                    mVideosAdapter.NotifyDataSetChanged();
                }
            });

            Dialog dialog = alert.Create();
            Window window = dialog.Window;
            window.RequestFeature(WindowFeatures.NoTitle);
            dialog.Show();
        }
        /// <summary>
        /// Returns true only for a non-null list with at least one item.
        /// </summary>
        private bool CheckVideosAvailability()
        {
            if (myVideosList != null && myVideosList.Count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The font, size, colour and text are set again each time the empty state is shown, and
        /// the list is hidden. GetVideosFromServer reverses the visibility when videos come back.
        /// </summary>
        private void UpdateUIWithNoVideos()
        {
            mNoVideosFoundView.Visibility = ViewStates.Visible;
            mNoVideosFoundView.SetTypeface(Typeface.CreateFromAsset(Activity.Assets, "Fonts/NunitoSansRegular.ttf"), TypefaceStyle.Normal);
            mNoVideosFoundView.SetTextSize(ComplexUnitType.Sp, 13);
            mNoVideosFoundView.SetTextColor(global::Android.Graphics.Color.ParseColor("#696d6f"));
            mNoVideosFoundView.Text = TranslationService.Instance.GetByKey("videos.uploadVideoDesc");
            mVideosRecyclerView.Visibility = ViewStates.Gone;
        }
    }
}
