/*
 * Runs clang-based editor services (diagnostics, completions, outlines, definitions, references,
 * include trees, skipped and highlighted ranges) on a single background worker thread. Each public
 * request method wraps its arguments in a CyClangRequest and adds it to a queue keyed by the
 * request type. The worker waits on m_lock, removes the first queued request and executes it
 * against this wrapper, which exposes the shared CyCache of clang indexes and unsaved file data.
 * For kinds where only the newest answer matters, the previous request is marked canceled before
 * the new one is queued. A provider context change makes the worker replace the cache on its next
 * wake, and Dispose stops the worker and waits briefly for it to finish.
 */
using Galdenia.CE;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using NorleNo.Common.Base;
using NorleNo.Common.Editors.ClangDetail;
using NorleNo.Common.Tools.ClangWrapper;
using NorleNo.Framework;

namespace NorleNo.Common.Editors
{
    /// <summary>
    /// Callers on any thread queue work here and receive results through their callbacks and
    /// SynchronizationContext. All clang work, and every cache access in the shown code, happens on
    /// the worker thread.
    /// </summary>
    public class CyClangWrapper : ICyEnhancedEditorSupport, IDisposable
    {
        /// <summary>
        /// Supplies a design context for each file and raises ContextChanged. Dispose(true)
        /// disposes it, so the wrapper owns it.
        /// </summary>
        readonly IDralaLixContextProvider m_contextProvider;
        Thread m_thread;
        /// <summary>
        /// Pending requests, keyed by (int)RequestType. It is read and changed only while m_lock is
        /// held.
        /// </summary>
        CyFibMinQueue<CyClangRequest> m_requests;
        /// <summary>
        /// Read by the worker under m_lock. When it is set, the loop breaks, and it takes
        /// precedence over m_disposeOfCache.
        /// </summary>
        bool m_exiting;
        /// <summary>
        /// Set on a context change and cleared by the worker when it consumes it to rebuild Cache.
        /// </summary>
        bool m_disposeOfCache;
        /// <summary>
        /// Guards the queue, both flags and request cancellation. It is also the monitor that the
        /// worker waits on and that every producer pulses.
        /// </summary>
        readonly object m_lock;
        /// <summary>
        /// Created by the worker at the start of ProcessMessageQueue, so it is null until the
        /// thread has run. It is replaced only through ResetCache.
        /// </summary>
        internal CyCache Cache { get; private set; }
        internal IDralaLixContextProvider ContextProvider { get { return m_contextProvider; } }
        /// <summary>
        /// Most recent request of each cancelable kind. Declaration, definition, reference and
        /// include-tree requests are not tracked, so those are never canceled.
        /// </summary>
        CyClangRequest m_lastDefinitionSignatureRequest;
        CyClangRequest m_lastCompletionsRequest;
        CyClangRequest m_lastGetCodeOutlineRequest;
        CyClangRequest m_lastGetDiagnositcsRequest;
        CyClangRequest m_lastGetSemanticHighlightRangesRequest;
        CyClangRequest m_lastGetSkippedRangesRequest;
        
        /// <summary>
        /// Called from the worker loop, so no request is using the old cache when it is disposed.
        /// All indexes are released, and later requests start from an empty cache.
        /// </summary>
        internal void ResetCache()
        {
            Cache.Dispose();
            Cache = new CyCache();
        }
        public CyClangWrapper() : this(new CyClangContextProvider()) { }

        /// <summary>
        /// Reads the flag without taking the lock. Running requests can poll it to stop early
        /// during shutdown.
        /// </summary>
        public bool IsExitRequested { get { return m_exiting; } }

        // NOTE: only intended for testing
        List<CyCxUnsavedFile> m_fakeUnsavedFileForTesting = new List<CyCxUnsavedFile>();

        /// <summary>
        /// The queue and lock must exist before StartThread, because the worker locks m_lock and
        /// reads m_requests immediately.
        /// </summary>
        internal CyClangWrapper(IDralaLixContextProvider context)
        {
            m_contextProvider = context;
            m_contextProvider.ContextChanged += m_contextProvider_ContextChanged;
            m_requests = new CyFibMinQueue<CyClangRequest>();
            m_lock = new object();
            StartThread();
        }

