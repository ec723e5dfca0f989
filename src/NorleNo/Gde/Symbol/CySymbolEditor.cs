using System;
using System.Drawing;
using System.Windows.Forms;
using NorleNo.Common.Base.Containers;
using NorleNo.Common.Base;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.Db.GarreTec.Udb;
using NorleNo.Common.GdeGfxlib;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Framework;
using NorleNo.Gde.Common;
using NorleNo.Gde.Schematic;

namespace NorleNo.Gde.Symbol
{
    /// <summary>
    /// The editor of a sheet of a symbol (.cysym): shapes and symbol terminals. The Exposed*
    /// members give CySymbolBuilder and the symbol wizard what they need to rebuild a symbol.
    /// </summary>
    public class CySymbolEditor : CyTerminalEnabledEditor<CySymbolDocument, CySymbol>
    {
        /// <summary>
        /// The parameter definitions of the symbol (CySymParamDefEditUI), offered on the sheet's
        /// menu.
        /// </summary>
        public static readonly CyCommandID SymbolParamsId = CyCommandID.ObtainID("Symbol", "Symbol Parameters");

        private readonly CyPrjMgmtProject m_project;

        public CySymbolEditor(CyPrjMgmtProject project, WellaTo framework, CySheet sheet, CySymbolDocument parent)
            : base(framework, sheet, parent, true, "GDE/Symbol_Editor.htm")
        {
            m_project = project;
            FillDEPWithTerminals(framework);
            CyButtonCommand.Obtain(framework, SymbolParamsId, "Symbol Parameters...").CanCustomizeCreate = false;
            framework.RegisterCommandHandler(SymbolParamsId, this, SymbolParamsClicked);
        }

        /// <summary>
        /// The sheet's menu offers the symbol's parameter definitions.
        /// </summary>
        protected override void GetEditorSpecifiedPopupMenu(ref CyPopupMenu popupMenu)
        {
            base.GetEditorSpecifiedPopupMenu(ref popupMenu);
            popupMenu.CommandLinks.Add(Framework.GetCommand(SymbolParamsId).CreateCommandLink());
        }

