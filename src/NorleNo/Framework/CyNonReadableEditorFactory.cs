#region Using directives

using System;
using NorleNo.Common.Base;
using NorleNo.Framework.FindReplace;
using System.Collections.Generic;

#endregion

namespace NorleNo.Framework
{
    public class CyNonReadableEditorFactory : ICyEditorFactory
    {
        public CyNonReadableEditorFactory(string fileTypeHandled, IEnumerable<string> extensions)
        {
            FileTypeHandled = fileTypeHandled;
            Extensions = extensions;
        }

        #region ICyEditorFactory Members

        public string FileTypeHandled
        {
            get;
            private set;
        }

        public IEnumerable<string> Extensions
        {
            get;
            private set;
        }

        public event EventHandler ExtensionsHandledChanged
        {
            add {}
            remove { }
        }

        public bool ProvidesDefaultFilter
        {
            get { return true; }
        }

        #region Find/Replace

        public bool SupportsFindReplace
        {
            get { return false; }
        }

        public ICyFindReplaceDoc CreateFindReplaceProxyDoc(string canonicalFileName)
        {
            return null;
        }

        #endregion

        public string Filter
        {
            get
            {
                string exts = string.Empty;

                foreach (string ext in Extensions)
                {
                    exts += "*" + ext + ";";
                }

                exts = exts.Substring(0, exts.Length - 1);
                
                return FileTypeHandled + " (" + exts + ")|" + exts;
            }
        }

        public bool OpenFile(string canonicalName, out ICyDocument document, out CyErr err)
        {
            err = CyErr.Ok;

            document = new CyNonReadablelDocument(canonicalName);

            return true;
        }

        public bool NewFileFromTemplate(string filename, string templateFile, out ICyDocument document, out CyErr err)
        {
            err = CyErr.Ok;

            // If we are not given a template, use a blank file.
            if (string.IsNullOrEmpty(templateFile))
            {
                using (System.IO.File.Create(filename))
                {
                }
            }
            else
            {
                err = CyFile.Copy(templateFile, filename);
                if (!CyErr.Ok.Equals(err))
                {
                    document = null;
                    return false;
                }
            }

            document = new CyNonReadablelDocument(filename);

            return true;
        }

        public ICyDocument NewFile(string filename, string canonicalName, out CyErr err)
        {
            ICyDocument document;

            NewFileFromTemplate(canonicalName, string.Empty, out document, out err);

            return document;
        }

        #endregion
        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        ~CyNonReadableEditorFactory()
        {
            Dispose(false);
        }

        #endregion
    }
}
