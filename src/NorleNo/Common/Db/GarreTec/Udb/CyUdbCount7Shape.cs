/*
 * Builds and drives a diagram shape for a Count7 element: a title bar, a body, and three
 * two-column tables stacked vertically for inputs (Reset, Enable, Load), registers (Period) and
 * outputs (Terminal Count). The public constructor builds the sub-shapes once, and the rest of the
 * class reads and writes their cells through the ICyUdbCount7 members. Those members use fixed
 * column and row indexes, which must match the cells the Create*Cells helpers place. Mouse events,
 * tooltip text and activation are passed on to whichever sub-shape is active. The Configure
 * command hands the element from Tag to an editor.
 */
#region Using regions

using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Design;
using System.Runtime.InteropServices;

using NorleNo.Common.Base;
using NorleNo.Common.GdeGfxlib;
using NorleNo.Framework;

#endregion

namespace NorleNo.Common.Db.GarreTec.Udb
{
    /// <summary>
    /// Composite shape whose data lives in the text cells of its sub-tables rather than in fields
    /// of its own; the attributes mark it for the framework's archiver (version 1) and give it a
    /// fixed GUID.
    /// </summary>
    [CySerializable(Version = 1)]
    [Guid("674c1918-a343-4301-a710-39ed813dbd19")]
    [CyTypeMapperAttribute]
    public class CyUdbCount7Shape : ValleRixCompositeShape, IValleRixConfigableShape<ICyUdbShapeEditor>, ICyUdbCount7
    {
        #region Creator

        /// <summary>
        /// Constructor used with a CyArchiver; unlike the public constructor it does not call
        /// CreateInitialShape and passes everything to the base constructor.
        /// </summary>
        protected CyUdbCount7Shape(CyArchiver ar)
            : base(ar)
        {
        }

        public CyUdbCount7Shape()
        {
            // Editable is set before the sub-shapes are built, so it is already in place when
            // CreateInitialShape runs.
            Editable = true;

            CreateInitialShape();
        }

        #endregion

        #region Helpers
         /// <summary>
         /// Order matters here: each table's origin is the left edge and bottom of the shape built
         /// before it, so the inputs, registers and outputs tables stack in that order. The title
         /// width and body size are fitted only after all three exist.
         /// </summary>
         void CreateInitialShape()
        {
             var subShapes = new System.Collections.Generic.List<CyShape>();

            m_titleBar = new CyUdbTitleShape("Count7");
            subShapes.Add(m_titleBar);

            CyUdbBodyShape body = new CyUdbBodyShape( m_titleBar );
            subShapes.Add( body );

            // The inputs table starts 6 units right of the title bar's left edge and directly
            // under it; the next two tables reuse this left edge.
            m_inputs = new ValleRixTableShape( new PointF( m_titleBar.EditBounds.Left + 6, m_titleBar.EditBounds.Bottom ), CreateInColumns(), CreateInRows(), CreateInCells() );
            m_inputs.ActivateEntireTable = true;
            subShapes.Add( m_inputs );

            m_registers = new ValleRixTableShape( new PointF( m_inputs.EditBounds.Left, m_inputs.EditBounds.Bottom ), CreateRegColumns(), CreateRegRows(), CreateRegCells() );
            m_registers.ActivateEntireTable = true;
            subShapes.Add( m_registers );

            m_outputs = new ValleRixTableShape( new PointF( m_registers.EditBounds.Left, m_registers.EditBounds.Bottom ), CreateOutColumns(), CreateOutRows(), CreateOutCells() );
            m_outputs.ActivateEntireTable = true;
            subShapes.Add( m_outputs );

            // The title bar is widened against the inputs table only; the body is then sized to
            // span from the title bar down to the bottom of the outputs table.
            m_titleBar.AdjustWidth( m_inputs );
            body.AdjustSize( m_titleBar, m_outputs );
            // All sub-shapes are added in one call at the end, after layout is final.
            Add(subShapes.ToArray());
        }

