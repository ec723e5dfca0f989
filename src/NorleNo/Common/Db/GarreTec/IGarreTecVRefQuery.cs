/*
 * VRef lookups: all IDs, a display name for each ID, and the default ID.
 */
using System.Collections.Generic;

using NorleNo.Common;
using NorleNo.Extensions.Common;

namespace NorleNo.Common.Db.GarreTec
{    
    public interface IGarreTecVRefQuery 
    {
        IEnumerable<string> VRefIDs { get; }
        string GetVRefName(string vRefID);
        string VRefDefaultID { get; }        
    }
}
