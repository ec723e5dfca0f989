/*
 * Wraps one open document for automation clients, keeping only its canonical name rather than a
 * reference to the document. Each operation resolves the live document again through the
 * framework's document manager and throws if that document is no longer open. Save, SaveAs,
 * Activate, Close and CopyFullPathToClipboard run inside SafeCall, so such failures come back as a
 * CyAutoErr. SaveAs refreshes the stored name so that later lookups find the document under its
 * new name. Equality and hashing compare the underlying documents, and the Is/As properties report
 * which automation interfaces the runtime subclass implements.
 */
namespace NorleNo.Framework
{
    using NorleNo.JalneMex;
    using NorleNo.Common.Base;
    using System.Windows.Forms;
    using System;
    using System.Text;

    public class CyAutoFwkDoc : CyAutoFwkBase, ICyAutoFwkDoc
    {
        #region Constructors
        public CyAutoFwkDoc(WellaTo fwk, ICyDocument doc)
            : base(fwk)
        {
            // Storing the name instead of the document lets every later call find out whether the
            // document has been closed.
            m_docName = doc.CanonicalName;
        }
        #endregion

        #region Implementation
        private string m_docName;

        /// <summary>
        /// Returns the managed document that this object represents.
        /// </summary>
        public ICyDocument GetDocument()
        {
            WellaTo fwk = GetFramework();
            // A null lookup means no open document has this name, and that case is turned into an
            // exception.
            ICyDocument doc = fwk.DocumentManager.FindOpenDocumentByCanonicalName(m_docName);
            if (doc == null)
            {
                throw new Exception(String.Format("The document is not open in PrivoNo Creator: '{0}'", m_docName));
            }
            return doc;
        }

        public virtual CyAutoErr Print(CyAutoFwkDocPrintInfo info)
        {
            // Printing is refused by default with an error result rather than an exception.
            // Subclasses that can print override this method.
            return new CyAutoErr("This document type does not support printing");
        }

        #endregion
        #region Overrides
        public override int GetHashCode()
        {
            // This calls GetDocument outside SafeCall, so it throws when the document is closed.
            // Two wrappers for the same open document hash alike.
            return GetDocument().GetHashCode();
        }

        public override bool Equals(object obj)
        {
            // Check if the object being compared is of the same type and that the doc from each one is equal
            if (!GetType().IsInstanceOfType(obj))
            {
                return false;
            }

            ICyDocument doc = GetDocument();
            ICyDocument otherDoc = ((CyAutoFwkDoc)obj).GetDocument();

            return doc.Equals(otherDoc);
        }

        public static bool operator ==(CyAutoFwkDoc a, CyAutoFwkDoc b)
        {
            // If both are null, or both are same instance, return true.
            if (System.Object.ReferenceEquals(a, null))
            {
                if (System.Object.ReferenceEquals(b, null))
                    return true;

                return false;
            }

            // A is non-null here, and Equals returns false when b is null.
            return a.Equals(b);
        }

        public static bool operator !=(CyAutoFwkDoc a, CyAutoFwkDoc b)
        {
            // If both are null, return false.
            if (System.Object.ReferenceEquals(a, null))
            {
                if (System.Object.ReferenceEquals(b, null))
                    return false;

                return true;
            }

            // This negates the Equals result, so the != operator stays consistent with the ==
            // operator.
            return !a.Equals(b);
        }
        #endregion

        public string FileName
        {
            get { return m_docName; }
        }

        public virtual Encoding FileEncoding
        {
            // The base class reports the platform default encoding. Subclasses may override it.
            get { return Encoding.Default; }
        }

        public CyAutoErr Save()
        {
            // An empty name is rejected with an error before any document lookup is attempted.
            if (String.IsNullOrEmpty(FileName))
            {
                return new CyAutoErr("Unable to save documents that do not have a filename. Use SaveAs instead.");
            }

            return SafeCall(() =>
                {
                    ICyDocument doc = GetDocument();
                    doc.Save();
                    return CyAutoErr.Ok;
                });
        }

        public CyAutoErr SaveAs(string fileName)
        {
            CyAutoFwkSaveAsInfo info = new CyAutoFwkSaveAsInfo { FileName = fileName };
            return SaveAs(info);
        }

        public CyAutoErr SaveAs(CyAutoFwkSaveAsInfo info)
        {
            return SafeCall(() =>
                {
                    ICyDocument doc = GetDocument();
                    CyAutoErr err = doc.SaveAs(info);
                    // The name is refreshed even when err reports a failure, so the wrapper always
                    // follows the document's current canonical name.
                    m_docName = doc.CanonicalName;
                    return err;
                });
        }

        public CyAutoErr Activate()
        {
            return SafeCall(() =>
                {
                    ICyDocument doc = GetDocument();
                    doc.ShowDoc(true);
                    return CyAutoErr.Ok;
                });
        }

        public CyAutoErr Close()
        {
            return SafeCall(() =>
                {
                    WellaTo fwk = GetFramework();
                    ICyDocument doc = GetDocument();
                    // The document is closed through the framework's manager as a one-element
                    // batch.
                    fwk.DocumentManager.Close(new ICyLoadedFile[] { doc });
                    return CyAutoErr.Ok;
                });
        }

        CyAutoErr ICyAutoFwkDoc.Print(CyAutoFwkDocPrintInfo info)
        {
            // The explicit interface member forwards to the virtual Print, so overrides also apply
            // to calls made through the interface.
            return Print(info);
        }

        public CyAutoErr CopyFullPathToClipboard()
        {
            return SafeCall(() =>
                {
                    CyAutoErr err = CyAutoErr.Ok;
                    ICyDocument doc = GetDocument();

                    // Only CyDocumentWindow documents can copy their path. Any other document type
                    // gets an error result that names its ShortName.
                    CyDocumentWindow csDoc = doc as CyDocumentWindow;
                    if (csDoc != null)
                    {
                        csDoc.DoCopyPath();

                    }
                    else
                    {
                        err = new CyAutoErr(
                            "Document: " + doc.ShortName + " does not support copy.");
                    }
                    return err;
                });

        }

        public bool IsTextDocument
        {
            // Each As property returns null exactly when its matching Is property is false.
            get { return this is ICyAutoFwkTextDoc; }
        }

        public ICyAutoFwkTextDoc AsTextDocument
        {
            get { return this as ICyAutoFwkTextDoc; }
        }

        public bool IsSchematicDocument
        {
            get { return this is ICyAutoGdeSchematicDoc; }
        }

        public ICyAutoGdeSchematicDoc AsSchematicDocument
        {
            get { return this as ICyAutoGdeSchematicDoc; }
        }

        public bool IsSchematicMacroDocument
        {
            get { return this is ICyAutoGdeSchematicMacroDoc; }
        }

        public ICyAutoGdeSchematicMacroDoc AsSchematicMacroDocument
        {
            get { return this as ICyAutoGdeSchematicMacroDoc; }
        }

        public bool IsSymbolDocument
        {
            get { return this is ICyAutoGdeSymbolDoc; }
        }

        public ICyAutoGdeSymbolDoc AsSymbolDocument
        {
            get { return this as ICyAutoGdeSymbolDoc; }
        }

        public bool IsDwrDocument
        {
            get { return this is ICyAutoDwrDoc; }
        }

        public ICyAutoDwrDoc AsDwrDocument
        {
            get { return this as ICyAutoDwrDoc; }
        }
    }
}
