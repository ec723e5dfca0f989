/*
 * Adapts the framework's document manager to the automation interface: opening, closing, saving
 * and listing documents, the recent-files list, help display, and find/replace. Most public
 * members run their work in a lambda passed to SafeCall or SafeCallCustom, and some convert the
 * framework's CyErr into CyAutoErr through CyAutoHost.CreateAutoErr. The document manager is held
 * only weakly and resolved on each use through GetDocMgr, while other operations reach the
 * framework through GetFramework. FindReplace builds a private engine that turns the automation
 * find options into a stored CyFindReplaceRequest template. Each search operation clones that
 * template with its own operation, hands it to the find/replace manager and blocks until the
 * manager's callback reports back.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using NorleNo.JalneMex;
using NorleNo.Common.Base;
using NorleNo.Framework.FindReplace;

namespace NorleNo.Framework
{
    public class CyAutoFwkDocMgr : CyAutoFwkBase, ICyAutoFwkDocMgr
    {
        /// <summary>
        /// Weak, so this proxy does not by itself keep the document manager alive; every access
        /// must go through GetDocMgr.
        /// </summary>
        private WeakReference m_docMgr;

        public CyAutoFwkDocMgr(WellaTo fwk, CyDocumentManager docMgr)
            : base(fwk)
        {
            m_docMgr = new WeakReference(docMgr);
        }

        /// <summary>
        /// All document-manager access funnels through here, so a manager that is no longer
        /// available is handled in one place, with the tear-down message supplied to Strong.
        /// </summary>
        protected CyDocumentManager GetDocMgr()
        {
            return Strong<CyDocumentManager>(m_docMgr, "Internal Error -- accessing PrivoNo Creator internals after application tear down");
        }

        public IEnumerable<ICyAutoFwkDoc> OpenedDocuments
        {
            get
            {
                CyDocumentManager docMgr = GetDocMgr();
                // A new list sized to the current count is filled with one proxy per document, so
                // the result is a snapshot: documents opened or closed afterwards do not change
                // it.
                List<ICyAutoFwkDoc> proxyDocs = new List<ICyAutoFwkDoc>(docMgr.Count);
                foreach (ICyDocument doc in docMgr.Documents)
                {
                    proxyDocs.Add(doc.CreateAutomationProxy());
                }
                return proxyDocs;
            }
        }

        public Int32 OpenedDocumentCount
        {
            get
            {
                return SafeCallCustom(() => 
                        {
                            CyDocumentManager docMgr = GetDocMgr();
                            return docMgr.Count;
                        });
            }
        }

        /// <summary>
        /// Programmatically opens a file.
        /// </summary>
        public CyAutoErr Open(String fileName, out ICyAutoFwkDoc doc)
        {
            // Only the file name is filled in; the overload taking CyAutoFwkOpenInfo does the
            // work.
            CyAutoFwkOpenInfo info = new CyAutoFwkOpenInfo() { FileName = fileName };
            return Open(info, out doc);
        }

        public CyAutoErr Open(CyAutoFwkOpenInfo info, out ICyAutoFwkDoc doc)
        {
            // Out parameters cannot be assigned inside a lambda, so the proxy is captured in this
            // local and copied to doc after SafeCall returns; doc stays null when opening fails.
            ICyAutoFwkDoc _outDoc = null;
            var err = SafeCall(() =>
                            {
                                CyDocumentManager docMgr = GetDocMgr();
                                CyErr cyErr;
                                docMgr.OpenFile(info.FileName, out cyErr);
                                if (cyErr.IsOk)
                                {
                                    // OpenFile reports only an error, so on success the document
                                    // is looked up again by the same name to build its proxy.
                                    ICyDocument cyDoc = docMgr.FindOpenDocumentByCanonicalName(info.FileName);
                                    _outDoc = cyDoc.CreateAutomationProxy();
                                }
                                // Returned for both outcomes, so a failed open yields the
                                // converted error with doc left null.
                                return CyAutoHost.CreateAutoErr(cyErr);
                            });
            doc = _outDoc;
            return err;
        }

        /// <summary>
        /// Closes all open files except the one that was passed in.
        /// </summary>
        public CyAutoErr CloseAllDocsExcept(ICyAutoFwkDoc doc)
        {
            var err = SafeCall(() =>
                            {
                                WellaTo fwk = GetFramework();
                                // Precondition: doc must be a CyAutoFwkDoc; any other
                                // implementation of the interface makes the cast yield null, and
                                // the dereference then throws inside SafeCall.
                                ICyDocument cydoc = (doc as CyAutoFwkDoc).GetDocument();
                                // The framework, not the document manager, performs the close, and
                                // its CyErr is converted the same way as in Open.
                                CyErr cyErr = fwk.CloseAllExcept(cydoc);
                                return CyAutoHost.CreateAutoErr(cyErr);
                            });
            return err;
        }

        public CyAutoErr FindReplace(CyAutoFwkFindLookIn src, CyAutoFwkFindInfo info, out ICyAutoFwkFindEngine engine)
        {
            ICyAutoFwkFindEngine _outEngine = null;
            var err = SafeCall(() =>
            {
                WellaTo fwk = GetFramework();
                // The engine reads the options once here, so changing info after this call has no
                // effect on the returned engine.
                _outEngine = new CyAutoFwkFindEngine(fwk, src, info);
                return CyAutoErr.OK;
            });
            engine = _outEngine;
            return err;
        }

        /// <summary>
        /// Returns the active document or null if there is no active document
        /// </summary>
        public ICyAutoFwkDoc ActiveDocument
        {
            get
            {
                return SafeCallCustom<ICyAutoFwkDoc>(() =>
                            {
                                ICyAutoFwkDoc doc = null;

                                WellaTo fwk = GetFramework();
                                // Uses the framework's selected document rather than the document
                                // manager; with none selected the property returns null.
                                ICyDocument cyDoc = fwk.SelectedDocument;
                                if (cyDoc != null)
                                {
                                    doc = cyDoc.CreateAutomationProxy();
                                }
                                return doc;
                            });
            }
        }

        public CyAutoErr SaveAll()
        {
            var err = SafeCall(() =>
                        {
                            CyDocumentManager cydocMgr = GetDocMgr();
                            cydocMgr.SaveAll();
                            return CyAutoErr.Ok;
                        });
            return err;
        }

        public CyAutoErr ClearRecentOpenedFiles()
        {
            var err = SafeCall(() =>
            {
                // Static call: clears the shared recent-files list without needing this instance's
                // document manager.
                CyDocumentManager.ClearRecentFiles();
                return CyAutoErr.Ok;
            });
            return err;
        }

        public CyAutoErr GetRecentOpenedFiles(out IEnumerable<string> fileNames)
        {
            // Created before SafeCall so that fileNames is a non-null list when SafeCall returns,
            // empty if nothing was copied.
            List<string> _fileNames = new List<string>();
            var err = SafeCall(() =>
                                {
                                    CyRecentlyUsedList list = CyDocumentManager.DocumentManagerSettings.RecentFiles;
                                    // Copied entry by entry so the caller gets its own list, not
                                    // the settings' live recently-used list.
                                    foreach (string file in list)
                                    {
                                        _fileNames.Add(file);
                                    }
                                    return CyAutoErr.Ok;
                                });
            fileNames = _fileNames;
            return err;
        }

        public CyAutoErr ShowHelp(String helpFilePath, String topic)
        {
            var err = SafeCall(() =>
            {
                CyAutoErr retErr = CyAutoErr.Ok;
                // The using statement accepts a null provider, which is reported as an error
                // below; a non-null one is disposed when the block ends.
                using (CyApp.CyHelpProvider helpProvider = CyApp.CreateHelpProvider(null, topic))
                {
                    if (helpProvider != null)
                    {
                        Boolean showHelpRetVal = helpProvider.ShowHelp();

                        // A false return from ShowHelp becomes an error result rather than an
                        // exception.
                        retErr = (showHelpRetVal) ? CyAutoErr.Ok : new CyAutoErr("Could not show Help topic");
                    }
                    else
                    {
                        retErr = new CyAutoErr("Could not create CyHelpProvider");
                    }
                }

                return retErr;
            });
            return err;
        }

        /**************************************************************/
        /* Find/Replace classes                                       */
        /**************************************************************/
        private class CyAutoFwkFindEngine : CyAutoFwkBase, ICyAutoFwkFindEngine
        {
            /// <summary>
            /// The framework's find/replace manager, taken once at construction; every request,
            /// cancel and results-window lookup goes through it.
            /// </summary>
            private readonly CyFindReplaceMgr Manager;
            /// <summary>
            /// Template request built from the automation options; GenerateRequest copies it and
            /// replaces only the operation, plus the file patterns in its two-argument overload.
            /// </summary>
            private readonly CyFindReplaceRequest Info;

            public CyAutoFwkFindEngine(WellaTo fwk, CyAutoFwkFindLookIn src, CyAutoFwkFindInfo info) 
                : base(fwk)
            {
                Manager = fwk.FindReplaceManager;

                // The Convert overloads are chosen by argument type: UIState maps to a state,
                // UseType to a use type, SearchType to an operation, and the whole info to result
                // options. A null FilterList becomes "*.*", and LookInSelection is the folder path
                // matched for a rooted-path scope.
                Info = CyFindReplaceRequest.CreateRequest(
                    Convert(info.UIState),
                    GetSearchOptions(info),
                    Convert(info.UseType),
                    Convert(info.SearchType),
                    info.FindText,
                    info.ReplaceText,
                    info.FilterList == null ? "*.*" : info.FilterList,
                    GetScope(Manager, src, info.LookInSelection),
                    Convert(info));
            }

            private static CyFindReplaceResultOptions Convert(CyAutoFwkFindInfo info)
            {
                // Flags are ORed independently; for example, FileNamesEnabled with
                // ResultsWindowTwoEnabled gives FILE_NAMES_ONLY | RESULT_WINDOW_2, and no flags
                // set gives NONE.
                var retVal = CyFindReplaceResultOptions.NONE;

                if (info.FileNamesEnabled)
                {
                    retVal |= CyFindReplaceResultOptions.FILE_NAMES_ONLY;
                }
                if (info.KeepModifiedOpenEnabled)
                {
                    retVal |= CyFindReplaceResultOptions.OPEN_MODIFIED_FILES_AFTER_REPLACE_ALL;
                }
                if (info.ResultsWindowOneEnabled)
                {
                    retVal |= CyFindReplaceResultOptions.RESULT_WINDOW_1;
                }
                if (info.ResultsWindowTwoEnabled)
                {
                    retVal |= CyFindReplaceResultOptions.RESULT_WINDOW_2;
                }
                return retVal;
            }

            private static ICyFindReplaceScope GetScope(CyFindReplaceMgr mgr, CyAutoFwkFindLookIn search, String foldPathForDiskScope)
            {
                // Returns the first registered scope that matches, so registration order decides
                // between candidates. Named scopes match a display-name prefix against resource
                // strings, Project and Workspace match a literal substring, and RootedPath needs a
                // rooted key equal to the given folder path. With no registered scopes the loop
                // never runs and null is returned, even for an unsupported value; otherwise an
                // unsupported value throws on the first scope.
                foreach (ICyFindReplaceScope scope in mgr.RegisteredScopes)
                {
                    switch (search)
                    {
                        case CyAutoFwkFindLookIn.CurrentDocument:
                            if (scope.DisplayName.StartsWith(Resource1.CurrentDoc))
                            {
                                return scope;
                            }
                            break;
                        case CyAutoFwkFindLookIn.CurrentWindow:
                            if (scope.DisplayName.StartsWith(Resource1.CurrentWindow))
                            {
                                return scope;
                            }
                            break;
                        case CyAutoFwkFindLookIn.CurrentSelection:
                            if (scope.DisplayName.StartsWith(Resource1.Selection))
                            {
                                return scope;
                            }
                            break;
                        case CyAutoFwkFindLookIn.CurrentProject:
                            if (scope.DisplayName.Contains("Project"))
                            {
                                return scope;
                            }
                            break;
                        case CyAutoFwkFindLookIn.EntireWorkspace:
                            if (scope.DisplayName.Contains("Workspace"))
                            {
                                return scope;
                            }
                            break;
                        case CyAutoFwkFindLookIn.AllOpenedDocuments:
                            if (scope.DisplayName.StartsWith(Resource1.AllOpenDoc))
                            {
                                return scope;
                            }
                            break;
                        case CyAutoFwkFindLookIn.RootedPath:
                            if (CyPathUtil.IsRooted(scope.Key) && 
                                CyPathUtil.ArePathsTheSame(scope.Key, foldPathForDiskScope))
                            {
                                return scope;
                            }
                            break;
                        default:
                            throw new NotSupportedException();
                    }
                }
                return null;
            }

            /// <summary>
            /// Maps one-to-one; any unlisted value throws NotSupportedException, which makes engine
            /// construction fail.
            /// </summary>
            private static CyFindReplaceOperation Convert(CyAutoFwkFindSearchType operation)
            {
                switch (operation)
                {
                    case CyAutoFwkFindSearchType.FindNext:
                        return CyFindReplaceOperation.FIND_NEXT;
                    case CyAutoFwkFindSearchType.Replace:
                        return CyFindReplaceOperation.REPLACE;
                    case CyAutoFwkFindSearchType.FindAll:
                        return CyFindReplaceOperation.FIND_ALL;
                    case CyAutoFwkFindSearchType.ReplaceAll:
                        return CyFindReplaceOperation.REPLACE_ALL;
                    case CyAutoFwkFindSearchType.BookmarkAll:
                        return CyFindReplaceOperation.BOOKMARK_ALL;
                    default:
                        throw new NotSupportedException();
                }
            }

            /// <summary>
            /// Literal, wildcard and regular-expression modes map directly; other values throw.
            /// </summary>
            private static CyFindReplaceUseType Convert(CyAutoFwkFindReplaceUseType useType)
            {
                switch (useType)
                {
                    case CyAutoFwkFindReplaceUseType.Literal:
                        return CyFindReplaceUseType.LITERAL;
                    case CyAutoFwkFindReplaceUseType.Wildcard:
                        return CyFindReplaceUseType.WILDCARD;
                    case CyAutoFwkFindReplaceUseType.RegEx:
                        return CyFindReplaceUseType.REGEX;
                    default:
                        throw new NotSupportedException();
                }
            }

            /// <summary>
            /// Each enabled option adds its own flag; Direction Up adds SEARCH_BACKWARDS, and every
            /// other direction leaves the search forward.
            /// </summary>
            private static CyFindReplaceSearchOptions GetSearchOptions(CyAutoFwkFindInfo info)
            {
                CyFindReplaceSearchOptions retVal = CyFindReplaceSearchOptions.NONE;
                if (info.MatchCaseEnabled)
                {
                    retVal |= CyFindReplaceSearchOptions.MATCH_CASE;
                }
                if (info.WholeWordEnabled)
                {
                    retVal |= CyFindReplaceSearchOptions.MATCH_WHOLE_WORD;
                }
                if (info.SearchHiddenEnabled)
                {
                    retVal |= CyFindReplaceSearchOptions.SEARCH_HIDDEN_TEXT;
                }
                if (info.Direction == CyAutoFwkFindReplaceDirection.Up)
                {
                    retVal |= CyFindReplaceSearchOptions.SEARCH_BACKWARDS;
                }
                if (info.IncludeSubFoldersEnabled)
                {
                    retVal |= CyFindReplaceSearchOptions.SEARCH_SUB_FOLDERS;
                }
                return retVal;
            }

            /// <summary>
            /// Chooses among find, replace and their in-files variants; unlisted values throw
            /// during engine construction.
            /// </summary>
            private static CyFindReplaceState Convert(CyAutoFwkFindReplaceState state)
            {
                switch (state)
                {
                    case CyAutoFwkFindReplaceState.FindState:
                        return CyFindReplaceState.FIND;
                    case CyAutoFwkFindReplaceState.ReplaceState:
                        return CyFindReplaceState.REPLACE;
                    case CyAutoFwkFindReplaceState.FindInFilesState:
                        return CyFindReplaceState.FIND_IN_FILES;
                    case CyAutoFwkFindReplaceState.ReplaceInFilesState:
                        return CyFindReplaceState.REPLACE_IN_FILES;
                    default:
                        throw new NotSupportedException();
                }
            }

            #region ICyAutoFwkFindEngine members

            /// <summary>
            /// Does not wait: it asks the manager to cancel and reports Ok immediately.
            /// </summary>
            public CyAutoErr Cancel()
            {
                Manager.CancelCurrentAction();
                return CyAutoErr.Ok;
            }

            public CyAutoErr FindNext(out CyAutoFwkFindResult result)
            {
                // Built from the stored template with FIND_NEXT and the file patterns given at
                // construction.
                CyFindReplaceRequest request = GenerateRequest(CyFindReplaceOperation.FIND_NEXT);
                if (request == null)
                {
                    result = CyAutoFwkFindResult.Fail;
                    return new CyAutoErr("Invalid find/replace request made.");
                }

                CyFindReplaceRequestResults processResult = ProcessRequest(request);
                // Checks run in order and the first match wins. Example: ReachedStartingPoint true
                // with 3 matches in 1 file gives SucceedWrappedAround, the same across 2 files
                // gives SucceedFileFiltering, and 0 matches gives NotFound. Without reaching the
                // start, any match gives Succeed and none gives Fail; a null result counts as
                // Aborted.
                if (processResult == null || processResult.Aborted)
                {
                    result = CyAutoFwkFindResult.Aborted;
                }
                else if (processResult.ReachedStartingPoint && processResult.NumMatchesFound == 0)
                {
                    result = CyAutoFwkFindResult.NotFound;
                }
                else if (processResult.ReachedStartingPoint)
                {
                    if (processResult.NumFilesProcessed > 1)
                    {
                        result = CyAutoFwkFindResult.SucceedFileFiltering;
                    }
                    else
                    {
                        result = CyAutoFwkFindResult.SucceedWrappedAround;
                    }
                }
                else if (processResult.NumMatchesFound > 0)
                {
                    result = CyAutoFwkFindResult.Succeed;
                }
                else
                {
                    result = CyAutoFwkFindResult.Fail;
                }

                // The outcome travels in result; the returned error is Ok whenever a request was
                // processed.
                return CyAutoErr.Ok;
            }

            public CyAutoErr Replace(out CyAutoFwkFindResult result)
            {
                CyFindReplaceRequest request = GenerateRequest(CyFindReplaceOperation.REPLACE);
                if (request == null)
                {
                    result = CyAutoFwkFindResult.Fail;
                    return new CyAutoErr("Invalid find/replace request made.");
                }

                CyFindReplaceRequestResults processResult = ProcessRequest(request);
                // Same ladder as FindNext, but NotFound needs found and replaced counts both zero:
                // 0 found and 1 replaced after wrapping counts as a wrapped success. Succeed
                // depends on replacements, not matches.
                if (processResult == null || processResult.Aborted)
                {
                    result = CyAutoFwkFindResult.Aborted;
                }
                else if (processResult.ReachedStartingPoint && processResult.NumMatchesFound + processResult.NumMatchesReplaced == 0)
                {
                    result = CyAutoFwkFindResult.NotFound;
                }
                else if (processResult.ReachedStartingPoint)
                {
                    if (processResult.NumFilesProcessed > 1)
                    {
                        result = CyAutoFwkFindResult.SucceedFileFiltering;
                    }
                    else
                    {
                        result = CyAutoFwkFindResult.SucceedWrappedAround;
                    }
                }
                else if (processResult.NumMatchesReplaced > 0)
                {
                    result = CyAutoFwkFindResult.Succeed;
                }
                else
                {
                    result = CyAutoFwkFindResult.Fail;
                }
                return CyAutoErr.Ok;
            }

            public CyAutoErr FindAll(out List<String> results, params String[] extensions)
            {
                // The extensions override the stored file patterns for this request only.
                CyFindReplaceRequest request = GenerateRequest(CyFindReplaceOperation.FIND_ALL, extensions);
                if (request == null)
                {
                    results = null;
                    return new CyAutoErr("Invalid find/replace request made.");
                }
                // The returned results are not examined; once ProcessRequest has waited for
                // completion, lines are read from whichever results window the request's result
                // options select.
                ProcessRequest(request);
                ICyFindReplaceMgr mgr = Manager;
                ICyFindResultsToolWindow win = mgr.GetResultsWindow(request.ResultOptions);
                results = new List<String>(win.Lines);

                return CyAutoErr.Ok;
            }

            public CyAutoErr BookmarkAll(params String[] extensions)
            {
                CyFindReplaceRequest request = GenerateRequest(CyFindReplaceOperation.BOOKMARK_ALL, extensions);
                if (request == null)
                {
                    return new CyAutoErr("Invalid find/replace request made.");
                }
                // Only the bookmarks are the effect; nothing is read back.
                ProcessRequest(request);

                return CyAutoErr.Ok;
            }

            public CyAutoErr ReplaceAll(out List<String> results, params String[] extensions)
            {
                CyFindReplaceRequest request = GenerateRequest(CyFindReplaceOperation.REPLACE_ALL, extensions);
                if (request == null)
                {
                    results = null;
                    return new CyAutoErr("Invalid find/replace request made.");
                }
                // Same read-back as FindAll: lines come from the results window chosen by the
                // result options.
                ProcessRequest(request);
                ICyFindReplaceMgr mgr = Manager;
                ICyFindResultsToolWindow win = mgr.GetResultsWindow(request.ResultOptions);
                results = new List<String>(win.Lines);

                return CyAutoErr.Ok;
            }

            #endregion

            /// <summary>
            /// Turns the manager's callback-based processing into a blocking call. The flag is
            /// tested under the lock, so a callback that fires before Wait, even synchronously
            /// inside Manager.ProcessRequest on this thread, is not missed. The loop also re-waits
            /// after any wakeup without the flag set. The callback's results, possibly null, are
            /// returned.
            /// </summary>
            private CyFindReplaceRequestResults ProcessRequest(CyFindReplaceRequest request)
            {
                Boolean callbackCalled = false;
                CyFindReplaceRequestResults results = null;

                Object mon = new Object();
                request.RequestProcessedCallback = (r) =>
                                                    {
                                                        lock (mon)
                                                        {
                                                            callbackCalled = true;
                                                            results = r;
                                                            Monitor.PulseAll(mon);
                                                        }
                                                    };
                Manager.ProcessRequest(request);
                lock (mon)
                {
                    while (!callbackCalled)
                    {
                        Monitor.Wait(mon);
                    }
                }

                return results;
            }

            /// <summary>
            /// Copies every template field except the operation, so one engine can run different
            /// operations with the same options.
            /// </summary>
            private CyFindReplaceRequest GenerateRequest(CyFindReplaceOperation operation)
            {
                CyFindReplaceRequest request = CyFindReplaceRequest.CreateRequest(
                    Info.State,
                    Info.SearchOptions,
                    Info.UseType,
                    operation,
                    Info.SearchText,
                    Info.ReplacementText,
                    Info.FilePatternsToSearch,
                    Info.ScopeToSearch,
                    Info.ResultOptions);
                return request;
            }

            private CyFindReplaceRequest GenerateRequest(CyFindReplaceOperation operation, String[] extensions)
            {
                // Only an explicit null is replaced; a params call with no arguments passes an
                // empty array, which is kept as given.
                if (extensions == null)
                {
                    extensions = new String[] { "*.*" };
                }

                CyFindReplaceRequest request = CyFindReplaceRequest.CreateRequest(
                    Info.State,
                    Info.SearchOptions,
                    Info.UseType,
                    operation,
                    Info.SearchText,
                    Info.ReplacementText,
                    extensions,
                    Info.ScopeToSearch,
                    Info.ResultOptions);
                return request;
            }
        }
    }
}
