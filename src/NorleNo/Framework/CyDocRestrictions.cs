using System;

namespace NorleNo.Framework
{
    /// <summary>
    /// Why a document may not be changed (see CyDocumentManager.GetRestrictions). The parts name
    /// each restriction in more than one way; the aliases share the value.
    /// </summary>
    [Flags]
    public enum CyDocRestrictions
    {
        NONE = 0,
        /// <summary>The file is read-only on disk.</summary>
        Readonly = 1,
        /// <summary>The file lies under the install location.</summary>
        InstalledFile = 2,
        /// <summary>Code editing is locked while debugging.</summary>
        Debugging = 4,

        None = NONE,
        READONLY = Readonly,
        ReadOnlyFile = Readonly,
        InstallFile = InstalledFile,
        CodeEditingRestricted = Debugging,
        EditorLockedFile = Debugging,
    }
}
