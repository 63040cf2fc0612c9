using System;
using System.IO;
using System.Reflection;
using Android.App;
using Android.Util;
using Android.Webkit;
using Android.Widget;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;
using Norritor.PPM.Mobile.Shared;

namespace Norritor.PPM.Mobile.Android
{
    /// <summary>
    /// The Android side of IPlatformSpecific: files under the personal folder, zip extraction,
    /// connectivity, logging and the reflection lookups the shared library needs.
    /// </summary>
    public class AndroidPlatformSpecific : IPlatformSpecific
    {
        private const string TAG = "NorritorPPM";

        /// <summary>
        /// Raised by OnNoInternet when a request could not reach the server. BaseActivity attaches
        /// to it while a screen is visible.
        /// </summary>
        public event Action NoInternetEvent;

        /// <summary>
        /// The app's files folder; SplashActivity builds the database path from the same folder.
        /// </summary>
        public string PersonalFolder
        {
            get
            {
                return System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            }
        }

        public void Init()
        {
            Directory.CreateDirectory(PersonalFolder);
        }

        public bool FileExists(string path)
        {
            return File.Exists(path);
        }

        public bool DirectoryExists(string path)
        {
            return Directory.Exists(path);
        }

        public void CreateDirectory(string path)
        {
            Directory.CreateDirectory(path);
        }

        public void DeleteFile(string path)
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        public void DeleteDirectory(string path)
        {
            if (Directory.Exists(path))
            {
                Directory.Delete(path, true);
            }
        }

        public void SaveFile(string path, byte[] bytes)
        {
            File.WriteAllBytes(path, bytes);
        }

        public byte[] ReadFile(string path)
        {
            return File.ReadAllBytes(path);
        }

        /// <summary>
        /// Reads up to count bytes starting at the file position offset into the start of array,
        /// and returns how many were read (0 at the end of the file).
        /// </summary>
        public int ReadFile(string path, byte[] array, int offset, int count)
        {
            using (FileStream stream = File.OpenRead(path))
            {
                stream.Seek(offset, SeekOrigin.Begin);
                int total = 0;
                int read;
                while (total < count && (read = stream.Read(array, total, count - total)) > 0)
                {
                    total += read;
                }
                return total;
            }
        }

        public void ShowMessage(string message)
        {
            Toast.MakeText(Application.Context, message, ToastLength.Long).Show();
        }

        /// <summary>
        /// Extracts every file of the archive below outFolder, keeping the folders stored in it.
        /// A null or empty password opens an unprotected archive.
        /// </summary>
        public void ExtractZipFile(string sourceFileName, string password, string outFolder)
        {
            using (ZipFile zipFile = new ZipFile(File.OpenRead(sourceFileName)))
            {
                zipFile.IsStreamOwner = true;
                if (!string.IsNullOrEmpty(password))
                {
                    zipFile.Password = password;
                }

                byte[] buffer = new byte[4096];
                foreach (ZipEntry zipEntry in zipFile)
                {
                    if (!zipEntry.IsFile)
                    {
                        continue;
                    }

                    string fullZipToPath = Path.Combine(outFolder, zipEntry.Name);
                    string directoryName = Path.GetDirectoryName(fullZipToPath);
                    if (!string.IsNullOrEmpty(directoryName))
                    {
                        Directory.CreateDirectory(directoryName);
                    }

                    using (Stream zipStream = zipFile.GetInputStream(zipEntry))
                    using (FileStream streamWriter = File.Create(fullZipToPath))
                    {
                        StreamUtils.Copy(zipStream, streamWriter, buffer);
                    }
                }
            }
        }

        public void ClearCookies()
        {
            CookieManager.Instance.RemoveAllCookies(null);
        }

        public bool IsOnline()
        {
            return NorritorApplication.IsInternetAvaialble();
        }

        public int GetFileLength(string path)
        {
            return (int)new FileInfo(path).Length;
        }

        public void LogInfo(string message)
        {
            Log.Info(TAG, message);
        }

        public void LogError(Exception exception)
        {
            Log.Error(TAG, exception.ToString());
        }

        /// <summary>
        /// The parameterless method of that name, e.g. object.ToString.
        /// </summary>
        public MethodInfo GetMethodInfo(Type type, string methodName)
        {
            return type.GetMethod(methodName, Type.EmptyTypes);
        }

        public ConstructorInfo GetConstructorInfo(Type type, Type[] argumentTypes)
        {
            return type.GetConstructor(argumentTypes);
        }

        public void OnNoInternet()
        {
            NoInternetEvent?.Invoke();
        }
    }
}
