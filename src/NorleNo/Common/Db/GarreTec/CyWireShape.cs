/*
 * Models one straight schematic wire segment: two end points, an optional attached label, a net
 * name and a connection node in the schematic's connectivity graph. Every change of end points
 * passes through JamPoints and then NormalizeWirePoints, which keeps Point1 at the left or upper
 * end, rebuilds the cached CyBox and calls ChangedConnectable to queue this wire and its
 * neighbours as merge candidates and mark the node dirty. Renaming releases the current signal
 * segment, rewrites the name and label text, then reacquires a segment by canonical name.
 * End-point drags stage positions in m_editPoint1/m_editPoint2 until EditCommit applies them.
 * Commands bind lazily to the framework, and the nested WireNetFinder walks the neighbours breadth
 * first to collect connected wires.
 */
namespace NorleNo.Common.Db.GarreTec
{
    using ActiproSoftware.UIStudio.Bar;
    using NorleNo.Common.Base;
    using NorleNo.Common.Db;
    using NorleNo.Common.Db.GarreTec.Properties;
    using NorleNo.Common.GdeGfxlib;
    using NorleNo.Framework;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Windows.Forms;
    using System.Xml;

    /// <summary>
    /// Serialized at version 4; DeserFixup forces the terminal type to DIGITAL for data written by
    /// an earlier version.
    /// </summary>
    [DebuggerDisplay("WS: Name={ShapeName} Pt1={Point1} Pt2={Point2}"), CySerializable(Version = 4), CyTypeMapper]
    [Guid("DC68768D-EA6F-4982-8650-6224B7FBF896")]
    public class CyWireShape : CyShape, ICyConnectable, IEnumerable<ICyConnectable>, IEnumerable, ICyBossShape, IValleRixShape, IDisposable, ICyPropEdit, ICyCommandTarget, ICyTextFashionConsultant, ICyModelHighlightShape, IValleRixShapeWithToolTip
    {
        /// <summary>
        /// Shared command ids. CommandLinks registers handlers for ShowHideLabelId, FindTraceId and
        /// SelectSegmentId, and IsValid decides when each one is enabled.
        /// </summary>
        [CyNonSerializable]
        public static readonly CyCommandID ShowHideLabelId = CyCommandID.ObtainID(GarreTecResource.ShapeCategory, GarreTecResource.ShowHideLabel);
        [CyNonSerializable]
        public static readonly CyCommandID EditWireLabelId = CyCommandID.ObtainID(GarreTecResource.ShapeCategory, GarreTecResource.EditWireLabelCmdName);
        [CyNonSerializable]
        public static readonly CyCommandID FindTraceId = CyCommandID.ObtainID(GarreTecResource.ShapeCategory, GarreTecResource.FindWireTrace);
        [CyNonSerializable]
        public static readonly CyCommandID SelectSegmentId = CyCommandID.ObtainID(GarreTecResource.ShapeCategory, GarreTecResource.SelectWireSegment);
        /// <summary>
        /// After NormalizeWirePoints, m_point1 is the smaller-X end of a horizontal wire or the
        /// smaller-Y end of any other wire. For example (40,10),(10,10) is stored as
        /// (10,10),(40,10).
        /// </summary>
        private CyPointF m_point1;
        private CyPointF m_point2;
        private GarreTecName m_userName;
        private CyAttachedAnnotation m_annotation;
        private CyVector<CyDirective> m_directives;
        private string m_stickyAutoName;
        private CyTermType m_type;
        /// <summary>
        /// Not serialized, so it is rebuilt in the point setters, JamPoints and DeserFixup.
        /// ICyConnectable.Box hands it to the connectivity code.
        /// </summary>
        [CyNonSerializable]
        private CyBox m_box;
        /// <summary>
        /// Set by MaybeAcquireSignal and cleared by MaybeReleaseSignal. While it is non-null, this
        /// wire is inserted into that segment and holds a WIRE_BY_USER_NAME acquisition on its
        /// signal.
        /// </summary>
        [CyNonSerializable]
        private CySigSeg m_sigSeg;
        /// <summary>
        /// Written only through ICyConnectable.pvt_SetEffectiveName. It feeds IsBus, and therefore
        /// the choice of styles, as well as the tool tip, the search text and the description
        /// output.
        /// </summary>
        [CyNonSerializable]
        private string m_effectiveName;
        /// <summary>
        /// When set, pvt_Draw paints a solder dot at that end, and FindWirePath will not step to a
        /// neighbour through an end that carries a dot.
        /// </summary>
        [CyNonSerializable]
        private bool m_isDot1;
        [CyNonSerializable]
        private bool m_isDot2;
        /// <summary>
        /// Staged end positions for an end-point drag. EditStart seeds them, EditPoint1 and
        /// EditPoint2 change them, EditDraw and OwnerLineCentroid read them, and EditCommit copies
        /// one of them into the real points.
        /// </summary>
        [CyNonSerializable]
        private PointF m_editPoint1;
        [CyNonSerializable]
        private PointF m_editPoint2;
        /// <summary>
        /// Taken from the schematic in AcceptConnectable and handed back in RejectConnectable.
        /// GetEnumerator and GetScrumEnumerator read it without a null check, so enumerating
        /// neighbours requires AcceptConnectable to have run.
        /// </summary>
        [CyNonSerializable]
        private CyConnNode m_connNode;
        /// <summary>
        /// Derived in SetupWireStyles from the preference WireDotSize. The radius is half the size
        /// and is used to centre each dot on its end point.
        /// </summary>
        [CyNonSerializable]
        private SizeF m_solderDotSize;
        [CyNonSerializable]
        private float m_solderDotRadius;
        [CyNonSerializable]
        private bool m_hasHighlight;
        /// <summary>
        /// The command host. Assigning a new one through Framework first unregisters every handler
        /// this wire registered on the old one.
        /// </summary>
        [CyNonSerializable]
        private WellaTo m_framework;
        [CyNonSerializable]
        private IDrateZaupporter m_editorSupporter;
        /// <summary>
        /// Built once, on the first read of CommandLinks while a framework is present.
        /// </summary>
        [CyNonSerializable]
        private BarCommandLink[] m_links;

        /// <summary>
        /// Computes the box before normalizing, because NormalizeWirePoints may swap the ends and
        /// rebuild it. A supplied label is bound to this wire as its boss, made editable with a
        /// signal-name editor and placed at the grid-snapped midpoint. The type starts as DIGITAL,
        /// so the first SetupWireStyles call picks the digital wire or bus styles.
        /// </summary>
        public CyWireShape(PointF point1, PointF point2, CyAttachedAnnotation ann)
        {
            this.m_point1 = new CyPointF(point1);
            this.m_point2 = new CyPointF(point2);
            this.m_box = new CyBox(this.Point1.X, this.Point1.Y, this.Point2.X, this.Point2.Y);
            this.NormalizeWirePoints();
            this.m_userName = new GarreTecName(GarreTecNameType.NETNAME);
            this.m_annotation = ann;
            if (null != this.m_annotation)
            {
                this.m_annotation.Boss = this;
                this.m_annotation.Editable = true;
                this.m_annotation.CustomEditor = new CySignalNameEditor();
                this.m_annotation.MoveTo(this.GetWireMidPoint());
            }
            this.m_directives = new CyVector<CyDirective>();
            this.m_type = CyTermType.DIGITAL;
            this.SetupWireStyles();
        }

