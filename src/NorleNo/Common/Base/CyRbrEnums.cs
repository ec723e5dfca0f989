/*
 * Orientation and projection-direction enums; x and y alias HORIZONTAL and VERTICAL, and NONE
 * covers anything else.
 */
namespace NorleNo.Common.Base
{
    public enum CyManhattanOrientation
    {
        HORIZONTAL,
        VERTICAL,
        NONE,
        x = HORIZONTAL,
        y = VERTICAL,
    }

    public enum CyProjectionDirection
    {
        LEFT,
        RIGHT,
        UP,
        DOWN,
        NONE,
        // Other names in use.
        Top = UP, Bottom = DOWN, Left = LEFT, Right = RIGHT,
    }
}
