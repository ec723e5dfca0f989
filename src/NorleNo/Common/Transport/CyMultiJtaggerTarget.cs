/*
 * Declares a target holding several JTAG devices, whose SwitchTo selects between TC and DAP and
 * returns a CyErr result.
 */
using NorleNo.Common.Base;

namespace NorleNo.Common.Transport
{
    public enum CySwitchTo
    {
        TC = 0,
        DAP = 1,
    }

    public interface ICyMultiJtagTarget : ICyUsableTarget, IBrinoVexTarget
    {
        int NumJtagDevices { get; }

        string DAP { get; }

        string TC { get; }

        void UpdateDisplayName(int id);

        CyErr SwitchTo(CySwitchTo tap);
    }
}
