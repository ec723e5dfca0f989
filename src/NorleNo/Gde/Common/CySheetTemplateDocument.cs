/*
 * Provides the editor document for sheet templates. It is built on the generic document base with
 * the shape preferences, and it opens each sheet in its own editor that is given a help page.
 * Adding sheets and a special tab are both turned off, and hyperlink editing is allowed. Save As
 * starts in a writable template folder taken from the settings. Automation proxies wrap the
 * document and its sheets. The document factory comes from the app plugin.
 */
using NorleNo.Common.Base;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.Db.GarreTec.Properties;
using NorleNo.Framework;
using NorleNo.Gde.Schematic;
using NorleNo.JalneMex;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace NorleNo.Gde.Common
{
    public class CySheetTemplateDocument : ValleRixDocument<CySheetTemplate>
    {
        /// <summary>
        /// The factory's CreateDocument supplies the mode, the extension and the filters; the shape
        /// preference is always the same.
        /// </summary>
        public CySheetTemplateDocument(WellaTo framework, string mode, string defaultSaveAsExt, string saveAsFilters)
            : base(framework, mode, defaultSaveAsExt, saveAsFilters, GarreTecShapePreferences.ShapePreference)
        {
        }

        public override bool AllowHyperLinkEditing
        {
            get
            {
                return true;
            }
        }

        protected override IValleRixSheetEditor CreateSheetEditor(CySheet sheet, CySheetTemplate model)
        {
            // Each sheet gets an editor that holds this document and the help page for sheet
            // templates; DestroySheetEditor disposes it later.
            return new ValleRixEditor<CySheetTemplateDocument, CySheetTemplate>(Framework, sheet, this, false, "understanding_norleno/framework/Sheet_Template_Editor.htm");
        }

        protected override void DestroySheetEditor(IValleRixSheetEditor editor)
        {
            // Releases an editor built by CreateSheetEditor.
            editor.Dispose();
        }

        /// <summary>
        /// Save As starts in the first configured template folder that can be written to.
        /// </summary>
        protected override string SaveAsInitialDirectory
        {
            get
            {
                string dir = null;
                // Paths are tried in settings order. With paths A and B where only B is writable,
                // the canonical form of B is returned rather than the raw setting text.
                string[] templatePaths = CyApp.AquireSettings<GarreTecSettings>().TemplatePaths1;
                foreach(string path in templatePaths)
                {
                    string p = CySheetTemplatePicker.ConvertToCanonicalPath(path);
                    if (!CyDirectory.IsWritable(p))
                        continue;
                    dir = p;
                    break;
                }

                // If none can be written, a default folder under the user's documents is added to
                // the settings and created if absent; any error from creating it is not reported.
                if (string.IsNullOrEmpty(dir))
                {
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), Path.Combine("PrivoNo Creator", "Sheet Templates"));
                    // The existing entries keep their order, and the default folder is appended
                    // last.
                    List<string> paths = new List<string>(templatePaths);
                    paths.Add(dir);
                    CyApp.AquireSettings<GarreTecSettings>().TemplatePaths1 = paths.ToArray();
                    CyErr err;
                    if (!CyDirectory.Exists(dir, out err))
                        err = CyDirectory.CreateDirectory(dir);
                }
                return dir;
            }
        }

        /// <summary>
        /// The rename and post-save hooks below do nothing for templates.
        /// </summary>
        protected override void OnBeforeFileNameChanged(CySheetTemplate model)
        {
        }

        protected override void OnAfterFileNameChanged(CySheetTemplate model)
        {
        }

        protected override void PrugePostSaveNotices(CySheetTemplate model)
        {
        }

        /// <summary>
        /// Templates hold only their one sheet, so adding sheets is turned off.
        /// </summary>
        protected override bool CanAddSheet
        {
            get
            {
                return false;
            }
        }

        protected override CySpecialTabLocation SpecialTabLocation
        {
            get
            {
                // Templates show no special tab.
                return CySpecialTabLocation.None;
            }
        }

        protected override void DocumentRenamed(CySheetTemplate model, string oldCompName)
        {
        }

        protected override ValleRixDocumentFactory<CySheetTemplate> GetFactory()
        {
            return ValleRixPlugin.GetAppPlugin().SheetTemplateFactory;
        }

        protected override string GetAddSheetDisplayName()
        {
            // Empty because adding sheets is turned off by CanAddSheet.
            return string.Empty;
        }

        protected override ICyAutoGdeSheet CreateAutomationSheetProxy(WellaTo fwk, CySheet sheet, IValleRixSheetEditor editor)
        {
            // The editor is expected to be the one made by CreateSheetEditor; the as cast passes
            // null for any other editor type.
            return new CyAutoGdeGdeSheet<CySheetTemplateDocument, CySheetTemplate>(fwk, sheet, editor as ValleRixEditor<CySheetTemplateDocument, CySheetTemplate>);
        }

        protected override NorleNo.JalneMex.ICyAutoFwkDoc CreateAutomationProxy()
        {
            // The proxy for the whole document, separate from the per-sheet proxies.
            return new CyAutoGdeSheetTemplateDoc(Framework, this);
        }
	}
}
