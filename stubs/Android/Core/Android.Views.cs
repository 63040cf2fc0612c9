// Stand-in for the Android platform: Android.Views (views keeping their state and raising their
// events, view groups, the layout inflater over the app's layout XML, menus, windows) and
// Android.Views.InputMethods.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.StandIn;

namespace Android.Views
{
    /// <summary>
    /// Imitates Android views in memory. Views keep their properties and raise their events only
    /// when code calls them, and view groups hold their children in a list. The layout inflater
    /// reads the app's layout XML and maps each tag to a class by reflection. It builds the tree
    /// and applies a few android attributes, caching documents and tag lookups in static
    /// dictionaries. Nothing is drawn: positions are zero and measuring gives fixed sizes. The menu
    /// inflater, windows and display keep only values, and the input method calls do nothing.
    /// </summary>
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }
    public enum DescendantFocusability { BeforeDescendants = 131072, AfterDescendants = 262144, BlockDescendants = 393216 }
    public enum FocusSearchDirection { Backward = 1, Forward = 2, Left = 17, Up = 33, Right = 66, Down = 130 }
    [Flags]
    public enum GravityFlags { NoGravity = 0, CenterHorizontal = 1, Left = 3, Right = 5, CenterVertical = 16, Center = 17, Top = 48, Bottom = 80, Start = 8388611, End = 8388613 }
    public enum MeasureSpecMode { Unspecified = 0, Exactly = 1073741824, AtMost = -2147483648 }
    public enum MotionEventActions { Down = 0, Up = 1, Move = 2, Cancel = 3, Outside = 4, Scroll = 8, Mask = 255 }
    [Flags]
    public enum SoftInput { StateUnspecified = 0, StateHidden = 2, StateAlwaysHidden = 3, StateVisible = 4, AdjustResize = 16, AdjustPan = 32 }
    public enum WindowFeatures { NoTitle = 1 }
    [Flags]
    public enum WindowManagerFlags { KeepScreenOn = 128, Fullscreen = 1024, Secure = 8192, TranslucentStatus = 67108864, DrawsSystemBarBackgrounds = -2147483648 }
    public enum Keycode { Back = 4, Enter = 66 }
    public enum KeyEventActions { Down = 0, Up = 1 }

    public interface IViewParent
    {
        void RequestDisallowInterceptTouchEvent(bool disallowIntercept);
        IViewParent Parent { get; }
    }

    public class KeyEvent : Java.Lang.Object
    {
        public KeyEvent(KeyEventActions action, Keycode code) { Action = action; KeyCode = code; }
        public KeyEventActions Action { get; }
        public Keycode KeyCode { get; }
    }

    public class MotionEvent : Java.Lang.Object
    {
        public MotionEvent(MotionEventActions action) { Action = action; }
        public MotionEventActions Action { get; }
        public MotionEventActions ActionMasked => Action & MotionEventActions.Mask;
        /// <summary>
        /// Every coordinate is 0 here; Android gives the touch position.
        /// </summary>
        public float GetX() => 0;
        public float GetY() => 0;
        public float RawX => 0;
        public float RawY => 0;
    }

    sealed class WindowTokenBinder : Java.Lang.Object, Android.OS.IBinder
    {
        public static readonly WindowTokenBinder Instance = new WindowTokenBinder();
    }

    public class View : Java.Lang.Object
    {
        public const int NoId = -1;

        EventHandler click;
        IOnClickListener clickListener;
        IOnTouchListener touchListener;
        bool focused;
        int measuredWidth, measuredHeight;

        public View(Context context) { Context = context; }
        public View(Context context, Android.Util.IAttributeSet attrs) : this(context) { }
        public View(Context context, Android.Util.IAttributeSet attrs, int defStyleAttr) : this(context) { }
        public View(Context context, Android.Util.IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context) { }

        public Context Context { get; }
        public virtual int Id { get; set; } = NoId;
        ViewStates visibility;

        public ViewStates Visibility
        {
            get => visibility;
            set
            {
                if (visibility == value) { return; }
                visibility = value;
                Screen.RequestLayout();
            }
        }
        public virtual bool Enabled { get; set; } = true;
        public bool Clickable { get; set; }
        public bool LongClickable { get; set; }
        public bool Focusable { get; set; }
        public bool FocusableInTouchMode { get; set; }
        public virtual bool Selected { get; set; }
        public bool Pressed { get; set; }
        public bool Activated { get; set; }
        public bool NestedScrollingEnabled { get; set; }
        public float Alpha { get; set; } = 1f;
        public float Rotation { get; set; }
        public float TranslationX { get; set; }
        public float TranslationY { get; set; }
        public float ScaleX { get; set; } = 1f;
        public float ScaleY { get; set; } = 1f;
        public Java.Lang.Object Tag { get; set; }
        public string ContentDescription { get; set; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public Android.Graphics.Drawables.Drawable Background { get; set; }
        public int PaddingLeft { get; private set; }
        public int PaddingTop { get; private set; }
        public int PaddingRight { get; private set; }
        public int PaddingBottom { get; private set; }
        public int ScrollX { get; private set; }
        public int ScrollY { get; private set; }
        /// <summary>
        /// Always the same binder here; Android gives null for a view that is not attached to a
        /// window.
        /// </summary>
        public Android.OS.IBinder WindowToken => WindowTokenBinder.Instance;
        public View RootView { get { var v = this; while (v.ParentView != null) { v = v.ParentView; } return v; } }

        /// <summary>The parent view group (Parent is the IViewParent of Android).</summary>
        public ViewGroup ParentView { get; internal set; }
        public IViewParent Parent => ParentView;

        /// <summary>The row number of this view in its list (adapter views), else -1.</summary>
        public int ListItemPosition { get; internal set; } = -1;
        internal int GroupPosition { get; set; } = -1;
        internal int ChildPosition { get; set; } = -1;

        /// <summary>The layout pass: lists ask their adapters for their items.</summary>
        internal virtual void Layout() { }

        /// <summary>The XML tag this view was inflated from (for the device's listing), or null.</summary>
        internal string XmlTag { get; set; }

        public bool IsShown
        {
            get
            {
                for (var v = this; v != null; v = v.ParentView) { if (v.Visibility != ViewStates.Visible) { return false; } }
                return true;
            }
        }

        public event EventHandler Click { add => click += value; remove => click -= value; }
        public event EventHandler<LongClickEventArgs> LongClick;
        public event EventHandler<FocusChangeEventArgs> FocusChange;
        public event EventHandler<ScrollChangeEventArgs> ScrollChange;
        public event EventHandler<TouchEventArgs> Touch;

        public void SetOnClickListener(IOnClickListener listener) => clickListener = listener;
        public void SetOnTouchListener(IOnTouchListener listener) => touchListener = listener;

        /// <summary>True when something listens for a click on this view.</summary>
        public virtual bool HasClickHandler => click != null || clickListener != null;

        /// <summary>True when something listens for touches on this view.</summary>
        public bool HasTouchHandler => touchListener != null || Touch != null;

        /// <summary>A finger down and up on the view: touch listeners first; when none consumes it, a click.</summary>
        public bool DispatchTap()
        {
            bool consumed = false;
            foreach (var action in new[] { MotionEventActions.Down, MotionEventActions.Up })
            {
                var e = new MotionEvent(action);
                if (touchListener != null && touchListener.OnTouch(this, e)) { consumed = true; }
                if (Touch != null)
                {
                    var args = new TouchEventArgs(true, e);
                    Touch(this, args);
                    consumed |= args.Handled;
                }
            }
            return consumed || PerformClick();
        }

        public virtual bool PerformClick()
        {
            // Android's PerformClick calls the listener whether or not the view is enabled. This
            // stub returns false without calling anything for a disabled view.
            if (!Enabled) { return false; }
            bool handled = HasClickHandler;
            click?.Invoke(this, EventArgs.Empty);
            clickListener?.OnClick(this);
            return handled;
        }

        public bool PerformLongClick()
        {
            // Handled starts as true, so this returns true even when no handler runs; Android
            // returns false when nothing handles the long click.
            var e = new LongClickEventArgs(true);
            LongClick?.Invoke(this, e);
            return e.Handled;
        }

        public View FindViewById(int id) => FindViewTraversal(id);
        public T FindViewById<T>(int id) where T : View => (T)FindViewTraversal(id);
        internal virtual View FindViewTraversal(int id) => id == Id ? this : null;
        public View FindViewWithTag(Java.Lang.Object tag) => Equals(Tag, tag) ? this : (this as ViewGroup)?.Children.Select(c => c.FindViewWithTag(tag)).FirstOrDefault(v => v != null);

        public bool HasFocus => FindFocus() != null;
        public bool IsFocused => focused;
        public virtual View FindFocus() => focused ? this : null;

        public bool RequestFocus()
        {
            // Unlike Android, focus is taken regardless of Focusable, visibility or Enabled, and
            // the call always returns true. Every other view in the tree is unfocused first, so
            // FocusChange fires on the old holder before the new one.
            foreach (var v in RootView.Descendants()) { v.SetFocused(false); }
            SetFocused(true);
            return true;
        }

        public void ClearFocus() => SetFocused(false);

        void SetFocused(bool value)
        {
            if (focused == value) { return; }
            focused = value;
            FocusChange?.Invoke(this, new FocusChangeEventArgs(true, value));
        }

        /// <summary>This view and all below it, depth first.</summary>
        public IEnumerable<View> Descendants()
        {
            yield return this;
            if (this is ViewGroup g)
            {
                foreach (var c in g.Children.ToList()) { foreach (var d in c.Descendants()) { yield return d; } }
            }
        }

        public bool Post(Action action) { Host.Post(action); return true; }
        public bool PostDelayed(Action action, long delayMillis) { Host.PostDelayed(action, delayMillis); return true; }

        public void SetPadding(int left, int top, int right, int bottom) { PaddingLeft = left; PaddingTop = top; PaddingRight = right; PaddingBottom = bottom; }
        public void SetBackgroundColor(Android.Graphics.Color color) => Background = new Android.Graphics.Drawables.ColorDrawable(color);
        public void SetBackgroundResource(int resId) => Background = new Android.Graphics.Drawables.Drawable(resId);
        public void SetBackgroundDrawable(Android.Graphics.Drawables.Drawable d) => Background = d;
        public void ScrollTo(int x, int y)
        {
            int ox = ScrollX, oy = ScrollY;
            ScrollX = x;
            ScrollY = y;
            // Android reports a scroll change only when the position differs; here ScrollChange
            // fires on every call, even with unchanged values.
            ScrollChange?.Invoke(this, new ScrollChangeEventArgs(x, y, ox, oy));
        }
        public void ScrollBy(int x, int y) => ScrollTo(ScrollX + x, ScrollY + y);
        /// <summary>
        /// These do nothing here. On Android they schedule a layout or redraw, and BringToFront
        /// moves the view to the end of its parent's children.
        /// </summary>
        public void RequestLayout() { }
        public void Invalidate() { }
        public void BringToFront() { }

        public int MeasuredWidth => measuredWidth;
        public int MeasuredHeight => measuredHeight;
        /// <summary>
        /// Width and Height are the measured size here, and Left and Top are always 0; on Android
        /// they come from the layout pass.
        /// </summary>
        public int Width => measuredWidth;
        public int Height => measuredHeight;
        public int Left => 0;
        public int Top => 0;

        public void Measure(int widthMeasureSpec, int heightMeasureSpec) => OnMeasure(widthMeasureSpec, heightMeasureSpec);

        /// <summary>
        /// Android sizes from the suggested minimum (background, minimum width and height). Here
        /// the content width is 0 and the height comes from ContentHeight: 48 for a view, the
        /// children's sum for a group, and 0 when gone.
        /// </summary>
        protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec) =>
            SetMeasuredDimension(GetDefaultSize(0, widthMeasureSpec), GetDefaultSize(ContentHeight(), heightMeasureSpec));

        internal virtual int ContentHeight() => Visibility == ViewStates.Gone ? 0 : 48;

        protected void SetMeasuredDimension(int measuredWidth, int measuredHeight)
        {
            this.measuredWidth = measuredWidth;
            this.measuredHeight = measuredHeight;
        }

        /// <summary>
        /// For AtMost Android returns the spec size outright. This stub keeps the smaller of the
        /// two, so an AtMost spec of 100 with size 48 gives 48 where Android gives 100.
        /// </summary>
        public static int GetDefaultSize(int size, int measureSpec)
        {
            var mode = MeasureSpec.GetMode(measureSpec);
            return mode == MeasureSpecMode.Exactly || (mode == MeasureSpecMode.AtMost && MeasureSpec.GetSize(measureSpec) < size)
                ? MeasureSpec.GetSize(measureSpec) : size;
        }

        protected virtual void OnFinishInflate() { }
        internal void FinishInflate() => OnFinishInflate();

        /// <summary>Applies the Android attributes of the view's XML element (id, visibility, enabled; subclasses add theirs).</summary>
        internal virtual void ApplyAttributes(XmlAttributes a)
        {
            var id = a.Android("id");
            if (id != null) { Id = ResourceTable.Resolve(id); }
            switch (a.Android("visibility"))
            {
                case "gone": Visibility = ViewStates.Gone; break;
                case "invisible": Visibility = ViewStates.Invisible; break;
            }
            if (a.Android("enabled") == "false") { Enabled = false; }
            if (a.Android("clickable") == "true") { Clickable = true; }
            if (a.Android("tag") is string tag) { Tag = ResourceTable.Text(tag); }
            if (a.Android("contentDescription") is string cd) { ContentDescription = ResourceTable.Text(cd); }
        }

        public override string ToString() => GetType().Name + "#" + (ResourceTable.Name(Id) ?? Id.ToString());

        public interface IOnClickListener
        {
            void OnClick(View v);
        }

        public interface IOnTouchListener
        {
            bool OnTouch(View v, MotionEvent e);
        }

        public interface IOnLongClickListener
        {
            bool OnLongClick(View v);
        }

        public static class MeasureSpec
        {
            const int ModeMask = unchecked((int)0xC0000000);
            public static MeasureSpecMode GetMode(int measureSpec) => (MeasureSpecMode)(measureSpec & ModeMask);
            public static int GetSize(int measureSpec) => measureSpec & ~ModeMask;
            public static int MakeMeasureSpec(int size, MeasureSpecMode mode) => (size & ~ModeMask) | ((int)mode & ModeMask);
        }

        public class LongClickEventArgs : EventArgs
        {
            public LongClickEventArgs(bool handled) { Handled = handled; }
            public bool Handled { get; set; }
        }

        public class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool handled, bool hasFocus) { Handled = handled; HasFocus = hasFocus; }
            public bool Handled { get; set; }
            public bool HasFocus { get; }
        }

        public class ScrollChangeEventArgs : EventArgs
        {
            public ScrollChangeEventArgs(int x, int y, int oldX, int oldY) { ScrollX = x; ScrollY = y; OldScrollX = oldX; OldScrollY = oldY; }
            public int ScrollX { get; }
            public int ScrollY { get; }
            public int OldScrollX { get; }
            public int OldScrollY { get; }
            /// <summary>
            /// Always null here; Android passes the view whose scroll changed.
            /// </summary>
            public View V => null;
        }

        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e) { Handled = handled; Event = e; }
            public bool Handled { get; set; }
            public MotionEvent Event { get; }
        }
    }

    public class ViewGroup : View, IViewParent
    {
        readonly List<View> children = new List<View>();

        public ViewGroup(Context context) : base(context) { }
        public ViewGroup(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }
        public ViewGroup(Context context, Android.Util.IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        public IReadOnlyList<View> Children => children;
        public int ChildCount => children.Count;
        public DescendantFocusability DescendantFocusability { get; set; }
        public bool ClipToPadding { get; set; }
        public bool ClipChildren { get; set; }
        IViewParent IViewParent.Parent => ParentView;

        public View GetChildAt(int index) => index >= 0 && index < children.Count ? children[index] : null;
        public int IndexOfChild(View child) => children.IndexOf(child);

        public virtual void AddView(View child) => AddView(child, -1);
        public virtual void AddView(View child, int index)
        {
            // Android throws IllegalStateException with this message; here it is a
            // Java.Lang.Exception.
            if (child.ParentView != null) { throw new Java.Lang.Exception("The specified child already has a parent. You must call removeView() on the child's parent first."); }
            child.LayoutParameters ??= GenerateDefaultLayoutParams();
            child.ParentView = this;
            if (index < 0 || index > children.Count) { children.Add(child); } else { children.Insert(index, child); }
            Screen.RequestLayout();
        }
        public virtual void AddView(View child, LayoutParams lp) { child.LayoutParameters = lp; AddView(child, -1); }
        public virtual void AddView(View child, int width, int height) => AddView(child, GenerateLayoutParams(width, height));
        public virtual void AddView(View child, int index, LayoutParams lp) { child.LayoutParameters = lp; AddView(child, index); }

        public virtual void RemoveView(View view)
        {
            if (children.Remove(view)) { view.ParentView = null; }
        }
        public void RemoveViewAt(int index) => RemoveView(children[index]);
        public virtual void RemoveAllViews()
        {
            foreach (var c in children) { c.ParentView = null; }
            children.Clear();
        }
        public void RemoveAllViewsInLayout() => RemoveAllViews();

        /// <summary>
        /// Does nothing here; Android passes the request up the parent chain.
        /// </summary>
        public void RequestDisallowInterceptTouchEvent(bool disallowIntercept) { }

        /// <summary>Gone views are not laid out (their lists are not asked for items), as on Android.</summary>
        internal override void Layout()
        {
            foreach (var c in children.ToList()) { if (c.Visibility != ViewStates.Gone) { c.Layout(); } }
        }

        internal virtual LayoutParams GenerateDefaultLayoutParams() => new MarginLayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
        internal virtual LayoutParams GenerateLayoutParams(int width, int height) => new MarginLayoutParams(width, height);

        internal override View FindViewTraversal(int id)
        {
            if (id == Id) { return this; }
            foreach (var c in children.ToList())
            {
                var v = c.FindViewTraversal(id);
                if (v != null) { return v; }
            }
            return null;
        }

        public override View FindFocus() => base.FindFocus() ?? children.Select(c => c.FindFocus()).FirstOrDefault(v => v != null);

        internal override int ContentHeight() =>
            Visibility == ViewStates.Gone ? 0 : children.Sum(c => { c.Measure(0, 0); return c.MeasuredHeight; });

        public static int GetChildMeasureSpec(int spec, int padding, int childDimension)
        {
            int size = Math.Max(0, MeasureSpec.GetSize(spec) - padding);
            if (childDimension >= 0) { return MeasureSpec.MakeMeasureSpec(childDimension, MeasureSpecMode.Exactly); }
            var mode = MeasureSpec.GetMode(spec);
            if (childDimension == LayoutParams.MatchParent && mode != MeasureSpecMode.Unspecified) { return MeasureSpec.MakeMeasureSpec(size, mode); }
            return MeasureSpec.MakeMeasureSpec(size, mode == MeasureSpecMode.Unspecified ? MeasureSpecMode.Unspecified : MeasureSpecMode.AtMost);
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int FillParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height) { Width = width; Height = height; }
            public LayoutParams(LayoutParams source) : this(source.Width, source.Height) { }
            public int Width { get; set; }
            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height) { }
            public MarginLayoutParams(LayoutParams source) : base(source) { }
            public int LeftMargin { get; set; }
            public int TopMargin { get; set; }
            public int RightMargin { get; set; }
            public int BottomMargin { get; set; }
            public void SetMargins(int left, int top, int right, int bottom) { LeftMargin = left; TopMargin = top; RightMargin = right; BottomMargin = bottom; }
        }
    }

    /// <summary>The attributes of one XML element of a layout, as the inflater and custom views read them.</summary>
    internal sealed class XmlAttributes : Java.Lang.Object, Android.Util.IAttributeSet
    {
        readonly List<XAttribute> attributes;

        internal XmlAttributes(XElement element)
        {
            attributes = element.Attributes().Where(a => !a.IsNamespaceDeclaration).ToList();
        }

        public string Android(string name) => Get(ResourceTable.AndroidNs, name);
        public string App(string name) => Get(ResourceTable.AppNs, name);
        public string Get(XNamespace ns, string name) => attributes.FirstOrDefault(a => a.Name == ns + name)?.Value;

        public int AttributeCount => attributes.Count;
        public string GetAttributeName(int index) => attributes[index].Name.LocalName;
        public string GetAttributeValue(int index) => attributes[index].Value;
        public string GetAttributeValue(string namespaceUri, string name) => Get(XNamespace.Get(namespaceUri ?? ""), name);
    }

    public class LayoutInflater : Java.Lang.Object
    {
        static readonly Dictionary<string, Type> tagTypes = new Dictionary<string, Type>();
        static readonly Dictionary<string, XElement> documents = new Dictionary<string, XElement>();

        LayoutInflater(Context context) { Context = context; }

        public Context Context { get; }

        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var name = ResourceTable.Name(resource) ?? throw new Android.Content.Res.Resources.NotFoundException("Resource ID #0x" + resource.ToString("x"));
            var element = Load(ResourceTable.LayoutPath(name));
            if (element.Name.LocalName == "merge")
            {
                // Android throws an InflateException here; this stub throws a plain
                // Java.Lang.Exception with the same message.
                if (root == null || !attachToRoot) { throw new Java.Lang.Exception("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true"); }
                InflateChildren(element, root);
                return root;
            }
            var view = Create(element, root);
            if (root != null)
            {
                view.LayoutParameters = root.GenerateLayoutParams(Dimension(element, "layout_width"), Dimension(element, "layout_height"));
                if (attachToRoot)
                {
                    root.AddView(view);
                    return root;
                }
            }
            return view;
        }

        static XElement Load(string path)
        {
            lock (documents)
            {
                if (!documents.TryGetValue(path, out var e))
                {
                    if (!File.Exists(path)) { throw new Android.Content.Res.Resources.NotFoundException("layout file missing: " + Path.GetFileName(path)); }
                    documents[path] = e = XDocument.Load(path).Root;
                }
                return e;
            }
        }

        static int Dimension(XElement e, string name)
        {
            var v = (string)e.Attribute(ResourceTable.AndroidNs + name);
            switch (v)
            {
                case null: case "wrap_content": return ViewGroup.LayoutParams.WrapContent;
                case "match_parent": case "fill_parent": return ViewGroup.LayoutParams.MatchParent;
                default:
                    var digits = new string(v.TakeWhile(c => char.IsDigit(c) || c == '.').ToArray());
                    return double.TryParse(digits, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var d) ? (int)d : ViewGroup.LayoutParams.WrapContent;
            }
        }

        void InflateChildren(XElement parentElement, ViewGroup parent)
        {
            foreach (var child in parentElement.Elements())
            {
                switch (child.Name.LocalName)
                {
                    case "include":
                        var layout = (string)child.Attribute("layout");
                        int layoutId = ResourceTable.Resolve(layout);
                        if (Load(ResourceTable.LayoutPath(ResourceTable.Name(layoutId) ?? ResourceTable.ParseRef(layout).Value.Name)).Name.LocalName == "merge")
                        {
                            Inflate(layoutId, parent, true);
                            break;
                        }
                        var included = Inflate(layoutId, parent, false);
                        var a = new XmlAttributes(child);
                        if (a.Android("id") != null) { included.Id = ResourceTable.Resolve(a.Android("id")); }
                        if (a.Android("visibility") != null) { included.ApplyAttributes(new XmlAttributes(new XElement("include", child.Attribute(ResourceTable.AndroidNs + "visibility")))); }
                        if (child.Attribute(ResourceTable.AndroidNs + "layout_width") != null)
                        {
                            included.LayoutParameters = parent.GenerateLayoutParams(Dimension(child, "layout_width"), Dimension(child, "layout_height"));
                        }
                        parent.AddView(included);
                        break;
                    // Ignored here; Android gives focus to the enclosing view.
                    case "requestFocus":
                        break;
                    default:
                        var view = Create(child, parent);
                        parent.AddView(view, parent.GenerateLayoutParams(Dimension(child, "layout_width"), Dimension(child, "layout_height")));
                        break;
                }
            }
        }

        View Create(XElement element, ViewGroup parent)
        {
            var tag = element.Name.LocalName == "view" ? (string)element.Attribute("class") : element.Name.LocalName;
            // A tag with no matching class becomes a ViewGroup if it has child elements, else a
            // plain View; Android fails the inflation with an InflateException.
            var type = TypeOf(tag) ?? (element.HasElements ? typeof(ViewGroup) : typeof(View));
            var attrs = new XmlAttributes(element);
            View view;
            var withAttrs = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(Context), typeof(Android.Util.IAttributeSet) }, null);
            try
            {
                view = withAttrs != null
                    ? (View)withAttrs.Invoke(new object[] { Context, attrs })
                    : (View)Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { Context }, null);
            }
            catch (TargetInvocationException e)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
            view.XmlTag = tag;
            view.ApplyAttributes(attrs);
            if (view is ViewGroup group)
            {
                InflateChildren(element, group);
            }
            view.FinishInflate();
            return view;
        }

        /// <summary>The class of a layout tag: bare names in Android.Widget/Views/Webkit, dotted names by full name (case-insensitive, "com." dropped).</summary>
        internal static Type TypeOf(string tag)
        {
            lock (tagTypes)
            {
                if (tagTypes.TryGetValue(tag, out var known)) { return known; }
                Type found = null;
                if (!tag.Contains('.'))
                {
                    var own = typeof(View).Assembly;
                    found = new[] { "Android.Widget.", "Android.Views.", "Android.Webkit." }.Select(ns => own.GetType(ns + tag)).FirstOrDefault(t => t != null);
                }
                else
                {
                    var assemblies = AppDomain.CurrentDomain.GetAssemblies().ToList();
                    if (Host.AppAssembly != null && !assemblies.Contains(Host.AppAssembly)) { assemblies.Add(Host.AppAssembly); }
                    var names = new List<string> { tag };
                    if (tag.StartsWith("com.", StringComparison.OrdinalIgnoreCase)) { names.Add(tag.Substring(4)); }
                    foreach (var name in names)
                    {
                        foreach (var a in assemblies)
                        {
                            found = a.GetType(name, false, true);
                            if (found != null) { break; }
                        }
                        if (found != null) { break; }
                    }
                }
                if (found != null && !typeof(View).IsAssignableFrom(found)) { found = null; }
                tagTypes[tag] = found;
                return found;
            }
        }
    }

    public interface IMenu
    {
        IMenuItem Add(string title);
        IMenuItem Add(int groupId, int itemId, int order, string title);
        IMenuItem FindItem(int id);
        IMenuItem GetItem(int index);
        int Size();
        void Clear();
        void RemoveItem(int id);
    }

    public interface IMenuItem
    {
        int ItemId { get; }
        int GroupId { get; }
        int Order { get; }
        bool IsChecked { get; }
        bool IsVisible { get; }
        bool IsEnabled { get; }
        bool IsCheckable { get; }
        string Title { get; }
        Java.Lang.ICharSequence TitleFormatted { get; }
        int IconResId { get; }
        IMenuItem SetChecked(bool isChecked);
        IMenuItem SetCheckable(bool checkable);
        IMenuItem SetIcon(int iconRes);
        IMenuItem SetTitle(string title);
        IMenuItem SetVisible(bool visible);
        IMenuItem SetEnabled(bool enabled);
    }

    /// <summary>A menu: items kept in order; Changed tells its view to rebuild.</summary>
    internal class Menu : Java.Lang.Object, IMenu
    {
        readonly List<IMenuItem> items = new List<IMenuItem>();

        internal event Action Changed;

        /// <summary>The items by their order (equal orders keep the order they were added in).</summary>
        internal IReadOnlyList<IMenuItem> Items => items.OrderBy(i => i.Order).ToList();

        /// <summary>Checking an item unchecks the others (a bottom navigation's menu).</summary>
        internal bool Exclusive { get; set; }

        public IMenuItem Add(string title) => Add(0, 0, 0, title);
        public IMenuItem Add(int groupId, int itemId, int order, string title)
        {
            var item = new AndroidX.AppCompat.View.Menu.MenuItemImpl(this, groupId, itemId, order, title);
            items.Add(item);
            Changed?.Invoke();
            return item;
        }
        public IMenuItem FindItem(int id) => items.FirstOrDefault(i => i.ItemId == id);
        public IMenuItem GetItem(int index) => Items[index];
        public int Size() => items.Count;
        public void Clear() { items.Clear(); Changed?.Invoke(); }
        public void RemoveItem(int id) { items.RemoveAll(i => i.ItemId == id); Changed?.Invoke(); }
        internal void ItemChanged() => Changed?.Invoke();

        internal void Checked(IMenuItem item)
        {
            if (!Exclusive) { return; }
            foreach (var other in items.Where(i => i != item && i.IsChecked).ToList()) { other.SetChecked(false); }
        }
    }

    public class MenuInflater : Java.Lang.Object
    {
        readonly Context context;

        public MenuInflater(Context context) { this.context = context; }

        /// <summary>Adds the items of Resources/menu/{name}.xml (id, title, icon, checked, visible) to the menu.</summary>
        public void Inflate(int menuRes, IMenu menu)
        {
            var name = ResourceTable.Name(menuRes);
            var path = ResourceTable.MenuPath(name);
            // A missing menu file adds nothing here; Android throws Resources.NotFoundException
            // for an unknown menu id.
            if (!File.Exists(path)) { return; }
            // Items are read from every depth and added flat to the one menu with group 0. Android
            // builds sub-menus for nested menu elements and keeps group ids.
            foreach (var e in XDocument.Load(path).Root.Descendants().Where(x => x.Name.LocalName == "item"))
            {
                var a = new XmlAttributes(e);
                int.TryParse(a.Android("orderInCategory"), out int order);
                var item = menu.Add(0, ResourceTable.Resolve(a.Android("id")), order, ResourceTable.Text(a.Android("title") ?? ""));
                if (a.Android("icon") is string icon) { item.SetIcon(ResourceTable.Resolve(icon)); }
                if (a.Android("checked") == "true") { item.SetChecked(true); }
                if (a.Android("visible") == "false") { item.SetVisible(false); }
            }
        }
    }

    public class WindowManagerLayoutParams : ViewGroup.LayoutParams
    {
        public WindowManagerLayoutParams() : base(MatchParent, MatchParent) { }
        public GravityFlags Gravity { get; set; }
        public int X { get; set; }
        public int Y { get; set; }
        public float DimAmount { get; set; }
        public SoftInput SoftInputMode { get; set; }
        public WindowManagerFlags Flags { get; set; }
    }

    public class Window : Java.Lang.Object
    {
        internal Window(Context context) { Context = context; }

        public Context Context { get; }
        public WindowManagerLayoutParams Attributes { get; set; } = new WindowManagerLayoutParams();
        public View DecorView => (Context as Android.App.Activity)?.ContentRoot;
        public Android.Graphics.Drawables.Drawable Background { get; private set; }
        /// <summary>
        /// RequestFeature always reports success and SetStatusBarColor does nothing. Android throws
        /// when a feature is requested after content is added, and it colours the status bar.
        /// </summary>
        public bool RequestFeature(WindowFeatures featureId) => true;
        public void SetBackgroundDrawable(Android.Graphics.Drawables.Drawable drawable) => Background = drawable;
        public void SetBackgroundDrawableResource(int resId) => Background = new Android.Graphics.Drawables.Drawable(resId);
        public void SetLayout(int width, int height) { Attributes.Width = width; Attributes.Height = height; }
        public void SetSoftInputMode(SoftInput mode) => Attributes.SoftInputMode = mode;
        public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask) => Attributes.Flags = (Attributes.Flags & ~mask) | (flags & mask);
        public void AddFlags(WindowManagerFlags flags) => Attributes.Flags |= flags;
        public void ClearFlags(WindowManagerFlags flags) => Attributes.Flags &= ~flags;
        public void SetStatusBarColor(Android.Graphics.Color color) { }
        public void SetGravity(GravityFlags gravity) => Attributes.Gravity = gravity;
    }

    public interface IWindowManager : Android.Runtime.IJavaObject
    {
        Display DefaultDisplay { get; }
    }

    internal sealed class WindowManager : Java.Lang.Object, IWindowManager
    {
        public static readonly WindowManager Instance = new WindowManager();
        public Display DefaultDisplay { get; } = new Display();
    }

    public class Display : Java.Lang.Object
    {
        /// <summary>
        /// A fixed 1080 by 1920 screen; Android reports the real display size.
        /// </summary>
        public int Width => 1080;
        public int Height => 1920;
        public void GetSize(Android.Graphics.Point outSize) { outSize.X = Width; outSize.Y = Height; }
        public void GetMetrics(Android.Util.DisplayMetrics outMetrics) { outMetrics.WidthPixels = Width; outMetrics.HeightPixels = Height; }
    }
}

namespace Android.Views.InputMethods
{
    public enum HideSoftInputFlags { None = 0, ImplicitOnly = 1, NotAlways = 2 }
    public enum ShowFlags { Implicit = 1, Forced = 2 }
    public enum ImeAction { Unspecified = 0, None = 1, Go = 2, Search = 3, Send = 4, Next = 5, Done = 6, Previous = 7, ImeNull = 0 }

    /// <summary>There is no soft keyboard: the calls are accepted.</summary>
    public class InputMethodManager : Java.Lang.Object
    {
        public bool HideSoftInputFromWindow(Android.OS.IBinder windowToken, HideSoftInputFlags flags) => true;
        public bool HideSoftInputFromWindow(Android.OS.IBinder windowToken, int flags) => true;
        public bool ShowSoftInput(View view, ShowFlags flags) => true;
        public void ToggleSoftInput(ShowFlags showFlags, HideSoftInputFlags hideFlags) { }
        public void ToggleSoftInput(ShowFlags showFlags, int hideFlags) { }
        public bool IsActive => false;
    }
}
