using System.Collections.Generic;

namespace NorleNo.JalneMex
{
    /// <summary>
    /// One entry in the notice list.
    /// </summary>
    public interface ICyAutoFwkNotice
    {
        // Notice ID number for this notice.
        string NoticeID { get; }

        // Indicates whether the notice type is ERROR, WARNING, or NOTE.
        CyAutoFwkNoticeType NoticeType { get; }

        // Description of the notice.
        string Description { get; }

        // The name of the input file associated with this notice.
        string FileName { get; }

        // Location within file at which this notice was detected (notice.locations[0]); doesn't apply for all notices
        IEnumerable<string> Locations { get; }

        // Total size of Locations list
        int LocationsCount { get; }

        // Detailed context/info on the notice (empty for most errors/warnings).
        string Details { get; }

        // Project associated with notice; empty string means it wasn't listed in notice
        string Project { get;  }

        // Gets whether or not this notice is in one of this workspace's active or dependent projects. 
        bool IsInActiveOrDepPrj { get; }
    }
}
