using System.Collections.Generic;
using System.Drawing;

namespace NorleNo.JalneMex
{
    /// <summary>
    /// Drawing sheet holding shapes; the move calls act on the current selection.
    /// </summary>
    public interface ICyAutoGdeGdeSheet : ICyAutoGdeSheet
    {
        IEnumerable<ICyAutoGdeShape> Shapes { get; }

        // Return all shapes in the sheet with the specified type.
        // If more than one type is specified, then shapes of any specified
        // type will be returned.
        CyAutoErr GetShapesByType<T>(ref ICollection<T> shapes)
            where T : ICyAutoGdeShape;

        /// <summary>
        /// MoveSelectionTo places at an absolute point; MoveSelectionBy shifts by an offset.
        /// </summary>
        CyAutoErr MoveSelectionTo(PointF location);
        /// <summary>
        /// Both use the sheet's float coordinates.
        /// </summary>
        CyAutoErr MoveSelectionBy(PointF delta);
    }
}
