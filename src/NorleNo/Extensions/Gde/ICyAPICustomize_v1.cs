/*
 * Two versions of an API customization hook: each takes the current CyAPICustomizer entries and
 * returns the resulting sequence; version 2 bundles instance and terminal queries, a fitter query
 * and a process starter into one args object.
 */
using System.Collections.Generic;
using System.Windows.Forms;

using NorleNo.Extensions.Common;

namespace NorleNo.Extensions.Gde
{
    public interface ICyAPICustomizeArgs_v2
    {
        ICyInstQuery_v1 InstQuery { get; }
        ICyTerminalQuery_v1 TermQuery { get; }
        ICyAPIFitterQuery_v2 APIFitterQuery { get; }
        ICyProcessStart_v1 Run { get; }
    }

    public interface ICyAPICustomize_v1
    {
        IEnumerable<CyAPICustomizer> CustomizeAPIs(ICyInstQuery_v1 query, ICyTerminalQuery_v1 termQuery,
            IEnumerable<CyAPICustomizer> apis);
    }

    public interface ICyAPICustomize_v2
    {
        IEnumerable<CyAPICustomizer> CustomizeAPIs(ICyAPICustomizeArgs_v2 args, IEnumerable<CyAPICustomizer> apis);
    }
}