        /// <summary>
        /// Yields two identical column descriptors, one for the label column and one for the
        /// expression column.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<ValleRixTableShape.CyTableShapeColumnInfo> CreateInColumns()
        {
            for( int columnIndex = 0; columnIndex <= 1; columnIndex++ )
            {
                yield return new ValleRixTableShape.CyTableShapeColumnInfo(84, 0);
            }
        }

        /// <summary>
        /// Yields four rows, indexes 0 to 3: the header row plus ROW_RESET, ROW_ENABLE and
        /// ROW_LOAD.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<ValleRixTableShape.CyTableShapeRowInfo> CreateInRows()
        {
            for( int rowIndex = 0; rowIndex <= 3; rowIndex++ )
            {
                yield return new ValleRixTableShape.CyTableShapeRowInfo(12, 0);
            }
        }

        /// <summary>
        /// Returns cells keyed first by column, then by row. Row 0 holds the black header text;
        /// rows 1 to 3 hold white-on-styled labels with an empty expression cell beside each,
        /// filled later through the expression setters.
        /// </summary>
        private static System.Collections.Generic.Dictionary<int, System.Collections.Generic.Dictionary<int, ValleRixTableShape.CyTableShapeCell>> CreateInCells()
        {
            System.Collections.Generic.Dictionary<int, System.Collections.Generic.Dictionary<int, ValleRixTableShape.CyTableShapeCell>> cells = new System.Collections.Generic.Dictionary<int, System.Collections.Generic.Dictionary<int, ValleRixTableShape.CyTableShapeCell>>();
            cells[COLUMN_IN_LABEL] = new System.Collections.Generic.Dictionary<int, ValleRixTableShape.CyTableShapeCell>();
            cells[COLUMN_IN_EXPR] = new System.Collections.Generic.Dictionary<int, ValleRixTableShape.CyTableShapeCell>();

            cells[COLUMN_IN_LABEL].Add( 0, new ValleRixTableShape.CyTableShapeCell( "Input", Control.DefaultFont, CyUdbShapes.TEXT_HEADER_LEFT_FORMAT, CyUdbShapes.STYLES_NONE, CyUdbShapes.STYLES_TEXT_BLACK ) );
            cells[COLUMN_IN_EXPR].Add( 0, new ValleRixTableShape.CyTableShapeCell( "Expression", Control.DefaultFont, CyUdbShapes.TEXT_HEADER_LEFT_FORMAT, CyUdbShapes.STYLES_NONE, CyUdbShapes.STYLES_TEXT_BLACK ) );

            cells[COLUMN_IN_LABEL].Add( ROW_RESET, new ValleRixTableShape.CyTableShapeCell( "Reset", Control.DefaultFont, CyUdbShapes.TEXT_DATA_LEFT_FORMAT, CyUdbShapes.STYLES_IO_NAME, CyUdbShapes.STYLES_TEXT_WHITE ) );
            cells[COLUMN_IN_EXPR].Add( ROW_RESET, new ValleRixTableShape.CyTableShapeCell( string.Empty, Control.DefaultFont, CyUdbShapes.TEXT_DATA_PADDING, CyUdbShapes.TEXT_DATA_LEFT_FORMAT, CyUdbShapes.STYLES_IO_DATA, CyUdbShapes.STYLES_TEXT_WHITE ) );

            cells[COLUMN_IN_LABEL].Add( ROW_ENABLE, new ValleRixTableShape.CyTableShapeCell( "Enable", Control.DefaultFont, CyUdbShapes.TEXT_DATA_LEFT_FORMAT, CyUdbShapes.STYLES_IO_NAME, CyUdbShapes.STYLES_TEXT_WHITE ) );
            cells[COLUMN_IN_EXPR].Add( ROW_ENABLE, new ValleRixTableShape.CyTableShapeCell( string.Empty, Control.DefaultFont, CyUdbShapes.TEXT_DATA_PADDING, CyUdbShapes.TEXT_DATA_LEFT_FORMAT, CyUdbShapes.STYLES_IO_DATA, CyUdbShapes.STYLES_TEXT_WHITE ) );

            cells[COLUMN_IN_LABEL].Add( ROW_LOAD, new ValleRixTableShape.CyTableShapeCell( "Load", Control.DefaultFont, CyUdbShapes.TEXT_DATA_LEFT_FORMAT, CyUdbShapes.STYLES_IO_NAME, CyUdbShapes.STYLES_TEXT_WHITE ) );
            cells[COLUMN_IN_EXPR].Add( ROW_LOAD, new ValleRixTableShape.CyTableShapeCell( string.Empty, Control.DefaultFont, CyUdbShapes.TEXT_DATA_PADDING, CyUdbShapes.TEXT_DATA_LEFT_FORMAT, CyUdbShapes.STYLES_IO_DATA, CyUdbShapes.STYLES_TEXT_WHITE ) );

            return cells;
         }

