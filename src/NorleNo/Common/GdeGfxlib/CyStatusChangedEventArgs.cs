using System;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.GdeGfxlib;

namespace NorleNo.Common.GdeGfxlib
{
    /// <summary>
    /// Provides the ability to control the selected state of a shape.  If IsSystemSelectable is 
    /// false this flag has no effect on the Shape's Selected status.
    /// </summary>
    public class CyStatusChangedEventArgs : EventArgs
    {
        /// <summary>
        /// The status taken on by a shape; it has no effect on selection when IsSystemSelectable is
        /// false.
        /// </summary>
        CyShape.CyStatus m_changedStatus;
        /// <summary>
        /// <para>
        /// SRS: 50276:SB0246  Registered shape's Status State.
        /// </para>
        /// </summary>
        public CyShape.CyStatus ChangedStatus
        {
            get
            {
                return m_changedStatus;
            }
        }
        public CyStatusChangedEventArgs(CyShape.CyStatus changedStatus)
        {
            m_changedStatus = changedStatus;
        }
    }
}
