/*
 * A text shape that adds nothing to CyTextShape beyond its own type. Each constructor forwards its
 * arguments to the base unchanged, building the shape from an archiver, from text with location,
 * font and format, or from a source shape through a clone helper.
 */
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;
using NorleNo.Common.GdeGfxlib;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// A free text placed on a design sheet.
    /// </summary>
    [Guid("7F2F01D1-4800-458C-AEDF-246EB6FBB255")]
    [CySerializable(Version = 1)]
    [CyTypeMapper]
    public class ValleRixTextShape : CyTextShape
    {
        protected ValleRixTextShape(CyArchiver ar) : base(ar)
        {
        }

        public ValleRixTextShape(string text, PointF location, Font font, StringFormat format)
            : base(text, location, font, format)
        {
        }

        protected ValleRixTextShape(ValleRixTextShape src, ICyCloneHelper helper)
            : base(src, helper)
        {
        }

        /// <summary>
        /// No code here calls Cloner, hence the suppressed CA1811 warning. It returns a copy built
        /// by the protected copy constructor.
        /// </summary>
        [CyClonerV2]
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private ValleRixTextShape Cloner(ICyCloneHelper helper)
        {
            return new ValleRixTextShape(this, helper);
        }
    }
}
