// Stand-in for the Android platform: the Material components the app calls (bottom navigation,
// tabs, snackbar, buttons, text fields).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.StandIn;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Google.Android.Material.BottomNavigation
{
    public enum LabelVisibilityMode { LabelVisibilityAuto = -1, LabelVisibilitySelected = 0, LabelVisibilityLabeled = 1, LabelVisibilityUnlabeled = 2 }

    /// <summary>Items from its menu (app:menu or code), one item view each inside a BottomNavigationMenuView; choosing one tells the listener.</summary>
    public class BottomNavigationView : FrameLayout
    {
        readonly global::Android.Views.Menu menu = new global::Android.Views.Menu();
        readonly BottomNavigationMenuView menuView;

        public BottomNavigationView(Context context) : this(context, null) { }
        public BottomNavigationView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            menuView = new BottomNavigationMenuView(context);
            AddView(menuView);
            menu.Exclusive = true;
            menu.Changed += Rebuild;
        }
        public BottomNavigationView(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }

        public IMenu Menu => menu;
        /// <summary>
        /// The label mode and horizontal translation are only stored in this stub, while on Android
        /// they change how the item labels and icons are laid out.
        /// </summary>
        public LabelVisibilityMode LabelVisibilityMode { get; set; }
        public bool ItemHorizontalTranslationEnabled { get; set; }

        public event EventHandler<NavigationItemSelectedEventArgs> NavigationItemSelected;
        public event EventHandler<NavigationItemReselectedEventArgs> NavigationItemReselected;

        public int SelectedItemId
        {
            get => menu.Items.FirstOrDefault(i => i.IsChecked)?.ItemId ?? 0;
            set { var item = menu.FindItem(value); if (item != null) { Select(item); } }
        }

        public void InflateMenu(int resId) => new MenuInflater(Context).Inflate(resId, menu);

        internal override void ApplyAttributes(XmlAttributes a)
        {
            base.ApplyAttributes(a);
            if (a.App("menu") is string m) { InflateMenu(ResourceTable.Resolve(m)); }
        }

        void Rebuild()
        {
            var items = menu.Items.Where(i => i.IsVisible).ToList();
            if (menu.Items.Count > 0 && !menu.Items.Any(i => i.IsChecked)) { ((AndroidX.AppCompat.View.Menu.MenuItemImpl)menu.Items[0]).SetChecked(true); return; }
            if (menuView.Children.OfType<BottomNavigationItemView>().Select(v => v.ItemData).SequenceEqual(items)) { return; }
            menuView.RemoveAllViews();
            foreach (var item in items)
            {
                var view = new BottomNavigationItemView(Context, (AndroidX.AppCompat.View.Menu.MenuItemImpl)item) { Id = item.ItemId };
                view.Click += (s, e) => Select(item);
                menuView.AddView(view);
            }
        }

        /// <summary>The user chose the item: the listener runs; when it handles it, the item becomes the checked one.</summary>
        public void Select(IMenuItem item)
        {
            if (item.IsChecked && NavigationItemReselected != null)
            {
                NavigationItemReselected(this, new NavigationItemReselectedEventArgs(item));
                return;
            }
            var args = new NavigationItemSelectedEventArgs(true, item);
            NavigationItemSelected?.Invoke(this, args);
            if (args.Handled) { item.SetChecked(true); }
        }

        public class NavigationItemSelectedEventArgs : EventArgs
        {
            public NavigationItemSelectedEventArgs(bool handled, IMenuItem item) { Handled = handled; Item = item; }
            public bool Handled { get; set; }
            public IMenuItem Item { get; }
        }

        public class NavigationItemReselectedEventArgs : EventArgs
        {
            public NavigationItemReselectedEventArgs(IMenuItem item) { Item = item; }
            public IMenuItem Item { get; }
        }
    }

    public class BottomNavigationMenuView : ViewGroup
    {
#pragma warning disable CS0414
        bool mShiftingMode = true;
#pragma warning restore CS0414

        public BottomNavigationMenuView(Context context) : base(context) { }
    }

    public class BottomNavigationItemView : FrameLayout
    {
        internal BottomNavigationItemView(Context context, AndroidX.AppCompat.View.Menu.MenuItemImpl item) : base(context) { ItemData = item; }

        public AndroidX.AppCompat.View.Menu.MenuItemImpl ItemData { get; }
        public bool Shifting { get; private set; }
        public void SetShifting(bool shifting) => Shifting = shifting;
        public void SetChecked(bool isChecked) => ItemData.SetChecked(isChecked);
    }
}

