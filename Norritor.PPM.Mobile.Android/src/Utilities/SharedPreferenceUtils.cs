/*
 * Wraps one private preferences file, PPMSharedPreferences, with typed read and write helpers.
 * Every helper does nothing, or returns a fallback, when the context is null.
 */
using Android.Content;

namespace Norritor.PPM.Mobile.Android.Utilities
{
    public class SharedPreferenceUtils
    {
        /// <summary>
        /// Cached on the first call. Later contexts serve only the null check and are never used to
        /// reopen the file.
        /// </summary>
        static ISharedPreferences prefs;

        public static ISharedPreferences GetSharedPreference(Context context)
        {
            string USER_PREFERENCES = "PPMSharedPreferences";

            if (prefs == null)
            {
                prefs = context.GetSharedPreferences(USER_PREFERENCES, FileCreationMode.Private);
            }
            return prefs;
        }

        public static bool IsContains(Context context, string key)
        {
            return context != null && GetSharedPreference(context).Contains(key);
        }
        // Get and Set methods for the prefs file 

        public static void WriteString(Context context, string key, string value)
        {
            if (context != null)
            {
                // Apply updates the in-memory values at once and writes to disk in the background,
                // so a read right afterwards already sees the new value.
                GetSharedPreference(context).Edit().PutString(key, value).Apply();
            }
        }

        public static string ReadString(Context context, string key)
        {
            if (context != null)
            {
                // A missing key and a null context both give an empty string.
                return GetSharedPreference(context).GetString(key, "");
            }
            return "";
        }

        public static void WriteInt(Context context, string key, int value)
        {
            if (context != null)
            {
                GetSharedPreference(context).Edit().PutInt(key, value).Apply();

            }
        }

        public static int ReadInt(Context context, string key)
        {
            if (context != null)
            {
                // A missing key gives 0, but a null context gives -1.
                return GetSharedPreference(context).GetInt(key, 0);
            }
            return -1;
        }

        public static void WriteBoolean(Context context, string key, bool value)
        {
            if (context != null)
            {
                GetSharedPreference(context).Edit().PutBoolean(key, value).Apply();
            }
        }

        public static bool ReadBoolean(Context context, string key)
        {
            if (context != null)
            {
                // Returns false for a missing key and for a null context alike.
                return GetSharedPreference(context).GetBoolean(key, false);
            }
            return false;
        }
    }
}
