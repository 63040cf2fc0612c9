/*
 * Serves pager fragments in the order their keys were added. Fragments are stored by key in a Java
 * HashMap, and the keys are kept in a list that fixes each page's position.
 */
using System;
using System.Collections.Generic;
using AndroidX.Fragment.App;
using Java.Util;

namespace Norritor.PPM.Mobile.Android.Adapters
{
    internal class ViewPagerAdapter : FragmentStatePagerAdapter
    {
        HashMap fragmentMap;
        List<String> fragmentList;

        public ViewPagerAdapter(FragmentManager fm) : base(fm)
        {
            fragmentMap = new HashMap();
            fragmentList = new List<string>();
        }

        public override int Count => fragmentList.Count;

        public override Fragment GetItem(int position)
        {
            string key = fragmentList[position];
            return (Fragment)fragmentMap.Get(key);
        }

        /// <summary>
        /// A key that is already present is ignored. The first fragment added under that key stays,
        /// and the page count does not grow.
        /// </summary>
        public void AddFragment(Fragment fragment, string key)
        {
            if (!fragmentMap.ContainsKey(key))
            {
                fragmentMap.Put(key, fragment);
                fragmentList.Add(key);
            }
        }
    }
}
