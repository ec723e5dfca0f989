/*
 * Downloads one URL into a directory by wrapping it in a one-item CyDownloader and blocking the
 * caller until AllFilesDone is raised.
 */
using System;
using System.Collections.Generic;

namespace NorleNo.Common.Base
{
    public static class CyDownloaderHelper
    {
        public static void DownloadFile(CySysPath tempDirectory, Uri downloadUrl)
        {
            List<Uri> downloads = new List<Uri>();
            downloads.Add(downloadUrl);
            CyDownloader downloader = new CyDownloader(tempDirectory, downloads);
            using (System.Threading.Semaphore done = new System.Threading.Semaphore(0, 1))
            {
                // Subscribed before StartDownload, so an early AllFilesDone still releases the
                // semaphore.
                downloader.AllFilesDone += (sender, e) => done.Release();

                downloader.StartDownload();
                done.WaitOne();
            }
        }

    }
}
