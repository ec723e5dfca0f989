/*
 * Returns the EEPROM-related document locations as a sequence, with no arguments.
 */
using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Model;

using NorleNo.Extensions.Gde;

namespace NorleNo.Common.Db.GarreTec
{
    public interface IGarreTecEepromQuery
    {
        IEnumerable<CyDocLoc> CreateDocLoc();
    }
}
