// Stand-in for the Android platform: the AndroidX libraries the app calls (AppCompat, CardView,
// ConstraintLayout, Core, Fragment, RecyclerView, ViewPager).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.StandIn;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace AndroidX.AppCompat.App
{
    /// <summary>
    /// Imitates the AndroidX classes the app uses so screens can run without the platform:
    /// fragments go through their whole lifecycle at once when a transaction runs, the pager keeps
    /// nearby pages as hidden or shown children, and many setters only store a value or do nothing
    /// where AndroidX would draw, animate, scroll or ask the user.
    /// </summary>
    public class AppCompatActivity : AndroidX.Fragment.App.FragmentActivity, AndroidX.Core.App.ActivityCompat.IOnRequestPermissionsResultCallback
    {
    }

}

namespace AndroidX.AppCompat.View.Menu
{
    public class MenuItemImpl : Java.Lang.Object, IMenuItem
    {
        readonly Android.Views.Menu menu;

        internal MenuItemImpl(Android.Views.Menu menu, int groupId, int itemId, int order, string title)
        {
            this.menu = menu;
            GroupId = groupId;
            ItemId = itemId;
            Order = order;
            Title = title;
        }

        public int ItemId { get; }
        public int GroupId { get; }
        public int Order { get; }
        public bool IsChecked { get; private set; }
        public bool IsCheckable { get; private set; } = true;
        public bool IsVisible { get; private set; } = true;
        public bool IsEnabled { get; private set; } = true;
        public string Title { get; private set; }
        public Java.Lang.ICharSequence TitleFormatted => Title == null ? null : new Java.Lang.String(Title);
        public int IconResId { get; private set; }

        public IMenuItem SetChecked(bool isChecked)
        {
            IsChecked = isChecked;
            if (isChecked) { menu.Checked(this); }
            menu.ItemChanged();
            return this;
        }
        public IMenuItem SetCheckable(bool checkable) { IsCheckable = checkable; return this; }
        public IMenuItem SetIcon(int iconRes) { IconResId = iconRes; menu.ItemChanged(); return this; }
        public IMenuItem SetTitle(string title) { Title = title; menu.ItemChanged(); return this; }
        public IMenuItem SetVisible(bool visible) { IsVisible = visible; menu.ItemChanged(); return this; }
        public IMenuItem SetEnabled(bool enabled) { IsEnabled = enabled; return this; }
        public override string ToString() => Title;
    }
}

namespace AndroidX.AppCompat.Widget
{
    public class Toolbar : FrameLayout
    {
        public Toolbar(Context context) : base(context) { }
        public Toolbar(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public Toolbar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public string Title { get; set; }
        public string Subtitle { get; set; }
        public event EventHandler NavigationClick;
        /// <summary>
        /// The icon is ignored here, and Title and Subtitle are only stored; AndroidX draws them in
        /// the toolbar.
        /// </summary>
        public void SetNavigationIcon(int resId) { }
        internal void PerformNavigationClick() => NavigationClick?.Invoke(this, EventArgs.Empty);
    }

    public class AppCompatSpinner : Spinner
    {
        public AppCompatSpinner(Context context) : base(context) { }
        public AppCompatSpinner(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

}

namespace AndroidX.CardView.Widget
{
    public class CardView : FrameLayout
    {
        public CardView(Context context) : base(context) { }
        public CardView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public CardView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        /// <summary>
        /// Radius and elevation are only stored and change nothing drawn, unlike AndroidX.
        /// </summary>
        public float Radius { get; set; }
        public float CardElevation { get; set; }
        public void SetCardBackgroundColor(Android.Graphics.Color color) => SetBackgroundColor(color);
    }
}

namespace AndroidX.ConstraintLayout.Widget
{
    public class ConstraintLayout : ViewGroup
    {
        public ConstraintLayout(Context context) : base(context) { }
        public ConstraintLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ConstraintLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        internal Dictionary<(int, int), (int, int, int)> Constraints { get; } = new Dictionary<(int, int), (int, int, int)>();
    }

    /// <summary>Constraints between views, kept as data (nothing is laid out).</summary>
    public class ConstraintSet : Java.Lang.Object
    {
        public const int ParentId = 0;
        public const int Left = 1;
        public const int Right = 2;
        public const int Top = 3;
        public const int Bottom = 4;
        public const int Baseline = 5;
        public const int Start = 6;
        public const int End = 7;

        readonly Dictionary<(int, int), (int, int, int)> constraints = new Dictionary<(int, int), (int, int, int)>();

