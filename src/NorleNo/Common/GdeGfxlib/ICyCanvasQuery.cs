/*
 * Collects what an editor action needs from its canvas: cursor and scroll state, conversion
 * between screen, client and world coordinates, hit testing, selection changes and zooming.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace NorleNo.Common.GdeGfxlib
{
    /// <summary>
    /// What an editor canvas action may ask of, and do to, the canvas it runs on.
    /// </summary>
    public interface ICyCanvasQuery
    {
        Cursor Cursor { get; set; }
        Point AutoScrollPosition { get; set; }
        VScrollProperties VerticalScroll { get; }
        HScrollProperties HorizontalScroll { get; }
        int SelectedShapesCount { get; }

        Point PointToClient(Point screenPoint);
        /// <summary>
        /// ClientToWorld and WorldToClient convert in opposite directions, and GetItemAt takes a
        /// client point while GetItemAtWorld takes a world point.
        /// </summary>
        PointF ClientToWorld(PointF clientPoint);
        PointF WorldToClient(PointF worldPoint);
        CyShape GetItemAt(Point clientPoint);
        CyShape GetItemAtWorld(PointF worldPoint);
        /// <summary>
        /// The rectangle is in client coordinates, and the two flags limit the result to selectable
        /// or visible shapes.
        /// </summary>
        List<CyShape> GetItemsContained(RectangleF clientRect, bool selectableOnly, bool visibleOnly);
        void SetSelectedItems(CySelectionType type, IEnumerable<CyShape> shapes);
        void SetSelectedItems(CySelectionType type, params CyShape[] shapes);
        void ClearSelectedItems();
        void SuspendSelectedShapesChangedEvent();
        void ResumeSelectedShapesChangedEvent();
        void ZoomTo(RectangleF clientRect, float minZoomPercent, float maxZoomPercent);
    }
}