        /// <summary>
        /// Two columns, matching COLUMN_REG_LABEL and COLUMN_REG_VALUE.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<ValleRixTableShape.CyTableShapeColumnInfo> CreateRegColumns()
        {
            for( int columnIndex = 0; columnIndex <= 1; columnIndex++ )
            {
                yield return new ValleRixTableShape.CyTableShapeColumnInfo(84, 0);
            }
        }

        /// <summary>
        /// Loops up to ROW_PERIOD inclusive, so with ROW_PERIOD = 1 it yields two rows, header and
        /// Period; a new register row would need this bound raised.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<ValleRixTableShape.CyTableShapeRowInfo> CreateRegRows()
        {
            for( int rowIndex = 0; rowIndex <= ROW_PERIOD; rowIndex++ )
            {
                yield return new ValleRixTableShape.CyTableShapeRowInfo(12, 0);
            }
        }

        /// <summary>
        /// Same layout as the inputs cells: a header in row 0 and one Period row whose value cell
        /// starts empty until PeriodValueExpr is set.
        /// </summary>
        private static System.Collections.Generic.Dictionary<int, System.Collections.Generic.Dictionary<int, ValleRixTableShape.CyTableShapeCell>> CreateRegCells()
        {
            System.Collections.Generic.Dictionary<int, System.Collections.Generic.Dictionary<int, ValleRixTableShape.CyTableShapeCell>> cells = new System.Collections.Generic.Dictionary<int, System.Collections.Generic.Dictionary<int, ValleRixTableShape.CyTableShapeCell>>();
            cells[COLUMN_REG_LABEL] = new System.Collections.Generic.Dictionary<int, ValleRixTableShape.CyTableShapeCell>();
            cells[COLUMN_REG_VALUE] = new System.Collections.Generic.Dictionary<int, ValleRixTableShape.CyTableShapeCell>();

            cells[COLUMN_REG_LABEL].Add( 0, new ValleRixTableShape.CyTableShapeCell( "Register", Control.DefaultFont, CyUdbShapes.TEXT_HEADER_LEFT_FORMAT, CyUdbShapes.STYLES_NONE, CyUdbShapes.STYLES_TEXT_BLACK ) );
            cells[COLUMN_REG_VALUE].Add( 0, new ValleRixTableShape.CyTableShapeCell( "Value", Control.DefaultFont, CyUdbShapes.TEXT_HEADER_LEFT_FORMAT, CyUdbShapes.STYLES_NONE, CyUdbShapes.STYLES_TEXT_BLACK ) );

            cells[COLUMN_REG_LABEL].Add( ROW_PERIOD, new ValleRixTableShape.CyTableShapeCell( "Period", Control.DefaultFont, CyUdbShapes.TEXT_DATA_LEFT_FORMAT, CyUdbShapes.STYLES_REG_NAME, CyUdbShapes.STYLES_TEXT_WHITE ) );
            cells[COLUMN_REG_VALUE].Add( ROW_PERIOD, new ValleRixTableShape.CyTableShapeCell( string.Empty, Control.DefaultFont, CyUdbShapes.TEXT_DATA_PADDING, CyUdbShapes.TEXT_DATA_LEFT_FORMAT, CyUdbShapes.STYLES_REG_DATA, CyUdbShapes.STYLES_TEXT_WHITE ) );

            return cells;
        }

