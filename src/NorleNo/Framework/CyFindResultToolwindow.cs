using System;
using System.Drawing;
using System.Text;
using System.Threading;
using ActiproSoftware.SyntaxEditor;
using ActiproSoftware.UIStudio.Dock;
using NorleNo.JalneMex;
using NorleNo.Common.Base;

namespace NorleNo.Framework
{
    /// <summary>
    /// Find Result tool window, for find/replace manager in "Find All" and "Replace All"
    /// </summary>
    public class CyFindResultToolwindow : CyToolWindow, ICyFindResultWindow
    {
        private WellaTo m_framework;

        // the guid for this tool window (use this value instead of generating our own)
        static readonly Guid m_toolWindow1Guid = new Guid("D49BFCC5-2351-4923-8B4D-2CACB178D336");
        /// <summary>
        /// Two fixed ids give the two result windows a stable identity, so saved docking state
        /// matches the same window across sessions.
        /// </summary>
        static readonly Guid m_toolWindow2Guid = new Guid("93AE6E60-2931-4ff9-995A-061826D79EB2");

        // the CyUniqueID for this tool window (use this value instead of generating our own)
        static readonly CyUniqueID m_toolWindow1UniqueID = new CyUniqueID(typeof(CyFindResultToolwindow).Name,
                                                                          m_toolWindow1Guid,
                                                                          "Find Results 1");
        static readonly CyUniqueID m_toolWindow2UniqueID = new CyUniqueID(typeof(CyFindResultToolwindow).Name,
                                                                          m_toolWindow2Guid,
                                                                          "Find Results 2");

        // the singleton instances for this tool window
        static CyFindResultToolwindow m_thisToolWindow1;
        /// <summary>
        /// At most one instance per result window number; GetInstance fills these fields.
        /// </summary>
        static CyFindResultToolwindow m_thisToolWindow2;
        
        private CyOutputLog m_log;

        private int m_idNum;

        /// <summary>
        /// m_buffer and m_locationTable are written by search threads and read by the timer, so
        /// every access to them goes through m_lock.
        /// </summary>
        private CyVector<string> m_buffer;
        /// <summary>
        /// One entry per written line, null for header text, so a document line index maps straight
        /// to its location.
        /// </summary>
        private CyVector<CyDocLoc> m_locationTable;

        private bool m_done;
        private System.Threading.Timer m_timer;

        // we can use a lock here since this class assumes it's a singleton.
        private static readonly object m_lock = new object(); 

        // Serializes timer callbacks so batches reach the window in order.
        private readonly object m_writeLock = new object();

        /// <summary>
        /// Creates a find result tool window. Use GetInstance to obtain the shared
        /// instance for a result window id.
        /// </summary>
        public CyFindResultToolwindow(WellaTo framework, CyUniqueID key, string text, int windowNum)
            : base(framework, key, text)
        {
            m_framework = framework;

            // Called only for its side effect of making sure the output plugin is created before
            // the log is built.
            CyOutputPlugin.GetAppPlugin();

            GlobalDefaultDockInfo = new CyDefaultDockInfo();
            GlobalDefaultDockInfo.State = ToolWindowState.Docked;
            GlobalDefaultDockInfo.DockedSize = new Size(800, GlobalDefaultDockInfo.DockedSize.Height);
            GlobalDefaultDockInfo.FloatingSize = GlobalDefaultDockInfo.DockedSize;

            m_log = new CyOutputLog("Find/Replace Results");
            // Parsing, outlining, wrapping and line marking are turned off so large result sets
            // write quickly and each result stays on exactly one document line, which the
            // double-click lookup relies on.
            m_log.Pane.Document.LexicalParsingEnabled = false;
            m_log.Pane.Document.SemanticParsingEnabled = false;
            m_log.Pane.Document.Outlining.Mode = OutliningMode.None;
            m_log.Pane.WordWrap = WordWrapType.None;
            m_log.Pane.ContentDividersVisible = false;
            m_log.Pane.Document.LineModificationMarkingEnabled = false;
            m_log.Pane.UnicodeEnabled = false;
            // Zero is passed as the line limit for the results log.
            m_log.MaxLineCount = 0;

            Controls.Add(m_log.Pane);
            m_log.Pane.DoubleClick += m_log_DoubleClick;

            m_buffer = new CyVector<string>();
            m_locationTable = new CyVector<CyDocLoc>();
            m_done = false;
            // Flushes pending results every 300 ms after a 200 ms start delay, on a thread-pool
            // thread.
            m_timer = new Timer(UpdateResults, null, 200, 300);

            CyApp app = CyApp.GetCurrentApp();
            CyDocumentationPlugin docs = CyDocumentationPlugin.GetAppPlugin();
            m_helpProvider = app.CreateHelpProvider(this, docs.Topics.FR_ResultWindow);

            m_idNum = windowNum;
        }

