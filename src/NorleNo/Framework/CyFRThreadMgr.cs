using System;
using System.Drawing;
using System.Threading;
using NorleNo.Common.Base;
using NorleNo.JalneMex;

namespace NorleNo.Framework
{
    /// <summary>
    /// Owns one background thread that runs one search each time the shared semaphore is released.
    /// Results are read through the properties after DoneSearching fires.
    /// </summary>
    public class CyFRThreadMgr : IDisposable
    {
        /// <summary>
        /// Guards the DoneSearching subscribers, engine replacement and cancel.
        /// </summary>
        readonly object             m_lock;
        CyFindReplaceMgr            m_mgr;
        Semaphore                   m_sem;
        Thread                      m_workerThread;
        CyFindReplaceEng            m_eng;
        CyAutoFwkFindSearchType     m_st;
        CyAutoFwkFindResult         m_rType;
        string[]                    m_extensions;
        ICyFindResultWindow         m_window;
        int                         m_replaceAllOccurences;
        Rectangle                   m_displayRect;
        bool                        m_completelyDone;
        bool                        m_searching;
        bool                        m_needNewEngine;
        string                      m_moduleToSearch;
        CyAutoFwkFindInfo           m_cfg;
        bool                        m_skipFile;

        public bool SkipFile
        {
            set { m_skipFile = value; }
        }

        public string ModuleToSearch
        {
            set     { m_moduleToSearch = value; }
        }

        public bool CreateNewEngine
        {
            set    { m_needNewEngine = value; }
        }
        public bool Searching
        {
            get
            {
                return m_searching;
            }
        }

        public bool CompletelyDone
        {
            get
            {
                return m_completelyDone;
            }

            set
            {
                m_completelyDone = value;
            }
        }

        public CyAutoFwkFindInfo Configuration
        {
            set
            {
                m_cfg = value;
            }
        }

        public CyFindReplaceEng Engine
        {
            set
            {
                m_eng = value;
            }
        }

        public CyAutoFwkFindSearchType SearchType
        {
            get
            {
                return m_st;
            }

            set
            {
                m_st = value;
            }
        }

        public string[] ExtensionsToFilter
        {
            set
            {
                m_extensions = value;
            }
        }

        public ICyFindResultWindow ResultsWindow
        {
            set
            {
                m_window = value;
            }
        }

        public int ReplaceOccurences
        {
            get
            {
                return m_replaceAllOccurences;
            }
        }

        public CyAutoFwkFindResult Result
        {
            get
            {
                return m_rType;
            }
        }

        public Rectangle ClientRegion
        {
            get
            {
                return m_displayRect;
            }
        }

        public CyFRThreadMgr(Semaphore sem, CyFindReplaceMgr mgr)
        {
            m_mgr = mgr;
            m_lock = new object();
            m_sem = sem;
            m_workerThread = CyBasic.CreateThreadWithInvariantCulture(WorkerLoop);
            m_workerThread.Name = "Find Replace Thread";
            // A background thread does not keep the process alive at exit.
            m_workerThread.IsBackground = true;
            m_workerThread.Start();
            m_replaceAllOccurences = 0;
            m_displayRect = new Rectangle();
            m_completelyDone = false;
            m_searching = false;
            m_needNewEngine = true;
            m_skipFile = false;
        }

        /// <summary>
        /// Runs after every worker pass and also on cancel. A cancelled search can therefore raise
        /// DoneSearching twice, once from each path.
        /// </summary>
        protected void OnDirty(object sender, EventArgs e)
        {
            m_searching = false;
            if (m_window != null)
            {
                m_window.Done = true;
            }

            CyBasic.RaiseEvent(m_dirty, this, e, m_lock);
        }

        /// <summary>
        /// Event handler that is raised any time that the current status of searching is over.
        /// If no engine exists, the result is an engine creation failure. If the engine cannot find
        /// the text in the engines document, a not found will be reported. If there is no document
        /// modules, a search can't be performed result will be reported.
        /// A result code of failure indicates that something wrong happen to the system that prevented
        /// the search engine from continuing.
        /// </summary>
        public event EventHandler DoneSearching
        {
            add
            {
                lock (m_lock)
                {
                    m_dirty += value;
                }
            }

            remove
            {
                lock (m_lock)
                {
                    m_dirty -= value;
                }
            }
        }

        private event EventHandler m_dirty;