        public void Clone(ConstraintLayout layout)
        {
            constraints.Clear();
            foreach (var kv in layout.Constraints) { constraints[kv.Key] = kv.Value; }
        }

        public void Clear(int viewId)
        {
            foreach (var key in constraints.Keys.Where(k => k.Item1 == viewId).ToList()) { constraints.Remove(key); }
        }

        public void Clear(int viewId, int anchor) => constraints.Remove((viewId, anchor));
        public void Connect(int startId, int startSide, int endId, int endSide) => Connect(startId, startSide, endId, endSide, 0);
        public void Connect(int startId, int startSide, int endId, int endSide, int margin) => constraints[(startId, startSide)] = (endId, endSide, margin);

        public void ApplyTo(ConstraintLayout layout)
        {
            layout.Constraints.Clear();
            foreach (var kv in constraints) { layout.Constraints[kv.Key] = kv.Value; }
        }
    }
}

namespace AndroidX.Core.App
{
    public static class ActivityCompat
    {
        /// <summary>Every permission is granted on the device; the callback comes as on Android.</summary>
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode) => activity.RequestPermissions(permissions, requestCode);

        public interface IOnRequestPermissionsResultCallback
        {
            void OnRequestPermissionsResult(int requestCode, string[] permissions, [Android.Runtime.GeneratedEnum] Android.Content.PM.Permission[] grantResults);
        }
    }

    public static class NotificationCompat
    {
        public const int PriorityDefault = 0;
        public const int PriorityHigh = 1;
        public const int PriorityMax = 2;
        public const int PriorityLow = -1;

        public class Style : Java.Lang.Object
        {
        }

        public class BigTextStyle : Style
        {
            public string Text { get; private set; }
            public BigTextStyle BigText(string text) { Text = text; return this; }
        }

        public class Builder : Java.Lang.Object
        {
            readonly Notification notification = new Notification();

            public Builder(Context context, string channelId) { }

            /// <summary>
            /// Auto-cancel, icons, priority, sound, vibration, show-when and channel are ignored
            /// here, while AndroidX puts them on the notification.
            /// </summary>
            public Builder SetAutoCancel(bool autoCancel) => this;
            public Builder SetContentIntent(PendingIntent intent) { notification.ContentIntent = intent; return this; }
            public Builder SetContentText(string text) { notification.Text = text; return this; }
            public Builder SetContentTitle(string title) { notification.Title = title; return this; }
            public Builder SetLargeIcon(Android.Graphics.Bitmap icon) => this;
            public Builder SetPriority(int priority) => this;
            public Builder SetShowWhen(bool show) => this;
            public Builder SetSmallIcon(int icon) => this;
            public Builder SetSound(Android.Net.Uri sound) => this;
            /// <summary>
            /// Big text replaces the content text in this stub; AndroidX keeps both, showing the
            /// big text only when the notification is expanded.
            /// </summary>
            public Builder SetStyle(Style style) { if (style is BigTextStyle b && !string.IsNullOrEmpty(b.Text)) { notification.Text = b.Text; } return this; }
            public Builder SetVibrate(long[] pattern) => this;
            public Builder SetChannelId(string channelId) => this;
            /// <summary>
            /// Build returns the same notification object on each call, where AndroidX builds a new
            /// one.
            /// </summary>
            public Notification Build() => notification;
        }
    }
}

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        /// <summary>
        /// Every permission counts as granted here; AndroidX checks what the user has allowed.
        /// </summary>
        public static Android.Content.PM.Permission CheckSelfPermission(Context context, string permission) => Android.Content.PM.Permission.Granted;
        public static int GetColor(Context context, int id) => ResourceTable.ColorOf(id);
        public static Android.Graphics.Drawables.Drawable GetDrawable(Context context, int id) => context.Resources.GetDrawable(id);
    }

    /// <summary>
    /// AndroidX would give a content Uri for the authority; the authority is ignored here.
    /// </summary>
    public class FileProvider : Java.Lang.Object
    {
        /// <summary>No other app reads the file here: its file Uri serves.</summary>
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file) => Android.Net.Uri.FromFile(file);
    }
}

namespace AndroidX.Core.Text
{
    public static class HtmlCompat
    {
        public const int FromHtmlModeLegacy = 0;
        public const int FromHtmlModeCompact = 63;
        public static Android.Text.ISpanned FromHtml(string source, int flags) => Android.Text.Html.FromHtml(source, (Android.Text.FromHtmlOptions)flags);
    }
}

