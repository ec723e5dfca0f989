namespace NorleNo.Common.Base
{
    /// <summary>
    /// Order matters because HORIZONTAL is the default value of an unset field.
    /// </summary>
    public enum CyManhattanOrientation
    {
        HORIZONTAL,
        VERTICAL,
        NONE
    }

    public enum CyProjectionDirection
    {
        LEFT,
        RIGHT,
        UP,
        DOWN,
        NONE
    }
}
