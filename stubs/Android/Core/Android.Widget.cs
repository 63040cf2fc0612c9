// Stand-in for the Android platform: Android.Widget. Views keep their state (text, hint, checked,
// selection, image source, adapter items as children) and raise their events when the device acts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.StandIn;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Widget
{
    public enum Orientation { Horizontal = 0, Vertical = 1 }
    public enum ToastLength { Short = 0, Long = 1 }

    public class TextView : View
    {
        string text = string.Empty;
        Java.Lang.ICharSequence formatted;
        readonly List<ITextWatcher> watchers = new List<ITextWatcher>();
        IOnEditorActionListener editorActionListener;
        IInputFilter[] filters = new IInputFilter[0];

        public TextView(Context context) : base(context) { }
        public TextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public TextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public TextView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr) { }

        public string Text
        {
            get => text;
            set => SetTextCore(value, null);
        }

        public Java.Lang.ICharSequence TextFormatted
        {
            get => formatted ?? new Java.Lang.String(text);
            set => SetTextCore(value?.ToString(), value);
        }

        public string Hint { get; set; }
        public Java.Lang.ICharSequence HintFormatted { get => Hint == null ? null : new Java.Lang.String(Hint); set => Hint = value?.ToString(); }
        public InputTypes InputType { get; set; }
        public Android.Text.Method.IMovementMethod MovementMethod { get; set; }
        public Typeface Typeface { get; set; }
        public float TextSize { get; set; } = 14;
        public GravityFlags Gravity { get; set; }
        public bool AllCaps { get; private set; }
        /// <summary>
        /// This is fixed opaque black here, while on Android the starting color comes from the
        /// theme.
        /// </summary>
        public int CurrentTextColor { get; private set; } = unchecked((int)0xFF000000);
        public int MaxLines { get; set; } = int.MaxValue;
        public ImeAction ImeOptions { get; set; }
        /// <summary>
        /// Only newline-separated lines are counted here, while Android counts laid-out lines,
        /// wrapping included.
        /// </summary>
        public int LineCount => text.Split('\n').Length;

        public event EventHandler<TextChangedEventArgs> BeforeTextChanged;
        public event EventHandler<TextChangedEventArgs> TextChanged;
        public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;
        public event EventHandler<EditorActionEventArgs> EditorAction;

        void SetTextCore(string value, Java.Lang.ICharSequence spanned)
        {
            value ??= string.Empty;
            // Only length filters act here, and over-long text loses its spans; other input
            // filters are ignored, whereas Android runs every filter on setText.
            var max = filters.OfType<InputFilterLengthFilter>().Select(f => f.Max).DefaultIfEmpty(int.MaxValue).Min();
            if (value.Length > max) { value = value.Substring(0, max); spanned = null; }
            var old = text;
            var oldSeq = new SpannedString(old);
            BeforeTextChanged?.Invoke(this, new TextChangedEventArgs(old, 0, old.Length, value.Length));
            foreach (var w in watchers.ToList()) { w.BeforeTextChanged(oldSeq, 0, old.Length, value.Length); }
            text = value;
            formatted = spanned;
            OnTextSet();
            var seq = new SpannedString(value);
            TextChanged?.Invoke(this, new TextChangedEventArgs(value, 0, old.Length, value.Length));
            foreach (var w in watchers.ToList()) { w.OnTextChanged(seq, 0, old.Length, value.Length); }
            AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs(seq));
            foreach (var w in watchers.ToList()) { w.AfterTextChanged(seq); }
        }

        internal virtual void OnTextSet() { }

        /// <summary>
        /// The buffer type is ignored.
        /// </summary>
        public void SetText(string value, BufferType type) => Text = value;
        public void SetText(Java.Lang.ICharSequence value, BufferType type) => TextFormatted = value;
        public void SetText(int resId) => Text = Context.GetString(resId);
        public void Append(string value) => Text = text + value;
        public int Length() => text.Length;

        public void AddTextChangedListener(ITextWatcher watcher) => watchers.Add(watcher);
        public void RemoveTextChangedListener(ITextWatcher watcher) => watchers.Remove(watcher);
        public void SetOnEditorActionListener(IOnEditorActionListener listener) => editorActionListener = listener;

        /// <summary>The keyboard's action key (Done, Search, …) pressed in this view.</summary>
        public bool OnEditorAction(ImeAction action)
        {
            var args = new EditorActionEventArgs(false, action, null);
            EditorAction?.Invoke(this, args);
            return (editorActionListener?.OnEditorAction(this, action, null) ?? false) || args.Handled;
        }

        public void SetTextColor(Color color) => CurrentTextColor = color.ToArgb();
        public void SetTextColor(int color) => CurrentTextColor = color;
        /// <summary>
        /// Hint colors are ignored in this stub.
        /// </summary>
        public void SetHintTextColor(Color color) { }
        public void SetHintTextColor(int color) { }
        /// <summary>
        /// The unit is ignored and the raw size is kept, where Android converts it to pixels.
        /// </summary>
        public void SetTextSize(ComplexUnitType unit, float size) => TextSize = size;
        public void SetTypeface(Typeface tf, TypefaceStyle style) => Typeface = Typeface.Create(tf, style);
        public void SetTypeface(Typeface tf) => Typeface = tf;
        public void SetAllCaps(bool allCaps) => AllCaps = allCaps;
        public void SetCursorVisible(bool visible) { }
        public void SetFilters(IInputFilter[] value) => filters = value ?? new IInputFilter[0];
        public IInputFilter[] GetFilters() => filters;
        /// <summary>
        /// Line spacing is ignored in this stub.
        /// </summary>
        public void SetLineSpacing(float add, float mult) { }
        public void SetMaxLines(int maxLines) => MaxLines = maxLines;
        /// <summary>
        /// Ignored here; on Android, single-line mode limits the view to one line.
        /// </summary>
        public void SetSingleLine(bool singleLine) { }
        /// <summary>
        /// Text appearances are ignored here, unlike Android, which applies their styling.
        /// </summary>
        public void SetTextAppearance(int resId) { }
        public void SetTextAppearance(Context context, int resId) { }
        /// <summary>
        /// Compound drawables are ignored in this stub.
        /// </summary>
        public void SetCompoundDrawablesWithIntrinsicBounds(Android.Graphics.Drawables.Drawable left, Android.Graphics.Drawables.Drawable top, Android.Graphics.Drawables.Drawable right, Android.Graphics.Drawables.Drawable bottom) { }
        public void SetCompoundDrawablesWithIntrinsicBounds(int left, int top, int right, int bottom) { }

        internal override void ApplyAttributes(XmlAttributes a)
        {
            base.ApplyAttributes(a);
            if (a.Android("textAllCaps") == "true") { AllCaps = true; }
            if (a.Android("maxLength") is string max && int.TryParse(max, out int m)) { filters = new IInputFilter[] { new InputFilterLengthFilter(m) }; }
            if (a.Android("text") is string t) { Text = ResourceTable.Text(t); }
            if (a.Android("hint") is string h) { Hint = ResourceTable.Text(h); }
            autoLinkWeb = a.Android("autoLink") is string links && (links.Contains("web") || links.Contains("all"));
        }

        bool autoLinkWeb;

        /// <summary>The text's web URL, when autoLink links it and a link movement method makes links respond to taps.</summary>
        string LinkedUrl => autoLinkWeb && MovementMethod is Android.Text.Method.LinkMovementMethod
            && System.Text.RegularExpressions.Regex.Match(text, @"(https?://|www\.)\S+") is { Success: true } m ? m.Value : null;

        public override bool HasClickHandler => base.HasClickHandler || LinkedUrl != null;

        /// <summary>A tap on a linked URL views it (ACTION_VIEW), as LinkMovementMethod does on Android.</summary>
        public override bool PerformClick()
        {
            var url = LinkedUrl;
            if (url == null) { return base.PerformClick(); }
            Context.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(url)));
            return true;
        }

        public sealed class BufferType : Java.Lang.Object
        {
            BufferType() { }
            public static readonly BufferType Normal = new BufferType();
            public static readonly BufferType Spannable = new BufferType();
            public static readonly BufferType Editable = new BufferType();
        }

        public interface IOnEditorActionListener
        {
            bool OnEditorAction(TextView v, [Android.Runtime.GeneratedEnum] ImeAction actionId, KeyEvent e);
        }

        public class EditorActionEventArgs : EventArgs
        {
            public EditorActionEventArgs(bool handled, ImeAction actionId, KeyEvent e) { Handled = handled; ActionId = actionId; Event = e; }
            public bool Handled { get; set; }
            public ImeAction ActionId { get; }
            public KeyEvent Event { get; }
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { Focusable = true; }
        public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { Focusable = true; }
        public EditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { Focusable = true; }

        public int SelectionStart { get; private set; }
        public int SelectionEnd { get; private set; }
        public void SetSelection(int index) => SetSelection(index, index);
        public void SetSelection(int start, int stop)
        {
            // Throws .NET's IndexOutOfRangeException where Android throws Java's
            // IndexOutOfBoundsException.
            if (start < 0 || stop > Length()) { throw new IndexOutOfRangeException("setSpan (" + start + " ... " + stop + ") ends beyond length " + Length()); }
            SelectionStart = start;
            SelectionEnd = stop;
        }
        public void SelectAll() => SetSelection(0, Length());
        internal override void OnTextSet() { SelectionStart = SelectionEnd = 0; }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { }
        public Button(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public Button(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
    }

    public class CompoundButton : Button
    {
        bool isChecked;

        public CompoundButton(Context context) : base(context) { }
        public CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public CompoundButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public bool Checked
        {
            get => isChecked;
            set
            {
                if (isChecked == value) { return; }
                isChecked = value;
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
            }
        }

        public override bool HasClickHandler => true;
        public void Toggle() => Checked = !Checked;

        public override bool PerformClick()
        {
            if (!Enabled) { return false; }
            Toggle();
            base.PerformClick();
            return true;
        }

        internal override void ApplyAttributes(XmlAttributes a)
        {
            base.ApplyAttributes(a);
            if (a.Android("checked") == "true") { isChecked = true; }
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }
            public bool IsChecked { get; }
        }
    }

    public class Switch : CompoundButton
    {
        public Switch(Context context) : base(context) { }
        public Switch(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public string TextOn { get; set; }
        public string TextOff { get; set; }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }
        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ImageView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        /// <summary>What the image shows: "drawable/name", a file path, a URL or a bitmap's source. Image loaders set it too.</summary>
        public string Source { get; set; }
        public Android.Graphics.Drawables.Drawable Drawable { get; private set; }

        public void SetImageResource(int resId) { Drawable = new Android.Graphics.Drawables.Drawable(resId); Source = Drawable.Source; }
        public void SetImageBitmap(Bitmap bm) { Drawable = bm == null ? null : new Android.Graphics.Drawables.BitmapDrawable(null, bm); Source = bm?.Source; }
        public void SetImageDrawable(Android.Graphics.Drawables.Drawable drawable) { Drawable = drawable; Source = drawable?.Source; }
        /// <summary>
        /// No drawable is loaded from the URI here; only its text is kept as the source.
        /// </summary>
        public void SetImageURI(Android.Net.Uri uri) { Drawable = null; Source = uri?.ToString(); }

        internal override void ApplyAttributes(XmlAttributes a)
        {
            base.ApplyAttributes(a);
            var src = a.Android("src") ?? a.App("srcCompat");
            if (src != null) { Source = src.TrimStart('@'); }
        }

    }

    public class ProgressBar : View
    {
        public ProgressBar(Context context) : base(context) { }
        public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ProgressBar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        /// <summary>
        /// Progress is not clamped to the range 0 to Max here, unlike Android.
        /// </summary>
        public int Progress { get; set; }
        public int Max { get; set; } = 100;
        public bool Indeterminate { get; set; }
    }

    public class DatePicker : FrameLayout
    {
        public DatePicker(Context context) : base(context) { }
        public DatePicker(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public int Year { get; private set; } = DateTime.Today.Year;
        public int Month { get; private set; } = DateTime.Today.Month - 1;
        public int DayOfMonth { get; private set; } = DateTime.Today.Day;
        public long MinDate { get; set; }
        public long MaxDate { get; set; }
        public DateTime DateTime => new DateTime(Year, Month + 1, DayOfMonth);
        /// <summary>
        /// MinDate and MaxDate are not enforced here and no change is reported, unlike Android.
        /// </summary>
        public void UpdateDate(int year, int month, int dayOfMonth) { Year = year; Month = month; DayOfMonth = dayOfMonth; }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }
        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        internal override ViewGroup.LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
        internal override ViewGroup.LayoutParams GenerateLayoutParams(int width, int height) => new LayoutParams(width, height);

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(int width, int height, GravityFlags gravity) : base(width, height) { Gravity = gravity; }
            public GravityFlags Gravity { get; set; }
        }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr) { }

        public Orientation Orientation { get; set; }
        public float WeightSum { get; set; }
        public GravityFlags Gravity { get; set; }
        public void SetGravity(GravityFlags gravity) => Gravity = gravity;

        /// <summary>
        /// Wrap-content in both directions for either orientation, while Android gives a vertical
        /// LinearLayout a match-parent width by default.
        /// </summary>
        internal override ViewGroup.LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
        internal override ViewGroup.LayoutParams GenerateLayoutParams(int width, int height) => new LayoutParams(width, height);

        internal override void ApplyAttributes(XmlAttributes a)
        {
            base.ApplyAttributes(a);
            if (a.Android("orientation") == "vertical") { Orientation = Orientation.Vertical; }
        }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(int width, int height, float weight) : base(width, height) { Weight = weight; }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
            public float Weight { get; set; }
            public GravityFlags Gravity { get; set; }
        }
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context) { }
        public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public RelativeLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        internal override ViewGroup.LayoutParams GenerateLayoutParams(int width, int height) => new LayoutParams(width, height);

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
        }
    }


    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context) : base(context) { }
        public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ScrollView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public bool FullScroll(FocusSearchDirection direction) { ScrollTo(0, direction == FocusSearchDirection.Down ? int.MaxValue : 0); return true; }
        /// <summary>
        /// Jumps there without animation.
        /// </summary>
        public void SmoothScrollTo(int x, int y) => ScrollTo(x, y);
    }

    public class Toast : Java.Lang.Object
    {
        Toast(string text, ToastLength duration) { Text = text; Duration = duration; }

        public string Text { get; private set; }
        public ToastLength Duration { get; set; }

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text, duration);
        public static Toast MakeText(Context context, Java.Lang.ICharSequence text, ToastLength duration) => new Toast(text?.ToString(), duration);
        public static Toast MakeText(Context context, int resId, ToastLength duration) => new Toast(context.GetString(resId), duration);
        public void SetText(string text) => Text = text;
        /// <summary>
        /// Gravity and offsets are ignored in this stub.
        /// </summary>
        public void SetGravity(GravityFlags gravity, int xOffset, int yOffset) { }
        public void Show() => Host.AddToast(Text);
        /// <summary>
        /// Does nothing here, while Android hides the toast.
        /// </summary>
        public void Cancel() { }
    }

    // ---- adapters and adapter views ----

    public interface IAdapter
    {
        int Count { get; }
        bool HasStableIds { get; }
        bool IsEmpty { get; }
        int ViewTypeCount { get; }
        Java.Lang.Object GetItem(int position);
        long GetItemId(int position);
        int GetItemViewType(int position);
        View GetView(int position, View convertView, ViewGroup parent);
    }

    public interface IListAdapter : IAdapter
    {
        bool AreAllItemsEnabled();
        bool IsEnabled(int position);
    }

    public interface ISpinnerAdapter : IAdapter
    {
        View GetDropDownView(int position, View convertView, ViewGroup parent);
    }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
    {
        internal event Action Changed;

        public abstract int Count { get; }
        public virtual bool HasStableIds => false;
        public virtual bool IsEmpty => Count == 0;
        public virtual int ViewTypeCount => 1;
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public virtual int GetItemViewType(int position) => 0;
        public abstract View GetView(int position, View convertView, ViewGroup parent);
        public virtual View GetDropDownView(int position, View convertView, ViewGroup parent) => GetView(position, convertView, parent);
        public virtual bool AreAllItemsEnabled() => true;
        public virtual bool IsEnabled(int position) => true;
        public virtual void NotifyDataSetChanged() => Changed?.Invoke();
        public virtual void NotifyDataSetInvalidated() => Changed?.Invoke();
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }
        public override Java.Lang.Object GetItem(int position) => this[position] as Java.Lang.Object;
    }

    /// <summary>Items shown by their text in a layout's TextView (the root, or the one with the given id).</summary>
    public class ArrayAdapter<T> : BaseAdapter
    {
        readonly Context context;
        readonly int resource;
        readonly int textViewResourceId;
        readonly List<T> items;
        int dropDownResource;

        public ArrayAdapter(Context context, int resource) : this(context, resource, 0, new List<T>()) { }
        public ArrayAdapter(Context context, int resource, IList<T> objects) : this(context, resource, 0, objects) { }
        public ArrayAdapter(Context context, int resource, T[] objects) : this(context, resource, 0, objects) { }
        public ArrayAdapter(Context context, int resource, int textViewResourceId, IList<T> objects)
        {
            this.context = context;
            this.resource = resource;
            this.textViewResourceId = textViewResourceId;
            // The items are copied, so later changes to the caller's list are not seen; Android's
            // ArrayAdapter keeps and uses the given list itself.
            items = objects?.ToList() ?? new List<T>();
            dropDownResource = resource;
        }

        public Context Context => context;
        public override int Count => items.Count;
        public T GetItemValue(int position) => items[position];
        public override Java.Lang.Object GetItem(int position) => items[position] is Java.Lang.Object o ? o : new Java.Lang.String(items[position]?.ToString());
        public override long GetItemId(int position) => position;
        public int GetPosition(T item) => items.IndexOf(item);
        public void Add(T item) { items.Add(item); NotifyDataSetChanged(); }
        public void AddAll(IEnumerable<T> collection) { items.AddRange(collection); NotifyDataSetChanged(); }
        public void Clear() { items.Clear(); NotifyDataSetChanged(); }
        public void Remove(T item) { items.Remove(item); NotifyDataSetChanged(); }
        public void SetDropDownViewResource(int resource) => dropDownResource = resource;

        public override View GetView(int position, View convertView, ViewGroup parent) => Bind(resource, position, convertView, parent);
        public override View GetDropDownView(int position, View convertView, ViewGroup parent) => Bind(dropDownResource, position, convertView, parent);

        View Bind(int layout, int position, View convertView, ViewGroup parent)
        {
            var view = convertView ?? LayoutInflater.From(context).Inflate(layout, parent, false);
            var text = textViewResourceId == 0 ? view as TextView : view.FindViewById<TextView>(textViewResourceId);
            if (text == null) { throw new Java.Lang.Exception("ArrayAdapter requires the resource ID to be a TextView"); }
            text.Text = items[position]?.ToString();
            return view;
        }
    }

    public class ArrayAdapter : ArrayAdapter<object>
    {
        public ArrayAdapter(Context context, int resource, IList objects) : base(context, resource, objects?.Cast<object>().ToList()) { }
        public ArrayAdapter(Context context, int resource, int textViewResourceId, IList objects) : base(context, resource, textViewResourceId, objects?.Cast<object>().ToList()) { }
    }

    public abstract class AdapterView : ViewGroup
    {
        IAdapter adapter;
        bool dirty;
        bool populating;

        protected AdapterView(Context context) : base(context) { }
        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected AdapterView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        public event EventHandler<ItemClickEventArgs> ItemClick;
        public event EventHandler<ItemLongClickEventArgs> ItemLongClick;
        public event EventHandler<ItemSelectedEventArgs> ItemSelected;
        public event EventHandler<NothingSelectedEventArgs> NothingSelected;
        public IOnItemSelectedListener OnItemSelectedListener { get; set; }
        public IOnItemClickListener OnItemClickListener { get; set; }

        public IAdapter Adapter
        {
            get => adapter;
            set
            {
                if (adapter is BaseAdapter old) { old.Changed -= MarkDirty; }
                adapter = value;
                if (adapter is BaseAdapter now) { now.Changed += MarkDirty; }
                MarkDirty();
                OnAdapterSet();
            }
        }

        internal virtual void OnAdapterSet() { }
        /// <summary>The items are asked for again at the next layout pass (scheduled, as Android lays out after a change).</summary>
        internal void MarkDirty()
        {
            // A change raised by the adapter while it hands out its views is already seen by this pass.
            if (populating) { return; }
            dirty = true;
            Screen.RequestLayout();
        }

        public int Count => adapter?.Count ?? 0;
        public int SelectedItemPosition { get; private set; } = -1;
        public Java.Lang.Object SelectedItem => SelectedItemPosition >= 0 && SelectedItemPosition < Count ? adapter.GetItem(SelectedItemPosition) : null;
        public long SelectedItemId => SelectedItemPosition >= 0 && SelectedItemPosition < Count ? adapter.GetItemId(SelectedItemPosition) : long.MinValue;
        /// <summary>
        /// A negative position goes straight to the adapter, while Android returns null for it.
        /// </summary>
        public Java.Lang.Object GetItemAtPosition(int position) => adapter?.GetItem(position);
        /// <summary>
        /// Gives -1 when there is no adapter, where Android gives Long.MIN_VALUE; a negative
        /// position is passed on rather than answered with that value.
        /// </summary>
        public long GetItemIdAtPosition(int position) => adapter?.GetItemId(position) ?? -1;
        public void SetOnItemSelectedListener(IOnItemSelectedListener listener) => OnItemSelectedListener = listener;

        /// <summary>
        /// Selection callbacks fire at once here, while Android delivers them after the next
        /// layout.
        /// </summary>
        public virtual void SetSelection(int position)
        {
            if (position == SelectedItemPosition) { return; }
            SelectedItemPosition = position;
            MarkDirty();
            FireSelected();
        }

        /// <summary>A new adapter starts with nothing selected (Android's setAdapter forgets the old selection).</summary>
        internal void ForgetSelection() => SelectedItemPosition = -1;

        internal void FireSelected()
        {
            int position = SelectedItemPosition;
            if (position < 0 || position >= Count)
            {
                NothingSelected?.Invoke(this, new NothingSelectedEventArgs(this));
                OnItemSelectedListener?.OnNothingSelected(this);
                return;
            }
            var view = Children.FirstOrDefault(c => c.ListItemPosition == position);
            long id = adapter.GetItemId(position);
            ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, view, position, id));
            OnItemSelectedListener?.OnItemSelected(this, view, position, id);
        }

        public bool PerformItemClick(View view, int position, long id)
        {
            bool handled = ItemClick != null || OnItemClickListener != null;
            ItemClick?.Invoke(this, new ItemClickEventArgs(this, view, position, id));
            OnItemClickListener?.OnItemClick(this, view, position, id);
            return handled;
        }

        internal override void Layout()
        {
            if (dirty)
            {
                dirty = false;
                populating = true;
                try { Populate(); } finally { populating = false; }
            }
            base.Layout();
        }

        /// <summary>Asks the adapter for its item views and keeps them as the children.</summary>
        internal virtual void Populate()
        {
            RemoveAllViews();
            // Every item gets a fresh view, never a recycled one, where Android builds only the
            // visible rows.
            for (int i = 0; adapter != null && i < adapter.Count; i++)
            {
                var v = adapter.GetView(i, null, this);
                v.ListItemPosition = i;
                AddView(v);
            }
        }

        public interface IOnItemSelectedListener
        {
            void OnItemSelected(AdapterView parent, View view, int position, long id);
            void OnNothingSelected(AdapterView parent);
        }

        public interface IOnItemClickListener
        {
            void OnItemClick(AdapterView parent, View view, int position, long id);
        }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }

        public class ItemLongClickEventArgs : ItemClickEventArgs
        {
            public ItemLongClickEventArgs(AdapterView parent, View view, int position, long id) : base(parent, view, position, id) { }
            public bool Handled { get; set; }
        }

        public class ItemSelectedEventArgs : ItemClickEventArgs
        {
            public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id) : base(parent, view, position, id) { }
        }

        public class NothingSelectedEventArgs : EventArgs
        {
            public NothingSelectedEventArgs(AdapterView parent) { Parent = parent; }
            public AdapterView Parent { get; }
        }
    }

    public abstract class AbsListView : AdapterView
    {
        protected AbsListView(Context context) : base(context) { }
        protected AbsListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected AbsListView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        /// <summary>
        /// Scrolling is a no-op in this stub.
        /// </summary>
        public void SmoothScrollToPosition(int position) { }
        public bool FastScrollEnabled { get; set; }
    }

    public class ListView : AbsListView
    {
        public ListView(Context context) : base(context) { }
        public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ListView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public Android.Graphics.Drawables.Drawable Divider { get; set; }
        public int DividerHeight { get; set; }
    }


    public abstract class AbsSpinner : AdapterView
    {
        protected AbsSpinner(Context context) : base(context) { }
        protected AbsSpinner(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected AbsSpinner(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
    }

    /// <summary>Shows the selected item; choosing an item selects it (ItemSelected fires, as after a layout on Android).</summary>
    public class Spinner : AbsSpinner
    {
        public Spinner(Context context) : base(context) { }
        public Spinner(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public Spinner(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        public string Prompt { get; set; }
        /// <summary>
        /// The animate flag is ignored.
        /// </summary>
        public void SetSelection(int position, bool animate) => SetSelection(position);

        internal override void OnAdapterSet()
        {
            var adapter = Adapter;
            ForgetSelection();
            Host.Post(() =>
            {
                if (Adapter != adapter) { return; }
                // A gone spinner is not laid out, so (as on Android) it selects its first item only once shown.
                for (View v = this; v != null; v = v.ParentView) { if (v.Visibility == ViewStates.Gone) { firstSelectionPending = true; return; } }
                if (SelectedItemPosition < 0 && Count > 0) { SetSelection(0); }
            });
        }

        bool firstSelectionPending;

        internal override void Layout()
        {
            base.Layout();
            if (firstSelectionPending)
            {
                firstSelectionPending = false;
                OnAdapterSet();
            }
        }

        internal override void Populate()
        {
            RemoveAllViews();
            int p = SelectedItemPosition;
            if (Adapter != null && p >= 0 && p < Adapter.Count)
            {
                var v = Adapter.GetView(p, null, this);
                v.ListItemPosition = p;
                AddView(v);
            }
        }
    }

    public interface IExpandableListAdapter
    {
        int GroupCount { get; }
        bool HasStableIds { get; }
        Java.Lang.Object GetGroup(int groupPosition);
        long GetGroupId(int groupPosition);
        int GetChildrenCount(int groupPosition);
        Java.Lang.Object GetChild(int groupPosition, int childPosition);
        long GetChildId(int groupPosition, int childPosition);
        View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);
        View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);
        bool IsChildSelectable(int groupPosition, int childPosition);
        void OnGroupExpanded(int groupPosition);
        void OnGroupCollapsed(int groupPosition);
    }

    public abstract class BaseExpandableListAdapter : Java.Lang.Object, IExpandableListAdapter
    {
        internal event Action Changed;

        public abstract int GroupCount { get; }
        public abstract bool HasStableIds { get; }
        public virtual int GroupTypeCount => 1;
        public virtual int ChildTypeCount => 1;
        public abstract Java.Lang.Object GetGroup(int groupPosition);
        public abstract long GetGroupId(int groupPosition);
        public abstract int GetChildrenCount(int groupPosition);
        public abstract Java.Lang.Object GetChild(int groupPosition, int childPosition);
        public abstract long GetChildId(int groupPosition, int childPosition);
        public abstract View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);
        public abstract View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);
        public abstract bool IsChildSelectable(int groupPosition, int childPosition);
        public virtual int GetGroupType(int groupPosition) => 0;
        public virtual int GetChildType(int groupPosition, int childPosition) => 0;
        public virtual void OnGroupExpanded(int groupPosition) { }
        public virtual void OnGroupCollapsed(int groupPosition) { }
        public virtual bool IsEmpty => GroupCount == 0;
        public virtual void NotifyDataSetChanged() => Changed?.Invoke();
        public virtual void NotifyDataSetInvalidated() => Changed?.Invoke();
    }

    /// <summary>Groups, with the children of expanded groups below them; tapping a group expands or collapses it.</summary>
    public class ExpandableListView : ListView
    {
        IExpandableListAdapter expandableAdapter;
        IOnChildClickListener childClickListener;
        IOnGroupExpandListener groupExpandListener;
        readonly HashSet<int> expanded = new HashSet<int>();

        public ExpandableListView(Context context) : base(context) { }
        public ExpandableListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ExpandableListView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        public event EventHandler<GroupExpandEventArgs> GroupExpand;
        public event EventHandler<GroupCollapseEventArgs> GroupCollapse;
        public event EventHandler<ChildClickEventArgs> ChildClick;
        public event EventHandler<GroupClickEventArgs> GroupClick;

        public IExpandableListAdapter ExpandableListAdapter => expandableAdapter;

        public virtual void SetAdapter(IExpandableListAdapter adapter)
        {
            if (expandableAdapter is BaseExpandableListAdapter old) { old.Changed -= MarkDirty; }
            expandableAdapter = adapter;
            if (adapter is BaseExpandableListAdapter now) { now.Changed += MarkDirty; }
            expanded.Clear();
            Adapter = adapter == null ? null : new FlatAdapter(this);
        }

        public virtual void SetOnChildClickListener(IOnChildClickListener onChildClickListener) => childClickListener = onChildClickListener;
        public void SetOnGroupExpandListener(IOnGroupExpandListener listener) => groupExpandListener = listener;
        /// <summary>
        /// Indicators and the child divider are ignored in this stub.
        /// </summary>
        public void SetGroupIndicator(Android.Graphics.Drawables.Drawable groupIndicator) { }
        public void SetChildIndicator(Android.Graphics.Drawables.Drawable childIndicator) { }
        public void SetChildDivider(Android.Graphics.Drawables.Drawable childDivider) { }

        public virtual bool IsGroupExpanded(int groupPosition) => expanded.Contains(groupPosition);
        public virtual bool ExpandGroup(int groupPosition) => ExpandGroup(groupPosition, false);
        public virtual bool ExpandGroup(int groupPosition, bool animate)
        {
            if (!expanded.Add(groupPosition)) { return false; }
            MarkDirty();
            expandableAdapter?.OnGroupExpanded(groupPosition);
            GroupExpand?.Invoke(this, new GroupExpandEventArgs(groupPosition));
            groupExpandListener?.OnGroupExpand(groupPosition);
            return true;
        }

        public bool CollapseGroup(int groupPosition)
        {
            if (!expanded.Remove(groupPosition)) { return false; }
            MarkDirty();
            expandableAdapter?.OnGroupCollapsed(groupPosition);
            GroupCollapse?.Invoke(this, new GroupCollapseEventArgs(groupPosition));
            return true;
        }

        IEnumerable<(int Group, int Child)> Rows()
        {
            for (int g = 0; expandableAdapter != null && g < expandableAdapter.GroupCount; g++)
            {
                yield return (g, -1);
                if (IsGroupExpanded(g))
                {
                    for (int c = 0; c < expandableAdapter.GetChildrenCount(g); c++) { yield return (g, c); }
                }
            }
        }

        internal override void Populate()
        {
            RemoveAllViews();
            int i = 0;
            foreach (var (g, c) in Rows().ToList())
            {
                var v = c < 0
                    ? expandableAdapter.GetGroupView(g, IsGroupExpanded(g), null, this)
                    : expandableAdapter.GetChildView(g, c, c == expandableAdapter.GetChildrenCount(g) - 1, null, this);
                v.ListItemPosition = i++;
                v.GroupPosition = g;
                v.ChildPosition = c;
                AddView(v);
            }
        }

        /// <summary>A tap on a row: a group expands or collapses; a child goes to the child-click listener.</summary>
        internal bool ClickRow(View row)
        {
            int g = row.GroupPosition, c = row.ChildPosition;
            if (c < 0)
            {
                var args = new GroupClickEventArgs(this, row, g, expandableAdapter.GetGroupId(g));
                GroupClick?.Invoke(this, args);
                if (args.Handled) { return true; }
                if (IsGroupExpanded(g)) { CollapseGroup(g); } else { ExpandGroup(g); }
                return true;
            }
            long id = expandableAdapter.GetChildId(g, c);
            var e = new ChildClickEventArgs(this, row, g, c, id);
            ChildClick?.Invoke(this, e);
            return (childClickListener?.OnChildClick(this, row, g, c, id) ?? false) || e.Handled;
        }

        sealed class FlatAdapter : BaseAdapter
        {
            readonly ExpandableListView list;
            public FlatAdapter(ExpandableListView list) { this.list = list; }
            public override int Count => list.Rows().Count();
            public override Java.Lang.Object GetItem(int position)
            {
                var (g, c) = list.Rows().ElementAt(position);
                return c < 0 ? list.expandableAdapter.GetGroup(g) : list.expandableAdapter.GetChild(g, c);
            }
            public override long GetItemId(int position) => position;
            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                var (g, c) = list.Rows().ElementAt(position);
                var a = list.expandableAdapter;
                return c < 0 ? a.GetGroupView(g, list.IsGroupExpanded(g), convertView, parent) : a.GetChildView(g, c, c == a.GetChildrenCount(g) - 1, convertView, parent);
            }
        }

        public interface IOnChildClickListener
        {
            bool OnChildClick(ExpandableListView parent, View v, int groupPosition, int childPosition, long id);
        }

        public interface IOnGroupExpandListener
        {
            void OnGroupExpand(int groupPosition);
        }

        public class GroupExpandEventArgs : EventArgs
        {
            public GroupExpandEventArgs(int groupPosition) { GroupPosition = groupPosition; }
            public int GroupPosition { get; }
        }

        public class GroupCollapseEventArgs : EventArgs
        {
            public GroupCollapseEventArgs(int groupPosition) { GroupPosition = groupPosition; }
            public int GroupPosition { get; }
        }

        public class GroupClickEventArgs : EventArgs
        {
            public GroupClickEventArgs(ExpandableListView parent, View v, int groupPosition, long id) { Parent = parent; ClickedView = v; GroupPosition = groupPosition; Id = id; }
            public ExpandableListView Parent { get; }
            public View ClickedView { get; }
            public int GroupPosition { get; }
            public long Id { get; }
            public bool Handled { get; set; }
        }

        public class ChildClickEventArgs : EventArgs
        {
            public ChildClickEventArgs(ExpandableListView parent, View v, int groupPosition, int childPosition, long id) { Parent = parent; ClickedView = v; GroupPosition = groupPosition; ChildPosition = childPosition; Id = id; }
            public ExpandableListView Parent { get; }
            public View ClickedView { get; }
            public int GroupPosition { get; }
            public int ChildPosition { get; }
            public long Id { get; }
            public bool Handled { get; set; }
        }
    }
}
