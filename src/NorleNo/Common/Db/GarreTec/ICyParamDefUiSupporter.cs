/*
 * Support for parameter-definition UI: the project, document properties and component name, plus
 * the sorted list of parameter-definition type names with proposed local names taken into account.
 */
using System.Collections.Generic;
using System.Drawing.Design;
using System.Windows.Forms;

using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Model;

using NorleNo.Extensions.Common;
using NorleNo.Extensions.Gde;


namespace NorleNo.Common.Db.GarreTec
{
    public interface ICyParamDefUiSupporter
    {        
        IEnumerable<string> GetSortedParamDefTypes(IEnumerable<string> proposedLocalTypeNames);
        ICyComponentManager Project { get; }
        CyDocPropSet DocProps { get; }
        string CompName { get; }
    }
}