        /// <summary>
        /// Two columns, matching COLUMN_OUT_LABEL and COLUMN_OUT_ALIAS.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<ValleRixTableShape.CyTableShapeColumnInfo> CreateOutColumns()
        {
            for( int columnIndex = 0; columnIndex <= 1; columnIndex++ )
            {
                yield return new ValleRixTableShape.CyTableShapeColumnInfo(84, 0);
            }
        }

        /// <summary>
        /// Two rows: header at 0 and Terminal Count at 1.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<ValleRixTableShape.CyTableShapeRowInfo> CreateOutRows()
        {
            for( int rowIndex = 0; rowIndex <= 1; rowIndex++ )
            {
                yield return new ValleRixTableShape.CyTableShapeRowInfo(12, 0);
            }
        }

        /// <summary>
        /// The alias cell in row ROW_TC starts empty; TcAlias and SetTcAlias reach it by the
        /// literal row 1, which must stay equal to ROW_TC.
        /// </summary>
        private static System.Collections.Generic.Dictionary<int, System.Collections.Generic.Dictionary<int, ValleRixTableShape.CyTableShapeCell>> CreateOutCells()
        {
            System.Collections.Generic.Dictionary<int, System.Collections.Generic.Dictionary<int, ValleRixTableShape.CyTableShapeCell>> cells = new System.Collections.Generic.Dictionary<int, System.Collections.Generic.Dictionary<int, ValleRixTableShape.CyTableShapeCell>>();
            cells[COLUMN_OUT_LABEL] = new System.Collections.Generic.Dictionary<int, ValleRixTableShape.CyTableShapeCell>();
            cells[COLUMN_OUT_ALIAS] = new System.Collections.Generic.Dictionary<int, ValleRixTableShape.CyTableShapeCell>();

            cells[COLUMN_OUT_LABEL].Add( 0, new ValleRixTableShape.CyTableShapeCell( "Output", Control.DefaultFont, CyUdbShapes.TEXT_HEADER_LEFT_FORMAT, CyUdbShapes.STYLES_NONE, CyUdbShapes.STYLES_TEXT_BLACK ) );
            cells[COLUMN_OUT_ALIAS].Add( 0, new ValleRixTableShape.CyTableShapeCell( "Name", Control.DefaultFont, CyUdbShapes.TEXT_HEADER_LEFT_FORMAT, CyUdbShapes.STYLES_NONE, CyUdbShapes.STYLES_TEXT_BLACK ) );

            const int ROW_TC = 1;
            cells[COLUMN_OUT_LABEL].Add( ROW_TC, new ValleRixTableShape.CyTableShapeCell( "Terminal Count", Control.DefaultFont, CyUdbShapes.TEXT_DATA_LEFT_FORMAT, CyUdbShapes.STYLES_IO_NAME, CyUdbShapes.STYLES_TEXT_WHITE ) );
            cells[COLUMN_OUT_ALIAS].Add( ROW_TC, new ValleRixTableShape.CyTableShapeCell( string.Empty, Control.DefaultFont, CyUdbShapes.TEXT_DATA_PADDING, CyUdbShapes.TEXT_DATA_LEFT_FORMAT, CyUdbShapes.STYLES_IO_DATA, CyUdbShapes.STYLES_TEXT_WHITE ) );

            return cells;
        }

        #endregion

        #region ValleRixCompositeShape overrides

        /// <summary>
        /// Always false for this shape.
        /// </summary>
        public override bool CanEditGlobally
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Casts Tag directly, so a Tag of another type throws InvalidCastException and a null Tag
        /// gives null.
        /// </summary>
        public CyCarton Carton
        {
            get
            {
                return ( CyCarton )Tag;
            }
        }

        /// <summary>
        /// The cast goes through object so it compiles between these types; it fails at run time if
        /// the carton is not a CyUdbCount7. Configure and the PeriodValueExpr setter both depend on
        /// it.
        /// </summary>
        public CyUdbCount7 Count7
        {
            get
            {
                return ( CyUdbCount7 )( object )Carton;
            }
        }

        /// <summary>
        /// Fixed margin of 6 around the shape for selection.
        /// </summary>
        protected override float SelectionMarginSize
        {
            get
            {
                return 6;
            }
        }

