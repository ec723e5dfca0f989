/*
 * GSRef lookups: a default ID, the IDs valid for a given CyInst, and a name, abbreviation and
 * description for each ID.
 */
using System.Collections.Generic;

using NorleNo.Extensions.Common;

namespace NorleNo.Common.Db.GarreTec
{    
    public interface IGarreTecGSRefQuery 
    {        
        string          GSRefDefaultID      { get; }

        IEnumerable<string> ValidGSRefIDs(CyInst inst);
        string GetGSRefName(string gsRefID);
        string GetGSRefAbbr(string gsRefID);
        string GetGSRefDescription(string gsRefID);  
    }
}
