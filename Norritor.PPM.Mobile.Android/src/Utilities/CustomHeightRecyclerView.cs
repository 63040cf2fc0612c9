/*
 * A RecyclerView capped at a maximum height. The cap is read in dp from maxHeightDp of the
 * MaxHeightLinearLayout styleable, shared with CustomHeightLinearLayout, and converted to pixels
 * once at construction.
 */
using Android.Content;
using Android.Content.Res;
using Android.Util;
using Android.Views;
using AndroidX.RecyclerView.Widget;

namespace Norritor.PPM.Mobile.Android.Utilities
{
    public class CustomHeightRecyclerView : RecyclerView
    {
        private int maxHeightDp;
        private int maxHeightPx;

        /// <summary>
        /// This and the three-argument constructor skip the attribute, so maxHeightPx stays 0 and
        /// OnMeasure limits the height to zero.
        /// </summary>
        public CustomHeightRecyclerView(Context context) : base(context)
        { }

        public CustomHeightRecyclerView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            var a = context.Theme.ObtainStyledAttributes(attrs, Resource.Styleable.MaxHeightLinearLayout, 0, 0);
            try
            {
                maxHeightDp = a.GetInteger(Resource.Styleable.MaxHeightLinearLayout_maxHeightDp, 0);
                // ApplyDimension is called with Dip units, so the value is scaled by density:
                // 200 becomes 200 dp on every screen.
                maxHeightPx = DpToPx(context, maxHeightDp);
            }
            finally
            {
                a.Recycle();
            }
        }

        public CustomHeightRecyclerView(Context context, IAttributeSet attrs,
            int defStyle) : base(context, attrs, defStyle)
        { }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // Whatever the parent requests, the height spec becomes AtMost maxHeightPx. Content
            // taller than the cap is laid out within that height.
            heightMeasureSpec = MeasureSpec.MakeMeasureSpec(maxHeightPx, MeasureSpecMode.AtMost);
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
        }

        private int DpToPx(Context context, float dp)
        {
            DisplayMetrics metrics = context.Resources.DisplayMetrics;
            // At density 2.75, 200 dp gives 550 px. Fractional results are truncated toward zero.
            int px = (int)TypedValue.ApplyDimension(
                ComplexUnitType.Dip, dp, metrics);
            return px;
        }
    }
}