namespace Google.Android.Material.FloatingActionButton
{
    public class FloatingActionButton : ImageView
    {
        public FloatingActionButton(Context context) : base(context) { }
        public FloatingActionButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}

namespace Google.Android.Material.Snackbar
{
    /// <summary>Shown once in the device's listing, like a toast.</summary>
    public class Snackbar : Java.Lang.Object
    {
        public const int LengthIndefinite = -2;
        public const int LengthShort = -1;
        public const int LengthLong = 0;

        Snackbar(string text) { Text = text; }

        public string Text { get; private set; }
        public string ActionText { get; private set; }
        Action<View> action;

        /// <summary>
        /// Make ignores the view and the duration here, whereas the Material Snackbar shows itself
        /// from a parent of the view and hides after the duration.
        /// </summary>
        public static Snackbar Make(View view, string text, int duration) => new Snackbar(text);
        public static Snackbar Make(View view, int resId, int duration) => new Snackbar(view.Context.GetString(resId));
        public Snackbar SetText(string text) { Text = text; return this; }
        /// <summary>
        /// The listener is stored but never called in this stub, whereas on Android tapping the
        /// action runs it.
        /// </summary>
        public Snackbar SetAction(string text, Action<View> listener) { ActionText = text; action = listener; return this; }
        public Snackbar SetActionTextColor(global::Android.Graphics.Color color) => this;
        /// <summary>
        /// Instead of a bar on screen, Show adds one toast line to the host, with the action text
        /// in brackets when one is set, e.g. "Saved [Undo]".
        /// </summary>
        public void Show() => Host.AddToast(ActionText == null ? Text : Text + " [" + ActionText + "]");
        /// <summary>
        /// Dismiss does nothing in this stub, while on Android it hides a showing snackbar.
        /// </summary>
        public void Dismiss() { }
    }
}

namespace Google.Android.Material.Tabs
{
    /// <summary>Tabs, each shown as a tab view (with its text view) in the strip that is the first child; a pager set up with it follows the selected tab.</summary>
    public class TabLayout : FrameLayout
    {
        public const int ModeScrollable = 0;
        public const int ModeFixed = 1;
        public const int ModeAuto = 2;
        public const int GravityFill = 0;
        public const int GravityCenter = 1;

        readonly List<Tab> tabs = new List<Tab>();
        readonly LinearLayout strip;
        AndroidX.ViewPager.Widget.ViewPager pager;
        Tab selected;

        public TabLayout(Context context) : this(context, null) { }
        public TabLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            strip = new LinearLayout(context);
            AddView(strip);
        }
        public TabLayout(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }

        /// <summary>
        /// Mode and gravity are only stored here, while Material lays the tabs out by them.
        /// </summary>
        public int TabMode { get; set; } = ModeFixed;
        public int TabGravity { get; set; }
        public int TabCount => tabs.Count;
        public int SelectedTabPosition => selected?.Position ?? -1;

        public event EventHandler<TabSelectedEventArgs> TabSelected;
        public event EventHandler<TabUnselectedEventArgs> TabUnselected;
        public event EventHandler<TabReselectedEventArgs> TabReselected;

        public Tab NewTab() => new Tab(this);
        public Tab GetTabAt(int index) => index >= 0 && index < tabs.Count ? tabs[index] : null;
        public void AddTab(Tab tab) => AddTab(tab, tabs.Count == 0);
        public void AddTab(Tab tab, bool setSelected)
        {
            tabs.Add(tab);
            strip.AddView(tab.View);
            Renumber();
            if (setSelected) { tab.Select(); }
        }
        public void RemoveAllTabs()
        {
            tabs.Clear();
            strip.RemoveAllViews();
            selected = null;
        }

        void Renumber()
        {
            for (int i = 0; i < tabs.Count; i++) { tabs[i].View.ListItemPosition = i; }
        }

