/*
 * Carries documents to event handlers: CyDocumentEventArgs wraps one ICyDocument and reads its
 * names from it on every access, while CyMultiDocumentEventArgs holds a sequence of them.
 */
using NorleNo.Common.Base;
using System;
using System.Collections.Generic;

namespace NorleNo.Framework
{
    public class CyDocumentEventArgs : EventArgs
    {
        private readonly ICyDocument m_doc;

        public String CanonicalName
        {
            get { return m_doc.CanonicalName; }
        }

        public String FileName
        {
            // FileName gives the document's ShortName rather than its canonical name.
            get { return m_doc.ShortName; }
        }

        public ICyDocument Document
        {
            get { return m_doc; }
        }

        public CyDocumentEventArgs(ICyDocument doc)
        {
            m_doc = doc;
        }
    }

    public class CyMultiDocumentEventArgs : EventArgs
    {
        public readonly IEnumerable<ICyDocument> Documents;

        /// <summary>
        /// The sequence is stored as given, so a lazy one is enumerated again by every handler that
        /// reads it.
        /// </summary>
        public CyMultiDocumentEventArgs(IEnumerable<ICyDocument> docs)
        {
            Documents = docs;
        }
    }
}
