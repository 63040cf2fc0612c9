/*
 * Holds a labeled-pest row: a title view, which the adapter hides, and a description view that
 * shows the pest name or the empty-state text.
 */
using Android.Widget;
using Android.Views;
using AndroidX.RecyclerView.Widget;

namespace Norritor.PPM.Mobile.Android.Adapters
{
    public class WorkSafetyViewHolder : RecyclerView.ViewHolder
    {
        public TextView childTitleTextView;
        public TextView childdescriptionTextView;

        public WorkSafetyViewHolder(View itemView) : base(itemView)
        {
            childTitleTextView = itemView.FindViewById(Resource.Id.childTitleTextView) as TextView;
            // Uses the same view id as the plain child row layout.
            childdescriptionTextView = itemView.FindViewById(Resource.Id.listItemChildTextView) as TextView;
        }
    }
}
