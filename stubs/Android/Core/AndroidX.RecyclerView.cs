// Stand-in for the Android platform: AndroidX.RecyclerView. The list asks its adapter for every
// item (create and bind a view holder each) and keeps the item views as its children.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.StandIn;
using Android.Util;
using Android.Views;

namespace AndroidX.RecyclerView.Widget
{
    /// <summary>
    /// Imitates RecyclerView by creating and binding a view holder for every adapter item on the
    /// next layout after any change, with no recycling and no scrolling; the real widget binds only
    /// the items that fit on screen and reuses holders as they scroll away.
    /// </summary>
    public class RecyclerView : ViewGroup
    {
        public const int NoPosition = -1;
        public const int Horizontal = 0;
        public const int Vertical = 1;

        Adapter adapter;
        bool dirty;
        readonly List<ViewHolder> holders = new List<ViewHolder>();

        public RecyclerView(Context context) : base(context) { }
        public RecyclerView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public RecyclerView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        public LayoutManager GetLayoutManager() => Manager;
        public LayoutManager Manager { get; private set; }
        public bool HasFixedSize { get; private set; }
        public IReadOnlyList<ViewHolder> ViewHolders => holders;

        public Adapter GetAdapter() => adapter;

        public void SetAdapter(Adapter value)
        {
            if (adapter != null) { adapter.Changed -= MarkDirty; }
            adapter = value;
            if (adapter != null) { adapter.Changed += MarkDirty; }
            MarkDirty();
        }

        public void SetLayoutManager(LayoutManager layout)
        {
            Manager = layout;
            if (layout != null) { layout.Recycler = this; }
        }

        public void SetHasFixedSize(bool hasFixedSize) => HasFixedSize = hasFixedSize;
        public void AddItemDecoration(ItemDecoration decor) { }
        public void SetItemAnimator(ItemAnimator animator) { }
        /// <summary>
        /// Scrolling does nothing in this stub, while AndroidX moves the list to the position.
        /// </summary>
        public void ScrollToPosition(int position) { }
        public void SmoothScrollToPosition(int position) { }
        public void AddOnScrollListener(OnScrollListener listener) { }

        internal override LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
        internal override ViewGroup.LayoutParams GenerateLayoutParams(int width, int height) => new LayoutParams(width, height);

        void MarkDirty()
        {
            dirty = true;
            Screen.RequestLayout();
        }

        internal override void Layout()
        {
            if (dirty)
            {
                dirty = false;
                Populate();
            }
            base.Layout();
        }

        void Populate()
        {
            RemoveAllViews();
            holders.Clear();
            for (int i = 0; adapter != null && i < adapter.ItemCount; i++)
            {
                var holder = CreateAndBind(i);
                holders.Add(holder);
                holder.ItemView.ListItemPosition = i;
                if (holder.ItemView.ParentView != null) { holder.ItemView.ParentView.RemoveView(holder.ItemView); }
                AddView(holder.ItemView);
            }
        }

        internal ViewHolder CreateAndBind(int position)
        {
            int type = adapter.GetItemViewType(position);
            var holder = adapter.OnCreateViewHolder(this, type);
            holder.ItemViewType = type;
            holder.Position = position;
            holder.Owner = this;
            adapter.OnBindViewHolder(holder, position);
            return holder;
        }

        public ViewHolder FindViewHolderForAdapterPosition(int position) => holders.FirstOrDefault(h => h.Position == position);
        public ViewHolder GetChildViewHolder(View child) => holders.FirstOrDefault(h => h.ItemView == child);
        public int GetChildAdapterPosition(View child) => GetChildViewHolder(child)?.Position ?? NoPosition;

        public abstract class Adapter : Java.Lang.Object
        {
            internal event Action Changed;

            public abstract int ItemCount { get; }
            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);
            public abstract void OnBindViewHolder(ViewHolder holder, int position);
            public virtual int GetItemViewType(int position) => 0;
            public virtual long GetItemId(int position) => NoPosition;
            public bool HasStableIds { get; set; }

            /// <summary>
            /// Every Notify call here rebuilds the whole list at the next layout, unlike AndroidX,
            /// which updates only the items named.
            /// </summary>
            public void NotifyDataSetChanged() => Changed?.Invoke();
            public void NotifyItemChanged(int position) => Changed?.Invoke();
            public void NotifyItemInserted(int position) => Changed?.Invoke();
            public void NotifyItemRemoved(int position) => Changed?.Invoke();
            public void NotifyItemRangeChanged(int positionStart, int itemCount) => Changed?.Invoke();
            public void NotifyItemRangeInserted(int positionStart, int itemCount) => Changed?.Invoke();
            public void NotifyItemRangeRemoved(int positionStart, int itemCount) => Changed?.Invoke();
        }

        public abstract class ViewHolder : Java.Lang.Object
        {
            protected ViewHolder(View itemView)
            {
                ItemView = itemView ?? throw new ArgumentNullException(nameof(itemView), "itemView may not be null");
            }

            public View ItemView { get; }
            internal int Position { get; set; } = NoPosition;
            internal RecyclerView Owner { get; set; }
            public int AdapterPosition => Position;
            public int LayoutPosition => Position;
            /// <summary>
            /// All position properties give the same bound position here; in AndroidX they can
            /// differ while adapter updates are pending.
            /// </summary>
            public int BindingAdapterPosition => Position;
            public int AbsoluteAdapterPosition => Position;
            public int ItemViewType { get; internal set; }
            public bool IsRecyclable { get; set; } = true;
            public void SetIsRecyclable(bool recyclable) => IsRecyclable = recyclable;
        }

