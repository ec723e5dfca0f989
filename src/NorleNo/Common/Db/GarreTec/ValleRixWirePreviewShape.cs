/*
 * Preview shape for a wire whose look is recomputed by SetupAppearance each time Type, IsWide or
 * EditorSupporter is set. Appearance comes from the supporter's shape preferences, or the global
 * ones when no supporter is set, plus the canvas art supplies while on a canvas. It implements
 * IValleRixShape only, writes nothing to the description file and asks for no clipboard format.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Xml;
using NorleNo.Common.Base;
using NorleNo.Common.GdeGfxlib;

namespace NorleNo.Common.Db.GarreTec
{
	[Guid("A891798B-E9C5-4918-AB50-42BE62535533"),
	 CySerializable(Version = 1),
	 CyTypeMapper()]
	public class ValleRixWirePreviewShape : CyWirePreviewShape, IValleRixShape
	{
        public CyTermType Type
        {
            get { return m_type; }
            // Each set restyles at once; the constructors don't call SetupAppearance, so a new
            // preview keeps the base styling until one of the three setters runs.
            set
            {
                m_type = value;
                SetupAppearance();
            }
        }
        private CyTermType m_type = CyTermType.DIGITAL;

        public bool IsWide
        {
            get { return m_isWide; }
            // Like Type, each set restyles, so setting both Type and IsWide runs SetupAppearance
            // twice.
            set
            {
                m_isWide = value;
                SetupAppearance();
            }
        }
        private bool m_isWide = false;

        [CyNonSerializable]
        private NorleNo.Framework.WellaTo m_framework;

        [CyNonSerializable]
	    private IDrateZaupporter m_editorSupporter;

		#region Constructors

		/// <summary>
		/// used for serialization
		/// </summary>
		/// <param name="ar">the archiver for serialization</param>
		protected ValleRixWirePreviewShape(CyArchiver ar) : base(ar)
		{
		}

		/// <summary>
		/// Used to create a ValleRixWirePreviewShape object
		/// </summary>
		public ValleRixWirePreviewShape()
		{
		}

		/// <summary>
		/// List of points
		/// </summary>
		public ValleRixWirePreviewShape(List<PointF> points) : base(points)
		{
		}

		/// <summary>
		/// Array of points
		/// </summary>
		public ValleRixWirePreviewShape(PointF[] points) : base(points)
		{
		}

		#endregion

		protected override void Dispose(bool wasUser)
		{
			base.Dispose(wasUser);
		}
		
        /// <summary>
        /// Empty, so this shape adds nothing to a description file.
        /// </summary>
        public void WriteDescription(XmlWriter writer)
        {
        }

        /// <summary>
        /// Uses the editor's preferences when a supporter is set and the global
        /// GarreTecShapePreferences otherwise; art supplies are passed only while the shape is on a
        /// canvas.
        /// </summary>
        private void SetupAppearance()
        {
            // Setup the appearance
            var preferences = EditorSupporter != null ? EditorSupporter.ShapePreference : GarreTecShapePreferences.ShapePreference;

            // Canvas is read only while IsOnCanvas is true; otherwise GetWireStyles gets null
            // supplies.
            CyArtSupplies supplies = IsOnCanvas ? Canvas.ArtSupplies : null;

            var style = CyWireShape.GetWireStyles(preferences, supplies, Type, IsWide);
            
            // Set before the null check, so the dot size follows the preferences even when no
            // style is returned.
            SolderDotDiameter = preferences.WireDotSize;

            // With a null style the previous styles stay in place.
            if (style != null)
            {
                SetAllStyles(style);
            }
        }

        public IDrateZaupporter EditorSupporter
        {
            get { return m_editorSupporter; }
            // Restyles at once, so changing the supporter also changes the wire style and dot
            // size.
            set
            {
                m_editorSupporter = value;
                SetupAppearance();
            }
        }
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
        public NorleNo.Framework.WellaTo Framework
        {
            get { return m_framework; }
            set { m_framework = value; }
        }
        public void Evaluate(CySsModel model) { }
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

        IEnumerable<string> IValleRixShape.GetSearchableText(bool includeHiddenText)
        {
            return new string[0];
        }

        string IValleRixShape.GetHumanReadableDocLocName(string shapeName)
        {
            return "Shape:" + shapeName;
        }

        public GarreTecClipboardFormats RequiredFormat
        {
            // NONE, where the other shapes here ask for GDE.
            get { return GarreTecClipboardFormats.NONE; }
        }
	}
}
