using System;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// Cache of the documents of one kind read from files, and of their headers. A shared model
    /// is the cached copy, read again when its file changes; an unshared model is a private
    /// copy of it.
    /// </summary>
    public abstract class CyFileSystemCache<TModel, THeader>
        where TModel : CySsModel
        where THeader : CySsModelHeader
    {
        private static readonly object s_fileSystemLock = new object();

        private readonly CySsModelCache<TModel> m_models = new CySsModelCache<TModel>(s_fileSystemLock);
        private readonly CySsModelHeaderCache<THeader> m_headers = new CySsModelHeaderCache<THeader>(s_fileSystemLock);

        /// <summary>
        /// Whether entries are flushed on refresh notices rather than on file time stamps only.
        /// </summary>
        protected abstract bool RequiresRfrMgrBasedFlush { get; }

        public CyRsltOrErr<TModel> AcquireSharedModel(string canonicalFileName)
        {
            return m_models.GetItem(canonicalFileName, false);
        }

        public CyRsltOrErr<TModel> AcquireUnsharedModel(string canonicalFileName)
        {
            return m_models.GetItem(canonicalFileName, true);
        }

        /// <summary>
        /// A private copy read with the loader given (for example for elaboration).
        /// </summary>
        public CyRsltOrErr<TModel> AcquireCustomUnsharedModel(string canonicalFileName, ICySsModelLoader loader)
        {
            return m_models.CustomLoadItem(loader, canonicalFileName);
        }

        public CyRsltOrErr<THeader> AcquireSharedHeader(string canonicalFileName)
        {
            return m_headers.GetItem(canonicalFileName, false);
        }

        public void FlushEntries()
        {
            m_models.FlushEntries();
            m_headers.FlushEntries();
        }

        public void FlushEntries(ICyComponentManager project)
        {
            m_models.FlushEntries(project);
            m_headers.FlushEntries(project);
        }

        public void FlushEntries(string compName)
        {
            m_models.FlushEntries(compName);
        }
    }
}