namespace AndroidX.Core.Widget
{
    public class NestedScrollView : FrameLayout
    {
        public NestedScrollView(Context context) : base(context) { }
        public NestedScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public NestedScrollView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        /// <summary>
        /// FullScroll jumps straight to the end for Down and to the top otherwise, and
        /// SmoothScrollTo moves at once, where AndroidX animates the scroll.
        /// </summary>
        public bool FullScroll(FocusSearchDirection direction) { ScrollTo(0, direction == FocusSearchDirection.Down ? int.MaxValue : 0); return true; }
        public void SmoothScrollTo(int x, int y) => ScrollTo(x, y);
    }
}

namespace AndroidX.Fragment.App
{
    public class FragmentActivity : Activity
    {
        FragmentManager supportFragmentManager;

        public FragmentManager SupportFragmentManager => supportFragmentManager ??= new FragmentManager(this);

        internal override IEnumerable<Fragment> Fragments => supportFragmentManager?.Fragments ?? Enumerable.Empty<Fragment>();
    }

    public class Fragment : Java.Lang.Object
    {
        enum State { Initial, Created, ViewCreated, Started, Resumed, Destroyed }

        State state;

        public Fragment() { }

        public FragmentActivity Activity { get; private set; }
        public Context Context => Activity;
        public Bundle Arguments { get; set; }
        public View View { get; private set; }
        public string Tag { get; internal set; }
        public int Id { get; internal set; }
        public bool IsAdded => Activity != null && state != State.Destroyed;
        public bool IsHidden { get; private set; }
        public bool IsVisible => IsAdded && !IsHidden && View != null;
        public bool IsResumed => state == State.Resumed;
        public bool IsDetached => !IsAdded;
        public bool UserVisibleHint { get; set; } = true;
        public LayoutInflater LayoutInflater => LayoutInflater.From(Activity);
        public Android.Content.Res.Resources Resources => Activity?.Resources ?? Android.Content.Res.Resources.Instance;
        public FragmentManager FragmentManager => Activity?.SupportFragmentManager;
        public FragmentManager ParentFragmentManager => Activity?.SupportFragmentManager;
        /// <summary>
        /// The child manager is the activity's manager here, while AndroidX gives each fragment its
        /// own child manager for nested fragments.
        /// </summary>
        public FragmentManager ChildFragmentManager => Activity?.SupportFragmentManager;
        public FragmentActivity RequireActivity() => Activity ?? throw new Java.Lang.Exception("Fragment " + this + " not attached to an activity.");
        public Context RequireContext() => RequireActivity();
        public string GetString(int resId) => Resources.GetString(resId);

        public virtual void OnAttach(Context context) { }
        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnViewCreated(View view, Bundle savedInstanceState) { }
        public virtual void OnActivityCreated(Bundle savedInstanceState) { }
        public virtual void OnStart() { }
        public virtual void OnResume() { }
        public virtual void OnPause() { }
        public virtual void OnStop() { }
        public virtual void OnDestroyView() { }
        public virtual void OnDestroy() { }
        public virtual void OnDetach() { }
        public virtual void OnHiddenChanged(bool hidden) { }
        public virtual void OnActivityResult(int requestCode, int resultCode, Intent data) { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [Android.Runtime.GeneratedEnum] Android.Content.PM.Permission[] grantResults) { }
        public virtual void SetMenuVisibility(bool menuVisible) { }

        public void StartActivity(Intent intent) => Host.StartActivity(RequireActivity(), intent, -1, null);
        public void StartActivityForResult(Intent intent, int requestCode) => Host.StartActivity(RequireActivity(), intent, requestCode, this);
        /// <summary>
        /// The user is never asked: the posted callback reports every permission granted, where
        /// AndroidX shows the system request.
        /// </summary>
        public void RequestPermissions(string[] permissions, int requestCode) =>
            Host.Post(() => OnRequestPermissionsResult(requestCode, permissions, permissions.Select(_ => Android.Content.PM.Permission.Granted).ToArray()));

