/*
 * Holds a plain text row for approved states or markets, plus the row kind read back from the
 * view's Tag, which the adapter must set before construction.
 */
using Android.Widget;
using Android.Views;
using AndroidX.RecyclerView.Widget;

namespace Norritor.PPM.Mobile.Android.Adapters
{
    public class ChildViewHolder : RecyclerView.ViewHolder
    {
        public TextView childTextView;
        public int viewType;

        public ChildViewHolder(View itemView) : base(itemView)
        {
            // The unboxing cast needs an int Tag already set; InfoItemChildAdapter sets it to 0 or
            // 1 just before calling this constructor.
            viewType = (int) itemView.Tag;
            childTextView = itemView.FindViewById(Resource.Id.listItemChildTextView) as TextView;
        }
    }
}
