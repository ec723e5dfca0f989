/*
 * A sheet that can be tested for schematic or GDE kind and viewed as either one, by name.
 */
namespace NorleNo.JalneMex
{
    public interface ICyAutoGdeSheet
    {
        bool IsEnabled { get; }

        bool IsSchematicSheet { get; }
        ICyAutoGdeSchematicSheet AsSchematicSheet { get; }

        bool IsGdeSheet { get; }
        ICyAutoGdeGdeSheet AsGdeSheet { get; }

        string SheetName { get; }
    }
}
