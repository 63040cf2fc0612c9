/*
 * Process-wide key-value store: one eagerly created instance holds a dictionary that any caller
 * can fill with Add, read back with Get and empty with Clear. Add overwrites an existing key.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Norritor.PPM.Mobile.Android.Utilities
{
    public class AppSession
    {
        Dictionary<string, Object> dictionary = null;

        private static AppSession instance = new AppSession();

        /// <summary>
        /// The constructor is private, so callers outside the class share Instance.
        /// </summary>
        AppSession()
        {
            dictionary = new Dictionary<string, Object>();
        }

        public static AppSession Instance
        {
            get
            {
                return instance;
            }
        }

        public void Add(string key, Object value)
        {
            dictionary[key] = value;
        }

        /// <summary>
        /// Returns default(T) for a missing key; a stored value of another type makes the cast
        /// throw InvalidCastException.
        /// </summary>
        public T Get<T>(string key)
        {
            if (dictionary.Keys.Contains(key))
            {
                return (T)dictionary[key];
            }
            return default(T);
        }

        public void Clear()
        {
            dictionary.Clear();
        }

    }
}
