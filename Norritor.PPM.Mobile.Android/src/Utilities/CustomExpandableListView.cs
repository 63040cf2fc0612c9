/*
 * An ExpandableListView that sizes itself to the full height of its rows instead of scrolling
 * inside a fixed area. The overridden adapter, click and expand methods only forward to the base
 * class, and the expanded flag is stored and returned without affecting layout.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Norritor.PPM.Mobile.Android.Utilities
{
    internal class CustomExpandableListView : ExpandableListView
    {
        private bool expanded = false;

        public CustomExpandableListView(Context context) : base(context)
        {
        }

        /// <summary>
        /// The attrs argument is passed to the base, so XML attributes on this view are
        /// applied.
        /// </summary>
        public CustomExpandableListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public CustomExpandableListView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        public override void SetAdapter(IExpandableListAdapter adapter)
		{
			base.SetAdapter(adapter);
		}

		public override void SetOnChildClickListener(IOnChildClickListener onChildClickListener)
		{
			base.SetOnChildClickListener(onChildClickListener);
		}

		public override bool ExpandGroup(int groupPos)
		{
			return base.ExpandGroup(groupPos);
		}

		public override bool ExpandGroup(int groupPos, bool animate)
		{
			return base.ExpandGroup(groupPos, animate);
		}

        public override bool IsGroupExpanded(int groupPosition)
        {
            return base.IsGroupExpanded(groupPosition);
        }

        public bool isExpanded()
        {
            return expanded;
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // AT_MOST with int.MaxValue >> 2 (536870911) gives a bound that fits the spec's size
            // bits yet never limits the list, so every row is measured.
            int newHeightMeasureSpec = MeasureSpec.MakeMeasureSpec(int.MaxValue >> 2, MeasureSpecMode.AtMost);

            base.OnMeasure(widthMeasureSpec, newHeightMeasureSpec);

            ViewGroup.LayoutParams layoutParams = LayoutParameters;
            // Pins the layout height to the measured height; LayoutParameters must already exist,
            // which holds once the view is in a parent.
            layoutParams.Height = MeasuredHeight;
        }

        public void setExpanded(bool expanded)
        {
            this.expanded = expanded;
        }

    }
}