        /// <summary>Attaches, creates the view into the container (when given) and brings the fragment up to its activity's state.</summary>
        internal void PerformAdd(FragmentActivity activity, ViewGroup container, bool addView = true)
        {
            if (state == State.Initial || state == State.Destroyed)
            {
                Activity = activity;
                OnAttach(activity);
                OnCreate(null);
                state = State.Created;
            }
            View = OnCreateView(LayoutInflater.From(activity), container, null);
            if (View != null && container != null && addView)
            {
                if (View.ParentView != null) { View.ParentView.RemoveView(View); }
                container.AddView(View);
            }
            if (View != null) { OnViewCreated(View, null); }
            OnActivityCreated(null);
            state = State.ViewCreated;
            OnStart();
            state = State.Started;
            if (activity.IsResumed) { PerformResume(); }
        }

        internal void PerformResume()
        {
            if (state != State.Started) { return; }
            state = State.Resumed;
            OnResume();
        }

        internal void PerformPause()
        {
            if (state != State.Resumed) { return; }
            state = State.Started;
            OnPause();
        }

        internal void PerformRemove(bool removeView = true)
        {
            PerformPause();
            if (state == State.Started) { OnStop(); }
            if (View != null)
            {
                OnDestroyView();
                if (removeView) { View.ParentView?.RemoveView(View); }
                View = null;
            }
            OnDestroy();
            OnDetach();
            state = State.Destroyed;
        }

        internal void PerformHidden(bool hidden)
        {
            if (IsHidden == hidden) { return; }
            IsHidden = hidden;
            if (View != null) { View.Visibility = hidden ? ViewStates.Gone : ViewStates.Visible; }
            OnHiddenChanged(hidden);
        }
    }

    public class DialogFragment : Fragment
    {
        public Dialog Dialog { get; private set; }
        public bool Cancelable { get; set; } = true;
        public bool ShowsDialog { get; set; } = true;

        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new Dialog(Activity);

        public void Show(FragmentManager manager, string tag)
        {
            Tag = tag;
            manager.Run(() =>
            {
                manager.Fragments.Add(this);
                PerformAdd(manager.Activity, null, false);
                Dialog = OnCreateDialog(null);
                if (View != null) { Dialog.SetContentView(View); }
                Dialog.SetCancelable(Cancelable);
                Dialog.DismissEvent += (s, e) =>
                {
                    if (manager.Fragments.Remove(this)) { PerformRemove(false); }
                };
                Dialog.Show();
            });
        }

        public void Dismiss() => Dialog?.Dismiss();
        public void DismissAllowingStateLoss() => Dismiss();
    }

    public class FragmentManager : Java.Lang.Object
    {
        internal FragmentManager(FragmentActivity activity) { Activity = activity; }

        internal FragmentActivity Activity { get; }
        internal List<Fragment> Fragments { get; } = new List<Fragment>();
        public IList<Fragment> GetFragments() => Fragments.ToList();
        /// <summary>
        /// No back stack is kept: the count is always 0, PopBackStack does nothing and
        /// AddToBackStack is ignored, unlike AndroidX.
        /// </summary>
        public int BackStackEntryCount => 0;

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);
        public Fragment FindFragmentById(int id) => Fragments.LastOrDefault(f => f.Id == id);
        /// <summary>
        /// Pending commits are not run here, unlike AndroidX, which executes them before returning.
        /// </summary>
        public bool ExecutePendingTransactions() => true;
        public void PopBackStack() { }

        /// <summary>Runs now on the UI thread, or posts from elsewhere (transactions commit asynchronously on Android too).</summary>
        internal void Run(Action action)
        {
            if (Host.IsUiThread) { Host.Post(action); } else { Host.Post(action); }
        }

        internal void Add(int containerId, Fragment fragment, string tag)
        {
            var container = containerId == 0 ? null : Activity.FindViewById<ViewGroup>(containerId)
                ?? throw new Java.Lang.Exception("No view found for id 0x" + containerId.ToString("x") + " (" + ResourceTable.Name(containerId) + ") for fragment " + fragment.GetType().Name);
            fragment.Id = containerId;
            fragment.Tag = tag;
            Fragments.Add(fragment);
            fragment.PerformAdd(Activity, container);
        }

        internal void Remove(Fragment fragment)
        {
            if (Fragments.Remove(fragment)) { fragment.PerformRemove(); }
        }

        /// <summary>A pager page: the fragment's view goes into the pager.</summary>
        internal void AddToContainer(Fragment fragment, ViewGroup container)
        {
            if (!Fragments.Contains(fragment)) { Fragments.Add(fragment); }
            fragment.Id = container.Id;
            fragment.PerformAdd(Activity, container);
        }
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        readonly FragmentManager manager;
        readonly List<Action> ops = new List<Action>();

        internal FragmentTransaction(FragmentManager manager) { this.manager = manager; }

