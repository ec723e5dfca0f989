using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Net;
using System.IO;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Net.NetworkInformation;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// The downloader has finished to wrap-up everything!
    /// </summary>
    public class CyDownloaderAllFilesDoneEventArgs : EventArgs
    {
        public readonly CyErr Error;
        public CyDownloaderAllFilesDoneEventArgs(CyErr err)
        {
            Error = err;
        }
    }


    /// <summary>
    /// Download a whole bunch of files and fire event when they are done.
    /// </summary>
    public class CyDownloader
    {
        //////////////////////
        // State & Config
        public readonly CySysPath TargetPath;
        public string DownloadItem { get; private set; }
        //////////////////////

        // Sentinel values stored in m_incompleteDownloads to mark when the clients and the monitor have finished.
        private const int CLIENTS_FINISHED_READY    = 0;
        private const int CLIENTS_FINISHED_SEEN     = -1;
        private const int MONITOR_FINISHED_READY    = -2;
        private const int MONITOR_FINISHED_SEEN     = -3;

        private readonly object m_pendingActiveDownloadsLock;
        private readonly Queue<Uri> m_pendingDownloads;
        private readonly List<WebClient> m_activeDownloads;

        private readonly object m_downloadPathsLock;
        private readonly HashSet<CySysPath> m_downloadedPaths;

        private readonly CancellationTokenSource m_cancelToken;
        private readonly Task m_monitor;
        
        /// <summary>
        /// Holds the count of files not yet finished until the monitor overwrites it with the
        /// negative sentinels.
        /// </summary>
        private int m_incompleteDownloads; // MUST BE INT so we can use Interlocked.Increment/Decrement!
        public readonly int TotalFilesToDownload;

        /// <summary>
        /// Under Mono, removing NetworkAvailabilityChanged's last handler closes the netlink socket
        /// NetworkChange listens on by its descriptor number and leaves the socket's handle to close
        /// that number again when the garbage collector finalizes it, closing whatever file has the
        /// number by then (a debug session's log or GDB's pipes). A handler kept for the program's
        /// life keeps the socket open, so it is closed once, with the program.
        /// </summary>
        static CyDownloader()
        {
            NetworkChange.NetworkAvailabilityChanged += delegate { };
        }

        /// <summary>
        /// Creates a downloader for the given files.
        /// </summary>
        /// <param name="targetPath">Target directory where to download it</param>
        /// <param name="downloadUrls">Files to download.</param>
        /// <param name="downloadItem">Item we are downloading e.g. model/library/package (might be null if we don't know it)</param>
        public CyDownloader(CySysPath targetPath, IEnumerable<Uri> downloadUrls, String downloadItem = null)
        {
            TargetPath = targetPath;
            DownloadItem = downloadItem;
            m_pendingActiveDownloadsLock = new object();
            m_pendingDownloads = new Queue<Uri>(downloadUrls);
            m_activeDownloads = new List<WebClient>();
            m_cancelToken = new CancellationTokenSource();
            m_monitor =
                new Task(DownloadMonitor);
            m_incompleteDownloads = m_pendingDownloads.Count;

            m_downloadPathsLock = new object();
            m_downloadedPaths = new HashSet<CySysPath>();

            TotalFilesToDownload = m_pendingDownloads.Count;
        }


        /// <summary>
        /// Once the download operation is complete, this will contain the list of file names we might have
        /// downloaded. Will return any files we downloaded anew and any files that might already exist
        /// in the download location.
        /// </summary>
        public IEnumerable<CySysPath> DownloadedPaths
        {
            get
            {
                lock (m_downloadPathsLock)
                {
                    // Returns a copy so callers can enumerate it while completion handlers are
                    // still adding paths.
                    return new List<CySysPath>(m_downloadedPaths);
                }
            }
        }
        

        /// <summary>
        /// Fires progress-changed events out and done events out at the right time.
        /// Fires the AllFilesDone event when all files are done.
        /// </summary>
        public void StartDownload()
        {
            // The handler is removed in OnAllFilesDone, just before AllFilesDone is raised, or when the monitor exits.
            NetworkChange.NetworkAvailabilityChanged += NetworkChange_NetworkAvailabilityChanged;

            m_monitor.Start();
        }


        /// <summary>
        /// Runs on a system thread, not the monitor, so it shares the queue and client list only
        /// through m_pendingActiveDownloadsLock.
        /// </summary>
        private void NetworkChange_NetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
        {
            if (!e.IsAvailable)
            {
                // The network went away: drop the pending downloads and cancel the active ones.
                lock (m_pendingActiveDownloadsLock)
                {
                    // Disable the pending downloads still!
                    for (int ii = 0; ii < m_pendingDownloads.Count; ++ii)
                    {
                        // One decrement per dropped URL, so the counter can then reach zero only
                        // through disposal of the active clients. With 5 URLs, 2 active and 3
                        // pending, it goes from 5 to 2, and the two disposals bring it to 0.
                        Interlocked.Decrement(ref m_incompleteDownloads);
                    }
                    m_pendingDownloads.Clear();
                }

                // For the active downloads, ask them to cancel with an error.
                CleanupActiveClients(new CyErr("Network disconnected."));
            }
        }


        public event EventHandler<CyDownloaderEventArgs> FileProgressChanged;
        public event EventHandler<CyDownloaderEventArgs> FileDone;
        public event EventHandler<CyDownloaderAllFilesDoneEventArgs> AllFilesDone;

        public void Cancel()
        {
            m_cancelToken.Cancel();
            // Blocks until the monitor's finally block has stored MONITOR_FINISHED_READY, if it was started.
            if (m_monitor.Status != TaskStatus.Created)
            {
                WaitForMonitorToFinish();
            }
        }

        protected virtual void OnFileProgressChanged(CyDownloaderEventArgs e)
        {
            CyBasic.RaiseEvent(FileProgressChanged, this, e);
        }
        protected virtual void OnFileDone(CyDownloaderEventArgs e)
        {
            CyBasic.RaiseEvent(FileDone, this, e);
        }
        protected virtual void OnAllFilesDone(CyDownloaderAllFilesDoneEventArgs e)
        {
            NetworkChange.NetworkAvailabilityChanged -= NetworkChange_NetworkAvailabilityChanged;
            CyBasic.RaiseEvent(AllFilesDone, this, e);
        }


        private void DownloadMonitor()
        {
            try
            {
                while (m_pendingDownloads.Count > 0)
                {
                    m_cancelToken.Token.ThrowIfCancellationRequested();
                    int numConn;
                    lock (m_pendingActiveDownloadsLock)
                    {
                        // Caps concurrency at three clients. Max stops a negative count and Min
                        // stops dequeuing past the end. With 1 active and 5 pending, 2 are
                        // launched.
                        numConn = 3 - m_activeDownloads.Count;
                        numConn = Math.Max(numConn, 0);
                        numConn = Math.Min(numConn, m_pendingDownloads.Count);
                    }

                    // Don't want to launch things while holding the lock since you can get onto another
                    // thread running the event callbacks.
                    while (numConn > 0)
                    {
                        m_cancelToken.Token.ThrowIfCancellationRequested();

                        Uri uri;
                        lock (m_pendingActiveDownloadsLock)
                        {
                            if (m_pendingDownloads.Count == 0)
                            {
                                break;
                            }
                            uri = m_pendingDownloads.Dequeue();
                        }

                        WebClient client = new WebClient();
                        client.DownloadProgressChanged += webClient_DownloadProgressChangedHandler;
                        client.DownloadFileCompleted += webClient_DownloadCompletedHandler;

                        lock (m_pendingActiveDownloadsLock)
                        {
                            m_activeDownloads.Add(client);
                        }

                        // The URI is passed as user state so the handlers can tell which file an
                        // event belongs to. Two URLs ending in the same file name map to the same
                        // target file.
                        client.DownloadFileAsync(uri, CreateDownloadFileName(TargetPath, uri).ToString(), uri);

                        --numConn;
                    }

                    Thread.Sleep(100);
                }

                // Reached only once the queue is empty. Returns when every client has been
                // disposed and the counter has hit zero.
                WaitForAllWebClientsToFinish();
            }
            catch (OperationCanceledException e)
            {
                // A cancelled run reports CyErr.Ok as its final status.
                CleanupActiveClients(CyErr.Ok);
                ZalroVio.SuppressUnused(e);
            }
            catch (Exception e)
            {
                CleanupActiveClients(
                    new CyErr(e, string.Format("Was not able to complete download {0}", e.Message)));
            }
            finally
            {
                // Stored on every exit path, whether the run completed, was cancelled or failed.
                NetworkChange.NetworkAvailabilityChanged -= NetworkChange_NetworkAvailabilityChanged;
                m_incompleteDownloads = MONITOR_FINISHED_READY;
            }
        }


        private void WaitForAllWebClientsToFinish()
        {
            // CompareExchange returns the previous value, so the loop exits on the pass after the
            // swap from 0 to CLIENTS_FINISHED_SEEN.
            while (Interlocked.CompareExchange(ref m_incompleteDownloads, CLIENTS_FINISHED_SEEN, CLIENTS_FINISHED_READY)
                   != CLIENTS_FINISHED_SEEN)
            {
                m_cancelToken.Token.ThrowIfCancellationRequested();
                Thread.Sleep(100);
            }
        }


        private void WaitForMonitorToFinish()
        {
            // Uses the same swap-then-exit pattern. It never checks the token because it is
            // waiting for the cancelled monitor itself.
            while (Interlocked.CompareExchange(ref m_incompleteDownloads, MONITOR_FINISHED_SEEN, MONITOR_FINISHED_READY)
                   != MONITOR_FINISHED_SEEN)
            {
                Thread.Sleep(100);
            }
        }


        public static CySysPath CreateDownloadFileName(CySysPath target, Uri source)
        {
            // Only the last segment of the path names the file. Query strings are dropped.
            String filename = Path.GetFileName(source.LocalPath);
            return target.Append(filename).Value;
        }

        /// <summary>
        /// Disposes all active clients, reporting the given status if this finishes the download.
        /// </summary>
        /// <param name="err">Status to report when all files are done.</param>
        private void CleanupActiveClients(CyErr err)
        {          
            // Clients are copied out under the lock and disposed outside it, so events raised by
            // Dispose do not run while the lock is held.
            List<WebClient> toDispose = new List<WebClient>();
            bool pendingFinishedAll = false;
            lock (m_pendingActiveDownloadsLock)
            {
                toDispose.AddRange(m_activeDownloads);
                m_activeDownloads.Clear();

                // Pending URLs will never start, so they stop counting as incomplete.
                while (m_pendingDownloads.Count > 0)
                {
                    m_pendingDownloads.Dequeue();
                    pendingFinishedAll = Interlocked.Decrement(ref m_incompleteDownloads) == 0;
                }
            }

            try
            {
                foreach (WebClient client in toDispose)
                {
                    DisposeClient(client, err);
                }
            }
            catch (Exception e)
            {
                ZalroVio.SuppressUnused(e);
            }

            if (pendingFinishedAll)
            {
                OnAllFilesDone(new CyDownloaderAllFilesDoneEventArgs(err));
            }
        }

        void DisposeClient(WebClient client, CyErr statusIfAllFilesDone)
        {
            // AS DISPOSE CALLS OUT TOXIC EVENTS, WE REFERENCE THE ONES THAT AREN'T IN THE LOCK,
            // OUT OF THE LOCK!
            int newIncompleteValue = Interlocked.Decrement(ref m_incompleteDownloads);

            lock (m_pendingActiveDownloadsLock)
            {
                m_activeDownloads.Remove(client);
            }

            // It is critical that we get rid of our event handlers before we call Dispose
            client.DownloadProgressChanged -= webClient_DownloadProgressChangedHandler;
            client.DownloadFileCompleted -= webClient_DownloadCompletedHandler;

            try
            {
                client.CancelAsync();
                client.Dispose();
            }
            catch (Exception e)
            {
                ZalroVio.SuppressUnused(e);                
            }

            if (newIncompleteValue == 0)
            {
                OnAllFilesDone(new CyDownloaderAllFilesDoneEventArgs(statusIfAllFilesDone));
            }
        }


        void webClient_DownloadProgressChangedHandler(object sender, DownloadProgressChangedEventArgs e)
        {
            Uri sourceUri = e.UserState as Uri;
            OnFileProgressChanged(new CyDownloaderEventArgs(sourceUri, e));
        }


        // ReSharper disable once InconsistentNaming
        void webClient_DownloadCompletedHandler(object sender, AsyncCompletedEventArgs args)
        {
            WebClient client = sender as WebClient;
            bool wasActive;
            lock (m_pendingActiveDownloadsLock)
            {
                wasActive = m_activeDownloads.Remove(client);
            }

            // Careful, let's send all the events that depend on the source file being created !
            // Don't close the file until files are done being accessed
            Uri sourceUri = args.UserState as Uri;
            // Only successful downloads are recorded. Cancelled or failed ones still raise
            // FileDone with their error.
            if (!args.Cancelled && args.Error == null)
            {
                lock (m_downloadPathsLock)
                {
                    m_downloadedPaths.Add(CreateDownloadFileName(TargetPath, sourceUri));
                }
            }
            OnFileDone(new CyDownloaderEventArgs(sourceUri, args.Error, args.Cancelled));
            
            // A completed client reports CyErr.Ok as the overall status even if this file failed.
            // The per-file error was sent in FileDone.
            // A client already taken by CleanupActiveClients is disposed there.
            if (wasActive)
            {
                DisposeClient(client, CyErr.Ok);
            }
        }
    }
}