        /// <summary>
        /// Used to extract results safely. A lock shuold be used during this methods execution.
        /// </summary>
        /// <returns>The list of results.</returns>
        private CyVector<string> DrainResults()
        {
            // Swaps in a fresh buffer under the lock so writers are blocked only for the swap, not
            // while text is written to the window.
            lock (m_lock)
            {
                CyVector<string> currentBuffer = m_buffer;
                m_buffer = new CyVector<string>();
                return currentBuffer;
            }
        }

        protected override void Dispose(bool userInvoked)
        {
            if (userInvoked)
            {
                // Stops further timer callbacks before the log they write to is disposed.
                m_timer.Dispose();
                m_log.Dispose();
            }
            base.Dispose(userInvoked);
        }

        /// <summary>
        /// Convert the search options to text for the result window header.
        /// </summary>
        /// <param name="cfg"></param>
        /// <returns></returns>
        private string CfgOptionToText(CyAutoFwkFindInfo cfg)
        {
            StringBuilder sb = new StringBuilder();

            if (cfg.MatchCaseEnabled)
            {
                sb.Append(", Match case");
            }
            if (cfg.WholeWordEnabled)
            {
                sb.Append(", Whole word");
            }
            switch (cfg.UseType)
            {
                case CyAutoFwkFindReplaceUseType.AUTO_FWK_FIND_USE_RE:
                    sb.Append(", Regular Expressions");
                    break;
                case CyAutoFwkFindReplaceUseType.AUTO_FWK_FIND_USE_WILDCARDS:
                    sb.Append(", Wildcards");
                    break;
                default:
                    break;
            }
            if (cfg.IncludeSubFoldersEnabled)
            {
                sb.Append(", Subfolders");
            }
            if (cfg.FileNamesEnabled)
            {
                sb.Append(", List filenames only");
            }
            if (cfg.KeepModifiedOpenEnabled)
            {
                sb.Append(", Keep modified files open");
            }

            return sb.ToString();
        }

