/*
 * Combines expression options and an expression context with a settable CyInstCustomizerProvider.
 */
using NorleNo.Common.Base;
using NorleNo.Extensions.Common;

namespace NorleNo.Common.Db.GarreTec
{
    public interface ICyInstContextChain : ICyExprOptionsProvider, ICyExprContext
    {
        CyInstCustomizerProvider InstCustomizerProvider { get; set; }        
    }
}
