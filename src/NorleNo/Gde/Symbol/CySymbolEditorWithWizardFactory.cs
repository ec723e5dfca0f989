/*
 * Creates a new symbol from wizard input or from values supplied by automation. It builds a
 * temporary symbol with the symbol sheet template and one empty sheet, and hosts it in a throwaway
 * document to get an editor. The title colour, label and terminals are applied through
 * CySymbolBuilder. The symbol is saved under its canonical name, and the saved file is loaded back
 * as the returned model. Convert turns automation terminal kinds into builder terminal records.
 */
using System.Drawing;
using NorleNo.JalneMex;
using NorleNo.Framework;
using NorleNo.Gde.Common;
using NorleNo.Gde.Symbol.Symbolwizard;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Containers;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.ProjMgmt;
using NorleNo.Common.ProjMgmt.Model;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace NorleNo.Gde.Symbol
{
    public class CySymbolEditorWithWizardFactory : CySymbolEditorFactory
    {
        public CySymbolEditorWithWizardFactory(WellaTo framework)
            : base(framework)
        {}

        /// <summary>
        /// When this is null or its DisplayWizard is true, the wizard dialog is shown; otherwise
        /// its colour, label and terminals are used directly.
        /// </summary>
        public CyAutoPmNewSymbolWizardInfo AutomationHack { get; set; }

        protected override CyRsltOrErr<CySymbol> CreateNewModel(string fileName, string canonicalName)
        {
            string projectRootDir;
            ICyComponentManager compMgr;
            CyErr err = GetPrjDataToCreateNewModelFrom(canonicalName, out projectRootDir, out compMgr);
            if (err.IsNotOk) return new CyRsltOrErr<CySymbol>(err);

            // The temporary symbol and document are disposed when these blocks exit. Returning
            // from inside them is fine because the returned model is a fresh one loaded from disk
            // by UpdateSymbol.
            using (CySymbol symbol = new CySymbol(projectRootDir, compMgr, canonicalName))
            {
                symbol.InsertSheetTemplate(new CySheetTemplateUndoProxy(SymbolSheetTemplate));
                CySheet.CreateSheet(symbol.SheetMgr, string.Empty);

                using (
                    var doc = new CySymbolDocument(Framework, string.Empty, string.Empty, string.Empty))
                {
                    doc.Initialize(symbol, fileName, canonicalName, false);
                    // The cast holds because CySymbolDocument creates a CySymbolEditor for each
                    // sheet.
                    var editor = (CySymbolEditor) doc.ActiveEditor;
                    if (AutomationHack == null || AutomationHack.DisplayWizard)
                    {
                        using (CySymbolWizard wiz = new CySymbolWizard(editor.ExposedSymbol))
                        {
                            // If the dialog is not confirmed, control falls through to the null
                            // result below.
                            if (wiz.ShowDialog() == DialogResult.OK)
                                return UpdateSymbol(canonicalName, editor, wiz.TitleColor, wiz.SymbolLabel, wiz.Terminals);
                        }
                    }
                    else
                    {
                        List<CySymbolBuilder.CyTermInfo> terms = Convert(AutomationHack.TerminalInfo);
                        return UpdateSymbol(canonicalName, editor, AutomationHack.TitleColor, AutomationHack.SymbolLabel, terms);
                    }

                }
            }
            // Reached only when the wizard is cancelled; the result wraps a null symbol instead of
            // an error.
            return new CyRsltOrErr<CySymbol>((CySymbol) null);
        }

        /// <summary>
        /// Maps each (name, kind) pair in order. For example, ("clk", DM_INPUT_INVERTED) becomes
        /// PORT, INPUT, inverted true. An unknown kind throws NotSupportedException, and the partly
        /// built list is discarded.
        /// </summary>
        static List<CySymbolBuilder.CyTermInfo> Convert(IEnumerable<Tuple<string, CyAutoPmNewSymbolWizardInfo.CyAutoPmNewSymbolWizardTermType>> autoTerminals)
        {
            var termInfoList = new List<CySymbolBuilder.CyTermInfo>();
            foreach (var t in autoTerminals)
            {
                // Every case below sets all three values and the default throws, so these starting
                // values never reach the list.
                var ttype   = CyTermType.PORT;
                var tdir    = CyTermDir.INPUT;
                var tinv    = false;
                switch (t.Item2) {
                    case CyAutoPmNewSymbolWizardInfo.CyAutoPmNewSymbolWizardTermType.DM_INPUT:
                        ttype   = CyTermType.PORT;
                        tdir    = CyTermDir.INPUT;
                        tinv    = false;
                        break;

                    case CyAutoPmNewSymbolWizardInfo.CyAutoPmNewSymbolWizardTermType.DM_OUTPUT:
                        ttype   = CyTermType.PORT;
                        tdir    = CyTermDir.OUTPUT;
                        tinv    = false;
                        break;

                    case CyAutoPmNewSymbolWizardInfo.CyAutoPmNewSymbolWizardTermType.DM_BIDIR:
                        ttype   = CyTermType.PORT;
                        tdir    = CyTermDir.INOUTPUT;
                        tinv    = false;
                        break;

                    // A disconnected port becomes a TEXT terminal rather than a PORT.
                    case CyAutoPmNewSymbolWizardInfo.CyAutoPmNewSymbolWizardTermType.PORT_DISCONNECTED:
                        ttype   = CyTermType.TEXT;
                        tdir    = CyTermDir.INOUTPUT;
                        tinv    = false;
                        break;

                    case CyAutoPmNewSymbolWizardInfo.CyAutoPmNewSymbolWizardTermType.DM_INPUT_INVERTED:
                        ttype   = CyTermType.PORT;
                        tdir    = CyTermDir.INPUT;
                        tinv    = true;
                        break;

                    // NEVER_CONNECT maps to an OSC_PORT terminal.
                    case CyAutoPmNewSymbolWizardInfo.CyAutoPmNewSymbolWizardTermType.NEVER_CONNECT:
                        ttype   = CyTermType.OSC_PORT;
                        tdir    = CyTermDir.INOUTPUT;
                        tinv    = false;
                        break;

                    default:
                        throw new NotSupportedException("Unsupported terminal type for symbol wizard " + t.Item2);
                }
                termInfoList.Add(new CySymbolBuilder.CyTermInfo(t.Item1, ttype, tdir, tinv));
            }

            return termInfoList;
        }

        /// <summary>
        /// Writes the wizard or automation values into the editor's symbol and saves it. It then
        /// reloads the file through LoadExistingModel, which also inserts the sheet template if the
        /// loaded symbol has none.
        /// </summary>
        CyRsltOrErr<CySymbol> UpdateSymbol(string canonicalName, CySymbolEditor editor, Color titleColor, string symbolLabel, IEnumerable<CySymbolBuilder.CyTermInfo> terminals)
        {
            CySymbolBuilder.UpdateSymbol(editor, titleColor, symbolLabel, terminals);
            CyErr err;
            // A false return or a failed error both end the call with an error result, and nothing
            // is loaded.
            if (!editor.ExposedSymbol.Save(canonicalName, true, out err) || err.IsNotOk)
                return new CyRsltOrErr<CySymbol>(err);

            return LoadExistingModel(canonicalName);
        }
    }
}
