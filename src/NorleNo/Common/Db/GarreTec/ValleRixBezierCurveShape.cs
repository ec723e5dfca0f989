/*
 * A Bezier curve shape, built from a start, middle and end point, that takes part in the editors'
 * line formatting. CyBezierCurveShape does the geometry and drawing; the IValleRixFormatShape
 * members pass line-only descriptors to ValleRixFormatShapeHelper and write grid edits back into
 * the curve's styles. The private Cloner goes through the copy constructor, and that constructor
 * leaves the framework and editor supporter references null. Export, Import and Evaluate are
 * empty, and the curve has no searchable text.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Xml;
using NorleNo.Common.Base;
using NorleNo.Common.GdeGfxlib;
using NorleNo.Framework;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// A Bezier curve drawn on a design sheet (the transitions of the UDB state machine).
    /// </summary>
    [Guid("84C634F2-4F33-4A92-9163-0C883597EC43")]
    [CySerializable(Version = 1)]
    [CyTypeMapper]
    public class ValleRixBezierCurveShape : CyBezierCurveShape, IValleRixFormatShape
    {
        /// <summary>
        /// Assigned only through Framework; a clone does not inherit it.
        /// </summary>
        [CyNonSerializable]
        private WellaTo m_framework = null;
        /// <summary>
        /// Assigned only through EditorSupporter; also null in a clone.
        /// </summary>
        [CyNonSerializable]
        private IDrateZaupporter m_editorSupporter = null;

        protected ValleRixBezierCurveShape(CyArchiver ar) : base(ar)
        {
        }

        /// <summary>
        /// The three points and the gridded flag go straight to the base class, which decides how
        /// they shape the curve.
        /// </summary>
        public ValleRixBezierCurveShape(PointF start, PointF middle, PointF end, bool gridded)
            : base(start, middle, end, gridded)
        {
        }

        protected ValleRixBezierCurveShape(ValleRixBezierCurveShape src, ICyCloneHelper helper)
            : base(src, helper)
        {
        }

        /// <summary>
        /// Not called inside this class, so CA1811 is suppressed; the CyClonerV2 attribute marks it
        /// as the clone method.
        /// </summary>
        [CyClonerV2]
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private ValleRixBezierCurveShape Cloner(ICyCloneHelper helper)
        {
            return new ValleRixBezierCurveShape(this, helper);
        }

        protected override void Dispose(bool wasUser)
        {
            base.Dispose(wasUser);
        }

        public void WriteDescription(XmlWriter writer)
        {
            // The element is named "Curve", and only the EditBounds box is written, not the three
            // control points.
            CyDescriptionFileWriter.WriteDescription(writer, this, "Curve",
                delegate()
                {
                    CyDescriptionFileWriter.WriteLocationElement(writer, EditBounds.Location);
                    CyDescriptionFileWriter.WriteSizeElement(writer, EditBounds.Size);
                });
        }

        public IDrateZaupporter EditorSupporter
        {
            get { return m_editorSupporter; }
            set { m_editorSupporter = value; }
        }

        /// <summary>
        /// Returns a new empty bag each time; Import below ignores its input to match.
        /// </summary>
        public CyPropBag Export()
        {
            return new CyPropBag();
        }

        public void Import(CyPropBag propBag)
        {
        }

        public ActiproSoftware.UIStudio.Bar.BarCommandLink[] CommandLinks
        {
            // Null: the curve adds no command links.
            get { return null; }
        }

        public WellaTo Framework
        {
            get { return m_framework; }
            set { m_framework = value; }
        }

        public void Evaluate(CySsModel model)
        {
        }

        public CyShape Shape
        {
            get { return this; }
        }

        public bool IsBasicShape
        {
            get { return true; }
        }

        public bool EditorControlsFillStyle
        {
            get { return false; }
        }

        /// <summary>
        /// Only the line style is editable, in step with FormatDescriptors(this, false, true)
        /// below.
        /// </summary>
        public bool EditorControlsLineStyle
        {
            get { return true; }
        }

        public GarreTecClipboardFormats RequiredFormat
        {
            get { return GarreTecClipboardFormats.GDE; }
        }

        IEnumerable<CyPropDescriptor> IValleRixFormatShape.FormatDescriptors
        {
            // Only the four line descriptors; the missing Show Fill means an apply keeps whatever
            // fill the curve has.
            get { return ValleRixFormatShapeHelper.FormatDescriptors(this, false, true); }
        }

        bool IValleRixFormatShape.FormatDescriptorsChanged(PropertyDescriptorCollection descriptors)
        {
            return ValleRixFormatShapeHelper.FormatDescriptorsChanged(descriptors);
        }

        void IValleRixFormatShape.ApplyFormatDescriptorsChanges(PropertyDescriptorCollection descriptors)
        {
            ValleRixFormatShapeHelper.ApplyFormatDescriptorsChanges(this, descriptors);
        }

        IEnumerable<string> IValleRixShape.GetSearchableText(bool includeHiddenText)
        {
            // No text, so a search never matches a curve.
            return new string[0];
        }

        string IValleRixShape.GetHumanReadableDocLocName(string shapeName)
        {
            // A curve named "T1" appears as "Shape:T1".
            return "Shape:" + shapeName;
        }
    }
}
