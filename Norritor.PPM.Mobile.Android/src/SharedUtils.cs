/*
 * Wraps the app's default shared preferences as typed put and get helpers keyed by string. The
 * constructor opens the preferences once and keeps one editor that every write and the clear
 * reuse. Each write is committed at once with Apply, which updates memory immediately and saves to
 * disk in the background.
 */
using Android.Content;
using Android.Preferences;

namespace Norritor.PPM.Mobile.Android
{
    internal class SharedUtils
    {
        public const string USER_ID = "User_ID";

        /// <summary>
        /// A single editor shared by all writes, created in the constructor.
        /// </summary>
        ISharedPreferencesEditor editor;
        ISharedPreferences prefs;

        public SharedUtils(Context context)
        {
            prefs = PreferenceManager.GetDefaultSharedPreferences(context);
            editor = prefs.Edit();


        }

        #region Write


        public void Put(string key, int value)
        {
            editor.PutInt(key, value);
            editor.Apply();
        }

        public void Put(string key, bool value)
        {
            editor.PutBoolean(key, value);
            editor.Apply();
        }
        public void Put(string key, string value)
        {
            editor.PutString(key, value);
            editor.Apply();
        }
        #endregion
        #region Read

        /// <summary>
        /// Each getter returns defaultValue when the key is absent.
        /// </summary>
        public int Get(string key, int defaultValue)
        {

            return prefs.GetInt(key, defaultValue);
        }

        public bool Get(string key, bool defaultValue)
        {

            return prefs.GetBoolean(key, defaultValue);
        }

        public string Get(string key, string defaultValue)
        {

            return prefs.GetString(key, defaultValue);
        }
        #endregion
        #region Remove
        /// <summary>
        /// Removes every key in the default preferences file, including keys this class did not
        /// write.
        /// </summary>
        public void ClearPreferences()
        {
            editor.Clear();
            editor.Apply();
        }
        #endregion
    }
}
