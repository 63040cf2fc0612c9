/*
 * Shows a treatment report as an ExpandableListView with one child per group. Each group's
 * position picks one of five view types. Each type inflates its own child layout: customer
 * details, application report, inspection findings, treatment details or recommendations. Group
 * rows reuse the support request group layout, showing the group title and an arrow that turns
 * when expanded. The report is stored through mTreatmentReport, and the group titles come from the
 * list passed in.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Java.Security.Cert;
using Norritor.PPM.Mobile.Shared.Models;
using static System.Net.Mime.MediaTypeNames;
using static Android.Provider.ContactsContract.CommonDataKinds.Note;

namespace Norritor.PPM.Mobile.Android.Adapters
{
    class TreatmentReportAdapter : BaseExpandableListAdapter
    {

        /// <summary>
        /// Child type ids must be in the range 0 to ChildTypeCount - 1, so the list view can keep a
        /// separate recycle pool for each type.
        /// </summary>
        public const int TypeCustomerDetailsChild = 0;
        public const int TypeApplicationReportChild = 1;
        public const int TypeInspectionFindingsChild = 2;
        public const int TypeTreatmentDetailsChild = 3;
        public const int TypeRecommendationsChild = 4;


        /// <summary>
        /// Group type ids take the same values as the child ids; both map straight from the group
        /// position.
        /// </summary>
        public const int TypeCustomerDetailsGroup = 0;
        public const int TypeApplicationReportGroup = 1;
        public const int TypeInspectionFindingsGroup = 2;
        public const int TypeTreatmentDetailsGroup = 3;
        public const int TypeRecommendationsGroup = 4;

        TreatmentReport treatmentReport;
        Context mContext;
        /// <summary>
        /// Titles for the group rows; GroupCount is its Count, so the list must not be null.
        /// </summary>
        List<string> mGroupList;

        public TreatmentReportAdapter(Context context, List<string> groupList, TreatmentReport treatmentReport)
        {
            // Stores the report through the mTreatmentReport property; the context argument is not
            // kept.
            mTreatmentReport = treatmentReport;
            mGroupList = groupList;
        }

        public override int GroupCount => mGroupList.Count;

        public override bool HasStableIds => false;

        public TreatmentReport mTreatmentReport { get => treatmentReport; set => treatmentReport = value; }


        public override Java.Lang.Object GetChild(int groupPosition, int childPosition)
        {
            return null;
        }

        public override long GetChildId(int groupPosition, int childPosition)
        {
            return childPosition;
        }

        public override int GetChildrenCount(int groupPosition)
        {
            // Each section has a single child row holding that section's layout.
            return 1;
        }

        public override void OnGroupExpanded(int groupPosition)
        {
            base.OnGroupExpanded(groupPosition);
        }


        /// <summary>
        /// For a new row, the layout is chosen from the child type. Group 2 gives type 2, which
        /// inflates child_view_inspectionfindings; group 7 falls to the default, type 4, which
        /// inflates child_view_recommendations. The list view passes a convertView back only for
        /// the same type, so a reused view already has the right layout.
        /// </summary>
        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
        {
            ChildViewHolder holder = null;

            int type = GetChildType(groupPosition, childPosition);

            if (convertView == null)
            {
                switch (type)
                {
                    case TypeCustomerDetailsChild:
                        convertView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.child_view_customerdetails, parent, false);
                        break;
                    case TypeApplicationReportChild:
                        convertView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.child_view_applicationreport, parent, false);
                        break;
                    case TypeInspectionFindingsChild:
                        convertView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.child_view_inspectionfindings, parent, false);
                        break;
                    case TypeTreatmentDetailsChild:
                        convertView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.child_view_treatmentdetails, parent, false);
                        break;
                    case TypeRecommendationsChild:
                        convertView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.child_view_recommendations, parent, false);
                        break;

                }

                holder = new ChildViewHolder(convertView);
            }
            else
            {
                holder = convertView.Tag as ChildViewHolder;
            }
            // Tag is overwritten with the type number on every call.
            convertView.Tag = type;

            return convertView;
        }

        public override Java.Lang.Object GetGroup(int groupPosition)
        {
            return mGroupList[groupPosition];
        }

        public override long GetGroupId(int groupPosition)
        {
            return groupPosition;
        }

        /// <summary>
        /// Every group uses the same layout and ids as the support request groups; only the title
        /// and arrow are set.
        /// </summary>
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

            holder.groupImageView.Rotation = isExpanded ? 180 : 0;
            // GetGroup wraps the title string in a Java object; the explicit cast converts it
            // back.
            holder.groupTextView.Text = (string)GetGroup(groupPosition);
            return convertView;
        }

        public override bool IsChildSelectable(int groupPosition, int childPosition)
        {
            return true;
        }

        /// <summary>
        /// Both counts must cover every value that GetChildType and GetGroupType can return, which
        /// here is 0 to 4.
        /// </summary>
        public override int ChildTypeCount => 5;

        public override int GroupTypeCount => 5;

        /// <summary>
        /// Positions 0 to 4 map to themselves and any higher position maps to 4. With seven groups,
        /// positions 5 and 6 would share the recommendations type.
        /// </summary>
        public override int GetGroupType(int groupPosition)
        {
            switch (groupPosition)
            {
                case TypeCustomerDetailsGroup: return TypeCustomerDetailsGroup;
                case TypeApplicationReportGroup: return TypeApplicationReportGroup;
                case TypeInspectionFindingsGroup: return TypeInspectionFindingsGroup;
                case TypeTreatmentDetailsGroup: return TypeTreatmentDetailsGroup;
                case TypeRecommendationsGroup: return TypeRecommendationsGroup;
                default: return TypeRecommendationsGroup;
            }
        }

        /// <summary>
        /// Only groupPosition decides the type; childPosition is ignored because each group has a
        /// single child.
        /// </summary>
        public override int GetChildType(int groupPosition, int childPosition)
        {
            switch (groupPosition)
            {
                case TypeCustomerDetailsChild: return TypeCustomerDetailsChild;
                case TypeApplicationReportChild: return TypeApplicationReportChild;
                case TypeInspectionFindingsChild: return TypeInspectionFindingsChild;
                case TypeTreatmentDetailsChild: return TypeTreatmentDetailsChild;
                case TypeRecommendationsChild: return TypeRecommendationsChild;
                default: return TypeRecommendationsChild;
            }
        }

        public class ParentHolder : Java.Lang.Object
        {
            public TextView groupTextView { get; set; }

            public ImageView groupImageView;
            public ParentHolder(View view)
            {
                groupTextView = view.FindViewById(Resource.Id.supportRequestTextView) as TextView;
                groupImageView = view.FindViewById<ImageView>(Resource.Id.supportRequestGroupImageView);
            }
        }

        public class ChildViewHolder : Java.Lang.Object
        {
            public TextView supportRequestTv;
            public ChildViewHolder(View view)
            {
                supportRequestTv = view.FindViewById(Resource.Id.supportRequestTv) as TextView;
            }

            /// <summary>
            /// Null or empty responses clear the text rather than leaving old text from a recycled
            /// row.
            /// </summary>
            public void SetData(string response)
            {
                if (string.IsNullOrEmpty(response))
                {
                    supportRequestTv.Text = "";
                }
                else
                {
                    supportRequestTv.Text = response;
                }
            }
        }
    }
}
