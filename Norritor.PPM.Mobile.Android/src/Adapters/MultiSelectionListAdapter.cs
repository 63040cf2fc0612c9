/*
 * Backs a ListView of treatment methods in which each row's selected state toggles on tap and is
 * stored in the method's IsSelected flag. GetView reuses convertView, keeping a
 * MultiItemsViewHolder in its Tag. It sets the text and selected state from the model and attaches
 * a fresh ClickListener bound to that row's position. Each click flips both the view and the
 * model, then passes the whole shared list to the callback supplied at construction.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Norritor.PPM.Mobile.Shared.Models;

namespace Norritor.PPM.Mobile.Android.Adapters
{
    public class MultiSelectionListAdapter : BaseAdapter
    {
        List<TreatmentMethod> treatmentMethods;
        private LayoutInflater inflater;
        private Action<List<TreatmentMethod>> selectedTreatmentMethods;


        public MultiSelectionListAdapter(List<TreatmentMethod> treatmentMethods, Context context, Action<List<TreatmentMethod>> selectedTreatmentMethods)
        {
            this.treatmentMethods = treatmentMethods;
            this.selectedTreatmentMethods = selectedTreatmentMethods;
            inflater = (LayoutInflater)LayoutInflater.From(context);
        }

        public override int Count
        {
            get { return treatmentMethods != null ? treatmentMethods.Count : 0; }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            // Returns the method name rather than the model object; the string converts implicitly
            // to a Java object.
            return treatmentMethods[position].Name;
        }

        public override long GetItemId(int position)
        {
            // Every row reports id 0, so ids cannot be used to tell rows apart.
            return 0;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            MultiItemsViewHolder holder;

            // A null convertView means no recyclable row is available. A new row is inflated, and
            // its holder is stored in Tag for later reuse.
            if (convertView == null)
            {
                convertView = inflater.Inflate(Resource.Layout.list_multi_select, parent, false);
                holder = new MultiItemsViewHolder(convertView);
                convertView.Tag = holder;
            }
            else
            {
                holder = (MultiItemsViewHolder)convertView.Tag;
            }

            holder.TextItem.Text = treatmentMethods[position].Name;
            // Selected is restored from the model on every bind, because a recycled row still
            // carries the state of the item it showed before.
            holder.TextItem.Selected = treatmentMethods[position].IsSelected;

            // A new listener replaces the old one on every bind, so its captured position always
            // matches the item now shown.
            holder.TextItem.SetOnClickListener(new ClickListener(position, treatmentMethods, selectedTreatmentMethods));
            return convertView;
        }

        private class MultiItemsViewHolder : Java.Lang.Object
        {
            public TextView TextItem;


            public MultiItemsViewHolder(View item)
            {
                TextItem = (TextView)item.FindViewById(Resource.Id.tvLabel);
            }
        }

        class ClickListener : Java.Lang.Object, View.IOnClickListener
        {
            int pos;
            List<TreatmentMethod> treatmentMethods;
            private Action<List<TreatmentMethod>> selectedTreatmentMethods;

            public ClickListener(int position, List<TreatmentMethod> treatmentMethods, Action<List<TreatmentMethod>> selectedTreatmentMethods)
            {
                this.pos = position;
                this.treatmentMethods = treatmentMethods;
                this.selectedTreatmentMethods = selectedTreatmentMethods;
            }

            public void OnClick(View v)
            {
                // The view's Selected state, not the model, decides which way to toggle. The two
                // stay in step because GetView copies IsSelected into the view.
                if (v.Selected)
                {
                    v.Selected = false;
                    treatmentMethods[pos].IsSelected = false;
                }
                else
                {
                    v.Selected = true;
                    treatmentMethods[pos].IsSelected = true;
                }

                // The callback gets the full list with IsSelected updated, not only the chosen
                // items.
                selectedTreatmentMethods(treatmentMethods);
            }
        }
    }
}
