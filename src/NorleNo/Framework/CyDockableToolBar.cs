/*
 * Defines a toolbar that records its own default dock position, row and column when it is created,
 * so ResetLayout can put it back there later. A static counter gives each new toolbar the next
 * column number, which keeps toolbars in the order they were created on their row. Reset is
 * wrapped so that the Reseting and Reseted events fire on either side of the base reset.
 */
using System;
using ActiproSoftware.UIStudio.Bar;
using System.Diagnostics;
using NorleNo.Common.Base;

namespace NorleNo.Framework
{
    /// <summary>
    /// Shows the toolbar's id and link count in the debugger.
    /// </summary>
    [DebuggerDisplay("m_id={m_id} *linkCount={CommandLinks.Count}")]
    public class CyDockableToolBar : DockableToolBar
    {
        ///<summary>
        /// Even though we don't have an exact count of how many docked toolbars we will have
        /// we attempt to predict how many we will have. If more CyDockableToolBars are created
        /// than in INITIAL_COUNT our ordering will be ruined.
        ///</summary>
        private const int INITIAL_COUNT = -1000;
        /// <summary>
        /// Shared by all instances and advanced once per constructed toolbar. For example, the
        /// first toolbar gets column -1000 and the second -999.
        /// </summary>
        private static int m_dockedColumnCount = INITIAL_COUNT;

        /// <summary>
        /// Starts numbering again from INITIAL_COUNT for toolbars created after this call.
        /// </summary>
        internal static void pvt_resetCount()
        {
            m_dockedColumnCount = INITIAL_COUNT;
        }

        //save the default postion for the reset method
        private DockableToolBarPosition m_defaultPosition = DockableToolBarPosition.Top;
        private readonly object m_lock = new object();
        private CyUniqueID m_id;
        /// <summary>
        /// X holds the default column and Y the default row; the Reset* overrides and ResetLayout
        /// read it.
        /// </summary>
        private System.Drawing.Point m_defaultLocation;
        private bool m_restOnLoad;

        public DockableToolBarPosition DefaultPostion
        {
            get { return m_defaultPosition; }
            set { m_defaultPosition = value; }
        }

        public bool ResetCommandLinksOnLoad
        {
            get { return m_restOnLoad; }
            set { m_restOnLoad = value;  }
        }

        public int DefaultRow
        {
            get { return m_defaultLocation.Y; }
        }

        public int DefaultColumn
        {
            get { return m_defaultLocation.X; }
        }

        public CyUniqueID UniqueID
        {
            get { return m_id; }
        }

        /// <summary>
        /// Toolbars docked without a row go to row 2.
        /// </summary>
        public CyDockableToolBar(WellaTo framework, CyUniqueID id)
            : this(framework, id, 2)
        {}

        public CyDockableToolBar(WellaTo framework, CyUniqueID id, int defaultDockedRow)
            : base(id.Id)
        {
            // The counter is read and then advanced before the checks run, so a toolbar that fails
            // an assert still uses up a column number.
            int col = m_dockedColumnCount ++;
            Trace.Assert(!framework.ToolBars.Contains(id.Id), "Cannot create CyDockableToolBar. A CyDockableToolBar with the key " + 
                id.ToString() + " has already been registered with the framework.");
            Trace.Assert(defaultDockedRow > 0, "Row must be greater that 0. (Main menu is docked on row 0.)");

            m_restOnLoad = false;
            m_defaultLocation = new System.Drawing.Point(col, defaultDockedRow);
            // The current docked row and column start at the defaults, so the first layout matches
            // what ResetLayout later restores.
            DockedRow = defaultDockedRow;
            DockedColumn = col;

            m_id = id;
            Text = id.DisplayText;
            // Adding the toolbar here is what makes the uniqueness assert catch a second toolbar
            // with the same id.
            framework.ToolBars.Add(this);
        }

        public void ResetLayout()
    	{
            // Reset runs first, raising Reseting and Reseted, and then the toolbar is made active
            // and placed. A Float default undocks it; any other position docks it at the stored
            // row and column.
            Reset();
            Active = true;

            if (DefaultPostion == DockableToolBarPosition.Float)
            {
                Undock();
            }
            else
            {
                DockTo(DefaultPostion, m_defaultLocation.Y, m_defaultLocation.X, RequiresFullRow);
            }

            AutoShowForMode = true;
    	}

        /// <summary>
        /// These overrides make the base reset return the position, column and row to the
        /// creation-time defaults.
        /// </summary>
        public override void ResetPosition()
        {
            Position = DefaultPostion;
        }

        public override void ResetDockedColumn()
        {
            DockedColumn = m_defaultLocation.X;
        }

        public override void ResetDockedRow()
        {
            DockedRow = m_defaultLocation.Y;
        }

        private event EventHandler m_reseting;
        private event EventHandler m_reseted;

        /// <summary>
        /// The add and remove accessors for both events take m_lock while the subscriber lists
        /// change.
        /// </summary>
        public event EventHandler Reseting
        {
            add
            {
                lock (m_lock)
                {
                    m_reseting += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_reseting -= value;
                }
            }
        }

        public event EventHandler Reseted
        {
            add
            {
                lock (m_lock)
                {
                    m_reseted += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_reseted -= value;
                }
            }
        }

        /// <summary>
        /// Subscribers to Reseting run before any base state is reset, and subscribers to Reseted
        /// run after it.
        /// </summary>
        public override void Reset()
        {
            OnReseting(EventArgs.Empty);

            base.Reset();
            
            OnReseted(EventArgs.Empty);
        }

        protected virtual void OnReseting(EventArgs e)
        {
            CyBasic.RaiseEvent(m_reseting, this, e);
        }

        protected virtual void OnReseted(EventArgs e)
        {
            CyBasic.RaiseEvent(m_reseted, this, e);
        }
    }
}
