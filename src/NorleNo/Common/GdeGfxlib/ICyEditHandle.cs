using System;
using System.Windows.Forms;

namespace NorleNo.Common.GdeGfxlib
{
    /// <summary>
    /// A set of handles shown for a shape while it is edited. CyEditHandleShape forwards the drag
    /// of a handle to it.
    /// </summary>
    public interface ICyEditHandle
    {
        CyShape GetHandleShape();
        void DragStarted(MouseEventArgs e);
        void Dragging(MouseEventArgs e);
        void DragCompleted(MouseEventArgs e);
        void DragCancel();
        void ZoomScaleChanged(EventArgs e);
        void HandleBoundsChanged();
    }
}
