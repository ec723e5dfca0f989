/*
 * A document that exposes its CySchematic.
 */
namespace NorleNo.Common.Db.GarreTec
{
    public interface ICySchematicDocument
    {
        CySchematic Schematic { get; }
    }
}
