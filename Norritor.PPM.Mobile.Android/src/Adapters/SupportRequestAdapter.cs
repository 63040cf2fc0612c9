/*
 * Shows support requests in an ExpandableListView. Each group row holds one request's text and
 * date, plus an arrow that flips when the row is expanded. Each group has one child row with the
 * response, or a translated waiting message, and edit and delete buttons. A tap on either button
 * runs on a worker task. That task checks the connection and asks SupportService whether the
 * request was deleted. It then goes back to the UI thread to open the matching screen or show a
 * dialog. The host context must be a BaseActivity, because the click code casts to it.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Norritor.PPM.Mobile.Android.Activities;
using Norritor.PPM.Mobile.Android.Utilities;
using Norritor.PPM.Mobile.Shared.Models;
using Norritor.PPM.Mobile.Shared.Service;
using Xamarin.Essentials;
using static Android.Icu.Text.CaseMap;
using static AndroidX.RecyclerView.Widget.RecyclerView;


namespace Norritor.PPM.Mobile.Android.Adapters
{
    class SupportRequestAdapter : BaseExpandableListAdapter
    {
        /// <summary>
        /// Shared with the SupportRequestList property. GroupCount reads its Count directly, so it
        /// must not be null when the list view queries the adapter.
        /// </summary>
        List<SupportRequestForm> supportRequestList;

        public SupportRequestAdapter(Context context, List<SupportRequestForm> supportRequestForms)
        {
            supportRequestList = supportRequestForms;
        }

        public override int GroupCount => supportRequestList.Count;

        /// <summary>
        /// Ids are just positions, so they are not stable across list changes.
        /// </summary>
        public override bool HasStableIds => false;

        /// <summary>
        /// Replacing the list here does not refresh the view; the caller has to call
        /// NotifyDataSetChanged.
        /// </summary>
        public List<SupportRequestForm> SupportRequestList { get => supportRequestList; set => supportRequestList = value; }

        /// <summary>
        /// No child object is exposed; GetChildView reads the form by groupPosition instead.
        /// </summary>
        public override Java.Lang.Object GetChild(int groupPosition, int childPosition)
        {
            return null;
        }

        public override long GetChildId(int groupPosition, int childPosition)
        {
            return childPosition;
        }

        /// <summary>
        /// Every request has exactly one child row, which holds the response and its buttons.
        /// </summary>
        public override int GetChildrenCount(int groupPosition)
        {
            return 1;
        }

        /// <summary>
        /// A reused convertView carries its ChildViewHolder in Tag, so the view lookups happen once
        /// per inflated row.
        /// </summary>
        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
        {
            ChildViewHolder holder = null;

            if (convertView == null)
            {
                convertView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.supportrequest_item, parent, false);
                holder = new ChildViewHolder(convertView);
                convertView.Tag = holder;
            }
            else
            {
                holder = convertView.Tag as ChildViewHolder;
            }
            var removeSupportRequestButton = convertView.FindViewById<View>(Resource.Id.removeSupportRequestButton);
            // New listeners are attached on every bind, because a recycled row may now belong to a
            // different group. Each listener captures the form and position for this bind. Both
            // buttons share one listener type and are told apart by view id.
            holder.EditButton.SetOnClickListener(new ClickListener(SupportRequestList[groupPosition], groupPosition));
            holder.DeleteButton.SetOnClickListener(new ClickListener(SupportRequestList[groupPosition], groupPosition));
            holder.SetData(SupportRequestList[groupPosition].Response);

            return convertView;
        }

        /// <summary>
        /// Returns the request text; the string is converted to a Java object, and GetGroupView
        /// turns it back with ToString.
        /// </summary>
        public override Java.Lang.Object GetGroup(int groupPosition)
        {
            return supportRequestList[groupPosition].Request;
        }

        public override long GetGroupId(int groupPosition)
        {
            return groupPosition;
        }

        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {
            ParentHolder holder = null;

            if (convertView == null)
            {
                convertView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.supportrequest_item_group, parent, false);
                holder = new ParentHolder(convertView);
                convertView.Tag = holder;
            }
            else
            {
                holder = convertView.Tag as ParentHolder;
            }

            // Turning the arrow 180 degrees points it the other way while the group is open.
            holder.groupImageView.Rotation = isExpanded ? 180 : 0;
            holder.groupTextView.Text = GetGroup(groupPosition).ToString();
            holder.groupDateTv.Text = supportRequestList[groupPosition].Date;
            return convertView;
        }

        /// <summary>
        /// Returning true lets the child row take clicks inside the ExpandableListView.
        /// </summary>
        public override bool IsChildSelectable(int groupPosition, int childPosition)
        {
            return true;
        }

        /// <summary>
        /// Extends Java.Lang.Object because View.Tag only accepts Java objects.
        /// </summary>
        public class ParentHolder : Java.Lang.Object
        {
            public TextView groupTextView { get; set; }
            public TextView groupDateTv { get; set; }
            public ImageView groupImageView;
            public ParentHolder(View view)
            {
                groupTextView = view.FindViewById(Resource.Id.supportRequestTextView) as TextView;
                groupDateTv = view.FindViewById(Resource.Id.supportRequestDateTextView) as TextView;
                groupImageView = view.FindViewById<ImageView>(Resource.Id.supportRequestGroupImageView);
            }
        }

        public class ChildViewHolder : Java.Lang.Object
        {
            public TextView supportRequestTv;

            public ImageView EditButton { get; set; }
            public ImageView DeleteButton { get; set; }

            public ChildViewHolder(View view)
            {
                supportRequestTv = view.FindViewById(Resource.Id.supportRequestTv) as TextView;
                EditButton = view.FindViewById(Resource.Id.editSupportRequestButton) as ImageView;
                DeleteButton = view.FindViewById(Resource.Id.removeSupportRequestButton) as ImageView;
            }

            /// <summary>
            /// A null or empty response shows the translated "waiting for response" text instead.
            /// </summary>
            public void SetData(string response)
            {
                if (string.IsNullOrEmpty(response))
                {
                    supportRequestTv.Text = TranslationService.Instance.GetByKey("support.waitingforresponse");
                }
                else
                {
                    supportRequestTv.Text = response;
                }
            }

        }

        /// <summary>
        /// Created on each child bind for each button; it keeps the form and its group position for
        /// use when tapped.
        /// </summary>
        class ClickListener : Java.Lang.Object, View.IOnClickListener
        {
            private SupportRequestForm supportRequest;
            private int position;
            public ClickListener(SupportRequestForm supportRequest, int position)
            {
                this.supportRequest = supportRequest;
                this.position = position;
            }
            /// <summary>
            /// The checks run on a worker task, and every UI change goes back through
            /// RunOnUiThread, since Android views may only be touched on the main thread. If the
            /// context is not a BaseActivity, the cast fails.
            /// </summary>
            public void OnClick(View v)
            {
                new System.Threading.Tasks.Task(() =>
                {
                    // Without a connection, only a toast is shown; the progress indicator is never
                    // shown on that path.
                    if (NorritorApplication.IsInternetAvaialble())
                    {
                        ((BaseActivity)v.Context).RunOnUiThread(() =>
                        {
                            ((BaseActivity)v.Context).ShowProgress();
                        });

                        // Only a request that has not been deleted on the service side leads to
                        // navigation; a deleted one gets an information dialog.
                        if (!SupportService.Instance.GetSupportIsDeletedOrNot(supportRequest.UniqueId))
                        {

                            ((BaseActivity)v.Context).RunOnUiThread(() =>
                            {
                                if (v.Id == Resource.Id.editSupportRequestButton)
                                {
                                    ((BaseActivity)v.Context).HideProgress();
                                    // The unique id and position go into shared preferences, and
                                    // the id is also passed as the "obj" extra.
                                    SharedPreferenceUtils.WriteString(v.Context, "uniqueid", supportRequest.UniqueId);
                                    SharedPreferenceUtils.WriteInt(v.Context, "position", position);
                                    Intent intent = new Intent(v.Context, typeof(SupportActivity));
                                    intent.PutExtra("is_need_your_support", true);
                                    intent.PutExtra("obj", supportRequest.UniqueId);
                                    v.Context.StartActivity(intent);
                                }

                                else if (v.Id == Resource.Id.removeSupportRequestButton)
                                {
                                    ((BaseActivity)v.Context).HideProgress();
                                    Intent intent = new Intent(v.Context, typeof(SupportRequestActivity));
                                    // ClearTop removes any activities above an existing
                                    // SupportRequestActivity in the task and hands the intent to
                                    // it.
                                    intent.AddFlags(ActivityFlags.ClearTop);
                                    intent.PutExtra("uniqueid", supportRequest.UniqueId);
                                    v.Context.StartActivity(intent);
                                }
                            });
                        }
                        else
                        {
                            ((BaseActivity)v.Context).RunOnUiThread(() =>
                            {
                                ((BaseActivity)v.Context).HideProgress();

                                // The OK button has an empty handler, so pressing it only closes
                                // the dialog.
                                AlertDialog.Builder alert = new AlertDialog.Builder(v.Context);
                                AlertDialog dialogDeleteJob = alert.Create();
                                dialogDeleteJob.SetMessage(TranslationService.Instance.GetByKey("assurance.supportrequestformdelete"));
                                dialogDeleteJob.SetButton(TranslationService.Instance.GetByKey("alert.ok"), (c, ev) =>
                                {

                                });
                                dialogDeleteJob.Show();
                            });
                        }
                    }
                    else
                    {
                        ((BaseActivity)v.Context).RunOnUiThread(() =>
                        {
                            Toast.MakeText(v.Context, TranslationService.Instance.GetByKey("account.login.nointernetconnection"), ToastLength.Short).Show();
                        });
                    }
                }
                ).Start();
            }
        }
    }
}
