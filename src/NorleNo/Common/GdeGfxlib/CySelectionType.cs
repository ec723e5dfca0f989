namespace NorleNo.Common.GdeGfxlib
{
    /// <summary>
    /// How CyCanvas.SetSelectedItems combines the given shapes with the current selection: add
    /// them, remove them, replace the selection with them, or toggle each one. The other names
    /// are the same four modes under the names their callers use.
    /// </summary>
    public enum CySelectionType
    {
        ADD = CySelectionTypes.ADD,
        REMOVE = CySelectionTypes.REMOVE,
        REPLACE = CySelectionTypes.REPLACE,
        TOGGLE = CySelectionTypes.TOGGLE,

        Add = ADD,
        EXTENDED = ADD,
        Silent = ADD,
        NewSelection = ADD,

        Remove = REMOVE,

        Replace = REPLACE,
        New = REPLACE,
        Select = REPLACE,
        SetSelect = REPLACE,
        All = REPLACE,
        PRIMARY = REPLACE,
        ExcludeLinks = REPLACE,

        Toggle = TOGGLE
    }
}
