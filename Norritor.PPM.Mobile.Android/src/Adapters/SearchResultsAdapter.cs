/*
 * Binds either territory-manager support results or distributor contacts into one RecyclerView,
 * switching on the ItemType field rather than on the viewType argument. The caller sets ItemType
 * and fills the matching list. OnCreateViewHolder, OnBindViewHolder and ItemCount all read the
 * same field, so each holder class matches the list it is bound from only while that field stays
 * unchanged. Holders wire their buttons and text views to the adapter's OnClick. OnClick re-raises
 * each tap as ItemClick, carrying the row position and a Link code that says which control was
 * tapped.
 */
using Android.Content;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.CardView.Widget;
using AndroidX.RecyclerView.Widget;
using Java.Util;
using System.Collections.Generic;
using Norritor.PPM.Mobile.Shared.Models;
using Norritor.PPM.Mobile.Shared.Service;
using System;
using AndroidX.AppCompat.App;

namespace Norritor.PPM.Mobile.Android.Adapters
{
    internal class SearchResultsAdapter : RecyclerView.Adapter
    {
        public const int TypeSupportResult = 0;
        public const int TypeDistributor = 1;

        public event EventHandler<SearchResultsAdapterClickEventArgs> ItemClick;
        /// <summary>
        /// Chooses the layout, holder class, data list and count. None of these checks has a
        /// default branch, so any value other than TypeSupportResult is treated as the distributor
        /// type.
        /// </summary>
        private int itemType;
        private List<TerritoryManager> mTerritoryManagerList;
        private List<Distributor> mDistributorsList;       

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // Holders are built according to itemType at the moment they are created. The as casts
            // in OnBindViewHolder therefore yield a usable holder only for holders created under
            // the current type.
            var layoutId = itemType == TypeSupportResult ? Resource.Layout.support_result_list_row : Resource.Layout.distributors_row;
            var itemView = LayoutInflater.From(parent.Context).Inflate(layoutId, parent, false);
            if (itemType == TypeSupportResult)
            {
                var vh = new SearchResultsAdapterViewHolder(itemView, OnClick);
                return vh;
            }
            else
            {
                var vh = new DistributorViewHolder(itemView, OnClick);
                return vh;
            }

        }
        

        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            if (itemType == TypeSupportResult)
            {
                SearchResultsAdapterViewHolder vh = viewHolder as SearchResultsAdapterViewHolder;
                // An empty list still produces one row (see ItemCount), and the else branch binds
                // that row as a not-found message.
                if (mTerritoryManagerList.Count > 0)
                {
                    TerritoryManager item = mTerritoryManagerList[position];
                    vh.nameTextView.Text = item.Name;
                    vh.mailTextView.Text = item.EmailAddress;
                    vh.phoneTextView.Text = item.Phone;
                    vh.addressTextView.Text = item.Address;
                    // These visibilities are reset because a holder may come back from the
                    // not-found row, which hid these views.
                    vh.addressTextView.Visibility = ViewStates.Visible;
                    vh.mailTextView.Visibility = ViewStates.Visible;
                    vh.phoneTextView.Visibility = ViewStates.Visible;

                    // The phone button appears only when there is a number. The displayed number
                    // has its line breaks removed: a Phone of "555\n0100" displays as "5550100".
                    if (String.IsNullOrEmpty(item.Phone))
                    {
                        vh.phoneButon.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        vh.phoneTextView.Text = item.Phone.Replace("\n", String.Empty);
                        vh.phoneButon.Visibility = ViewStates.Visible;
                    }

                    // The email button is shown only when the manager has an email address.
                    // Because the button is set in both branches, a reused holder never keeps a
                    // stale button.
                    if (String.IsNullOrEmpty(item.EmailAddress))
                    {
                        vh.emailButon.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        vh.emailButon.Visibility = ViewStates.Visible;
                    }
                }
                else
                {
                    // The address view and both action buttons are hidden on this path, so a
                    // recycled holder shows only the message.
                    vh.nameTextView.Text = TranslationService.Instance.GetByKey("support.teritoryManagerNotFound");
                    vh.mailTextView.Visibility = ViewStates.Gone;
                    vh.phoneTextView.Visibility = ViewStates.Gone;
                    vh.addressTextView.Visibility = ViewStates.Gone;
                    vh.phoneButon.Visibility = ViewStates.Gone;
                    vh.emailButon.Visibility = ViewStates.Gone;
                }
            }
            else
            {
                DistributorViewHolder vh = viewHolder as DistributorViewHolder;
                Distributor item = mDistributorsList[position];
                // Name.Replace throws if Name is null. Phone below uses ?., so a null phone just
                // leaves the text empty.
                vh.nameTextView.Text = item.Name.Replace("\n", String.Empty);

                //only webSite
                if (!TextUtils.IsEmpty(item.Website))
                {
                    vh.mailTextView2.Visibility = ViewStates.Gone;
                    vh.mailTextView2.Text = string.Empty;

                    vh.mailTextView2.Clickable = true;
                    vh.mailTextView2.MovementMethod = LinkMovementMethod.Instance;
                }
                else
                {
                    vh.mailTextView2.Visibility = ViewStates.Gone;
                }
                // LinkMovementMethod together with a Spannable buffer lets any link spans in the
                // website text respond to taps.
                vh.mailTextView1.MovementMethod = LinkMovementMethod.Instance;
                vh.mailTextView1.SetText(item.Website, TextView.BufferType.Spannable);
                vh.phoneTextView.Text = item.Phone?.Replace("\n", String.Empty);
                vh.addressTextView.Visibility = ViewStates.Visible;
                vh.addressTextView.Text = item.Address;

                if (String.IsNullOrEmpty(item.Phone))
                {
                    vh.phoneButon.Visibility = ViewStates.Gone;
                }
                else
                {
                    vh.phoneButon.Visibility = ViewStates.Visible;
                }

                if (String.IsNullOrEmpty(item.Email))
                {
                    vh.emailButon.Visibility = ViewStates.Gone;
                }
                else
                {
                    vh.emailButon.Visibility = ViewStates.Visible;
                }
            }

        }

        public override int ItemCount
        {
            get
            {
                if (itemType == TypeSupportResult)
                {
                    // With no managers the count is 1, not 0, so the not-found row is shown. For
                    // example, 0 managers give 1 row and 3 managers give 3 rows. The distributor
                    // count has no such floor and no null check.
                    return mTerritoryManagerList.Count > 0 ? mTerritoryManagerList.Count : 1;
                }
                else
                {
                    return mDistributorsList.Count;
                }
            }
        }

        /// <summary>
        /// These setters only swap references and do not notify the RecyclerView. The list on
        /// screen changes only when the caller tells the adapter to refresh.
        /// </summary>
        public List<TerritoryManager> MTerritoryManagerList { get => mTerritoryManagerList; set => mTerritoryManagerList = value; }
        public int ItemType { get => itemType; set => itemType = value; }
        public List<Distributor> MDistributorsList { get => mDistributorsList; set => mDistributorsList = value; }

        /// <summary>
        /// All holder click callbacks pass through here, and their event args are handed on
        /// unchanged.
        /// </summary>
        void OnClick(SearchResultsAdapterClickEventArgs args) => ItemClick?.Invoke(this, args);
    }

    /// <summary>
    /// Looks up the support-row views once and hooks up the two action buttons. Position is read
    /// from AdapterPosition when the tap happens, not when the holder is built, so it reflects the
    /// row's current place in the list.
    /// </summary>
    public class SearchResultsAdapterViewHolder : RecyclerView.ViewHolder
    {
        public TextView nameTextView { get; set; }
        public TextView mailTextView { get; set; }
        public TextView phoneTextView { get; set; }
        public ImageView phoneButon { get; set; }
        public ImageView emailButon { get; set; }
        public TextView addressTextView { get; set; }
        public SearchResultsAdapterViewHolder(View itemView, Action<SearchResultsAdapterClickEventArgs> clickListener) : base(itemView)
        {
            //TextView
            nameTextView = itemView.FindViewById<TextView>(Resource.Id.titleTextView);
            mailTextView = itemView.FindViewById<TextView>(Resource.Id.mailTextView);
            phoneTextView = itemView.FindViewById<TextView>(Resource.Id.phoneTextView);
            addressTextView = itemView.FindViewById<TextView>(Resource.Id.addressTextView);

            //Button
            phoneButon = itemView.FindViewById<ImageView>(Resource.Id.phoneButon);
            emailButon = itemView.FindViewById<ImageView>(Resource.Id.emailButon);

            // Link tells the handler which action was tapped. View is the whole row, not the
            // button that was pressed.
            phoneButon.Click += (sender, e) => clickListener(new SearchResultsAdapterClickEventArgs { View = itemView, Position = AdapterPosition, Link = UITextViewLinkType.TELEPHONE });
            emailButon.Click += (sender, e) => clickListener(new SearchResultsAdapterClickEventArgs { View = itemView, Position = AdapterPosition, Link = UITextViewLinkType.EMAIL });


        }
    }

    /// <summary>
    /// Follows the same pattern as the support holder, plus two website text views. Taps on those
    /// views report the plain codes 1 and 2 as Link, alongside the telephone and email codes used
    /// by the buttons.
    /// </summary>
    public class DistributorViewHolder : RecyclerView.ViewHolder
    {
        public TextView nameTextView { get; set; }
        public TextView mailTextView1 { get; set; }
        public TextView mailTextView2 { get; set; }
        public TextView phoneTextView { get; set; }
        public TextView addressTextView { get; set; }
        public ImageView phoneButon { get; set; }
        public ImageView emailButon { get; set; }

        public DistributorViewHolder(View itemView, Action<SearchResultsAdapterClickEventArgs> clickListener) : base(itemView)
        {
            //TextView
            nameTextView = itemView.FindViewById<TextView>(Resource.Id.titleTextView);
            mailTextView1 = itemView.FindViewById<TextView>(Resource.Id.mailTextView1);
            mailTextView2 = itemView.FindViewById<TextView>(Resource.Id.mailTextView2);
            phoneTextView = itemView.FindViewById<TextView>(Resource.Id.phoneTextView);
            addressTextView = itemView.FindViewById<TextView>(Resource.Id.addressTextView);

            //Button
            phoneButon = itemView.FindViewById<ImageView>(Resource.Id.phoneButon);
            emailButon = itemView.FindViewById<ImageView>(Resource.Id.emailButon);

            mailTextView1.Click += (sender, e) => clickListener(new SearchResultsAdapterClickEventArgs { View = itemView, Position = AdapterPosition, Link = 1 });
            mailTextView2.Click += (sender, e) => clickListener(new SearchResultsAdapterClickEventArgs { View = itemView, Position = AdapterPosition, Link = 2 });
            phoneButon.Click += (sender, e) => clickListener(new SearchResultsAdapterClickEventArgs { View = itemView, Position = AdapterPosition, Link = UITextViewLinkType.TELEPHONE });
            emailButon.Click += (sender, e) => clickListener(new SearchResultsAdapterClickEventArgs { View = itemView, Position = AdapterPosition, Link = UITextViewLinkType.EMAIL });

        }
    }

    /// <summary>
    /// In the shown holders, Link carries either a UITextViewLinkType value or the literal 1 or 2
    /// from the distributor website views.
    /// </summary>
    public class SearchResultsAdapterClickEventArgs : EventArgs
    {
        public View View { get; set; }
        public int Position { get; set; }
        public int Link { get; set; }
    }
}
