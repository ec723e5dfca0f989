namespace NorleNo.Common.GdeGfxlib
{
    /// <summary>
    /// Position of a quad-tree node in its parent. The values are the indexes of the parent's
    /// Children array (NE, NW, SW, SE); ROOT marks the top node.
    /// </summary>
    public enum CyQuadrant
    {
        NE = 0,
        NW = 1,
        SW = 2,
        SE = 3,
        ROOT = 4
    }
}
