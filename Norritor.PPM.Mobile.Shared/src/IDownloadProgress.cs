/*
 * Callbacks that report download progress, status text and failure.
 */
namespace Norritor.PPM.Mobile.Shared
{
	public interface IDownloadProgress
	{
        void OnDownloadProgressChange(decimal val);

        void OnStatusChanged(string statusMsg);

        void OnFailure(string errorMsg);
	}
}
