/*
 * Global analog location lookups: a default ID, all IDs, and a name and abbreviation for each,
 * looked up by a parameter named guid.
 */
using System.Collections.Generic;

using NorleNo.Extensions.Common;

namespace NorleNo.Common.Db.GarreTec
{    
    public interface IGarreTecGblAnaLocQuery 
    {        
        string              GblAnaLocDefaultID      { get; }
        IEnumerable<string> GblAnaLocIDs            { get; }
        string              GetGblAnaLocName        (string guid);
        string              GetGblAnaLocAbbr        (string guid);
    }
}
