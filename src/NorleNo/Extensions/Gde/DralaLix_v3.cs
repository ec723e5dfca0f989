using System.Windows.Forms;

using NorleNo.Extensions.Common;

namespace NorleNo.Extensions.Gde
{
    /// <summary>
    /// Adds phase-align clock selection to the v1 clock data.
    /// </summary>
    public interface ICyClockControlData_v2<Tedit> : ICyClockControlData_v1<Tedit>
    {
        void OnPhaseAlignClkChanged(Tedit data, string phaseAlignClkID, string phaseAlignClkName); 
        CyCustErr IsPhaseAlignClkIdValid(Tedit data, string value); 
        string GetPhaseAlignClkID(Tedit data); 
        string GetPhaseAlignClkName(Tedit data); 
    }

    /// <summary>
    /// Adds display of the phase-align clock to the v1 control.
    /// </summary>
    public interface ICyClockControl_v2 : ICyClockControl_v1
    {
        void UpdateDisplayedPhaseAlignClockInfo(string phAlignClkID, string phAlignClkName);        
    }

    /// <summary>
    /// Third version of the clock data; the host picks the matching control by this type.
    /// </summary>
    public interface ICyClockControlData_v3<Tedit> : ICyClockControlData_v2<Tedit>
    {
    }

    /// <summary>
    /// The control returned for v3 clock data.
    /// </summary>
    public interface ICyClockControl_v3 : ICyClockControl_v2
    {
    }
}
