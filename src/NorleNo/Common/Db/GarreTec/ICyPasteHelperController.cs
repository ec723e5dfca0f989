/*
 * Supplies the client area and adjusts a paste location to the grid.
 */
using System.Drawing;

namespace NorleNo.Common.Db.GarreTec
{
    public interface ICyPasteHelperController
    {
        Rectangle ClientRectangle { get; }
        PointF AdjustForGrid(PointF loc);
    }
}
