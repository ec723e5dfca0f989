using System;
using System.Drawing;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Static representation of a "shortcut" (no icon label support)
    /// </summary>
    public interface ICyListViewItem
    {
        Icon DisplayIcon { get; }
        string IconCaption { get; }
        string NameTemplate { get; }
        string FileTemplate { get; }
        string Description { get; }
        String Group { get; }
    }
}
