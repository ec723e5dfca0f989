/*
 * Chooses which notice types the window shows, lists the notices currently displayed and jumps to
 * a given one.
 */
using System.Collections.Generic;

namespace NorleNo.JalneMex
{
    public interface ICyAutoFwkNoticeWindow
    {
        bool DisplayErrors { get; set; }
        bool DisplayWarnings { get; set; }
        bool DisplayNotes { get; set; }

        List<ICyAutoFwkNotice> DisplayedNotices { get; }

        CyAutoErr GotoNotice(ICyAutoFwkNotice notice);
    }
}
