/*
 * An arc shape that the editors' property grid can format: CyArcShape supplies geometry and
 * drawing, and the IValleRixFormatShape members hand the line style to ValleRixFormatShapeHelper
 * for showing and applying edits. The grid shows line descriptors only, never fill ones. Cloning
 * runs through the private Cloner, which calls the copy constructor. Properties, evaluation and
 * text search are empty for this shape, so it takes part only through its geometry and line style.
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
    /// An arc drawn on a design sheet (arc tool of the editors).
    /// </summary>
    [Guid("CE587633-8C40-40B8-B10E-5D64C3CA7653")]
    [CySerializable(Version = 1)]
    [CyTypeMapper]
    public class ValleRixArcShape : CyArcShape, IValleRixFormatShape
    {
        /// <summary>
        /// Set only through the Framework property; the copy constructor does not copy it, so a
        /// clone starts with null.
        /// </summary>
        [CyNonSerializable]
        private WellaTo m_framework = null;
        /// <summary>
        /// Set only through EditorSupporter; like m_framework, it is null in a clone until assigned
        /// again.
        /// </summary>
        [CyNonSerializable]
        private IDrateZaupporter m_editorSupporter = null;

        protected ValleRixArcShape(CyArchiver ar) : base(ar)
        {
        }

        public ValleRixArcShape(PointF center, float width, float height, float startAngle, float sweepAngle)
            : base(center, width, height, startAngle, sweepAngle)
        {
        }

        public ValleRixArcShape(RectangleF ellipseBounds, float startAngle, float sweepAngle)
            : base(ellipseBounds, startAngle, sweepAngle)
        {
        }

        /// <summary>
        /// Copies nothing of this class's own, since both fields are left at null.
        /// </summary>
        protected ValleRixArcShape(ValleRixArcShape src, ICyCloneHelper helper)
            : base(src, helper)
        {
        }

        /// <summary>
        /// Nothing in this class calls this, hence the suppressed CA1811; the CyClonerV2 attribute
        /// marks it as the cloning entry point.
        /// </summary>
        [CyClonerV2]
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private ValleRixArcShape Cloner(ICyCloneHelper helper)
        {
            return new ValleRixArcShape(this, helper);
        }

        protected override void Dispose(bool wasUser)
        {
            base.Dispose(wasUser);
        }

        public void WriteDescription(XmlWriter writer)
        {
            // Writes an "Arc" element whose location and size come from EditBounds, the bounding
            // box, so the start and sweep angles are not part of the description.
            CyDescriptionFileWriter.WriteDescription(writer, this, "Arc",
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
        /// Always returns an empty bag, and Import ignores what it gets, so the arc has no custom
        /// properties to round-trip.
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
            get { return null; }
        }

        public WellaTo Framework
        {
            get { return m_framework; }
            set { m_framework = value; }
        }

        /// <summary>
        /// Left empty: there is nothing in the model for an arc to compute.
        /// </summary>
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

        /// <summary>
        /// False here and true for the line style, to match the useFill false and useLine true
        /// passed to FormatDescriptors below.
        /// </summary>
        public bool EditorControlsFillStyle
        {
            get { return false; }
        }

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
            // Yields Line color, Line width, Line style and Show Line. With no fill entries,
            // applying the changes falls back to the current fill, so the fill stays as it was.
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
            // Always empty, so a text search never finds this shape.
            return new string[0];
        }

        string IValleRixShape.GetHumanReadableDocLocName(string shapeName)
        {
            // For example, a shape named "Arc1" is shown as "Shape:Arc1".
            return "Shape:" + shapeName;
        }
    }
}
