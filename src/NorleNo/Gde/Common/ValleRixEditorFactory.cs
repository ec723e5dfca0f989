/*
 * Serves as the base for editor factories: the constructor registers the subclass's mode with the
 * framework, binds Escape to the cancel command in that mode and asks for three toolbars to be
 * shown in it. Subclasses supply the mode, the extensions, the file type name and the actual
 * new-file and open-file logic, while this class builds the file dialog filter and forwards the
 * shorter overloads and interface members to them. A single static status bar panel that shows
 * pointer coordinates is shared by every instance.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;

using NorleNo.Framework;
using NorleNo.Common.Base;
using NorleNo.Common.Db.GarreTec;

using ActiproSoftware.UIStudio.Bar;

namespace NorleNo.Gde.Common
{
    public abstract class ValleRixEditorFactory : NorleNo.Framework.ICyEditorFactory
    {

        // Structural Ids:
        public static readonly CyCommandID CancelOperationId = CyCommandID.ObtainID(ValleRixResource.GdeCategory, ValleRixResource.CancelOperation);
        public static readonly CyCommandID MoveUpId = CyCommandID.ObtainID(ValleRixResource.GdeCategory, ValleRixResource.MoveUp);
        public static readonly CyCommandID MoveDownId = CyCommandID.ObtainID(ValleRixResource.GdeCategory, ValleRixResource.MoveDown);
        public static readonly CyCommandID MoveLeftId = CyCommandID.ObtainID(ValleRixResource.GdeCategory, ValleRixResource.MoveLeft);
        public static readonly CyCommandID MoveRightId = CyCommandID.ObtainID(ValleRixResource.GdeCategory, ValleRixResource.MoveRight);
        
        public static readonly CyCommandID zoomMenuId = CyCommandID.ObtainID(ValleRixResource.GdeViewCategory, ValleRixResource.Zoom);
        public static readonly CyCommandID DataSheetMenuId = CyCommandID.ObtainID(ValleRixResource.DataSheetCategory, ValleRixResource.DataSheet);

        /// <summary>
        /// Guards adding and removing ExtensionsHandledChanged handlers and is also passed to
        /// RaiseEvent when the event fires.
        /// </summary>
        protected readonly object m_lock = new object();
        private WellaTo m_framework;
        #region status bar panels
        /// <summary>
        /// Static, so every factory and editor writes to this one panel.
        /// </summary>
        private static StatusBarLabelPanel m_coordinatesPanel = new StatusBarLabelPanel();

        private static List<StatusBarPanel> m_panels = new List<StatusBarPanel>();
        #endregion

        /// <summary>
        /// Mode is read here, inside the base constructor, so a subclass's Mode must not depend on
        /// fields its own constructor sets.
        /// </summary>
        public ValleRixEditorFactory(WellaTo framework)
        {
            m_framework = framework;
            m_framework.RegisterNewMode(Mode);

            ValleRixPlugin gdePlugin = ValleRixPlugin.GetAppPlugin();

            CyButtonCommand cancelCommand = CyButtonCommand.Obtain(m_framework, CancelOperationId, ValleRixResource.CancelOperation);
            cancelCommand.CanCustomizeCreate = false;
            // Escape with no modifier runs the cancel command, and only while this factory's mode
            // is active.
            cancelCommand.KeyboardShortcuts.Add(new BarKeyboardShortcut(this.Mode, System.Windows.Forms.Keys.None, System.Windows.Forms.Keys.Escape));
            this.m_framework.RequestVisible(this.Mode, new CyDockableToolBar[] { gdePlugin.FormattingToolbar });
            this.m_framework.RequestVisible(this.Mode, new CyDockableToolBar[] { this.Framework.ViewToolbar });
            this.m_framework.RequestVisible(this.Mode, new CyDockableToolBar[] { gdePlugin.ShapeFormattingToolbar });
        }

        protected WellaTo Framework
        {
            get { return m_framework; }
        }

        /// <summary>
        /// Runs once per process, so the coordinates panel is added to the list exactly once.
        /// </summary>
        static ValleRixEditorFactory()
        {
            m_coordinatesPanel.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Contents;
            m_panels.Add(m_coordinatesPanel);
        }

        public static CySheet CreateSheet(CySheetMgr mgr, string sheetName)
        {
            return CySheet.CreateSheet(mgr, sheetName);
        }

        public static System.Drawing.Point Coordinates
        {
            set
            {
                // Point.ToString gives text such as "{X=3,Y=4}", and the trailing spaces add width
                // because the panel sizes to its contents.
                m_coordinatesPanel.Text = value.ToString() + "             ";
            }
        }

        public static void ClearCoordinates()
        {
            m_coordinatesPanel.Text = string.Empty;
        }

        public static IEnumerable<StatusBarPanel> StatusPanels
        {
            get
            {
                // Returns the shared list itself rather than a copy.
                return m_panels;
            }
        }

        private event EventHandler m_extensionsHandledChanged;
        /// <summary>
        /// Explicit accessors so that subscribing and unsubscribing take m_lock.
        /// </summary>
        public event EventHandler ExtensionsHandledChanged
        {
            add
            {
                lock (m_lock)
                {
                    m_extensionsHandledChanged += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_extensionsHandledChanged -= value;
                }
            }
        }

        protected virtual void OnExtensionsHandledChanged(EventArgs e)
        {
            NorleNo.Common.Base.CyBasic.RaiseEvent(m_extensionsHandledChanged, this, e, m_lock);
        }

        public CyBuildType GetBuildType(string filename)
        {
            // Returns NONE for any filename.
            return CyBuildTypeMgr.NONE;
        }

        /// <summary>Gets whether documents of this kind take part in Find and Replace; false unless overridden.</summary>
        protected virtual bool SupportsFindReplace
        {
            get { return false; }
        }

        /// <summary>Makes the document that Find and Replace searches for a file that is not open; none unless overridden.</summary>
        protected virtual NorleNo.Framework.FindReplace.ICyFindReplaceDoc CreateFindReplaceProxyDoc(string canonicalFileName)
        {
            return null;
        }

        /// <summary>
        /// Explicit interface members forward to the protected virtuals, so subclasses override
        /// only the protected ones.
        /// </summary>
        bool NorleNo.Framework.ICyEditorFactory.SupportsFindReplace { get { return SupportsFindReplace; } }

        NorleNo.Framework.FindReplace.ICyFindReplaceDoc NorleNo.Framework.ICyEditorFactory.CreateFindReplaceProxyDoc(string canonicalFileName)
        {
            return CreateFindReplaceProxyDoc(canonicalFileName);
        }

        string NorleNo.Framework.ICyEditorFactory.FileTypeHandled { get { return FileTypeHandled; } }

        IEnumerable<string> NorleNo.Framework.ICyEditorFactory.Extensions { get { return Extensions; } }

        /// <summary>
        /// Builds a dialog filter from Extensions; the default filter is turned off through
        /// ProvidesDefaultFilter.
        /// </summary>
        public virtual string Filter
        {
            get
            {
                string extensions = string.Empty;
                foreach (string extension in this.Extensions)
                {
                    extensions += "*" + extension + ";";
                }
                // Drops the trailing ';'. With FileTypeHandled "Drawing" and extensions ".abc" and
                // ".def", the text is "*.abc;*.def;", which trims to "Drawings
                // (*.abc;*.def)|*.abc;*.def". If Extensions is empty, Substring(0, -1) throws
                // ArgumentOutOfRangeException.
                extensions = extensions.Substring(0, extensions.Length - 1);
                return this.FileTypeHandled + "s (" + extensions + ")|" + extensions;
            }
        }

        public virtual bool OpenFile(string pathname, out NorleNo.Common.Base.ICyDocument document, out NorleNo.Common.Base.CyErr err)
        {
            // Passes -1 for both x and y to the abstract overload.
            return OpenFile(pathname, -1, -1, out document, out err);
        }

        public bool NewFileFromTemplate(string filename, string templateFile, out NorleNo.Common.Base.ICyDocument document, out NorleNo.Common.Base.CyErr err)
        {
            // Always fails with an error and a null document.
            err = new CyErr("Should never be called. This class does not support creating new files from templates.");
            document = null;
            return false;
        }

        public abstract ICyDocument NewFile(string filename, string canonicalName, out CyErr err);

        public bool ProvidesDefaultFilter
        {
            get { return false; }
        }

        /// <summary>
        /// Receives x and y, which are -1 when the caller used the two-argument overload.
        /// </summary>
        public abstract bool OpenFile(string filename, int x, int y, out ICyDocument document, out NorleNo.Common.Base.CyErr err);

        protected abstract string Mode { get; }
        protected abstract System.Collections.Generic.ICollection<string> Extensions { get; }
        /// <summary>
        /// Also used as the start of the filter description, with "s" appended.
        /// </summary>
        protected abstract string FileTypeHandled { get; }
        /// <summary>
        /// Standard dispose pattern: the finalizer is suppressed once disposal is done here.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }
        /// <summary>
        /// wasUser is true from Dispose() and false from the finalizer; the base class has nothing
        /// to release.
        /// </summary>
        protected virtual void Dispose(bool wasUser)
        {
        }
        ~ValleRixEditorFactory()
        {
            this.Dispose(false);
        }
    }
}
