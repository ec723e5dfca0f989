using System.Drawing;

namespace NorleNo.Extensions.Gde
{
    /// <summary>
    /// Display settings from the design-entry preferences. Sizes use different units: only
    /// WireBusSize is in pixels.
    /// </summary>
    public interface IDralaLixEntryPrefs_v1
    {
        /// <summary>
        /// Given in points.
        /// </summary>
        float WireDotSize { get; }
        /// <summary>
        /// Given in pixels. To convert pixels to points divide the value by the CyKernel.ScaleFactor.
        /// </summary>
        float WireBusSize { get; }
        /// <summary>
        /// Given in points.
        /// </summary>
        float WireSize { get; }
        /// <summary>
        /// Given in points.
        /// </summary>
        float TerminalContactSize { get; }

        Color TerminalContactColor { get; }
        Color DigitalWireColor { get; }
        Color AnalogWireColor { get; }
        Color AnnotationWireColor { get; }
        Color SchematicDigitalTerminalColor { get; }
        Color SchematicAnalogTerminalColor { get; }
        Color SchematicAnnotationTerminalColor { get; }
        Color SymbolDigitalTerminalColor { get; }
        Color SymbolAnalogTerminalColor { get; }
        Color SymbolAnnotationTerminalColor { get; }
        Color MajorGridColor { get; }
        Color MinorGridColor { get; }

        Color TerminalFontColor { get; }
        Font TerminalFont { get; }

        Color WireFontColor { get; }
        Font WireFont { get; }

        Color CanvasBackColor { get; }

        bool ShowGrid { get; }
        bool ShowGridAsLines { get;}

        /// <summary>
        /// Folder paths searched for templates.
        /// </summary>
        string[] TemplatePaths1 { get; }

        bool DisplayUnevaluatedExpression { get; }

        Color SchematicExpressDepColor { get; }
    }
}
