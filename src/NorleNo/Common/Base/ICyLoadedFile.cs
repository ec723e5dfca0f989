/*
 * State and operations of a file loaded from disk: name, timestamp, modified flag, reload and
 * save.
 */
using System;

namespace NorleNo.Common.Base
{
    public interface ICyLoadedFile
    {
        string CanonicalName { get; }
        void ReloadFile();

        DateTime TimeStamp { get; }

        bool ShouldBeReloaded();

        bool IsModified { get; }

        bool IsReloadable { get; }

        void Save();

        string ShortName { get; }

        bool ValidAsRecentFile();
    }
}
