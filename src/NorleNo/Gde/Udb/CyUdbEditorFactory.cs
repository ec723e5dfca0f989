using System;
using System.Collections.Generic;
using System.Drawing;
using NorleNo.Common.Base;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.Db.GarreTec.Udb;
using NorleNo.Common.ProjMgmt.Library;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Framework;
using NorleNo.Gde.Common;

namespace NorleNo.Gde.Udb
{
    /// <summary>
    /// Editor factory of UDB documents (.cyudb): a new UDB model is named after its component and
    /// starts with one empty page and its Verilog sheet; existing ones are loaded from their file.
    /// </summary>
    public class CyUdbEditorFactory : ValleRixDocumentFactory<CyUdbModel>
    {
        public const string UdbMode = "UDB Editor";
        const string UDB_TPL = "NorleNo.Gde.Udb.UdbSheetTemplate";

        public static readonly CyCommandID ChangeTemplateId = CyCommandID.ObtainID(UdbMode, ValleRixResource.ChangeTemplateCmd);

        private CyUdbPropWindow m_propWindow;

        public CyUdbEditorFactory(WellaTo framework)
            : base(framework)
        {
            if (framework != null)
            {
                var changeTemplateCmd = CyButtonCommand.Obtain(framework, ChangeTemplateId, ValleRixResource.ChangeTemplateText);
                changeTemplateCmd.CanCustomizeCreate = false;
            }
        }

        /// <summary>
        /// The properties window of the UDB editors (inputs, outputs, variables and the selected
        /// datapath), made when first asked for and shared by every UDB document.
        /// </summary>
        internal CyUdbPropWindow PropWindow
        {
            get { return m_propWindow ?? (m_propWindow = new CyUdbPropWindow(Framework)); }
        }

        protected override string Mode { get { return UdbMode; } }

        protected override bool SupportsFindReplace { get { return false; } }

        protected override string FileTypeHandled { get { return "UDB File"; } }

        protected override ICollection<string> Extensions
        {
            get { return new[] { CyComponentRepTypeInfo.GetFileExtension(CyComponentRepTypeEnums.UDB) }; }
        }

        protected override bool MustBeInPrjToOpen { get { return true; } }

        static CySheetTemplate UdbSheetTemplate
        {
            get
            {
                return CyApp.GetCurrentApp().GetFromDataRepository(UDB_TPL,
                    () => new CySheetTemplate(new SizeF(11, 8.5f), RectangleF.Empty,
                        CySheetSize.Unit.Inch, "UDB", new PointF(-5.5f, -4.25f)));
            }
        }

        protected override ValleRixDocument<CyUdbModel> CreateDocument(CyUdbModel model, string fileName, string canonicalName)
        {
            ICyEditorFactory factory = this;
            var document = new CyUdbDocument(Framework, Mode,
                CyComponentRepTypeInfo.GetFileExtension(CyComponentRepTypeEnums.UDB), factory.Filter);
            document.Initialize(model, fileName, canonicalName, true);
            return document;
        }

        protected override CyRsltOrErr<CyUdbModel> CreateNewModel(string fileName, string canonicalName)
        {
            string compName;
            ICyComponentManager compMgr;
            CyErr err = GetPrjDataToCreateNewModelFrom(canonicalName, out compName, out compMgr);
            if (err.IsNotOk) return new CyRsltOrErr<CyUdbModel>(err);

            var model = new CyUdbModel(compName, compMgr, canonicalName);
            model.InsertSheetTemplate(new CySheetTemplateUndoProxy(UdbSheetTemplate));
            CySheet page = CySheet.CreateSheet(model.SheetMgr, string.Empty);
            CyUdbCodeSheet.CreateSheet(model.SheetMgr);
            model.SheetMgr.ActiveSheet = page;
            return new CyRsltOrErr<CyUdbModel>(model);
        }

        public override CyRsltOrErr<CyUdbModel> LoadExistingModel(string canonicalName)
        {
            CyRsltOrErr<CyUdbModel> model = LoadExistingModel<CyUdbModel>(canonicalName);
            // The template is not saved with the document: a loaded one gets it as a new one does
            // (its page is centred on the origin, where the items were placed).
            if (model.IsOk && model.Value.SheetMgr.Template == null) model.Value.InsertSheetTemplate(new CySheetTemplateUndoProxy(UdbSheetTemplate));
            return model;
        }
    }
}
