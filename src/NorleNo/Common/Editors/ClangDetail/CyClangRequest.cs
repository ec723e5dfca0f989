using System;
using System.Collections.Generic;
using System.Threading;
using Galdenia.CE;
using NorleNo.Common.Base;
using NorleNo.Common.Tools.ClangWrapper;
using NorleNo.Framework;

namespace NorleNo.Common.Editors.ClangDetail
{
    /// <summary>
    /// The kinds of requests; the value is the priority in the wrapper's queue (lower first), so
    /// what the user waits for at the caret goes before the background work.
    /// </summary>
    enum CyClangRequestType
    {
        COMPLETIONS,
        DEFINITION_SIGNATURE,
        DECLARATION,
        DEFINITION,
        REFERENCES,
        DIAGNOSTICS,
        SKIPPED_RANGES,
        SEMANTIC_HIGHLIGHT,
        CODE_OUTLINE,
        INCLUDE_TREE,
    }

    /// <summary>
    /// A request to the clang wrapper, run on its worker thread.
    /// </summary>
    abstract class CyClangRequest
    {
        public readonly CyClangRequestType RequestType;
        bool m_canceled;

        protected CyClangRequest(CyClangRequestType type)
        {
            RequestType = type;
        }

        /// <summary>Read and set under the wrapper's lock.</summary>
        public bool Canceled
        {
            get { return m_canceled; }
        }

        public void Cancel()
        {
            m_canceled = true;
        }

        internal abstract void Execute(CyClangWrapper wrapper);
    }

    /// <summary>
    /// A request whose result goes to a callback on the synchronization context of the caller.
    /// The editor buffers not yet saved are taken when the request is made (on the caller's
    /// thread), so the parse sees what the user sees.
    /// </summary>
    abstract class CyClangRequest<T> : CyClangRequest
    {
        readonly SynchronizationContext m_context;
        readonly Action<CyRsltOrErr<T>> m_callback;
        readonly Dictionary<string, CyCxUnsavedFile> m_unsavedFilesData = new Dictionary<string, CyCxUnsavedFile>();

        protected CyClangRequest(CyClangRequestType type, CyDocumentManager mgr,
            IEnumerable<CyCxUnsavedFile> fakeUnsavedFilesForTesting, SynchronizationContext context,
            Action<CyRsltOrErr<T>> callback)
            : base(type)
        {
            m_context = context;
            m_callback = callback;
            if (mgr != null)
            {
                foreach (ICyDocument doc in mgr)
                {
                    CyFileEditor editor = doc as CyFileEditor;
                    if (editor != null && editor.IsModified && !string.IsNullOrEmpty(editor.CanonicalName))
                    {
                        string name = CyPathUtil.RemoveRelatives(editor.CanonicalName);
                        m_unsavedFilesData[name] = new CyCxUnsavedFile(editor.DocumentText, name);
                    }
                }
            }
            if (fakeUnsavedFilesForTesting != null)
            {
                foreach (CyCxUnsavedFile file in fakeUnsavedFilesForTesting)
                {
                    m_unsavedFilesData[file.Filename] = file;
                }
            }
        }

        /// <summary>The unsaved buffers must be handed to the cache before it is used.</summary>
        protected bool PrepareCacheForUse
        {
            get { return true; }
        }

        protected Dictionary<string, CyCxUnsavedFile> UnsavedFilesData
        {
            get { return m_unsavedFilesData; }
        }

        protected abstract CyRsltOrErr<T> _execute(CyClangWrapper wrapper);

        internal override void Execute(CyClangWrapper wrapper)
        {
            if (wrapper.IsRequestCanceled(this))
            {
                return;
            }
            CyRsltOrErr<T> result;
            try
            {
                result = _execute(wrapper);
            }
            catch (Exception e)
            {
                result = new CyRsltOrErr<T>(new CyErr(e, e.Message));
            }
            // A null result means the wrapper is shutting down; nobody waits for it.
            if (result != null && !wrapper.IsRequestCanceled(this))
            {
                CallbackInvoker(m_callback, result);
            }
        }

        /// <summary>Hands a result to a callback on the caller's synchronization context.</summary>
        protected void CallbackInvoker<U>(Action<U> callback, U value)
        {
            if (callback == null)
            {
                return;
            }
            if (m_context != null)
            {
                m_context.Post(delegate { callback(value); }, null);
            }
            else
            {
                callback(value);
            }
        }

        /// <summary>The parse of a file, or an error when clang could not parse it.</summary>
        protected static CyErr NoTranslationUnit(string file)
        {
            return new CyErr("The file '{0}' could not be parsed.", file);
        }
    }

    /// <summary>
    /// A request on the parse of a whole file: the file must be on disk, the unsaved buffers go to
    /// the cache first, and the work runs on the translation unit of the file's design context.
    /// </summary>
    abstract class CyClangFileRequest<T> : CyClangRequest<T>
    {
        protected readonly string File;

        protected CyClangFileRequest(CyClangRequestType type, CyDocumentManager mgr, string file,
            IEnumerable<CyCxUnsavedFile> fakeUnsavedFilesForTesting, SynchronizationContext context,
            Action<CyRsltOrErr<T>> callback)
            : base(type, mgr, fakeUnsavedFilesForTesting, context, callback)
        {
            File = file;
        }

        protected abstract CyRsltOrErr<T> _execute(CyClangWrapper wrapper, IDralaLixContext designContext, CyCxTranslationUnit tu);

        protected sealed override CyRsltOrErr<T> _execute(CyClangWrapper wrapper)
        {
            if (string.IsNullOrEmpty(File))
            {
                return new CyRsltOrErr<T>(new CyErr("The file must exist on disk to be semantically parsed."));
            }
            if (PrepareCacheForUse)
            {
                wrapper.Cache.PrepareCacheForUse(UnsavedFilesData);
            }
            IDralaLixContext designContext = wrapper.ContextProvider.GetDesignContext(File);
            using (CyCxTranslationUnit tu = wrapper.Cache.GetTranslationUnit(designContext))
            {
                if (tu == null)
                {
                    return new CyRsltOrErr<T>(NoTranslationUnit(File));
                }
                return _execute(wrapper, designContext, tu);
            }
        }
    }
}
