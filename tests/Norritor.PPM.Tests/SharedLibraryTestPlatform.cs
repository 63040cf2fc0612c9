using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Norritor.PPM.Mobile.Shared;
using Xunit;

namespace Norritor.PPM.Tests
{
    // Test double for the device platform: files in a fresh temporary folder, offline unless
    // started online (the server tests), messages and errors recorded instead of shown.
    public sealed class SharedLibraryTestPlatform : IPlatformSpecific, IDisposable
    {
        public List<string> Messages { get; } = new List<string>();

        public string PersonalFolder { get; } = Path.Combine(Path.GetTempPath(), "ppm-tests-" + Guid.NewGuid().ToString("N"));

        public bool Online { get; set; }

        public string PathOf(string fileName) => Path.Combine(PersonalFolder, fileName);

        // A fresh folder with the app started on it, as the device does.
        public static SharedLibraryTestPlatform Start(bool online = false)
        {
            var platform = new SharedLibraryTestPlatform { Online = online };
            AppSession.Instance.Initialize(platform);
            return platform;
        }

        public void Init() { }
        public bool FileExists(string path) => File.Exists(path);
        public bool DirectoryExists(string path) => Directory.Exists(path);
        public void CreateDirectory(string path) => Directory.CreateDirectory(path);
        public void DeleteFile(string path) => File.Delete(path);
        public void DeleteDirectory(string path) { if (Directory.Exists(path)) { Directory.Delete(path, true); } }
        public void SaveFile(string path, byte[] bytes) => File.WriteAllBytes(path, bytes);
        public byte[] ReadFile(string path) => File.ReadAllBytes(path);
        public int ReadFile(string path, byte[] array, int offset, int count)
        {
            // offset is the position in the file (the video upload reads its chunks so).
            using (var stream = File.OpenRead(path)) { stream.Position = offset; return stream.Read(array, 0, count); }
        }
        public void ShowMessage(string message) => Messages.Add(message);
        public void ExtractZipFile(string sourceFileName, string password, string outFolder) => System.IO.Compression.ZipFile.ExtractToDirectory(sourceFileName, outFolder, true);
        public void ClearCookies() { }
        public bool IsOnline() => Online;
        public int GetFileLength(string path) => (int)new FileInfo(path).Length;
        public void LogInfo(string message) { }
        public void LogError(Exception exception) => Messages.Add(exception.ToString());
        public MethodInfo GetMethodInfo(Type type, string methodName) => type.GetMethod(methodName, Type.EmptyTypes);
        public ConstructorInfo GetConstructorInfo(Type type, Type[] argumentTypes) => type.GetConstructor(argumentTypes);
        public void OnNoInternet() { }

        public void Dispose()
        {
            try { Directory.Delete(PersonalFolder, true); } catch (IOException) { }
        }
    }

    // The shared library keeps static singletons (AppSession, the databases' paths), so every
    // test that starts it runs in this one collection, one at a time.
    [CollectionDefinition("AppSession")]
    public class AppSessionCollection { }
}
