namespace NorleNo.Common.GdeGfxlib
{
    /// <summary>
    /// How CyGfxMethods.SnapToGrid rounds a point: MOVE to whole grid units (move offsets),
    /// FLIP to half units (flip axes), TURN to half units that keep a quarter turn on the grid
    /// (rotation pivots). The other names are the same three modes under the names their callers
    /// use.
    /// </summary>
    public enum CySnapMode
    {
        MOVE,
        FLIP,
        TURN,

        // move offsets
        ADDITION = MOVE,
        e_ORIGIN = MOVE,
        NONE = MOVE,

        // flip axes
        GRID = FLIP,
        e_CENTER = FLIP,
        MIDPOINT = FLIP,
        EdgesPoint = FLIP,
        UserDefGrid = FLIP,

        // rotation pivots
        ANGLE = TURN,
        e_ROTATE = TURN,
        CORNERPOINT = TURN,
        CenterPoint = TURN,
        eSnap_GridTwo = TURN
    }
}
