#region Using

using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using ActiproSoftware.ComponentModel;
using ActiproSoftware.UIStudio.Bar;
using NorleNo.Common;
using NorleNo.Common.Base;
using NorleNo.Common.GdeGfxlib;
using NorleNo.Framework;

#endregion

namespace NorleNo.Common.Db.GarreTec.Udb
{
    /// <summary>
    /// Composite shape that draws a datapath as a title, a body and five tables, and routes the
    /// configure command to the editor for whichever table or instruction row is active.
    /// </summary>
    [CySerializable(Version = 2)]
    [Guid("A03E5C4B-E347-4520-A28F-247A16A04ECC")] // UUID for CyUdbDatapathShape (major version 4)
    [CyTypeMapper]
    public class CyUdbDatapathShape : 
        ValleRixGroupedShape,
        IValleRixConfigableShape<ICyUdbShapeEditor>
    {
        #region Constructors

        /// <summary>
        /// Deserialization path: the child shapes come from the archive, so nothing is built here;
        /// an archive with no children is rebuilt in DeserializationFixupV2.
        /// </summary>
        protected CyUdbDatapathShape([NotNull] CyArchiver ar)
            : base(ar)
        {
        }

        public CyUdbDatapathShape(int numInstructions, int numOutputs)
        {
            // Kept so DeserializationFixupV2 can rebuild the children with the same counts when an
            // archive holds no shapes.
            m_numInstructions = numInstructions;
            m_numOutputs = numOutputs;

            // Turn on editability
            Editable = true;

            // Create the UDB datapath shape from scratch
            CreateInitialShape(numInstructions, numOutputs);
        }

        #endregion

        #region Compiler Field Initialization

        /// <summary>
        /// Child order matters: each table is placed relative to the shape passed to its
        /// constructor, so a shape must exist before anything that hangs off it.
        /// </summary>
        private void CreateInitialShape(int numInstructions, int numOutputs)
        {
            // The order that the child items will be added
            var shapes = new List<CyShape>();

            // Create the title shape (must be first)
            m_titleBarShape = new CyUdbTitleShape("Datapath");
            shapes.Add(m_titleBarShape);

            // Create the shape for the body of the control (must be second)
            var bodyShape = new CyUdbBodyShape(m_titleBarShape);
            shapes.Add(bodyShape);

            // Inputs, registers and outputs must be done in this order
            // since each is positioned under the previous.

            // Add some room in the data path shape for input connections
            m_inputsShape = new CyUdbDpInputTableShape(m_titleBarShape);
            m_inputsShape.ActivateEntireTable = true;
            shapes.Add(m_inputsShape);

            // Add some room in the data path shape for register connections
            m_registersShape = new CyUdbDpRegisterTableShape(m_inputsShape);
            m_registersShape.ActivateEntireTable = true;
            shapes.Add(m_registersShape);
            
            // Add some room in the data path shape for output connections
            m_outputsShape = new CyUdbDpOutputTableShape(numOutputs, m_registersShape);
            m_outputsShape.ActivateEntireTable = true;
            shapes.Add(m_outputsShape);
            
            // Add some room in the data path shape for instruction connections
            m_instrTableShape = new CyUdbDpInstrTableShape(numInstructions, m_inputsShape);
            m_instrTableShape.ActivateEntireRow = true;
            shapes.Add(m_instrTableShape);

            // Add some room in the data path shape for the help text
            m_helpTextShape = new CyUdbDpHelpTableShape(m_instrTableShape);
            m_helpTextShape.ActivateEntireRow = true;
            shapes.Add(m_helpTextShape);

            // Adjust the width of the title shape
            m_titleBarShape.AdjustWidth(m_instrTableShape);
            // Since title bar doesn't start the body shape
            // we need to take it into account when 
            // setting the body's size and location!
            bodyShape.AdjustSize(m_titleBarShape, m_outputsShape);

            // Add the shapes to this composite shape
            Add(shapes.ToArray());
        }

        #endregion

        #region IValleRixConfigableShape<ICySlimtShapePrj> Members

        // Disables normal copy/paste (we will still respect the override)
        public override bool CanEditGlobally
        {
            // Returning false keeps this shape out of global edit operations.
            get
            {
                return false;
            }
        }

        #endregion

        #region Properties

        public CyUdbTitleShape Title
        {
            get
            {
                return m_titleBarShape;
            }
        }

        public CyUdbDpInstrTableShape Instructions
        {
            get
            {
                return m_instrTableShape;
            }
        }

        public CyUdbDpOutputTableShape Outputs
        {
            get
            {
                return m_outputsShape;
            }
        }

        public CyUdbDpInputTableShape Inputs
        {
            get
            {
                return m_inputsShape;
            }
        }

        public CyUdbDpRegisterTableShape Registers
        {
            get
            {
                return m_registersShape;
            }
        }

        public CyCarton Carton
        {
            get
            {
                // Tag holds the model object; this cast throws if Tag is set to something that is
                // not a CyCarton.
                return (CyCarton) Tag;
            }
        }

        public CyUdbDatapath Datapath
        {
            get
            {
                return (CyUdbDatapath) Carton;
            }
        }

        /// <summary>
        /// Row 0 of the instruction table is its header, so row 1 maps to instruction 0 and a
        /// header click gives -1, just like any other shape.
        /// </summary>
        public int GetActiveInstruction(CyShape shape, int row)
        {
            var instrShape = shape as CyUdbDpInstrTableShape;

            return instrShape != null ? row - 1 : -1;
        }

        /// <summary>
        /// Name first, then table contents; both read the model reached through Tag, so Tag must be
        /// set before this is called.
        /// </summary>
        public void RefreshData()
        {
            CyUdbDatapath dp = Datapath;

            RefreshName(dp);

            // Push data path information to the shape table
            dp.PushEverythingToShapes();
        }

        public void RefreshName([NotNull] CyUdbDatapath dp)
        {
            // For example, an instance named dp0 with Width 8 shows as "dp0 (Width=8)".
            string fullName = dp.InstName + " (Width=" + dp.Width + ")";
            m_titleBarShape.SetText(fullName);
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

        /// <summary>
        /// Passes the model on to each table so the sub-shapes can read and write it; the help
        /// table is left out.
        /// </summary>
        protected override void pvt_InformTag(object newTag)
        {
            m_outputsShape.Tag = newTag;
            m_inputsShape.Tag = newTag;
            m_instrTableShape.Tag = newTag;
            m_registersShape.Tag = newTag;
        }

        /// <summary>
        /// Runs each time the context menu is built and records the clicked shape and row, because
        /// by the time Configure runs the active subshape may have been cleared.
        /// </summary>
        public override BarCommandLink[] CommandLinks
        {
            get
            {
                // Save the active shape so that we can
                // get control information about it in Configure 
                // when this button is clicked
                m_activeShapeWhenCtxMenuClicked = ActiveSubshape;

                var tableShape = m_activeShapeWhenCtxMenuClicked as ValleRixTableShape;
                if (tableShape != null)
                {
                    int col;
                    // Only table shapes report a row; for other shapes the row from the previous
                    // menu stays as it was, but it is ignored because GetActiveInstruction checks
                    // the shape type.
                    tableShape.GetActiveShapeCellInfo(out col, out m_activeRowWhenCtxMenuClicked);
                }
                
                var dbShape = m_activeShapeWhenCtxMenuClicked as ICyUdbDatapathSubShape;
                string cmdText = GarreTecResource.ConfigureCmdText;
                bool enable = true;
                int activeInstruction = GetActiveInstruction(m_activeShapeWhenCtxMenuClicked, m_activeRowWhenCtxMenuClicked);
                if (activeInstruction >= 0 ||
                    m_activeShapeWhenCtxMenuClicked is CyUdbDpInputTableShape || 
                    m_activeShapeWhenCtxMenuClicked is CyUdbDpOutputTableShape || 
                    m_activeShapeWhenCtxMenuClicked is CyUdbDpRegisterTableShape)
                {
                    // dbShape is not null here because every accepted shape type is one of the
                    // datapath table shapes.
                    cmdText = dbShape.GetConfigureCommandText(m_activeRowWhenCtxMenuClicked);
                }
                else
                {
                    enable = false;
                }

                if (m_links == null)
                {
                    CyButtonCommand dbCfgCmd = CyButtonCommand.Obtain(Framework, CyInstShape.ConfigureId, cmdText);
                    m_links = new[] {dbCfgCmd.CreateCommandLink(true)};
                }

                // The link is rebuilt whenever the text changes, because the text depends on which
                // table or row was clicked.
                if (m_links[0].Text != cmdText)
                {
                    m_links[0].Dispose();

                    CyButtonCommand dbCfgCmd = CyButtonCommand.Obtain(Framework,
                                                                       CyInstShape.ConfigureId, cmdText);
                    m_links[0] = dbCfgCmd.CreateCommandLink(true, cmdText);
                }

                // The link's enabled state is set on every menu build, so a link kept from an
                // earlier menu follows the current shape.
                m_links[0].Enabled = enable ? DefaultableBoolean.True : DefaultableBoolean.False;
            
                return m_links;
            }
        }

        #endregion

        #region Shape Editing

        /// <summary>
        /// The live active subshape wins; the state saved by CommandLinks is used only when nothing
        /// is active, as happens after the context menu takes focus.
        /// </summary>
        public CyErr Configure(ICyUdbShapeEditor shapeEditor)
        {
            CyShape activeShape;
            int activeRow = 0;
            if (ActiveSubshape != null)
            {
                activeShape = ActiveSubshape;
                var tableShape = activeShape as ValleRixTableShape;
                if (tableShape != null)
                {
                    int col;
                    tableShape.GetActiveShapeCellInfo(out col, out activeRow);
                }
            }
            else
            {
                activeShape = m_activeShapeWhenCtxMenuClicked;
                activeRow = m_activeRowWhenCtxMenuClicked;
            }

            int activeInstrId;
            // Instruction rows are checked first; clicking any other shape or the instruction
            // header falls through to the type checks, and an unmatched shape does nothing yet
            // still returns Ok.
            if ((activeInstrId = GetActiveInstruction(activeShape, activeRow)) >= 0)
            {
                // Clicked on an instruction box. Bring up the dialog
                // for configuring it
                shapeEditor.EditDatapathInstr(Datapath, Datapath.GetInstruction(activeInstrId));
            }
            else if (activeShape is CyUdbDpInputTableShape)
            {
                shapeEditor.EditDatapathInputs(Datapath);
            }
            else if (activeShape is CyUdbDpOutputTableShape)
            {
                shapeEditor.EditDatapathCond(Datapath);
            }
            else if (activeShape is CyUdbDpRegisterTableShape)
            {
                shapeEditor.EditDatapathReg(Datapath);
            }
            
            return CyErr.Ok;
        }

        #endregion

        [CyOnDeserializationFixupV2]
        // ReSharper disable UnusedMember.Local
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private void DeserializationFixupV2(CyInstanceDesc inst, CyClassDesc oldCD)
        // ReSharper restore UnusedMember.Local
        {
            ZalroVio.SuppressUnused(inst); // instance not used for fixups

            // An archive that held no child shapes gets the default layout, built from the
            // serialized counts and then filled from the model.
            if (ShapeCount == 0)
            {
                CreateInitialShape(m_numInstructions, m_numOutputs);
                pvt_InformTag(Tag);
                RefreshData();
            }

            // Previous data was serialized - fix it up
            if (oldCD.Version < 2)
            {
                m_shapes.Remove(m_inputsShape);
                m_shapes.Remove(m_helpTextShape);

                object tag = m_inputsShape.Tag;
                m_inputsShape = new CyUdbDpInputTableShape(m_titleBarShape);
                m_inputsShape.ActivateEntireTable = true;
                m_inputsShape.Tag = tag;

                m_helpTextShape = new CyUdbDpHelpTableShape(m_instrTableShape);
                m_helpTextShape.ActivateEntireRow = true;

                m_shapes.Add(m_inputsShape);
                m_shapes.Add(m_helpTextShape);

                // The replaced tables go on the end of the list, so bounds are recomputed from the
                // new children.
                pvt_SetBoundsAndRefresh();
            }
        }
        private CyUdbTitleShape m_titleBarShape;
        private CyUdbDpInstrTableShape m_instrTableShape;
        private CyUdbDpInputTableShape m_inputsShape;
        private CyUdbDpRegisterTableShape m_registersShape;
        private CyUdbDpOutputTableShape m_outputsShape;
        private CyUdbDpHelpTableShape m_helpTextShape;
        [CyNonSerializable]
        private BarCommandLink[] m_links;
        private readonly int m_numInstructions;
        private readonly int m_numOutputs;
        [CyNonSerializable]
        private CyShape m_activeShapeWhenCtxMenuClicked = null;
        [CyNonSerializable]
        private int m_activeRowWhenCtxMenuClicked;
    }
}
