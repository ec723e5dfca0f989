/*
 * Declares four selection modes, numbered 0 through 3 in declared order.
 */
namespace NorleNo.Common.GdeGfxlib
{
    public enum CySelectionTypes
    {
        /// <summary>
        /// Members below count up from this zero, so reordering changes values.
        /// </summary>
        ADD = 0,
        REMOVE,
        REPLACE,
        TOGGLE
    };
}
