/*
 * Carries the document that was opened to event handlers; the constructor stores the reference and
 * Document exposes it read-only.
 */
using System;
using NorleNo.Common.Base;

namespace NorleNo.Common.ProjMgmt.GUI {
    public class CyDocumentOpenedEventArgs : EventArgs {
        private ICyDocument m_document;

        public ICyDocument Document {
            get {
                return m_document;
            }
        }

        public CyDocumentOpenedEventArgs(ICyDocument document) {
            m_document = document;
        }
    }
}
