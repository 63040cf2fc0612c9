/*
 * A LinearLayoutManager that sizes its RecyclerView to the content. OnMeasure measures every item
 * through MeasureScrapChild and adds the sizes along the orientation axis. The cross-axis size
 * comes from the first item only. An Exactly spec from the parent then overrides either dimension.
 */
using Android.Content;
using Android.Views;
using AndroidX.RecyclerView.Widget;

namespace Norritor.PPM.Mobile.Android.Utilities
{
    public class CustomLayoutManager : LinearLayoutManager
    {
        /// <summary>
        /// A reused output buffer for MeasureScrapChild: index 0 holds the width and index 1 the
        /// height, margins included.
        /// </summary>
        private int[] mMeasuredDimension = new int[2];

        public CustomLayoutManager(Context context, int orientation, bool reverseLayout) : base(context, orientation, reverseLayout)
        { }

        public override void OnMeasure(RecyclerView.Recycler recycler, RecyclerView.State state, int widthSpec, int heightSpec)
        {
            base.OnMeasure(recycler, state, widthSpec, heightSpec);
            var widthMode = View.MeasureSpec.GetMode(widthSpec);
            var heightMode = View.MeasureSpec.GetMode(heightSpec);
            var widthSize = View.MeasureSpec.GetSize(widthSpec);
            var heightSize = View.MeasureSpec.GetSize(heightSpec);

            // With no items, width and height stay 0 unless a spec is Exactly.
            var width = 0;
            var height = 0;
            // Every adapter item, not only the visible ones, is fetched from the recycler and
            // measured on each pass.
            for (int i = 0; i < ItemCount; i++)
            {
                MeasureScrapChild(recycler, i, View.MeasureSpec.MakeMeasureSpec(i, MeasureSpecMode.Unspecified),
                        View.MeasureSpec.MakeMeasureSpec(i, MeasureSpecMode.Unspecified),
                        mMeasuredDimension);
                if (this.Orientation == LinearLayoutManager.Horizontal)
                {
                    width += mMeasuredDimension[0];
                    if (i == 0)
                    {
                        height = mMeasuredDimension[1];
                    }
                }
                else
                {
                    // Vertical example: items 40, 50 and 60 px tall give a height of 150, and the
                    // width is the first item's width.
                    height += mMeasuredDimension[1];
                    if (i == 0)
                    {
                        width = mMeasuredDimension[0];
                    }
                }
            }
            // Only Exactly replaces the content size. AtMost and Unspecified keep the summed
            // value, even when it exceeds the spec size.
            switch (widthMode)
            {
                case MeasureSpecMode.Exactly:
                    width = widthSize;
                    break;
                default:
                    break;
            }

            switch (heightMode)
            {
                case MeasureSpecMode.Exactly:
                    height = heightSize;
                    break;
                default:
                    break;
            }

            this.SetMeasuredDimension(width, height);
        }

        private void MeasureScrapChild(RecyclerView.Recycler recycler, int position, int widthSpec,
                        int heightSpec, int[] measuredDimension)
        {
            var view = recycler.GetViewForPosition(position);

            // If no view comes back, measuredDimension keeps the previous item's values, and
            // OnMeasure adds them again.
            if (view != null)
            {
                RecyclerView.LayoutParams p = (RecyclerView.LayoutParams)view.LayoutParameters;
                int childWidthSpec = ViewGroup.GetChildMeasureSpec(widthSpec,
                        PaddingLeft + PaddingRight, p.Width);
                int childHeightSpec = ViewGroup.GetChildMeasureSpec(heightSpec,
                        PaddingTop + PaddingBottom, p.Height);
                view.Measure(childWidthSpec, childHeightSpec); measuredDimension[0] = view.MeasuredWidth + p.LeftMargin + p.RightMargin;
                measuredDimension[1] = view.MeasuredHeight + p.BottomMargin + p.TopMargin;
                // The measured view is handed back to the recycler so the real layout pass can
                // reuse it.
                recycler.RecycleView(view);
            }
        }
    }
}
