/*
 * Provides a LinearLayoutManager whose smoothScrollToPosition scrolls until the target item's top
 * edge lines up with the top of the list. It builds a TopSnappedSmoothScroller for the target
 * position and starts it. The scroller asks this manager for the scroll direction and reports a
 * start snap preference.
 */
using Android.Content;
using AndroidX.RecyclerView.Widget;
using Norritor.PPM.Mobile.Shared.Models;


namespace Norritor.PPM.Mobile.Android.Adapters
{
    public class SnappingLinearLayoutManager : LinearLayoutManager
    {
        public SnappingLinearLayoutManager(Context context, int orientation, bool reverseLayout) : base(context, orientation, reverseLayout)
        {
        }

        /// <summary>
        /// The lowercase name does not override the base SmoothScrollToPosition. Only callers that
        /// invoke this method directly get top snapping.
        /// </summary>
        public void smoothScrollToPosition(RecyclerView recyclerView, RecyclerView.State state, int position)
        {

            RecyclerView.SmoothScroller smoothScroller = new TopSnappedSmoothScroller(recyclerView.Context, this);
            smoothScroller.TargetPosition = position;
            StartSmoothScroll(smoothScroller);
        }


        private class TopSnappedSmoothScroller : LinearSmoothScroller
        {
            SnappingLinearLayoutManager manager;

            public TopSnappedSmoothScroller(Context context, SnappingLinearLayoutManager manager) : base(context)
            {
                this.manager = manager;
            }

            /// <summary>
            /// Because of the lowercase name this is a plain public method, not an override. It
            /// delegates to the manager's scroll-vector computation for the target position.
            /// </summary>
            public global::Android.Graphics.PointF computeScrollVectorForPosition(int targetPosition)
            {
                return manager.ComputeScrollVectorForPosition(targetPosition);
            }


            /// <summary>
            /// SnapToStart aligns the target's top with the list's top; VerticalSnapPreference
            /// hands it to the scroller.
            /// </summary>
            protected int getVerticalSnapPreference()
            {
                return SnapToStart;
            }

            protected override int VerticalSnapPreference => getVerticalSnapPreference();


        }



    }
}
