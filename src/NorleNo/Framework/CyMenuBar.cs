using System;
using ActiproSoftware.UIStudio.Bar;
using NorleNo.Common.Base;

namespace NorleNo.Framework
{
    /// <summary>
    /// Menu bar that raises events around Reset, and always resets its dock row and column to 0.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("Key={Key}")]
    public class CyMenuBar : MenuBar
    {
        private readonly object m_lock = new object();
        private event EventHandler m_reseting;
        private event EventHandler m_reseted;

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

        public CyMenuBar(string key) : base(key)
        {
            DockedRow = 0;
            DockedColumn = 0;
        }

        /// <summary>
        /// Reseting is raised before the base reset and Reseted after it, so handlers can save
        /// state and then restore it.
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

        /// <summary>
        /// Resets go to 0, the same position set in the constructor.
        /// </summary>
        public override void ResetDockedColumn()
        {
            base.DockedColumn = 0;
        }

        public override void ResetDockedRow()
        {
            base.DockedRow = 0;
        }

        /// <summary>
        /// Resets the layout of the menu bar.
        /// If the menu bar is active (it is visible & docked), it will be redocked to the top.  This resets the layout.
        /// If it is not active, then the docked row and column is reset to 0.
        /// </summary>
        public void ResetLayout()
        {
            if (this.Active)
            {
                this.DockTo(DockableToolBarPosition.Top, 0, 0, true);
            }
            else
            {
                ResetDockedColumn();
                ResetDockedRow();
            }
        }
    }
}
