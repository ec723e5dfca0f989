/*
 * Sends files to an outside application through the shell instead of opening an in-app editor, so
 * no document object is ever produced and creating files is refused with an error. The extensions
 * it claims come from a comma-separated document-manager setting. The constructor subscribes to
 * that settings object, and a change to the extension-list property raises
 * ExtensionsHandledChanged so listeners can reread Extensions. Dispose removes the subscription
 * again.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Library;
using NorleNo.Framework;

namespace NorleNo.Common
{
    public class CyExtenalEditorFactory : ICyEditorFactory, IDisposable
    {
        private WellaTo m_framework;
        /// <summary>
        /// Lock object handed to CyBasic.RaiseEvent when ExtensionsHandledChanged is raised.
        /// </summary>
        private object m_lock = new object();

        public CyExtenalEditorFactory(WellaTo framework)
        {
            m_framework = framework;
            // This subscription on the shared settings object lasts until Dispose(true) removes
            // it, so the factory goes on getting change notices until it is disposed.
            NorleNo.Common.Base.CyApp.AquireSettings<Framework.Properties.CyDocumentManagerSettings>().PropertyChanged +=
                Default_PropertyChanged;
        }

        private void Default_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only a change to the extension list matters here, and every other settings property
            // change is ignored.
            if (e.PropertyName == "ExternalFileExtns_v2")
            {
                OnExtensionsHandledChanged(EventArgs.Empty);
            }
        }

        #region ICyEditorFactory Members

        public bool SupportsFindReplace
        {
            get { return false; }
        }

        public ICyFindReplaceDoc CreateFindReplaceDoc(string pathName)
        {
            return null;
        }

        public string Filter
        {
            get
            {
                // The filter is built from the documentation block type's extensions, not from the
                // setting that Extensions reads.
                var extns = CyBlockRepTypeInfo.GetExtns(CyBlockRepTypeEnum.DOCUMENTATION);
                string filter = CyFileEditorFactoryPlugin.CreateFilter("Supported Documentation Files", extns);
                return filter;
            }
        }

        public bool OpenFile(string pathname, out ICyDocument document, out CyErr err)
        {
            return OpenFile(pathname, -1, -1, out document, out err);
        }

        /// <summary>
        /// x and y are not used. The shell opens the file, so document stays null and the result is
        /// simply whether the shell call returned an OK error.
        /// </summary>
        public bool OpenFile(string filename, int x, int y, out ICyDocument document, out CyErr err)
        {
            document = null;
            err = CyWinShell.OpenFileInExternalApp(filename);
            return err.IsOk;
        }

        public bool NewFileFromTemplate(string filename, string templateFile, out ICyDocument document, out CyErr err)
        {
            err = new CyErr("Should never be called. This class does not support creating new files from templates.");
            document = null;
            return false;
        }

        public ICyDocument NewFile(string filename, string canonicalName, out CyErr err)
        {
            err =
                new CyErr(
                    "Should never be called. Extenal Editor only opens exsiting files. It doesn't create new ones");
            return null;
        }

        public string FileTypeHandled
        {
            get { return "Documents"; }
        }

        public ICollection<string> Extensions
        {
            get
            {
                var extns = CyApp.AquireSettings<Framework.Properties.CyDocumentManagerSettings>().ExternalFileExtns_v2;
                // For example, "pdf,docx" gives "pdf" and "docx". Entries are not trimmed, and an
                // empty setting gives one empty string.
                var extList = extns.Split(new char[] { ',' });
                return extList;
            }
        }

        public event EventHandler ExtensionsHandledChanged;

        protected virtual void OnExtensionsHandledChanged(EventArgs e)
        {
            CyBasic.RaiseEvent(ExtensionsHandledChanged, this, e, m_lock);
        }

        public CyBuildType GetBuildType(string filename)
        {
            return CyBuildTypeMgr.NONE;
        }

        public bool ProvidesDefaultFilter
        {
            get { return false; }
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool wasUser)
        {
            // Only explicit disposal detaches the handler, and the finalizer path does nothing.
            if (wasUser)
            {
                NorleNo.Common.Base.CyApp.AquireSettings<Framework.Properties.CyDocumentManagerSettings>().
                    PropertyChanged -=
                    Default_PropertyChanged;
            }
        }

        ~CyExtenalEditorFactory()
        {
            Dispose(false);
        }

        #endregion
    }
}
