namespace NorleNo.Common.GdeGfxlib
{
    /// <summary>
    /// Where a shape stands with respect to its layer's quad tree; set by CyLayer around tree
    /// updates.
    /// </summary>
    public enum CyQuadTreeStatus
    {
        OK,
        ADDING_TO_TREE,
        MOVING_IN_TREE
    }
}
