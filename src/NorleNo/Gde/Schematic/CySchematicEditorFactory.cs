/*
 * Registers the schematic editor with the application framework and builds schematic models,
 * either new or loaded from disk. The constructor adds toolbar images and commands and asks the
 * framework to merge a View/Tools menu, once per framework. CreateNewModel picks a sheet template
 * and first sheet name, either from a remembered default template or through a modal picker. The
 * ICySheetTemplateHelper members let other code list templates, compare them and set that default,
 * which CreateEmptySchematicOnDisk uses to build and save a schematic without the picker when a
 * template title matches.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;
using NorleNo.Common;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Framework;
using NorleNo.Gde.Common;
using NorleNo.Gde.Common.Properties;
using NorleNo.Common.ProjMgmt.Library;
using ActiproSoftware.UIStudio.Bar;

namespace NorleNo.Gde.Schematic
{
    /// <summary>
    /// Document factory for CySchematic models that also serves as the sheet template helper;
    /// m_defaultTemplate is the state shared between the helper members and model creation.
    /// </summary>
    public class CySchematicEditorFactory : ValleRixDocumentFactory<CySchematic>, ICySheetTemplateHelper
    {
        #region Constructors

        public CySchematicEditorFactory(WellaTo framework)
            : base(framework)
        {
            // ImageID acts as a marker: when the strip is already registered, the whole setup
            // below was done by an earlier factory on this framework and is skipped, so images,
            // commands and the menu merge are added only once. A null framework also skips
            // everything.
            if (framework == null || framework.ImageStrips.ContainsKey(ImageID))
                return;

            // add images associated with this editor to the framework
            framework.ImageStrips.Add(ImageID, ValleRixResource.SchematicImages);
            framework.ImageStrips.Add(DisablePageImageId, ValleRixResource.DisableSchematicPageImage);
            framework.ImageStrips.Add(EnablePageImageId, ValleRixResource.EnableSchematicPageImage);

            // add command whose behavior is associated with IDs whose behavior
            // is app dependent
            CyButtonCommand.Obtain(framework, ToggleInstEnabledStateId, "Enable/Disable");

            // The toolbox command takes its icon from slot ViewSymbolToolboxImageIndex of the
            // strip registered under ImageID just above.
            var toolboxCmd = CyButtonCommand.Obtain(framework, SymbolToolboxId, ValleRixResource.ComponentCatalogCmdText,
                ViewSymbolToolboxImageIndex, ImageID);

            var changeTemplateCmd = CyButtonCommand.Obtain(framework, ChangeTemplateId, ValleRixResource.ChangeTemplateText);
            changeTemplateCmd.CanCustomizeCreate = false;
            changeTemplateCmd.CanCustomizeKeyboardShortcuts = false;
            
            // add configure command for instance
            CyButtonCommand.Obtain(framework, CyInstShape.ConfigureId, GarreTecResource.ConfigureCmdText);

            // command for dis-/enable page
            CyButtonCommand.Obtain(framework, DisablePageId, ValleRixResource.DisablePage, 0, DisablePageImageId);
            // The page enable and disable commands each use index 0 of their own single-image
            // strip registered above.
            CyButtonCommand.Obtain(framework, EnablePageId, ValleRixResource.EnablePage, 0, EnablePageImageId);

            CyMenuBar toolBar = new CyMenuBar("Schematic Menu");

            // Both menu commands are cast to CyPopupButtonCommand; a command of any other type
            // would throw InvalidCastException here.
            CyPopupButtonCommand viewCmd = (CyPopupButtonCommand)framework.GetCommand(WellaTo.MenuViewId);
            var toolsCmd = (CyPopupButtonCommand)framework.GetCommand(WellaTo.MenuToolsId);

            // define the sub-links of the View and Tools menu items
            BarPopupButtonLink viewLink = new BarPopupButtonLink(viewCmd);
            // The Tools link gets no sub-links of its own; it is still added to the toolbar.
            BarPopupButtonLink toolsLink = new BarPopupButtonLink(toolsCmd);

            // sub-links of View menu
            viewLink.CommandLinks.AddRange(new[]
                                               {
                                                   toolboxCmd.CreateCommandLink(false, WellaTo.MenuOtherWindowsId, BarMergeAction.Before)
                                               });

            // sub-links of Schematic menu
            toolBar.CommandLinks.AddRange(new[]
                                              {
                                                  viewLink,
                                                  toolsLink
                                              });

            // The toolbar only carries links for the merge; its toolbox link is set to go before
            // the Other Windows item of the View menu.
            framework.RequestMenuMerge(toolBar);
        }

        #endregion

        #region Properties

        protected override string Mode
        {
            get { return SchematicMode; }
        }

        protected override bool SupportsFindReplace
        {
            get { return true; }
        }

        protected override string FileTypeHandled
        {
            get { return "Schematic File"; }
        }

        protected override ICollection<string> Extensions
        {
            get
            {
                // The extension comes from the schematic rep type, so the factory handles exactly
                // one extension.
                string extension = CyComponentRepTypeInfo.GetFileExtension(CyComponentRepTypeEnums.SCHEMATIC);
                return new[] { extension };
            }
        }

        protected override bool MustBeInPrjToOpen
        {
            get { return true; }
        }

        #endregion

        #region CreateDocument
        
        /// <summary>
        /// Every document shares this factory's mode, the schematic extension and its file filter.
        /// </summary>
        protected override ValleRixDocument<CySchematic> CreateDocument(CySchematic model, string fileName, string canonicalName)
        {
            // Filter is read through the ICyEditorFactory interface, hence the interface-typed
            // local.
            ICyEditorFactory factory = this;
            var document = new CySchematicDocument(Framework, SchematicMode,
                                                   CyComponentRepTypeInfo.GetFileExtension(
                                                       CyComponentRepTypeEnums.SCHEMATIC), factory.Filter);
            document.Initialize(model, fileName, canonicalName, true);
            return document;
        }
        #endregion

        #region CreateNewModel
        protected override CyRsltOrErr<CySchematic> CreateNewModel(string fileName, string canonicalName)
        {
            string symbolName;
            ICyComponentManager compMgr;
            // Symbol name and component manager come from the project that owns canonicalName; on
            // failure the error is passed back unchanged.
            CyErr err = GetPrjDataToCreateNewModelFrom(canonicalName, out symbolName, out compMgr);
            if (err.IsNotOk)
            {
                return new CyRsltOrErr<CySchematic>(err);
            }

            bool bIsLibrary = CyPrjMgmtPrjFactory.IsLibraryProject(canonicalName);
            CySheetTemplate template;
            string sheetName;

            // The picker is skipped only for a non-library project that already has a default
            // template; library projects always get the picker, even with a default set.
            if (m_defaultTemplate != null && !bIsLibrary)
            {
                // Recording the filename lets GetDefaultSheetTemplate preselect this template next
                // time.
                CyApp.AquireSettings<ValleRixSettings>().LastSchematicSheetTemplateUsed = m_defaultTemplate.CanonicalFilename;
                template = m_defaultTemplate;
                // The name is generated from an empty sheet array with number 1, that is, the
                // default name of a first sheet.
                sheetName = CySheet.GenerateDefaultSheetName(new CySheet[0], 1);
            }
            else
            {
                template = LaunchSheetTemplatePicker(m_defaultTemplate, out sheetName);
                if (template == null)
                {
                    // A cancelled picker gives a result that is not an error but holds a null
                    // model; callers must check Value for null, as CreateEmptySchematicOnDisk
                    // does.
                    return new CyRsltOrErr<CySchematic>((CySchematic)null);
                }
            }

            var model = new CySchematic(symbolName, compMgr, canonicalName);
            // The template goes in through an undo proxy before the first sheet is created in the
            // model's sheet manager.
            model.InsertSheetTemplate(new CySheetTemplateUndoProxy(template));
            CySheet.CreateSheet(model.SheetMgr, sheetName);
            return new CyRsltOrErr<CySchematic>(model);
        }

        #endregion

        #region CreateExistingModel
        public override CyRsltOrErr<CySchematic> LoadExistingModel(string canonicalName)
        {
            GarreTecFactory factory = GarreTecFactory.GetAppPlugin();

            // Each call gets its own model, not one shared with other holders of the same file.
            CyRsltOrErr<CySchematic> schematic = factory.SchematicFactory.AcquireUnsharedModel(canonicalName);
            if (schematic.IsNotOk)
            {
                // The load error's message is appended to a text that names the file.
                return new CyRsltOrErr<CySchematic>(new CyErr("Unable to load {0}. " + schematic.Error.Message, canonicalName));
            }
            // The template is not saved with the document: a loaded one gets the one a new one
            // gets without the picker.
            if (schematic.Value.SheetMgr.Template == null)
                schematic.Value.InsertSheetTemplate(new CySheetTemplateUndoProxy(m_defaultTemplate ?? CySheetTemplatePicker.DefaultDefaultTemplate));
            return schematic;
        }

        #endregion

        #region ImageID
        public static CyUniqueID ImageID
        {
            // Created on first read and cached in the static m_imageId, so all factories share one
            // ID; the constructor's own check is usually that first read.
            get { return m_imageId ?? (m_imageId = new CyUniqueID(typeof (CySchematicEditorFactory).Name, ValleRixPlugin.GetAppPlugin().PluginInfo.Guid, "toolbar images")); }
        }

        #endregion

        #region ICySheetTemplateHelper Members

        /// <summary>
        /// Interface entry point that drops the chosen sheet name and returns only the template, or
        /// null on cancel.
        /// </summary>
        object ICySheetTemplateHelper.LaunchSheetTemplatePicker(object selectedTemplate)
        {
            CySheetTemplate template = (CySheetTemplate)selectedTemplate;
            string sheetName;
            return LaunchSheetTemplatePicker(template, out sheetName);
        }

        private CySheetTemplate LaunchSheetTemplatePicker(CySheetTemplate selectedTemplate, out string sheetName)
        {
            int sheetNumber;
            // The dialog is offered the default first-sheet name from an empty sheet list; using
            // disposes it on both the OK and cancel paths.
            using (CySheetTemplatePicker picker = new CySheetTemplatePicker(CySheet.GenerateDefaultSheetName(new CySheet[0], 1, out sheetNumber)))
            {
                // A null selection leaves the picker's own default template in place.
                if (selectedTemplate != null)
                {
                    picker.DefaultTemplate = selectedTemplate;
                }
                if (picker.ShowDialog() == DialogResult.OK)
                {
                    sheetName = picker.SheetName;
                    return picker.SheetTemplate;
                }
            }

            // Reached on any result other than OK; the out parameter must still be assigned, so it
            // gets an empty name with a null template.
            sheetName = string.Empty;
            return null;
        }

        IEnumerable<object> ICySheetTemplateHelper.GetTemplates()
        {
            // An iterator, so templates are read only when the caller starts enumerating.
            foreach (CySheetTemplate t in CySheetTemplatePicker.GetSheetTemplatesFromDisk())
                yield return t;
        }

        void ICySheetTemplateHelper.SetSelectedTemplate(object template)
        {
            // Anything that is not a CySheetTemplate, null included, clears the default, so the
            // next new model goes through the picker.
            m_defaultTemplate = template as CySheetTemplate;
        }

        /// <summary>
        /// Both arguments are cast directly, so passing any other type throws InvalidCastException.
        /// </summary>
        bool ICySheetTemplateHelper.IsMatchingTemplate(object template1, object template2)
        {
            CySheetTemplate t1 = (CySheetTemplate)template1;
            CySheetTemplate t2 = (CySheetTemplate)template2;
            return CySheetTemplatePicker.IsMatchingTemplate(t1, t2);
        }

        string ICySheetTemplateHelper.DisplayMember
        {
            // Property name that binding code can use to show each template's CompleteDisplayName.
            get { return "CompleteDisplayName"; }
        }

        object ICySheetTemplateHelper.GetDefaultSheetTemplate(IEnumerable<object> templates)
        {
            // This is the filename stored by CreateNewModel when it used the default template.
            string lastSheetTemplateFilename = CyApp.AquireSettings<ValleRixSettings>().LastSchematicSheetTemplateUsed;

            foreach (var template in templates)
            {
                CySheetTemplate sheetTemplate = template as CySheetTemplate;
                if (sheetTemplate != null && sheetTemplate.CanonicalFilename == lastSheetTemplateFilename)
                    return sheetTemplate;
            }
            // Used when no template matches the stored filename, including when nothing has been
            // stored yet.
            return CySheetTemplatePicker.DefaultDefaultTemplate;
        }

        string ICySheetTemplateHelper.GetTitleForSheetTemplate(object obj)
        {
            CySheetTemplate template = obj as CySheetTemplate;
            return template.CompleteDisplayName;
        }

        #endregion

        /// <summary>
        /// Builds a new schematic with the template whose display title equals sheetTemplateName,
        /// saves it and releases the model.
        /// </summary>
        public CyErr CreateEmptySchematicOnDisk(string fileName, string canonicalName, string sheetTemplateName)
        {
            ICySheetTemplateHelper factory = this;
            object defaultTemplate = null;

            // The first template whose title matches wins; titles come from CompleteDisplayName.
            foreach (object t in factory.GetTemplates())
            {
                if (sheetTemplateName == factory.GetTitleForSheetTemplate(t))
                {
                    defaultTemplate = t;
                    break;
                }
            }

            // With no match the earlier default stays, so CreateNewModel may use an older
            // selection or open the picker. A match stays set on the factory after this call.
            if (defaultTemplate != null)
            {
                factory.SetSelectedTemplate(defaultTemplate);
            }

            CyRsltOrErr<CySchematic> schematicRslt = CreateNewModel(fileName, canonicalName);
            if (schematicRslt.IsNotOk)
            {
                return schematicRslt.Error;
            }
            // A null model with no error means the picker was cancelled; this turns that into an
            // error naming the file.
            if (schematicRslt.Value == null)
            {
                return new CyErr("Unable to create {0}.", canonicalName);
            }

            CyErr saveErr = schematicRslt.Value.Save();

            // The model is disposed whether or not saving worked, and the save result is what the
            // caller gets.
            schematicRslt.Value.Dispose();

            return saveErr;
        }

        /// <summary>
        /// Backing field for ImageID, shared by all instances.
        /// </summary>
        private static CyUniqueID m_imageId = null;

        #region Commands

        /// <summary>
        /// Command IDs are static and obtained once per type from a category and a display name.
        /// </summary>
        public static readonly CyCommandID GenerateMacroId = CyCommandID.ObtainID(ValleRixResource.SchematicCategory,
                                                                                  ValleRixResource.GenerateMacro);

        public static readonly CyCommandID GenerateSymbolId = CyCommandID.ObtainID(ValleRixResource.SchematicCategory,
                                                                                  ValleRixResource.GenerateSymbol);

        public static readonly CyCommandID SRGId = CyCommandID.ObtainID(ValleRixResource.SchematicCategory,
                                                                        ValleRixResource.SystemReferenceGuide);

        public static readonly CyCommandID OpenDwDatasheetId = CyCommandID.ObtainID(ValleRixResource.SchematicCategory,
                                                                                  "Open design-wide datasheet");
        public static readonly CyCommandID OpenDwDatasheetUrlId = CyCommandID.ObtainID(ValleRixResource.SchematicCategory,
                                                                                  "Open design-wide datasheet URL");

        /// <summary>
        /// Its category is "View", unlike the schematic commands around it; the constructor places
        /// it under the View menu.
        /// </summary>
        public static readonly CyCommandID SymbolToolboxId = CyCommandID.ObtainID("View",
                                                                                  ValleRixResource.SymbolToolbox);

        public static readonly CyCommandID OpenDSId = CyCommandID.ObtainID(ValleRixResource.DataSheetCategory,
                                                                          ValleRixResource.OpenDS);

        public static readonly CyCommandID ToggleInstEnabledStateId = CyCommandID.ObtainID(ValleRixResource.SchematicCategory,
                                                                                  ValleRixResource.ToggleInstEnabledState);

        public static readonly CyCommandID OpenComponentWebpageId = CyCommandID.ObtainID(ValleRixResource.DataSheetCategory,
                                                                                  ValleRixResource.OpenCompWebpage);

        public static readonly CyCommandID FindExamplePrjId = CyCommandID.ObtainID(ValleRixResource.SchematicCategory,
                                                                                   Symbolcatalog.symbolcatalog.OpenExampleDesign);

        public static readonly CyCommandID ChangeTemplateId = CyCommandID.ObtainID(ValleRixResource.SchematicCategory,
                                                                                  ValleRixResource.ChangeTemplateCmd);
        
        public static readonly CyCommandID LaunchTunerId = CyCommandID.ObtainID(ValleRixResource.SchematicCategory,
                                                                                ValleRixResource.LaunchTuner);

        public static readonly CyCommandID DisablePageId = CyCommandID.ObtainID(ValleRixResource.SheetCategory,
                                                                          ValleRixResource.DisablePage);

        public static readonly CyCommandID EnablePageId = CyCommandID.ObtainID(ValleRixResource.SheetCategory,
                                                                          ValleRixResource.EnablePage);
        #endregion

        #region Images
        /// <summary>
        /// Both page image IDs share this type's name and the plugin GUID and are told apart only
        /// by the last string; they are built when the type is first initialized.
        /// </summary>
        public static readonly CyUniqueID DisablePageImageId = new CyUniqueID(typeof(CySchematicEditorFactory).Name,
                                                                              ValleRixPlugin.GetAppPlugin().PluginInfo.Guid,
                                                                              "disable page image");

        public static readonly CyUniqueID EnablePageImageId = new CyUniqueID(typeof(CySchematicEditorFactory).Name,
                                                                             ValleRixPlugin.GetAppPlugin().PluginInfo.Guid,
                                                                             "enable page image");

        /// <summary>
        /// Mode string returned by Mode and passed to every document from CreateDocument.
        /// </summary>
        public const string SchematicMode = "GDE Schematic Editor";

        /// <summary>
        /// Indexes into the SchematicImages strip registered under ImageID.
        /// </summary>
        public const int DrawWireImageIndex = 0;
        public const int GENERATE_SYMBOL_IMAGE_INDEX = 1;
        private const int ViewSymbolToolboxImageIndex = 2;
        public const int AddDigitalInputTermImageIndex = 5;
        public const int AddDigitalOutputTermImageIndex = 6;
        public const int AddDigitalInOutTermImageIndex = 7;
        public const int AddAnalogInOutTermImageIndex = 10;
        public const int AddSheetConnectorImageIndex = 12;
        public const int AddAnnotationInOutTermImageIndex = 13;

        #endregion

        /// <summary>
        /// Template used for new models without asking; set only through SetSelectedTemplate, which
        /// CreateEmptySchematicOnDisk also calls.
        /// </summary>
        private CySheetTemplate m_defaultTemplate;
    }

}
