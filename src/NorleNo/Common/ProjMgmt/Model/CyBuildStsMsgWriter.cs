using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using NorleNo.Common.Base;
using System.Threading;

namespace NorleNo.Common.ProjMgmt.Model
{
    /// <summary>
    /// Writes build output to the status message manager and attaches a file location to compiler
    /// messages, resolving relative paths against a working folder kept separately for each thread.
    /// </summary>
    public class CyBuildStsMsgWriter
    {
        internal CyBuildStsMsgWriter(CyStsMsgMgr mgr, CyStsMsgNoticeDeserializer noticeDeser)
        {
            m_mgr = mgr;
            m_noticeDeser = noticeDeser;
            m_contextByThreadId = new Dictionary<int, Stack<CySysPath>>();
            // The patterns are tried in order from most to least detailed; the first match wins,
            // so the file, line and column form must stay ahead of the shorter forms.
            m_expressions = new List<Regex>();
            // Captures file, line and column details of messages
            m_expressions.Add(new Regex(@"^(?<type>[a-zA-Z]+:\s+)(?<number>[a-zA-Z]{3}\.M\d{4}:\s+)" +
                "(?<beginFileIdicator>File=)" +
                "(?<file>\\w*[:][^:]*)" +
                "(?<beginLineIndicator>\\()" +
                @"(?<line>\d+)" +
                @"(?<endLineBeginOffsetIndicator>,\s*)" +
                @"(?<offset>\d+)" +
                @"(?<remainingString>\):\s+.*)"));
            // Captures file and line details of messages
            m_expressions.Add(new Regex(@"^(?<type>[a-zA-Z]+:\s+)(?<number>[a-zA-Z]{3}\.M\d{4}:\s+)" +
                "(?<beginFileIdicator>File=)" +
                "(?<file>\\w*[:][^:]*)" +
                "(?<beginLineIndicator>\\()" +
                @"(?<line>\d+)" +
                @"(?<remainingString>\):\s+.*)"));
            // Captures file details of messages
            m_expressions.Add(new Regex(@"^(?<type>[a-zA-Z]+:\s+)(?<number>[a-zA-Z]{3}\.M\d{4}:\s+)" +
                "(?<beginFileIdicator>File=)" +
                "(?<file>\\w*[:][^:]*)" +
                @"(?<remainingString>:.*)"));
        }

        /// <summary>
        /// The returned object must be disposed on the same thread that created it; until then,
        /// relative paths in messages written on that thread resolve against workingDir.
        /// </summary>
        internal IDisposable PushContext(CySysPath workingDir)
        {
            return new CyContextObj(this, workingDir);
        }

        public void WriteLine(string msg)
        {
            WriteLine(msg, null /*project*/, null /*doc locs*/);
        }

        public void WriteLine(string msg, CyPrjMgmtProject project, IEnumerable<CyDocLoc> docLocs)
        {
            if (VerifyWriteShouldProceed(msg, project))
            {
                string shortMsg = msg.TrimEnd('\r', '\n');
                // Explicit locations take precedence; otherwise they are parsed from the untrimmed
                // text.
                m_mgr.WriteLine(shortMsg, docLocs ?? ParseDocLoc(msg));
            }
        }

        public void Write(string msg)
        {
            Write(msg, null /* project */, null /*doc locs*/);
        }

        public void Write(string msg, CyPrjMgmtProject project, IEnumerable<CyDocLoc> docLocs)
        {
            if (VerifyWriteShouldProceed(msg, project))
            {
                m_mgr.Write(msg, docLocs ?? ParseDocLoc(msg));
            }
        }

        private IEnumerable<CyDocLoc> ParseDocLoc(string text)
        {
            foreach (var expr in m_expressions)
            {
                Match m = expr.Match(text);
                // Process the string that was matched and return the first error path
                if (m.Success)
                {
                    // Get the file from the match
                    string file = string.Empty;
                    try
                    {
                        file = m.Groups["file"].Value;
                    }
                    catch (FormatException)
                    { /*ok to ignore*/ }
                    // Get the line from the match
                    uint lineNum = 1;
                    try
                    {
                        // When the pattern has no line or offset group, the group value is empty
                        // and Parse throws FormatException, so the default of 1 stays. A value too
                        // large for uint throws OverflowException, which is not caught here.
                        lineNum = uint.Parse(m.Groups["line"].Value);
                    }
                    catch (FormatException)
                    { /*ok to ignore*/ }
                    // Get the column from the match
                    uint column = 1;
                    try
                    {
                        column = uint.Parse(m.Groups["offset"].Value);
                    }
                    catch (FormatException)
                    { /*ok to ignore*/ }
                    // IAR, KEIL and GCC (at least) provide line number, but not column number for errors in header files resulting from a `#include of a header.
                    // In that case, they provide a relative path.  That relative path is relative to the `#include line that invoked it, not the source code file.
                    // So we need translate those relative paths to absolute paths here.
                    string fileFeet = CyPathUtil.MakeSlashesUniform(file);
                    lock (m_lock)
                    {
                        // Only the innermost context pushed by this thread is used; if the thread
                        // has no context, a relative path is passed on unchanged.
                        if (!CyPathUtil.IsCanonical(fileFeet) && m_contextByThreadId.TryGetValue(System.Threading.Thread.CurrentThread.ManagedThreadId, out var dirStack) && dirStack.Count > 0)
                        {
                            var workingDir = dirStack.Peek();
                            if (workingDir != null)
                            {
                                var pathUtil = CyApp.GetCurrentApp().PathUtil;
                                // A failed canonicalisation is ignored, and whatever
                                // CreateCanonical returns is used as the path.
                                fileFeet = pathUtil.CreateCanonical(fileFeet, workingDir.ToString(), out CyErr ignoreError);
                            }
                        }
                    }
                    CyFileLocation1 fileLoc = new CyFileLocation1(fileFeet, lineNum, column);
                    var docLoc = CyDocLoc.CreateFileEditorDocLoc(fileLoc);
                    return new CyDocLoc[] { docLoc };   // We only parsed one file out, so just return it.  There are no expressions built to parse out multiple locations
                }
            }
            return null;
        }

