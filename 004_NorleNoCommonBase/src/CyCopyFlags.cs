using System;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Flags can be combined. Preserve and Replace together make a combination with no defined
    /// meaning in this file.
    /// </summary>
    [Flags]
    public enum CyCopyFlags
    {
        Preserve = 0x1,
        Replace = 0x2,
        Recursive = 0x4,
        Shallow = 0x8,
    };

    [Flags]
    public enum CyCreateFlags
    {
        Preserve = 0x1,
        Replace = 0x2,
    };

    [Flags]
    public enum CyMoveFlags
    {
        Preserve = 0x1,
        Replace = 0x2,
    };

    [Flags]
    public enum CyPersistentFlags
    {
        UseMacros = 0x1,
        NoMacros = 0x2,
        UseRelativePathsWherePossible = 0x4,
        UseRelativePathsForDesendendantsOnly = 0x8,
    };
}
