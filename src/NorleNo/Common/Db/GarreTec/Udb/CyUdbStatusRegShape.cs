/*
 * Builds and maintains the diagram shape for a status register: a composite of a title bar, a body
 * and a three-column table with one row per bit under a header row. The constructor calls
 * CreateInitialShape, which creates the title bar first, because CreateBits places the table below
 * it and UpdateSizes fits the title bar and body to the table. SetAllBits replaces the table with
 * a new one of the requested size and fills each bit's expression and mode text. The register
 * behind the shape is reached through Tag, which the Carton and StatusReg properties cast, and
 * Configure hands it to an editor.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Runtime.InteropServices;

using NorleNo.Common.Base;
using NorleNo.Common.GdeGfxlib;


namespace NorleNo.Common.Db.GarreTec.Udb
{
   // ------------------------------------------------------------------
   // Class CyUdbStatusRegShape
   // ------------------------------------------------------------------
   // Shape of a Status Register
   // ------------------------------------------------------------------
   [CySerializable(Version = 1)]
   [GuidAttribute("58C222E1-42CD-4357-A408-3CC3AF28DA0D")]
   [CyTypeMapper]
   public class CyUdbStatusRegShape : ValleRixCompositeShape, IValleRixConfigableShape<ICyUdbShapeEditor>, ICyUdbStatusReg, ICyUdbCtrlStatReg<CyUdbStatusBit>
   {
      /// <summary>
      /// Column indices used as the outer keys of the cell dictionary; SetAllBits writes to columns
      /// 1 and 2 by literal number, which match COLUMN_EXPR and COLUMN_MODE.
      /// </summary>
      private const int COLUMN_INDX = 0;
      private const int COLUMN_EXPR = 1;
      private const int COLUMN_MODE = 2;

      /// <summary>
      /// m_bits is the only child that is replaced after construction: SetAllBits disposes it and
      /// assigns a new table.
      /// </summary>
      private CyUdbTitleShape m_titleBar;
      private CyUdbBodyShape m_body;
      private ValleRixTableShape m_bits;

      /// <summary>
      /// Built on first read of CommandLinks and then reused.
      /// </summary>
      [CyNonSerializable]
      private ActiproSoftware.UIStudio.Bar.BarCommandLink[] m_links;

      // ------------------------------------------------------------------
      // Null constructor to be used by deserialization 
      // ------------------------------------------------------------------
      protected CyUdbStatusRegShape(CyArchiver ar) : base(ar)
      {
      }

        /// <summary>
        /// Public constructor to be used by configuration manager
        /// </summary>
        public CyUdbStatusRegShape(int numStatusRegs)
        {
            Editable = true;

            // The count given here becomes the number of bit rows in the table, not counting the
            // header row.
            CreateInitialShape(numStatusRegs);
        }


        // ------------------------------------------------------------------
        // Creates the title, body and bit table shapes
        // ------------------------------------------------------------------
        private void CreateInitialShape(int numBits)
        {
            // Children are gathered first so they can be added to the composite in a single Add
            // call, in the order title, body, table.
            List<CyShape> shapes = new List<CyShape>();

            m_titleBar = new CyUdbTitleShape("StatusReg");
            shapes.Add(m_titleBar);

            m_body = new CyUdbBodyShape(m_titleBar);
            shapes.Add(m_body);

            // The callback only records the new table; it is added together with the other shapes
            // below.
            CreateBits<ValleRixTableShape>(delegate(ValleRixTableShape shape)
            {
                shapes.Add(shape);
            }, numBits);

            // Sizing runs before Add: the title bar widens to the table, then the body is sized
            // from both.
            UpdateSizes();
            Add(shapes.ToArray());
        }

        private void CreateBits<T>(Action<T> action, int numBits) where T : ValleRixTableShape
        {
            // The table's top-left corner is 6 units right of the title bar's left edge and sits
            // on its bottom edge, so m_titleBar must already exist.
            m_bits = new ValleRixTableShape(new PointF(m_titleBar.EditBounds.Left + 6, m_titleBar.EditBounds.Bottom),
                CreateColumns(),
                CreateRows(numBits),
                CreateCells(numBits));

            // Activation applies to the whole table rather than to single cells.
            m_bits.ActivateEntireTable = true;

            // Callers pass T as ValleRixTableShape, so the cast always yields the table itself.
            action(m_bits as T);
        }

        private void UpdateSizes()
        {
            m_titleBar.AdjustWidth(m_bits);
            m_body.AdjustSize(m_titleBar, m_bits);
        }

        private void CreateBitsAndUpdateSizes<T>(Action<T> action, int numBits) where T : ValleRixTableShape
        {
            CreateBits(action, numBits);
            UpdateSizes();
        }

        private static IEnumerable<CyTableShape.CyTableShapeColumnInfo> CreateColumns()
        {
            // Widths for the index, expression and mode columns, in that order.
            yield return new CyTableShape.CyTableShapeColumnInfo(24, 0);
            yield return new CyTableShape.CyTableShapeColumnInfo(84, 0);
            yield return new CyTableShape.CyTableShapeColumnInfo(60, 0);
        }

        private static IEnumerable<CyTableShape.CyTableShapeRowInfo> CreateRows(int numControlRegs)
        {
            // Header row; the loop below adds one row per bit, so 8 bits give 9 rows.
            yield return new CyTableShape.CyTableShapeRowInfo(12, 0);

            for (var i = 1; i < numControlRegs + 1; i++)
            {
                yield return new CyTableShape.CyTableShapeRowInfo(12, 0);
            }
        }

        private static Dictionary<int, Dictionary<int, CyTableShape.CyTableShapeCell>> CreateCells(int numBits)
        {
            var cells = new Dictionary<int, Dictionary<int, CyTableShape.CyTableShapeCell>>();

            cells[COLUMN_INDX] = new Dictionary<int, CyTableShape.CyTableShapeCell>();
            cells[COLUMN_EXPR] = new Dictionary<int, CyTableShape.CyTableShapeCell>();
            cells[COLUMN_MODE] = new Dictionary<int, CyTableShape.CyTableShapeCell>();

            // Row 0 of each column holds the header caption.
            cells[COLUMN_INDX].Add(0, new CyTableShape.CyTableShapeCell("Bit",
               System.Windows.Forms.Control.DefaultFont, CyUdbShapes.TEXT_HEADER_CENTER_FORMAT,
               CyUdbShapes.STYLES_NONE, CyUdbShapes.STYLES_TEXT_BLACK));
            cells[COLUMN_EXPR].Add(0, new CyTableShape.CyTableShapeCell("Expression",
               System.Windows.Forms.Control.DefaultFont, CyUdbShapes.TEXT_HEADER_LEFT_FORMAT,
               CyUdbShapes.STYLES_NONE, CyUdbShapes.STYLES_TEXT_BLACK));
            cells[COLUMN_MODE].Add(0, new CyTableShape.CyTableShapeCell("Mode",
               System.Windows.Forms.Control.DefaultFont, CyUdbShapes.TEXT_HEADER_CENTER_FORMAT,
               CyUdbShapes.STYLES_NONE, CyUdbShapes.STYLES_TEXT_BLACK));

            for (var i = 1; i < numBits + 1; i++)
            {
               // Row i shows bit i - 1, so row 1 is labelled "0" and, for 8 bits, row 8 is
               // labelled "7".
               var index = (i - 1).ToString(CultureInfo.InvariantCulture);
               cells[COLUMN_INDX].Add(i, new CyTableShape.CyTableShapeCell(index,
                  System.Windows.Forms.Control.DefaultFont, CyUdbShapes.TEXT_DATA_CENTER_FORMAT,
                      CyUdbShapes.STYLES_REG_NAME, CyUdbShapes.STYLES_TEXT_BLACK));
               // Expression and mode cells start empty; SetAllBits fills them.
               cells[COLUMN_EXPR].Add(i, new CyTableShape.CyTableShapeCell("",
                  System.Windows.Forms.Control.DefaultFont, CyUdbShapes.TEXT_DATA_PADDING, CyUdbShapes.TEXT_DATA_LEFT_FORMAT,
                  CyUdbShapes.STYLES_REG_DATA, CyUdbShapes.STYLES_TEXT_WHITE));
               cells[COLUMN_MODE].Add(i, new CyTableShape.CyTableShapeCell("",
                  System.Windows.Forms.Control.DefaultFont, CyUdbShapes.TEXT_DATA_CENTER_FORMAT,
                  CyUdbShapes.STYLES_REG_DATA, CyUdbShapes.STYLES_TEXT_WHITE));
            }

            return cells;
        }

        /// <summary>
        /// Gets the row of the active sub shape
        /// </summary>
        public int ActiveRegBit
        {
           get
           {
              // Any other active child, or none, gives -1.
              if (ActiveSubshape == m_bits)
              {
                 int row, col;
                 m_bits.GetActiveShapeCellInfo(out row, out col);

                 return col-1;
              }

              return -1;
           }
        }


        /// <summary>
        /// Can edit status register name globally?
        /// </summary>
        public override bool CanEditGlobally
        {
           get { return false; }
        }

        /// <summary>
        /// Gets the name carton
        /// </summary>
        public CyCarton Carton
        {
           // Tag is assumed to hold the register's carton; a different object there makes this
           // cast throw.
           get { return (CyCarton)Tag; }
        }


        public CyUdbStatusReg StatusReg
        {
           // Narrows the carton to the status register type that Configure passes to the editor.
           get { return (CyUdbStatusReg)Carton; }
        }

        /// <summary>
        /// Gets the size snapping for sizing objects
        /// </summary>
        protected override float SelectionMarginSize
        {
            get { return 6; }
        }

       public override ActiproSoftware.UIStudio.Bar.BarCommandLink[] CommandLinks
       {
          get
          {

             // The command link array is created once and returned from then on.
             if (m_links == null)
             {
                NorleNo.Framework.CyButtonCommand command = NorleNo.Framework.CyButtonCommand.Obtain(Framework, CyInstShape.ConfigureId,
                           GarreTecResource.ConfigureCmdText);
                this.m_links = new ActiproSoftware.UIStudio.Bar.BarCommandLink[] { command.CreateCommandLink(true) };
             }
             return m_links;
          }
       }

       #region IValleRixConfigableShape<ICyUdbShapeEditor> Members

       CyErr IValleRixConfigableShape<ICyUdbShapeEditor>.Configure(ICyUdbShapeEditor shapeEditor)
       {
          // Editing is handed to the supplied editor, and Ok is returned no matter what the editor
          // does.
          shapeEditor.EditStatusReg(this.StatusReg);
          return CyErr.Ok;
       }

       #endregion

      #region ICyUdbStatusReg Members

      /// <summary>
      /// Gets the instance name
      /// </summary>
      public GarreTecName InstName
      {
         get { return new GarreTecName(m_titleBar.GetText()); }
      }

      /// <summary>
      /// Sets the instance name
      /// </summary>
      public void SetInstName(String name)
      {
         m_titleBar.SetText(name);
      }

      public Int32 BitCount
      {
         // One row is the header, so a table of 9 rows reports 8 bits.
         get { return m_bits.RowCount - 1; }
      }

      public IEnumerable<CyUdbStatusBit> Bits
      {
         get { yield break; }
      }

      public void SetAllBits(IEnumerable<CyUdbStatusBit> bits, Int32 count)
      {
         // The old table is detached from the composite before it is disposed, so the composite
         // never keeps a disposed child.
         Remove(new CyShape[] {m_bits});
         m_bits.Dispose();

         // The new table is placed below the title bar and added right away, and the title bar and
         // body are then resized to it.
         CreateBitsAndUpdateSizes<ValleRixTableShape>(shape => Add(new CyShape[] { shape }), count);

         // Data starts at row 1 because row 0 is the header.
         var row = 1;
         foreach (var bit in bits)
         {
            // Each bit's output expression is written to the expression column, with the same
            // string passed as both arguments.
            m_bits.SetText(1, row, bit.Output.Expression, bit.Output.Expression);
            // The mode column shows "Sticky" or "Transparent" from the bit's IsSticky flag.
            m_bits.SetText(2, row, bit.IsSticky ? "Sticky" : "Transparent",
                           bit.IsSticky ? "Sticky" : "Transparent");
            row++;
         }
      }

      public void PushComplete()
      {
         // this shape doesn't currently have anything to do when a push is finished.
      }

      #endregion
   }

}
