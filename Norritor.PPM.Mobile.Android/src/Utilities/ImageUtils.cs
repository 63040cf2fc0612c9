/*
 * Turns content, document and file Uris into file-system paths by reading the _data column. It
 * also provides a millisecond timestamp helper. GetPath and GetVideoPath resolve document Uris by
 * authority. External-storage ids become a path directly, download ids become a downloads content
 * Uri, and media ids become a MediaStore table with an _id filter. The resulting Uri is then
 * queried, while file Uris return their path. Both methods return null on failure instead of
 * throwing, whereas GetPathToImage has no handler and throws to its caller.
 */
using System;
using Android.Content;
using Android.Database;
using Android.Net;
using Android.OS;
using Android.Provider;
using Environment = Android.OS.Environment;
using Uri = Android.Net.Uri;

namespace Norritor.PPM.Mobile.Android.Utilities
{

    public static class ImageUtils
    {
        /// <summary>
        /// Subtracts the epoch from local time, not UTC, so the count is shifted by the device's
        /// UTC offset. TotalMilliseconds is a double, so the string can include a fractional part.
        /// </summary>
        public static string GetCurrentMilliSeconds()
        {
            DateTime Jan1st1970 = new DateTime(1970, 1, 1);
            return ((DateTime.Now - Jan1st1970).TotalMilliseconds).ToString();
        }

