namespace NorleNo.Common.GdeGfxlib
{
    /// <summary>
    /// Compass direction of an edit handle around a shape's bounds.
    /// </summary>
    public enum CyDirection
    {
        NONE,
        N,
        NE,
        E,
        SE,
        S,
        SW,
        W,
        NW,
        NoneDir = NONE
    }
}
