using System.Drawing;
using System.Windows.Forms;

namespace NorleNo.Framework
{
    #region Event types

    /// <summary>
    /// Input events an editor canvas can react to.
    /// </summary>
    public enum CyEditorCanvasTriggers
    {
        KeyDown,
        KeyUp,
        MouseDown,
        MouseMove,
        MouseUp,
        MouseClick,
        MouseDoubleClick,
        MouseWheel,
        SteelMouseWheel,
        Dragging
    }

    /// <summary>
    /// Receives the client-space rectangle to zoom to.
    /// </summary>
    public delegate void CyZoomToRectDelegate(RectangleF zoomClientBounds);


    #endregion
}