        /// <summary>
        /// Edits copies of the parameter definitions and types; OK puts them into the symbol as
        /// one undo step.
        /// </summary>
        private void SymbolParamsClicked(object sender, CyCommandClickedEventArgs e)
        {
            CySymbol symbol = Model;
            var types = new CyUndoVector<CySimpleEnumSet> { Vector = CySimpleEnumSet.MakeCopy(symbol.Types) };
            using (var dialog = new CySymParamDefEditUI(Framework, new CySymExprEvalBindContext(symbol), symbol,
                symbol.ParamDefSet.CopyForEdit(), types))
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    Parent.UpdateParamDefsAndUndoStack(dialog.ParamDefSet, dialog.EnumTypes);
                }
            }
        }

        /// <summary>
        /// The terminal items of the design palette (keys I, O, B, A, X), with command ids of
        /// this editor, as the schematic editor has them.
        /// </summary>
        private void FillDEPWithTerminals(WellaTo framework)
        {
            m_addDigitalInputTermId = CyCommandID.ObtainID("Symbol", "Add Digital Input Term" + EditorID);
            m_addDigitalOutputTermId = CyCommandID.ObtainID("Symbol", "Add Digital Output Term" + EditorID);
            m_addDigitalInOutTermId = CyCommandID.ObtainID("Symbol", "Add Digital Inout Term" + EditorID);
            m_addAnalogInOutTermId = CyCommandID.ObtainID("Symbol", "Add Analog Inout Term" + EditorID);
            m_addAnnotationInOutTermId = CyCommandID.ObtainID("Symbol", "Add External Inout Term" + EditorID);

            AddDesignPaletteLink(framework, m_addDigitalInputTermId, ValleRixResource.AddDigitalInputTerm, 5,
                CySchematicEditorFactory.ImageID, false, true);
            AddDesignPaletteLink(framework, m_addDigitalOutputTermId, ValleRixResource.AddDigitalOutputTerm, 6,
                CySchematicEditorFactory.ImageID, false, true);
            AddDesignPaletteLink(framework, m_addDigitalInOutTermId, ValleRixResource.AddDigitalInOutTerm, 7,
                CySchematicEditorFactory.ImageID, false, true);
            AddDesignPaletteLink(framework, m_addAnalogInOutTermId, ValleRixResource.AddAnalogInOutTerm, 10,
                CySchematicEditorFactory.ImageID, false, true);
            AddDesignPaletteLink(framework, m_addAnnotationInOutTermId, ValleRixResource.AddAnnotationInOutTerm, 13,
                CySchematicEditorFactory.ImageID, false, true);

            framework.RegisterCommandHandler(m_addDigitalInputTermId, this);
            framework.RegisterCommandHandler(m_addDigitalOutputTermId, this);
            framework.RegisterCommandHandler(m_addDigitalInOutTermId, this);
            framework.RegisterCommandHandler(m_addAnalogInOutTermId, this);
            framework.RegisterCommandHandler(m_addAnnotationInOutTermId, this);
        }

        /// <summary>
        /// Terminals can always be placed on a symbol.
        /// </summary>
        protected override bool IsValid(CyCommandID commandId)
        {
            if (commandId == SymbolParamsId || commandId == m_addDigitalInputTermId || commandId == m_addDigitalOutputTermId ||
                commandId == m_addDigitalInOutTermId || commandId == m_addAnalogInOutTermId ||
                commandId == m_addAnnotationInOutTermId)
            {
                return true;
            }
            return base.IsValid(commandId);
        }

        public CySymbol ExposedSymbol
        {
            get { return Model; }
        }

        public CyUndoStack<ValleRixUndoHelper> ExposedUndoStack
        {
            get { return Parent.UndoStack; }
        }

        public ValleRixUndoHelper ExposedUndoHelper
        {
            get { return UndoHelper; }
        }

        public NorleNoCanvas ExposedCanvas
        {
            get { return Canvas; }
        }

        public CySheet ExposedSheet
        {
            get { return Sheet; }
        }

        protected override CyTerminal GetTerminal(CyTerminalInfo info, string termName)
        {
            CySymbolTerminal terminal;
            CySymbolTerminal.Create(Model, termName, info.Direction, info.Type, string.Empty, out terminal);
            return terminal;
        }

        protected override CyTermShape GetTermShape(CyTerminalInfo info, CyAttachedAnnotation ann, float x, float y, bool putTermNameNearTerminal)
        {
            return new CySymbolTermShape(info.Direction, info.Type, ann, x, y, putTermNameNearTerminal);
        }

        /// <summary>
        /// A terminal shape of a symbol with its name label, styled with the given art supplies
        /// (as the editor makes them when a terminal is placed).
        /// </summary>
        public static CyTermShape CreateTermShape(CySymbol symbol, CyTerminalInfo info, string termName, float x, float y,
            bool putTermNameNearTerminal, CyArtSupplies artSupplies)
        {
            CyStyle style;
            CyAttachedAnnotation ann = CyTermShape.CreateAnnotation(termName, out style);
            ValleRixSheetEditor.SetupShape(ann, style.Outline, style.Fill, true, artSupplies);
            ann.Evaluate(symbol);
            CyTermShape termShape = new CySymbolTermShape(info.Direction, info.Type, ann, x, y, putTermNameNearTerminal);
            termShape.SetupStyles();
            ValleRixSheetEditor.SetupShapeOther(termShape);
            ann.FashionConsultant = termShape;
            ann.UpdateFromPreferences();
            return termShape;
        }

        /// <summary>
        /// The default Verilog value of a terminal: empty (none), or a Verilog literal such as
        /// 1'b0.
        /// </summary>
        public static bool TerminalDefVerilogValueValidator(string value, out string errMsg)
        {
            errMsg = string.Empty;
            if (string.IsNullOrEmpty(value)) return true;
            var literal = CyVerilogInt.CreateFromVlogLiteral(value);
            if (literal.IsNotOk) errMsg = literal.Error.Message;
            return literal.IsOk;
        }
    }
}
