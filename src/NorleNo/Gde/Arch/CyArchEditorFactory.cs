/*
 * Provides the editor factory for ".cyarch" schematic files, giving the framework's document
 * factory base its mode name, file type label, extension and flags that turn off find/replace and
 * allow opening outside a project. New files go through CreateNewModel, which builds a schematic
 * from project data with one portrait template and one sheet. Existing files go through
 * LoadExistingModel. Both paths end by applying arch-specific document properties, so new and
 * loaded models get the same setup. CreateDocument then wraps a model in a CyArchDocument tied to
 * its file and canonical names.
 */
#region Using directives
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using NorleNo.Common.Base;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Framework;
using NorleNo.Gde.Common;

#endregion using directives

namespace NorleNo.Gde.Arch
{
    public class CyArchEditorFactory : ValleRixDocumentFactory<CySchematic>
    {
        #region Constructor
        public CyArchEditorFactory(WellaTo framework) : base(framework)
        {
        }
        #endregion

        #region Overrides
        protected override string Mode
        {
            get
            {
                return "GDE Schematic Editor";
            }
        }

        protected override bool SupportsFindReplace
        {
            get
            {
                return false;
            }
        }

        protected override string FileTypeHandled
        {
            get
            {
                return "Arch File";
            }
        }

        protected override ICollection<string> Extensions
        {
            get
            {
                return new string[] { ".cyarch" };
            }
        }

        /// <summary>
        /// Returning false lets an arch file open even when it belongs to no project.
        /// </summary>
        protected override bool MustBeInPrjToOpen
        {
            get
            {
                return false;
            }
        }

        protected override ValleRixDocument<CySchematic> CreateDocument(CySchematic model, string fileName, string canonicalName)
        {
            ICyEditorFactory documentFactory = this;

            // Filter is read through this factory's ICyEditorFactory view, and the preferences are
            // built from the same model the document is then initialized with.
            CyArchDocument doc = new CyArchDocument(Framework, Mode, ".cyarch", documentFactory.Filter, new CyArchPreferences(model));
            doc.Initialize(model, fileName, canonicalName, false);

            return doc;
        }

        protected override CyRsltOrErr<CySchematic> CreateNewModel(string fileName, string canonicalName)
        {
            string prjPath;
            ICyComponentManager componentMgr;
            // If the project data lookup fails, its error is passed back wrapped and no model is
            // built.
            CyErr result = GetPrjDataToCreateNewModelFrom(canonicalName, out prjPath, out componentMgr);

            if (result.IsNotOk)
            {
                return new CyRsltOrErr<CySchematic>(result);
            }

            CySchematic model = new CySchematic(prjPath, componentMgr, canonicalName);

            //add a portrait sheet template to start
            CySheetTemplate sheetTemplate =
                new CySheetTemplate(new SizeF(8.5f, 11), new RectangleF(0, 0, 8.5f, 11), CySheetSize.Unit.IN, "Portrait", Point.Empty, null, null);
            model.InsertSheetTemplate(new CySheetTemplateUndoProxy(sheetTemplate));

            // The new model also gets a single sheet named "Architecture" in its sheet manager.
            CySheet.CreateSheet(model.SheetMgr, "Architecture");

            CySchematic.SetupArchSpecificDocProps(model);

            return new CyRsltOrErr<CySchematic>(model);
        }

        public override CyRsltOrErr<CySchematic> LoadExistingModel(string canonicalName)
        {
            CyRsltOrErr<CySchematic> result = LoadExistingModel<CySchematic>(canonicalName);

            // Arch-specific document properties are applied to loaded files too, matching new
            // models; a file that failed to load is handed back with its error.
            if (result.IsOk)
                CySchematic.SetupArchSpecificDocProps(result.Value);

            return result;
        }
        #endregion
    }
}
