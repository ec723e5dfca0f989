/*
 * Builds and maintains a composite diagram shape for a status-interrupt register. The shape has
 * four parts: a title bar, a body, a bits table with a header row plus one row per bit, and a
 * fixed two-row outputs table that holds the interrupt alias. The public constructor builds all
 * four in CreateInitialShape. It lays the bits table under the title bar, then UpdateSizes places
 * the outputs table under the bits table and resizes the title and body around it. SetAllBits
 * throws away the bits table, rebuilds it at the new size, reruns the layout and refills the rows.
 * The name and alias getters read their values back from the text of the child shapes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.GdeGfxlib;

using NorleNo.Common.Db.GarreTec;

namespace NorleNo.Common.Db.GarreTec.Udb
{
    [System.Runtime.InteropServices.Guid("20969404-7ac7-4995-9a88-9b73557649e2")]
    [CySerializable(Version = 1)]
    [CyTypeMapper]
    public class CyUdbStatusIntRegShape : ValleRixCompositeShape, IValleRixConfigableShape<ICyUdbShapeEditor>,
        ICyUdbStatusIntReg, ICyUdbCtrlStatReg<CyUdbStatusIntBit>
    {
        #region Columns

        /// <summary>
        /// Bits-table column indices run 0 to 3 and must match the order in which CreateColumns
        /// yields widths: Bit, Expression, Mode, Mask.
        /// </summary>
        private const int COLUMN_BITS_INDX = 0;
        private const int COLUMN_BITS_EXPR = COLUMN_BITS_INDX + 1;
        private const int COLUMN_BITS_MODE = COLUMN_BITS_EXPR + 1;
        private const int COLUMN_BITS_MASK = COLUMN_BITS_MODE + 1;

        /// <summary>
        /// Outputs-table column indices 0 and 1 match the two column widths (84 and 102) given in
        /// CreateInitialShape.
        /// </summary>
        private const int COLUMN_OUTPUT_NAME = 0;
        private const int COLUMN_OUTPUT_ALIAS = COLUMN_OUTPUT_NAME + 1;

        #endregion

        #region Root

        /// <summary>
        /// Archive constructor: it does not call CreateInitialShape, so it builds no child shapes
        /// itself.
        /// </summary>
        protected CyUdbStatusIntRegShape(CyArchiver ar)
            : base(ar)
        {
        }

        /// <summary>
        /// Sets Editable before building the children, so numBits fixes how many bit rows the first
        /// table has.
        /// </summary>
        public CyUdbStatusIntRegShape(int numBits)
        {
            // Make the register editable
            Editable = true;
            CreateInitialShape(numBits);
        }

        #region Internal Initialization

        /// <summary>
        /// The order matters. The title bar comes first because the bits table is placed relative
        /// to its bounds. The bits table comes before the outputs because UpdateSizes puts the
        /// outputs at the bits table's bottom. All shapes are added in one call at the end.
        /// </summary>
        private void CreateInitialShape(int numBits)
        {
            var shapes = new List<CyShape>();

            // Title bar
            m_titleBar = new CyUdbTitleShape("StatusIntReg");
            shapes.Add(m_titleBar);

            // Body
            m_body = new CyUdbBodyShape(m_titleBar);
            shapes.Add(m_body);

            // Create bits
            CreateBits<ValleRixTableShape>(shape => shapes.Add(shape), numBits);

            // Outputs
            m_outputs = new ValleRixTableShape(
                new PointF(0, 0),
                new[]
                {
                    new ValleRixTableShape.CyTableShapeColumnInfo(84, 0),
                    new ValleRixTableShape.CyTableShapeColumnInfo(102, 0)
                },
                new[]
                {
                    new ValleRixTableShape.CyTableShapeRowInfo(12, 0),
                    new ValleRixTableShape.CyTableShapeRowInfo(12, 0)
                },
                CreateOutputCells());
            // Make the entire table active
            m_outputs.ActivateEntireTable = true;
            shapes.Add(m_outputs);

            // Must run after m_outputs exists and before the shapes are added, so the shapes go in
            // already laid out.
            UpdateSizes();

            Add(shapes.ToArray());
        }

        /// <summary>
        /// The action decides where the new table goes: into the local list during the first build,
        /// or straight into the composite via Add in SetAllBits. The table's top-left is 6 units
        /// right of the title bar's left edge, at the title bar's bottom.
        /// </summary>
        private void CreateBits<T>(Action<T> action, int numBits) where T : ValleRixTableShape
        {
            // Create bits table
            m_bits = new ValleRixTableShape(
                new PointF(m_titleBar.EditBounds.Left + 6, m_titleBar.EditBounds.Bottom),
                CreateColumns(), CreateRows(numBits), CreateBitsCells(numBits));
            // Make the entire table active
            m_bits.ActivateEntireTable = true;
            // Every caller in this class passes ValleRixTableShape as T, so the as-cast never
            // yields null here.
            action(m_bits as T);
        }

        /// <summary>
        /// The outputs table is moved to the same 6-unit indent, directly under the bits table. The
        /// title bar width is then fitted to the outputs table. The body is sized last because its
        /// size uses the adjusted title bar.
        /// </summary>
        private void UpdateSizes()
        {
            CyUdbShapes.MoveSingleShapeTo(m_outputs, new PointF(m_titleBar.EditBounds.Left + 6, m_bits.EditBounds.Bottom));
            m_titleBar.AdjustWidth(m_outputs);
            m_body.AdjustSize(m_titleBar, m_outputs);
        }

        private void CreateBitsAndUpdateSizes<T>(Action<T> action, int numBits) where T : ValleRixTableShape
        {
            CreateBits(action, numBits);
            UpdateSizes();
        }

        /// <summary>
        /// The widths sum to 24+78+60+24 = 186, the same total as the outputs table's 84+102 = 186,
        /// so the two stacked tables line up on both edges.
        /// </summary>
        private static IEnumerable<ValleRixTableShape.CyTableShapeColumnInfo> CreateColumns()
        {
            // Bit
            yield return new ValleRixTableShape.CyTableShapeColumnInfo(24, 0);

            // Expression
            yield return new ValleRixTableShape.CyTableShapeColumnInfo(78, 0);

            // Mode
            yield return new ValleRixTableShape.CyTableShapeColumnInfo(60, 0);

            // Mask
            yield return new ValleRixTableShape.CyTableShapeColumnInfo(24, 0);
        }

        /// <summary>
        /// Yields numBits+1 rows of height 12. For numBits = 8 that is 9 rows: the header plus bits
        /// 0 to 7. A numBits of zero or less yields only the header row.
        /// </summary>
        private static IEnumerable<ValleRixTableShape.CyTableShapeRowInfo> CreateRows(int numBits)
        {
            // Header
            yield return new ValleRixTableShape.CyTableShapeRowInfo(12, 0);

            // Input registers
            for (var i = 1; i < numBits + 1; ++i)
                yield return new ValleRixTableShape.CyTableShapeRowInfo(12, 0);
        }

        /// <summary>
        /// Returns cells keyed by column, then by row. Row 0 holds the header labels, and rows 1 to
        /// numBits hold one bit each. Row count here must agree with CreateRows for the same
        /// numBits.
        /// </summary>
        private static Dictionary<int, Dictionary<int, ValleRixTableShape.CyTableShapeCell>> CreateBitsCells(int numBits)
        {
            var columns = new Dictionary<int, Dictionary<int, ValleRixTableShape.CyTableShapeCell>>();

            // Setup columns
            columns[COLUMN_BITS_INDX] = new Dictionary<int, ValleRixTableShape.CyTableShapeCell>();
            columns[COLUMN_BITS_EXPR] = new Dictionary<int, ValleRixTableShape.CyTableShapeCell>();
            columns[COLUMN_BITS_MODE] = new Dictionary<int, ValleRixTableShape.CyTableShapeCell>();
            columns[COLUMN_BITS_MASK] = new Dictionary<int, ValleRixTableShape.CyTableShapeCell>();

            columns[COLUMN_BITS_INDX].Add(0, new ValleRixTableShape.CyTableShapeCell("Bit", Control.DefaultFont,
                CyUdbShapes.TEXT_HEADER_CENTER_FORMAT, CyUdbShapes.STYLES_NONE, CyUdbShapes.STYLES_TEXT_BLACK));
            columns[COLUMN_BITS_EXPR].Add(0, new ValleRixTableShape.CyTableShapeCell("Expression", Control.DefaultFont,
                CyUdbShapes.TEXT_HEADER_LEFT_FORMAT, CyUdbShapes.STYLES_NONE, CyUdbShapes.STYLES_TEXT_BLACK));
            columns[COLUMN_BITS_MODE].Add(0, new ValleRixTableShape.CyTableShapeCell("Mode", Control.DefaultFont,
                CyUdbShapes.TEXT_HEADER_CENTER_FORMAT, CyUdbShapes.STYLES_NONE, CyUdbShapes.STYLES_TEXT_BLACK));
            columns[COLUMN_BITS_MASK].Add(0, new ValleRixTableShape.CyTableShapeCell("Mask", Control.DefaultFont,
                CyUdbShapes.TEXT_HEADER_LEFT_FORMAT, CyUdbShapes.STYLES_NONE, CyUdbShapes.STYLES_TEXT_BLACK));

            // Setup cells
            for (var i = 1; i < numBits + 1; ++i)
            {
                // The bit label is the row minus one, written with the invariant culture. For
                // example, row 3 shows "2", so the bits read from 0.
                columns[COLUMN_BITS_INDX].Add(i, new ValleRixTableShape.CyTableShapeCell((i - 1).ToString(System.Globalization.CultureInfo.InvariantCulture), Control.DefaultFont,
                    CyUdbShapes.TEXT_DATA_CENTER_FORMAT, CyUdbShapes.STYLES_REG_NAME, CyUdbShapes.STYLES_TEXT_BLACK));
                // The Expression, Mode and Mask cells start empty and are filled only by
                // SetAllBits. The expression cell alone takes the extra padding argument.
                columns[COLUMN_BITS_EXPR].Add(i, new ValleRixTableShape.CyTableShapeCell(String.Empty, Control.DefaultFont,
                    CyUdbShapes.TEXT_DATA_PADDING, CyUdbShapes.TEXT_DATA_LEFT_FORMAT, CyUdbShapes.STYLES_REG_DATA, CyUdbShapes.STYLES_TEXT_WHITE));
                columns[COLUMN_BITS_MODE].Add(i, new ValleRixTableShape.CyTableShapeCell(String.Empty, Control.DefaultFont,
                    CyUdbShapes.TEXT_DATA_CENTER_FORMAT, CyUdbShapes.STYLES_REG_DATA, CyUdbShapes.STYLES_TEXT_WHITE));
                columns[COLUMN_BITS_MASK].Add(i, new ValleRixTableShape.CyTableShapeCell(String.Empty, Control.DefaultFont,
                    CyUdbShapes.TEXT_DATA_CENTER_FORMAT, CyUdbShapes.STYLES_REG_DATA, CyUdbShapes.STYLES_TEXT_WHITE));
            }

            return columns;
        }

        /// <summary>
        /// The outputs table always has the same two rows: the header, then a single "Interrupt"
        /// row whose alias cell starts empty until SetInterruptAlias writes it.
        /// </summary>
        private static Dictionary<int, Dictionary<int, ValleRixTableShape.CyTableShapeCell>> CreateOutputCells()
        {
            var columns = new Dictionary<int, Dictionary<int, ValleRixTableShape.CyTableShapeCell>>();

            // Setup columns
            columns[COLUMN_OUTPUT_NAME] = new Dictionary<int, ValleRixTableShape.CyTableShapeCell>();
            columns[COLUMN_OUTPUT_ALIAS] = new Dictionary<int, ValleRixTableShape.CyTableShapeCell>();

            // Setup output section
            columns[COLUMN_OUTPUT_NAME].Add(0, new ValleRixTableShape.CyTableShapeCell("Output", Control.DefaultFont,
                CyUdbShapes.TEXT_HEADER_LEFT_FORMAT, CyUdbShapes.STYLES_NONE, CyUdbShapes.STYLES_TEXT_BLACK));
            columns[COLUMN_OUTPUT_ALIAS].Add(0, new ValleRixTableShape.CyTableShapeCell("Name", Control.DefaultFont,
                CyUdbShapes.TEXT_HEADER_LEFT_FORMAT, CyUdbShapes.STYLES_NONE, CyUdbShapes.STYLES_TEXT_BLACK));

            columns[COLUMN_OUTPUT_NAME].Add(1, new ValleRixTableShape.CyTableShapeCell("Interrupt", Control.DefaultFont,
                CyUdbShapes.TEXT_DATA_LEFT_FORMAT, CyUdbShapes.STYLES_IO_NAME, CyUdbShapes.STYLES_TEXT_WHITE));
            columns[COLUMN_OUTPUT_ALIAS].Add(1, new ValleRixTableShape.CyTableShapeCell(string.Empty, Control.DefaultFont,
                CyUdbShapes.TEXT_DATA_PADDING, CyUdbShapes.TEXT_DATA_LEFT_FORMAT, CyUdbShapes.STYLES_IO_DATA, CyUdbShapes.STYLES_TEXT_WHITE));

            return columns;
        }

        #endregion

        #endregion

        #region Version 1 Data

        private CyUdbTitleShape m_titleBar;
        private CyUdbBodyShape m_body;
        private ValleRixTableShape m_bits;
        private ValleRixTableShape m_outputs;

        #endregion

        /// <summary>
        /// Fixed at false for this shape.
        /// </summary>
        public override bool CanEditGlobally
        {
            get { return false; }
        }

        #region Tag properties

        /// <summary>
        /// Gets the carton associated with this shape.
        /// </summary>
        /// <value>
        /// The carton associated with this shape.
        /// </value>
        /// <exception cref="InvalidCastException">
        /// Thrown when this object cannot be cast to the value expected.
        /// </exception>
        public CyCarton Carton
        {
            // Reads the register object through the shape's Tag, so Tag must be set before this or
            // StatusIntReg is used.
            get { return (CyCarton)Tag; }
        }

        /// <summary>
        /// Gets the status interrupt register associated with this shape.
        /// </summary>
        /// <value>
        /// The status interrupt register associated with this shape.
        /// </value>
        /// <exception cref="InvalidCastException">
        /// Thrown when this object cannot be cast to the value expected.
        /// </exception>
        public CyUdbStatusIntReg StatusIntReg
        {
            get { return (CyUdbStatusIntReg)Carton; }
        }

        #endregion

        #region CyCompositeShape Members

        /// <summary>
        /// Width of the selection margin drawn around the composite.
        /// </summary>
        protected override float SelectionMarginSize
        {
            get { return 6.0f; }
        }

        [CyNonSerializable]
        private ActiproSoftware.UIStudio.Bar.BarCommandLink[] m_links;
        public override ActiproSoftware.UIStudio.Bar.BarCommandLink[] CommandLinks
        {
            get
            {
                // The command link array is built on first access and cached. The field is marked
                // non-serializable, so after loading it is rebuilt the first time it is read.
                if (m_links == null)
                {
                    NorleNo.Framework.CyButtonCommand cmd = NorleNo.Framework.CyButtonCommand.Obtain(Framework, CyInstShape.ConfigureId, GarreTecResource.ConfigureCmdText);
                    m_links = new[] { cmd.CreateCommandLink(true) };
                }
                return m_links;
            }
        }

        #endregion

        #region IValleRixConfigableShape Members

        /// <summary>
        /// Hands the register behind this shape to the editor's status-interrupt editing and
        /// reports Ok without checking any result.
        /// </summary>
        CyErr IValleRixConfigableShape<ICyUdbShapeEditor>.Configure(ICyUdbShapeEditor shapeEditor)
        {
            shapeEditor.EditStatusIntReg(StatusIntReg);
            return CyErr.Ok;
        }

        #endregion

        #region ICyUdbStatusIntReg Members

        #region Instance Name

        public GarreTecName InstName
        {
            // Creates a new name object on each read from the title bar's current text, so it
            // reflects the latest SetInstName.
            get { return new GarreTecName(m_titleBar.GetText()); }
        }

        /// <summary>
        /// Set the instance name for a status register.
        /// </summary>
        /// <param name="name">Instance name.</param>
        public void SetInstName(string name)
        {
            m_titleBar.SetText(name);
        }

        #endregion

        #region Bits

        /// <summary>
        /// Counts rows minus the header. For example, a 9-row table reports 8 bits.
        /// </summary>
        public int BitCount
        {
            // Header row doesn't count
            get { return m_bits.RowCount - 1; }
        }

        /// <summary>
        /// Returns a new empty array on each call; it does not read the bit rows from the table.
        /// </summary>
        public IEnumerable<CyUdbStatusIntBit> Bits { get { return new CyUdbStatusIntBit[0]; } }

        /// <summary>
        /// The old bits table is removed and disposed before a new one with count bit rows is
        /// created and added. Rows are filled in the order the bits enumerate, starting at row 1.
        /// Rows with no matching bit keep their empty cells.
        /// </summary>
        public void SetAllBits(IEnumerable<CyUdbStatusIntBit> bits, int count)
        {
            // Take out the table shape
            Remove(m_bits);
            m_bits.Dispose();

            // Recreate the table shape
            CreateBitsAndUpdateSizes<ValleRixTableShape>(shape => Add(shape), count);

            // Starts at 1 because row 0 is the header.
            var row = 1;
            foreach (var bit in bits)
            {
                // Set bits (expression)
                m_bits.SetText(COLUMN_BITS_EXPR, row, bit.Output.Expression, bit.Output.Expression);

                // Set bits (mode)
                m_bits.SetText(COLUMN_BITS_MODE, row, bit.IsSticky ? "Sticky" : "Transparent", bit.IsSticky ? "Sticky" : "Transparent");

                // Set bits (mask)
                m_bits.SetText(COLUMN_BITS_MASK, row, bit.IsMasked ? "1" : "0", String.Empty);

                row += 1;
            }
        }

        #endregion

        #region Outputs

        /// <summary>
        /// Reads the alias column of row 1, the single data row of the outputs table.
        /// </summary>
        public GarreTecName InterruptAlias
        {
            // Line 1 is data line (there is only 1 register)
            get { return new GarreTecName(m_outputs.GetText(COLUMN_OUTPUT_ALIAS, 1)); }
        }

        /// <summary>
        /// Writes the same name as both text arguments of the alias cell in row 1.
        /// </summary>
        public void SetInterruptAlias(string name)
        {
            // Line 1 is data line (there is only 1 register)
            m_outputs.SetText(COLUMN_OUTPUT_ALIAS, 1, name, name);
        }

        #endregion

        #endregion

        #region ICyUdbCtrlStatReg<CyUdbStatusIntBit> Members

        /// <summary>
        /// Has no body: the setters in this class write into the tables as they are called.
        /// </summary>
        public void PushComplete()
        {
        }

        #endregion
    }
}