        /// <summary>
        /// Used when loading from an archive. Serialized fields come from the base loading path,
        /// and the non-serialized caches such as the box, styles and label editor are rebuilt in
        /// DeserFixup.
        /// </summary>
        protected CyWireShape(CyArchiver ar) : base(ar)
        {
        }
        
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private CyWireShape(CyWireShape src, ICyCloneHelper helper) : base(src, helper)
        {
            // The points, the name and the directives are copied as new objects. The cached box,
            // signal and node are left unset.
            this.m_point1 = new CyPointF(src.m_point1.PointF);
            this.m_point2 = new CyPointF(src.m_point2.PointF);
            this.m_userName = new GarreTecName(src.m_userName);
            // The label is looked up through the clone helper instead of being copied here, so the
            // clone is tied to whatever item the helper produced for the source label.
            this.m_annotation = (CyAttachedAnnotation) helper.GetClonedItem(src.m_annotation);
            this.m_directives = new CyVector<CyDirective>(src.m_directives.Count);
            foreach (CyDirective directive in src.m_directives)
            {
                this.m_directives.Add(new CyDirective(directive));
            }
            this.m_stickyAutoName = src.m_stickyAutoName;
            this.m_type = src.m_type;
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode"), CyClonerV2]
        private CyWireShape Cloner(ICyCloneHelper helper)
        {
            CyWireShape clone = new CyWireShape(this, helper);
            return clone;
        }

        /// <summary>
        /// Writes a "Wire" element through CyDescriptionFileWriter. The delegate adds the effective
        /// name, the display name of the terminal type, and one point element per end together with
        /// that end's dot flag.
        /// </summary>
        public void WriteDescription(XmlWriter writer)
        {
            CyDescriptionFileWriter.WriteDescription(writer, this, "Wire", delegate
            {
                writer.WriteAttributeString("effectiveName", this.EffectiveName);
                writer.WriteAttributeString("type", CyTerminal.GetTermTypeDisplayName(m_type));
                CyDescriptionFileWriter.WritePointElement(writer, "Point1", this.Point1, this.IsDot1);
                CyDescriptionFileWriter.WritePointElement(writer, "Point2", this.Point2, this.IsDot2);
            });
        }
        #region Properties

        /// <summary>
        /// Relies on normalized ends for a non-negative extent. A horizontal wire (10,20)-(40,20)
        /// gives (10,20,30,0); any other wire gets a zero-width rectangle down its Y span.
        /// </summary>
        public override RectangleF AlignBounds
        {
            get
            {
                return this.IsHorizontal ? new RectangleF(this.Point1.X, this.Point1.Y, (this.Point2.X - this.Point1.X), 0) : new RectangleF(this.Point1.X, this.Point1.Y, 0, (this.Point2.Y - this.Point1.Y));
            }
        }

        /// <summary>
        /// Uses exact float equality on Y, so a zero-length wire counts as horizontal, and any wire
        /// whose end Y values differ is treated as vertical.
        /// </summary>
        public bool IsHorizontal
        {
            get
            {
                if (this.m_point1.Y == this.m_point2.Y)
                {
                    return true;
                }
                return false;
            }
        }

        public bool IsVertical
        {
            get
            {
                return !this.IsHorizontal;
            }
        }

        public override PointF Location
        {
            get
            {
                return this.Point1;
            }
        }

        /// <summary>
        /// Setting an end rebuilds the box and renormalizes, so the new value can land in the other
        /// end. With ends (10,0),(40,0), setting Point1 to (50,0) leaves Point1=(40,0) and
        /// Point2=(50,0). No refresh or shape-changed notification is raised here.
        /// </summary>
        public PointF Point1
        {
            get
            {
                return this.m_point1.PointF;
            }
            set
            {
                this.m_point1.PointF = value;
                this.m_box = new CyBox(this.Point1.X, this.Point1.Y, this.Point2.X, this.Point2.Y);
                this.NormalizeWirePoints();
            }
        }

        public PointF Point2
        {
            get
            {
                return this.m_point2.PointF;
            }
            set
            {
                this.m_point2.PointF = value;
                this.m_box = new CyBox(this.Point1.X, this.Point1.Y, this.Point2.X, this.Point2.Y);
                this.NormalizeWirePoints();
            }
        }

        /// <summary>
        /// Reapplies styles because GetWireStyles picks its style set by terminal type.
        /// </summary>
        public CyTermType Type
        {
            get
            {
                return this.m_type;
            }
            set
            {
                this.m_type = value;
                this.SetupWireStyles();
            }
        }

        public GarreTecName UserName
        {
            get
            {
                return this.m_userName;
            }
        }

        public CyAttachedAnnotation Label
        {
            get
            {
                return this.m_annotation;
            }
            set
            {
                this.m_annotation = value;
            }
        }

        public IEnumerable<CyDirective> Directives
        {
            get
            {
                return this.m_directives;
            }
        }

        public int DirectiveCount
        {
            get
            {
                return this.m_directives.Count;
            }
        }

        public string EffectiveName
        {
            get
            {
                return this.m_effectiveName;
            }
        }

        /// <summary>
        /// Parses the effective name as a net name. A width above 1 marks the wire as a bus, which
        /// switches SetupWireStyles to the bus styles.
        /// </summary>
        public bool IsBus
        {
            get
            {
                GarreTecName effectiveName = new GarreTecName(this.EffectiveName, GarreTecNameType.NETNAME);
                if (effectiveName.Width <= 1)
                {
                    return false;
                }
                return true;
            }
        }

        public string StickyAutoName
        {
            get
            {
                return this.m_stickyAutoName;
            }
            set
            {
                this.m_stickyAutoName = value;
            }
        }

        public bool IsDot1
        {
            get
            {
                return this.m_isDot1;
            }
            set
            {
                this.m_isDot1 = value;
            }
        }

        public bool IsDot2
        {
            get
            {
                return this.m_isDot2;
            }
            set
            {
                this.m_isDot2 = value;
            }
        }

        /// <summary>
        /// Reads as false whatever value is assigned, since the setter discards it.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                return false;
            }
            set
            {
            }
        }

        /// <summary>
        /// Hard cast of the tag, so a tag of another type throws InvalidCastException, while Owner
        /// below yields null in that case. Wire, ShapeName and ICyConnectable.Sheet all go through
        /// this property.
        /// </summary>
        public CyCarton Carton
        {
            get
            {
                return (CyCarton) base.Tag;
            }
        }

        /// <summary>
        /// The carton (wire) holding this shape.
        /// </summary>
        public CyCarton Owner
        {
            get { return this.Tag as CyCarton; }
        }

        public CyWire Wire
        {
            get
            {
                return (CyWire) this.Carton;
            }
        }

        /// <summary>
        /// Null when the wire has no carton; MaybeAcquireSignal and MaybeReleaseSignal skip their
        /// work in that case.
        /// </summary>
        public CySsModel SsModel
        {
            get
            {
                if (this.Carton != null)
                {
                    return this.Carton.SsModel;
                }
                return null;
            }
        }

        public CySchematic Schematic
        {
            get
            {
                return (CySchematic) this.SsModel;
            }
        }

        public string ShapeName
        {
            get
            {
                return this.Carton.ShapeName;
            }
        }

        #endregion

        #region ICyConnectable Members

        /// <summary>
        /// Presents the wire to the connectivity code as a LINE that is never a terminal, has no
        /// direction and an UNDEFINED terminal type, and can connect only while visible.
        /// </summary>
        CyConnType ICyConnectable.ConnType
        {
            get
            {
                return CyConnType.LINE;
            }
        }

        bool ICyConnectable.IsConnectable
        {
            get
            {
                return this.Visible;
            }
        }

        CyTermDir ICyConnectable.TermDir
        {
            get
            {
                return CyTermDir.NEVER;
            }
        }

        CyTermType ICyConnectable.TermType
        {
            get
            {
                return CyTermType.UNDEFINED;
            }
        }

        CySheet ICyConnectable.Sheet
        {
            get
            {
                return this.Carton.Sheet;
            }
        }

        bool ICyConnectable.IsTerminal
        {
            get
            {
                return false;
            }
        }

        bool ICyConnectable.IsWire
        {
            get
            {
                return true;
            }
        }

        bool ICyConnectable.IsSheetConn
        {
            get
            {
                return false;
            }
        }

        bool ICyConnectable.IsInstTerm
        {
            get
            {
                return false;
            }
        }

        bool ICyConnectable.IsSchematicTerm
        {
            get
            {
                return false;
            }
        }

        CyTerminal ICyConnectable.AsTerminal
        {
            get
            {
                return null;
            }
        }

        CyBox ICyConnectable.Box
        {
            get
            {
                return this.m_box;
            }
        }

        GarreTecName ICyConnectable.UserName
        {
            get
            {
                return this.m_userName;
            }
        }

        /// <summary>
        /// When present, this supplies the shape preferences (dot size, fonts, styles) in place of
        /// the global GarreTec settings. IsValid reports every command as invalid while it is null.
        /// </summary>
        public IDrateZaupporter EditorSupporter
        {
            get
            {
                return this.m_editorSupporter;
            }
            set
            {
                this.m_editorSupporter = value;
            }
        }
        #endregion
        #region ICyPropEdit Members

        /// <summary>
        /// Property editing is one-way here: Export wraps the wire in CyWireProperties, and Import
        /// leaves the wire unchanged.
        /// </summary>
        public CyPropBag Export()
        {
            CyWireProperties wireProperties = new CyWireProperties(this);
            return wireProperties.PropertyBag;
        }

        public void Import(CyPropBag propBag)
        {
        }

        #endregion

