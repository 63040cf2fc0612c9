/*
 * Holds the single text view of a bullet-text row, which InfoItemChildAdapter fills from its
 * bullet items through GetChild.
 */
using Android.Widget;
using Android.Views;
using AndroidX.RecyclerView.Widget;


namespace Norritor.PPM.Mobile.Android.Adapters
{
    public class BulletTextViewHolder : RecyclerView.ViewHolder
    {
        public TextView childTextView;

        public BulletTextViewHolder(View itemView) : base(itemView)
        {
            childTextView = itemView.FindViewById(Resource.Id.ItemTextTextView) as TextView;
        }
    }
}
