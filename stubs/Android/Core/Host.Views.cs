// Stand-in for the Android platform: what the device does to the screen (find, list, tap, type,
// choose items, menus), always on the UI thread after a layout pass.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Views;
using Android.Widget;

namespace Android.StandIn
{
    public static partial class Screen
    {
        /// <summary>The roots on screen, bottom first: the activity's content, then each open dialog's.</summary>
        public static IReadOnlyList<View> Roots()
        {
            var roots = new List<View>();
            var activity = Host.CurrentActivity;
            if (activity != null) { roots.Add(activity.ContentRoot); }
            roots.AddRange(Host.ShownDialogs.Select(d => (View)d.Content));
            return roots;
        }

        static int layoutPending;

        /// <summary>What a finger reaches: the top open dialog (dialogs are modal), else the activity's content.</summary>
        public static IReadOnlyList<View> TouchRoots()
        {
            var roots = Roots();
            return roots.Count == 0 ? roots : new[] { roots[roots.Count - 1] };
        }

        /// <summary>Lets every list on screen ask its adapter for its items (must run on the UI thread).</summary>
        public static void Layout()
        {
            foreach (var root in Roots()) { root.Layout(); }
        }

        /// <summary>Schedules one layout pass of the screen (after a list's data, a visibility or the view tree changed).</summary>
        internal static void RequestLayout()
        {
            if (System.Threading.Interlocked.Exchange(ref layoutPending, 1) == 1) { return; }
            Host.Post(() =>
            {
                System.Threading.Interlocked.Exchange(ref layoutPending, 0);
                Layout();
            });
        }

        /// <summary>The views shown under the root, depth first (hidden and gone subtrees left out).</summary>
        public static IEnumerable<View> Visible(View root)
        {
            if (root == null || root.Visibility != ViewStates.Visible) { yield break; }
            yield return root;
            if (root is ViewGroup g)
            {
                foreach (var c in g.Children.ToList())
                {
                    foreach (var v in Visible(c)) { yield return v; }
                }
            }
        }

        public static string IdName(View v) => v.Id > 0 ? ResourceTable.Name(v.Id) : null;

        /// <summary>The n-th shown view with that id name in the top dialog, or in the activity when no dialog is open; null when none.</summary>
        public static View Find(string idName, int n = 0)
        {
            int id = ResourceTable.Id("Id", idName);
            if (id == 0) { return null; }
            foreach (var root in TouchRoots())
            {
                var hits = Visible(root).Where(v => v.Id == id).ToList();
                if (hits.Count > n) { return hits[n]; }
                if (hits.Count > 0) { n -= hits.Count; }
            }
            return null;
        }

        /// <summary>A tap: the nearest view (itself or above) that listens for clicks gets it; a list row tells its list.</summary>
        public static bool Tap(View view)
        {
            for (var v = view; v != null; v = v.ParentView)
            {
                if (!v.Enabled) { return false; }
                if (v.HasClickHandler || v.HasTouchHandler) { v.DispatchTap(); return true; }
                if (v.ListItemPosition >= 0)
                {
                    switch (v.ParentView)
                    {
                        case ExpandableListView e: return e.ClickRow(v);
                        case AdapterView a: a.PerformItemClick(v, v.ListItemPosition, a.GetItemIdAtPosition(v.ListItemPosition)); return true;
                    }
                }
            }
            view.PerformClick();
            return false;
        }

        /// <summary>Taps a dialog button, or else the shown view with that text (case-insensitive).</summary>
        public static bool TapText(string text)
        {
            if (Host.ShownDialogs.LastOrDefault() is AlertDialog a && a.ClickButton(text)) { return true; }
            foreach (var root in TouchRoots())
            {
                var hit = Visible(root).OfType<TextView>().FirstOrDefault(t => string.Equals(t.Text?.Trim(), text, StringComparison.OrdinalIgnoreCase))
                    ?? Visible(root).OfType<TextView>().FirstOrDefault(t => string.Equals(t.Hint?.Trim(), text, StringComparison.OrdinalIgnoreCase));
                if (hit != null) { return Tap(hit); }
            }
            return Host.OpenNotification(text);
        }

        /// <summary>Types into an edit text: it takes the focus and its text is replaced (TextChanged fires).</summary>
        public static void Type(View view, string text)
        {
            var edit = view as TextView ?? throw new ArgumentException(IdName(view) + " is not a text field");
            edit.RequestFocus();
            edit.Text = text;
        }

        /// <summary>Chooses item n of a list, grid, spinner, recycler, tab layout, pager or bottom navigation.</summary>
        public static void Choose(View view, int n)
        {
            switch (view)
            {
                case Spinner s:
                    if (n < 0 || n >= s.Count) { throw new ArgumentOutOfRangeException(nameof(n), "the spinner has " + s.Count + " items"); }
                    s.SetSelection(n);
                    break;
                case AdapterView a:
                    Tap(Row(a, n));
                    break;
                case AndroidX.RecyclerView.Widget.RecyclerView r:
                    Tap(Row(r, n));
                    break;
                case Google.Android.Material.Tabs.TabLayout t:
                    (t.GetTabAt(n) ?? throw new ArgumentOutOfRangeException(nameof(n), "the tab layout has " + t.TabCount + " tabs")).Select();
                    break;
                case AndroidX.ViewPager.Widget.ViewPager p:
                    p.CurrentItem = n;
                    break;
                case Google.Android.Material.BottomNavigation.BottomNavigationView b:
                    b.Select(b.Menu.GetItem(n));
                    break;
                default:
                    throw new ArgumentException(IdName(view) + " (" + view.GetType().Name + ") has no items");
            }
        }

        static bool Listens(View v) => v.HasClickHandler || v.HasTouchHandler;

        /// <summary>
        /// A finger on the middle of row n: down through the children that fill the row's width, the deepest
        /// one that listens for clicks takes it; else the first listening view in the row; else the row (the list's item click).
        /// </summary>
        static View Row(ViewGroup list, int n)
        {
            var row = list.Children.FirstOrDefault(c => c.ListItemPosition == n) ?? throw new ArgumentOutOfRangeException(nameof(n), "the list shows " + list.ChildCount + " items");
            View hit = Listens(row) ? row : null;
            for (var v = row; v is ViewGroup g;)
            {
                var filling = g.Children.Where(c => c.Visibility == ViewStates.Visible && c.LayoutParameters?.Width == ViewGroup.LayoutParams.MatchParent).ToList();
                if (filling.Count != 1) { break; }
                v = filling[0];
                if (Listens(v)) { hit = v; }
            }
            return hit ?? Visible(row).FirstOrDefault(Listens) ?? row;
        }

        /// <summary>Selects the bottom-navigation item with that id name, else the activity's options-menu item.</summary>
        public static bool Menu(string idName)
        {
            int id = ResourceTable.Id("Id", idName);
            foreach (var root in TouchRoots())
            {
                foreach (var nav in Visible(root).OfType<Google.Android.Material.BottomNavigation.BottomNavigationView>())
                {
                    var item = nav.Menu.FindItem(id);
                    if (item != null) { nav.Select(item); return true; }
                }
            }
            var activity = Host.CurrentActivity;
            if (activity == null) { return false; }
            var menu = new Android.Views.Menu();
            activity.OnCreateOptionsMenu(menu);
            var option = menu.FindItem(id);
            return option != null && activity.OnOptionsItemSelected(option);
        }
    }
}
