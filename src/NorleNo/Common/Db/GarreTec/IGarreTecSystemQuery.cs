/*
 * System voltage data: per-pin supply voltages as a dictionary of string and decimal pairs, Vdda,
 * a chosen Vddio, a system reference, a reference current, and a location lookup by officalName.
 */
using System.Collections.Generic;

using NorleNo.Common.Base;

using NorleNo.Extensions.Gde;

namespace NorleNo.Common.Db.GarreTec
{
    public interface IGarreTecSystemQuery
    {
        IDictionary<string, CyPair<string, decimal>>    GetPinSupplyVoltages();

        double                      GetVoltageConfigurationVdda();        
        double                      GetVoltageConfigurationVddio(int whichVDDIO);
        double GetVoltageConfigurationSystemReference();
        CyArefCurrent_v1 GetVoltageConfigurationReferenceCurrent();
        CyDocLoc                        CreateDocLoc(string officalName);                
    }
}
