/*
 * Serializable group of shapes that plugs into the editor's IValleRixShape and
 * IValleRixFormatShape interfaces. Whenever its EditorSupporter is set, or children are added, the
 * supporter is copied onto each child, so one assignment at the top reaches a whole tree of nested
 * groups. Preference updates are forwarded to each child in the same way. Cloning runs through the
 * private Cloner and the protected copy constructor.
 */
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
    [Guid("AFE5DC13-29DA-4e7d-B83F-808A681D4FD4"),
     DebuggerDisplay(""),
     CySerializable(Version = 1),
     CyTypeMapper()]
    public class ValleRixGroupedShape : CyGroupedShape, IValleRixFormatShape, IValleRixShape
    {
        [CyNonSerializable]
        private WellaTo m_framework;

        /// <summary>
        /// Held here and copied onto the children by the EditorSupporter setter and by Add.
        /// </summary>
        [CyNonSerializable]
        private IDrateZaupporter m_editorSupporter;

        #region Constructors

        public ValleRixGroupedShape()
        {
        }

        /// <summary>
        /// Hands the archiver to the base class; this class reads nothing more from it.
        /// </summary>
        protected ValleRixGroupedShape(CyArchiver ar)
            : base(ar)
        {
        }

        public ValleRixGroupedShape(CyShape[] shapes)
            : base(shapes)
        {
        }
        #endregion

        #region Cloning

        /// <summary>
        /// Its own body copies neither m_framework nor m_editorSupporter, so a clone gets only what
        /// the base constructor copies.
        /// </summary>
        protected ValleRixGroupedShape(ValleRixGroupedShape src, ICyCloneHelper helper)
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
        private ValleRixGroupedShape Cloner(ICyCloneHelper helper)
        {
            var clone = new ValleRixGroupedShape(this, helper);
            return clone;
        }

        #endregion

        protected override void Dispose(bool wasUser)
        {
            base.Dispose(wasUser);
        }

        public void WriteDescription(XmlWriter writer)
        {
            // Uses the "GroupedShape" element name, the same one the composite shape writes; the
            // callback adds only location and size from EditBounds.
            CyDescriptionFileWriter.WriteDescription(writer, this, "GroupedShape", () =>
                {
                    CyDescriptionFileWriter.WriteLocationElement(writer, EditBounds.Location);
                    CyDescriptionFileWriter.WriteSizeElement(writer, EditBounds.Size);
                });
        }
        
        public override void Add(params CyShape[] shapes)
        {
            // Children are added first and then given the supporter. Every shape passed must
            // implement IValleRixShape, or the cast throws after base.Add has run. Unlike the
            // composite, this override is not sealed.
            base.Add(shapes);
            
            // Update editor support
            var me = (IValleRixShape)this;
            // The query is lazy, so each cast runs inside the loop: if the third shape fails the
            // cast, the first two already hold the supporter.
            foreach (var gsc in
                from shape in shapes
                let gsc = (IValleRixShape)shape
                select gsc)
            {
                gsc.EditorSupporter = me.EditorSupporter;
            }
        }

        /// <summary>
        /// Does not call the base method; each child, including nested groups, updates itself.
        /// </summary>
        public override void UpdateFromPreferences()
        {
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
                // Every child must implement IValleRixShape, or the cast throws InvalidCastException.
                foreach (IValleRixShape gdeShape in Shapes)
                {
                    // A nested group's own setter repeats this loop, so the value reaches every
                    // level.
                    gdeShape.EditorSupporter = m_editorSupporter;
                }
            }
        }

        public CyPropBag Export()
        {
            // Always a new, empty bag, and Import ignores its argument, so nothing is carried
            // through an export and import.
            return new CyPropBag();
        }
        public void Import(CyPropBag propBag)
        {
        }
        public virtual ActiproSoftware.UIStudio.Bar.BarCommandLink[] CommandLinks
        {
            // Callers get null, not an empty array.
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

        /// <summary>
        /// True here, while the other shapes in these files return false for both style flags.
        /// </summary>
        public bool EditorControlsFillStyle
        {
            get { return true; }
        }

        public bool EditorControlsLineStyle
        {
            get { return true; }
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
            // Returns an empty sequence, so this method offers none of the children's text, unlike
            // the composite shape, which walks its children.
            return new string[0];
        }

        string IValleRixShape.GetHumanReadableDocLocName(string shapeName)
        {
            // For a shapeName of "U1" this returns "Shape:U1"; a null name gives just "Shape:".
            return "Shape:" + shapeName;
        }
        public GarreTecClipboardFormats RequiredFormat
        {
            get { return GarreTecClipboardFormats.GDE; }
        }
        #endregion
    }
}
