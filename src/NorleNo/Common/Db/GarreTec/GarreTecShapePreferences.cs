/*
 * Builds the pen-and-brush styles that the design editors use to draw wires, buses, terminals,
 * sheet connectors, annotations and pages. Colors, widths and the dash style are read from
 * GarreTecSettings at each call. LineStyles and FilledStyles make five-entry arrays: the normal
 * entry uses the caller's color, and the active, disabled and selected entries use fixed colors.
 * MakePen builds each pen, and Register passes each style through the given art supplies when
 * there are any. One shared instance is handed out through ShapePreference, and the virtual
 * getters let a subclass take values from elsewhere.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using NorleNo.Common.Base;
using NorleNo.Common.Db.GarreTec.Properties;
using NorleNo.Common.GdeGfxlib;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// The shape styles of the design editors, made from the user's GarreTec settings (colors,
    /// sizes, fonts). Style arrays are in CyStyleType order. Styles are registered with the art
    /// supplies given, so equal styles are shared.
    /// </summary>
    public class GarreTecShapePreferences : ICyShapePreferences
    {
        /// <summary>
        /// The one instance that ShapePreference returns; the protected constructor means only
        /// subclasses can make others.
        /// </summary>
        private static readonly GarreTecShapePreferences s_instance = new GarreTecShapePreferences();

        protected GarreTecShapePreferences()
        {
        }

        /// <summary>
        /// Forgets values read from elsewhere than the settings (document properties), so they are
        /// read again.
        /// </summary>
        public virtual void ClearCache()
        {
        }

        /// <summary>
        /// Typed as the interface, so callers see only ICyShapePreferences members.
        /// </summary>
        public static ICyShapePreferences ShapePreference
        {
            get { return s_instance; }
        }

        private static GarreTecSettings Settings
        {
            // Asked of CyApp on each access; nothing is stored here, so each style is built from
            // the settings as they are at that call.
            get { return CyApp.AquireSettings<GarreTecSettings>(); }
        }

        /// <summary>
        /// Fixed colors for the selected and active entries of the line, filled and annotation
        /// style arrays, whatever the user's wire colors are; disabled entries use gray.
        /// </summary>
        private static readonly Color SelectedColor = Color.FromArgb(0x33, 0x99, 0xFF);
        private static readonly Color ActiveColor = Color.FromArgb(0xFF, 0x80, 0x00);
        private static readonly Color DisabledColor = Color.Gray;

        /// <summary>
        /// Five styles for a line of the color and width: active, disabled, editing, normal,
        /// selected.
        /// </summary>
        private static CyStyle[] LineStyles(CyArtSupplies supplies, Color color, float width, DashStyle dash)
        {
            // The editing entry ignores color, width and dash: it is a black dotted pen of width
            // 0, which GDI+ draws one pixel wide. No entry has a brush, so these styles only
            // stroke.
            return new[]
            {
                Register(supplies, MakePen(ActiveColor, width, dash), null),
                Register(supplies, MakePen(DisabledColor, width, dash), null),
                Register(supplies, MakePen(Color.Black, 0.0f, DashStyle.Dot), null),
                Register(supplies, MakePen(color, width, dash), null),
                Register(supplies, MakePen(SelectedColor, width, dash), null)
            };
        }

        private static CyStyle[] FilledStyles(CyArtSupplies supplies, Color color, float width)
        {
            // Same order as LineStyles, but the pen is always solid. Every entry except editing
            // also fills with a brush of its pen's color, so the shape is drawn solid.
            return new[]
            {
                Register(supplies, MakePen(ActiveColor, width, DashStyle.Solid), new CySolidBrush(ActiveColor)),
                Register(supplies, MakePen(DisabledColor, width, DashStyle.Solid), new CySolidBrush(DisabledColor)),
                Register(supplies, MakePen(Color.Black, 0.0f, DashStyle.Dot), null),
                Register(supplies, MakePen(color, width, DashStyle.Solid), new CySolidBrush(color)),
                Register(supplies, MakePen(SelectedColor, width, DashStyle.Solid), new CySolidBrush(SelectedColor))
            };
        }

        private static CyPen MakePen(Color color, float width, DashStyle dash)
        {
            // The using block disposes the System.Drawing pen as the method returns, after the
            // CyPen has been built from it.
            using (Pen pen = new Pen(color, width))
            {
                pen.DashStyle = dash;
                return new CyPen(pen);
            }
        }

        private static CyStyle Register(CyArtSupplies supplies, CyPen pen, CyBrush brush)
        {
            CyStyle style = new CyStyle(pen, brush);
            // Without art supplies the new style is returned as is; with them, the style
            // RegisterStyle returns is used, so equal styles can be one object. A null pen or
            // brush passes through, giving fill-only or stroke-only styles.
            return supplies == null ? style : supplies.RegisterStyle(style);
        }

        private static DashStyle AnnotationDash
        {
            get
            {
                // Any setting value other than Dash, Dot or DashDot draws annotation wires solid.
                switch (Settings.AnnotationWireStyle)
                {
                    case CyAnnotationWireStyle.Dash: return DashStyle.Dash;
                    case CyAnnotationWireStyle.Dot: return DashStyle.Dot;
                    case CyAnnotationWireStyle.DashDot: return DashStyle.DashDot;
                    default: return DashStyle.Solid;
                }
            }
        }

        /// <summary>
        /// Each getter reads the settings on every call; they are virtual so a subclass can take a
        /// value from somewhere else and forget it in ClearCache.
        /// </summary>
        public virtual Font WireFont { get { return Settings.WireFont; } }
        public virtual Color WireFontColor { get { return Settings.WireFontColor; } }
        public virtual float WireDotSize { get { return Settings.WireDotSize; } }
        public virtual float WireSize { get { return Settings.WireSize; } }
        public virtual float WireBusSize { get { return Settings.WireBusSize; } }
        public virtual Font TerminalFont { get { return Settings.TerminalFont; } }
        public virtual Color TerminalFontColor { get { return Settings.TerminalFontColor; } }
        public virtual Color CanvasBackColor { get { return Settings.CanvasBackColor; } }
        public virtual bool OnlyShowSolderDotsOnWires { get { return Settings.OnlyShowSolderDotsOnWires; } }
        public virtual Color OwnerLineColor { get { return Settings.OwnerLineColor; } }
        public virtual bool ShowGrid { get { return Settings.ShowGrid; } }
        public virtual Color MajorGridColor { get { return Settings.MajorGridColor; } }
        public virtual Color MinorGridColor { get { return Settings.MinorGridColor; } }
        public virtual bool ShowGridAsLines { get { return Settings.ShowGridAsLines; } }
        public virtual Color TerminalConnectColor { get { return Settings.TerminalConnectColor; } }

        public CyStyle[] GetAttachedAnnotationStyles(CyArtSupplies supplies)
        {
            // Annotation text: only the editing entry strokes, with a black dotted outline, and
            // the normal and editing entries fill with the wire font color.
            Color c = WireFontColor;
            return new[]
            {
                Register(supplies, null, new CySolidBrush(ActiveColor)),
                Register(supplies, null, new CySolidBrush(DisabledColor)),
                Register(supplies, MakePen(Color.Black, 0.0f, DashStyle.Dot), new CySolidBrush(c)),
                Register(supplies, null, new CySolidBrush(c)),
                Register(supplies, null, new CySolidBrush(SelectedColor))
            };
        }

        /// <summary>
        /// Wire and bus styles of one signal kind differ only in width, WireBusSize for buses and
        /// WireSize for wires. Dot styles are brush-only fills of the same wire color.
        /// </summary>
        public CyStyle[] GetAnalogBusStyles(CyArtSupplies s) { return LineStyles(s, Settings.AnalogWireColor, WireBusSize, DashStyle.Solid); }
        public CyStyle[] GetAnalogWireStyles(CyArtSupplies s) { return LineStyles(s, Settings.AnalogWireColor, WireSize, DashStyle.Solid); }
        public CyStyle GetAnalogDotStyle(CyArtSupplies s) { return Register(s, null, new CySolidBrush(Settings.AnalogWireColor)); }
        /// <summary>
        /// Annotation wires and buses take their dash pattern from the settings; analog and digital
        /// ones are always solid.
        /// </summary>
        public CyStyle[] GetAnnotationBusStyles(CyArtSupplies s) { return LineStyles(s, Settings.AnnotationWireColor, WireBusSize, AnnotationDash); }
        public CyStyle[] GetAnnotationWireStyles(CyArtSupplies s) { return LineStyles(s, Settings.AnnotationWireColor, WireSize, AnnotationDash); }
        public CyStyle GetAnnotationDotStyle(CyArtSupplies s) { return Register(s, null, new CySolidBrush(Settings.AnnotationWireColor)); }
        public CyStyle[] GetDigitalBusStyles(CyArtSupplies s) { return LineStyles(s, Settings.DigitalWireColor, WireBusSize, DashStyle.Solid); }
        public CyStyle[] GetDigitalWireStyles(CyArtSupplies s) { return LineStyles(s, Settings.DigitalWireColor, WireSize, DashStyle.Solid); }
        public CyStyle GetDigitalDotStyle(CyArtSupplies s) { return Register(s, null, new CySolidBrush(Settings.DigitalWireColor)); }

        /// <summary>
        /// Terminal outline and cross marks are single pen styles of width 0, with no fill and no
        /// state variants.
        /// </summary>
        public CyStyle GetTerminalRectStyle(CyArtSupplies s) { return Register(s, MakePen(Settings.TerminalContactColor, 0.0f, DashStyle.Solid), null); }
        public CyStyle GetTerminalXStyle(CyArtSupplies s) { return Register(s, MakePen(TerminalConnectColor, 0.0f, DashStyle.Solid), null); }

        /// <summary>
        /// Symbol and schematic terminals read different color settings, but both are filled styles
        /// at wire or bus width.
        /// </summary>
        public CyStyle[] GetAnalogSymbolWireTerminalStyles(CyArtSupplies s) { return FilledStyles(s, Settings.SymbolAnalogTerminalColor, WireSize); }
        public CyStyle[] GetAnnotationSymbolWireTerminalStyles(CyArtSupplies s) { return FilledStyles(s, Settings.SymbolAnnotationTerminalColor, WireSize); }
        public CyStyle[] GetDigitalSymbolWireTerminalStyles(CyArtSupplies s) { return FilledStyles(s, Settings.SymbolDigitalTerminalColor, WireSize); }
        public CyStyle[] GetAnalogSymbolBusTerminalStyles(CyArtSupplies s) { return FilledStyles(s, Settings.SymbolAnalogTerminalColor, WireBusSize); }
        public CyStyle[] GetAnnotationSymbolBusTerminalStyles(CyArtSupplies s) { return FilledStyles(s, Settings.SymbolAnnotationTerminalColor, WireBusSize); }
        public CyStyle[] GetDigitalSymbolBusTerminalStyles(CyArtSupplies s) { return FilledStyles(s, Settings.SymbolDigitalTerminalColor, WireBusSize); }

        /// <summary>
        /// Arrow styles have a black one-pixel outline, filled white or black.
        /// </summary>
        public CyStyle GetWhiteTerminalArrowStyle(CyArtSupplies s) { return Register(s, MakePen(Color.Black, 0.0f, DashStyle.Solid), new CySolidBrush(Color.White)); }
        public CyStyle GetBlackTerminalArrowStyle(CyArtSupplies s) { return Register(s, MakePen(Color.Black, 0.0f, DashStyle.Solid), new CySolidBrush(Color.Black)); }

        public CyStyle[] GetAnalogSchematicTerminalStyles(CyArtSupplies s) { return FilledStyles(s, Settings.SchematicAnalogTerminalColor, WireSize); }
        public CyStyle[] GetDigitalSchematicTerminalStyles(CyArtSupplies s) { return FilledStyles(s, Settings.SchematicDigitalTerminalColor, WireSize); }
        public CyStyle[] GetAnnotationSchematicTerminalStyles(CyArtSupplies s) { return FilledStyles(s, Settings.SchematicAnnotationTerminalColor, WireSize); }

        public CyStyle[] GetPageStyles(CyArtSupplies s)
        {
            // All five states share one style, a dark gray outline filled with the canvas
            // background, so a page looks the same when selected, active or disabled.
            CyStyle normal = Register(s, MakePen(Color.DarkGray, 0.0f, DashStyle.Solid), new CySolidBrush(Settings.CanvasBackColor));
            return new[] { normal, normal, normal, normal, normal };
        }

        /// <summary>
        /// Sheet connectors are filled with their kind's wire color at wire width.
        /// </summary>
        public CyStyle[] GetAnalogSheetConnStyles(CyArtSupplies s) { return FilledStyles(s, Settings.AnalogWireColor, WireSize); }
        public CyStyle[] GetAnnotationSheetConnStyles(CyArtSupplies s) { return FilledStyles(s, Settings.AnnotationWireColor, WireSize); }
        public CyStyle[] GetDigitalSheetConnStyles(CyArtSupplies s) { return FilledStyles(s, Settings.DigitalWireColor, WireSize); }
    }
}
