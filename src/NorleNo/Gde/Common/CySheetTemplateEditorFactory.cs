/*
 * Registers sheet template files with the framework's document factory. It names the mode and file
 * type, supplies the sheet template extension, allows opening files outside a project, and builds
 * the document views. New templates come from a page setup dialog whose sheet size and margins
 * define the model, and loading an existing template defers to the generic loader.
 */
using NorleNo.Common.Base;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Framework;
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;

namespace NorleNo.Gde.Common
{
    public class CySheetTemplateEditorFactory : ValleRixDocumentFactory<CySheetTemplate>
    {
        public CySheetTemplateEditorFactory(WellaTo framework)
            : base(framework)
        {
        }

        protected override string Mode
        {
            get { return "Sheet Template Editor"; }
        }

        protected override bool SupportsFindReplace
        {
            get { return true; }
        }

		protected override string FileTypeHandled
		{
			get { return "Sheet Template File"; }
		}

		protected override ICollection<string> Extensions
		{
			get
			{
				return new string[] { CySheetTemplate.Extension };
			}
		}

		protected override bool MustBeInPrjToOpen
		{
			get
			{
				return false;
			}
		}

		protected override ValleRixDocument<CySheetTemplate> CreateDocument(CySheetTemplate model, String fileName, String canonicalName)
		{
            // Filter is read through the ICyEditorFactory view of this factory.
            ICyEditorFactory factory = this;
            var docView = new CySheetTemplateDocument(Framework, Mode, CySheetTemplate.Extension, factory.Filter);
			docView.Initialize(model, fileName, canonicalName, false);
			return docView;
		}

		protected override CyRsltOrErr<CySheetTemplate> CreateNewModel(string fileName, string canonicalName)
		{
            using (CyPageSetupDialog dlg = new CyPageSetupDialog())
            {
                if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // The drawable rectangle starts at the left and top margins and spans what the
                    // margins leave, all in millimetres. For example, a sheet width of 210 with
                    // left and right margins of 20 and 10 gives a width of 180.
                    CySheetTemplate model = new CySheetTemplate(new SizeF((float)dlg.SheetWidth, (float)dlg.SheetHeight), 
                    new RectangleF((float)dlg.LeftMargin, (float)dlg.TopMargin, (float)(dlg.SheetWidth - dlg.LeftMargin - dlg.RightMargin), (float)(dlg.SheetHeight - dlg.TopMargin - dlg.BottomMargin)),
                    CySheetSize.Unit.Milimeters, string.Empty, new PointF(0, 0),
                    fileName, canonicalName);
                    // The template is inserted into the model before a sheet is created from the
                    // model's sheet manager, and that sheet's template is then cleared.
                    model.InsertSheetTemplate(new CySheetTemplateUndoProxy(model));
                    CySheet sheet = CySheet.CreateSheet(model.SheetMgr, fileName);
                    sheet.pvt_ClearSheetTemplate();
                    return new CyRsltOrErr<CySheetTemplate>(model);
                }
                else
                    return new CyRsltOrErr<CySheetTemplate>((CySheetTemplate)null);
            }
		}

        public override CyRsltOrErr<CySheetTemplate> LoadExistingModel(string canonicalName)
        {
            return LoadExistingModel<CySheetTemplate>(canonicalName);
        }
    }
}
