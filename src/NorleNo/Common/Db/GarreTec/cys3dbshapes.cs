/*
 * Wraps five base drawing shapes (rectangle, polyline, ellipse, bitmap and page) so the editor can
 * treat each one through a shared shape interface that answers mostly fixed questions about
 * editing, clipboard format and search text. The rectangle, ellipse and bitmap hand their format
 * properties to ValleRixFormatShapeHelper. The polyline instead builds one "Points" descriptor and
 * edits it through its own nested point type, comparer, converter and collection editor. A
 * polyline edit goes from Points to a list of CyPointF, through a copying editor that checks the
 * points before it closes, and then back into Points once FormatDescriptorsChanged reports a
 * difference. The page shape installs a grid when it is built and refreshes that grid and its
 * styles from shape preferences.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Design;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Globalization;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Xml;
using System.Windows.Forms;

using NorleNo.Common.Base;
using NorleNo.Common.GdeGfxlib;
using NorleNo.Framework;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// Rectangle that the archiver can store and clone. Every constructor passes its arguments
    /// straight to CyRectangleShape. Fill and line style are both editable here, and format
    /// properties come from the shared helper.
    /// </summary>
    [Guid("30D7DA91-C99F-45f6-AD62-B9865E123BA4")]
    [CySerializable(Version=1)]
    [CyTypeMapper]
    public class ValleRixRectangleShape : CyRectangleShape, IValleRixFormatShape
    {
        /// <summary>
        /// Host reference that is set only through the Framework property. The attribute keeps it
        /// out of archived data, so a shape restored through the archive constructor starts with
        /// null.
        /// </summary>
        [CyNonSerializable]
        private WellaTo m_framework = null;
        [CyNonSerializable]
        private IDrateZaupporter m_editorSupporter = null;

        /// <summary>
        /// Used when the shape is read back from an archive. Only base state is restored, because
        /// both fields in this class are excluded from serialization.
        /// </summary>
        protected ValleRixRectangleShape(CyArchiver ar) : base(ar)
        {
        }

        public ValleRixRectangleShape(RectangleF rect) :
            base(rect)
        {
        }

        public ValleRixRectangleShape(PointF location, SizeF size) :
            base(location, size)
        {
        }

        public ValleRixRectangleShape(PointF location, float width, float height) :
            base(location, width, height)
        {
        }

        public ValleRixRectangleShape(float x, float y, float width, float height) :
            base(x, y, width, height)
        {
        }


        /// <summary>
        /// Copy constructor that is reached through Cloner. It passes the clone helper to the base
        /// so the base shape's own state is copied.
        /// </summary>
        protected ValleRixRectangleShape(ValleRixRectangleShape src, ICyCloneHelper helper)
            : base(src, helper)
        {
        }

        /// <summary>
        /// Cloning method that is found through its attribute rather than called by name. This is
        /// why the unused-private-code warning is suppressed.
        /// </summary>
        [CyClonerV2]
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private ValleRixRectangleShape Cloner(ICyCloneHelper helper)
        {
            ValleRixRectangleShape clone = new ValleRixRectangleShape(this, helper);
            return clone;
        }

        protected override void Dispose(bool wasUser)
        {
            base.Dispose(wasUser);
        }

        /// <summary>
        /// Writes a "Rectangle" element. The delegate adds the child elements, the location and
        /// then the size, both taken from EditBounds.
        /// </summary>
        public void WriteDescription(XmlWriter writer)
        {
            CyDescriptionFileWriter.WriteDescription(writer, this, "Rectangle",
                delegate()
                {
                    CyDescriptionFileWriter.WriteLocationElement(writer, EditBounds.Location);
                    CyDescriptionFileWriter.WriteSizeElement(writer, EditBounds.Size);
                    return;
                } );
        }

        public IDrateZaupporter EditorSupporter
        {
            get
            {
                return m_editorSupporter;
            }
            set
            {
                m_editorSupporter = value;
            }

        }

        /// <summary>
        /// Export returns an empty bag and Import ignores its argument, so this shape adds nothing
        /// to a property round trip beyond what its base shape holds.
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
            get
            {
                return null;
            }
        }

        public WellaTo Framework
        {
            get
            {
                return m_framework;
            }
            set
            {
                m_framework = value;
            }
        }

        public void Evaluate(CySsModel model)
        {

        }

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
                return true;
            }
        }

        /// <summary>
        /// The rectangle lets the editor control both its fill style and its line style.
        /// </summary>
        public bool EditorControlsFillStyle
        {
            get
            {
                return true;
            }
        }

        public bool EditorControlsLineStyle
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Tells clipboard handling to use the GDE format for this shape, as the ellipse, bitmap
        /// and polyline shapes also do.
        /// </summary>
        public GarreTecClipboardFormats RequiredFormat
        {
            get
            {
                return GarreTecClipboardFormats.GDE;
            }
        }

        #region IValleRixFormatShape

        /// <summary>
        /// Format descriptors, the change test and applying changes all go to
        /// ValleRixFormatShapeHelper, with true passed for both flags.
        /// </summary>
        IEnumerable<CyPropDescriptor> IValleRixFormatShape.FormatDescriptors
        {
            get
            {
                return ValleRixFormatShapeHelper.FormatDescriptors(this, true, true);
            }
        }

        bool IValleRixFormatShape.FormatDescriptorsChanged(PropertyDescriptorCollection descriptors)
        {
            return ValleRixFormatShapeHelper.FormatDescriptorsChanged(descriptors);
        }

        void IValleRixFormatShape.ApplyFormatDescriptorsChanges(PropertyDescriptorCollection descriptors)
        {
            ValleRixFormatShapeHelper.ApplyFormatDescriptorsChanges(this, descriptors);
        }

        #endregion IValleRixFormatShape

        #region IValleRixShape

        /// <summary>
        /// Returns an empty array rather than null, so callers can enumerate the result without
        /// checking it.
        /// </summary>
        IEnumerable<string> IValleRixShape.GetSearchableText(bool includeHiddenText)
        {
            // no searchable text
            return new string[0];
        }

        /// <summary>
        /// Builds a location label by prefixing the name. For example, "Box1" gives "Shape:Box1".
        /// </summary>
        string IValleRixShape.GetHumanReadableDocLocName(string shapeName)
        {
            return "Shape:" + shapeName;
        }

        #endregion IValleRixShape

    }

    /// <summary>
    /// Open polyline whose only format property is its list of points. The point editing types are
    /// nested inside it, and the descriptor name constant joins the three IValleRixFormatShape
    /// members together.
    /// </summary>
    [Guid("41FAA9DE-C780-4e58-9550-70262CECA009")]
    [CySerializable(Version=1)]
    [CyTypeMapper]
    public class ValleRixPolylineShape : CyPolylineShape, IValleRixFormatShape
    {
        /// <summary>
        /// One name that the descriptor is built with and that FormatDescriptorsChanged and
        /// ApplyFormatDescriptorsChanges later look up. Changing it in one place alone would make
        /// those lookups miss the descriptor.
        /// </summary>
        private const string m_pointsInseName = "Points";

        [CyNonSerializable]
        private WellaTo m_framework = null;
        [CyNonSerializable]
        private IDrateZaupporter m_editorSupporter = null;

        protected ValleRixPolylineShape(CyArchiver ar) : base(ar)
        {
        }

        /// <summary>
        /// Passes the points straight to CyPolylineShape. They are the vertices written by
        /// WriteDescription and exposed through the Points descriptor.
        /// </summary>
        public ValleRixPolylineShape(params PointF[] points) :
            base(points)
        {
        }

        protected ValleRixPolylineShape(ValleRixPolylineShape src, ICyCloneHelper helper)
            : base(src, helper)
        {
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        [CyClonerV2]
        private ValleRixPolylineShape Cloner(ICyCloneHelper helper)
        {
            ValleRixPolylineShape clone = new ValleRixPolylineShape(this, helper);
            return clone;
        }

        protected override void Dispose(bool wasUser)
        {
            base.Dispose(wasUser);
        }

        /// <summary>
        /// Writes a "Line" element that holds one "Point" child per vertex, in the same order as
        /// Points.
        /// </summary>
        public void WriteDescription(XmlWriter writer)
        {
            CyDescriptionFileWriter.WriteDescription(writer, this, "Line",
                delegate()
                {
                    foreach (PointF pointI in Points)
                    {
                        CyDescriptionFileWriter.WritePointElement(writer, "Point", pointI, false);
                    }
                    return;
                } );
        }

        public IDrateZaupporter EditorSupporter
        {
            get
            {
                return m_editorSupporter;
            }
            set
            {
                m_editorSupporter = value;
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
            get
            {
                return null;
            }
        }

        public WellaTo Framework
        {
            get
            {
                return m_framework;
            }
            set
            {
                m_framework = value;
            }
        }

        public void Evaluate(CySsModel model)
        {

        }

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
                return true;
            }
        }

        /// <summary>
        /// A line has no fill, so only the line style is offered to the editor.
        /// </summary>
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
                return true;
            }
        }

        public GarreTecClipboardFormats RequiredFormat
        {
            get
            {
                return GarreTecClipboardFormats.GDE;
            }
        }

        #region IValleRixFormatShape

        /// <summary>
        /// Descriptor typed as List&lt;CyPointF&gt;. It is wired to the point collection editor and
        /// the "Edit points..." converter, so the grid shows a button instead of raw values.
        /// </summary>
        class CyPointListPropDescriptor : CyPropDescriptor
        {
            public CyPointListPropDescriptor(string name, List<CyPointF> defValue, string descr, string category, string insenName)
                : base(typeof(List<CyPointF>), name, defValue, descr, category, new CyPointFCollectionEditor(), new CyPointFCollectionConverter(), insenName)
            {
            }

            /// <summary>
            /// Ignores component and deep-copies the stored list. For example, three stored points
            /// give a new list of three cloned points, and changing those clones leaves m_value
            /// untouched.
            /// </summary>
            public override object GetValue(object component)
            {
                // we need to return a new collection with new points or else the editor will not be able to modify the
                // nested object and commit the changes correctly

                List<CyPointF> points = (List<CyPointF>) m_value;
                List<CyPointF> newList = new List<CyPointF>(points.Count);
                for (int i = 0; i < points.Count; i++)
                {
                    newList.Add(points[i].Clone());
                }
                return newList;
            }
        }

        /// <summary>
        /// Decides whether two point lists hold the same coordinates in the same order. For
        /// example, [(0,0),(1,1)] and [(0,0),(1,2)] differ at index 1.
        /// </summary>
        class CyPointFCollectionEqualityComparer : IEqualityComparer
        {
            #region IEqualityComparer Members

            bool IEqualityComparer.Equals(object x, object y)
            {
                // Both arguments are cast with as, so anything that is not a List<CyPointF> is
                // treated as null. Two such values count as equal, and one null against a list
                // counts as unequal.
                List<CyPointF> after = x as List<CyPointF>;
                List<CyPointF> before = y as List<CyPointF>;

                if (after == null && before == null)
                {
                    return true;
                }

                if (after == null || before == null)
                {
                    return false;
                }

                // A difference in count settles the answer before any point is compared. This also
                // keeps the loop below within bounds for both lists.
                if (after.Count != before.Count)
                {
                    return false;
                }

                for (int i = 0; i < after.Count; i++)
                {
                    if (after[i].X != before[i].X || after[i].Y != before[i].Y)
                    {
                        return false;
                    }
                }

                return true;
            }


            int IEqualityComparer.GetHashCode(object obj)
            {
                throw new Exception("The method or operation is not implemented.");
            }

            #endregion
        }

        /// <summary>
        /// Mutable point for the property grid. It remembers its construction values as defaults,
        /// and ShouldSerializeX and ShouldSerializeY, which the component model finds by name,
        /// report whether a coordinate has moved from its default.
        /// </summary>
        class CyPointF : IEquatable<CyPointF>
        {
            /// <summary>
            /// Fixed at construction. Setting X or Y later changes only the current value, which is
            /// how ShouldSerializeX and ShouldSerializeY can detect an edit.
            /// </summary>
            private float m_defaultX;
            private float m_defaultY;

            public float X
            {
                get;
                set;
            }

            public float Y
            {
                get;
                set;
            }

            public CyPointF() : this(0f, 0f)
            {
            }

            public CyPointF(PointF pt) : this(pt.X, pt.Y)
            {
            }

            public CyPointF(float x, float y)
            {
                X = x;
                Y = y;

                m_defaultX = x;
                m_defaultY = y;
            }

            public override string ToString()
            {
                return new PointF(X, Y).ToString();
            }

            /// <summary>
            /// The clone is built from the current X and Y, so its defaults equal those values. A
            /// fresh clone reports nothing to serialize until it is edited.
            /// </summary>
            public CyPointF Clone()
            {
                return new CyPointF(X, Y);
            }

            private bool ShouldSerializeX()
            {
                return X != m_defaultX;
            }

            private bool ShouldSerializeY()
            {
                return Y != m_defaultY;
            }

            #region IEquatable<CyPointF> Members

            /// <summary>
            /// Value equality on the coordinates alone, ignoring the stored defaults. A null
            /// argument, or a non-point passed through the object overload, gives false.
            /// </summary>
            public bool Equals(CyPointF other)
            {
                if (other == null)
                {
                    return false;
                }

                return X == other.X && Y == other.Y;
            }

            public override bool Equals(object obj)
            {
                CyPointF pt = obj as CyPointF;
                return Equals(pt);
            }

            /// <summary>
            /// Combines the coordinate hashes with XOR, so equal points hash alike. Mirrored points
            /// such as (1,2) and (2,1) share a hash.
            /// </summary>
            public override int GetHashCode()
            {
                return X.GetHashCode() ^ Y.GetHashCode();
            }

            #endregion
        }

        /// <summary>
        /// Only changes how the list is turned into a string, showing a fixed prompt in the grid
        /// cell. Every other conversion goes to CollectionConverter.
        /// </summary>
        class CyPointFCollectionConverter : CollectionConverter
        {
            public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
            {
                if (destinationType == typeof(string))
                {
                    return "Edit points...";
                }

                return base.ConvertTo(context, culture, value, destinationType);
            }
        }

        /// <summary>
        /// Collection editor that works on a copy of the list, refuses to close with OK while the
        /// points are invalid, and gives back the caller's original list when the dialog ends any
        /// other way.
        /// </summary>
        class CyPointFCollectionEditor : CollectionEditor
        {
            /// <summary>
            /// Recorded by form_FormClosed and read once base.EditValue returns. m_editValue holds
            /// the copy handed to the dialog so that form_FormClosing can restore it, and it is
            /// null outside an edit.
            /// </summary>
            DialogResult m_dialogResult;
            object m_editValue = null;

            public CyPointFCollectionEditor() : base(typeof(List<CyPointF>))
            {
            }

            /// <summary>
            /// Clones each incoming point into a new list and shows that copy in the dialog. If the
            /// dialog ends with OK, the dialog's result is returned; otherwise the untouched
            /// original value is returned. For example, cancelling an edit of two points returns
            /// the same list object that was passed in.
            /// </summary>
            public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
            {
                List<CyPointF> arrayCopy = new List<CyPointF>();

                List<CyPointF> array = (List<CyPointF>) value;

                foreach (var item in array)
                {
                    arrayCopy.Add(item.Clone());
                }

                m_editValue = arrayCopy;

                object returnObject = base.EditValue(context, provider, arrayCopy);
                // Cleared once the dialog has closed, so a later edit never falls back to an old
                // list.
                m_editValue = null;

                // if the user cancels the edit, return the original value
                if (m_dialogResult != DialogResult.OK)
                {
                    return value;
                }

                return returnObject;
            }

            /// <summary>
            /// Sets the dialog title and hooks the close events. FormClosing runs before
            /// FormClosed, so a failed check can cancel the close before the result is recorded.
            /// </summary>
            protected override CollectionForm CreateCollectionForm()
            {
                CollectionForm form = base.CreateCollectionForm();

                form.Text = "Edit Line Points";

                form.FormClosed += new FormClosedEventHandler(form_FormClosed);
                form.FormClosing += new FormClosingEventHandler(form_FormClosing);

                return form;
            }

            /// <summary>
            /// Only an OK close is checked. When the points fail, the form is given back the list
            /// the edit began with, the close is cancelled, and the message is passed to
            /// sdb.InvalidLineShapePoints along with the current message manager.
            /// </summary>
            void form_FormClosing(object sender, FormClosingEventArgs e)
            {
                CollectionForm form = (sender as CollectionForm);
                string message;

                if (form.DialogResult == DialogResult.OK && !PointsPropValidator(form.EditValue, out message))
                {
                    form.EditValue = m_editValue;
                    e.Cancel = true;
                    sdb.InvalidLineShapePoints(CyApp.CurrentMsgMgr, message);
                }
            }

            void form_FormClosed(object sender, FormClosedEventArgs e)
            {
                CollectionForm form = (sender as CollectionForm);
                m_dialogResult = form.DialogResult;
            }

            /// <summary>
            /// Needs at least two points and at least one neighbouring pair whose positions differ.
            /// For example, [(1,1),(1,1)] fails the second test, while [(1,1),(1,1),(2,1)] passes
            /// because of its last pair.
            /// </summary>
            private bool PointsPropValidator(object value, out string msg)
            {
                List<CyPointF> points = (List<CyPointF>) value;

                if (points.Count < 2)
                {
                    msg = "A line must contain at least two points.";
                    return false;
                }

                bool distinctLoc = false;

                // Comparing only neighbours is enough, because if every neighbouring pair matches
                // then every point is at the same place.
                for (int i = 0; i < points.Count - 1; i++)
                {
                    if (points[i].X != points[i+1].X || points[i].Y != points[i+1].Y)
                    {
                        distinctLoc = true;
                        break;
                    }
                }

                if (!distinctLoc)
                {
                    msg = "A line must contain at least two points that differ in location.";
                    return false;
                }

                // The out parameter has to be assigned on every path, so success reports the Ok
                // message.
                msg = CyErr.Ok.Message;
                return true;
            }
        }

        /// <summary>
        /// An iterator that reads Points each time it is enumerated. The default and the current
        /// value come from two separate conversions, so they are distinct lists, and the comparer
        /// treats separately built lists with the same coordinates as equal.
        /// </summary>
        System.Collections.Generic.IEnumerable<CyPropDescriptor> IValleRixFormatShape.FormatDescriptors 
        {
            get
            {
                PointF[] points = Points;
                CyPointListPropDescriptor pointsDesc = new CyPointListPropDescriptor(m_pointsInseName, Convert(points), "The points that make up the line.", "Basic", m_pointsInseName);
                pointsDesc.SetValue(pointsDesc, Convert(points));
                pointsDesc.EqualityComparer = new CyPointFCollectionEqualityComparer();

                yield return pointsDesc;
            }
        }

        /// <summary>
        /// Converts the points to a list of points designed to speed persistence in the prop grid.
        /// </summary>
        /// <param name="points">The points to convert.</param>
        /// <returns>A list of points designed to speed persistence in the prop grid.</returns>
        static List<CyPointF> Convert(PointF[] points)
        {
            // Wraps each point in a CyPointF whose defaults equal its current coordinates. An
            // empty array gives an empty list.
            List<CyPointF> newPoints = new List<CyPointF>();

            for (int i = 0; i < points.Length; i++)
            {
                newPoints.Add(new CyPointF(points[i]));
            }

            return newPoints;
        }

        /// <summary>
        /// Converts the points to an array.
        /// </summary>
        /// <param name="points">The points to convert.</param>
        /// <returns>A array of points</returns>
        static PointF[] Convert(List<CyPointF> points)
        {
            // Copies the coordinates back in list order and drops the remembered defaults. The
            // array has the same length as the list.
            PointF[] array = new PointF[points.Count];

            for (int i = 0; i < array.Length; i++)
            {
                array[i] = new PointF(points[i].X, points[i].Y);
            }

            return array;
        }

        /// <summary>
        /// Looks up the "Points" descriptor with ignoreCase set to true. A missing descriptor gives
        /// false, and otherwise the descriptor's ShouldSerializeValue decides the answer.
        /// </summary>
        bool IValleRixFormatShape.FormatDescriptorsChanged(PropertyDescriptorCollection descriptors)
        {
            bool needsRegen = false;

            PropertyDescriptor conPropDesc = descriptors.Find(m_pointsInseName, true);
            if (conPropDesc != null)
            {
                needsRegen |= conPropDesc.ShouldSerializeValue(null);
            }

            return needsRegen;
        }

        /// <summary>
        /// Only writes back when the descriptor reports a change. GetValue returns cloned points,
        /// which are turned into a PointF array and assigned to Points.
        /// </summary>
        void IValleRixFormatShape.ApplyFormatDescriptorsChanges(PropertyDescriptorCollection descriptors)
        {
            PropertyDescriptor propDesc = descriptors.Find(m_pointsInseName, true);

            if (propDesc != null && propDesc.ShouldSerializeValue(null))
            {
                List<CyPointF> points = (List<CyPointF>) propDesc.GetValue(null);
                Points = Convert(points);
            }
        }

        #endregion IValleRixFormatShape
    
    
        #region IValleRixShape

        IEnumerable<string> IValleRixShape.GetSearchableText(bool includeHiddenText)
        {
            // no searchable text
            return new string[0];
        }

        string IValleRixShape.GetHumanReadableDocLocName(string shapeName)
        {
            return "Shape:" + shapeName;
        }

        #endregion IValleRixShape

    
    }

    [Guid("9DE801BC-99D0-4c45-ACC8-175FB5A1E319")]
    [CySerializable(Version=1)]
    [CyTypeMapper]
    public class ValleRixEllipseShape : CyEllipseShape, IValleRixFormatShape
    {
        [CyNonSerializable]
        private WellaTo m_framework = null;
        [CyNonSerializable]
        private IDrateZaupporter m_editorSupporter = null;

        protected ValleRixEllipseShape(CyArchiver ar) : base(ar)
        {
        }

        public ValleRixEllipseShape(RectangleF rect) :
            base(rect)
        {
        }

        public ValleRixEllipseShape(PointF center, float width, float height) :
            base(center, width, height)
        {
        }

        protected ValleRixEllipseShape(ValleRixEllipseShape src, ICyCloneHelper helper)
            : base(src, helper)
        {
        }

        [CyClonerV2]
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private ValleRixEllipseShape Cloner(ICyCloneHelper helper)
        {
            ValleRixEllipseShape clone = new ValleRixEllipseShape(this, helper);
            return clone;
        }

        protected override void Dispose(bool wasUser)
        {
            base.Dispose(wasUser);
        }

        public void WriteDescription(XmlWriter writer)
        {
            CyDescriptionFileWriter.WriteDescription(writer, this, "Ellipse",
                delegate()
                {
                    CyDescriptionFileWriter.WriteLocationElement(writer, EditBounds.Location);
                    CyDescriptionFileWriter.WriteSizeElement(writer, EditBounds.Size);
                    return;
                } );
        }

        public IDrateZaupporter EditorSupporter
        {
            get
            {
                return m_editorSupporter;
            }
            set
            {
                m_editorSupporter = value;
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
            get
            {
                return null;
            }
        }

        public WellaTo Framework
        {
            get
            {
                return m_framework;
            }
            set
            {
                m_framework = value;
            }
        }

        public void Evaluate(CySsModel model)
        {

        }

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
                return true;
            }
        }

        public bool EditorControlsFillStyle
        {
            get
            {
                return true;
            }
        }

        public bool EditorControlsLineStyle
        {
            get
            {
                return true;
            }
        }

        public GarreTecClipboardFormats RequiredFormat
        {
            get
            {
                return GarreTecClipboardFormats.GDE;
            }
        }

        #region IValleRixFormatShape

        IEnumerable<CyPropDescriptor> IValleRixFormatShape.FormatDescriptors
        {
            get
            {
                return ValleRixFormatShapeHelper.FormatDescriptors(this, true, true);
            }
        }

        bool IValleRixFormatShape.FormatDescriptorsChanged(PropertyDescriptorCollection descriptors)
        {
            return ValleRixFormatShapeHelper.FormatDescriptorsChanged(descriptors);
        }

        void IValleRixFormatShape.ApplyFormatDescriptorsChanges(PropertyDescriptorCollection descriptors)
        {
            ValleRixFormatShapeHelper.ApplyFormatDescriptorsChanges(this, descriptors);
        }

        #endregion IValleRixFormatShape

        #region IValleRixShape

        IEnumerable<string> IValleRixShape.GetSearchableText(bool includeHiddenText)
        {
            // no searchable text
            return new string[0];
        }

        string IValleRixShape.GetHumanReadableDocLocName(string shapeName)
        {
            return "Shape:" + shapeName;
        }

        #endregion IValleRixShape
    
    }

    [Guid("DC1E000F-EDD5-44ca-82D8-0488B1B1ABEE")]
    [CySerializable(Version=1)]
    [CyTypeMapper]
    public class ValleRixBitmapShape : CyBitmapShape, IValleRixFormatShape
    {
        [CyNonSerializable]
        private WellaTo m_framework = null;
        [CyNonSerializable]
        private IDrateZaupporter m_editorSupporter = null;

        protected ValleRixBitmapShape(CyArchiver ar) : base(ar)
        {
        }

        public ValleRixBitmapShape(Image image, PointF loc) :
            base(image, loc)
        {
        }

        public ValleRixBitmapShape(Image image, RectangleF bounds) :
            base(image, bounds)
        {
        }

        protected ValleRixBitmapShape(ValleRixBitmapShape src, ICyCloneHelper helper)
            : base(src, helper)
        {
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        [CyClonerV2]
        private ValleRixBitmapShape Cloner(ICyCloneHelper helper)
        {
            ValleRixBitmapShape clone = new ValleRixBitmapShape(this, helper);
            return clone;
        }

        protected override void Dispose(bool wasUser)
        {
            base.Dispose(wasUser);
        }

        public void WriteDescription(XmlWriter writer)
        {
            CyDescriptionFileWriter.WriteDescription(writer, this, "Image",
                delegate()
                {
                    CyDescriptionFileWriter.WriteLocationElement(writer, EditBounds.Location);
                    CyDescriptionFileWriter.WriteSizeElement(writer, EditBounds.Size);
                    CyDescriptionFileWriter.WriteElementWithValueAttribute(writer, "ImageChecksum",
                                                                             ComputeImageChecksum());
                    return;
                } );
        }

        public IDrateZaupporter EditorSupporter
        {
            get
            {
                return m_editorSupporter;
            }
            set
            {
                m_editorSupporter = value;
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
            get
            {
                return null;
            }
        }

        public WellaTo Framework
        {
            get
            {
                return m_framework;
            }
            set
            {
                m_framework = value;
            }
        }

        public void Evaluate(CySsModel model)
        {

        }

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
                return true;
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

        public GarreTecClipboardFormats RequiredFormat
        {
            get
            {
                return GarreTecClipboardFormats.GDE;
            }
        }

        #region IValleRixFormatShape

        IEnumerable<CyPropDescriptor> IValleRixFormatShape.FormatDescriptors
        {
            get
            {
                return ValleRixFormatShapeHelper.FormatDescriptors(this, true, true);
            }
        }

        bool IValleRixFormatShape.FormatDescriptorsChanged(PropertyDescriptorCollection descriptors)
        {
            return ValleRixFormatShapeHelper.FormatDescriptorsChanged(descriptors);
        }

        void IValleRixFormatShape.ApplyFormatDescriptorsChanges(PropertyDescriptorCollection descriptors)
        {
            ValleRixFormatShapeHelper.ApplyFormatDescriptorsChanges(this, descriptors);
        }

        #endregion IValleRixFormatShape

        #region IValleRixShape

        IEnumerable<string> IValleRixShape.GetSearchableText(bool includeHiddenText)
        {
            // no searchable text
            return new string[0];
        }

        string IValleRixShape.GetHumanReadableDocLocName(string shapeName)
        {
            return "Shape:" + shapeName;
        }

        #endregion IValleRixShape
    
    }

    /// <summary>
    /// Page shape that carries a grid and page styles. Unlike the other shapes it implements only
    /// IValleRixShape, has no serialization or cloning members, and its two fields carry no
    /// non-serializable attribute.
    /// </summary>
    [Guid("9FA30016-D242-4b00-B83B-19259768DB76")]
    [CyTypeMapper]
    public class ValleRixPageShape : CyPageShape, IValleRixShape
    {
        private WellaTo m_framework = null;
        private IDrateZaupporter m_editorSupporter = null;

        /// <summary>
        /// Builds a CyGrid from (6, 6), sets MajorSpacing to 6 and installs it with SetGrid.
        /// UpdateFromPreferences later changes this grid's colours and visibility, not its spacing.
        /// </summary>
        public ValleRixPageShape(RectangleF rect, RectangleF margin)
            : base(rect, margin)
        {
            CyGrid grid = new CyGrid(6, 6);
            grid.MajorSpacing = 6;

            SetGrid(grid);
        }

        #region CyPageShape Implementation

        protected override void Dispose(bool wasUser)
        {
            base.Dispose(wasUser);
        }

        #endregion CyPageShape Implementation

        #region IValleRixShape Implementation

        /// <summary>
        /// The page writes no description element.
        /// </summary>
        public void WriteDescription(XmlWriter writer)
        {
        }

        public IDrateZaupporter EditorSupporter
        {
            get
            {
                return m_editorSupporter;
            }
            set
            {
                m_editorSupporter = value;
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
            get
            {
                return null;
            }
        }

        public WellaTo Framework
        {
            get
            {
                return m_framework;
            }
            set
            {
                m_framework = value;
            }
        }

        public void Evaluate(CySsModel model)
        {

        }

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
                return true;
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

        /// <summary>
        /// The page asks for no clipboard format, while every other shape here asks for GDE.
        /// </summary>
        public GarreTecClipboardFormats RequiredFormat
        {
            get
            {
                return GarreTecClipboardFormats.NONE;
            }
        }

        #endregion IValleRixShape Implementation

        #region CyPageShape Implementation
        /// <summary>
        /// Calls the base first, then applies preferences. These come from the editor supporter
        /// when one is set and from the global shape preferences otherwise.
        /// </summary>
        public override void UpdateFromPreferences()
        {
            base.UpdateFromPreferences();

            ICyShapePreferences sp = EditorSupporter == null ? GarreTecShapePreferences.ShapePreference : EditorSupporter.ShapePreference;

            // Art supplies are taken from the canvas only while the page is on one. Otherwise null
            // is passed to GetPageStyles.
            CyArtSupplies art = IsOnCanvas ? Canvas.ArtSupplies : null;
            CyGrid grid = Grid;
            grid.MajorPenColor = sp.MajorGridColor;
            grid.MinorPenColor = sp.MinorGridColor;
            grid.Visible = sp.ShowGrid;
            grid.Lines = sp.ShowGridAsLines;

            // The changed grid is installed again with SetGrid, as in the constructor, and the
            // page styles are applied after it.
            SetGrid(grid);
            SetAllStyles(sp.GetPageStyles(art));
        }
        #endregion CyPageShape Implementation

        #region IValleRixShape

        IEnumerable<string> IValleRixShape.GetSearchableText(bool includeHiddenText)
        {
            // no searchable text
            return new string[0];
        }

        string IValleRixShape.GetHumanReadableDocLocName(string shapeName)
        {
            return "Shape:" + shapeName;
        }

        #endregion IValleRixShape
    }
}