        /// <summary>
        /// Prepare the find result window for output.
        /// </summary>
        /// <param name="Type"></param>
        /// <param name="cfg"></param>
        public void ResultWindowHeader(CyAutoFwkFindSearchType Type, CyAutoFwkFindInfo cfg)
        {
            if (cfg == null)
            {
                return;
            }

            // Search types other than Find All and Replace All write no header.
            if (Type == CyAutoFwkFindSearchType.AUTO_FWK_FIND_SEARCH_TYPE_FIND_ALL)
            {
                //Find all "myText", Match case, Subfolders Find Results 1
                NonDocLocWrite(@"Find all """ + cfg.FindText
                                + @""""
                                + CfgOptionToText(cfg)
                                + @", Find Results " + WindowId
                                + @", """ + cfg.LookInSelection
                                + @""", """ + cfg.FilterList + @"""");
            }
            else if (Type == CyAutoFwkFindSearchType.AUTO_FWK_FIND_SEARCH_TYPE_REPLACE_ALL)
            {
                //Replace all "myText", "newText", Match case, Subfolders Find Results 1
                NonDocLocWrite(@"Replace all """ + cfg.FindText + @""", """ + cfg.ReplaceText
                                + @"""" + CfgOptionToText(cfg)
                                + @", Find Results " + WindowId
                                + @", """ + cfg.LookInSelection
                                + @""", """ + cfg.FilterList + @"""");
            }
        }

        /// <summary>
        /// Gets or creates the singleton instance of this tool window.
        /// </summary>
        public static CyFindResultToolwindow GetInstance(WellaTo framework, int resultWindow)
        {
            CyFindResultToolwindow instance = null;
            CyUniqueID instanceUniqueID = null;
            string instanceName = null;
            int id = 0;
            switch (resultWindow)
            {
                case 1:
                    instance = m_thisToolWindow1;
                    instanceUniqueID = m_toolWindow1UniqueID;
                    instanceName = "Find Results 1";
                    id = 1;
                    break;
                case 2:
                    instance = m_thisToolWindow2;
                    instanceUniqueID = m_toolWindow2UniqueID;
                    instanceName = "Find Results 2";
                    id = 2;
                    break;
                // the ID is not valid, return instantly
                default: return null;
            }

            if (instance == null)
            {
                // Checked before construction so saved layout is tested before the new window
                // registers itself.
                bool unknownInfoExists = framework.UnknownToolWindowStatePreservationInfoExistsFor(instanceUniqueID);
                instance = new CyFindResultToolwindow(framework, instanceUniqueID, instanceName, id);

                // if no information was saved about the tool window, we'll want to use the defined defaults
                if (!unknownInfoExists)
                {
                    // Default docking is applied only when no layout was preserved, so a user's
                    // saved layout wins.
                    instance.InitializeDefaultGlobalDock();
                }
            }

            // set the appropriate singleton
            switch (resultWindow)
            {
                // Stores the instance, new or existing, so later calls return the same window.
                case 1: m_thisToolWindow1 = instance;
                    break;
                case 2: m_thisToolWindow2 = instance;
                    break;
                // the ID is not valid, return instantly
                default: return null;
            }


            return instance;
        }

        /// <summary>
        /// Clears the output window of any text.
        /// </summary>
        public void Init()
        {
            // Clears the on-screen log and both pending lists together so line indexes and
            // locations stay aligned for the new search.
            m_log.Clear();
            lock (m_lock)
            {
                m_buffer.Clear();
                m_locationTable.Clear();
                m_done = false;
            }
        }

        public int WindowId
        {
            get { return m_idNum; }
        }

        /// <summary>
        /// Indicates that the search is completed.
        /// </summary>
        public bool Done
        {
            get 
            {
                lock (m_lock)
                {
                    return m_done; 
                }
            }
            set 
            {
                lock (m_lock)
                {
                    m_done = value;
                }
            }
        }

		public void AddSearchResult(string text, CyDocLoc loc)
		{
            lock (m_lock)
            {
                m_buffer.Add(text);
                m_locationTable.Add(loc);
            }
		}

        /// <summary>
        /// Updates the results window. This method is called by a timer in order to find results.
        /// </summary>
        public void UpdateResults(Object state)
        {
            lock (m_writeLock)
            {
                CyVector<string> resultsBuffer = DrainResults();
                if (resultsBuffer.Count > 0)
                {
                    //It would be nice to do the batching of results in this loop, but it cause the Find
                    //results window to be inconsitent wrt enablement of the Replace button.
                    //So we use the hack to do the write on a timer.
                    int count = resultsBuffer.Count;
                    int batchCount = 0;
                    // Lines go out in batches of 1000: 2500 results make three writes of 1000, 1000
                    // and 500 lines.
                    StringBuilder buffer = new StringBuilder(100000);
                    for (int i = 0; i < count; i++ )
                    {
                        if (batchCount == 1000) 
                        {
                            WriteStringToWindow(buffer.ToString());
                            batchCount = 0;
                            buffer = new StringBuilder(100000);
                        }
                        batchCount++;
                        buffer.AppendLine(resultsBuffer[i]);
                    }

                    // write anything remaining in the buffer...
                    if (batchCount != 0)
                    {
                        WriteStringToWindow(buffer.ToString());
                    }
                }
            }
        }

        private void WriteStringToWindow(string str)
        {
            try
            {
                // Any exception from the write is reported through the message manager instead of
                // escaping the timer callback.
                m_log.WriteMethod(str, null);
            }
            catch (Exception e)
            {
                frs.FRResultWindowError(CyApp.CurrentMsgMgr, e.Message);
            }
        }

        //arbitrary text to display in our results window.
        public void NonDocLocWrite(string text)
        {
            lock (m_lock)
            {
                m_buffer.Add(text);
                // A null location keeps the location table aligned with the lines and makes
                // double-clicking this line do nothing.
                m_locationTable.Add(null);
            }
        }

        private delegate void OutputMethod(string text, System.Collections.Generic.IEnumerable<CyDocLoc> locs);

        private void m_log_DoubleClick(object sender, EventArgs e)
        {
            SyntaxEditor editor = (SyntaxEditor) sender;
            int line = editor.SelectedView.CurrentDisplayLine.DocumentLineIndex;
            // Guards against lines past the recorded entries, for example trailing empty lines.
            CyDocLoc loc;
            lock (m_lock)
            {
                if (line > m_locationTable.Count - 1) return;
                loc = m_locationTable[line];
            }
            if (loc == null) return;
            CyVector<CyDocLoc> locs = new CyVector<CyDocLoc>();
            locs.Add(loc);
            // open and activate.
            m_framework.DocLocMgr.HandleDocLocsByFile(locs, true, true, 
                    delegate(ICyLocDocument doc, System.Collections.Generic.List<CyDocLoc> fileLocs) { doc.GoToLocs(fileLocs); });
        }
    }
}