        #endregion

        #region CyCompositeShape overrides

       /// <summary>
       /// The single Configure link is built on first access and cached in m_links; because m_links
       /// is not serialized, a loaded shape builds it again on first use.
       /// </summary>
       public override ActiproSoftware.UIStudio.Bar.BarCommandLink[] CommandLinks
        {
            get
            {
                if( m_links == null )
                {
                    var configureCommand = CyButtonCommand.Obtain( Framework, CyInstShape.ConfigureId, GarreTecResource.ConfigureCmdText );
                    m_links = new ActiproSoftware.UIStudio.Bar.BarCommandLink[] { configureCommand.CreateCommandLink( true ) };
                }
                return m_links;
            }
        }

        #endregion 

        #region CyShape method overrides

        /// <summary>
        /// Mouse enter goes only to the active sub-shape, and nothing happens when there is none;
        /// the leave and move overrides below follow the same rule.
        /// </summary>
        protected override void ForwardMouseEnter(EventArgs e)
        {
            var activeShape = ActiveSubshape;
            if (activeShape != null)
            {
                activeShape.pvt_OnMouseEnter(e);
            }
        }

        protected override void ForwardMouseLeave(EventArgs e)
        {
            var activeShape = ActiveSubshape;
            if (activeShape != null)
            {
                activeShape.pvt_OnMouseLeave(e);
            }
        }

        protected override void ForwardMouseMove(MouseEventArgs e)
        {
            var activeShape = ActiveSubshape;
            if (activeShape != null)
            {
                activeShape.pvt_OnMouseMove(e);
            }
        }

        /// <summary>
        /// The old sub-shape gets its leave event and is deactivated before the new one is entered
        /// and activated, so at most one sub-shape is marked active at a time. The tooltip is
        /// stopped or started only when a Canvas is attached.
        /// </summary>
        protected override void OnActiveShapeChanged(CyShape oldLastShapeHit, CyShape newLastShapeHit)
        {
            if (oldLastShapeHit != null)
            {
                if (Canvas != null) Canvas.ForceToolTipStop();
                oldLastShapeHit.pvt_OnMouseLeave(EventArgs.Empty);
                oldLastShapeHit.pvt_Active = false;
            }

            if (newLastShapeHit != null)
            {
                if (Canvas != null) Canvas.ForceToolTipStart();
                newLastShapeHit.pvt_OnMouseEnter(EventArgs.Empty);
                newLastShapeHit.pvt_Active = true;
            }
        }


        /// <summary>
        /// The tooltip comes from the active sub-shape, or is empty when none is active; values
        /// assigned to the setter are discarded.
        /// </summary>
        public override string ToolTipText
        {
            get
            {
                var subShape = ActiveSubshape;
                return ( subShape != null ) ? subShape.ToolTipText : string.Empty;
            }
            set
            {
                // Ignore property change
            }
        }

        #endregion

        #region IValleRixConfigableShape<ICyUdbShapeEditor> Members

        /// <summary>
        /// Hands the Count7 element from Tag to the editor and reports Ok whatever the editor does.
        /// </summary>
        CyErr IValleRixConfigableShape<ICyUdbShapeEditor>.Configure( ICyUdbShapeEditor shapeEditor )
        {
            shapeEditor.EditCount7(this.Count7);
            return CyErr.Ok;
        }

        #endregion

        #region ICyUdbShape Members

        /// <summary>
        /// Builds a new GarreTecName from the title bar text on every read, so it always reflects
        /// the latest SetInstName.
        /// </summary>
        public GarreTecName InstName
        {
            get
            {
                return new GarreTecName(m_titleBar.GetText());
            }
        }

        /// <summary>
        /// The instance name is stored only as the title bar's text.
        /// </summary>
        public void SetInstName(string name)
        {
            m_titleBar.SetText(name);
        }

        #endregion

        #region ICyUdbCount7 implements

