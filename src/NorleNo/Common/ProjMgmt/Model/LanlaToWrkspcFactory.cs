/*
 * Registers itself with the framework as the editor factory for .cywrk workspace files. Init must
 * run first: it creates the extension list and stores the framework that OpenFile uses. Opening a
 * file is delegated to the framework's default editor. A new file becomes a CyPrjMgmtWrkspc built
 * from the converted absolute path. Templates and find/replace are not supported. The handled
 * extensions can grow after Init, and subscribers are notified through ExtensionsHandledChanged.
 */
using System;
using System.Collections.Generic;
using System.Text;
using NorleNo.Framework;
using NorleNo.Common.Base;
using System.IO;
using System.Drawing;
using NorleNo.Framework.FindReplace;

namespace NorleNo.Common.ProjMgmt.Model
{
    /// <summary>
    /// CyPrjMgmtWrkspcFactory is in charge of creating IDocuments for .cywrk files. It is an ICyPlugin, because there should only be 
    /// one instance of it that lives inside our framework, but the actual CyWrkspc objects are CyDocuments.
    /// </summary>
    public class CyPrjMgmtWrkspcFactory : ICyPlugin, ICyEditorFactory, IDisposable
    {
        /// <summary>
        /// The same identifier goes into PluginInfo and, as a string, serves as the key for finding
        /// the instance in the app's DataRepository in GetAppPlugin.
        /// </summary>
        static Guid m_guid = new Guid("269E71CA-7C7A-4f82-9EA2-EA5950B69320");
        private const string m_name = "Workspace Factory";
        /// <summary>
        /// Guards only adding and removing ExtensionsHandledChanged subscribers. The extension list
        /// itself is not locked.
        /// </summary>
        private readonly object m_internalLock = new object();
        private CyPluginInfo m_info;
        /// <summary>
        /// Null until Init runs.
        /// </summary>
        private List<string> m_extensions;
        private WellaTo m_framework;

        public CyPrjMgmtWrkspcFactory() 
        { 
            // Plugin info combines the type, the guid, the assembly's version, the name and a
            // description that includes the Windows Forms product name.
            m_info = new CyPluginInfo(GetType(), m_guid, CyPluginInfo.GetAssemblyVersion(System.Reflection.Assembly.GetAssembly(GetType())),
                                        m_name, "Galdenia Semiconductor", String.Format("The Workspace Factory is used to retrieve instances of {0} workspaces.", 
                                                                                        System.Windows.Forms.Application.ProductName));
        }

        public CyPluginInfo PluginInfo
        {
            get
            {
                return m_info;
            }
        }

        /// <summary>
        /// Starts the extension list with .cywrk as its only entry, keeps the framework for
        /// OpenFile, then registers this factory with it.
        /// </summary>
        public void Init(WellaTo framework) 
        {
            m_extensions = new List<string>();
            m_extensions.Add(".cywrk");       
            m_framework = framework;
            m_framework.RegisterEditorFactory(this);
        }

        public void PostPluginsLoadedInit()
        {
        }

        public CyClosingResult Closing()
        {
            return CyClosingResult.CYCR_OK;
        }

        public void Closed() { }

        /// <summary>
        /// Returns null when there is no current app, when the guid key is missing, or when the
        /// stored object is not this type.
        /// </summary>
        public static CyPrjMgmtWrkspcFactory GetAppPlugin()
        {
            object retVal;
            CyApp app = CyApp.GetCurrentApp();
            if (app != null && app.DataRepository.TryGetValue(m_guid.ToString(), out retVal))
            {
                return retVal as CyPrjMgmtWrkspcFactory;
            }
            return null;
        }

        public bool SupportsFindReplace 
        { 
            get 
            {
                return false;
            }
        }

        public ICyFindReplaceDoc CreateFindReplaceProxyDoc(string canonicalFileName)
        {
            return null;
        }

        /// <summary>
        /// For OpenFileDialogs
        /// </summary>
        public string Filter
        {
            get
            {
                return "Workspace Files (*.cywrk)|*.cywrk";
            }
        }

        /// <summary>
        /// The factory does no parsing itself. Without a default editor it reports failure with an
        /// error and a null document.
        /// </summary>
        public bool OpenFile(string canonicalName, out ICyDocument document, out CyErr err)
        {
            if (m_framework.DefaultEditor != null)
            {
                return m_framework.DefaultEditor.OpenFile(canonicalName, out document, out err);
            }
            else
            {
                document = null;
                err = new CyErr("Default editor not found");
                return false;
            }
        }

        /// <summary>
        /// Only converts the canonical name and wraps it in a new workspace document. The filename
        /// argument is not used. A failed conversion returns null with the conversion's error in
        /// err.
        /// </summary>
        public ICyDocument NewFile(string filename, string canonicalName, out CyErr err)
        {
            err = CyErr.Ok;

            CyRsltOrErr<CyAbsPath> absPath = CyAbsPath.Convert(canonicalName);
            err = absPath.Error;
            if (err.IsNotOk)
            {
                return null;
            }

            return new CyPrjMgmtWrkspc(absPath.Value);
        }

        /// <summary>
        /// This will never be called; creating workspaces from templates is not supported
        /// </summary>
        public bool NewFileFromTemplate(string filename, string templateFile, out ICyDocument document, out CyErr err)
        {
            //this should never be called
            err = new CyErr("Should never be called. This class does not support creating new files from templates.");
            document = null;
            return false;
        }

        public string FileTypeHandled
        {
            get
            {
                return "Workspace";
            }
        }

        public IEnumerable<string> Extensions
        {
            get
            {
                return m_extensions;
            }
        }

        /// <summary>
        /// Backing delegate for the event below, whose accessors change subscriptions under
        /// m_internalLock.
        /// </summary>
        private event EventHandler m_extensionsHandledChanged;
        public event EventHandler ExtensionsHandledChanged
        {
            add
            {
                lock (m_internalLock)
                {
                    m_extensionsHandledChanged += value;
                }
            }
            remove
            {
                lock (m_internalLock)
                {
                    m_extensionsHandledChanged -= value;
                }
            }
        }

        /// <summary>
        /// Calls before Init are ignored because the list does not exist yet. The check is
        /// case-insensitive, so after Init adding ".CYWRK" changes nothing and raises no event. The
        /// event fires only when an entry is actually added.
        /// </summary>
        public void AddExtensionHandled(string extension)
        {
            if (m_extensions == null)
            {
                return;
            }

            if (!CyBasic.ListContainsStringCaseInsensitive(m_extensions, extension))
            {
                m_extensions.Add(extension);
                CyBasic.RaiseEvent(m_extensionsHandledChanged, this, EventArgs.Empty);
            }
        }

        public bool ProvidesDefaultFilter
        {
            get { return false; }
        }


        /// <summary>
        /// This class itself has nothing to release. The empty virtual overload is the hook for
        /// derived classes.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool wasUser)
        {
        }

        /// <summary>
        /// For example, "MyWs" with location "Work" gives "Work" combined with "MyWs.cywrk". A name
        /// that already ends in .cywrk gets the extension twice.
        /// </summary>
        public static string MakeWkspName(string wkspName, string location)
        {
            return Path.Combine(location, wkspName + ".cywrk");
        }

        /// <summary>
        /// Returns the workspace bitmap from the project-management resources.
        /// </summary>
        public static Bitmap GetWkspImage()
        {
            return CyPrjMgmtResource.workspace;
        }
    }
}
