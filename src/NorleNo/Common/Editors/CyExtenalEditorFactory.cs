/*
 * Opens documentation files outside the built-in editors: PDFs go to the framework's datasheet
 * viewer, and other files go to the operating system's associated application. The extensions it
 * claims come from the comma-separated ExternalFileExtns_v2 setting. The constructor subscribes to
 * the settings' PropertyChanged so that a change to that setting raises ExtensionsHandledChanged,
 * and Dispose(true) removes that subscription. It never creates files and offers no find/replace
 * support.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.IO;

using NorleNo.Common.Base;
using NorleNo.Framework;
using NorleNo.Framework.FindReplace;
using NorleNo.Common.ProjMgmt.Library;


namespace NorleNo.Common.Editors
{
    public class CyExtenalEditorFactory : ICyEditorFactory, IDisposable
    {
        private WellaTo m_framework;

        public CyExtenalEditorFactory(WellaTo framework)
        {
            m_framework = framework;
            // Through this handler the settings object holds a reference to the factory; only
            // Dispose(true) unsubscribes it.
            CyApp.AquireSettings<Framework.Properties.CyDocumentManagerSettings>().PropertyChanged += Default_PropertyChanged;
        }

        void Default_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change to the extension list matters; changes to any other setting are
            // ignored.
            if (e.PropertyName == "ExternalFileExtns_v2")
                OnExtensionsHandledChanged(EventArgs.Empty);
        }

        public bool SupportsFindReplace
        {
            get { return false; }
        }

        public ICyFindReplaceDoc CreateFindReplaceProxyDoc(string canonicalFileName)
        {
            return null;
        }

        public string Filter
        {
            get
            {
                // Filter lists the repository's documentation extensions, which is a different
                // source from the configured list returned by Extensions.
                string[] extensions = CyComponentRepTypeInfo.GetFileExtensions(CyComponentRepTypeEnums.DOCUMENTATION);

                return CyFileEditorFactoryPlugin.CreateFilter("Supported Documentation Files", extensions);
            }
        }

        public bool OpenFile( string canonicalName, out ICyDocument document, out CyErr err )
        {
            document = null;

            // For example, "manual.pdf" goes to OpenDataSheet with an empty second argument, while
            // "notes.txt" goes to the shell.
            if (CyBasic.StringEqual(Path.GetExtension(canonicalName), ".pdf"))
            {
                err = m_framework.DocumentManager.OpenDataSheet(canonicalName, string.Empty);
            }
            else
            {
                err = CyWinShell.OpenFileInExternalApp(canonicalName, null, 0, false);
            }

            // document stays null in both branches, so success is reported only through err.IsOk.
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
            err = new CyErr("Should never be called. External Editor only opens existing files. It doesn't create new ones");
            return null;
        }

        public string FileTypeHandled
        {
            get { return "Documents"; }
        }

        public IEnumerable<string> Extensions
        {
            get
            {
                string externalFileExtns = CyApp.AquireSettings<Framework.Properties.CyDocumentManagerSettings>().ExternalFileExtns_v2;

                // Entries are kept exactly as written, so a setting of ".a, .b" yields ".a" and "
                // .b" with its leading space.
                return externalFileExtns.Split(',');
            }
        }

        public event EventHandler ExtensionsHandledChanged;
        protected virtual void OnExtensionsHandledChanged(EventArgs e)
        {
            CyBasic.RaiseEvent(ExtensionsHandledChanged, this, e);
        }
        public bool ProvidesDefaultFilter
        {
            get { return false; }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool wasUser)
        {
            // The finalizer passes false, so only an explicit Dispose call detaches the handler
            // from the settings object.
            if (wasUser)
                CyApp.AquireSettings<Framework.Properties.CyDocumentManagerSettings>().PropertyChanged -= Default_PropertyChanged;
        }

        ~CyExtenalEditorFactory()
        {
            Dispose(false);
        }
    }
}
