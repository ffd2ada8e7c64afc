// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Media.Imaging.DownloadProgressEventArgs.
namespace System.Windows.Media.Imaging
{
    public sealed partial class DownloadProgressEventArgs : EventArgs
    {
        internal DownloadProgressEventArgs(int progress) { Progress = progress; }
        public int Progress { get; private set; }
    }
}