        public abstract class LayoutManager : Java.Lang.Object
        {
            internal RecyclerView Recycler { get; set; }
            int measuredWidth, measuredHeight;

            public int ItemCount => Recycler?.adapter?.ItemCount ?? 0;
            public int ChildCount => Recycler?.ChildCount ?? 0;
            public int PaddingLeft => Recycler?.PaddingLeft ?? 0;
            public int PaddingTop => Recycler?.PaddingTop ?? 0;
            public int PaddingRight => Recycler?.PaddingRight ?? 0;
            public int PaddingBottom => Recycler?.PaddingBottom ?? 0;
            public View GetChildAt(int index) => Recycler?.GetChildAt(index);

            public virtual void OnMeasure(Recycler recycler, State state, int widthSpec, int heightSpec) => SetMeasuredDimension(View.MeasureSpec.GetSize(widthSpec), View.MeasureSpec.GetSize(heightSpec));
            public void SetMeasuredDimension(int widthSize, int heightSize) { measuredWidth = widthSize; measuredHeight = heightSize; }
            public virtual void StartSmoothScroll(SmoothScroller smoothScroller) { }
            public virtual void ScrollToPosition(int position) { }
            /// <summary>
            /// The base layout manager reports vertical scrolling here, while the AndroidX base
            /// class returns false unless a subclass overrides it.
            /// </summary>
            public virtual bool CanScrollVertically() => true;
            public virtual bool CanScrollHorizontally() => false;
        }

        public class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
        }

        /// <summary>Hands out views for positions (created and bound through the adapter).</summary>
        public class Recycler : Java.Lang.Object
        {
            readonly RecyclerView owner;
            internal Recycler(RecyclerView owner) { this.owner = owner; }
            /// <summary>
            /// Each call creates and binds a new holder, whereas AndroidX reuses recycled or cached
            /// views.
            /// </summary>
            public View GetViewForPosition(int position) => owner.CreateAndBind(position).ItemView;
            public void RecycleView(View view) { }
        }

        public class State : Java.Lang.Object
        {
            public int ItemCount { get; internal set; }
        }

        public abstract class SmoothScroller : Java.Lang.Object
        {
            public int TargetPosition { get; set; } = NoPosition;
        }

        public abstract class ItemDecoration : Java.Lang.Object
        {
        }

        public abstract class ItemAnimator : Java.Lang.Object
        {
        }

        public abstract class OnScrollListener : Java.Lang.Object
        {
            public virtual void OnScrolled(RecyclerView recyclerView, int dx, int dy) { }
            public virtual void OnScrollStateChanged(RecyclerView recyclerView, int newState) { }
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            if (Manager != null)
            {
                Manager.OnMeasure(new Recycler(this), new State { ItemCount = adapter?.ItemCount ?? 0 }, widthMeasureSpec, heightMeasureSpec);
            }
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
        }
    }

    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public const int Horizontal = 0;
        public const int Vertical = 1;

        public LinearLayoutManager(Context context) : this(context, Vertical, false) { }
        public LinearLayoutManager(Context context, int orientation, bool reverseLayout) { Orientation = orientation; ReverseLayout = reverseLayout; }

        public int Orientation { get; set; }
        public bool ReverseLayout { get; set; }
        public bool StackFromEnd { get; set; }
        public override bool CanScrollVertically() => Orientation == Vertical;
        public override bool CanScrollHorizontally() => Orientation == Horizontal;
        /// <summary>
        /// All items count as visible in this stub, so the first is 0 and the last is ItemCount -
        /// 1; AndroidX answers from the scrolled layout.
        /// </summary>
        public int FindFirstVisibleItemPosition() => ItemCount > 0 ? 0 : RecyclerView.NoPosition;
        public int FindFirstCompletelyVisibleItemPosition() => ItemCount > 0 ? 0 : RecyclerView.NoPosition;
        public int FindLastVisibleItemPosition() => ItemCount - 1;
        public int FindLastCompletelyVisibleItemPosition() => ItemCount - 1;
        public Android.Graphics.PointF ComputeScrollVectorForPosition(int targetPosition) =>
            Orientation == Horizontal ? new Android.Graphics.PointF(targetPosition < 0 ? -1 : 1, 0) : new Android.Graphics.PointF(0, targetPosition < 0 ? -1 : 1);
        public void ScrollToPositionWithOffset(int position, int offset) { }
    }

    public class GridLayoutManager : LinearLayoutManager
    {
        public GridLayoutManager(Context context, int spanCount) : base(context) { SpanCount = spanCount; }
        public GridLayoutManager(Context context, int spanCount, int orientation, bool reverseLayout) : base(context, orientation, reverseLayout) { SpanCount = spanCount; }
        /// <summary>
        /// SpanCount is only stored; nothing is arranged in columns as AndroidX does.
        /// </summary>
        public int SpanCount { get; set; }
    }

    public class LinearSmoothScroller : RecyclerView.SmoothScroller
    {
        public const int SnapToStart = -1;
        public const int SnapToEnd = 1;
        public const int SnapToAny = 0;

        public LinearSmoothScroller(Context context) { }
        protected virtual int VerticalSnapPreference => SnapToAny;
    }
}
