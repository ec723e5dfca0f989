using ActiproSoftware.SyntaxEditor;
using System;
using System.Collections.Generic;
using System.Linq;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;

namespace NorleNo.Framework
{
    /// <summary>
    ///  An syntax editor based log system that is used to log get build output, outliner steps and 
    ///  is used by the test log to post test results.  This class wraps the required syntax editor
    ///  and deals with maintaining a maximum number of line items, maintaining a source doc location for
    ///  each line of output and a way to ask for a open file caused by double clicking on a line.
    /// </summary>
#pragma warning disable 618
    public class CyOutputLog : IDisposable
#pragma warning restore 618
    {
        /// <summary>
        /// Must match _WriteMethod's signature, because BeginInvoke calls _WriteMethod again on the
        /// UI thread with the same two arguments.
        /// </summary>
        private delegate void WriteDelegate(String text, IEnumerable<CyDocLoc> locs);

        // Method delegates end with the word method
        private delegate void PushCntxtDir(String dir);
        private delegate void PopCntxtDir();
        private delegate void ClearCntxtDir();
        private delegate void StartAutoScrollDel();

        private String                          m_category;
        private CySyntaxEditor                  m_box;
        private int                             m_maxLineCount;
        private CyOutputLogFileCntxProvider     m_curProvider = new CyOutputLogFileCntxProvider(0U, String.Empty, null);
        private CyDocLocMap                     m_map = new CyDocLocMap();
        private bool                            m_popsPending = false;

        /// <summary>
        /// Returns the category. There can be more than one category for each log.
        /// </summary>
        public String Category
        {
            get
            {
                return m_category;
            }
        }


        /// <summary>
        /// Provides access to the internal syntax editor. This is primarily for people
        /// who wish to have add-on features for the outliner.
        /// </summary>
        public SyntaxEditor Pane
        {
            get
            {
                return m_box;
            }
        }


        /// <summary>
        /// Gets or sets the syntax language for the internal syntax editor. 
        /// </summary>
        public SyntaxLanguage Language
        {
            get
            {
                return m_box.Document.Language;
            }
            set
            {
                m_box.Document.Language = value;
            }
        }


        /// <summary>
        /// Returns a location that is within the current filtered source doc locations at a given line number, starting at zero.
        /// </summary>
        public IEnumerable<CyDocLoc> this[int idx]
        {
            get
            {
                return m_map[idx];
            }
        }

        /// <summary>
        /// The maximum number of lines that will be retained in the log.
        /// </summary>
        public int MaxLineCount
        {
            get
            {
                return m_maxLineCount;
            }
            set
            {
                m_maxLineCount = value;
            }
        }


        /// <summary>
        /// Sets up a read-only, unwrapped, unsplit editor with no outlining or parsing. The line
        /// cap defaults to 10000.
        /// </summary>
        public CyOutputLog(String category)
        {
            m_category = category;
            m_box = new CySyntaxEditor();
            m_box.Dock = System.Windows.Forms.DockStyle.Fill;
            m_box.IndicatorMarginVisible = false;
            m_box.Document.ReadOnly = true;
            m_box.Document.SemanticParsingEnabled = false;
            m_box.Document.Outlining.Mode = OutliningMode.None;
            m_box.WordWrap = WordWrapType.None;
            m_box.ContentDividersVisible = false;
            m_box.Document.LineModificationMarkingEnabled = false; // Disable line modification marking by default
            m_box.SplitType = ActiproSoftware.SyntaxEditor.SyntaxEditorSplitType.None;
            m_box.UnicodeEnabled = false;
            m_maxLineCount = 10000;
        }


        #region Text and Location functions


        /// <summary>
        /// Writes up to one line of text and an associated set of outliner locations that should be
        /// filtered with the first location being the highest priority one. Do not include a newline
        /// at the end of the input string.
        /// </summary>
        public void WriteMethod(String text, IEnumerable<CyDocLoc> locs)
        {
            _WriteMethod(text, locs);
        }


        /// <summary>
        /// Writes up to one line of text and an associated set of outliner locations that should be
        /// filtered with the first location being the highest priority one. Do not include a newline
        /// at the end of the input string.
        /// </summary>
        private void _WriteMethod(String text, IEnumerable<CyDocLoc> locs)
        {
            CyApp app = CyApp.GetCurrentApp();

            // A call from another thread is queued with BeginInvoke and returns before the text is
            // shown. All editor and map changes happen only on the UI thread.
            if (app.InvokeRequired)
            {
                app.BeginInvoke(new WriteDelegate(_WriteMethod), new Object[] { text, locs });
                return;
            }

            // A newline is added only if missing, so "abc" is written as "abc" plus
            // Environment.NewLine. Text with embedded newlines adds several lines.
            String source = (text.EndsWith(Environment.NewLine) ? text : text + Environment.NewLine);

            // If the caret is already at the end of the document the user probably wants to
            // be doing autoscroll. Attempt to respect their arrow keystrokes otherwise.
            if (m_box.Caret.Offset == m_box.Document.Length)
            {             
                m_box.Document.AppendText(source);
            }
            else
            {
                m_box.Document.AppendText(source, DocumentModificationOptions.NoCaretMove);
            }

            // Record the source locs
            if (locs != null)     // Because the caller could have specified null.
            {
                // Each line just written gets the same locs. Counting back from the line count
                // finds the first new line. AutoLineNumberingBase is subtracted so the map uses
                // the same numbering as the indexer.
                List<String> darry = new List<String>(source.Split(new String[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));
                Int32 line = m_box.Document.Lines.Count - darry.Count;
                for (int i = 0; i < darry.Count; ++i)
                {
                    m_map.Add(line + i - m_box.Document.AutoLineNumberingBase, locs);
                }
            }

            // If we've exceeded our maximum line allowed by 10%, remove all of the lines over
            // our maximum plus another 10% past that. This prevents us from doing this every
            // time we get a line beyond the maximum.
            if (m_box.Document.Lines.Count >= (int)(m_maxLineCount * 1.1) && 
                (m_maxLineCount > 0))
            {
                Int32 endOfRangeLn = m_box.Document.Lines.Count - m_maxLineCount;
                Int32 endOfRangeOfs = m_box.Document.PositionToOffset(new DocumentPosition(endOfRangeLn, 0));
                m_box.Document.DeleteText(DocumentModificationType.UserTypedText, 0, endOfRangeOfs);
                // The caret moves to the start of the last line, wherever the user had it.
                m_box.Caret.Offset = m_box.Document.PositionToOffset(new DocumentPosition(m_box.Document.Lines.Count-1, 0));
                // Context ranges and the loc map both hold line numbers. Both must shift by the
                // same endOfRangeLn as the text, or double-click lookups point at the wrong lines.
                CyOutputLogFileCntxProvider root = m_curProvider.Root;
                root.RemoveLines((uint)endOfRangeLn);
                m_map.Chop(endOfRangeLn);        // Maintain parallel data structures
            }
        }


        /// <summary>
        /// Clear the editor.
        /// </summary>
        public void Clear()
        {
            _Clear();
        }


        /// <summary>
        /// Clear the editor.
        /// </summary>
        private void _Clear()
        {
            CyApp app = CyApp.GetCurrentApp();

            if (app.InvokeRequired)
            {
                // ClearCntxtDir is used only because its empty signature fits _Clear.
                app.BeginInvoke(new ClearCntxtDir(_Clear), new Object[] { });
                return;
            }

            this.Pane.Text = String.Empty;
            m_curProvider = new CyOutputLogFileCntxProvider(0U, String.Empty, null);
            m_map = new CyDocLocMap();
            m_popsPending = false;
        }


        /// <summary>
        /// Enable auto scrolling of the outliner.
        /// </summary>
        public void StartAutoScroll()
        {
            _StartAutoScroll();
        }


        /// <summary>
        /// Enable auto scrolling of the outliner.
        /// </summary>
        private void _StartAutoScroll()
        {
            CyApp app = CyApp.GetCurrentApp();

            if (app.InvokeRequired)
            {
                app.BeginInvoke(new StartAutoScrollDel(_StartAutoScroll), new Object[] { });
                return;
            }

            // With the caret at the end, the next write takes the auto-scroll branch.
            m_box.Caret.Offset = this.m_box.Document.Length;
        }

        #endregion



        #region Context navigator functions

        public void PushContextDir(String cnxtDir)
        {
            _PushContextDir(cnxtDir);
        }


        /// <summary>
        /// Lines written after this call resolve to cnxtDir until the matching pop. The range
        /// starts at the current line count.
        /// </summary>
        private void _PushContextDir(String cnxtDir)
        {
            CyApp app = CyApp.GetCurrentApp();

            if (app.InvokeRequired)
            {
                app.BeginInvoke(new PushCntxtDir(_PushContextDir), new Object[] { cnxtDir });
                return;
            }

            Int32 tmp = this.m_box.Document.Lines.Count;
            // Negative counts are clamped to 0 before the uint cast.
            uint curLine = (uint)(tmp < 0 ? 0 : tmp);
            m_curProvider = m_curProvider.AddChild(curLine, cnxtDir);
            m_popsPending = true;
        }


        public void PopContextDir()
        {
            _PopContextDir();
        }


        private void _PopContextDir()
        {
            CyApp app = CyApp.GetCurrentApp();

            if (app.InvokeRequired)
            {
                app.BeginInvoke(new PopCntxtDir(_PopContextDir), new Object[] { });
                return;
            }

            // Pops before any push since construction or Clear are ignored. A pop that returns
            // to the root context clears the flag.
            if (m_popsPending)
            {
                Int32 tmp = this.m_box.Document.Lines.Count;
                uint curLine = (uint)(tmp < 0 ? 0 : tmp);
                // Closes this context's range at the current line count, then returns to the
                // parent.
                m_curProvider.SetEndOfRange(curLine);
                m_curProvider = m_curProvider.Parent;
                m_popsPending = (m_curProvider.Parent != null);
            }
        }


        public String GetContextDir(uint location)
        {
            return m_curProvider.FindContextDir(location);
        }

        #endregion

        #region IDisposable members


        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }


        /// <summary>
        /// There is no finalizer, so the editor is disposed only on an explicit Dispose.
        /// </summary>
        protected virtual void Dispose(Boolean wasUser)
        {
            if (wasUser)
            {
                m_box.Dispose();
            }
        }
        #endregion
    }
}
