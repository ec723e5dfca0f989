/*
 * An HDL document is a loaded document that also exposes an ICyHdlNameProvider, whose single
 * method returns a CyErr for a canonical base name.
 */
using NorleNo.Common;
using NorleNo.Common.Base;

using NorleNo.Extensions.Common;

namespace NorleNo.Common.Db.GarreTec
{
    public interface ICyHdlDocument : ICyDocument, ICyLoadedFile
    {
        ICyHdlNameProvider HdlNameProvider { get; }        
    }

    public interface ICyHdlNameProvider
    {
        CyErr IsInUseHdlName(string canonicalBaseName);
    }
}
