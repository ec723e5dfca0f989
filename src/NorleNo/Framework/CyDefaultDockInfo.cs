using ActiproSoftware.UIStudio.Dock;
using System.Drawing;

namespace NorleNo.Framework
{
    ///<summary>
    ///This class is used to store the dock operation for a dockable tool window
    ///for the purposes of display at the first load of an application. The main
    ///purpose of this class is to store dock operations to display an app 
    ///the way it is desired when the app is not loaded with an xml layout.
    ///</summary>
    public class CyDefaultDockInfo
    {
        /// <summary>
        /// A shared instance: changes made through Default are seen by every caller that uses it.
        /// </summary>
        private static CyDefaultDockInfo m_default = new CyDefaultDockInfo();
        private IDockObject m_targetDockObject;
        private DockOperationType m_dockOperationtype;
        private ToolWindowState m_state;
        private Size m_dockedSize;
        private Size m_floatingSize;
        private Point m_floatingLocation;

        /// <summary>
        /// With no target, docks at the top and starts hidden.
        /// </summary>
        public CyDefaultDockInfo()
            : this(null, DockOperationType.DockTop)
        {
            m_state = ToolWindowState.Hide;
        }

        public CyDefaultDockInfo(ToolWindowState state) 
            : this()
        {
            m_state = state;
        }

        public CyDefaultDockInfo(IDockObject targetDockObject, DockOperationType dockOperationType)
        {
            m_targetDockObject = targetDockObject;
            m_dockOperationtype = dockOperationType;
            m_state = ToolWindowState.Default;

            // -1 by -1 means no size was chosen; an empty floating location likewise means none
            // was set.
            m_dockedSize = new Size(-1, -1);
            m_floatingSize = new Size(-1, -1);
            m_floatingLocation = Point.Empty;
        }

        public static CyDefaultDockInfo Default
        {
            get { return m_default; }
        }

        public IDockObject DockObject
        {
            get { return m_targetDockObject; }
            set { m_targetDockObject = value; }
        }

        public DockOperationType DockOperationType
        {
            get { return m_dockOperationtype; }
            set { m_dockOperationtype = value; }
        }

        public ToolWindowState State
        {
            get { return m_state; }
            set { m_state = value; }
        }

        public Size DockedSize
        {
            get { return m_dockedSize; }
            set { m_dockedSize = value; }
        }

        public Size FloatingSize
        {
            get { return m_floatingSize; }
            set { m_floatingSize = value; }
        }

        public Point FloatingLocation
        {
            get { return m_floatingLocation; }
            set { m_floatingLocation = value; }
        }
    }
}
