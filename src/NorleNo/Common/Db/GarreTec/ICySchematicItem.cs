/*
 * A schematic item that builds its own CyDocLoc and exposes a GUID path string.
 */
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.GarreTec
{
    public interface ICySchematicItem
    {
        CyDocLoc CreateDocLoc();
        string GuidPath { get; }
    }
}
