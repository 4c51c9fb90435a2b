// The handle that YouTubeUploader fills in while it uploads.
namespace Impeller
{
	public class UploadTask
	{
		public bool ShouldCancel;
		public float Progress;
		public string YouTubeURL;
		public bool ErrorOccurred;
		public bool Completed;
	}
}
