/*
 * Rounded-rectangle shape that implements the editor's IValleRixShape and IValleRixFormatShape
 * interfaces without children, so its EditorSupporter is only stored, not passed on. Its
 * constructors hand geometry and radius straight to CyRoundRectShape, and its description is
 * written under the "RoundedRectangle" element with the bounds from EditBounds.
 */
using System;
using System.Collections.Generic;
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
    /// Unlike the grouped and table shapes, no DebuggerDisplay attribute is applied here.
    /// </summary>
    [Guid("988ddefb-9e9d-4588-8421-09b9189a1676"),
     CySerializable(Version = 1),
     CyTypeMapper()]
    public class ValleRixRoundRectShape : CyRoundRectShape, IValleRixFormatShape, IValleRixShape
    {
        [CyNonSerializable]
        private WellaTo m_framework;

        [CyNonSerializable]
        private IDrateZaupporter m_editorSupporter;

        #region Constructors

        /// <summary>
        /// Hands the archiver to the base class and reads nothing more from it.
        /// </summary>
        protected ValleRixRoundRectShape(CyArchiver ar)
            : base(ar)
        {
        }

        /// <summary>
        /// Every public constructor passes its arguments to the matching base constructor
        /// unchanged; there is no public parameterless one, so a radius must always be given.
        /// </summary>
        public ValleRixRoundRectShape(RectangleF rect, float radius)
            : base(rect, radius)
        {
        }

        public ValleRixRoundRectShape(PointF location, SizeF size, float radius)
            : base(location, size, radius)
        {
        }

        public ValleRixRoundRectShape(PointF location, float width, float height, float radius)
            : base(location, width, height, radius)
        {
        }

        public ValleRixRoundRectShape(float x, float y, float width, float height, float radius)
            : base(x, y, width, height, radius)
        {
        }

        #endregion

        #region Cloning

        /// <summary>
        /// Its own body copies neither m_framework nor m_editorSupporter.
        /// </summary>
        protected ValleRixRoundRectShape(ValleRixRoundRectShape src, ICyCloneHelper helper)
            : base(src, helper)
        {
        }
        
        /// <summary>
        /// This is the preferred method of supplying a cloner.
        /// Signature must -- parameter name is helper
        /// </summary>
        /// <param name="helper">the clone helper</param>
        /// <returns>a clone of self</returns>
        [CyClonerV2]
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private ValleRixRoundRectShape Cloner(ICyCloneHelper helper)
        {
            var clone = new ValleRixRoundRectShape(this, helper);
            return clone;
        }

        #endregion

        protected override void Dispose(bool wasUser)
        {
            base.Dispose(wasUser);
        }

        public void WriteDescription(XmlWriter writer)
        {
            // The callback adds only location and size elements from EditBounds; the radius is not
            // among them.
            CyDescriptionFileWriter.WriteDescription(writer, this, "RoundedRectangle", () =>
            {
                CyDescriptionFileWriter.WriteLocationElement(writer, EditBounds.Location);
                CyDescriptionFileWriter.WriteSizeElement(writer, EditBounds.Size);
            });
        }

        #region IValleRixShape Members

        /// <summary>
        /// Unlike the grouped shape, this property is not virtual and touches no other shape.
        /// </summary>
        public IDrateZaupporter EditorSupporter
        {
            get { return m_editorSupporter; }
            set
            {
                m_editorSupporter = value;
            }
        }
        public CyPropBag Export()
        {
            // Always a new, empty bag, and Import ignores its argument.
            return new CyPropBag();
        }
        public void Import(CyPropBag propBag)
        {
        }
        public ActiproSoftware.UIStudio.Bar.BarCommandLink[] CommandLinks
        {
            // Not virtual here; callers get null, not an empty array.
            get { return null; }
        }
        public NorleNo.Framework.WellaTo Framework
        {
            get { return m_framework; }
            set { m_framework = value; }
        }

        /// <summary>
        /// Does nothing with the model.
        /// </summary>
        public void Evaluate(CySsModel model)
        { }

        public CyShape Shape
        {
            get { return this; }
        }

        public bool IsBasicShape
        {
            get { return true; }
        }

        /// <summary>
        /// The editor does not control fill or line style here, unlike ValleRixGroupedShape.
        /// </summary>
        public bool EditorControlsFillStyle
        {
            get { return false; }
        }

        public bool EditorControlsLineStyle
        {
            get { return false; }
        }


        IEnumerable<CyPropDescriptor> IValleRixFormatShape.FormatDescriptors
        {
            // Both flags are passed as true, as in the other format shapes.
            get { return ValleRixFormatShapeHelper.FormatDescriptors(this, true, true); }
        }

        bool IValleRixFormatShape.FormatDescriptorsChanged(System.ComponentModel.PropertyDescriptorCollection descriptors)
        {
            return ValleRixFormatShapeHelper.FormatDescriptorsChanged(descriptors);
        }

        void IValleRixFormatShape.ApplyFormatDescriptorsChanges(System.ComponentModel.PropertyDescriptorCollection descriptors)
        {
            ValleRixFormatShapeHelper.ApplyFormatDescriptorsChanges(this, descriptors);
        }

        IEnumerable<string> IValleRixShape.GetSearchableText(bool includeHiddenText)
        {
            // Contributes no searchable text.
            return new string[0];
        }

        string IValleRixShape.GetHumanReadableDocLocName(string shapeName)
        {
            // For "R2" the result is "Shape:R2".
            return "Shape:" + shapeName;
        }
        public GarreTecClipboardFormats RequiredFormat
        {
            // Same GDE clipboard format as the grouped and table shapes.
            get { return GarreTecClipboardFormats.GDE; }
        }
        #endregion
    }
}