        public void SetupWithViewPager(AndroidX.ViewPager.Widget.ViewPager viewPager)
        {
            if (pager != null) { pager.AdapterChanged -= PopulateFromPager; pager.PageSelected -= OnPageSelected; }
            pager = viewPager;
            if (pager == null) { return; }
            pager.AdapterChanged += PopulateFromPager;
            pager.PageSelected += OnPageSelected;
            PopulateFromPager();
        }

        void OnPageSelected(object sender, AndroidX.ViewPager.Widget.ViewPager.PageSelectedEventArgs e) => GetTabAt(e.Position)?.Select();

        void PopulateFromPager()
        {
            var adapter = pager.Adapter;
            int count = adapter?.Count ?? 0;
            if (count == tabs.Count) { return; }
            var texts = tabs.Select(t => t.Text).ToList();
            RemoveAllTabs();
            for (int i = 0; i < count; i++)
            {
                var tab = NewTab();
                tab.SetText(adapter.GetPageTitleFormatted(i)?.ToString() ?? (i < texts.Count ? texts[i] : null));
                AddTab(tab, false);
            }
            GetTabAt(pager.CurrentItem)?.Select();
        }

        internal void SelectTab(Tab tab)
        {
            if (selected == tab)
            {
                TabReselected?.Invoke(this, new TabReselectedEventArgs(tab));
                return;
            }
            var old = selected;
            selected = tab;
            if (old != null) { old.View.Selected = false; TabUnselected?.Invoke(this, new TabUnselectedEventArgs(old)); }
            tab.View.Selected = true;
            TabSelected?.Invoke(this, new TabSelectedEventArgs(tab));
            if (pager != null && pager.CurrentItem != tab.Position) { pager.CurrentItem = tab.Position; }
        }

        public class Tab : Java.Lang.Object
        {
            readonly TabLayout parent;
            readonly TextView text;

            internal Tab(TabLayout parent)
            {
                this.parent = parent;
                View = new TabView(parent.Context);
                text = new TextView(parent.Context);
                View.AddView(text);
                View.Click += (s, e) => Select();
            }

            internal LinearLayout View { get; }
            public string Text => text.Text;
            public Java.Lang.ICharSequence TextFormatted => text.TextFormatted;
            public int Position => parent.tabs.IndexOf(this);
            public bool IsSelected => parent.selected == this;
            public Java.Lang.Object Tag { get; set; }
            public View CustomView { get; private set; }

            public Tab SetText(string value) { text.Text = value; return this; }
            public Tab SetText(int resId) => SetText(parent.Context.GetString(resId));
            /// <summary>
            /// The icon resource is ignored in this stub, unlike Material, which shows the icon on
            /// the tab.
            /// </summary>
            public Tab SetIcon(int resId) => this;
            public Tab SetCustomView(View view)
            {
                CustomView = view;
                View.RemoveAllViews();
                View.AddView(view);
                return this;
            }
            public Tab SetCustomView(int layoutResId) => SetCustomView(LayoutInflater.From(parent.Context).Inflate(layoutResId, null));
            public void Select() => parent.SelectTab(this);
        }

        public class TabView : LinearLayout
        {
            public TabView(Context context) : base(context) { }
            public override bool HasClickHandler => true;
        }

        public class TabSelectedEventArgs : EventArgs
        {
            public TabSelectedEventArgs(Tab tab) { Tab = tab; }
            public Tab Tab { get; }
        }

        public class TabUnselectedEventArgs : TabSelectedEventArgs
        {
            public TabUnselectedEventArgs(Tab tab) : base(tab) { }
        }

        public class TabReselectedEventArgs : TabSelectedEventArgs
        {
            public TabReselectedEventArgs(Tab tab) : base(tab) { }
        }
    }
}

namespace Google.Android.Material.TextField
{
    public class TextInputLayout : LinearLayout
    {
        public TextInputLayout(Context context) : base(context) { }
        public TextInputLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public TextInputLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public string Hint { get; set; }
        /// <summary>
        /// Hint and Error are only stored, and ErrorEnabled does not follow them here, whereas
        /// Material shows the error under the field and turns error display on when a non-empty
        /// error is set.
        /// </summary>
        public string Error { get; set; }
        public bool ErrorEnabled { get; set; }
        public bool PasswordVisibilityToggleEnabled { get; set; }
        public EditText EditText => Descendants().OfType<EditText>().FirstOrDefault();
    }

}