        public FragmentTransaction Add(int containerViewId, Fragment fragment) => Add(containerViewId, fragment, null);
        public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag) { ops.Add(() => manager.Add(containerViewId, fragment, tag)); return this; }
        public FragmentTransaction Add(Fragment fragment, string tag) => Add(0, fragment, tag);
        public FragmentTransaction Replace(int containerViewId, Fragment fragment) => Replace(containerViewId, fragment, null);
        public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag)
        {
            ops.Add(() =>
            {
                foreach (var f in manager.Fragments.Where(f => f.Id == containerViewId).ToList()) { manager.Remove(f); }
                manager.Add(containerViewId, fragment, tag);
            });
            return this;
        }
        public FragmentTransaction Remove(Fragment fragment) { ops.Add(() => manager.Remove(fragment)); return this; }
        public FragmentTransaction Hide(Fragment fragment) { ops.Add(() => fragment.PerformHidden(true)); return this; }
        public FragmentTransaction Show(Fragment fragment) { ops.Add(() => fragment.PerformHidden(false)); return this; }
        public FragmentTransaction AddToBackStack(string name) => this;
        public FragmentTransaction SetTransition(int transit) => this;

        /// <summary>
        /// Always returns 0, while AndroidX returns a back stack id, or a negative number when the
        /// transaction was not added to the back stack.
        /// </summary>
        public int Commit() { var list = ops.ToList(); manager.Run(() => list.ForEach(op => op())); return 0; }
        public int CommitAllowingStateLoss() => Commit();
        public void CommitNow() => ops.ForEach(op => op());
    }

    /// <summary>Pages are fragments, created by GetItem and shown in the pager.</summary>
    public abstract class FragmentStatePagerAdapter : AndroidX.ViewPager.Widget.PagerAdapter
    {
        public const int BehaviorSetUserVisibleHint = 0;
        public const int BehaviorResumeOnlyCurrentFragment = 1;

        readonly FragmentManager manager;

        protected FragmentStatePagerAdapter(FragmentManager fm) { manager = fm; }
        /// <summary>
        /// The behavior is ignored; removed pages lose their fragments without saved state, whereas
        /// AndroidX saves each page's state and restores it when the page comes back.
        /// </summary>
        protected FragmentStatePagerAdapter(FragmentManager fm, int behavior) { manager = fm; }

        public abstract Fragment GetItem(int position);

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            var fragment = GetItem(position);
            manager.AddToContainer(fragment, container);
            return fragment;
        }

        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
            var fragment = (Fragment)@object;
            manager.Fragments.Remove(fragment);
            fragment.PerformRemove();
        }

        public override bool IsViewFromObject(View view, Java.Lang.Object @object) => ((Fragment)@object).View == view;
    }

    /// <summary>
    /// Pages are destroyed as in the state adapter, while the AndroidX FragmentPagerAdapter only
    /// detaches its fragments and keeps them in the manager.
    /// </summary>
    public abstract class FragmentPagerAdapter : FragmentStatePagerAdapter
    {
        protected FragmentPagerAdapter(FragmentManager fm) : base(fm) { }
        protected FragmentPagerAdapter(FragmentManager fm, int behavior) : base(fm, behavior) { }
    }
}

namespace AndroidX.ViewPager.Widget
{
    public abstract class PagerAdapter : Java.Lang.Object
    {
        internal event Action Changed;

