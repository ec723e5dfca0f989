using System;
using System.Collections.Generic;
using System.Drawing;
using NorleNo.Common.Base;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.ProjMgmt.Library;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Framework;
using NorleNo.Gde.Common;

namespace NorleNo.Gde.Symbol
{
    /// <summary>
    /// Editor factory of symbol files (.cysym): a new symbol starts as one empty page on the
    /// symbol sheet template; existing symbols are loaded unshared through the symbol cache.
    /// </summary>
    public class CySymbolEditorFactory : ValleRixDocumentFactory<CySymbol>
    {
        public const string SymbolMode = "Symbol Editor";
        const string SYMBOL_TPL = "NorleNo.Gde.Symbol.SymbolSheetTemplate";

        public CySymbolEditorFactory(WellaTo framework)
            : base(framework)
        {
        }

        protected override string Mode { get { return SymbolMode; } }

        protected override bool SupportsFindReplace { get { return true; } }

        protected override string FileTypeHandled { get { return "Symbol File"; } }

        protected override ICollection<string> Extensions
        {
            get { return new[] { CyComponentRepTypeInfo.GetFileExtension(CyComponentRepTypeEnums.SYMBOL) }; }
        }

        protected override bool MustBeInPrjToOpen { get { return true; } }

        /// <summary>
        /// The sheet template of symbols: an unbounded page with no border, centred on the origin.
        /// Built the first time it is asked for and kept in the data repository.
        /// </summary>
        protected static CySheetTemplate SymbolSheetTemplate
        {
            get
            {
                return CyApp.GetCurrentApp().GetFromDataRepository(SYMBOL_TPL,
                    () => new CySheetTemplate(new SizeF(11, 8.5f), RectangleF.Empty,
                        CySheetSize.Unit.Inch, "Symbol", new PointF(-5.5f, -4.25f)));
            }
        }

        protected override ValleRixDocument<CySymbol> CreateDocument(CySymbol model, string fileName, string canonicalName)
        {
            ICyEditorFactory factory = this;
            var document = new CySymbolDocument(Framework, Mode,
                CyComponentRepTypeInfo.GetFileExtension(CyComponentRepTypeEnums.SYMBOL), factory.Filter);
            document.Initialize(model, fileName, canonicalName, true);
            return document;
        }

        protected override CyRsltOrErr<CySymbol> CreateNewModel(string fileName, string canonicalName)
        {
            string compName;
            ICyComponentManager compMgr;
            CyErr err = GetPrjDataToCreateNewModelFrom(canonicalName, out compName, out compMgr);
            if (err.IsNotOk) return new CyRsltOrErr<CySymbol>(err);

            var symbol = new CySymbol(compName, compMgr, canonicalName);
            symbol.InsertSheetTemplate(new CySheetTemplateUndoProxy(SymbolSheetTemplate));
            CySheet.CreateSheet(symbol.SheetMgr, string.Empty);
            return new CyRsltOrErr<CySymbol>(symbol);
        }

        public override CyRsltOrErr<CySymbol> LoadExistingModel(string canonicalName)
        {
            GarreTecFactory factory = GarreTecFactory.GetAppPlugin();
            CyRsltOrErr<CySymbol> symbol = factory.SymbolFactory.AcquireUnsharedModel(canonicalName);
            if (symbol.IsNotOk)
            {
                return new CyRsltOrErr<CySymbol>(new CyErr("Unable to load {0}. " + symbol.Error.Message, canonicalName));
            }
            // The template is not saved with the symbol: a loaded symbol gets it as a new one does.
            if (symbol.Value.SheetMgr.Template == null) symbol.Value.InsertSheetTemplate(new CySheetTemplateUndoProxy(SymbolSheetTemplate));
            return symbol;
        }
    }
}