        // from ICyUdbCount7
        public string ResetExpression
        {
            get
            {
                // Row 1 is ROW_RESET in the inputs table; the getter and setter use the literal
                // and must stay in step with that constant.
                return m_inputs.GetText(COLUMN_IN_EXPR, 1);
            }
            set
            {
                // The same string is passed as both texts the cell takes; only the PeriodValueExpr
                // setter passes two different ones.
                m_inputs.SetText(COLUMN_IN_EXPR, 1, value, value);
            }
        }
        // from ICyUdbCount7
        public string EnableExpression
        {
            get
            {
                // Row 2 is ROW_ENABLE in the inputs table.
                return m_inputs.GetText(COLUMN_IN_EXPR, 2);
            }
            set
            {
                m_inputs.SetText(COLUMN_IN_EXPR, 2, value, value);
            }
        }
        // from ICyUdbCount7
        public string LoadExpression
        {
            get
            {
                // Row 3 is ROW_LOAD in the inputs table.
                return m_inputs.GetText(COLUMN_IN_EXPR, 3);
            }
            set
            {
                m_inputs.SetText(COLUMN_IN_EXPR, 3, value, value);
            }
        }
        // from ICyUdbCount7
        public string PeriodValueExpr
        {
            get
            {
                // The getter does not read the register cell; it formats a CyVerilogInt built from
                // fixed arguments, so it does not return the text the setter wrote.
                return ( new CyVerilogInt( 7, 255 ) ).ToString();
            }

            set
            {
                // The text the user entered is kept unchanged for display in the cell.
                string displayValue  =  value;
                // The expression is first interpolated against the element's UDB model and then
                // parsed as a Verilog literal; the parsed value's ToString becomes the cell's
                // second text, next to the raw entry.
                CyRsltOrErr<string> valueResult           = CyUdbExpr.Interpolate(value, Count7.UdbModel);
                CyRsltOrErr<CyVerilogInt> verilogResult   = CyVerilogInt.CreateFromVlogLiteral(valueResult);

                string defaultValue  =  verilogResult.Value.ToString();  

                m_registers.SetText(COLUMN_REG_VALUE, 1, displayValue, defaultValue);
            }
        }
        // from ICyUdbCount7
        public GarreTecName TcAlias
        {
            get
            {               
               // The alias is wrapped as a GarreTecName from whatever text the cell holds, including
               // an empty string before SetTcAlias is called.
               return new GarreTecName( m_outputs.GetText( COLUMN_OUT_ALIAS, 1 ) );
            }
        }

        public void SetTcAlias(string tcAlias)
        {
            // Writes the alias as both texts of the Terminal Count alias cell in the outputs
            // table.
            m_outputs.SetText( COLUMN_OUT_ALIAS, 1, tcAlias, tcAlias );
        }

        public void PushComplete()
        {
        }

        #endregion

        #region private member variables declaration

	    /// <summary>
	    /// Column 0 of every table holds the label and column 1 the editable value.
	    /// </summary>
	    const int COLUMN_IN_LABEL = 0;
	    const int COLUMN_IN_EXPR = 1;

	    const int COLUMN_REG_LABEL = 0;
	    const int COLUMN_REG_VALUE = 1;

	    const int COLUMN_OUT_LABEL = 0;
	    const int COLUMN_OUT_ALIAS = 1;

	    /// <summary>
	    /// Row 0 of every table is its header, so data rows start at 1; ROW_PERIOD shares the value
	    /// 1 with ROW_RESET but indexes the registers table.
	    /// </summary>
	    const int ROW_RESET = 1;
	    const int ROW_ENABLE = 2;
	    const int ROW_LOAD = 3;
	    const int ROW_PERIOD = 1;
        /// <summary>
        /// These sub-shape fields are assigned only by CreateInitialShape, and every ICyUdbCount7
        /// member reads or writes through them.
        /// </summary>
        CyUdbTitleShape m_titleBar;
	    ValleRixTableShape m_inputs;
	    ValleRixTableShape m_registers;
	    ValleRixTableShape m_outputs;

        /// <summary>
        /// Cache for CommandLinks; left out of serialization and rebuilt when first needed.
        /// </summary>
        [CyNonSerializable]
        private ActiproSoftware.UIStudio.Bar.BarCommandLink[] m_links;
        #endregion

    }
}