        #region ICyCommandTarget
        /// <summary>
        /// On the first read with a framework set, this creates three command links and registers
        /// their click handlers. The show/hide link is captioned with the name-and-width text, and
        /// only it passes true to CreateCommandLink. With no framework the getter returns null, and
        /// once the array is built later reads return it unchanged.
        /// </summary>
        public BarCommandLink[] CommandLinks
        {
            get
            {
                if (this.m_links == null && this.Framework != null)
                {
                    CyButtonCommand editSpecCommand = CyButtonCommand.Obtain(m_framework, ShowHideLabelId, GarreTecResource.EditNameAndWidthCmdText);
                    CyButtonCommand findTrace = CyButtonCommand.Obtain(m_framework, FindTraceId, GarreTecResource.FindWireTrace);
                    CyButtonCommand selectSegment = CyButtonCommand.Obtain(m_framework, SelectSegmentId, GarreTecResource.SelectWireSegment);
                    this.m_links = new BarCommandLink[] { editSpecCommand.CreateCommandLink(true), findTrace.CreateCommandLink(), selectSegment.CreateCommandLink() };
                    this.m_framework.RegisterCommandHandler(ShowHideLabelId, this, new EventHandler<CyCommandClickedEventArgs>(this.ShowHideLabelClicked));
                    this.m_framework.RegisterCommandHandler(FindTraceId, this, new EventHandler<CyCommandClickedEventArgs>(this.FindTraceClicked));
                    this.m_framework.RegisterCommandHandler(SelectSegmentId, this, new EventHandler<CyCommandClickedEventArgs>(this.SelectSegmentClicked));
                }
                return this.m_links;
            }
        }

        /// <summary>
        /// Unregistering before the swap keeps the old host from calling back into this wire.
        /// Dispose assigns null here to trigger the same cleanup.
        /// </summary>
        public WellaTo Framework
        {
            get
            {
                return this.m_framework;
            }
            set
            {
                if (this.m_framework != null)
                {
                    this.m_framework.UnregisterAllCommandHandlers(this);
                }
                this.m_framework = value;
            }
        }
        #endregion
        #region IValleRixShape Members

        /// <summary>
        /// The editor gets the shape itself and is told that fill and line styles are managed by
        /// the wire rather than by the editor.
        /// </summary>
        public CyShape Shape
        {
            get
            {
                return this;
            }
        }

        public bool IsBasicShape
        {
            get
            {
                return false;
            }
        }

        public bool EditorControlsFillStyle
        {
            get
            {
                return false;
            }
        }

        public bool EditorControlsLineStyle
        {
            get
            {
                return false;
            }
        }

        #endregion
        #region Wire-Specific

        /// <summary>
        /// Fetched from CyApp on every read; used as the fallback when no editor supporter is set.
        /// </summary>
        private GarreTecSettings S3DbSettings
        {
            get
            {
                return CyApp.AquireSettings<GarreTecSettings>();
            }
        }

        /// <summary>
        /// While true, pvt_Draw paints nothing for this wire, including its dots and label.
        /// </summary>
        public bool RubberBanding
        {
            get;
            set;
        }

        /// <summary>
        /// Takes the arithmetic middle along the wire's axis, for example (12,0) for a wire from
        /// (0,0) to (24,0), then snaps it to the nearest point of a 6-unit grid. The constructor
        /// uses this to place a new label.
        /// </summary>
        public PointF GetWireMidPoint()
        {
            PointF wireMidPoint;
            if (this.IsHorizontal)
            {
                wireMidPoint = new PointF(this.m_point1.X + ((this.m_point2.X - this.m_point1.X) / 2.0F), this.m_point1.Y);
            }
            else
            {
                wireMidPoint = new PointF(this.m_point1.X, this.m_point1.Y + ((this.m_point2.Y - this.m_point1.Y) / 2.0F));
            }
            wireMidPoint = CyGfxMethods.GetNearestGridPoint(6.0F, wireMidPoint);
            return wireMidPoint;
        }

        /// <summary>
        /// Every wire is classed as either horizontal or vertical, so the result is true exactly
        /// when one wire is horizontal and the other is not. A zero-length wire counts as
        /// horizontal.
        /// </summary>
        public bool IsPerpendicular(CyWireShape otherWire)
        {
            bool isPerpendicular = true;
            if ((this.IsHorizontal && otherWire.IsHorizontal) || (this.IsVertical && otherWire.IsVertical))
            {
                isPerpendicular = false;
            }
            return isPerpendicular;
        }

        /// <summary>
        /// Needs both wires on the same axis and the same line, then checks whether their spans
        /// share or touch a point; normalized ends keep Point1 at the low end. For example
        /// (0,5)-(10,5) and (10,5)-(20,5) touch and give true, while (0,5)-(10,5) and (12,5)-(20,5)
        /// give false. Perpendicular wires always give false.
        /// </summary>
        public bool Overlaps(CyWireShape otherWire)
        {
            bool foundHit = false;
            if (this.IsHorizontal && otherWire.IsHorizontal)
            {
                if (this.Point1.Y == otherWire.Point1.Y)
                {
                    if ((this.Point1.X == otherWire.Point2.X) || (this.Point2.X == otherWire.Point1.X) || ((this.Point1.X <= otherWire.Point1.X) && (otherWire.Point1.X <= this.Point2.X)) || ((this.Point1.X <= otherWire.Point2.X) && (otherWire.Point2.X <= this.Point2.X)) || ((otherWire.Point1.X <= this.Point1.X) && (this.Point1.X <= otherWire.Point2.X)) || ((otherWire.Point1.X <= this.Point2.X) && (this.Point2.X <= otherWire.Point2.X)))
                    {
                        foundHit = true;
                    }
                }
            }
            if (this.IsVertical && otherWire.IsVertical)
            {
                if (this.Point1.X == otherWire.Point1.X)
                {
                    if ((this.Point1.Y == otherWire.Point2.Y) || (this.Point2.Y == otherWire.Point1.Y) || ((this.Point1.Y <= otherWire.Point1.Y) && (otherWire.Point1.Y <= this.Point2.Y)) || ((this.Point1.Y <= otherWire.Point2.Y) && (otherWire.Point2.Y <= this.Point2.Y)) || ((otherWire.Point1.Y <= this.Point1.Y) && (this.Point1.Y <= otherWire.Point2.Y)) || ((otherWire.Point1.Y <= this.Point2.Y) && (this.Point2.Y <= otherWire.Point2.Y)))
                    {
                        foundHit = true;
                    }
                }
            }
            return foundHit;
        }