        public abstract int Count { get; }
        public abstract bool IsViewFromObject(View view, Java.Lang.Object @object);
        public virtual Java.Lang.Object InstantiateItem(ViewGroup container, int position) => throw new Java.Lang.Exception("Required method instantiateItem was not overridden");
        public virtual void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object) => throw new Java.Lang.Exception("Required method destroyItem was not overridden");
        public virtual Java.Lang.ICharSequence GetPageTitleFormatted(int position) => null;
        public virtual int GetItemPosition(Java.Lang.Object @object) => -1;
        public virtual void StartUpdate(ViewGroup container) { }
        public virtual void FinishUpdate(ViewGroup container) { }
        public virtual void NotifyDataSetChanged() => Changed?.Invoke();
    }

    /// <summary>Holds the pages near the current item as its children and shows the current one; changing the item tells the listeners.</summary>
    public class ViewPager : ViewGroup
    {
        PagerAdapter adapter;
        int current;
        readonly Dictionary<int, Java.Lang.Object> pages = new Dictionary<int, Java.Lang.Object>();
        bool dirty;
        readonly List<IOnPageChangeListener> listeners = new List<IOnPageChangeListener>();

        public ViewPager(Context context) : base(context) { }
        public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public event EventHandler<PageSelectedEventArgs> PageSelected;
        /// <summary>
        /// PageScrolled and PageScrollStateChanged are never raised here, and listeners never get
        /// OnPageScrolled or OnPageScrollStateChanged, since there is no swiping.
        /// </summary>
        public event EventHandler<PageScrolledEventArgs> PageScrolled;
        public event EventHandler<PageScrollStateChangedEventArgs> PageScrollStateChanged;
        internal event Action AdapterChanged;

        public int OffscreenPageLimit { get; set; } = 1;

        public PagerAdapter Adapter
        {
            get => adapter;
            set
            {
                if (adapter != null)
                {
                    adapter.Changed -= OnDataChanged;
                    DestroyPages(p => true);
                    RemoveAllViews();
                }
                adapter = value;
                current = 0;
                if (adapter != null) { adapter.Changed += OnDataChanged; }
                AdapterChanged?.Invoke();
                OnDataChanged();
            }
        }

        void OnDataChanged()
        {
            dirty = true;
            Screen.RequestLayout();
            AdapterChanged?.Invoke();
        }

        public int CurrentItem
        {
            get => current;
            set => SetCurrentItem(value, true);
        }

        /// <summary>
        /// smoothScroll is ignored and the page switches at once, where AndroidX animates.
        /// </summary>
        public void SetCurrentItem(int item, bool smoothScroll)
        {
            if (adapter == null || adapter.Count == 0) { return; }
            item = Math.Max(0, Math.Min(item, adapter.Count - 1));
            if (item == current) { return; }
            current = item;
            ShowCurrent();
            PageSelected?.Invoke(this, new PageSelectedEventArgs(item));
            foreach (var l in listeners.ToList()) { l.OnPageSelected(item); }
        }

        public void AddOnPageChangeListener(IOnPageChangeListener listener) => listeners.Add(listener);
        public void RemoveOnPageChangeListener(IOnPageChangeListener listener) => listeners.Remove(listener);
        public void ClearOnPageChangeListeners() => listeners.Clear();

        internal override void Layout()
        {
            if (dirty) { ShowCurrent(); }
            base.Layout();
        }

        void DestroyPages(Func<int, bool> which)
        {
            foreach (var position in pages.Keys.Where(which).ToList())
            {
                adapter.DestroyItem(this, position, pages[position]);
                pages.Remove(position);
            }
        }

        /// <summary>Keeps the pages within OffscreenPageLimit of the current item (the current one first), destroys the others and shows only the current one.</summary>
        void ShowCurrent()
        {
            dirty = false;
            if (adapter == null) { return; }
            int limit = Math.Max(1, OffscreenPageLimit);
            adapter.StartUpdate(this);
            // Pages are kept or dropped by position only; AndroidX instead asks GetItemPosition on
            // each data change to decide which pages to recreate.
            DestroyPages(p => p >= adapter.Count || Math.Abs(p - current) > limit);
            foreach (var position in new[] { current }.Concat(Enumerable.Range(current - limit, 2 * limit + 1)))
            {
                if (position >= 0 && position < adapter.Count && !pages.ContainsKey(position)) { pages[position] = adapter.InstantiateItem(this, position); }
            }
            adapter.FinishUpdate(this);
            pages.TryGetValue(current, out var shown);
            foreach (var child in Children)
            {
                child.Visibility = shown != null && adapter.IsViewFromObject(child, shown) ? ViewStates.Visible : ViewStates.Gone;
            }
        }

        public interface IOnPageChangeListener
        {
            void OnPageScrollStateChanged(int state);
            void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels);
            void OnPageSelected(int position);
        }

        public class PageSelectedEventArgs : EventArgs
        {
            public PageSelectedEventArgs(int position) { Position = position; }
            public int Position { get; }
        }

        public class PageScrolledEventArgs : EventArgs
        {
            public PageScrolledEventArgs(int position, float offset, int offsetPixels) { Position = position; PositionOffset = offset; PositionOffsetPixels = offsetPixels; }
            public int Position { get; }
            public float PositionOffset { get; }
            public int PositionOffsetPixels { get; }
        }

        public class PageScrollStateChangedEventArgs : EventArgs
        {
            public PageScrollStateChangedEventArgs(int state) { State = state; }
            public int State { get; }
        }
    }
}
