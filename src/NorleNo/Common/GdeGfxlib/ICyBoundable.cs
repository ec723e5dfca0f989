using System.Drawing;

namespace NorleNo.Common.GdeGfxlib
{
    /// <summary>
    /// An item a CyQuadTree can hold: its bounds and the owner it belongs to.
    /// </summary>
    public interface ICyBoundable
    {
        RectangleF MaxHitTestBounds { get; }
        object Domain { get; }
    }
}
