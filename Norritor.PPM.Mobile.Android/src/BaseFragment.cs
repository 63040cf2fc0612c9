/*
 * Base fragment whose progress helpers hand off to the hosting activity, so it must be hosted by
 * an Activities.BaseActivity or the cast throws.
 */
using Android.OS;
using Android.Views;

namespace Norritor.PPM.Mobile.Android
{
    public class BaseFragment : AndroidX.Fragment.App.Fragment
    {
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }
        public override View? OnCreateView(LayoutInflater inflater, ViewGroup? container, Bundle? savedInstanceState)
        {

            return base.OnCreateView(inflater, container, savedInstanceState);

        }
        /// <summary>
        /// Throws if the fragment is detached, because Activity is then null.
        /// </summary>
        public void ShowProgress()
        {
            ((Activities.BaseActivity)Activity).ShowProgress();
        }


        public void HideProgress()
        {
            ((Activities.BaseActivity)Activity).HideProgress();
        }
    }
}
