/*
 * Supplies the symbol-side terminal drawing by giving CyTermShape the two things it leaves open:
 * which side the contact is on, and which styles to draw with. The constructors pass straight to
 * the base for creating, reading from an archive and cloning. Output terminals put their contact
 * on the right, so the base draws their pin mirrored. Styles come from the shape preferences,
 * chosen by terminal type and by whether the attached terminal is a bus.
 */
using System;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;
using NorleNo.Common.GdeGfxlib;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// The drawing of a terminal of a symbol (and of the instances of the symbol).
    /// </summary>
    [Guid("7A3D9E25-4F1B-4C68-9D02-E6B8C1A5F730")]
    [CyTypeMapper]
    [CySerializable(Version = 1)]
    public class CySymbolTermShape : CyTermShape
    {
        public CySymbolTermShape(CyTermDir direction, CyTermType type, CyAttachedAnnotation annotation, float x, float y, bool putTermNameNearTerminal)
            : base(direction, type, annotation, x, y, putTermNameNearTerminal)
        {
        }

        protected CySymbolTermShape(CyArchiver ar)
            : base(ar)
        {
        }

        protected CySymbolTermShape(CySymbolTermShape src, ICyCloneHelper helper)
            : base(src, helper)
        {
        }

        /// <summary>
        /// Marked with CyClonerV2, it hands cloning to the copy constructor. No code in this class
        /// calls it directly.
        /// </summary>
        [CyClonerV2]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private CySymbolTermShape Cloner(ICyCloneHelper helper)
        {
            return new CySymbolTermShape(this, helper);
        }

        protected override bool ContactOnRight
        {
            // Only OUTPUT puts the contact on the right, so its pin reaches left and BuildPath
            // mirrors it. INPUT, INOUT and NEVER keep the base layout.
            get { return Direction == CyTermDir.OUTPUT; }
        }

        protected override CyStyle[] GetTerminalStyles(ICyShapePreferences prefs, CyArtSupplies supplies)
        {
            // A shape with no Terminal attached is styled as a single wire. Otherwise a non-scalar
            // full name selects the bus styles.
            bool isBus = Terminal != null && Terminal.FullName.IsNotScalar;
            switch (Type)
            {
                case CyTermType.ANALOG: return isBus ? prefs.GetAnalogSymbolBusTerminalStyles(supplies) : prefs.GetAnalogSymbolWireTerminalStyles(supplies);
                case CyTermType.ANNOTATION: return isBus ? prefs.GetAnnotationSymbolBusTerminalStyles(supplies) : prefs.GetAnnotationSymbolWireTerminalStyles(supplies);
                // Any type other than ANALOG and ANNOTATION gets the digital styles.
                default: return isBus ? prefs.GetDigitalSymbolBusTerminalStyles(supplies) : prefs.GetDigitalSymbolWireTerminalStyles(supplies);
            }
        }
    }
}