        /// <summary>
        /// True only when both ends coincide exactly, meaning the wire has zero length.
        /// </summary>
        public bool IsZluw()
        {
            if (this.Point1.X == this.Point2.X && this.Point1.Y == this.Point2.Y)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Does nothing when both the current given name and the new value are empty, or when the
        /// value equals the current name. Otherwise it releases the signal, stores the name (with
        /// the current Suffix appended on the enabling-sheet path) and pushes the text into the
        /// label, using an empty string for null. Only the normal path marks the connection dirty
        /// and reacquires a signal; the enabling-sheet path leaves the signal released. Styles are
        /// reapplied in both cases.
        /// </summary>
        public void SetUserName(string value, bool enablingSheet)
        {
            bool needToSetName = (this.m_userName == null || string.IsNullOrEmpty(this.m_userName.UserGivenName)) && string.IsNullOrEmpty(value);

            if (!needToSetName && this.m_userName.UserGivenName != value)
            {
                this.MaybeReleaseSignal();
                CySsModel ssModel = this.SsModel;
                if (enablingSheet)
                {
                    this.m_userName.UserGivenName = value + this.m_userName.Suffix;
                }
                else
                {
                    this.m_userName.UserGivenName = value;
                }
                if (null != this.m_annotation)
                {
                    this.m_annotation.JamDisplayText((null != this.m_userName.UserGivenName) ? this.m_userName.UserGivenName : "");
                }
                if (!enablingSheet)
                {
                    this.ChangedConnectable();
                    this.MaybeAcquireSignal();
                }
                this.SetupWireStyles();
            }
        }

        public void SetUserName(string value)
        {
            this.SetUserName(value, false);
        }

        public void SetUserNameForEnablingSheet(string value)
        {
            this.SetUserName(value, true);
        }

        /// <summary>
        /// Overwrites m_sigSeg without releasing the old one, so callers release first, as
        /// SetUserName does. The segment is looked up by canonical name, this wire is inserted, and
        /// the signal is acquired with the WIRE_BY_USER_NAME reason that MaybeReleaseSignal later
        /// releases.
        /// </summary>
        internal void MaybeAcquireSignal()
        {
            if (this.SsModel != null && this.m_userName.BaseName != null) // Case where SsModel is null is when wire is a mask wire cloned for clipboard use
            {
                this.m_sigSeg = this.SsModel.GrabSigSeg(this.m_userName.CanonicalName);
                this.m_sigSeg.pvt_InsertConnectable(this);
                this.m_sigSeg.Signal.pvt_Acquire(CySignalCreator.WIRE_BY_USER_NAME);
            }
        }

        /// <summary>
        /// Undoes MaybeAcquireSignal in reverse order. Clearing m_sigSeg makes a second call do
        /// nothing.
        /// </summary>
        internal void MaybeReleaseSignal()
        {
            if (this.SsModel != null && this.m_sigSeg != null) // Case where SsModel is null is when wire is a mask wire cloned for clipboard use
            {
                this.m_sigSeg.Signal.Release(CySignalCreator.WIRE_BY_USER_NAME);
                this.m_sigSeg.pvt_RemoveConnectable(this);
                this.m_sigSeg = null;
            }
        }
        #endregion
        #region Shape Edit Handling
        public override IEnumerable<ICyEditHandle> GetEditHandles()
        {
            return new ICyEditHandle[] { new CyWireEditHandles(this) };
        }
        #endregion
        #region ICyConnectable
        /// <summary>
        /// Reapplies styles because the bus or plain-wire choice depends on the width parsed from
        /// this name.
        /// </summary>
        void ICyConnectable.pvt_SetEffectiveName(string value)
        {
            this.m_effectiveName = value;
            this.SetupWireStyles();
        }
        #endregion
        #region Overridables

        /// <summary>
        /// Grows the edit bounds by 2 on every side. A horizontal wire (10,20)-(40,20) has edit
        /// bounds (10,20,30,0) and hit bounds (8,18,34,4), so a thin wire can still be picked and
        /// its end points fall inside.
        /// </summary>
        public override RectangleF pvt_CalcMaxHitTestBounds()
        {
            RectangleF hitTestBounds = this.pvt_CalcEditBounds();
            hitTestBounds.Inflate(new SizeF(2.0F, 2.0F));
            return hitTestBounds;
        }

        /// <summary>
        /// Anchors at Point1 with absolute extents, which matches the wire only because
        /// normalization keeps Point1 at the left or upper end.
        /// </summary>
        public override RectangleF pvt_CalcEditBounds()
        {
            RectangleF bounds = new RectangleF(this.m_point1.X, this.m_point1.Y, Math.Abs(this.m_point1.X - this.m_point2.X), Math.Abs(this.m_point1.Y - this.m_point2.Y));
            return bounds;
        }

        /// <summary>
        /// Grows by the larger of the solder dot size and the widest style outline, so dots and
        /// thick lines are repainted. Only a selected or active wire with a visible label also
        /// stretches to cover the label centre.
        /// </summary>
        public override RectangleF pvt_CalcMaxDisplayBounds()
        {
            RectangleF displayBounds = this.pvt_CalcEditBounds();
            float solderSize = (null != this.EditorSupporter) ? this.EditorSupporter.ShapePreference.WireDotSize : this.S3DbSettings.WireDotSize;
            CyStyle widestStyle = this.GetWidestStyle();
            float wideSize = (null != widestStyle) ? widestStyle.OutlineWidth : 0;
            float inflationSize = Math.Max(solderSize, wideSize);
            displayBounds.Inflate(inflationSize, inflationSize);
            if (this.Selected || this.Active)
            {
                // Only a selected or active wire includes the label centre, when it has a
                // label.
                if (null != this.m_annotation && this.m_annotation.Visible)
                {
                    displayBounds = CyRectangleF.Union(displayBounds, this.m_annotation.Center);
                }
            }
            return displayBounds;
        }

        /// <summary>
        /// The node has to be obtained first, because AddNeighbors enumerates this wire's
        /// neighbours through m_connNode. The wire and each neighbour are then queued as merge
        /// candidates.
        /// </summary>
        void ICyConnectable.AcceptConnectable()
        {
            this.m_connNode = this.Schematic.GetConnNode(this);
            this.Schematic.AddMergeCandidate(this.Wire.WireShape);
            this.AddNeighbors(this.Wire);
        }

        /// <summary>
        /// Neighbours are queued and enumerated before the node is returned to the schematic with
        /// PutConnNode, because enumeration needs m_connNode. The highlight is cleared so a
        /// detached wire does not keep its overlay.
        /// </summary>
        void ICyConnectable.RejectConnectable()
        {
            if (this.Schematic != null)
            {
                this.Schematic.RemoveMergeCandidate(this.Wire.WireShape);
                this.AddNeighbors(this.Wire);
            }
            this.HasHighlight = false;
            CySchematic.PutConnNode(this.m_connNode);
            this.m_connNode = null;
        }

        /// <summary>
        /// Every change to the points passes through here by way of NormalizeWirePoints. It queues
        /// this wire and its neighbours for merging when a schematic is present and marks the node
        /// dirty so connectivity is recomputed.
        /// </summary>
        public void ChangedConnectable()
        {
            if (this.Schematic != null)
            {
                this.Schematic.AddMergeCandidate(this.Wire.WireShape);
                this.AddNeighbors(this.Wire);
            }
            if (this.m_connNode != null)
            {
                this.m_connNode.State = CyConnState.DIRTY;
            }
        }

        /// <summary>
        /// Resets the dirty flag that ChangedConnectable sets; does nothing when no node is held.
        /// </summary>
        public void pvt_CleanConnectInfo()
        {
            if (this.m_connNode != null)
            {
                this.m_connNode.State = CyConnState.CLEAN;
            }
        }

        public void pvt_CleanNeighbors()
        {
            if (this.m_connNode != null)
            {
                this.m_connNode.pvt_CleanNeighbors();
            }
        }

        object ICyConnectable.pvt_ConnNode
        {
            get
            {
                return this.m_connNode;
            }
        }

        /// <summary>
        /// Both enumerators forward to the connection node, so they share the precondition noted on
        /// m_connNode.
        /// </summary>
        public IEnumerator<ICyConnectable> GetScrumEnumerator()
        {
            return this.m_connNode.GetScrumEnumerator();
        }

        public IEnumerator<ICyConnectable> GetEnumerator()
        {
            return this.m_connNode.pvt_GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        /// <summary>
        /// Sets and normalizes the ends but, unlike the transform methods, neither refreshes the
        /// display nor raises a shape-changed notification.
        /// </summary>
        public void SetPoints(PointF pt1, PointF pt2)
        {
            this.JamPoints(pt1, pt2);
            this.NormalizeWirePoints();
        }

        /// <summary>
        /// Draws the line with the style's outline pen, then fills each flagged end with a circle
        /// of the outline's brush centred on that end. With a dot size of 6 and Point1 at (10,20),
        /// the dot fills (7,17,6,6). The label is drawn last so it sits on top of the wire.
        /// </summary>
        public override void pvt_Draw(PaintEventArgs e, CyStyle style)
        {
            if(this.RubberBanding)
            {
                return;
            }
            e.Graphics.DrawLine(style.Outline, this.Point1, this.Point2);
            if (this.m_isDot1)
            {
                PointF p = this.Point1;
                PointF location1 = new PointF(p.X - this.m_solderDotRadius, this.Point1.Y - this.m_solderDotRadius);
                RectangleF solderRect1 = new RectangleF(location1, this.m_solderDotSize);
                e.Graphics.FillEllipse(style.Outline.Brush, solderRect1);
            }
            if (this.m_isDot2)
            {
                PointF p = this.Point2;
                PointF location2 = new PointF(p.X - this.m_solderDotRadius, this.Point2.Y - this.m_solderDotRadius);
                RectangleF solderRect2 = new RectangleF(location2, this.m_solderDotSize);
                e.Graphics.FillEllipse(style.Outline.Brush, solderRect2);
            }
            this.DrawAnnotation(e);
        }

        public override bool pvt_DrawOverlayNeeded
        {
            get
            {
                return (this.m_hasHighlight || base.pvt_DrawOverlayNeeded);
            }
        }

        /// <summary>
        /// Paints a half-transparent red (alpha 128) rectangle over the edit bounds widened by the
        /// selection margin while the highlight is on.
        /// </summary>
        public override void pvt_DrawOverlay(bool showShadowSelection, PaintEventArgs e)
        {
            base.pvt_DrawOverlay(showShadowSelection, e);
            if (this.m_hasHighlight)
            {
                CySolidBrush solidBrush = new CySolidBrush(Color.FromArgb(128, Color.Red));
                RectangleF rect = this.EditBounds;
                rect.Inflate(this.SelectionMarginSize, this.SelectionMarginSize);
                e.Graphics.FillRectangle(solidBrush.Brush, rect);
            }
        }

        /// <summary>
        /// Both ends must be inside. RectangleF.Contains excludes the right and bottom edges, so an
        /// end lying exactly on those edges does not count.
        /// </summary>
        public override bool ContainedIn(RectangleF rect)
        {
            if (rect.Contains(this.Point1) && rect.Contains(this.Point2))
            {
                return true;
            }
            return false;
        }

        public override bool IntersectsWith(RectangleF rect)
        {
            return (this.EditBounds.IntersectsWith(rect));
        }

        /// <summary>
        /// Tests against the 2-unit inflated hit bounds. FindWirePath uses this to decide whether a
        /// neighbour's end lies on this wire.
        /// </summary>
        public override bool IsHitting(PointF pt_world)
        {
            return (this.MaxHitTestBounds.Contains(pt_world));
        }

        public void Evaluate(CySsModel model)
        {
        }

        /// <summary>
        /// Display bounds depend on Selected, so selection and editability changes recompute them.
        /// When the wire becomes selected together with its label, the label is made the primary
        /// selection.
        /// </summary>
        public override void pvt_OnStatusChanged(CyStatusChangedEventArgs e)
        {
            CyShape.CyStatus changedStatus = e.ChangedStatus;

            if ((changedStatus == CyShape.CyStatus.Selected) || (changedStatus == CyShape.CyStatus.Editable))
            {
                this.pvt_SetBoundsAndRefresh();
            }
            if (null != this.m_annotation && null != this.Canvas && changedStatus == CyStatus.Selected)
            {
                if (this.Selected && this.m_annotation.Selected)
                {
                    this.Canvas.SetSelectedItems(CySelectionType.PRIMARY, this.m_annotation);
                }
            }
            base.pvt_OnStatusChanged(e);
        }

        /// <summary>
        /// Reapplies styles so the wire picks up the art supplies of the canvas it now lives on.
        /// </summary>
        public void FixupAfterPasteOrUndo()
        {
            this.SetupWireStyles();
        }

        public override void UpdateFromPreferences()
        {
            base.UpdateFromPreferences();
            this.SetupWireStyles();
            if (null != this.m_annotation)
            {
                this.m_annotation.UpdateFromPreferences();
            }
        }

        /// <summary>
        /// Creates a label at the origin using the settings' wire font and a new StringFormat. The
        /// style handed back through defaultStyle has no pen and a brush in the wire font colour.
        /// </summary>
        public static CyAttachedAnnotation CreateAnnotation(string text, out CyStyle defaultStyle)
        {
            defaultStyle = new CyStyle(null, new SolidBrush(CyApp.AquireSettings<GarreTecSettings>().WireFontColor));
            CyAttachedAnnotation annotation = new CyAttachedAnnotation(text, PointF.Empty, CyApp.AquireSettings<GarreTecSettings>().WireFont, new StringFormat());
            return annotation;
        }

        /// <summary>
        /// Snaps the delta to the 6-unit grid before moving, so the wire and its label shift by the
        /// same snapped amount. Points are jammed and then normalized before the bounds refresh and
        /// change notification, so both see the new box.
        /// </summary>
        public override void pvt_SingleMoveBy(float deltaX, float deltaY)
        {
            PointF moveSize = new PointF(deltaX, deltaY);
            moveSize = CyGfxMethods.SnapToGrid(moveSize, 6.0F, CySnapMode.ADDITION);
            Matrix matrix4 = CyShape.GetMatrixMoveBy(moveSize);
            PointF[] points = new PointF[] { this.Point1, this.Point2 };
            matrix4.TransformPoints(points);
            this.JamPoints(points[0], points[1]);
            this.NormalizeWirePoints();
            if (null != this.m_annotation)
            {
                this.m_annotation.pvt_SingleMoveBy(moveSize.X, moveSize.Y);
            }
            this.pvt_SetBoundsAndRefresh();
            this.pvt_OnShapeChanged();
        }

        /// <summary>
        /// Flipping can reverse the end order, which normalization restores. Flipping (10,0)-(40,0)
        /// about x=0 gives (-10,0),(-40,0), which is stored as (-40,0),(-10,0). The label is
        /// flipped about the same snapped point.
        /// </summary>
        public override void pvt_SingleFlipHorizontalAt(PointF pt)
        {
            pt = CyGfxMethods.SnapToGrid(pt, 6.0F, CySnapMode.GRID);
            Matrix matrix2 = CyShape.GetMatrixFlipHorizontalAt(pt);
            PointF[] points = new PointF[] { this.Point1, this.Point2 };
            matrix2.TransformPoints(points);
            this.JamPoints(points[0], points[1]);
            this.NormalizeWirePoints();
            if (null != this.m_annotation)
            {
                this.m_annotation.pvt_SingleFlipHorizontalAt(pt);
            }
            this.pvt_SetBoundsAndRefresh();
            this.pvt_OnShapeChanged();
        }

        public override void pvt_SingleFlipVerticalAt(PointF pt)
        {
            pt = CyGfxMethods.SnapToGrid(pt, 6.0F, CySnapMode.GRID);
            Matrix matrix3 = CyShape.GetMatrixFlipVerticalAt(pt);
            PointF[] points = new PointF[] { this.Point1, this.Point2 };
            matrix3.TransformPoints(points);
            this.JamPoints(points[0], points[1]);
            this.NormalizeWirePoints();
            if (null != this.m_annotation)
            {
                this.m_annotation.pvt_SingleFlipVerticalAt(pt);
            }
            this.pvt_SetBoundsAndRefresh();
            this.pvt_OnShapeChanged();
        }

        /// <summary>
        /// The fixed point is snapped in ANGLE mode. A 90-degree turn makes a horizontal wire
        /// vertical, and normalization then reorders its ends by Y.
        /// </summary>
        public override void pvt_SingleRotateAt(float degrees, PointF fixedPt)
        {
            fixedPt = CyGfxMethods.SnapToGrid(fixedPt, 6.0F, CySnapMode.ANGLE);
            Matrix matrix = CyShape.GetMatrixRotateAt(degrees, fixedPt);
            PointF[] points = new PointF[] { this.Point1, this.Point2 };
            matrix.TransformPoints(points);
            this.JamPoints(points[0], points[1]);
            this.NormalizeWirePoints();
            if (null != this.m_annotation)
            {
                this.m_annotation.pvt_SingleRotateAt(degrees, fixedPt);
            }
            this.pvt_SetBoundsAndRefresh();
            this.pvt_OnShapeChanged();
        }

        /// <summary>
        /// Scaling a wire has no effect.
        /// </summary>
        public override void pvt_SingleScaleAt(float scaleX, float scaleY, PointF fixedPt)
        {
        }

        /// <summary>
        /// When the new text has the same base name as the effective name (compared
        /// case-insensitively), the result is Ok without consulting the schematic. Otherwise the
        /// schematic's IsAssignableWireName supplies the error, and with no schematic the result
        /// stays Ok.
        /// </summary>
        public CyErr Validate(string text)
        {
            CyErr result = CyErr.Ok;
            string newName = new GarreTecName(this.EffectiveName).BaseName;
            string boxName = new GarreTecName(text).BaseName;
            if (!newName.Equals(boxName, StringComparison.OrdinalIgnoreCase))
            {
                if (null != this.Schematic)
                {
                    this.Schematic.IsAssignableWireName(text, out result);
                }
            }
            return result;
        }

        /// <summary>
        /// Text accepted by the label editor goes through the normal renaming path, including
        /// re-acquiring a signal.
        /// </summary>
        public void SetText(string text)
        {
            this.SetUserName(text);
        }

        public string DisplayKind
        {
            get
            {
                return "wire";
            }
        }

        public CyShape Peon
        {
            get
            {
                return this.m_annotation;
            }
        }

        /// <summary>
        /// Reads the label without a null check, so a label must be attached. The field is cleared
        /// before DetachBoss so the wire no longer refers to the label when the detach runs.
        /// </summary>
        public void DetachPeon()
        {
            CyAttachedAnnotation oldAnnotation = this.m_annotation;
            this.m_annotation = null;
            if (null != oldAnnotation.Boss)
            {
                oldAnnotation.DetachBoss();
            }
            this.pvt_SetBoundsAndRefresh();
            this.pvt_OnShapeChanged();
        }

        /// <summary>
        /// When the label's display text differs from a non-empty edit text, it is first copied
        /// into the edit text. Showing clears a hidden label's display text and asks the supporter
        /// to open it for editing. If a custom editor exists and the edit text is empty, the label
        /// is selected and stays hidden. Hiding selects the label and clears its edit text. Both
        /// paths then set visibility, refresh, raise a shape change and close the undoable
        /// modification.
        /// </summary>
        public void ShowHidePeon(bool show)
        {
            bool pv_IsSigSegNameShowing = show;
            if (this.m_annotation != null)
            {
                if (this.m_annotation.DisplayText != null && this.m_annotation.EditText != "" && this.m_annotation.DisplayText != this.m_annotation.EditText)
                {
                    this.m_annotation.JamEditText(this.m_annotation.DisplayText);
                }
                if (pv_IsSigSegNameShowing)
                {
                    if (!this.m_annotation.Visible)
                    {
                        this.m_annotation.JamDisplayText(string.Empty);
                    }
                    if (null != m_editorSupporter)
                    {
                        this.m_editorSupporter.PutAnnotationInEditMode(this.m_annotation);
                    }
                    if (null != this.m_annotation.CustomEditor && ((this.m_annotation.EditText == string.Empty)))
                    {
                        this.Canvas.SetSelectedItems(CySelectionType.PRIMARY, this.Peon);
                        this.m_annotation.JamEditText(string.Empty);
                        pv_IsSigSegNameShowing = false;
                    }
                }
                else
                {
                    this.Canvas.SetSelectedItems(CySelectionType.PRIMARY, this.Peon);
                    this.m_annotation.JamEditText(string.Empty);
                }
                this.m_annotation.Visible = pv_IsSigSegNameShowing;
                this.pvt_SetBoundsAndRefresh();
                this.pvt_OnShapeChanged();
                if (null != m_editorSupporter)
                {
                    this.m_editorSupporter.FinishedUndoableModify();
                }
            }
        }

        /// <summary>
        /// Gives the point the label's owner line aims at while the wire is being edited. An end
        /// drag uses the midpoint of the staged ends, for example (30,0) for (0,0) and (60,0). A
        /// move offsets the centre by the edit translation, and rotate or scale maps the centre
        /// through the edit matrix. In any other case the current centre is returned.
        /// </summary>
        PointF ICyBossShape.OwnerLineCentroid
        {
            get
            {
                if (this.Editing)
                {
                    if (this.m_editMode == CyShape.EditMode.Edit)
                    {
                        return new PointF(((this.m_editPoint1.X + this.m_editPoint2.X) / 2), ((this.m_editPoint1.Y + this.m_editPoint2.Y) / 2));
                    }
                    if (this.m_editMode == CyShape.EditMode.Move || this.m_editMode == CyShape.EditMode.MoveCopy)
                    {
                        return new PointF(this.Center.X + this.m_editTranslation.X, this.Center.Y + this.m_editTranslation.Y);
                    }
                    if (this.m_editMode == CyShape.EditMode.Rotate || this.m_editMode == CyShape.EditMode.Scale || this.m_editMode == CyShape.EditMode.ScaleTo)
                    {
                        using (Matrix matrix = this.GetEditMatrix())
                        {
                            return (CyGfxMethods.ApplyTransform(matrix, this.Center));
                        }
                    }
                }
                return this.Center;
            }
        }

        /// <summary>
        /// The wire does not take over its label's editing; PeonEdit reports Ok without acting.
        /// </summary>
        public bool HandlesEdits
        {
            get
            {
                return false;
            }
        }

        public CyErr PeonEdit(IDrateZaupporter editorSupporter)
        {
            return CyErr.Ok;
        }
        #endregion
        #region Editing Support
        /// <summary>
        /// Seeds the staged ends from the current ends so that a commit without a drag changes
        /// nothing.
        /// </summary>
        public override void EditStart(bool drawOriginalAndEdited)
        {
            if (null != this.m_annotation)
            {
                this.m_annotation.EditStart(drawOriginalAndEdited);
            }
            this.m_editPoint1 = this.Point1;
            this.m_editPoint2 = this.Point2;
            base.EditStart(drawOriginalAndEdited);
        }

        public override void EditCancel()
        {
            if (null != this.m_annotation)
            {
                this.m_annotation.EditCancel();
            }
            base.EditCancel();
            this.pvt_SetBoundsAndRefresh();
        }

        /// <summary>
        /// The label's edit is cancelled here. In Edit mode only one end is applied: Point1 when it
        /// moved, otherwise Point2. Each setter normalizes and rebuilds the box, and the base
        /// commit is skipped in that mode.
        /// </summary>
        public override void EditCommit()
        {
            if (null != this.m_annotation)
            {
                this.m_annotation.EditCancel();
            }
            if (this.m_editMode == CyShape.EditMode.Edit)
            {
                if (this.Point1 != this.m_editPoint1)
                {
                    this.Point1 = this.m_editPoint1;
                }
                else if (this.Point2 != this.m_editPoint2)
                {
                    this.Point2 = this.m_editPoint2;
                }
            }
            else
            {
                base.EditCommit();
            }
        }

        /// <summary>
        /// Refreshing both before and after the change repaints the old line area and the new one.
        /// </summary>
        public void EditPoint1(PointF newPoint)
        {
            this.RefreshForEdit();
            this.m_editMode = CyShape.EditMode.Edit;
            this.m_editPoint1 = newPoint;
            this.RefreshForEdit();
        }

        public void EditPoint2(PointF newPoint)
        {
            this.RefreshForEdit();
            this.m_editMode = CyShape.EditMode.Edit;
            this.m_editPoint2 = newPoint;
            this.RefreshForEdit();
        }

        /// <summary>
        /// During an end drag, only the staged line is drawn in the current style, without solder
        /// dots; other modes defer to the base drawing.
        /// </summary>
        public override void EditDraw(PaintEventArgs e)
        {
            if (this.m_annotation != null)
            {
                this.m_annotation.EditDraw(e);
            }
            if (this.m_editMode == CyShape.EditMode.Edit)
            {
                CyStyle style = this.GetCurrentStyle();
                e.Graphics.DrawLine(style.Outline, this.m_editPoint1, this.m_editPoint2);
            }
            else
            {
                base.EditDraw(e);
            }
        }

        public override void EditScaleAt(float deltaX, float deltaY, PointF fixedPt)
        {
            if (this.m_annotation != null)
            {
                this.m_annotation.EditScaleAt(deltaX, deltaY, fixedPt);
            }
            base.EditScaleAt(deltaX, deltaY, fixedPt);
        }

        public override void EditScaleTo(float deltaX, float deltaY, PointF fixedPt)
        {
            if (this.m_annotation != null)
            {
                this.m_annotation.EditScaleTo(deltaX, deltaY, fixedPt);
            }
            base.EditScaleTo(deltaX, deltaY, fixedPt);
        }

        /// <summary>
        /// The label moves first, and after the base move it refreshes for the move so its owner
        /// line follows the wire's new position.
        /// </summary>
        public override void EditMoveBy(float deltaX, float deltaY)
        {
            if (this.m_annotation != null)
            {
                this.m_annotation.EditMoveBy(deltaX, deltaY);
            }
            base.EditMoveBy(deltaX, deltaY);
            if (this.m_annotation != null)
            {
                this.m_annotation.pvt_RefreshForMoveEdit();
            }
        }

        public override void EditMoveTo(float deltaX, float deltaY)
        {
            if (this.m_annotation != null)
            {
                this.m_annotation.EditMoveTo(deltaX, deltaY);
            }
            base.EditMoveTo(deltaX, deltaY);
            if (this.m_annotation != null)
            {
                this.m_annotation.pvt_RefreshForMoveEdit();
            }
        }

        public override void EditRotateAt(float degrees, PointF fixedPt)
        {
            if (this.m_annotation != null)
            {
                this.m_annotation.EditRotateAt(degrees, fixedPt);
            }
            base.EditRotateAt(degrees, fixedPt);
        }
        #endregion
        /// <summary>
        /// The wire is editable only locally, not globally.
        /// </summary>
        public override bool CanEditGlobally
        {
            get
            {
                return false;
            }
        }

        public override bool CanEditLocally
        {
            get
            {
                return true;
            }
        }

        public CyAttachedAnnotation Annotation
        {
            get
            {
                return this.m_annotation;
            }
        }

        /// <summary>
        /// Keeps the label on the same canvas as the wire. With a null layer, the label is removed
        /// from its canvas only when propagation is requested. Otherwise a label not yet on a
        /// canvas is added one step above the wire's z-order.
        /// </summary>
        public override void pvt_SetLayer(CyLayer layer, bool propogateToPeon)
        {
            if (this.m_annotation != null)
            {
                if (layer == null)
                {
                    if (this.m_annotation.Canvas != null)
                    {
                        if (propogateToPeon)
                        {
                            this.Annotation.Canvas.Remove(this.Annotation);
                        }
                    }
                }
                else if (!this.Annotation.IsOnCanvas)
                {
                    layer.Canvas.AddAt(this.Annotation, this.Zorder + 1, layer);
                }
            }
            base.pvt_SetLayer(layer, propogateToPeon);
        }

        /// <summary>
        /// Passes the z-order clearing on to the label; the base implementation is not called here.
        /// </summary>
        public override void pvt_InformClearZorder()
        {
            if (this.m_annotation != null)
            {
                this.m_annotation.ClearZorder();
            }
        }
        /// <summary>
        /// Editability, selectability and tag changes are mirrored onto the label so it behaves
        /// like part of the wire.
        /// </summary>
        protected override void pvt_InformEditable(bool value)
        {
            if (this.m_annotation != null)
            {
                this.m_annotation.Editable = value;
            }
        }

        protected override void pvt_InformSelectable(bool value)
        {
            if (this.m_annotation != null)
            {
                this.m_annotation.Selectable = value;
            }
        }

        protected override void pvt_InformTag(object newTag)
        {
            if (this.m_annotation != null)
            {
                this.m_annotation.Tag = newTag;
            }
        }

        /// <summary>
        /// Runs the handler synchronously on the caller's thread.
        /// </summary>
        public void Execute(EventHandler<CyCommandClickedEventArgs> handler, object sender, CyCommandClickedEventArgs e)
        {
            handler.Invoke(sender, e);
        }

        /// <summary>
        /// False when no supporter is present. The label commands also require the wire to be
        /// selected, while trace and segment selection require only the supporter's approval.
        /// </summary>
        public bool IsValid(CyCommandID commandId)
        {
            if (this.EditorSupporter == null)
            {
                return false;
            }
            if (commandId == ShowHideLabelId && this.EditorSupporter.IsCommandValid(this) && this.Selected)
            {
                return true;
            }
            if (commandId == EditWireLabelId && this.EditorSupporter.IsCommandValid(this) && this.Selected)
            {
                return true;
            }
            if (commandId == FindTraceId && this.EditorSupporter.IsCommandValid(this))
            {
                return true;
            }
            if (commandId == SelectSegmentId && this.EditorSupporter.IsCommandValid(this))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Label font and colour come from the supporter's preferences when present, and otherwise
        /// from the global GarreTec settings.
        /// </summary>
        Font ICyTextFashionConsultant.GetFont()
        {
            if (this.EditorSupporter != null)
            {
                ICyShapePreferences sp = this.EditorSupporter.ShapePreference;
                return sp.WireFont;
            }
            Font preBoxFont = (CyApp.AquireSettings<GarreTecSettings>().WireFont);
            return preBoxFont;
        }

        Color ICyTextFashionConsultant.GetFontColor()
        {
            if (this.EditorSupporter != null)
            {
                ICyShapePreferences sp = this.EditorSupporter.ShapePreference;
                return sp.WireFontColor;
            }
            Color prefColor = (CyApp.AquireSettings<GarreTecSettings>().WireFontColor);
            return prefColor;
        }

        /// <summary>
        /// Refreshes only when the value actually changes, so repeated assignments cost nothing.
        /// </summary>
        public bool HasHighlight
        {
            get
            {
                return m_hasHighlight;
            }
            set
            {
                bool refresh = (m_hasHighlight != value);
                m_hasHighlight = value;
                if (refresh)
                {
                    this.pvt_SetBoundsAndRefresh();
                }
            }
        }
        #region Private

        /// <summary>
        /// Art supplies are passed only when the wire is on a canvas. The dot size is updated every
        /// time, but the styles are replaced only when GetWireStyles returns a set. With a
        /// WireDotSize of 5 the dot is 5 by 5 with a radius of 2.5.
        /// </summary>
        void SetupWireStyles()
        {
            ICyShapePreferences sp = (this.EditorSupporter != null) ? this.EditorSupporter.ShapePreference : GarreTecShapePreferences.ShapePreference;
            CyArtSupplies supplies = this.IsOnCanvas ? this.Canvas.ArtSupplies : null;
            this.m_solderDotSize = new SizeF(sp.WireDotSize, sp.WireDotSize);
            this.m_solderDotRadius = sp.WireDotSize / 2.0F;
            CyStyle[] wireStyles = CyWireShape.GetWireStyles(sp, supplies, this.Type, this.IsBus);
            if (wireStyles != null)
            {
                this.SetAllStyles(wireStyles);
            }
        }

        /// <summary>
        /// Only ANALOG, ANNOTATION and DIGITAL map to a style set, each with a bus and a plain
        /// variant; any other type gives null.
        /// </summary>
        public static CyStyle[] GetWireStyles(ICyShapePreferences prefs, CyArtSupplies supplies, CyTermType termType, bool isBus)
        {
            CyStyle[] result = null;
            switch (termType)
            {
                case CyTermType.ANALOG:
                    result = isBus ? prefs.GetAnalogBusStyles(supplies) : prefs.GetAnalogWireStyles(supplies);
                    break;
                case CyTermType.ANNOTATION:
                    result = isBus ? prefs.GetAnnotationBusStyles(supplies) : prefs.GetAnnotationWireStyles(supplies);
                    break;
                case CyTermType.DIGITAL:
                    result = isBus ? prefs.GetDigitalBusStyles(supplies) : prefs.GetDigitalWireStyles(supplies);
                    break;
            }
            return result;
        }

        /// <summary>
        /// Styles are applied before the version check, and for data older than version 4 the Type
        /// setter applies them again with DIGITAL. The label is dereferenced directly, so a loaded
        /// wire must have one. The box is rebuilt because it is not serialized.
        /// </summary>
        [CyOnDeserializationFixup]
        protected void DeserFixup(CyInstanceDesc oldID, CyClassDesc oldCD)
        {
            ZalroVio.SuppressUnused(oldID);
            this.SetupWireStyles();
            if (oldCD.Version < 4)
            {
                this.Type = CyTermType.DIGITAL;
            }
            this.m_annotation.CustomEditor = new CySignalNameEditor();
            this.m_box = new CyBox(this.Point1.X, this.Point1.Y, this.Point2.X, this.Point2.Y);
            this.pvt_SetBoundsAndRefresh();
        }

        /// <summary>
        /// Orders the staged ends by the same rule NormalizeWirePoints uses, judging orientation
        /// from the committed ends. The rectangle is built in world space and converted to client
        /// space for the refresh.
        /// </summary>
        void RefreshForEdit()
        {
            CyCanvas canvas;
            if (this.GetReadyToRefresh(out canvas))
            {
                float solderSize = (this.EditorSupporter != null) ? this.EditorSupporter.ShapePreference.WireDotSize : this.S3DbSettings.WireDotSize;
                RectangleF editRect = new RectangleF();
                if ((this.IsHorizontal && (this.m_editPoint1.X > this.m_editPoint2.X)) || (this.IsVertical && (this.m_editPoint1.Y > this.m_editPoint2.Y)))
                {
                    editRect.X = this.m_editPoint2.X;
                    editRect.Y = this.m_editPoint2.Y;
                    editRect.Width = Math.Abs(this.m_editPoint2.X - this.m_editPoint1.X);
                    editRect.Height = Math.Abs(this.m_editPoint2.Y - this.m_editPoint1.Y);
                }
                else
                {
                    editRect.X = this.m_editPoint1.X;
                    editRect.Y = this.m_editPoint1.Y;
                    editRect.Width = Math.Abs(this.m_editPoint1.X - this.m_editPoint2.X);
                    editRect.Height = Math.Abs(this.m_editPoint1.Y - this.m_editPoint2.Y);
                }
                // The rectangle is grown by the dot size so that the solder dots are repainted
                // too. It is joined with the label centre when a label is present.
                editRect.Inflate(new SizeF(solderSize, solderSize));
                if (null != m_annotation)
                {
                    editRect = CyRectangleF.Union(editRect, m_annotation.Center);
                }
                this.pvt_Refresh(CyGfxMethods.ExpandForRefresh(canvas.WorldToClient(editRect)));
            }
        }

        /// <summary>
        /// Walks the neighbours of the given wire's shape through its connection node and queues
        /// each one as a merge candidate.
        /// </summary>
        void AddNeighbors(CyWire wire)
        {
            foreach (ICyConnectable connectable in wire.WireShape)
            {
                this.Schematic.AddMergeCandidate(connectable);
            }
        }

        /// <summary>
        /// Only stores the ends and rebuilds the box. Callers follow with NormalizeWirePoints when
        /// ordering and connectivity must be updated.
        /// </summary>
        void JamPoints(PointF pt1, PointF pt2)
        {
            this.m_point1.PointF = pt1;
            this.m_point2.PointF = pt2;
            this.m_box = new CyBox(this.Point1.X, this.Point1.Y, this.Point2.X, this.Point2.Y);
        }

        /// <summary>
        /// Swaps the ends when they run right-to-left or bottom-to-top; for example (30,12),(30,0)
        /// becomes (30,0),(30,12). It calls ChangedConnectable on every call, whether or not a swap
        /// happened.
        /// </summary>
        void NormalizeWirePoints()
        {
            if ((this.IsHorizontal && (this.m_point1.X > this.m_point2.X)) || (this.IsVertical && (this.m_point1.Y > this.m_point2.Y)))
            {
                this.JamPoints(this.Point2, this.Point1);
            }
            this.ChangedConnectable();
        }

        /// <summary>
        /// The label's style is chosen in priority order: disabled, editing, active, selected,
        /// normal. The owner line from the label to the wire is drawn only when the wire is
        /// selected or active and not being edited.
        /// </summary>
        protected void DrawAnnotation(PaintEventArgs e)
        {
            if (this.m_annotation != null)
            {
                //Draw the ownerLine and annotation as if it belonged to this
                CyStyle style;
                if (!this.Enabled)
                {
                    style = this.m_annotation.StyleDisabled;
                }
                else if (this.Editing)
                {
                    style = this.m_annotation.StyleEditing;
                }
                else if (this.Active)
                {
                    style = this.m_annotation.StyleActive;
                }
                else if (this.Selected)
                {
                    style = this.m_annotation.StyleSelected;
                }
                else
                {
                    style = this.m_annotation.StyleNormal;
                }
                if (this.Selected || this.Active)
                {
                    if (!this.Editing)
                    {
                        this.m_annotation.pvt_DrawOwnerLine(e); //this actually draws the line on the parent
                    }
                }
                this.m_annotation.pvt_Draw(e, style);
            }
        }
        #endregion
        #region Event Handlers
        void ShowHideLabelClicked(object sender, CyCommandClickedEventArgs e)
        {
            this.ShowHidePeon(true);
        }

        /// <summary>
        /// Replaces the current selection with every wire reachable through neighbour links,
        /// ignoring solder dots, all added as extended selections.
        /// </summary>
        void FindTraceClicked(object sender, CyCommandClickedEventArgs e)
        {
            List<CyWireShape> wires = WireNetFinder.FindWireTrace(this);
            Canvas.ClearSelectedItems();
            foreach (var wire in wires)
            {
                Canvas.SetSelectedItems(CySelectionType.EXTENDED, wire);
            }
        }

        /// <summary>
        /// Like the trace command but uses FindWirePath, which stops at ends carrying a solder dot.
        /// </summary>
        void SelectSegmentClicked(object sender, CyCommandClickedEventArgs e)
        {
            List<CyWireShape> wires = WireNetFinder.FindWirePath(this);
            Canvas.ClearSelectedItems();
            foreach (var wire in wires)
            {
                Canvas.SetSelectedItems(CySelectionType.EXTENDED, wire);
            }
        }

        public override string UserFriendlyIdentification
        {
            get
            {
                return String.Format("Wire [{0}, {1}, {2}]", EffectiveName, Point1.ToString(), Point2.ToString());
            }
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// The label is disposed and the framework handlers unregistered only on an explicit
        /// dispose, not on the finalizer path.
        /// </summary>
        protected override void Dispose(bool wasUser)
        {
            if (wasUser)
            {
                if (this.m_annotation != null)
                {
                    this.m_annotation.Dispose();
                }
                this.Framework = null;
            }
            base.Dispose(wasUser);
        }

        #endregion

        #region IValleRixShapeWithToolTip Members
        /// <summary>
        /// Builds two lines, effective name and terminal type, each prefixed by its resource
        /// caption.
        /// </summary>
        void IValleRixShapeWithToolTip.UpdateToolTipText()
        {
            StringBuilder bld = new StringBuilder();
            bld.Append(GarreTecResource.EffectiveName).Append(": ").AppendLine(this.EffectiveName);
            bld.Append(GarreTecResource.Type).Append(": ").AppendLine(CyTerminal.GetTermTypeDisplayName(this.Type));
            this.ToolTipText = bld.ToString();
        }
        #endregion
        #region IValleRixShape Members

        public GarreTecClipboardFormats RequiredFormat
        {
            get { return GarreTecClipboardFormats.SCHEMATIC; }
        }

        /// <summary>
        /// Returns only the effective name, whether or not hidden text is requested.
        /// </summary>
        IEnumerable<string> IValleRixShape.GetSearchableText(bool includeHiddenText)
        {
            return new string[] { EffectiveName };
        }

        string IValleRixShape.GetHumanReadableDocLocName(string shapeName)
        {
            return "Wire:" + EffectiveName ;
        }

        #endregion

        #region Wire net finder

        /// <summary>
        /// Implements graph traversal algorithms. Used to find nets running through a schematic net.
        /// </summary>
        internal static class WireNetFinder
        {
            /// <summary>
            /// Find wires part of the same net as the given starting wire.
            /// This will not cross over poked wires.
            /// </summary>
            /// <param name="startWire">
            /// The wire to use when starting the search.
            /// </param>
            /// <returns>
            /// A list of all of the wires in the same net as the starting wire,
            /// not crossing over poked wires.
            /// </returns>
            public static List<CyWireShape> FindWirePath(CyWireShape startWire)
            {
                // Breadth-first walk. A neighbour is enqueued when one of its ends lies within the
                // current wire's hit bounds and that end has no solder dot. A wire may be queued
                // more than once, but the visited check processes it only once. The list lookup
                // makes each check linear in the number of wires found so far.
                List<CyWireShape> visited = new List<CyWireShape>();
                Queue<CyWireShape> queue = new Queue<CyWireShape>();
                queue.Enqueue(startWire);

                while (queue.Count > 0)
                {
                    CyWireShape shape = queue.Dequeue();
                    if (!visited.Contains(shape))
                    {
                        visited.Add(shape);
                        foreach (ICyConnectable connectable in shape)
                        {
                            if (connectable is CyWireShape)
                            {
                                CyWireShape wire = (CyWireShape)connectable;
                                // For example, a neighbour whose Point1 lies on this wire is
                                // followed when IsDot1 is false. If IsDot1 is true, it is followed
                                // only when its Point2 also lies on this wire without a dot.
                                if ((shape.IsHitting(wire.Point1) && !wire.IsDot1) ||
                                    (shape.IsHitting(wire.Point2) && !wire.IsDot2))
                                {
                                    queue.Enqueue(wire);
                                }
                            }
                        }
                    }
                }

                return visited;
            }

            /// <summary>
            /// Find wires part of the same net as the given starting wire.
            /// This will cross over poked wires.
            /// </summary>
            /// <param name="startWire">
            /// The wire to use when starting the search.
            /// </param>
            /// <returns>
            /// A list of all the wires on the same net as the starting wire,
            /// crossing over any poked wires.
            /// </returns>
            public static List<CyWireShape> FindWireTrace(CyWireShape startWire)
            {
                // Same walk as FindWirePath but follows every wire neighbour, so it crosses
                // junctions marked with solder dots.
                List<CyWireShape> visited = new List<CyWireShape>();
                Queue<CyWireShape> queue = new Queue<CyWireShape>();
                queue.Enqueue(startWire);

                while (queue.Count > 0)
                {
                    CyWireShape shape = queue.Dequeue();
                    if (!visited.Contains(shape))
                    {
                        visited.Add(shape);
                        foreach (ICyConnectable connectable in shape)
                        {
                            if (connectable is CyWireShape)
                            {
                                CyWireShape wire = (CyWireShape)connectable;
                                queue.Enqueue(wire);
                            }
                        }
                    }
                }

                return visited;
            }

            /// <summary>
            /// Given a starting wire, finds all adjecent wires to it.
            /// </summary>
            /// <param name="startWire">
            /// The wire to search around.
            /// </param>
            /// <returns>
            /// A list of wires that are touching the start wire at one of its points.
            /// </returns>
            public static List<CyWireShape> FindNeighbors(CyWireShape startWire)
            {
                // One level only: the direct wire neighbours of the start wire, without visiting
                // further.
                List<CyWireShape> visited = new List<CyWireShape>();
                foreach (ICyConnectable connectable in startWire)
                {
                    if(connectable is CyWireShape)
                    {
                        visited.Add((CyWireShape)connectable);
                    }
                }

                return visited;
            }
        }

        #endregion

        /// <summary>
        /// Explicit ICyBossShape and ICyConnectable members forward to the matching members of the
        /// wire and its base, so the label and the connectivity code see the same state.
        /// </summary>
        RectangleF ICyBossShape.EditPreviewEditBounds()
        {
            return base.EditPreviewEditBounds();
        }

        bool ICyConnectable.Visible
        {
            get { return this.Visible; }
        }

        bool ICyBossShape.Selected
        {
            get { return this.Selected; }
        }

        CyCanvas ICyBossShape.Canvas
        {
            get { return this.Canvas; }
        }

        CyShape ICyBossShape.Parent
        {
            get { return this.Parent; }
        }

        bool ICyBossShape.Editing
        {
            get { return base.Editing; }
        }
    }
}
