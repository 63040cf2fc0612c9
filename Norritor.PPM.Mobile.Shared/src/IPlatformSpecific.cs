/*
 * Platform services used by shared code: file and directory I/O, zip extraction, messages,
 * logging, connectivity and cookie clearing. It also provides reflection lookups, which the
 * calculation fields use to build their item lambdas.
 */
using System;
using System.Reflection;

namespace Norritor.PPM.Mobile.Shared
{
	public interface IPlatformSpecific
    {
		string PersonalFolder { get; }

		void Init();

		bool FileExists(string path);

		bool DirectoryExists(string path);

		void CreateDirectory(string path);

		void DeleteFile(string path);
		
		void DeleteDirectory(string path);
		
		void SaveFile(string path, byte[] bytes);
		
		byte[] ReadFile(string path);

        int ReadFile(string path, byte[] array, int offset, int count);

		void ShowMessage(string message);

		void ExtractZipFile(string sourceFileName, string password, string outFolder);

		void ClearCookies();

		bool IsOnline();

		int GetFileLength(string path);

		void LogInfo(string message);

		void LogError(Exception exception);

        /// <summary>
        /// BaseCaculationField uses this to fetch object.ToString for its compiled expressions.
        /// </summary>
        MethodInfo GetMethodInfo(Type type, string methodName);

        /// <summary>
        /// BaseCaculationField uses this to fetch the four-argument CalculationFieldItem
        /// constructor.
        /// </summary>
        ConstructorInfo GetConstructorInfo(Type type, Type[] argumentTypes);

        void OnNoInternet();
    }
}
