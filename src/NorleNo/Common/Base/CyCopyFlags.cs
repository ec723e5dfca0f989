/*
 * Defines bit-flag enums for copy, create, move and persistence options. Every base member is its
 * own power of two, so values combine with |, and the extra names reuse a bit already defined.
 */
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
        CREATE_DIRS = 0x10,
        MAKE_WRITEABLE = 0x20,
        FailIfExists = 0x40,
        /// <summary>
        /// OVERWRITE is the Replace bit, so setting or testing either one means the other.
        /// </summary>
        OVERWRITE = Replace,
        /// <summary>
        /// CreatePath is the CREATE_DIRS bit, 0x10.
        /// </summary>
        CreatePath = CREATE_DIRS,
    };

    [Flags]
    public enum CyCreateFlags
    {
        Preserve = 0x1,
        Replace = 0x2,
        /// <summary>
        /// Creates the folder the path is in, not the path itself.
        /// </summary>
        PathOnly = 0x4,
        CreateParents = 0x8,
        /// <summary>
        /// CreateRecursive is the same bit as CreateParents, 0x8.
        /// </summary>
        CreateRecursive = CreateParents,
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
        /// <summary>
        /// Default is a bit of its own, 0x10, not zero, so a zero value does not include it.
        /// </summary>
        Default = 0x10,
        Canonical = 0x20,
        Relative = 0x40,
        Absolute = 0x80,
        AbsoluteStart = 0x100,
        RelativeOnly = 0x200,
        ForceRelativePath = 0x400,
        WorkspaceRelativeCanonical = 0x800,
        Project = 0x1000,
        Legacy = 0x2000,
        BUILD_ENV_STRING = 0x4000,
        NoSlashes = 0x8000,
        Quoted = 0x10000,
        QUOTE_IF_SPACE = 0x20000,
        OMIT_EXTENSION = 0x40000,
        FILE = 0x80000,
        NAME = 0x100000,
        WRITE = 0x200000,
        PERSIST_IDENTIFIABLE_DATA = 0x400000,
        PERSIST_TRANSFERABLE_DATA = 0x800000,
        NormalizedClientRelativePath = 0x1000000,
        DefaultWithinCorral = 0x2000000,
    };
}
