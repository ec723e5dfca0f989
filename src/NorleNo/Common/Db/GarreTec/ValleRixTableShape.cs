/*
 * Table shape that plugs into the editor's IValleRixShape and IValleRixFormatShape interfaces and
 * writes its cell text into the description file. WriteDescription emits the bounds and then a
 * Cells element holding the row and column counts and one Cell per non-null cell, walking row by
 * row. Preference updates are forwarded to each shape in Shapes, but the editor supporter is only
 * stored and not passed to them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Xml;
using NorleNo.Common.Base;
using NorleNo.Common.GdeGfxlib;
using NorleNo.Framework;

namespace NorleNo.Common.Db.GarreTec
{
    [Guid("61FE9042-FCAA-4121-A876-8AF5B180836F"),
     DebuggerDisplay(""),
     CySerializable(Version = 1),
     CyTypeMapper()]
    public class ValleRixTableShape : CyTableShape, IValleRixFormatShape, IValleRixShape
    {
        [CyNonSerializable]
        private WellaTo m_framework;

        [CyNonSerializable]
        private IDrateZaupporter m_editorSupporter;

        #region Constructors

        protected ValleRixTableShape(CyArchiver ar)
            : base(ar)
        {
        }

        /// <summary>
        /// Wraps x and y into a PointF, so (5, 7) reaches the other constructor as new PointF(5,
        /// 7).
        /// </summary>
        public ValleRixTableShape(float x, float y, IEnumerable<CyTableShapeColumnInfo> columns, IEnumerable<CyTableShapeRowInfo> rows, Dictionary<int, Dictionary<int, CyTableShapeCell>> cells) :
                               this(new PointF(x, y), columns, rows, cells) {}

        /// <summary>
        /// All four arguments go to the base constructor unchanged.
        /// </summary>
        public ValleRixTableShape(PointF location, IEnumerable<CyTableShapeColumnInfo> columns, IEnumerable<CyTableShapeRowInfo> rows, Dictionary<int, Dictionary<int, CyTableShapeCell>> cells) :
            base(location, columns, rows, cells)
        {
            
        }
        #endregion

        #region Cloning

        /// <summary>
        /// Its own body copies neither m_framework nor m_editorSupporter.
        /// </summary>
        protected ValleRixTableShape(ValleRixTableShape src, ICyCloneHelper helper)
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
        private ValleRixTableShape Cloner(ICyCloneHelper helper)
        {
            var clone = new ValleRixTableShape(this, helper);
            return clone;
        }

        #endregion

        protected override void Dispose(bool wasUser)
        {
            base.Dispose(wasUser);
        }

        public void WriteDescription(XmlWriter writer)
        {
            // Writes the "TableShape" element; the callback adds location and size from EditBounds
            // and then the cells.
            CyDescriptionFileWriter.WriteDescription(writer, this, "TableShape", () =>
            {
                CyDescriptionFileWriter.WriteLocationElement(writer, EditBounds.Location);
                CyDescriptionFileWriter.WriteSizeElement(writer, EditBounds.Size);
                writer.WriteStartElement("Cells");
                // rowCount and columnCount give the full grid size, including positions that hold
                // no cell.
                writer.WriteAttributeString("rowCount", RowCount.ToString());
                writer.WriteAttributeString("columnCount", ColumnCount.ToString());

                // Write the cells (that are not empty)
                for (int r = 0; r < RowCount; r++)
                {
                    // Rows are the outer loop, so a 2 by 3 table is visited as (0,0), (0,1),
                    // (0,2), (1,0), (1,1), (1,2) in row, column order.
                    for (int c = 0; c < ColumnCount; c++)
                    {
                        // GetCell takes the column first and the row second.
                        CyCellShape cell = GetCell(c, r);
                        // Null cells are skipped, so fewer Cell elements than rowCount times
                        // columnCount may be written; each one carries its own position.
                        if (cell != null)
                        {
                            writer.WriteStartElement("Cell");
                            // The position comes from the cell's Row and Column, not from the loop
                            // counters r and c.
                            writer.WriteAttributeString("row", cell.Row.ToString());
                            writer.WriteAttributeString("column", cell.Column.ToString());
                            writer.WriteAttributeString("text", cell.Text);
                            writer.WriteEndElement();
                        }
                    }
                }
                // Closes the Cells element opened before the loop, leaving the outer element to
                // the description writer.
                writer.WriteEndElement();
            });
        }
        /// <summary>
        /// Does not call the base method; each shape in Shapes updates itself.
        /// </summary>
        public override void UpdateFromPreferences()
        {
            foreach (var shape in Shapes)
            {
                shape.UpdateFromPreferences();
            }
        }

        #region IValleRixShape Members

        /// <summary>
        /// Virtual, but unlike the grouped shape the setter does not pass the value to the shapes
        /// in Shapes.
        /// </summary>
        public virtual IDrateZaupporter EditorSupporter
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
            // Returns an empty sequence, so the cell text written to the description is not
            // offered for search here.
            return new string[0];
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