        public static String GetPath(Context context, Uri uri)
        {

            try
            {

                // Document Uris are only checked on KitKat and later. Older systems go straight to
                // the scheme checks.
                bool isKitKat = Build.VERSION.SdkInt >= BuildVersionCodes.Kitkat;

                string selection = null;
                string[] selectionArgs = null;

                if (isKitKat && DocumentsContract.IsDocumentUri(context.ApplicationContext, uri))
                {

                    if (isExternalStorageDocument(uri))
                    {
                        String docId = DocumentsContract.GetDocumentId(uri);
                        String[] split = docId.Split(':');
                        // A docId such as primary:DCIM/a.jpg yields the external storage directory
                        // plus /DCIM/a.jpg, dropping the volume part before the colon. An id
                        // without a colon throws here and ends in null.
                        return Environment.ExternalStorageDirectory + "/" + split[1];
                    }
                    else if (isDownloadsDocument(uri))
                    {
                        String id = DocumentsContract.GetDocumentId(uri);
                        var contentUri = ContentUris.WithAppendedId(
                                Uri.Parse("content://downloads/public_downloads"),
                                (long)Java.Lang.Long.ValueOf(id));
                        uri = contentUri;
                    }
                    else if (isMediaDocument(uri))
                    {
                        String docId = DocumentsContract.GetDocumentId(uri);
                        String[] split = docId.Split(':');
                        String type = split[0];
                        // A type other than image, video or audio keeps the document Uri but still
                        // applies the _id filter below.
                        if ("image".Equals(type))
                        {
                            uri = MediaStore.Images.Media.ExternalContentUri;
                        }
                        else if ("video".Equals(type))
                        {
                            uri = MediaStore.Video.Media.ExternalContentUri;
                        }
                        else if ("audio".Equals(type))
                        {
                            uri = MediaStore.Audio.Media.ExternalContentUri;
                        }

                        selection = "_id=?";
                        // For image:42, this queries the images table with _id equal to 42.
                        selectionArgs = new String[] { split[1] };
                    }
                }

                // A Uri without a scheme makes ToLower throw, which ends in null.
                if ("content".Equals(uri.Scheme.ToLower()))
                {
                    string[] projection = { "_data" };
                    ICursor cursor = null;

                    try
                    {
                        cursor = context.ContentResolver.Query(uri, projection, selection, selectionArgs, null);
                        // A null cursor or a missing _data column (index -1) throws and is caught
                        // below. An empty result falls through to return null.
                        int column_index = cursor.GetColumnIndex("_data");
                        if (cursor.MoveToFirst())
                        {
                            return cursor.GetString(column_index);
                        }
                    }
                    catch (System.Exception e)
                    {
                        Console.WriteLine(e.Message);
                    }
                }
                else if ("file".Equals(uri.Scheme.ToLower()))
                {
                    // Any scheme other than content or file returns null.
                    return uri.Path;
                }
            }
            catch (System.Exception ex)
            {
                Console.Write(ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Resolves exactly like GetPath. The media-type checks run in a different order, but only
        /// one type can match, so the result is the same.
        /// </summary>
        public static String GetVideoPath(Context context, Uri uri)
        {

            try
            {
                bool isKitKat = Build.VERSION.SdkInt >= BuildVersionCodes.Kitkat;

                string selection = null;
                string[] selectionArgs = null;
                string id = null;

                if (isKitKat && DocumentsContract.IsDocumentUri(context.ApplicationContext, uri))
                {

                    if (isExternalStorageDocument(uri))
                    {
                        String docId = DocumentsContract.GetDocumentId(uri);
                        String[] split = docId.Split(':');
                        return Environment.ExternalStorageDirectory + "/" + split[1];
                    }
                    else if (isDownloadsDocument(uri))
                    {
                        String docId = DocumentsContract.GetDocumentId(uri);
                        var contentUri = ContentUris.WithAppendedId(
                                Uri.Parse("content://downloads/public_downloads"),
                                (long)Java.Lang.Long.ValueOf(docId));
                        uri = contentUri;
                    }
                    else if (isMediaDocument(uri))
                    {
                        String docId = DocumentsContract.GetDocumentId(uri);
                        String[] split = docId.Split(':');
                        String type = split[0];
                        id = split[1];
                        if ("video".Equals(type))
                        {
                            uri = MediaStore.Video.Media.ExternalContentUri;
                        }
                        else if ("image".Equals(type))
                        {
                            uri = MediaStore.Images.Media.ExternalContentUri;
                        }
                        else if ("audio".Equals(type))
                        {
                            uri = MediaStore.Audio.Media.ExternalContentUri;
                        }

                        selection = "_id=?";
                        selectionArgs = new String[] { split[1] };
                    }
                }

                if ("content".Equals(uri.Scheme.ToLower()))
                {
                    string[] projection = { "_data" };
                    ICursor cursor = null;

                    try
                    {
                        cursor = context.ContentResolver.Query(uri, projection, selection, selectionArgs, null);
                        int column_index = cursor.GetColumnIndex("_data");
                        if (cursor.MoveToFirst())
                        {
                            return cursor.GetString(column_index);
                        }
                    }
                    catch (System.Exception e)
                    {
                        Console.WriteLine(e.Message);
                    }
                }
                else if ("file".Equals(uri.Scheme.ToLower()))
                {
                    return uri.Path;
                }
            }
            catch (System.Exception ex)
            {
                Console.Write(ex.Message);
            }
            return null;
        }

        public static string GetPathToImage(Context context, Uri uri)
        {
            // Reads column 0 of the first row as the document id, keeps the part after the colon,
            // and looks that id up in the external video table, returning its _data value.
            string[] projection = { "_data" };
            var cursor = context.ContentResolver.Query(uri, null, null, null, null);
            cursor.MoveToFirst();
            string document_id = cursor.GetString(0);
            // For video:17 the id becomes 17, and an id without a colon is used as is. An empty
            // first query makes GetString above throw to the caller.
            if (document_id.Contains(":"))
                document_id = document_id.Split(':')[1];
            cursor.Close();

            cursor = context.ContentResolver.Query(
               MediaStore.Video.Media.ExternalContentUri,
               null, "_id = ? ", new string[] { document_id }, null);
            cursor.MoveToFirst();
            string path = cursor.GetString(cursor.GetColumnIndex("_data"));
            cursor.Close();
            return path;
        }

        public static Boolean isExternalStorageDocument(Uri uri)
        {
            // A null authority compares unequal, so each of these checks returns false rather than
            // throwing.
            return "com.android.externalstorage.documents".Equals(uri.Authority);
        }

        public static Boolean isDownloadsDocument(Uri uri)
        {
            return "com.android.providers.downloads.documents".Equals(uri.Authority);
        }

        public static Boolean isMediaDocument(Uri uri)
        {
            return "com.android.providers.media.documents".Equals(uri.Authority);
        }
    }
}
