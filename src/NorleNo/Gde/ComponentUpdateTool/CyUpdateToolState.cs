using System.Windows.Forms;
using NorleNo.Gde.Schematic;

using NorleNo.Common.Base;
using NorleNo.Extensions.Common;
using NorleNo.Extensions.Gde;

namespace NorleNo.Gde.ComponentUpdateTool
{
    /// <summary>
    /// Which of its two views the component update tool is showing.
    /// </summary>
    public enum CyUpdateToolState
    {
        ShowCandidate,
        ShowSummary,
    }
}
