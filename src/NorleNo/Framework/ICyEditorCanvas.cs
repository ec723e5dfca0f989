using System.Drawing;
using System.Windows.Forms;

namespace NorleNo.Framework
{
    #region Event types

    /// <summary>
    /// Input events an editor canvas can react to.
    /// </summary>
    public enum CyEditorCanvasTrigger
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

    /// <summary>
    /// The canvas an action runs on; an action asks it to become, or stop being, the current one.
    /// </summary>
    public interface ICyEditorCanvas
    {
        void RequestStart(CyEditorCanvasAction action);
        void RequestEnd(CyEditorCanvasAction action);
    }


    #endregion
}
