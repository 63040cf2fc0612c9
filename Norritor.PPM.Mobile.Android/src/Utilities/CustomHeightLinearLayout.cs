/*
 * A LinearLayout whose height follows its content only up to a maximum. The maximum is given in dp
 * through the maxHeightDp attribute and converted to pixels once, in the attribute constructor.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Norritor.PPM.Mobile.Android.Utilities
{
    public class CustomHeightLinearLayout : LinearLayout
    {
        private int maxHeightDp;
        private int maxHeightPx;

        /// <summary>
        /// Neither this nor the three-argument constructor reads maxHeightDp. maxHeightPx therefore
        /// stays 0, and OnMeasure caps the height at zero pixels. A missing attribute has the same
        /// effect.
        /// </summary>
        public CustomHeightLinearLayout(Context context) : base(context)
        { }

        public CustomHeightLinearLayout(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            var a = context.Theme.ObtainStyledAttributes(attrs, Resource.Styleable.MaxHeightLinearLayout, 0, 0);
            try
            {
                maxHeightDp = a.GetInteger(Resource.Styleable.MaxHeightLinearLayout_maxHeightDp, 0);
                // ApplyDimension is called with Dip units, so the value is scaled by screen
                // density.
                maxHeightPx = DpToPx(context, maxHeightDp);
            }
            finally
            {
                a.Recycle();
            }
        }

        public CustomHeightLinearLayout(Context context, IAttributeSet attrs,
            int defStyle) : base(context, attrs, defStyle)
        { }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // The parent's height spec is replaced, not combined, so even an exact height from the
            // parent becomes at most maxHeightPx.
            heightMeasureSpec = MeasureSpec.MakeMeasureSpec(maxHeightPx, MeasureSpecMode.AtMost);
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
        }

        private int DpToPx(Context context, float dp)
        {
            DisplayMetrics metrics = context.Resources.DisplayMetrics;
            // The cast truncates: 101 dp at density 1.5 gives 151.5 px, and the method returns
            // 151.
            int px = (int)TypedValue.ApplyDimension(
                ComplexUnitType.Dip, dp, metrics);
            return px;
        }
    }
}
