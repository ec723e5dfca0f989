/*
 * Draws a terminal (port) on a schematic. The shape is built exactly as any terminal shape, and
 * only the choice of styles differs, taken from the shape preferences by the terminal's type.
 */
using System;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;
using NorleNo.Common.GdeGfxlib;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// The drawing of a schematic terminal (port of the schematic).
    /// </summary>
    [Guid("1B6E3F84-7D2C-4A95-B8E0-5C9A2D7F4E13")]
    [CyTypeMapper]
    [CySerializable(Version = 1)]
    public class CySchematicTermShape : CyTermShape
    {
        public CySchematicTermShape(CyTermDir direction, CyTermType type, CyAttachedAnnotation annotation, float x, float y, bool putTermNameNearTerminal)
            : base(direction, type, annotation, x, y, putTermNameNearTerminal)
        {
        }

        protected CySchematicTermShape(CyArchiver ar)
            : base(ar)
        {
        }

        protected CySchematicTermShape(CySchematicTermShape src, ICyCloneHelper helper)
            : base(src, helper)
        {
        }

        [CyClonerV2]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private CySchematicTermShape Cloner(ICyCloneHelper helper)
        {
            // Clones through the protected copy constructor, passing the clone helper on to the
            // base.
            return new CySchematicTermShape(this, helper);
        }

        protected override CyStyle[] GetTerminalStyles(ICyShapePreferences prefs, CyArtSupplies supplies)
        {
            // Analog and annotation terminals get their own schematic styles; every other type
            // falls back to the digital ones.
            switch (Type)
            {
                case CyTermType.ANALOG: return prefs.GetAnalogSchematicTerminalStyles(supplies);
                case CyTermType.ANNOTATION: return prefs.GetAnnotationSchematicTerminalStyles(supplies);
                default: return prefs.GetDigitalSchematicTerminalStyles(supplies);
            }
        }
    }
}
