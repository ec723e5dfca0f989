/*
 * Builds and maintains a diagram block for a control register: a title bar, a body and a
 * four-column table with a header row plus one row per bit. Construction goes from the constructor
 * to CreateInitialShape, which creates the title and body and then calls CreateBitsAndUpdateSizes.
 * That method builds the table under the title and resizes the title and body around it.
 * SetAllBits discards the table, rebuilds it with a new row count through the same path, then
 * writes each bit's name, initial value and mode. The shape's Tag is read as the control register
 * model, which Configure passes to the editor.
 */
#region Using

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using ActiproSoftware.UIStudio.Bar;
using NorleNo.Common.Base;
using NorleNo.Common.GdeGfxlib;
using NorleNo.Framework;
using System.Globalization;

#endregion


namespace NorleNo.Common.Db.GarreTec.Udb
{
    [CySerializable(Version = 1)]
    [Guid("9A4D896C-8DDC-47d3-B455-BF00C6741CD4")] /* UUID for CyUdbControlRegShape (major version 4)*/
    [CyTypeMapper]
    public class CyUdbControlRegShape : ValleRixCompositeShape, 
        IValleRixConfigableShape<ICyUdbShapeEditor>,
        ICyUdbControlReg,
        ICyUdbCtrlStatReg<CyUdbControlBit>
    {
        #region Names and Indices
        
        /// <summary>
        /// Keys for the outer level of the cells dictionary and the column argument of SetText.
        /// CreateColumns yields its widths in this same order, so index 0 gets 24, 1 gets 66, 2
        /// gets 36 and 3 gets 42.
        /// </summary>
        private const Int32 COLUMN_INDX = 0;
        private const Int32 COLUMN_NAME = 1;
        private const Int32 COLUMN_INIT = 2;
        private const Int32 COLUMN_MODE = 3;

        #endregion

        #region Constructors

        /// <summary>
        /// Builds no children itself; its state is read from the archive through the base
        /// constructor.
        /// </summary>
        protected CyUdbControlRegShape([NotNull] CyArchiver ar)
            : base(ar)
        {
        }

        /// <summary>
        /// Builds the whole shape with numBits data rows; numBits of 0 gives a table with only the
        /// header row.
        /// </summary>
        public CyUdbControlRegShape(int numBits)
        {
            // Turn on editability
            Editable = true;
            // Create all the children
            CreateInitialShape(numBits);
        }
 
        #endregion

        #region Compiler Field Initialization

        /// <summary>
        /// The title bar goes first in the list and the body second, and the body is built from the
        /// title bar. The table is appended by the callback, and all three enter the composite in a
        /// single Add call.
        /// </summary>
        private void CreateInitialShape(int numBits)
        {
            var shapes = new List<CyShape>();

            m_titleBar = new CyUdbTitleShape("ControlReg");
            shapes.Add(m_titleBar);

            // Body aught to be second
            m_body = new CyUdbBodyShape(m_titleBar);
            shapes.Add(m_body);

            // This callback collects the table into the local list, so it joins the composite in
            // the same Add as the title and body. SetAllBits passes a callback that adds the table
            // directly instead.
            CreateBitsAndUpdateSizes<ValleRixTableShape>(shape =>
                {
                    shapes.Add(shape);
                }, numBits);

            // Load it all into the composite shape
            Add(shapes.ToArray());
        }

        private void CreateBits<T>(Action<T> action, int numBits) where T : ValleRixTableShape
        {
            // The table sits 6 units right of the title bar's left edge and starts at the title's
            // bottom edge, directly beneath it, so m_titleBar must already exist.
            m_bits = new ValleRixTableShape(new PointF(m_titleBar.EditBounds.Left + 6, m_titleBar.EditBounds.Bottom),
                                                        CreateColumns(),
                                                        CreateRows(numBits),
                                                        CreateCells(numBits));
            m_bits.ActivateEntireTable = true;

            // The cast is a no-op for T = ValleRixTableShape; for a narrower T the callback would get
            // null.
            action(m_bits as T);
        }

        /// <summary>
        /// Needs all three fields set. The title is widened to the table first, so the body is then
        /// sized with the already-adjusted title bar and the table.
        /// </summary>
        private void UpdateSizes()
        {
            // Update widths so things can be seen
            m_titleBar.AdjustWidth(m_bits);
            m_body.AdjustSize(m_titleBar, m_bits);
        }

        /// <summary>
        /// Shared by initial creation and SetAllBits, so m_bits always holds the new table before
        /// the sizes are recomputed.
        /// </summary>
        private void CreateBitsAndUpdateSizes<T>(Action<T> action, int numBits) where T : ValleRixTableShape
        {
            CreateBits(action, numBits);
            UpdateSizes();
        }

        #endregion // Compiler Field Initialization

        #region GDE Table Creation Helpers

        //first enumerator will describe the number of columns
        //use the column indexes above
        private static IEnumerable<CyTableShape.CyTableShapeColumnInfo> CreateColumns()
        {
            // Widths for bit index, name, initial value and mode, in column-index order, for a
            // total width of 168.
            yield return new CyTableShape.CyTableShapeColumnInfo(24, 0);
            yield return new CyTableShape.CyTableShapeColumnInfo(66, 0);
            yield return new CyTableShape.CyTableShapeColumnInfo(36, 0);
            yield return new CyTableShape.CyTableShapeColumnInfo(42, 0);
        }

        //second enumerator will create number of rows
        //requires an int as init
        private static IEnumerable<CyTableShape.CyTableShapeRowInfo> CreateRows(int numControlRegs)
        {
            // Header row, followed by one 12-high row per bit; for 8 bits this yields 9 rows and
            // BitCount then reports 8.
            yield return new CyTableShape.CyTableShapeRowInfo(12, 0);

            // Runs numControlRegs times; zero or a negative count adds no data rows.
            for (int index = 1; index < numControlRegs + 1; ++index)
            {
                yield return new CyTableShape.CyTableShapeRowInfo(12, 0);
            }
        }

        /// <summary>
        /// The outer key is the column and the inner key is the row, with row 0 as the header and
        /// rows 1 to numControlRegs as data.
        /// </summary>
        private static Dictionary<int, Dictionary<int, CyTableShape.CyTableShapeCell>> CreateCells(int numControlRegs)
        {
            var cells = new Dictionary<int, Dictionary<int, CyTableShape.CyTableShapeCell>>();
            cells[COLUMN_INDX] = new Dictionary<int, CyTableShape.CyTableShapeCell>();
            cells[COLUMN_NAME] = new Dictionary<int, CyTableShape.CyTableShapeCell>();
            cells[COLUMN_INIT] = new Dictionary<int, CyTableShape.CyTableShapeCell>();
            cells[COLUMN_MODE] = new Dictionary<int, CyTableShape.CyTableShapeCell>();

            // Header cells use the header formats and black text on no fill; data cells below use
            // the register styles.
            cells[COLUMN_INDX].Add(0, new CyTableShape.CyTableShapeCell("Bit",
                                                                        System.Windows.Forms.Control.DefaultFont,
                                                                        CyUdbShapes.TEXT_HEADER_CENTER_FORMAT,
                                                                        CyUdbShapes.STYLES_NONE,
                                                                        CyUdbShapes.STYLES_TEXT_BLACK));
            cells[COLUMN_NAME].Add(0, new CyTableShape.CyTableShapeCell("Name",
                                                                        System.Windows.Forms.Control.DefaultFont,
                                                                        CyUdbShapes.TEXT_HEADER_LEFT_FORMAT,
                                                                        CyUdbShapes.STYLES_NONE,
                                                                        CyUdbShapes.STYLES_TEXT_BLACK));
            cells[COLUMN_INIT].Add(0, new CyTableShape.CyTableShapeCell("Init. Val.",
                                                                        System.Windows.Forms.Control.DefaultFont,
                                                                        CyUdbShapes.TEXT_HEADER_CENTER_FORMAT,
                                                                        CyUdbShapes.STYLES_NONE,
                                                                        CyUdbShapes.STYLES_TEXT_BLACK));
            cells[COLUMN_MODE].Add(0, new CyTableShape.CyTableShapeCell("Mode",
                                                                        System.Windows.Forms.Control.DefaultFont,
                                                                        CyUdbShapes.TEXT_HEADER_CENTER_FORMAT,
                                                                        CyUdbShapes.STYLES_NONE,
                                                                        CyUdbShapes.STYLES_TEXT_BLACK));

            for (int bitIndex = 1; bitIndex < numControlRegs + 1; bitIndex++)
            {
                // Shows the zero-based bit number, so row 1 reads "0" and row 8 reads "7". The
                // invariant culture keeps the digits independent of the user's locale.
                cells[COLUMN_INDX].Add(bitIndex, new CyTableShape.CyTableShapeCell((bitIndex - 1).ToString(CultureInfo.InvariantCulture),
                                                                        System.Windows.Forms.Control.DefaultFont,
                                                                        CyUdbShapes.TEXT_DATA_CENTER_FORMAT,
                                                                        CyUdbShapes.STYLES_REG_NAME,
                                                                        CyUdbShapes.STYLES_TEXT_BLACK));
                // Name, initial value and mode start blank, with white text, until SetAllBits
                // writes them.
                cells[COLUMN_NAME].Add(bitIndex, new CyTableShape.CyTableShapeCell(string.Empty,
                                                                        System.Windows.Forms.Control.DefaultFont,
                                                                        CyUdbShapes.TEXT_DATA_LEFT_FORMAT,
                                                                        CyUdbShapes.STYLES_REG_DATA,
                                                                        CyUdbShapes.STYLES_TEXT_WHITE));
                cells[COLUMN_INIT].Add(bitIndex, new CyTableShape.CyTableShapeCell(string.Empty,
                                                                        System.Windows.Forms.Control.DefaultFont,
                                                                        CyUdbShapes.TEXT_DATA_CENTER_FORMAT,
                                                                        CyUdbShapes.STYLES_REG_DATA,
                                                                        CyUdbShapes.STYLES_TEXT_WHITE));
                cells[COLUMN_MODE].Add(bitIndex, new CyTableShape.CyTableShapeCell(string.Empty,
                                                                        System.Windows.Forms.Control.DefaultFont,
                                                                        CyUdbShapes.TEXT_DATA_CENTER_FORMAT,
                                                                        CyUdbShapes.STYLES_REG_DATA,
                                                                        CyUdbShapes.STYLES_TEXT_WHITE));
            }
            return cells;
        }

        #endregion // GDE Table Creation Helpers

        #region IValleRixConfigableShape<ICySlimtShapePrj> Members

        // Disables normal copy/paste (we will still respect the override)
        public override bool CanEditGlobally
        {
            get
            {
                // Always false, whatever the state of the shape.
                return false;
            }
        }
        #endregion

        #region Properties

        public CyCarton Carton
        {
            get
            {
                // The model object is carried in Tag; a Tag of another type makes this cast throw,
                // and a null Tag yields null.
                return (CyCarton) Tag;
            }
        }

        public CyUdbControlReg ControlReg
        {
            get
            {
                // Goes through Carton, so the same Tag must also be a control register, or the
                // cast throws.
                return (CyUdbControlReg) Carton;
            }
        }

        #endregion

        #region CommandLinks

        protected override float SelectionMarginSize
        {
            get
            {
                return 6f;
            }
        }

        public override BarCommandLink[] CommandLinks
        {
            get
            {
                // Built on first request and then reused, with the fixed configure label. Because
                // m_links is not serialized, a loaded shape builds it again.
                if (m_links == null)
                {
                    CyButtonCommand dbCfgCmd = CyButtonCommand.Obtain(Framework, CyInstShape.ConfigureId, GarreTecResource.ConfigureCmdText);
                    m_links = new[] {dbCfgCmd.CreateCommandLink(true)};
                }
                
                return m_links;
            }
        }

        #endregion

        #region Shape Editing

        /// <summary>
        /// Explicit interface implementation: hands the control register model to the editor and
        /// returns Ok whatever the editor does.
        /// </summary>
        CyErr IValleRixConfigableShape<ICyUdbShapeEditor>.Configure(ICyUdbShapeEditor shapeEditor)
        {
            shapeEditor.EditControlReg(ControlReg);
            
            return CyErr.Ok;
        }

        #endregion

        #region ICyUdbCtrlStatReg<CyUdbControlBit> Members

        public GarreTecName InstName
        {
            get
            {
                // The instance name lives only in the title bar text, and SetInstName writes that
                // same text.
                return new GarreTecName(m_titleBar.GetText());
            }
        }

        public void SetInstName(string name)
        {
            m_titleBar.SetText(name);
        }

        /// <summary>
        /// This is the table's row count less the header row, so it is the number of bits.
        /// </summary>
        public int BitCount
        {
            get
            {
                return m_bits.RowCount - 1;
            }
        }

        // This is only used when the instance is being read from disk
        // we always store info about the control register within
        // the instance that lives in the design hence it is not
        // important for us to implement this method to pull therfore
        // we return an empty enumerable
        public IEnumerable<CyUdbControlBit> Bits
        {
            get
            {
                return new CyUdbControlBit[]{};
            }
        }

        /// <summary>
        /// The new row count comes from count, not from bits. Bits are written in enumeration order
        /// from row 1, which is bit 0, and rows beyond the last bit supplied stay blank.
        /// </summary>
        public void SetAllBits(IEnumerable<CyUdbControlBit> bits, int count)
        {
            // Remove the old shape from the diagram and deallocate it
            Remove(m_bits);
            // The old table is taken out of the composite before it is disposed, so the composite
            // no longer refers to the disposed shape.
            m_bits.Dispose();

            // Recreate the shape with the correct number of rows
            CreateBitsAndUpdateSizes<ValleRixTableShape>(shape => Add(shape), count);

            // + 1 since we need to skip the header information
            int row = 1;
            
            // Now add all of the bit names
            foreach (CyUdbControlBit curBit in bits)
            {
                m_bits.SetText(COLUMN_NAME, row, curBit.Alias.CanonicalName, string.Empty);
                // True gives the one-bit Verilog literal 1'b0 and false gives 1'b1.
                m_bits.SetText(COLUMN_INIT, row, curBit.InitValueIs0 ? "1'b0" : "1'b1", string.Empty);
                // The mode is shown by its ToString text.
                m_bits.SetText(COLUMN_MODE, row, curBit.Mode.ToString(), string.Empty);
                row++;
            }
        }

        /// <summary>
        /// Does nothing; the table is already complete once SetAllBits returns.
        /// </summary>
        public void PushComplete()
        {    
        }

        #endregion
 
        /// <summary>
        /// Kept so UpdateSizes can resize the body whenever the table is rebuilt.
        /// </summary>
        private CyUdbBodyShape m_body;
        private CyUdbTitleShape m_titleBar;
        /// <summary>
        /// Replaced each time SetAllBits runs; BitCount and SetText always act on the current
        /// table.
        /// </summary>
        private ValleRixTableShape m_bits;
        /// <summary>
        /// Excluded from serialization, so the cached command links are rebuilt after loading.
        /// </summary>
        [CyNonSerializable]
        private BarCommandLink[] m_links;
    }
}