        /// <summary>
        /// Verifies that the writing action should proceed.  It verifies the message is not empty and also checks the
        /// deserializer.  The deserializer checks if the message is a Notice message, and if so grabs the associated project
        /// and informs that project of the Notice message, before returning true.  Also notice messages generally consist
        /// of multiple lines, so return false for those to prevent writing all of those lines to the output window
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        private bool VerifyWriteShouldProceed(string msg, CyPrjMgmtProject project)
        {
            // Null or empty messages are dropped before anything reaches the deserializer.
            if (string.IsNullOrEmpty(msg))
                return false;

            CyStsMsg instance;
            if (m_noticeDeser.Parse(msg, CyPrjMgmtProject.GetProjectId(project), out instance))
            {
                if (instance != null && project != null && project.BuildReporter != null)
                    project.BuildReporter.ReportErrorMessage(instance);

                // Notice messages are never written to output, even when no project is available
                // to receive the report.
                return false;
            } 
            return true;
        }

        /// <summary>
        /// Scrolls the output window to the bottom
        /// </summary>
        public void StartOutputWindowAutoScroll()
        {
            m_mgr.StartOutputWindowAutoScroll();
        }

        internal void AddUnattenedDisplay(ICyStsMsgDisp disp)
        {
            m_mgr.AddUnattenedDisplay(disp);
        }

        internal void RemoveUnattendedDisplay( ICyStsMsgDisp disp )
        {
            m_mgr.RemoveUnattendedDisplay( disp);
        }


        private class CyContextObj : IDisposable
        {
            public CyContextObj(CyBuildStsMsgWriter mgr, CySysPath current)
            {
                m_mgr = mgr;
                m_current = current;
                m_threadID = Thread.CurrentThread.ManagedThreadId;
                // Contexts are kept per managed thread ID, so parallel builds on different threads
                // each resolve against their own folder.
                lock (m_mgr.m_lock)
                {
                    if (!m_mgr.m_contextByThreadId.TryGetValue(m_threadID, out Stack<CySysPath> dirStack))
                    {
                        dirStack = new Stack<CySysPath>();
                        m_mgr.m_contextByThreadId[m_threadID] = dirStack;
                    }
                    dirStack.Push(m_current);
                }
            }

            protected virtual void Dispose(bool wasUser)
            {
                // Only an explicit Dispose pops the stack; the finalizer does nothing, so an
                // undisposed context stays on its thread's stack.
                if (wasUser)
                {
                    lock (m_mgr.m_lock)
                    {
                        if (m_mgr.m_contextByThreadId.TryGetValue(m_threadID, out Stack<CySysPath> dirStack))
                        {
                            if (dirStack.Count > 0)
                            {
                                var current = dirStack.Pop();
                                if (dirStack.Count == 0)
                                {
                                    // The entry is removed once its stack is empty, so the
                                    // dictionary does not keep entries for threads with no
                                    // context.
                                    m_mgr.m_contextByThreadId.Remove(m_threadID);
                                }
                            }
                        }
                    }
                }
            }

            public void Dispose()
            {
                this.Dispose(true);
                GC.SuppressFinalize(this);
            }

            ~CyContextObj()
            {
                Dispose(false);
            }

            public override string ToString()
            {
                return $"ThreadID: {m_threadID}, WorkingDir: {m_current.ToString()}";
            }
            private readonly CyBuildStsMsgWriter m_mgr;
            private readonly CySysPath m_current;
            private readonly int m_threadID;
        }

        internal CyLogBuildMonitor CreateLogBuildMonitor()
        {
            return new CyLogBuildMonitor(m_mgr);
        }

        private readonly object m_lock = new object();
        private CyStsMsgMgr m_mgr;
        private CyStsMsgNoticeDeserializer m_noticeDeser;
        private List<Regex> m_expressions;
        private Dictionary<int, Stack<CySysPath>> m_contextByThreadId;
    }
}