        /// <summary>
        /// Starts the search. This does a simple manipulation of the internal semaphore for the class
        /// that will start a search. It succeeds in starting the search if the semaphore is zero and
        /// will fail if it's already positive.
        /// </summary>
        /// <returns>True if the search will start to be done.</returns>
        public Boolean Start()
        {
            // A release past the semaphore's maximum count throws. That is reported as false, so a
            // start already queued is not doubled.
            try
            {
                m_sem.Release();
            }
            catch (SemaphoreFullException)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Cancels the search. This is a cooperative cancel. If the search is cancelable (running
        /// a search where it will take time), then the cancel will occur, but might not cause
        /// the working thread to return immediately. The working thread will no longer set the
        /// done flag to true once the cancel occurs though.
        /// </summary>
        public void CancelSearch()
        {
            // Taken under the same lock the worker holds while swapping m_eng. This keeps Cancel
            // from reaching an engine that is being replaced.
            lock (m_lock)
            {
                if (m_eng != null)
                {
                    m_eng.Cancel();
                    if (m_window != null)
                    {
                        m_window.Done = true;
                    }
                }
            }

            OnDirty(this, EventArgs.Empty);
            // Reset only after DoneSearching is raised, so handlers still read the last
            // replace-all count.
            m_replaceAllOccurences = 0;
        }

        /// <summary>
        /// Determines if no valid CyFindReplaceEng exists for *m_eng*. 
        /// </summary>
        /// <returns>True if no valid CyFindReplaceEng exists for *m_eng* at the time of this
        /// call.</returns>
        private Boolean EngCreationFailure()
        {
            // An invalid engine and a missing engine both report eFR_FAIL.
            if (m_eng != null && !m_eng.IsValidEngine)
            {
                m_rType = CyAutoFwkFindResult.eFR_FAIL;
                return true;
            }

            if (m_eng == null)
            {
                m_rType = CyAutoFwkFindResult.eFR_FAIL;
                return true;
            }

            return false;
        }

        /// <summary>
        /// This runs on the worker thread waiting on the semaphore to fire off that it should
        /// start searching. It continues a recursive search as well. It can only fail to exit 
        /// if an exception occurs.
        /// </summary>
        private void WorkerLoop()
        {
            // Blocks until Start releases the semaphore. Each release gives one pass.
            while (m_sem.WaitOne())
            {
                m_searching = true;

                try
                {
                    // The external user flags when we need a new engine.
                    if (m_needNewEngine || m_eng == null || !m_eng.IsValidEngine)
                    {
                        if (m_eng != null)
                        {
                            m_eng.PrepForDump();
                        }

                        // Cleared before the build, so a request made during this search forces
                        // another rebuild on the next pass.
                        m_needNewEngine = false;      // Set to false here. User can set to true again between now and next find.
                        // With no configuration, no engine is built and the existing one, possibly
                        // null, is used.
                        if (m_cfg != null)
                        {
                            if (m_window is CyFindResultToolwindow)
                            {
                                ((CyFindResultToolwindow)m_window).ResultWindowHeader(m_st, m_cfg);
                            }
                            lock (m_lock)
                            {
                                m_eng = m_mgr.GetEngine(m_moduleToSearch, m_cfg);
                            }
                        }
                    }

                    if (!EngCreationFailure() && m_eng != null)     // Check for success as created a new engine.
                    {
                        m_eng.SkipNextFile = m_skipFile;
                        GoSearching();
                    }
                }
                // I added this catch so we can still kill this thread whenever the
                // tool window needs to be destroyed.
                catch (ThreadAbortException)
                {
                    break;
                }
                catch (Exception)
                {
                    // This shouldn't happen but could happen.
                    // If you get an exception here, you get no action at all for the
                    // user. 
                }

                // Runs on every pass, including failed engine creation and swallowed exceptions,
                // so waiters are always released.
                OnDirty(this, EventArgs.Empty);      // Signal that searching is done.
            }
        }

        /// <summary>
        /// Find the next match on this thread. Now the update of the state machine happens with
        /// just a lock in here, so the GUI thread can update the state machine again if it needs
        /// to. The UI thread might update accumulators (count all, bookmark all).
        /// </summary>
        private void GoSearching()
        {
            // Find-all and unknown types leave m_rType unchanged from the previous search.
            switch (m_st)
            {
                default:

                    break;

                case CyAutoFwkFindSearchType.eFSTY_FIND_NEXT:

                    m_rType = m_eng.FindNext(out m_displayRect);
                    break;

                case CyAutoFwkFindSearchType.eFSTY_REPLACE:

                    m_rType = m_eng.Replace(out m_displayRect);
                    break;

                case CyAutoFwkFindSearchType.eFSTY_REPLACE_ALL:

                    m_rType = m_eng.ReplaceAll(m_window, m_extensions, out m_replaceAllOccurences);
                    break;

                case CyAutoFwkFindSearchType.eFSTY_FIND_ALL:

                    m_eng.FindAll(m_window, m_extensions);
                    break;

                case CyAutoFwkFindSearchType.eFSTY_BOOKMARK:

                    m_eng.BookmarkAll(m_extensions);
                    // Bookmarking reports eFR_CANCELED only to mark that the search ended.
                    m_rType = CyAutoFwkFindResult.eFR_CANCELED;     // Just to signal the find is over. 
                    break;
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(Boolean userInvoke)
        {
            if (userInvoke)
            {
                ThreadState state = m_workerThread.ThreadState;

                m_workerThread.Abort();
                // Join waits until the aborted worker has actually exited.
                m_workerThread.Join();
            }
        }

        #endregion
    }
}
