using System;
using System.Net;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Progress or end of the download of one file by CyDownloader.
    /// </summary>
    public class CyDownloaderEventArgs : EventArgs
    {
        public CyDownloaderEventArgs(Uri url, DownloadProgressChangedEventArgs progress)
        {
            Url = url;
            ProgressPercentage = progress.ProgressPercentage;
        }

        public CyDownloaderEventArgs(Uri url, Exception error, bool cancelled)
        {
            Url = url;
            Error = error;
            Cancelled = cancelled;
            ProgressPercentage = 100;
        }

        public Uri Url { get; private set; }
        public int ProgressPercentage { get; private set; }

        /// <summary>
        /// Why the download failed, or null.
        /// </summary>
        public Exception Error { get; private set; }
        public bool Cancelled { get; private set; }
    }

    /// <summary>
    /// Marks the objects that stand for projects in refresh tickets and notices.
    /// </summary>
    public interface ICyProjectMarker
    {
    }
}
