using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;
using NorleNo.Common.Base;
using NorleNo.Common.GdeGfxlib;
using NorleNo.Framework;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// Composite of shapes that passes its EditorSupporter down to every child and gathers
    /// searchable text from its children, including hidden ones when asked.
    /// </summary>
    [Guid("8DE24A83-118F-4750-A410-0FD13C04C05B"),
     DebuggerDisplay(""),
     CySerializable(Version = 1),
     CyTypeMapper()]
    public class ValleRixCompositeShape : CyCompositeShape, IValleRixFormatShape, IValleRixShape
    {
        [CyNonSerializable]
        private WellaTo m_framework;

        [CyNonSerializable]
        private IDrateZaupporter m_editorSupporter;

        #region Constructors

        public ValleRixCompositeShape()
        {
        }

        protected ValleRixCompositeShape(CyArchiver ar)
            : base(ar)
        {
        }

        public ValleRixCompositeShape(CyShape[] shapes)
            : base(shapes)
        {
        }
        #endregion

        #region Cloning

        /// <summary>
        /// Copies through the base only; m_framework and m_editorSupporter are not copied, so the
        /// clone has neither until they are assigned.
        /// </summary>
        protected ValleRixCompositeShape(ValleRixCompositeShape src, ICyCloneHelper helper)
            : base(src, helper)
        {
        }


        #endregion

        protected override void Dispose(bool wasUser)
        {
            base.Dispose(wasUser);
        }

        public void WriteDescription(XmlWriter writer)
        {
            // Written under the same "GroupedShape" element name as ValleRixGroupedShape, with
            // location and size taken from EditBounds.
            CyDescriptionFileWriter.WriteDescription(writer, this, "GroupedShape", () =>
                {
                    CyDescriptionFileWriter.WriteLocationElement(writer, EditBounds.Location);
                    CyDescriptionFileWriter.WriteSizeElement(writer, EditBounds.Size);
                });
        }

        public override sealed void Add(params CyShape[] shapes)
        {
            // Children are added first and then given the supporter. Every shape passed must
            // implement IValleRixShape, or the cast throws InvalidCastException after base.Add has
            // already run.
            base.Add(shapes);

            // Update editor support
            var me = (IValleRixShape)this;
            foreach (var gsc in
                from shape in shapes
                let gsc = (IValleRixShape)shape
                select gsc)
            {
                gsc.EditorSupporter = me.EditorSupporter;
            }
        }

        /// <summary>
        /// This is the preferred method of supplying a cloner.
        /// Signature must -- parameter name is helper
        /// </summary>
        /// <param name="helper">the clone helper</param>
        /// <returns>a clone of self</returns>
        [CyClonerV2]
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private ValleRixCompositeShape Cloner(ICyCloneHelper helper)
        {
            // Has no caller in the code; the CyClonerV2 attribute marks it for the cloning
            // support, hence the CA1811 suppression.
            var clone = new ValleRixCompositeShape(this, helper);
            return clone;
        }

        public override void UpdateFromPreferences()
        {
            // Only the children are refreshed; base.UpdateFromPreferences is not called.
            foreach (var shape in Shapes)
            {
                shape.UpdateFromPreferences();
            }
        }

        #region IValleRixShape Members

        public virtual IDrateZaupporter EditorSupporter
        {
            get { return m_editorSupporter; }
            set
            {
                m_editorSupporter = value;
                // Every child must implement IValleRixShape, or the cast throws. Nested groups pass
                // the supporter further down through their own setters.
                foreach (IValleRixShape gdeShape in Shapes)
                {
                    gdeShape.EditorSupporter = m_editorSupporter;
                }
            }
        }

        public CyPropBag Export()
        {
            return new CyPropBag();
        }
        public void Import(CyPropBag propBag)
        {
        }
        public virtual ActiproSoftware.UIStudio.Bar.BarCommandLink[] CommandLinks
        {
            get { return null; }
        }
        public NorleNo.Framework.WellaTo Framework
        {
            get { return m_framework; }
            set { m_framework = value; }
        }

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
            // Accumulate the text from the sub shapes
            var text = new Dictionary<string, string>();
            Apply(subShape =>
                {
                    // Apply can hand back this shape itself, and skipping it keeps this method
                    // from calling itself. Hidden children are left out unless includeHiddenText
                    // is set, and each child is asked with the same includeHiddenText.
                    if (subShape != this && (includeHiddenText || subShape.Visible))
                    {
                        var gdeShape = subShape as IValleRixShape;
                        if (gdeShape != null)
                        {
                            foreach (string s in gdeShape.GetSearchableText(includeHiddenText))
                            {
                                // The dictionary serves as a set: two children that both read
                                // "CLK" yield a single "CLK".
                                text[s] = null;
                            }
                        }
                    }
                });

            // Return collection
            return text.Keys;
        }

        string IValleRixShape.GetHumanReadableDocLocName(string shapeName)
        {
            return "Shape:" + shapeName;
        }

        public GarreTecClipboardFormats RequiredFormat
        {
            get { return GarreTecClipboardFormats.GDE; }
        }

        #endregion
    }
}