        /// <summary>
        /// Setting the exit flag first wakes the worker and clears pending work. Unsubscribing
        /// before disposing the provider keeps late context changes from setting the cache flag.
        /// The method polls every 10 ms for up to 3000 ms, then aborts the thread. The finalizer
        /// path (wasUser false) does nothing.
        /// </summary>
        protected virtual void Dispose(bool wasUser)
        {
            if (wasUser)
            {
                SetExitFlag();

                m_contextProvider.ContextChanged -= m_contextProvider_ContextChanged;
                m_contextProvider.Dispose();

                if (m_thread != null && m_thread.IsAlive)
                {
                    Stopwatch stopwatch = new Stopwatch();
                    stopwatch.Start();
                    while (m_thread.IsAlive && stopwatch.ElapsedMilliseconds < 3000)
                    {
                        Thread.Sleep(10);
                    }
                    if (m_thread.IsAlive)
                    {
                        m_thread.Abort();
                    }
                }
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~CyClangWrapper()
        {
            Dispose(false);
        }

        #endregion

        #region Message Queue Processing

        /// <summary>
        /// The flags are reset under the lock so that a restart from AddRequest does not exit at
        /// once. A background thread does not keep the process alive. The worker is created with
        /// invariant culture.
        /// </summary>
        void StartThread()
        {
            lock (m_lock)
            {
                m_exiting = false;
                m_disposeOfCache = false;
            }
            m_thread = CyBasic.CreateThreadWithInvariantCulture(ProcessMessageQueue);
            m_thread.IsBackground = true;
            m_thread.Name = @"Clang Wrapper";
            m_thread.Start();
        }

        /// <summary>
        /// Worker loop. It picks one item per iteration under the lock and does the slow clang work
        /// outside it.
        /// </summary>
        void ProcessMessageQueue()
        {
            try
            {
                Cache = new CyCache();
                for (;;)
                {
                    CyClangRequest request = null;
                    bool resetCache = false;
                    lock (m_lock)
                    {
                        // The while loop rechecks the conditions, because PulseAll wakes the
                        // worker for any of the three reasons and waits can wake spuriously.
                        while (m_requests.IsEmpty() && !m_exiting && !m_disposeOfCache)
                        {
                            Monitor.Wait(m_lock);
                        }
                        // Exit is checked first, so a pending cache reset is dropped when both
                        // flags are set.
                        if (m_exiting)
                        {
                            break;
                        }
                        // A cache reset runs before any queued request. Requests stay queued and
                        // are taken on the following iterations.
                        if (m_disposeOfCache)
                        {
                            resetCache = true;
                            m_disposeOfCache = false;
                        }
                        else
                        {
                            request = m_requests.RemoveFirst().Key;
                        }
                    }
                    // Execution runs outside the lock so callers can queue or cancel meanwhile. A
                    // canceled request is still dequeued and executed. Cancellation only sets a
                    // flag that the request can read through IsRequestCanceled.
                    if (request != null)
                    {
                        request.Execute(this);
                    }
                    else if (resetCache)
                    {
                        ResetCache();
                    }
                }
            }
            catch (Exception) { }
            finally
            {
                // Disposes whichever cache is current when the loop ends, whether through the exit
                // flag or through any exception caught above.
                if (Cache != null)
                {
                    Cache.Dispose();
                }
            }
        }

        /// <summary>
        /// Clearing the queue means requests still pending at shutdown never execute or call back.
        /// </summary>
        void SetExitFlag()
        {
            lock (m_lock)
            {
                m_exiting = true;
                m_requests.Clear();
                // PulseAll wakes the worker even when the queue is empty.
                Monitor.PulseAll(m_lock);
            }
        }

        void SetDisposeOfCacheFlag()
        {
            lock (m_lock)
            {
                m_disposeOfCache = true;
                Monitor.PulseAll(m_lock);
            }
        }

        /// <summary>
        /// Starts the worker again if it was never started or has ended, for example after an
        /// exception ended the loop.
        /// </summary>
        void AddRequest(CyClangRequest request)
        {
            if (m_thread == null || !m_thread.IsAlive)
            {
                StartThread();
            }
            lock (m_lock)
            {
                m_requests.Add((int)request.RequestType, request);
                Monitor.PulseAll(m_lock);
            }
        }

        /// <summary>
        /// Cancels under m_lock so the flag change is ordered with the worker's IsRequestCanceled
        /// reads.
        /// </summary>
        void CancelRequest(CyClangRequest request)
        {
            lock (m_lock)
            {
                request.Cancel();
            }
        }

        internal bool IsRequestCanceled(CyClangRequest request)
        {
            lock (m_lock)
            {
                return request.Canceled;
            }
        }

        #endregion

        #region Parsing Support

        /// <summary>
        /// Collects the transitive includes of a file, each name once, in dictionary value order.
        /// The root file is added only if something includes it. For example, if a.c includes b.h
        /// and c.h and b.h includes c.h, the result is b.h and c.h.
        /// </summary>
        internal static IEnumerable<CyCxFile> GetIncludeFilesRecursively(CyCxTranslationUnit tu, CyCxFile file)
        {
            Dictionary<string, CyCxFile> dict = new Dictionary<string, CyCxFile>();
            GetIncludeFilesRecursively(tu, file, dict);
            return dict.Values;
        }

        /// <summary>
        /// The name is recorded before recursing, so include cycles and repeated headers end the
        /// recursion.
        /// </summary>
        static void GetIncludeFilesRecursively(CyCxTranslationUnit tu, CyCxFile file, Dictionary<string, CyCxFile> dict)
        {
            IList<CyCxFile> list = tu.FindIncludesInFile(file);
            foreach (CyCxFile f in list)
            {
                if (!dict.ContainsKey(f.Name))
                {
                    dict[f.Name] = f;
                    GetIncludeFilesRecursively(tu, f, dict);
                }
            }
        }

        internal static CyCxCursor GetCursorAtLocation(CyCxTranslationUnit tu, CyFileLocation1 location)
        {
            return tu.GetCursor(CreateCxLocFromCyLoc(tu, location));
        }

        /// <summary>
        /// Returns CyCxSourceLocation.Null when the translation unit has no such file or
        /// GetLocation gives null. Callers then receive whatever cursor clang returns for a null
        /// location.
        /// </summary>
        static CyCxSourceLocation CreateCxLocFromCyLoc(CyCxTranslationUnit tu, CyFileLocation1 loc)
        {
            CyCxSourceLocation location = CyCxSourceLocation.Null;
            CyCxFile file = tu.GetFile(loc.File);
            if (file != null)
            {
                location = tu.GetLocation(file, loc.Line, loc.Column) ?? CyCxSourceLocation.Null;
            }
            return location;
        }

        internal static CyFileLocation1 CreateCyLocFromCxLoc(CyCxSourceLocation cxLocation)
        {
            return new CyFileLocation1(cxLocation.File.Name, cxLocation.Line, cxLocation.Column);
        }

        /// <summary>
        /// Returns null, not an invalid cursor, when either the input cursor or its referenced
        /// cursor is missing or invalid.
        /// </summary>
        internal static CyCxCursor GetReferencedCursor(CyCxCursor cursor)
        {
            if (cursor != null && !cursor.IsInvalid)
            {
                CyCxCursor referenced = cursor.Referenced;
                if (referenced != null && !referenced.IsInvalid)
                {
                    return referenced;
                }
            }
            return null;
        }

        /// <summary>
        /// This is an iterator, so it does no work until it is enumerated, and it uses whatever
        /// Cache is current at that moment. It yields one translation unit for each linked C/C++
        /// source that contains cursorText as a whole identifier, then always the source file's
        /// own. Elements may be null when a translation unit fails to build.
        /// </summary>
        internal IEnumerable<CyCxTranslationUnit> CreateLinkedTranslationUnits(string srcFile, string cursorText)
        {
            // Matches only whole identifiers: each side must border a non-identifier character or
            // the string edge. With "foo", the text "x = foo;" matches, but "foobar" and "my_foo"
            // do not.
            Regex isIdentifier = new Regex(@"(^|(?<=[^a-zA-Z0-9_]))" + Regex.Escape(cursorText) + @"((?=[^a-zA-Z0-9_])|$)", RegexOptions.ExplicitCapture);
            IDralaLixContext srcFileContext = m_contextProvider.GetDesignContext(srcFile);
            foreach (var file in srcFileContext.GetLinkedFiles())
            {
                string ext = Path.GetExtension(file);
                // Only .c, .cpp and .cxx files are parsed. Linked headers are skipped and reached
                // only through includes.
                if (".c".Equals(ext, StringComparison.OrdinalIgnoreCase) ||
                    ".cpp".Equals(ext, StringComparison.OrdinalIgnoreCase) ||
                    ".cxx".Equals(ext, StringComparison.OrdinalIgnoreCase))
                {
                    // Unreadable files give an empty string, which never matches, so they are
                    // skipped.
                    string contents = Cache.GetFileContents(file);
                    if (isIdentifier.IsMatch(contents))
                    {
                        var fileContext = m_contextProvider.GetDesignContext(file);
                        yield return Cache.GetTranslationUnit(fileContext);
                    }
                }
            }
            yield return Cache.GetTranslationUnit(srcFileContext);
        }

        #endregion

        #region ICyEnhancedEditorSupport Members

        /// <summary>
        /// Subscribers attach directly to the provider's event, next to the wrapper's own handler,
        /// which triggers the cache reset.
        /// </summary>
        public event EventHandler ContextChanged
        {
            add { m_contextProvider.ContextChanged += value; }
            remove { m_contextProvider.ContextChanged -= value; }
        }

        /// <summary>
        /// Only sets the flag. The reset itself runs on the worker thread, so the cache is never
        /// disposed while a request is using it.
        /// </summary>
        void m_contextProvider_ContextChanged(object sender, EventArgs e)
        {
            SetDisposeOfCacheFlag();
        }

        bool ICyEnhancedEditorSupport.IsSupportedFileExt(string ext)
        {
            return IsSupportedFileExt(ext);
        }

        /// <summary>
        /// Case-insensitive, and expects the leading dot that Path.GetExtension returns.
        /// </summary>
        public static bool IsSupportedFileExt(string ext)
        {
            return (".h".Equals(ext, StringComparison.OrdinalIgnoreCase) ||
                    ".c".Equals(ext, StringComparison.OrdinalIgnoreCase) ||
                    ".hpp".Equals(ext, StringComparison.OrdinalIgnoreCase) ||
                    ".cpp".Equals(ext, StringComparison.OrdinalIgnoreCase) ||
                    ".hxx".Equals(ext, StringComparison.OrdinalIgnoreCase) ||
                    ".cxx".Equals(ext, StringComparison.OrdinalIgnoreCase));
        }
        public CyEnhancedEditorFeatures SupportedFeatures
        {
            get
            {
                return CyEnhancedEditorFeatures.DIAGNOSTICS |
                       CyEnhancedEditorFeatures.COMPLETIONS |
                       CyEnhancedEditorFeatures.OUTLINING |
                       CyEnhancedEditorFeatures.GET_SIGNATURE |
                       CyEnhancedEditorFeatures.GET_REFERENCES |
                       CyEnhancedEditorFeatures.GOTO_DEFINITION |
                       CyEnhancedEditorFeatures.GOTO_DECLARATION |
                       CyEnhancedEditorFeatures.IDENTIFY_ACTIVE_CODE |
                       CyEnhancedEditorFeatures.GET_INCLUDE_TREE |
                       CyEnhancedEditorFeatures.GET_SEMANTIC_HIGHLIGHT;
            }
        }

        /// <summary>
        /// Not tracked for cancellation, so every queued declaration lookup runs.
        /// </summary>
        public void GetDeclaration(CyDocumentManager mgr, CyFileLocation1 location, SynchronizationContext context, Action<CyRsltOrErr<CyFileLocationResult>> callback)
        {
            CyClangRequest request = new CyClangRequestGetDeclaration(mgr, location, m_fakeUnsavedFileForTesting, context, callback);
            AddRequest(request);
        }

        /// <summary>
        /// Cancel-then-queue pattern: any earlier signature request still pending is flagged, so
        /// only the newest one should report.
        /// </summary>
        public void GetDefinitionSignature(CyDocumentManager mgr, CyFileLocation1 location, SynchronizationContext context, Action<CyRsltOrErr<string>> callback)
        {
            if (m_lastDefinitionSignatureRequest != null)
            {
                CancelRequest(m_lastDefinitionSignatureRequest);
            }
            CyClangRequest request = new CyClangRequestGetDefinitionSignature(mgr, location, m_fakeUnsavedFileForTesting, context, callback);
            AddRequest(request);
            m_lastDefinitionSignatureRequest = request;
        }

        public void GetDefinition(CyDocumentManager mgr, CyFileLocation1 location, SynchronizationContext context, Action<CyRsltOrErr<CyFileLocationResult>> callback)
        {
            CyClangRequest request = new CyClangRequestGetDefinition(mgr, location, m_fakeUnsavedFileForTesting, context, callback);
            AddRequest(request);
        }

        /// <summary>
        /// Takes two callbacks, one for the starting location and one for the finished reference
        /// list. It is never canceled by later calls.
        /// </summary>
        public void GetReferences(CyDocumentManager mgr, CyFileLocation1 location, SynchronizationContext context, Action<CyRsltOrErr<CyFileLocationResult>> startingCallback, Action<CyRsltOrErr<CyReferecncesResult>> finishedCallback)
        {
            CyClangRequest request = new CyClangRequestGetReferences(mgr, location, m_fakeUnsavedFileForTesting, context, startingCallback, finishedCallback);
            AddRequest(request);
        }

        /// <summary>
        /// Each new completion request cancels the previous one.
        /// </summary>
        public void GetCompletions(CyDocumentManager mgr, CyFileLocation1 location, bool sortAlphabetical, bool includeMacros, bool excludedSystemDefines, SynchronizationContext context, Action<CyRsltOrErr<CyCompletionResults>> callback)
        {
            if (m_lastCompletionsRequest != null)
            {
                CancelRequest(m_lastCompletionsRequest);
            }
            CyClangRequest request = new CyClangRequestGetCompletions(mgr, location, sortAlphabetical, includeMacros, excludedSystemDefines, m_fakeUnsavedFileForTesting, context, callback);
            AddRequest(request);
            m_lastCompletionsRequest = request;
        }

        public void GetSkippedRanges(CyDocumentManager mgr, string file, SynchronizationContext context, Action<CyRsltOrErr<IList<CyFileRange>>> callback)
        {
            if (m_lastGetSkippedRangesRequest != null)
            {
                CancelRequest(m_lastGetSkippedRangesRequest);
            }
            CyClangRequest request = new CyClangRequestGetSkippedRanges(mgr, file, m_fakeUnsavedFileForTesting, context, callback);
            AddRequest(request);
            m_lastGetSkippedRangesRequest = request;
        }

        public void GetSemanticHighlightRanges(CyDocumentManager mgr, string file, SynchronizationContext context, Action<CyRsltOrErr<IDictionary<CyFileRange, CySemanticHighlightType>>> callback)
        {
            if (m_lastGetSemanticHighlightRangesRequest != null)
            {
                CancelRequest(m_lastGetSemanticHighlightRangesRequest);
            }
            CyClangRequest request = new CyClangRequestGetSemanticHighlightRanges(mgr, file, m_fakeUnsavedFileForTesting, context, callback);
            AddRequest(request);
            m_lastGetSemanticHighlightRangesRequest = request;
        }

        public void GetDiagnostics(CyDocumentManager mgr, string file, SynchronizationContext context, Action<CyRsltOrErr<IList<CyDiagnostic>>> callback)
        {
            if (m_lastGetDiagnositcsRequest != null)
            {
                CancelRequest(m_lastGetDiagnositcsRequest);
            }
            CyClangRequest request = new CyClangRequestGetDiagnostics(mgr, file, m_fakeUnsavedFileForTesting, context, callback);
            AddRequest(request);
            m_lastGetDiagnositcsRequest = request;
        }

        public void GetIncludeTree(CyDocumentManager mgr, string file, SynchronizationContext context, Action<CyRsltOrErr<IDictionary<string, IList<CyFileLocation1>>>> callback)
        {
            CyClangRequest request = new CyClangRequestGetIncludeTree(mgr, file, m_fakeUnsavedFileForTesting, context, callback);
            AddRequest(request);
        }

        /// <summary>
        /// The outline request follows the same replace-previous pattern as diagnostics and
        /// highlighting.
        /// </summary>
        public void GetCodeOutline(CyDocumentManager mgr, string file, SynchronizationContext context, Action<CyRsltOrErr<CyDocumentOutline>> callback)
        {
            if (m_lastGetCodeOutlineRequest != null)
            {
                CancelRequest(m_lastGetCodeOutlineRequest);
            }
            CyClangRequest request = new CyClangRequestGetCodeOutline(mgr, file, m_fakeUnsavedFileForTesting, context, callback);
            AddRequest(request);
            m_lastGetCodeOutlineRequest = request;
        }

        /// <summary>
        /// Clear removes any default snippet folders first, so the resolver lists exactly the four
        /// folders under CyFileEditor.SNIPPET_LOC.
        /// </summary>
        public ActiproSoftware.SyntaxEditor.Addons.DotNet.Dom.DotNetProjectResolver CreateProjectResolver(string filename, string cachePath)
        {
            var resolver = new ActiproSoftware.SyntaxEditor.Addons.DotNet.Dom.DotNetProjectResolver();
            resolver.CachePath = cachePath;

            var codeSnippetFolderCY = new ActiproSoftware.SyntaxEditor.CodeSnippetFolder("cy", Path.Combine(CyFileEditor.SNIPPET_LOC, "cy"));
            var codeSnippetFolderC = new ActiproSoftware.SyntaxEditor.CodeSnippetFolder("c", Path.Combine(CyFileEditor.SNIPPET_LOC, "c"));
            var codeSnippetFolderBLE = new ActiproSoftware.SyntaxEditor.CodeSnippetFolder("ble", Path.Combine(CyFileEditor.SNIPPET_LOC, "ble"));
            var codeSnippetFolderBLE_PDL = new ActiproSoftware.SyntaxEditor.CodeSnippetFolder("ble_pdl", Path.Combine(CyFileEditor.SNIPPET_LOC, "ble_pdl"));

            resolver.CodeSnippetFolders.Clear();
            resolver.CodeSnippetFolders.Add(codeSnippetFolderCY);
            resolver.CodeSnippetFolders.Add(codeSnippetFolderC);
            resolver.CodeSnippetFolders.Add(codeSnippetFolderBLE);
            resolver.CodeSnippetFolders.Add(codeSnippetFolderBLE_PDL);

            return resolver;
        }

        /// <summary>
        /// Has an empty body, so the resolver keeps the settings from CreateProjectResolver.
        /// </summary>
        public void UpdateProjectResolver(string fileName, ActiproSoftware.SyntaxEditor.Addons.DotNet.Dom.DotNetProjectResolver resolver)
        {
        }

        /// <summary>
        /// The index key groups files whose translation units share one CyCxIndex in CyCache.
        /// </summary>
        public string GetIndexKeyFor(string filename)
        {
            IDralaLixContext context = m_contextProvider.GetDesignContext(filename);
            return context.IndexKey;
        }

        /// <summary>
        /// The path is normalized with CyPathUtil.RemoveRelatives, the same way
        /// CyCache.GetFileContents normalizes its lookups.
        /// </summary>
        internal void AddFakeUnsavedFileForTesting(string file, string content) // NOTE: only for testing
        {
            m_fakeUnsavedFileForTesting.Add(new CyCxUnsavedFile(content, CyPathUtil.RemoveRelatives(file)));
        }

        internal void ClearFakeUnsavedTestFiles() // NOTE: only for testing
        {
            m_fakeUnsavedFileForTesting.Clear();
        }

        #endregion

        /// <summary>
        /// Holds clang indexes and the unsaved-editor snapshot used while requests run. It is
        /// created, used and disposed on the worker thread.
        /// </summary>
        internal class CyCache : IDisposable
        {
            /// <summary>
            /// One CyCxIndex per context IndexKey. The index is reused by every translation unit
            /// built for that key and disposed with the cache.
            /// </summary>
            readonly Dictionary<string, CyCxIndex> m_indexes;
            /// <summary>
            /// Unsaved buffers keyed by normalized file path. It stays null until
            /// PrepareCacheForUse runs, and GetFileContents needs it set.
            /// </summary>
            Dictionary<string, CyCxUnsavedFile> m_unsavedFileData;
            CyCxUnsavedFile[] m_unsavedFiles;
            public CyCache()
            {
                m_indexes = new Dictionary<string, CyCxIndex>();
            }

            /// <summary>
            /// True when no index has been created and no unsaved files were provided.
            /// </summary>
            public bool IsEmpty
            {
                get { return m_indexes.Count == 0 && (m_unsavedFiles == null || m_unsavedFiles.Length == 0); }
            }

            /// <summary>
            /// Keeps the caller's dictionary by reference and snapshots its values into the array
            /// passed to clang. Always returns false.
            /// </summary>
            public bool PrepareCacheForUse(Dictionary<string, CyCxUnsavedFile> unsavedFilesData)
            {
                m_unsavedFileData = unsavedFilesData;
                List<CyCxUnsavedFile> files = new List<CyCxUnsavedFile>(m_unsavedFileData.Values);
                m_unsavedFiles = files.ToArray();
                return false;
            }

            /// <summary>
            /// Unsaved buffer content takes priority over disk. Any read failure returns an empty
            /// string rather than throwing.
            /// </summary>
            public string GetFileContents(string fileName)
            {
                fileName = CyPathUtil.RemoveRelatives(fileName);
                CyCxUnsavedFile unsaved;
                if (m_unsavedFileData.TryGetValue(fileName, out unsaved))
                {
                    return unsaved.Contents;
                }
                try
                {
                    return File.ReadAllText(fileName);
                }
                catch
                {
                    return string.Empty;
                }
            }

            /// <summary>
            /// Creates the index for a key on first use. The translation unit itself is rebuilt on
            /// every call and may be null.
            /// </summary>
            public CyCxTranslationUnit GetTranslationUnit(IDralaLixContext context)
            {
                CyCxIndex index;
                if (!m_indexes.TryGetValue(context.IndexKey, out index))
                {
                    index = new CyCxIndex();
                    m_indexes[context.IndexKey] = index;
                }
                CyCxTranslationUnit tu = CreateTranslationUnit(context, index, m_unsavedFiles);
                return tu;
            }

            public CyCxUnsavedFile[] UnsavedFiles { get { return m_unsavedFiles; } }

            /// <summary>
            /// Builds the clang command line in a fixed order: toolchain arguments, warning and
            /// extension switches, CPU arguments, then system includes, user includes, undefines
            /// and defines. For example, a define FOO with value 1 becomes "-DFOO=1", and an
            /// include path inc becomes "-Iinc".
            /// </summary>
            internal static CyCxTranslationUnit CreateTranslationUnit(IDralaLixContext context,
                                                                      CyCxIndex index,
                                                                      CyCxUnsavedFile[] unsavedFiles)
            {
                var args = new List<string>();

                args.AddRange(context.GetClangToolchainCmdLineArgs());
                args.Add("-W");
                args.Add("-ferror-limit=0"); // -ferror-limit=0 removes clang's error limit
                args.Add("-fno-ms-extensions");
                args.Add("-fdeclspec");
                // -nostdinc limits system headers to the -isystem paths added below.
                args.Add("-nostdinc");
                args.AddRange(context.GetClangCpuCmdLineArgs());

                foreach (string sys in context.GetSystemIncludePaths())
                {
                    args.Add("-isystem");
                    args.Add(sys);
                }
                foreach (string inc in context.GetUserIncludePaths())
                {
                    args.Add("-I" + inc);
                }
                foreach (string undef in context.GetCustomUndefines())
                {
                    args.Add("-U " + undef);
                }
                foreach (var kvp in context.GetCustomDefines())
                {
                    args.Add(string.Format(CultureInfo.InvariantCulture, "-D{0}={1}", kvp.Key, kvp.Value));
                }

                // Any exception from clang gives null, so callers must handle a missing
                // translation unit.
                try
                {
                    CyCxTranslationUnit tu = index.CreateTranslationUnit(context.Filename, args.ToArray(), unsavedFiles);
                    return tu;
                }
                catch (Exception)
                {
                    return null;
                }
            }

            #region IDisposable Members

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            /// <summary>
            /// Releases each index only when called from Dispose(). The finalizer path leaves them
            /// alone.
            /// </summary>
            protected virtual void Dispose(bool wasUser)
            {
                if (wasUser)
                {
                    foreach (CyCxIndex index in m_indexes.Values)
                    {
                        index.Dispose();
                    }
                    m_indexes.Clear();
                }
            }

            ~CyCache()
            {
                Dispose(false);
            }
            #endregion
        }
    }
}
