/*
 * Hosts the graphical design editors inside the framework and connects them to project management.
 * Setup runs in two phases. Init builds the symbol, sheet-template, resource, tuner and UDB
 * factories, the formatting toolbars and a status-bar alert. PostPluginsLoadedInit then adds the
 * schematic and macro factories, project templates and file creators, which depend on other
 * plugins. A static translator rewrites "hdlpath" document locations into shape locations by
 * walking hierarchy tokens through schematic and symbol models. The alert tracks whether any
 * project has newer component versions and is refreshed on workspace changes, background
 * elaboration and manifest checks; the alert, two commands and a document-location handler all
 * open the component update tool through CheckProjectsAndLaunchCut.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using ActiproSoftware.UIStudio;
using ActiproSoftware.UIStudio.Bar;
using ActiproSoftware.UIStudio.TabStrip;
using ActiproSoftware.WinUICore;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.Db.GarreTec.Properties;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt;
using NorleNo.Common.ProjMgmt.Common;
using NorleNo.Common.ProjMgmt.DWR;
using NorleNo.Common.ProjMgmt.Library;
using NorleNo.Common.ProjMgmt.Model;
using CyBuildType = NorleNo.Common.ProjMgmt.Model.CyBuildType;
using NorleNo.JalneMex;
using NorleNo.Framework;
using NorleNo.Gde.Arch;
using NorleNo.Gde.Common.Properties;
using NorleNo.Gde.ComponentUpdateTool;
using CyDWREditorFactory = NorleNo.Device.FitLib.DesignWideResources.CyDWREditorFactory;
using NorleNo.Gde.Schematic;
using NorleNo.Gde.SchMacros;
using NorleNo.Gde.Symbol;
using NorleNo.Gde.Udb;

namespace NorleNo.Gde.Common
{
    /// <summary>
    /// Acts as plugin, command target, background-elaboration client and used-component provider at
    /// once. PostPluginsLoadedInit hands this same instance to the project manager
    /// (RegisterUsedComponentProvider) and to the background elaborator (AddClient), and
    /// CreateCommandAndGuiElements registers it as the target of two command handlers.
    /// </summary>
    public class ValleRixPlugin : ICyPlugin, ICyCommandTarget, ICyBGElabClient, ICyGetUsedComponentNames
    {
        #region Private Variables

        /// <summary>
        /// Starts at zero and is changed only by GetNextEditorID, so the first id handed out is 1.
        /// </summary>
        int m_editorIDCount;

        // Factories for creating schematic
        CySchematicEditorFactory m_schematicFactory;

        // Factory for creating symbols
        CySymbolEditorFactory m_symbolFactory;
        /// <summary>
        /// Its AutomationHack property carries wizard input and is set only for the length of one
        /// CreateNewSymbolWithWizardOnDisk call.
        /// </summary>
        CySymbolEditorWithWizardFactory m_symbolWithWizardFactory;

        // Factory for creating sheet templates
        CySheetTemplateEditorFactory m_sheetEditorFactory;

        // Factory for creating schematic macros
        CySchMacroEditorFactory m_schMacroFactory;
        /// <summary>
        /// Built in Init from the device-library resource namespace picked by the using alias, and
        /// registered with the framework only when one is present.
        /// </summary>
        CyDWREditorFactory m_dwrFactory;
        /// <summary>
        /// Unlike the other factories it is built without the framework, from a caption and the
        /// tuner DLL file extensions; CreateNewTunerDllOnDisk also creates files through it.
        /// </summary>
        CyNonReadableEditorFactory m_tunerFactory;
        /// <summary>
        /// Also used by the UDB item template registered in PostPluginsLoadedInit, through a lambda
        /// that calls CreateOnDisk with this factory.
        /// </summary>
        CyUdbEditorFactory m_udbFactory;
        /// <summary>
        /// Stays null unless PostPluginsLoadedInit finds ArchEditorCmdLineArg on the command line
        /// and there is a framework.
        /// </summary>
        CyArchEditorFactory m_archFactory;

        //Component Palette for storing all the .cysym & .cyinst files
        CyComponentCatalog m_catalog;

        /// <summary>
        /// Closing reads its ActiveTunerCount to decide whether the application may close.
        /// </summary>
        CyTunerActive m_tunerActive;
        
        //Talks to cut for status bar update icon
        NorleNo.Framework.CyStatusBarPermanentMessageSection m_statusBarMsg;

        /// <summary>
        /// Set once in the constructor; its Name and Guid prefix every CyUniqueID made for image
        /// strips and toolbars in CreateCommandAndGuiElements.
        /// </summary>
        CyPluginInfo m_info;
        /// <summary>
        /// May be null. Init and PostPluginsLoadedInit then build factories but skip every
        /// registration that needs the host.
        /// </summary>
        WellaTo m_framework;
        /// <summary>
        /// Both toolbars and their ids are assigned only in CreateCommandAndGuiElements, which Init
        /// calls only with a framework, so they stay null without one.
        /// </summary>
        CyDockableToolBar m_formattingToolbar;
        CyUniqueID m_formattingToolbarId;
        CyDockableToolBar m_shapeFormattingToolbar;
        CyUniqueID m_shapeFormattingToolbarId;

        #endregion Private Variables

        /// <summary>
        /// The plugin info is built with this guid, and GetAppPlugin looks the plugin up under its
        /// string form in the app data repository.
        /// </summary>
        private static readonly Guid m_guid = new Guid("{87dc6ac5-9773-41db-a8e8-cc57cc5cd89b}");
        /// <summary>
        /// Compared in PostPluginsLoadedInit through ContainsCommandLineArg; only when it is
        /// present is the architecture editor factory created and registered.
        /// </summary>
        public const string ArchEditorCmdLineArg = "-.archedit";

        /// <summary>
        /// Plugin identity is fixed here so GetAppPlugin can find this instance by the same guid.
        /// </summary>
        public ValleRixPlugin()
        {
            // GetType() is used rather than typeof, so the version comes from the assembly of the
            // runtime type of the instance.
            m_info = new CyPluginInfo(
                typeof(ValleRixPlugin),
                m_guid,
                CyPluginInfo.GetAssemblyVersion(Assembly.GetAssembly(GetType())),
                "GDE Plugin",
                "Galdenia Semiconductor",
                "Loads the Symbol and Schematic editors");
        }

        /// <summary>
        /// Plugin initialization method
        /// </summary>
        /// <param name="framework"></param>
        public void Init(WellaTo framework)
        {
            // Stored before any factory is built, because every factory below except the tuner
            // factory receives it, even when it is null.
            m_framework = framework;
            // Create the Symbol Editor Factory
            m_symbolFactory = new CySymbolEditorFactory(m_framework);
            // The wizard variant is a separate factory and is registered separately below; its
            // wizard input arrives only through AutomationHack.
            m_symbolWithWizardFactory = new CySymbolEditorWithWizardFactory(m_framework);


            // Create the Schematic Sheet Template Factory
            m_sheetEditorFactory = new CySheetTemplateEditorFactory(m_framework);
            // Registered with the framework below, but the .cydwr files themselves are created by
            // CreateNewDWRItem and DWRPrjFileCreator, not through this factory.
            m_dwrFactory = new CyDWREditorFactory(m_framework);
            // Receives the caption and all file extensions of the tuner DLL representation, not
            // one extension, so every listed extension maps to this factory.
            m_tunerFactory = new CyNonReadableEditorFactory(ValleRixResource.TunerDllCaption, CyComponentRepTypeInfo.GetFileExtensions(CyComponentRepTypeEnums.TUNER_DLL));
            m_udbFactory = new CyUdbEditorFactory(m_framework);

            // Created here, outside the framework check, so ActiveTuners is non-null for Closing
            // once Init has run.
            m_tunerActive = new CyTunerActive();

            // The parameter editors the design database hands to customizers.
            CyInstMgr.GetTabbedParamEditor = editObj => new CyTabbedParamEditor(editObj);
            // The same edit object is passed twice: once as itself and once cast with 'as' to the
            // terminal-query interface, which yields null when the object does not implement it.
            CyInstMgr.GetParamEditor = (editObj, control) => new CyParamEditor(editObj, editObj as NorleNo.Extensions.Gde.ICyTerminalQuery_v1, control);

            // Without a framework, the factories are still built but nothing is registered. The
            // HDL path translators below are registered either way.
            if (m_framework != null)
            {
                // The handler answers with CySchematic.CUT_DOCLOC_HANDLER_GUID as its Guid; any
                // locations routed to it open the component update tool instead of navigating.
                m_framework.DocLocMgr.RegisterHandler(new CyCutDocLocHandler());

                // Holds one message slot. Index 0 is the only slot used anywhere in the plugin,
                // and Closed disposes the whole section.
                m_statusBarMsg = new CyStatusBarPermanentMessageSection(m_framework, 1);
                // The alert starts hidden. UpdateCutStatusBarIcon shows it only when some project
                // has newer component versions.
                m_statusBarMsg[0].Visible = false;
                // Only the tooltip and image carry meaning; the text is set to empty so the
                // section shows just the icon.
                m_statusBarMsg[0].ToolTipText = "New component updates are available";
                m_statusBarMsg[0].Image = ValleRixResource.UpdateImage;
                m_statusBarMsg[0].Text = string.Empty;
                // Clicking the icon launches the update tool for the whole current workspace;
                // Closed removes this same handler.
                m_statusBarMsg[0].Click += new MouseEventHandler(ValleRixPlugin_Click);
                
                // Commands and toolbars must exist before Form_Load, which casts the font-family
                // command and fills it.
                CreateCommandAndGuiElements();

                // Register the editor factories
                m_framework.RegisterEditorFactory(m_symbolFactory);
                // The schematic and macro factories are not registered here, because they are
                // created only in PostPluginsLoadedInit.
                m_framework.RegisterEditorFactory(m_symbolWithWizardFactory);
                m_framework.RegisterEditorFactory(m_sheetEditorFactory);
                m_framework.RegisterEditorFactory(m_dwrFactory);
                m_framework.RegisterEditorFactory(m_tunerFactory);
                m_framework.RegisterEditorFactory(m_udbFactory);

                // Only sheet templates get a framework file-list entry. Every other document kind
                // is offered through project-manager templates in PostPluginsLoadedInit.
                m_framework.RegisterFileListViewItem(new CyListViewItem(ValleRixResource.SheetTemplateIcon, "Sheet Template", "Template#" + CySheetTemplate.Extension, "Creates a sheet template"));
                // The font list is filled on form load rather than here, and the stored font
                // family is checked against the installed fonts.
                m_framework.Form.Load += new EventHandler(Form_Load);
            }

            // Takes the translator singleton. Registration sits outside the framework check, so
            // hdlpath translation works even in a session without a framework.
            CyDocLocTranslator translator = CyDocLocTranslator.GetInstance();
            // One static translator serves three extensions. HDLPathFindModel loads only .cysch
            // and .cysym files, so a macro file name resolves only through a translator-registry
            // entry.
            translator.RegisterTranslator(CyComponentRepTypeInfo.GetFileExtension(CyComponentRepTypeEnums.SCHEMATIC), HDLPathTranslator);
            translator.RegisterTranslator(CyComponentRepTypeInfo.GetFileExtension(CyComponentRepTypeEnums.SYMBOL), HDLPathTranslator);
            translator.RegisterTranslator(CyComponentRepTypeInfo.GetFileExtension(CyComponentRepTypeEnums.SCHEMATIC_MACRO), HDLPathTranslator);
        }

        /// <summary>
        /// Maps "hdlpath" locations to shape locations in the schematic, symbol or macro they name.
        /// Every other namespace passes through unchanged, and input order is kept. One hdlpath
        /// input may yield zero, one or several outputs. It yields zero when the model can't be
        /// found or no token matches.
        /// </summary>
        static List<CyDocLoc> HDLPathTranslator(List<CyDocLoc> locs)
        {
            // Results go into a new list; the input list is only read, never modified.
            List<CyDocLoc> translatedLocs = new List<CyDocLoc>();

            // Each input is handled on its own, so one input's failure to resolve does not affect
            // the others.
            foreach (CyDocLoc loc in locs)
            {
                // The namespace test is an ordinal, case-sensitive string comparison, so only the
                // exact lowercase "hdlpath" is translated.
                if (loc.NameSpace != "hdlpath")
                {
                    translatedLocs.Add(loc);
                    continue;
                }

                // The model comes from the location's file name. If it is null, the inner loop
                // breaks on its first token and this input adds nothing.
                CySsModel mod = HDLPathFindModel(loc.FileName);
                // FileLoc is a '/'-separated hierarchy path. Each token is resolved in the current
                // model. An instance token that is not last descends into the child schematic, so
                // later tokens resolve there.
                string[] toks = loc.FileLoc.Split('/');
                // Counts the tokens visited. After the increment it is 1-based, so it equals
                // toks.Length exactly on the last token.
                int i = 0;

                // Example: FileLoc "u1/u2/n" starting in a schematic. u1 (i=1, lookUp true) is an
                // instance, so the walk descends into its schematic; u2 descends again; n (i=3,
                // lookUp false) is then looked up as a signal, a terminal or an instance in the
                // grandchild.
                foreach (string tok in toks)
                {
                    // mod is only ever replaced by a non-null child schematic, so this stops the
                    // walk only when the initial model lookup failed.
                    if (null == mod)
                        break;
                    ++i;
                    // True for every token but the last. For the last token, an instance match is
                    // reported as the instance itself instead of descending further.
                    bool lookUpChildSchematic = i < toks.Length;
                    // A symbol has no instances, so this branch tries only signals and terminals.
                    // A token that matches neither leaves the model unchanged for the next token.
                    if (mod is CySymbol)
                    {
                        CySymbol sym = mod as CySymbol;
                        CySignal sig = null;
                        // Signal lookup by base name is tried only for names that qualify as
                        // normal base names. Net names such as bus members fall through to the
                        // TryGetTerminal branch below.
                        if (GarreTecName.IsNormalBaseName(tok))
                            sig = mod.FindSignal(tok);
                        // A signal with that base name exists in the symbol; its location is the
                        // terminal of the same base name.
                        if (null != sig)
                        {
                            // If the signal exists but there is no terminal by that base name, the
                            // walk ends here with no output for this input.
                            CySymbolTerminal term = sym.GetTerminalByBaseName(tok);
                            if (null == term)
                                break;
                            // The output location uses the model's own file, the "shape" namespace
                            // and the terminal's shape name, with a label of "SymTerm:" followed
                            // by the token.
                            translatedLocs.Add(new CyDocLoc(mod.FileName, "shape", term.TermShape.ShapeName, "SymTerm:" + tok));
                            // Walking stops at the first match. Tokens after a terminal are
                            // ignored, since a terminal has no children to descend into.
                            break;
                        }
                        // The fallback for tokens that are not plain base names but are valid net
                        // names, looked up directly as a terminal name.
                        if (GarreTecName.IsNormalNetName(tok))
                        {
                            CySymbolTerminal term;
                            // If TryGetTerminal fails, there is no break, so control reaches the
                            // schematic check below, which a symbol model skips.
                            if (sym.TryGetTerminal(tok, out term))
                            {
                                translatedLocs.Add(new CyDocLoc(mod.FileName, "shape", term.TermShape.ShapeName, "SymTerm:" + tok));
                                break;
                            }
                        }
                    }
                    // This is a separate check rather than an else, because a model that is a
                    // symbol and matched nothing just falls through here. If the model is not a
                    // schematic, the token is skipped and the loop moves on with the same model.
                    if (mod is CySchematic)
                    {
                        // The schematic branch tries, in order: a signal by base name, a terminal
                        // by net name, then an instance by name.
                        CySchematic sch = mod as CySchematic;
                        CySignal sig = null;
                        if (GarreTecName.IsNormalBaseName(tok))
                            sig = mod.FindSignal(tok);
                        // A match ends the walk whether or not the terminal lookup below succeeds,
                        // because both paths break.
                        if (null != sig)
                        {
                            // A matched signal adds one location per connectable on every segment,
                            // then one for the terminal of the same name, if any. A connectable
                            // with no user base name is labelled with its shape name in angle
                            // brackets.
                            foreach (CySigSeg ss in sig.SigSegs)
                                foreach (ICyConnectable cnc in ss.Connectables)
                                    translatedLocs.Add(new CyDocLoc(mod.FileName, "shape", cnc.ShapeName, (cnc.UserName != null && cnc.UserName.BaseName != null) ? cnc.UserName.BaseName : string.Format("<{0}>", cnc.ShapeName)));
                            // The connectable locations added above are kept even when no terminal
                            // of that name exists and the walk breaks here.
                            CySchematicTerminal term = sch.GetTerminalByBaseName(tok);
                            if (null == term)
                                break;
                            translatedLocs.Add(new CyDocLoc(mod.FileName, "shape", term.TermShape.ShapeName, "SchTerm: " + tok));
                            break;
                        }
                        {
                            // Starts as null so that a token which is not a valid net name skips
                            // straight to the instance lookup.
                            CySchematicTerminal term = null;
                            if (GarreTecName.IsNormalNetName(tok))
                                term = sch.GetTerminal(tok);
                            if (null != term)
                            {
                                translatedLocs.Add(new CyDocLoc(mod.FileName, "shape", term.TermShape.ShapeName, "SchTerm: " + tok));
                                break;
                            }
                        }
                        // A token that is neither signal nor terminal nor instance adds nothing.
                        // The next token is then looked up in the same model.
                        CyInst inst = sch.GetInstByName(tok);
                        // No instance means no output for this token. The loop then tries the next
                        // token against the same schematic.
                        if (null != inst)
                        {
                            // True for an instance in the middle of the path, so the walk
                            // descends. For the last token the instance shape itself is the
                            // answer.
                            if (lookUpChildSchematic)
                            {
                                // When the instance has no schematic representation, or the child
                                // can't be loaded, the instance itself is reported instead. The
                                // walk does not fail silently.
                                CySchematic nextSch = HDLPathFindChildSchematic(mod, inst);
                                // Every later token is now resolved inside the child schematic.
                                // Its locations carry the child's file name, not the file name
                                // from the input location.
                                if (null != nextSch)
                                    mod = nextSch;
                                else
                                {
                                    // Uses the instance's Carton shape name with an "Inst: "
                                    // label, the same output as a final-token instance match.
                                    translatedLocs.Add(new CyDocLoc(mod.FileName, "shape", inst.Carton.ShapeName, "Inst: " + tok));
                                    break;
                                }
                            }
                            else
                            {
                                // The last token named an instance, so the instance shape is
                                // reported and nothing further is resolved.
                                translatedLocs.Add(new CyDocLoc(mod.FileName, "shape", inst.Carton.ShapeName, "Inst: " + tok));
                                break;
                            }
                        }
                    }
                }

            }

            // Locations outside hdlpath keep their input positions. Translated ones appear where
            // their input was, possibly as several entries or none.
            return translatedLocs;
        }

        /// <summary>
        /// Resolves a canonical file name to a model. A translator-registry entry wins first.
        /// Otherwise only .cysch and .cysym files are loaded as shared models. Any other extension,
        /// including macros, or a failed load, returns null.
        /// </summary>
        static CySsModel HDLPathFindModel(string canonicalName)
        {
            CySsModel mod;
            // The registry is asked first, so it can supply models for any extension, including
            // macros, before the file suffix is even checked.
            if (GarreTecFactory.GetAppPlugin().LookupTranslatorRegistry(canonicalName, out mod))
                return mod;

            mod = null;
            // EndsWith here is case-sensitive, so a name ending in ".CYSCH" does not match and
            // falls through to return null.
            if (canonicalName.EndsWith(".cysch"))
            {
                // A failed acquisition is not reported. mod stays null and the caller sees only a
                // missing model.
                CyRsltOrErr<CySchematic> rsltOrErr = GarreTecFactory.GetAppPlugin().SchematicFactory.AcquireSharedModel(canonicalName);
                if (!rsltOrErr.IsNotOk)
                    mod = rsltOrErr.Value;
            }
            else if (canonicalName.EndsWith(".cysym"))
            {
                // Same pattern for symbols: only a successful result sets mod, and any error is
                // discarded.
                CyRsltOrErr<CySymbol> rsltOrErr = GarreTecFactory.GetAppPlugin().SymbolFactory.AcquireSharedModel(canonicalName);
                if (!rsltOrErr.IsNotOk)
                    mod = rsltOrErr.Value;
            }

            // Null covers every failure: no registry entry, an unhandled extension, or a load
            // error.
            return mod;
        }

        /// <summary>
        /// Finds the schematic behind an instance through the owning model's library and component
        /// selector. Returns null when there is no master, no schematic representation, or the file
        /// does not load as a schematic.
        /// </summary>
        static CySchematic HDLPathFindChildSchematic(CySsModel mod, CyInst inst)
        {
            // The child's component master is resolved in the library of the model that holds the
            // instance, not in a global library.
            CyLibrary lib = mod.Library;
            // The lookup uses the instance's component name together with the owning model's
            // component selector, so the same name can resolve differently in different models.
            CyComponentMaster m = lib.GetComponentMaster(inst.ComponentName, mod.ComponentSelector);

            if (null != m && m.HasRepresentation(CyComponentRepTypeEnums.SCHEMATIC))
            {
                // The schematic file name comes from the master, and it then goes through the same
                // lookup as any top-level file.
                string fileName = m.GetFileName(CyComponentRepTypeEnums.SCHEMATIC);
                // Going through HDLPathFindModel means a translator-registry entry for the child
                // file takes precedence over loading it from disk.
                CySsModel childMod = HDLPathFindModel(fileName);
                // The 'as' cast turns a registry entry that is not a schematic into null, which
                // makes the caller report the instance instead.
                return childMod as CySchematic;
            }

            return null;
        }

        /// <summary>
        /// Second-stage setup, run after every plugin has loaded. It creates the schematic and
        /// macro factories and wires project-manager, add-in and background-elaborator hooks that
        /// need those plugins.
        /// </summary>
        public void PostPluginsLoadedInit()
        {
            // Created here and not in Init. The project factory and the sheet-template helper
            // below both need this instance.
            m_schematicFactory = new CySchematicEditorFactory(m_framework);
            CyPrjMgmtPrjFactory prjFactory = CyPrjMgmtPrjFactory.GetAppPlugin();
            // The project factory builds empty schematics through this plugin's schematic factory,
            // so this must follow its creation.
            prjFactory.CreateEmptySchematicOnDisk = m_schematicFactory.CreateEmptySchematicOnDisk;
            // Created even without a framework; CreateNewSchMacroOnDisk uses it when the project
            // manager creates macros.
            m_schMacroFactory = new CySchMacroEditorFactory(m_framework);

            if (m_framework != null)
            {
                // Both factories are registered only in this phase, after the Init factories.
                m_framework.RegisterEditorFactory(m_schematicFactory);
                m_framework.RegisterEditorFactory(m_schMacroFactory);

                // Built only with a framework. Without one, CompCatalog stays null.
                m_catalog = new CyComponentCatalog(m_framework);
                // The component catalog is shown only alongside the schematic and macro editors.
                m_framework.RequestVisible("GDE Schematic Editor", new CyToolWindow[] { m_catalog });
                m_framework.RequestVisible("GDE Schematic Macro Editor", new CyToolWindow[] { m_catalog });
                // The automation GDE manager receives the same catalog object that the two editors
                // show.
                m_framework.AutomationApp.RegisterGdeManager(new CyAutoGdeMgr(m_framework, m_catalog));

                // The architecture editor is registered only when the command-line switch is
                // given. Otherwise ArchFactory stays null.
                if (CyApp.GetCurrentApp().ContainsCommandLineArg(ArchEditorCmdLineArg))
                {
                    m_archFactory = new CyArchEditorFactory(m_framework);
                    m_framework.RegisterEditorFactory(m_archFactory);
                }

                // Passes the static CreateOptionsNode as a delegate; the framework supplies itself
                // as the argument when it builds the options tree.
                m_framework.RegisterOptionsPage(CreateOptionsNode);
            }

            CyPrjMgr prjMgr = CyPrjMgr.GetAppPlugin();
            if (prjMgr != null)
            {
                // Component updates performed by the project manager run through
                // CyComponentUpdateTool.PerformComponentUpdate.
                prjMgr.PerformComponentUpdateDelegate = CyComponentUpdateTool.PerformComponentUpdate;
                // Both extensions reach the shared PrjFileCreator through small wrappers that
                // differ only in the extension they pass.
                prjMgr.AddFileCreator(".cydwr", DWRPrjFileCreator);
                prjMgr.AddFileCreator(".cyre", REPrjFileCreator);
                // SheetTemplateHelper is the schematic factory, so sheet-template handling depends
                // on PostPluginsLoadedInit having run.
                prjMgr.SheetTemplateHelper = m_schematicFactory;
                // The image provider gets the framework, which may be null in this phase.
                prjMgr.RegisterSchematicImageProvider(new CySchematicImageProvider(m_framework));
                // The project manager calls UsedComponents on this instance to list the components
                // a schematic places.
                prjMgr.RegisterUsedComponentProvider(this);

                // Empty symbol template: its name pattern is "untitled#" plus the symbol
                // extension, it is created through CreateNewSymbolOnDisk, and CopyExistingOnDisk
                // can base it on an existing file.
                prjMgr.RegisterComponentItemTemplate(new CyComponentItemListViewItem(
                    ValleRixResource.NewSymbolIcon,
                    ValleRixResource.EmptySymbolCaption,
                    new CyVector<string> { "untitled#" + CyComponentRepTypeInfo.GetFileExtension(CyComponentRepTypeEnums.SYMBOL) },
                    ValleRixResource.EmptySymbolDescription,
                    CyComponentItemGroup.Symbol,
                    CreateNewSymbolOnDisk,
                    CopyExistingOnDisk,
                    true,
                    false,
                    false,
                    ValleRixResource.SymbolAlreadyExists,
                    CyAutoPmTplType.EmptySymbol));

                // The wizard symbol template passes null for copying, so it can't be created from
                // an existing file.
                prjMgr.RegisterComponentItemTemplate(new CyComponentItemListViewItem(
                    ValleRixResource.NewSymbolIcon,
                    ValleRixResource.SymbolWithWizardCaption,
                    new CyVector<string> { "untitled#" + CyComponentRepTypeInfo.GetFileExtension(CyComponentRepTypeEnums.SYMBOL) },
                    ValleRixResource.SymbolWithWizardDescription,
                    CyComponentItemGroup.Symbol,
                    CreateNewSymbolWithWizardOnDisk,
                    null,
                    true,
                    false,
                    false,
                    ValleRixResource.SymbolAlreadyExists,
                    CyAutoPmTplType.SymbolWizard));

                // Schematic template in the Implementation group, created through
                // CreateNewSchematicOnDisk, which needs m_schematicFactory from the top of this
                // method.
                prjMgr.RegisterComponentItemTemplate(new CyComponentItemListViewItem(
                    ValleRixResource.NewSchematicIcon,
                    ValleRixResource.SchematicCaption,
                    new CyVector<string> { "untitled#" + CyComponentRepTypeInfo.GetFileExtension(CyComponentRepTypeEnums.SCHEMATIC) },
                    ValleRixResource.SchematicDescription,
                    CyComponentItemGroup.Implementation,
                    CreateNewSchematicOnDisk,
                    CopyExistingOnDisk,
                    false,
                    false,
                    false,
                    ValleRixResource.SchematicAlreadyExists,
                    CyAutoPmTplType.Schematic));

                // This overload takes two extra arguments,
                // CyComponentItemListViewItem.AlwaysAddable.Invoke and a null. Its name pattern is
                // the SCH_MACRO_NAME_TEMPLATE field, and CreateNewSchMacroOnDisk appends the macro
                // extension when the name lacks it.
                prjMgr.RegisterComponentItemTemplate(new CyComponentItemListViewItem(
                    ValleRixResource.NewSchematicMacroIcon,
                    ValleRixResource.SchMacroCaption,
                    new CyVector<string> { SCH_MACRO_NAME_TEMPLATE },
                    ValleRixResource.SchMacroDescription,
                    CyComponentItemGroup.Implementation,
                    CreateNewSchMacroOnDisk,
                    CopyExistingOnDisk,
                    CyComponentItemListViewItem.AlwaysAddable.Invoke,
                    false,
                    true,
                    false,
                    null,
                    ValleRixResource.AlreadyExists,
                    CyAutoPmTplType.SchematicMacro));

                // The tuner DLL template reuses the schematic macro icon and uses the fixed base
                // name "tuner" with no "#" in the pattern. Files go through
                // CreateNewTunerDllOnDisk and m_tunerFactory.
                prjMgr.RegisterComponentItemTemplate(new CyComponentItemListViewItem(
                    ValleRixResource.NewSchematicMacroIcon,
                    ValleRixResource.TunerDllCaption,
                    new CyVector<string> { "tuner" + CyComponentRepTypeInfo.GetFileExtension(CyComponentRepTypeEnums.TUNER_DLL) },
                    ValleRixResource.TunerDllDescription,
                    CyComponentItemGroup.Misc,
                    CreateNewTunerDllOnDisk,
                    CopyExistingOnDisk,
                    false,
                    false,
                    true,
                    ValleRixResource.AlreadyExists,
                    CyAutoPmTplType.TunerDll));

                // The UDB template adapts the generic creator signature with a lambda. The manager
                // and template config arguments are dropped.
                prjMgr.RegisterComponentItemTemplate(new CyComponentItemListViewItem(
                    Icon.FromHandle(ValleRixResource.StateMachineImage.GetHicon()),
                    "UDB document",
                    new CyVector<string> { "untitled#" + CyComponentRepTypeInfo.GetFileExtension(CyComponentRepTypeEnums.UDB) },
                    "Creates a new file to add/configure UDB elements.",
                    CyComponentItemGroup.Implementation,
                    (name, templateFile, manager, container, templateConfig) => CreateOnDisk(name, templateFile, container, m_udbFactory),
                    CopyExistingOnDisk,
                    false,
                    false,
                    false,
                    string.Empty,
                    CyAutoPmTplType.UdbDocument));

                // Unlike the component templates above, this is a plain item template with a
                // separate ".cydwr" extension and a Project parent. New items are produced by
                // CreateNewDWRItem.
                prjMgr.RegisterItemTemplate(new CyItemListViewItem(
                    ValleRixResource.ResourceIcon,
                    ValleRixResource.DWRFileCaption,
                    "untitled#",
                    ".cydwr",
                    ValleRixResource.DWRFileDescription,
                    CreateNewDWRItem,
                    false,
                    CyParentTypes.Project,
                    true,
                    CyAutoPmTplType.DwrFile));

                // The resource-file item template mirrors the DWR one, but CreateNewREItem writes
                // no default data before opening the document.
                prjMgr.RegisterItemTemplate(new CyItemListViewItem(
                    ValleRixResource.ResourceIcon,
                    ValleRixResource.REFileCaption,
                    "untitled#",
                    ".cyre",
                    ValleRixResource.REFileDescription,
                    CreateNewREItem,
                    false,
                    CyParentTypes.Project,
                    true,
                    CyAutoPmTplType.ReFile));

                // Re-checks component updates whenever the workspace changes, and writes the
                // project list to the output window.
                prjMgr.CurrentWorkspaceChanged += new EventHandler(mgr_CurrentWorkspaceChanged);
            }

            // Other plugins may be absent, so each one is fetched and checked for null before use.
            CyAddinManager addinMgr = CyAddinManager.GetAppPlugin();
            if (null != addinMgr)
            {
                // Example schematics pass through CySchematicExamplePrepper before use.
                addinMgr.RegisterExampleFilePrepper(".cysch", new CySchematicExamplePrepper());
                // Only a successful manifest check refreshes the alert; see
                // WebContentMgr_ManifestCheckComplete. Closed removes this subscription.
                addinMgr.WebContentMgr.ManifestCheckComplete += WebContentMgr_ManifestCheckComplete;
            }

            // The client added here is removed again in Closed through RemoveClient.
            CyBGElaborator bgEl = CyBGElaborator.GetAppPlugin();
            if (bgEl != null)
            {
                // Registered as a background-elaboration client. Each Run refreshes the update
                // alert without writing output.
                bgEl.AddClient(this);
            }
        }

        #region Public Properties

        /// <summary>
        /// The schematic factory that can create schematics.
        /// </summary>
        public CySchematicEditorFactory SchematicFactory { get { return m_schematicFactory; } }

        /// <summary>
        /// The symbol editor's factory.
        /// </summary>
        public CySymbolEditorFactory SymbolFactory { get { return m_symbolFactory; } }

        /// <summary>
        /// The symbol editor with wizard factory.
        /// </summary>
        public CySymbolEditorWithWizardFactory SymbolWizardFactory { get { return m_symbolWithWizardFactory; } }

        /// <summary>
        /// The sheet template factory.
        /// </summary>
        public CySheetTemplateEditorFactory SheetTemplateFactory { get { return m_sheetEditorFactory; } }

        /// <summary>
        /// The schematic macro factory.
        /// </summary>
        public CySchMacroEditorFactory SchMacroFactory { get { return m_schMacroFactory; } }

        /// <summary>
        /// Built in Init, so it is available before PostPluginsLoadedInit.
        /// </summary>
        public CyUdbEditorFactory UdbFactory { get { return m_udbFactory; } }

        /// <summary>
        /// Null unless the architecture-editor switch was present when PostPluginsLoadedInit ran.
        /// </summary>
        public CyArchEditorFactory ArchFactory { get { return m_archFactory; } }

        /// <summary>
        /// The component catalog.
        /// </summary>
        public CyComponentCatalog CompCatalog { get { return m_catalog; } }
        /// <summary>
        /// Shares the tracker created in Init; Closing checks its count.
        /// </summary>
        public CyTunerActive ActiveTuners { get { return m_tunerActive; } }

        /// <summary>
        /// Both toolbars are null when Init ran without a framework.
        /// </summary>
        public CyDockableToolBar FormattingToolbar { get { return m_formattingToolbar; } }
        public CyDockableToolBar ShapeFormattingToolbar { get { return m_shapeFormattingToolbar; } }
        /// <summary>
        /// Built in the constructor, so it is available before Init.
        /// </summary>
        public CyPluginInfo PluginInfo { get { return m_info; } }
        #endregion Public Properties

        #region Constants

        /// <summary>
        /// These bounds limit the wire font and terminal font descriptors on the options page.
        /// </summary>
        public const float MinFontSize = 1f;
        public const float MaxFontSize = 300f;
        /// <summary>
        /// The lower bound is zero, so a wire or bus size of 0 passes validation, while wire dot
        /// size starts at 1.
        /// </summary>
        private const float MinWireSize = 0f;
        private const float MaxWireSize = 4f;
        private const float MinWireDotSize = 1f;
        private const float MaxWireDotSize = 10f;

        #endregion Constants

        /// <summary>
        /// All three text-alignment buttons share this group name.
        /// </summary>
        private const string m_fontAlignmentGroup = "Font Alignment";
        /// <summary>
        /// Nothing here passes this group to a command; it is exposed only through
        /// InteractionModeGroup.
        /// </summary>
        private const string m_shapeDrawingGroup = "Design Palette Elements";
        public static string InteractionModeGroup
        {
            get
            {
               return m_shapeDrawingGroup;
            }
        }

        GarreTecSettings S3DbSettings { get { return CyApp.AquireSettings<GarreTecSettings>(); } }
        /// <summary>
        /// Every access calls AquireSettings again. The toolbar setup and Form_Load read the font,
        /// colors, alignment and no-line/no-fill flags through it, and Form_Load can replace the
        /// stored Font.
        /// </summary>
        ValleRixSettings GdeSettings { get { return CyApp.AquireSettings<ValleRixSettings>(); } }

        /// <summary>
        /// Instance field, so it is built per plugin object from the macro extension, and the macro
        /// template above reads it.
        /// </summary>
        public readonly string SCH_MACRO_NAME_TEMPLATE = "untitled#" + CyComponentRepTypeInfo.GetFileExtension(CyComponentRepTypeEnums.SCHEMATIC_MACRO);
        #region Resource Image Index Constants
        /// <summary>
        /// Two image strips share this block. Indexes 0 to 8 address the formatting strip, and
        /// RotateLeft at 0 onward address the shape-formatting strip, which is why values repeat.
        /// </summary>
        private const int BoldImageIndex = 0, ItalicImageIndex = 1, UnderlineImageIndex = 2,
                    AlignLeftImageIndex = 3, AlignCenterImageIndex = 4, AlignRightImageIndex = 5,
                    FontColorImageIndex = 6, LineColorImageIndex = 7, FillColorImageIndex = 8,
                    RotateLeftImageIndex = 0, GroupImageIndex = 1, UngroupImageIndex = 2, BringToFrontImageIndex = 3, SendToBackImageIndex = 4,
                    RotateRightImageIndex = 5, FreeRotateImageIndex = 6, FlipHorizontalImageIndex = 7, FlipVerticalImageIndex = 8,
                    FormatShapeImageIndex = 9, ClosedShapeToolImageIndex = 10, AlignShapesLeftImageIndex = 11, AlignShapesCenterImageIndex = 12,
                    AlignShapesRightImageIndex = 13, AlignShapesTopImageIndex = 14, AlignShapesMiddleImageIndex = 15, AlignShapesBottomImageIndex = 16;
        /// <summary>
        /// Public indexes for the drawing-tool strip; none of the toolbars built here refers to
        /// them.
        /// </summary>
        public const int SelectionToolImageIndex = 0, LineToolImageIndex = 1, RectangleToolImageIndex = 2, EllipseToolImageIndex = 3,
                    ArcToolImageIndex = 4, PictureToolImageIndex = 5, AnnotationToolImageIndex = 6, TextToolImageIndex = 7;
        private const int ViewClockEditorImageIndex = 0;
        private const int AddClockImageIndex = 1;
        private const int EditClockImageIndex = 2;
        private const int RemoveClockImageIndex = 3;

        #endregion Resource Image Index Constants
        #region Command and Gui element Constant Names
        /// <summary>
        /// Each id is obtained from a category plus a name. The Formatting-category ids are the
        /// ones the formatting toolbar binds to in CreateCommandAndGuiElements.
        /// </summary>
        public static readonly CyCommandID FontColorCommandId = CyCommandID.ObtainID(ValleRixResource.FormattingCategory, ValleRixResource.FontColor);
        public static readonly CyCommandID FontOpenCustomColorsCommandId = CyCommandID.ObtainID(ValleRixResource.FormattingCategory, ValleRixResource.FontColors);
        public static readonly CyCommandID FontFamiliesId = CyCommandID.ObtainID(ValleRixResource.FormattingCategory, ValleRixResource.Font);
        public static readonly CyCommandID FontSizeId = CyCommandID.ObtainID(ValleRixResource.FormattingCategory, ValleRixResource.FontSize);
        public static readonly CyCommandID FontBoldId = CyCommandID.ObtainID(ValleRixResource.FormattingCategory, ValleRixResource.Bold);
        public static readonly CyCommandID FontItalicId = CyCommandID.ObtainID(ValleRixResource.FormattingCategory, ValleRixResource.Italic);
        public static readonly CyCommandID FontUnderlineId = CyCommandID.ObtainID(ValleRixResource.FormattingCategory, ValleRixResource.Underline);
        public static readonly CyCommandID FontLeftId = CyCommandID.ObtainID(ValleRixResource.FormattingCategory, ValleRixResource.AlignLeft);
        public static readonly CyCommandID FontRightId = CyCommandID.ObtainID(ValleRixResource.FormattingCategory, ValleRixResource.AlignRight);
        public static readonly CyCommandID FontCenterId = CyCommandID.ObtainID(ValleRixResource.FormattingCategory, ValleRixResource.AlignCenter);
        public static readonly CyCommandID LineColorId = CyCommandID.ObtainID(ValleRixResource.FormattingCategory, ValleRixResource.LineColor);
        public static readonly CyCommandID NoLineId = CyCommandID.ObtainID(ValleRixResource.FormattingCategory, ValleRixResource.NoLine);
        public static readonly CyCommandID LineOpenCustomColorsId = CyCommandID.ObtainID(ValleRixResource.FormattingCategory, ValleRixResource.LineColors);
        public static readonly CyCommandID FillColorId = CyCommandID.ObtainID(ValleRixResource.FormattingCategory, ValleRixResource.FillColor);
        public static readonly CyCommandID NoFillId = CyCommandID.ObtainID(ValleRixResource.FormattingCategory, ValleRixResource.NoFill);
        public static readonly CyCommandID FillOpenCustomColorsId = CyCommandID.ObtainID(ValleRixResource.FormattingCategory, ValleRixResource.FillColors);
        /// <summary>
        /// The shape-formatting ids use a second category, so their names cannot collide with the
        /// formatting ids even where the words match.
        /// </summary>
        public static readonly CyCommandID BringToFrontId = CyCommandID.ObtainID(ValleRixResource.ShapeFormattingCategory, ValleRixResource.BringToFront);
        public static readonly CyCommandID SendToBackId = CyCommandID.ObtainID(ValleRixResource.ShapeFormattingCategory, ValleRixResource.SendToBack);
        public static readonly CyCommandID RotateLeftId = CyCommandID.ObtainID(ValleRixResource.ShapeFormattingCategory, ValleRixResource.RotateLeft);
        public static readonly CyCommandID RotateRightId = CyCommandID.ObtainID(ValleRixResource.ShapeFormattingCategory, ValleRixResource.RotateRight);
        public static readonly CyCommandID FlipVerticalId = CyCommandID.ObtainID(ValleRixResource.ShapeFormattingCategory, ValleRixResource.FlipVertical);
        public static readonly CyCommandID FlipHorizontalId = CyCommandID.ObtainID(ValleRixResource.ShapeFormattingCategory, ValleRixResource.FlipHorizontal);
        public static readonly CyCommandID FormatShapeId = CyCommandID.ObtainID(ValleRixResource.ShapeFormattingCategory, ValleRixResource.FormatShape);
        public static readonly CyCommandID CreateClosedShapeToolId = CyCommandID.ObtainID(ValleRixResource.ShapeFormattingCategory, ValleRixResource.CreatePoygonTool);
        public static readonly CyCommandID GroupShapesToolId = CyCommandID.ObtainID(ValleRixResource.ShapeFormattingCategory, ValleRixResource.Group);
        public static readonly CyCommandID UngroupShapesToolId = CyCommandID.ObtainID(ValleRixResource.ShapeFormattingCategory, ValleRixResource.Ungroup);
        /// <summary>
        /// From here the names are literal strings rather than resources. The align ids share their
        /// literal text with the labels given to their buttons.
        /// </summary>
        public static readonly CyCommandID AlignMenuId = CyCommandID.ObtainID(ValleRixResource.ShapeFormattingCategory, "Align");
        public static readonly CyCommandID AlignShapesLeftId = CyCommandID.ObtainID(ValleRixResource.ShapeFormattingCategory, "Align Left");
        public static readonly CyCommandID AlignShapesCenterId = CyCommandID.ObtainID(ValleRixResource.ShapeFormattingCategory, "Align Center");
        public static readonly CyCommandID AlignShapesRightId = CyCommandID.ObtainID(ValleRixResource.ShapeFormattingCategory, "Align Right");
        public static readonly CyCommandID AlignShapesTopId = CyCommandID.ObtainID(ValleRixResource.ShapeFormattingCategory, "Align Top");
        public static readonly CyCommandID AlignShapesMiddleId = CyCommandID.ObtainID(ValleRixResource.ShapeFormattingCategory, "Align Middle");
        public static readonly CyCommandID AlignShapesBottomId = CyCommandID.ObtainID(ValleRixResource.ShapeFormattingCategory, "Align Bottom");
        public static readonly CyCommandID SelectMenuId = CyCommandID.ObtainID(ValleRixResource.ShapeFormattingCategory, "Select");
        public static readonly CyCommandID SelectShapeId = CyCommandID.ObtainID(ValleRixResource.ShapeFormattingCategory, "Select Shape");
        public static readonly CyCommandID ShowInAnalogEditorMenuId = CyCommandID.ObtainID(ValleRixResource.ShapeFormattingCategory, "Show in Analog Editor");
        public static readonly CyCommandID GotoInAnalogEditorId = CyCommandID.ObtainID(ValleRixResource.ShapeFormattingCategory, "Goto in analog editor");
        #endregion
        /// <summary>
        /// Returns 1 on the first call, then 2, 3 and so on. Ids are only unique for this plugin
        /// instance, and the counter is not guarded against concurrent callers.
        /// </summary>
        public int GetNextEditorID()
        {
            // Pre-increment then read, so each call returns a value one higher than the previous
            // one.
            m_editorIDCount++;
            return m_editorIDCount;
        }

        #region OptionPageCreater

        /// <summary>
        /// Builds the options tree: a top GDE node with General, Sheet Templates, Component Catalog
        /// and Component Security children. Each property row binds to the named setting property
        /// on the shared settings object.
        /// </summary>
        static CyOptionsTreeNode CreateOptionsNode(WellaTo fwk)
        {
            // One settings object backs every row. Each descriptor is seeded with the current
            // value and bound back by property name.
            GarreTecSettings setting = CyApp.AquireSettings<GarreTecSettings>();
            // All rows below go into this single grid, which becomes the General page under the
            // top node.
            CyPropertyGridOptionsControl pgrid = new CyPropertyGridOptionsControl();

            // Annotation Block
            CyPropDescriptor pd = new CyPropDescriptor(
                ValleRixResource.DisplayUnevalExpr,
                setting.DisplayUnevaluatedExpression,
                ValleRixResource.DisplayUnevalExprDesc,
                ValleRixResource.AnnotationGroup,
                "DisplayUnevaluatedExpression");
            // The third argument must match the settings property name exactly. The last
            // descriptor argument is only a display key.
            pgrid.AddProperty(pd, setting, "DisplayUnevaluatedExpression");

            // The annotation group holds two rows: unevaluated-expression display and owner line
            // color.
            pd = new CyPropDescriptor(
                ValleRixResource.OwnerLineColor,
                setting.OwnerLineColor,
                ValleRixResource.OwnerLineColorDesc,
                ValleRixResource.AnnotationGroup,
                "OwnerLineColor");
            pgrid.AddProperty(pd, setting, "OwnerLineColor");

            // Page Block
            pd = new CyPropDescriptor(
                ValleRixResource.ShowGridAsLines,
                setting.ShowGridAsLines,
                ValleRixResource.ShowGridAsLinesDesc,
                ValleRixResource.PageCategory,
                "Show Grid As Lines");
            // Here the display key ("Show Grid As Lines") differs from the bound property name
            // ("ShowGridAsLines"); only the third AddProperty argument has to match the settings
            // class.
            pgrid.AddProperty(pd, setting, "ShowGridAsLines");

            pd = new CyPropDescriptor(
                ValleRixResource.ShowGrid,
                setting.ShowGrid,
                ValleRixResource.ShowGridDesc,
                ValleRixResource.PageCategory,
                "Show Grid");
            pgrid.AddProperty(pd, setting, "ShowGrid");

            pd = new CyPropDescriptor(
                ValleRixResource.MajorGridColor,
                setting.MajorGridColor,
                ValleRixResource.MajorGridColorDesc,
                ValleRixResource.PageCategory,
                "Major Grid Color");
            // The major and minor grid colors are separate settings rows in the page category.
            pgrid.AddProperty(pd, setting, "MajorGridColor");

            pd = new CyPropDescriptor(
                ValleRixResource.MinorGridColor,
                setting.MinorGridColor,
                ValleRixResource.MinorGridColorDesc,
                ValleRixResource.PageCategory,
                "Minor Grid Color");
            pgrid.AddProperty(pd, setting, "MinorGridColor");

            pd = new CyPropDescriptor(
                ValleRixResource.CanvasBackColor,
                setting.CanvasBackColor,
                ValleRixResource.CanvasBackColorDesc,
                ValleRixResource.PageCategory,
                "Canvas Background Color");
            pgrid.AddProperty(pd, setting, "CanvasBackColor");

            // Wire Block
            pd = new CyPropDescriptor(
                ValleRixResource.WireTextColor,
                setting.WireFontColor,
                ValleRixResource.WireTextColorDesc,
                ValleRixResource.WireCategory,
                "Wire Font Color");
            // Wire text color and wire font are bound separately; the font row uses its own
            // descriptor type.
            pgrid.AddProperty(pd, setting, "WireFontColor");

            // The font row limits size to MinFontSize through MaxFontSize, that is 1 to 300.
            CyFontPropDesc fd = new CyFontPropDesc(setting.WireFont,
                ValleRixResource.WireCategory,
                MinFontSize,
                MaxFontSize,
                "Wire Font");
            pgrid.AddProperty(fd, setting, "WireFont");

            // Wire dot size is limited to 1..10, while wire and bus sizes use 0..4.
            pd = new CyPropDescriptor(
                ValleRixResource.WireDotSize,
                setting.WireDotSize,
                ValleRixResource.WireDotSizeDesc,
                ValleRixResource.WireCategory,
                ValidateWireDotSize, false, null,
                "Wire Dot Size");
            // ValidateWireDotSize enforces the 1 to 10 range whenever the user edits this row.
            pgrid.AddProperty(pd, setting, "WireDotSize");

            pd = new CyPropDescriptor(
                ValleRixResource.WireBusSize,
                setting.WireBusSize,
                ValleRixResource.WireBusSizeDesc,
                ValleRixResource.WireCategory,
                ValidateWireSize, false, null,
                "Wire Bus Size");
            // Bus size and wire size share ValidateWireSize and its 0 to 4 range.
            pgrid.AddProperty(pd, setting, "WireBusSize");

            pd = new CyPropDescriptor(
                ValleRixResource.WireSize,
                setting.WireSize,
                ValleRixResource.WireSizeDesc,
                ValleRixResource.WireCategory,
                ValidateWireSize, false, null,
                "Wire Size");
            pgrid.AddProperty(pd, setting, "WireSize");

            pd = new CyPropDescriptor(
                ValleRixResource.DigitalWireColor,
                setting.DigitalWireColor,
                ValleRixResource.DigitalWireColorDesc,
                ValleRixResource.WireCategory,
                "Digital Wire Color");
            pgrid.AddProperty(pd, setting, "DigitalWireColor");

            pd = new CyPropDescriptor(
                ValleRixResource.AnalogWireColor,
                setting.AnalogWireColor,
                ValleRixResource.AnalogWireColorDesc,
                ValleRixResource.WireCategory,
                "Analog Wire Color");
            // Digital and analog wires each have their own color setting.
            pgrid.AddProperty(pd, setting, "AnalogWireColor");

            pd = new CyPropDescriptor(
                ValleRixResource.AnnotationWireColor,
                setting.AnnotationWireColor,
                ValleRixResource.AnnotationWireColorDesc,
                ValleRixResource.WireCategory,
                "External Wire Color");
            // The AnnotationWireColor property is presented under the display key "External Wire
            // Color".
            pgrid.AddProperty(pd, setting, "AnnotationWireColor");

            pd = new CyPropDescriptor(
                ValleRixResource.AnnotationWireStyle,
                setting.AnnotationWireStyle,
                ValleRixResource.AnnotationWireStyleDesc,
                ValleRixResource.WireCategory,
                "External Wire Style");
            // The annotation wire style is likewise presented as "External Wire Style".
            pgrid.AddProperty(pd, setting, "AnnotationWireStyle");

            pd = new CyPropDescriptor(
                ValleRixResource.RubberBanding,
                setting.SchematicRubberBanding,
                ValleRixResource.RubberBandingDesc,
                ValleRixResource.WireCategory,
                "Rubber-Banding");
            // Three further rubber-banding rows follow: the notice checkbox and two preview
            // colors.
            pgrid.AddProperty(pd, setting, "SchematicRubberBanding");

            pd = new CyPropDescriptor(
                ValleRixResource.RubberbandingNotification,
                setting.SchematicRubberBandingNoticeChecked,
                ValleRixResource.RubberbandingNotificationDesc,
                ValleRixResource.WireCategory,
                "Rubber-Banding Notification Checkbox");
            pgrid.AddProperty(pd, setting, "SchematicRubberBandingNoticeChecked");

            pd = new CyPropDescriptor(
                ValleRixResource.RubberBandingManhattanPreviewColor,
                setting.SchematicRubberBandingManhattanColor,
                ValleRixResource.RubberBandingManhattanPreviewColor,
                ValleRixResource.WireCategory,
                "Rubber-banding Preview Color");
            // This descriptor uses the same resource for its label and its description.
            pgrid.AddProperty(pd, setting, "SchematicRubberBandingManhattanColor");

            pd = new CyPropDescriptor(
                ValleRixResource.RubberBandingRatsNestPreviewColor,
                setting.SchematicRubberBandingRatsNestColor,
                ValleRixResource.RubberBandingRatsNestPreviewColor,
                ValleRixResource.WireCategory,
                "Rubber-banding Guide Color");
            pgrid.AddProperty(pd, setting, "SchematicRubberBandingRatsNestColor");

            // Terminal Block
            pd = new CyPropDescriptor(
                ValleRixResource.TerminalContactColor,
                setting.TerminalContactColor,
                ValleRixResource.TerminalContactColorDesc,
                ValleRixResource.TerminalCategory,
                "Terminal Contact Color");
            // The terminal group starts here and continues through the DEP terminal row.
            pgrid.AddProperty(pd, setting, "TerminalContactColor");

            pd = new CyPropDescriptor(
                ValleRixResource.TerminalConnectColor,
                setting.TerminalConnectColor,
                ValleRixResource.TerminalConnectColorDesc,
                ValleRixResource.TerminalCategory,
                "Terminal Connect Indicator Color");
            pgrid.AddProperty(pd, setting, "TerminalConnectColor");

            pd = new CyPropDescriptor(
                ValleRixResource.SchematicDigitalTerminalColor,
                setting.SchematicDigitalTerminalColor,
                ValleRixResource.SchematicDigitalTerminalColorDesc,
                ValleRixResource.TerminalCategory,
                "Schematic Digital Terminal Color");
            pgrid.AddProperty(pd, setting, "SchematicDigitalTerminalColor");

            pd = new CyPropDescriptor(
                ValleRixResource.SchematicAnalogTerminalColor,
                setting.SchematicAnalogTerminalColor,
                ValleRixResource.SchematicAnalogTerminalColorDesc,
                ValleRixResource.TerminalCategory,
                "Schematic Analog Terminal Color");
            pgrid.AddProperty(pd, setting, "SchematicAnalogTerminalColor");

            pd = new CyPropDescriptor(
                ValleRixResource.SchematicAnnotationTerminalColor,
                setting.SchematicAnnotationTerminalColor,
                ValleRixResource.SchematicAnnotationTerminalColorDesc,
                ValleRixResource.TerminalCategory,
                "Schematic External Terminal Color");
            pgrid.AddProperty(pd, setting, "SchematicAnnotationTerminalColor");

            pd = new CyPropDescriptor(
                ValleRixResource.SymbolDigitalTerminalColor,
                setting.SymbolDigitalTerminalColor,
                ValleRixResource.SymbolDigitalTerminalColorDesc,
                ValleRixResource.TerminalCategory,
                "Symbol Digital Terminal Color");
            // Symbol terminals have their own three color settings, separate from the schematic
            // terminal colors above.
            pgrid.AddProperty(pd, setting, "SymbolDigitalTerminalColor");

            pd = new CyPropDescriptor(
                ValleRixResource.SymbolAnalogTerminalColor,
                setting.SymbolAnalogTerminalColor,
                ValleRixResource.SymbolAnalogTerminalColorDesc,
                ValleRixResource.TerminalCategory,
                "Symbol Analog Terminal Color");
            pgrid.AddProperty(pd, setting, "SymbolAnalogTerminalColor");

            pd = new CyPropDescriptor(
                ValleRixResource.SymbolAnnotationTerminalColor,
                setting.SymbolAnnotationTerminalColor,
                ValleRixResource.SymbolAnnotationTerminalColorDesc,
                ValleRixResource.TerminalCategory,
                "Symbol External Terminal Color");
            pgrid.AddProperty(pd, setting, "SymbolAnnotationTerminalColor");

            pd = new CyPropDescriptor(
                ValleRixResource.TerminalFontColor,
                setting.TerminalFontColor,
                ValleRixResource.TerminalFontColorDesc,
                ValleRixResource.TerminalCategory,
                "Terminal Font Color");
            pgrid.AddProperty(pd, setting, "TerminalFontColor");

            CyFontPropDesc font = new CyFontPropDesc(
                setting.TerminalFont,
                ValleRixResource.TerminalCategory,
                MinFontSize,
                MaxFontSize,
                "Terminal Font");
            // Like the wire font, the terminal font is limited to the 1 to 300 size range.
            pgrid.AddProperty(font, setting, "TerminalFont");

            pd = new CyPropDescriptor(
                ValleRixResource.AlwaysEnableTerminalDialog,
                setting.EnableTermNameDialog,
                ValleRixResource.AlwaysEnableTermDialogDesc,
                ValleRixResource.TerminalCategory,
                "Always Enable Terminal Name Dialog");
            pgrid.AddProperty(pd, setting, "EnableTermNameDialog");

            pd = new CyPropDescriptor(
                ValleRixResource.AlwaysEnableDEPTerminal,
                setting.EnableDEPTerminal,
                ValleRixResource.AlwaysEnableDEPTerminalDesc,
                ValleRixResource.TerminalCategory,
                "Always Enable DEP Terminals");
            pgrid.AddProperty(pd, setting, "EnableDEPTerminal");

            // The top node gets no control, only a name and a help reference, so it acts as a
            // parent for the four pages.
            CyOptionsTreeNode topNode = new CyOptionsTreeNode(
                ValleRixResource.Gde,
                "understanding_norleno/framework/gde_options.htm");
            CyOptionsTreeNode general = new CyOptionsTreeNode(
                ValleRixResource.General,
                pgrid,
                "understanding_norleno/framework/gde_options.htm");

            // The sheet-template and catalog pages receive the same settings object as the grid.
            CyOptionsTreeNode sheetTmplNode = new CyOptionsTreeNode(
                ValleRixResource.SheetTemplates,
                new ValleRixTemplateOptions(setting),
                "understanding_norleno/framework/gde_options.htm");
            CyOptionsTreeNode catalog = new CyOptionsTreeNode(
                ValleRixResource.ComponentCatalog,
                new ValleRixCatalogOptions(setting),
                "understanding_norleno/framework/gde_options.htm");
            // The security page is the only child that uses the framework argument, and it reads
            // the project-management settings rather than the GDE ones.
            CyOptionsTreeNode security = new CyOptionsTreeNode(
                ValleRixResource.ComponentSecurity,
                new CyCustomizerSecurityOptions(CyApp.AquireSettings<CyPrjMgmtSettings>(), fwk),
                "understanding_norleno/framework/gde_options.htm");

            // The children are added in a fixed order: General, Sheet Templates, Component
            // Catalog, Component Security.
            topNode.Nodes.Add(general);
            topNode.Nodes.Add(sheetTmplNode);
            topNode.Nodes.Add(catalog);
            topNode.Nodes.Add(security);

            return topNode;
        }

        private static bool ValidateWireSize(PropertyDescriptor pd, object value, out string msg)
        {
            // The descriptor's Name becomes the subject of the range message built in
            // ValidateRange.
            return ValidateRange(pd.Name, MinWireSize, MaxWireSize, value, out msg);
        }

        private static bool ValidateWireDotSize(PropertyDescriptor pd, object value, out string msg)
        {
            // Example: 10 passes, 0 fails with "... must be between 1 and 10", and 10.5 fails the
            // same way.
            return ValidateRange(pd.Name, MinWireDotSize, MaxWireDotSize, value, out msg);
        }

        /// <summary>
        /// Accepts any value whose string form parses as a float inside [min, max], with both ends
        /// included. For example, 4 passes for wire size but 4.5 fails with the range message, and
        /// "abc" fails with the not-a-number message.
        /// </summary>
        private static bool ValidateRange(string name, float minValue, float maxValue, object value, out string msg)
        {
            float val;
            // Parsing is left to CyBasic.TryParseResonableFloat, which is given the string form of
            // the value.
            if (CyBasic.TryParseResonableFloat(value.ToString(), out val))
            {
                // Both bounds are inclusive. For wire size, 0 and 4 pass, while -0.1 and 4.1 fail.
                if (val >= minValue && val <= maxValue)
                {
                    // Success returns the Ok error's message text.
                    msg = CyErr.Ok.Message;
                    return true;
                }
                msg = String.Format("{0} must be between {1} and {2}", name, minValue, maxValue);
                return false;
            }
            msg = "Value entered is not a valid number.";
            return false;
        }

        #endregion OptionPageCreater

        /// <summary>
        /// Shared creator for project-level files with a restricted name. Inside a project the file
        /// is renamed to the project-derived name and copied there. If that target already exists,
        /// the user chooses to overwrite it or cancel.
        /// </summary>
        private CyPrjMgmtFile PrjFileCreator(String canonicalName, CyBuildType buildType, ICyFileContainer container, string extension, out CyErr err)
        {
            // The default keeps the caller's name, which stays in effect when the container has no
            // project.
            string newCanonicalName = canonicalName;

            CyPrjMgmtProject project = container.Project;

            // A project forces a project-derived name for the given extension, whatever name the
            // user chose.
            if (null != project)
                newCanonicalName = CyPrjMgmtNameRestrictedFile.CreateName(project, extension);

            // The name is unchanged when there is no project or the name already matches. In that
            // case nothing is copied, and the file is wrapped as it is.
            if (canonicalName != newCanonicalName)
            {
                // The err from this check is overwritten on every later path, so an error from
                // Exists is not returned.
                if (CyFile.Exists(newCanonicalName, out err))
                {
                    string fileName = Path.GetFileName(newCanonicalName);
                    // The prompt names the file and shows its full target path. Only OK proceeds
                    // to overwrite.
                    CyStsMsgDisp.CyDialogResult answer = prj.FileAlreadyExistsOverwrite(CyApp.CurrentMsgMgr, fileName, newCanonicalName);
                    if (answer == CyStsMsgDisp.CyDialogResult.OK)
                    {
                        // The existing target is deleted before the copy, so the copy never meets
                        // an existing file on this path.
                        err = CyFile.Delete(newCanonicalName);
                        if (err.IsNotOk)
                        {
                            // A failed delete is reported to the user. The method returns null
                            // with the delete error in err.
                            prj.PermissionDenied(CyApp.CurrentMsgMgr, fileName, err.Message);
                            return null;
                        }
                        CyPrjMgr prjMgr = CyPrjMgr.GetAppPlugin();
                        // After an overwrite, the old workspace item for that path is removed from
                        // its parent, so the project does not hold two items for one file.
                        CyPrjMgmtFile dwrItem = prjMgr.CurrentWrkspc.FindItemByCanonicalName<CyPrjMgmtFile>(CyAbsPath.Convert(newCanonicalName).Value, false);
                        // Nothing is removed when the workspace has no item for that path.
                        if (dwrItem != null)
                        {
                            // The item is removed from its own parent, which may differ from the
                            // container passed in.
                            dwrItem.Parent.RemoveItem(dwrItem);
                        }
                    }
                    else
                    {
                        // A declined overwrite returns null with an Ok error. Callers must treat
                        // null plus Ok as a cancel, not a failure.
                        err = CyErr.Ok;
                        return null;
                    }
                }
                // The source is copied, not moved, and the original stays where it was.
                err = CyFile.Copy(canonicalName, newCanonicalName);
                // A failed copy returns null with the copy error, after any overwrite deletion has
                // already happened.
                if (err.IsNotOk)
                    return null;
            }

            // Reached when the name was unchanged or the copy succeeded.
            err = CyErr.Ok;
            // The conversion's Value is used directly, so the name must be a valid absolute path.
            CyAbsPath absPath = CyAbsPath.Convert(newCanonicalName).Value;
            // The new file takes the caller's build type and a Project parent, matching the DWR
            // and RE item templates.
            return new CyPrjMgmtNameRestrictedFile(absPath, buildType, CyParentTypes.Project);
        }
        private CyPrjMgmtFile REPrjFileCreator(String canonicalName, CyBuildType buildType, ICyFileContainer container, out CyErr err)
        {
            // The RE creator and the DWR creator differ only in the extension handed to
            // PrjFileCreator.
            CyPrjMgmtFile RE = PrjFileCreator(canonicalName, buildType, container, ".cyre", out err);
            return RE;
        }
        private CyPrjMgmtFile DWRPrjFileCreator(String canonicalName, CyBuildType buildType, ICyFileContainer container, out CyErr err)
        {
            // The extension decides the project-derived name that CreateName produces.
            CyPrjMgmtFile DWR = PrjFileCreator(canonicalName, buildType, container, ".cydwr", out err);
            return DWR;
        }

        /// <summary>
        /// Writes default resource data to disk before opening the document. If writing fails, no
        /// document is opened. The file object is still returned through out even when the result
        /// is false.
        /// </summary>
        private bool CreateNewDWRItem(String canonicalName, String unused, CyAutoPmTplType template, out CyPrjMgmtFile file, out CyErr err, out string canonicalNameFileCreated)
        {
            // Uses the framework's document manager, so this path needs a framework.
            CyDocumentManager docMgr = m_framework.DocumentManager;

            CyAbsPath absolutePath = CyAbsPath.Convert(canonicalName).Value;
            // The build type is the default one for the file's extension, found from the canonical
            // name.
            file = new CyPrjMgmtNameRestrictedFile(absolutePath, CyBuildType.GetDefaultBuildTypeForFileExtention(Path.GetExtension(canonicalName)), CyParentTypes.Project);

            bool ret = true;
            // On failure err holds the write error, and no document is created.
            err = CyDWRData.CreateDefaultDataFileOnDisk(canonicalName, false);
            if (err.IsNotOk)
            {
                canonicalNameFileCreated = String.Empty;
                ret = false;
            }
            else
            {
                // The document is opened by the file's display and virtual names, and the created
                // path is then read back from the document rather than assumed to be
                // canonicalName.
                ICyDocument doc = docMgr.NewFile(file.DisplayName, file.VirtualName, out err);
                if (doc != null && err.IsOk)
                {
                    // Saving before showing writes the new document to disk right away.
                    doc.Save();
                    doc.ShowDoc(true);
                    canonicalNameFileCreated = doc.CanonicalName;
                }
                else
                {
                    canonicalNameFileCreated = String.Empty;
                    // A null document or a non-Ok err both count as failure, with an empty created
                    // name.
                    ret = false;
                }
            }

            return ret;
        }
        private bool CreateNewREItem(String canonicalName, String unused, CyAutoPmTplType template, out CyPrjMgmtFile file, out CyErr err, out string canonicalNameFileCreated)
        {
            CyDocumentManager docMgr = m_framework.DocumentManager;

            CyAbsPath absolutePath = CyAbsPath.Convert(canonicalName).Value;
            // Same file object and build type as CreateNewDWRItem, but no default data file is
            // written first.
            file = new CyPrjMgmtNameRestrictedFile(absolutePath, CyBuildType.GetDefaultBuildTypeForFileExtention(Path.GetExtension(canonicalName)), CyParentTypes.Project);

            // NewFile alone produces the document content. err from NewFile is passed straight
            // back to the caller.
            ICyDocument doc = docMgr.NewFile(file.DisplayName, file.VirtualName, out err);
            bool ret = true;

            if (null != doc && err.IsOk)
            {
                doc.Save();
                doc.ShowDoc(true);
                // The created name comes from the document, as in CreateNewDWRItem.
                canonicalNameFileCreated = doc.CanonicalName;
            }
            else
            {
                canonicalNameFileCreated = String.Empty;
                ret = false;
            }
            
            return ret;
        }

        /// <summary>
        /// The wizard info is passed to the factory through a property only for the length of this
        /// call. The finally block clears it even if creation throws, so later creations don't pick
        /// up stale wizard input.
        /// </summary>
        private bool CreateNewSymbolWithWizardOnDisk(string canonicalName, string fileTemplate, ICyComponentManager manager, ICyFileContainer container, CyAutoPmNewComponentItemInfo info)
        {
            // The 'as' cast yields null for any info that is not symbol-wizard info, so such calls
            // run with no wizard input.
            m_symbolWithWizardFactory.AutomationHack = info as CyAutoPmNewSymbolWizardInfo;
            try
            {
                return CreateOnDisk(canonicalName, fileTemplate, container, m_symbolWithWizardFactory);
            }
            finally
            {
                m_symbolWithWizardFactory.AutomationHack = null;
            }
        }

        /// <summary>
        /// The manager and info arguments are ignored. The symbol is created through the plain
        /// symbol factory.
        /// </summary>
        public bool CreateNewSymbolOnDisk(string canonicalName, string fileTemplate, ICyComponentManager manager, ICyFileContainer container, CyAutoPmNewComponentItemInfo info = null)
        {
            return CreateOnDisk(canonicalName, fileTemplate, container, m_symbolFactory);
        }

        private bool CreateNewSchematicOnDisk(string canonicalName, string fileTemplate, ICyComponentManager manager, ICyFileContainer container, CyAutoPmNewComponentItemInfo info = null)
        {
            // Needs PostPluginsLoadedInit to have created m_schematicFactory.
            return CreateOnDisk(canonicalName, fileTemplate, container, m_schematicFactory);
        }

        /// <summary>
        /// Public with an optional info argument, so it can be called outside the template
        /// mechanism.
        /// </summary>
        public bool CreateNewSchMacroOnDisk(string canonicalName, string fileTemplate, ICyComponentManager manager, ICyFileContainer container, CyAutoPmNewComponentItemInfo info = null)
        {
            // Appends the macro extension when it is missing. For example, "foo" becomes
            // "foo.cymacro", while "foo.cymacro" is left as is.
            if (!canonicalName.EndsWith(".cymacro"))
                canonicalName += ".cymacro";
            return CreateOnDisk(canonicalName, fileTemplate, container, m_schMacroFactory);
        }

        private bool CreateNewTunerDllOnDisk(string canonicalName, string fileTemplate, ICyComponentManager manager, ICyFileContainer container, CyAutoPmNewComponentItemInfo info = null)
        {
            // Creates through the tuner factory built in Init.
            return CreateOnDisk(canonicalName, fileTemplate, container, m_tunerFactory);
        }

        /// <summary>
        /// The template file is accepted for signature compatibility and ignored here.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "fileTemplate")]
        private bool CreateOnDisk(string canonicalName, string fileTemplate, ICyFileContainer container, ICyEditorFactory factory)
        {
            // The common helper does the creation with the given factory. Success means it
            // returned a file object.
            CyPrjMgmtFile file = CyPrjMgmtCommon.CreateOnDisk(canonicalName, container, m_framework, factory);
            return file != null;
        }

        private bool CopyExistingOnDisk(string dstCanonicalName, string srcCanonicalName, ICyComponentManager manager, ICyFileContainer container, CyAutoPmLibTplConfig config)
        {
            // The destination and source names, container and framework go to the common helper;
            // the manager and config arguments are not used.
            CyPrjMgmtFile file = CyPrjMgmtCommon.CopyExistingOnDisk(dstCanonicalName, srcCanonicalName, container, m_framework);
            return file != null;
        }

        private void Form_Load(object sender, EventArgs e)
        {
            // The cast relies on CreateCommandAndGuiElements having obtained this id as a
            // CyComboBoxCommand.
            CyComboBoxCommand fontFamilyCommand = (CyComboBoxCommand)m_framework.GetCommand(FontFamiliesId);
            // Clearing first means a second Load event cannot duplicate entries.
            fontFamilyCommand.Items.Clear();
            // FontFamily.Families lists the font families installed on the machine.
            foreach (FontFamily family in FontFamily.Families)
            {
                fontFamilyCommand.Items.Add(family.Name);
            }
            // IndexOf returns -1 when the saved family is not installed. The first family is then
            // selected, and the stored font is rewritten with it, keeping size and style.
            fontFamilyCommand.SelectedIndex = fontFamilyCommand.Items.IndexOf(GdeSettings.Font.FontFamily.Name);
            if (fontFamilyCommand.SelectedIndex == -1)
            {
                fontFamilyCommand.SelectedIndex = 0;
                // Example: a stored 10pt bold font whose family is missing becomes a 10pt bold
                // font in the first listed family, and that is written back to the settings.
                GdeSettings.Font = new Font(fontFamilyCommand.Items[fontFamilyCommand.SelectedIndex].ToString(), GdeSettings.Font.Size, GdeSettings.Font.Style);
            }
        }

        /// <summary>
        /// Refuses to close while any tuner is still active, and tells the user why.
        /// </summary>
        public CyClosingResult Closing()
        {
            // The default allows closing. Only active tuners change it.
            CyClosingResult clResult = CyClosingResult.OK;
            if (ActiveTuners.ActiveTunerCount > 0)
            {
                clResult = CyClosingResult.FAIL;
                // The user is told through the current message manager why closing was refused.
                gde.TunerStillRunning(CyApp.CurrentMsgMgr);
            }
            return clResult;
        }

        /// <summary>
        /// Undoes the subscriptions made in Init and PostPluginsLoadedInit so the plugin is not
        /// kept alive by those events.
        /// </summary>
        public void Closed()
        {
            // Only the schematic factory is disposed here; the other factories are not.
            m_schematicFactory.Dispose();
            // The handler is removed before disposal, matching the subscription made in Init.
            m_statusBarMsg[0].Click -= ValleRixPlugin_Click;
            m_statusBarMsg.Dispose();

            // Each plugin is fetched again rather than cached, and each is null-checked, mirroring
            // the registrations.
            CyPrjMgr prjMgr = CyPrjMgr.GetAppPlugin();
            if (null != prjMgr)
                prjMgr.CurrentWorkspaceChanged -= mgr_CurrentWorkspaceChanged;

            CyAddinManager addinMgr = CyAddinManager.GetAppPlugin();
            if (null != addinMgr)
            {
                addinMgr.WebContentMgr.ManifestCheckComplete -= WebContentMgr_ManifestCheckComplete;
            }

            CyBGElaborator bgEl = CyBGElaborator.GetAppPlugin();
            if (bgEl != null)
            {
                bgEl.RemoveClient(this);
            }
        }

        /// <summary>
        /// Looks up the plugin in the app data repository by its guid string. Returns null without
        /// a current app, or when nothing is stored under the guid.
        /// </summary>
        public static ValleRixPlugin GetAppPlugin()
        {
            object obj;
            CyApp app = CyApp.GetCurrentApp();
            if (null != app)
            {
                // The key is the guid's default string form, the same value PluginInfo was built
                // with.
                if (app.DataRepository.TryGetValue(m_guid.ToString(), out obj))
                {
                    // 'as' returns null when the stored object has some other type.
                    return obj as ValleRixPlugin;
                }
            }
            return null;
        }

        /// <summary>
        /// The component names of the instances the schematic places (one per instance), read
        /// from its open document or from the file opened privately; none when it can't be opened.
        /// </summary>
        public IEnumerable<string> UsedComponents(string canonicalScmFile)
        {
            // Duplicates are kept. Two instances of the same component yield that name twice.
            var names = new List<string>();
            CyErr err;
            // The private document proxy is disposed when the block ends, whether or not it
            // opened.
            using (ICyPrivateDocProxy proxy = m_framework.DocumentManager.CreatePrivateDocument(canonicalScmFile, out err))
            {
                if (err.IsOk)
                {
                    // The document is cast to a schematic document, so the file must be a
                    // schematic.
                    foreach (CyInst inst in ((CySchematicDocument)proxy.Document).Model.Insts)
                    {
                        names.Add(inst.ComponentName);
                    }
                }
            }
            return names;
        }

        private void CreateCommandAndGuiElements()
        {
            // Register Resource Images
            CyUniqueID texFormattingImgsName = new CyUniqueID(m_info.Name, m_info.Guid, ValleRixResource.FormattingToolbarImages);
            // Image strips must be added before the commands below refer to them by these ids.
            m_framework.ImageStrips.Add(texFormattingImgsName, ValleRixResource.FormattingImages);
            // The second strip feeds the shape-formatting buttons, whose indexes repeat the values
            // of the first strip.
            CyUniqueID texShapeFormattingImgsName = new CyUniqueID(m_info.Name, m_info.Guid, ValleRixResource.ShapeFormattingToolbarImages);
            m_framework.ImageStrips.Add(texShapeFormattingImgsName, ValleRixResource.ShapeFormattingImages);

            // Define Formatting Toolbar Commands
            CyColorSplitButtonCommand fontColorCommand = CyColorSplitButtonCommand.Obtain(
                m_framework,
                FontColorCommandId,
                ValleRixResource.FontColor,
                FontColorImageIndex,
                texFormattingImgsName);
            // The color commands and combo boxes below all turn off CanCustomizeCreate.
            fontColorCommand.CanCustomizeCreate = false;
            // Initial command state comes from the stored settings at the moment Init runs.
            fontColorCommand.SelectedColor = GdeSettings.FontColor;
            CyButtonCommand fontOpenCustomColorsCommand = CyButtonCommand.Obtain(
                m_framework,
                FontOpenCustomColorsCommandId,
                ValleRixResource.ColorsText);
            fontOpenCustomColorsCommand.CanCustomizeCreate = false;

            CyComboBoxCommand fontFamilyCommand = CyComboBoxCommand.Obtain(
                m_framework,
                FontFamiliesId,
                ValleRixResource.Font);
            fontFamilyCommand.CanCustomizeCreate = false;
            // The font family combo is set to the ComboBox style; its items are filled later in
            // Form_Load.
            fontFamilyCommand.Style = BarComboBoxCommandStyle.ComboBox;
            fontFamilyCommand.Width = 175;

            CyComboBoxCommand fontSizeCommand = CyComboBoxCommand.Obtain(
                m_framework,
                FontSizeId,
                ValleRixResource.FontSize);
            fontSizeCommand.CanCustomizeCreate = false;
            fontSizeCommand.Width = 50;
            // Preset sizes only. A size not in the list leaves SelectedIndex at -1, while
            // ControlValue still shows the actual size.
            fontSizeCommand.Items.AddRange(new object[] { 6f, 8f, 9f, 10f, 12f, 14f, 18f, 24f, 30f, 36f, 48f, 60f });
            fontSizeCommand.SelectedIndex = fontSizeCommand.Items.IndexOf(GdeSettings.Font.Size);
            // The text shows the stored size even when it is not a preset.
            fontSizeCommand.ControlValue = GdeSettings.Font.Size.ToString();
            CyButtonCommand fontBoldCommand = CyButtonCommand.Obtain(
                m_framework,
                FontBoldId,
                ValleRixResource.Bold,
                BoldImageIndex,
                texFormattingImgsName,
                true, true, false, null);
            // Each style flag is tested separately. A bold italic font checks both Bold and
            // Italic, and leaves Underline off.
            fontBoldCommand.Checked = (GdeSettings.Font.Style & FontStyle.Bold) == FontStyle.Bold;
            CyButtonCommand fontItalicCommand = CyButtonCommand.Obtain(
                m_framework,
                FontItalicId,
                ValleRixResource.Italic,
                ItalicImageIndex,
                texFormattingImgsName,
                true, true, false, null);
            fontItalicCommand.Checked = (GdeSettings.Font.Style & FontStyle.Italic) == FontStyle.Italic;
            CyButtonCommand fontUnderlineCommand = CyButtonCommand.Obtain(
                m_framework,
                FontUnderlineId,
                ValleRixResource.Underline,
                UnderlineImageIndex,
                texFormattingImgsName,
                true, true, false, null);
            fontUnderlineCommand.Checked = (GdeSettings.Font.Style & FontStyle.Underline) == FontStyle.Underline;

            // All three alignment buttons share one group, which keeps them mutually exclusive.
            CyButtonCommand fontAlignLeftCommand = CyButtonCommand.Obtain(
                m_framework,
                FontLeftId,
                ValleRixResource.AlignLeft,
                AlignLeftImageIndex,
                texFormattingImgsName,
                true,
                true,
                false,
                m_fontAlignmentGroup);
            // Near, Center and Far map to the left, center and right buttons. At most one matches,
            // so at most one starts checked.
            fontAlignLeftCommand.Checked = GdeSettings.FontAlignment == StringAlignment.Near;
            CyButtonCommand fontAlignRightCommand = CyButtonCommand.Obtain(
                m_framework,
                FontRightId,
                ValleRixResource.AlignRight,
                AlignRightImageIndex,
                texFormattingImgsName,
                true,
                true,
                false,
                m_fontAlignmentGroup);
            fontAlignRightCommand.Checked = GdeSettings.FontAlignment == StringAlignment.Far;
            CyButtonCommand fontAlignCenterCommand = CyButtonCommand.Obtain(
                m_framework,
                FontCenterId,
                ValleRixResource.AlignCenter,
                AlignCenterImageIndex,
                texFormattingImgsName,
                true,
                true,
                false,
                m_fontAlignmentGroup);
            fontAlignCenterCommand.Checked = GdeSettings.FontAlignment == StringAlignment.Center;

            CyColorSplitButtonCommand lineColorCommand = CyColorSplitButtonCommand.Obtain(
               m_framework,
               LineColorId,
               ValleRixResource.LineColor,
               LineColorImageIndex,
               texFormattingImgsName);
            lineColorCommand.CanCustomizeCreate = false;
            // The stored integer is a full ARGB value, so alpha comes from the settings too.
            lineColorCommand.SelectedColor = Color.FromArgb(GdeSettings.LineColorArgb);
            // -1 with an empty strip id gives a text-only button with no image.
            CyButtonCommand noLineCommand = CyButtonCommand.Obtain(
                m_framework,
                NoLineId,
                ValleRixResource.NoLine,
                -1,
                CyUniqueID.Empty,
                true,
                true,
                false,
                null);
            // The no-line and no-fill buttons start from their stored flags.
            noLineCommand.Checked = GdeSettings.NoLine;
            CyButtonCommand lineOpenCustomColorsCommand = CyButtonCommand.Obtain(
               m_framework,
               LineOpenCustomColorsId,
               ValleRixResource.ColorsText);
            lineOpenCustomColorsCommand.CanCustomizeCreate = false;

            CyColorSplitButtonCommand fillColorCommand = CyColorSplitButtonCommand.Obtain(
               m_framework,
               FillColorId,
               ValleRixResource.FillColor,
               FillColorImageIndex,
               texFormattingImgsName);
            fillColorCommand.CanCustomizeCreate = false;
            // The fill color is restored from its stored ARGB value, like the line color.
            fillColorCommand.SelectedColor = Color.FromArgb(GdeSettings.FillColorArgb);
            CyButtonCommand noFillCommand = CyButtonCommand.Obtain(
                m_framework,
                NoFillId,
                ValleRixResource.NoFill,
                -1,
                CyUniqueID.Empty,
                true,
                true,
                false,
                null);
            noFillCommand.Checked = GdeSettings.NoFill;
            CyButtonCommand fillOpenCustomColorsCommand = CyButtonCommand.Obtain(
               m_framework,
               FillOpenCustomColorsId,
               ValleRixResource.ColorsText);
            fillOpenCustomColorsCommand.CanCustomizeCreate = false;

            // Define Shape Formatting Toolbar Commands
            CyButtonCommand bringToFrontCommand = CyButtonCommand.Obtain(
                m_framework,
                BringToFrontId,
                ValleRixResource.BringToFront,
                BringToFrontImageIndex,
                texShapeFormattingImgsName);
            // The shape-formatting buttons take their images from the second strip using the
            // indexes from the constant block.
            CyButtonCommand sendToBackCommand = CyButtonCommand.Obtain(
                m_framework,
                SendToBackId,
                ValleRixResource.SendToBack,
                SendToBackImageIndex,
                texShapeFormattingImgsName);
            CyButtonCommand rotateLeftCommand = CyButtonCommand.Obtain(
                m_framework,
                RotateLeftId,
                ValleRixResource.RotateLeft,
                RotateLeftImageIndex,
                texShapeFormattingImgsName);
            CyButtonCommand rotateRightCommand = CyButtonCommand.Obtain(
                m_framework,
                RotateRightId,
                ValleRixResource.RotateRight,
                RotateRightImageIndex,
                texShapeFormattingImgsName);
            CyButtonCommand flipVertCommand = CyButtonCommand.Obtain(
                m_framework,
                FlipVerticalId,
                ValleRixResource.FlipVertical,
                FlipVerticalImageIndex,
                texShapeFormattingImgsName);
            CyButtonCommand flipHorizCommand = CyButtonCommand.Obtain(
                m_framework,
                FlipHorizontalId,
                ValleRixResource.FlipHorizontal,
                FlipHorizontalImageIndex,
                texShapeFormattingImgsName);
            CyButtonCommand formatShapeCommand = CyButtonCommand.Obtain(
                m_framework,
                FormatShapeId,
                ValleRixResource.FormatShape,
                FormatShapeImageIndex,
                texShapeFormattingImgsName);
            // The label comes from CreatePolygonText, while the id was obtained with the
            // CreatePoygonTool resource.
            CyButtonCommand createClosedShapeToolCommand = CyButtonCommand.Obtain(
                m_framework,
                CreateClosedShapeToolId,
                ValleRixResource.CreatePolygonText,
                ClosedShapeToolImageIndex,
                texShapeFormattingImgsName);
            CyButtonCommand groupShapeCommand = CyButtonCommand.Obtain(
                m_framework,
                GroupShapesToolId,
                ValleRixResource.Group,
                GroupImageIndex,
                texShapeFormattingImgsName);
            CyButtonCommand ungroupShapeCommand = CyButtonCommand.Obtain(
                m_framework,
                UngroupShapesToolId,
                ValleRixResource.Ungroup,
                UngroupImageIndex,
                texShapeFormattingImgsName);

            // The six align buttons use literal labels that equal the names of their ids.
            CyButtonCommand alignLeftCommand = CyButtonCommand.Obtain(
                m_framework,
                AlignShapesLeftId,
                "Align Left",
                AlignShapesLeftImageIndex,
                texShapeFormattingImgsName);
            CyButtonCommand algnCenterHorizCommand = CyButtonCommand.Obtain(
                m_framework,
                AlignShapesCenterId,
                "Align Center",
                AlignShapesCenterImageIndex,
                texShapeFormattingImgsName);
            CyButtonCommand alignRightCommand = CyButtonCommand.Obtain(
                m_framework,
                AlignShapesRightId,
                "Align Right",
                AlignShapesRightImageIndex,
                texShapeFormattingImgsName);
            CyButtonCommand alignTopCommand = CyButtonCommand.Obtain(
                m_framework,
                AlignShapesTopId,
                "Align Top",
                AlignShapesTopImageIndex,
                texShapeFormattingImgsName);
            CyButtonCommand algnCenterVertCommand = CyButtonCommand.Obtain(
                m_framework,
                AlignShapesMiddleId,
                "Align Middle",
                AlignShapesMiddleImageIndex,
                texShapeFormattingImgsName);
            CyButtonCommand alignBottomCommand = CyButtonCommand.Obtain(
                m_framework,
                AlignShapesBottomId,
                "Align Bottom",
                AlignShapesBottomImageIndex,
                texShapeFormattingImgsName);

            // Both command ids are handled by this plugin. IsValid decides whether each one is
            // available.
            m_framework.RegisterCommandHandler(CyPrjMgr.LaunchCutCmdId, this, LaunchComponentUpdateTool);
            m_framework.RegisterCommandHandler(CyPrjMgr.LaunchCtxCutCmdId, this, LaunchContextMenuCut);

            // Setup Formatting Toolbar
            m_formattingToolbarId = new CyUniqueID(m_info.Name, m_info.Guid, ValleRixResource.FormattingToolbarText);
            // The toolbar is identified by plugin name, plugin guid and the toolbar text resource.
            m_formattingToolbar = new CyDockableToolBar(m_framework, m_formattingToolbarId);
            // The true argument is passed for the first link of each cluster: font color here, and
            // bold, left align and rotate left below.
            CyColorSplitButtonLink fontColorButton = (CyColorSplitButtonLink)fontColorCommand.CreateCommandLink(true);
            // These links go into the split button's own CommandLinks, not onto the toolbar
            // itself.
            fontColorButton.CommandLinks.AddRange(
                new[]
                    {
                        fontOpenCustomColorsCommand.CreateCommandLink()
                    });
            CyColorSplitButtonLink lineColorButton = (CyColorSplitButtonLink)lineColorCommand.CreateCommandLink();
            lineColorButton.CommandLinks.AddRange(
                new[]
                    {
                        noLineCommand.CreateCommandLink(),
                        lineOpenCustomColorsCommand.CreateCommandLink()
                    });
            CyColorSplitButtonLink fillColorButton = (CyColorSplitButtonLink)fillColorCommand.CreateCommandLink();
            fillColorButton.CommandLinks.AddRange(
                new[]
                    {
                        noFillCommand.CreateCommandLink(),
                        fillOpenCustomColorsCommand.CreateCommandLink()
                    });
            // The order here is the order on the toolbar: font, size, style toggles, alignment,
            // then the three color buttons.
            m_formattingToolbar.CommandLinks.AddRange(
                new[]
                    {
                        fontFamilyCommand.CreateCommandLink(false),
                        fontSizeCommand.CreateCommandLink(false),
                        fontBoldCommand.CreateCommandLink(true),
                        fontItalicCommand.CreateCommandLink(),
                        fontUnderlineCommand.CreateCommandLink(),
                        fontAlignLeftCommand.CreateCommandLink(true),
                        fontAlignCenterCommand.CreateCommandLink(),
                        fontAlignRightCommand.CreateCommandLink(),
                        fontColorButton,
                        lineColorButton,
                        fillColorButton,
                    });
            // The current links are copied as the defaults, which a toolbar reset goes back to.
            m_formattingToolbar.DefaultCommandLinks.AddRange(m_formattingToolbar.CommandLinks.CloneToArray());

            // Setup Shape Formatting Toolbar
            m_shapeFormattingToolbarId = new CyUniqueID(m_info.Name, m_info.Guid, ValleRixResource.ShapeFormattingToolbarText);
            // The shape toolbar gets its own id from the shape-formatting toolbar text resource.
            m_shapeFormattingToolbar = new CyDockableToolBar(m_framework, m_shapeFormattingToolbarId);
            m_shapeFormattingToolbar.CommandLinks.AddRange(
                new[]
                    {
                        formatShapeCommand.CreateCommandLink(),
                        bringToFrontCommand.CreateCommandLink(),
                        sendToBackCommand.CreateCommandLink(),
                        rotateLeftCommand.CreateCommandLink(true),
                        rotateRightCommand.CreateCommandLink(),
                        flipVertCommand.CreateCommandLink(),
                        flipHorizCommand.CreateCommandLink(),
                        createClosedShapeToolCommand.CreateCommandLink(),
                        groupShapeCommand.CreateCommandLink(),
                        ungroupShapeCommand.CreateCommandLink()
                    });
            m_shapeFormattingToolbar.DefaultCommandLinks.AddRange(m_shapeFormattingToolbar.CommandLinks.CloneToArray());
        }

        private void LaunchComponentUpdateTool(object sender, CyCommandClickedEventArgs e)
        {
            // The toolbar command acts on the current project only, not the whole workspace.
            CyPrjMgr prjMgr = CyPrjMgr.GetAppPlugin();

            CheckProjectsAndLaunchCut(prjMgr.CurrentWrkspc.CurrentProject);
        }
        private void LaunchContextMenuCut(object sender, CyCommandClickedEventArgs e)
        {
            CyPrjMgr prjMgr = CyPrjMgr.GetAppPlugin();

            // A selected workspace is passed as is. Any other selection is replaced by its
            // project.
            if (prjMgr.ExplorerWindow.SelectedItem is CyPrjMgmtWrkspc)
            {
                CheckProjectsAndLaunchCut(prjMgr.ExplorerWindow.SelectedItem as CyPrjMgmtWrkspc);
            }
            else
            {
                CheckProjectsAndLaunchCut(prjMgr.ExplorerWindow.SelectedItem.Project);
            }
        }

        /// <summary>
        /// Asks the user to save modified files first. If the user declines, the update tool is not
        /// launched at all. A workspace expands to all its projects. Any other container is used
        /// only when it is a project.
        /// </summary>
        private void CheckProjectsAndLaunchCut(CyPrjMgmtBaseContainer selectedItem)
        {
            CyPrjMgr prjMgr = CyPrjMgr.GetAppPlugin();
            // The flag stays true when nothing is modified or when the user answers YES. Any other
            // answer clears it and skips the launch.
            bool modified = true;
            if (prjMgr.GetModifiedFilesInContainer(selectedItem).Count > 0)
            {
                // Only YES saves and continues. Any other answer cancels the launch.
                if (sdb.UnsavedDocsFound(CyApp.CurrentMsgMgr) == CyStsMsgDisp.CyDialogResult.YES)
                {
                    // The modified list is fetched again rather than reused from the count check
                    // above.
                    foreach (var loadedFile in prjMgr.GetModifiedFilesInContainer(selectedItem))
                    {
                        // Each modified file is saved before the update tool reads the projects.
                        loadedFile.Save();
                    }
                }
                else
                    modified = false;
            }
            if (modified)
            {
                List<ICyComponentManager> mgrs = new List<ICyComponentManager>();
                if (selectedItem is CyPrjMgmtWrkspc)
                {
                    CyPrjMgmtWrkspc selectedWorkspace = (CyPrjMgmtWrkspc)selectedItem;
                    // Every project in a workspace is added, converted with 'as' to the
                    // component-manager interface.
                    foreach (var project in selectedWorkspace.AllProjects)
                    {
                        mgrs.Add(project as ICyComponentManager);
                    }
                }
                else
                {
                    // A container that is neither a workspace nor a project gives null here and
                    // adds nothing.
                    CyPrjMgmtProject selectedProject = selectedItem as CyPrjMgmtProject;
                    if (selectedProject != null)
                        mgrs.Add(selectedProject as ICyComponentManager);
                }
                // With no managers collected the tool is not launched.
                if (mgrs.Count > 0)
                {
                    // The tool gets the framework and the collected managers.
                    CyComponentUpdateTool.LaunchComponentUpdateTool(m_framework, mgrs);
                }
            }
        }

        /// <summary>
        /// The alert click always targets the whole current workspace and does nothing when there
        /// is none.
        /// </summary>
        private void ValleRixPlugin_Click(object sender, MouseEventArgs e)
        {
            CyPrjMgr prjMgr = CyPrjMgr.GetAppPlugin();

            if (prjMgr != null && prjMgr.CurrentWrkspc != null)
            {
                CheckProjectsAndLaunchCut(prjMgr.CurrentWrkspc);
            }
        }

        private void mgr_CurrentWorkspaceChanged(object sender, EventArgs e)
        {
            // Passing true means a workspace change also writes the list of projects with updates
            // to the output.
            UpdateCutStatusBarIcon(true);
        }

        public void Run(CyElabInfo eInfo)
        {
            // Background elaboration refreshes only the icon and flags and writes no output.
            UpdateCutStatusBarIcon(false);
        }

        void WebContentMgr_ManifestCheckComplete(object sender, CyValueEventArgs<CyErr> e)
        {
            // A failed manifest check leaves the alert as it was.
            if (e.Value.IsOk)
            {
                UpdateCutStatusBarIcon(false);
            }
        }

        public bool UnhookOnWkspClose
        {
            get
            {
                // Always false. The client is removed only in Closed.
                return false;
            }
        }

        /// <summary>
        /// Recomputes, for every project in the current workspace, whether newer component versions
        /// exist. It stores the flag on each project and shows the alert when at least one project
        /// has one. Headless sessions skip it, so the flags are not updated there.
        /// </summary>
        private void UpdateCutStatusBarIcon(bool writeOutputMsg)
        {
            //If headless, return
            if (!CyApp.Current.IsGraphical)
            {
                // In headless mode the alert and the per-project flags are left untouched.
                return;
            }
            // Collects the display names of the projects that have updates, for both the
            // visibility decision and the message.
            List<string> projNames = new List<string>();
            CyPrjMgr prjMgr = CyPrjMgr.GetAppPlugin();
            if (prjMgr != null && prjMgr.CurrentWrkspc != null)
            {
                foreach (var project in prjMgr.CurrentWrkspc.AllProjects)
                {
                    ICyComponentManager mgrProject = project as ICyComponentManager;
                    if (mgrProject != null)
                    {
                        // Each project is checked with its own input data, so one project's result
                        // does not affect another's.
                        CyCutInputData inputData = new CyCutInputData(m_framework, new ICyComponentManager[] { mgrProject });
                        // The flag is written even when false, which clears a true value left over
                        // from an earlier check.
                        mgrProject.ContainsCompsWithNewerVersionsAvailable = inputData.GetNewVersionsAvailable();
                        if (mgrProject.ContainsCompsWithNewerVersionsAvailable)
                            projNames.Add(mgrProject.DisplayName);
                    }
                }
            }
            // The icon is hidden again when no project needs updates, so it goes away once updates
            // are applied.
            m_statusBarMsg[0].Visible = (projNames.Count > 0);
            // Example output: "The following projects have new component updates available: A, B."
            // followed by the instructions sentence.
            if (writeOutputMsg && projNames.Count > 0)
            {
                string message = String.Format("The following projects have new component updates available: {0}. "
                        + "To update the components in a project right-click on the project in the Workspace Explorer and select 'Update Components' or click on the notification icon in the status bar.",
                        String.Join(", ", projNames.ToArray()));
                // The message goes to the current message manager's output.
                CyApp.CurrentMsgMgr.WriteLine(message);
            }
        }
        
        public void Execute(EventHandler<CyCommandClickedEventArgs> handler, object sender, CyCommandClickedEventArgs e)
        {
            // The handler runs synchronously with the original sender and arguments.
            handler(sender, e);
        }

        /// <summary>
        /// The toolbar launch needs an idle build manager and a current project that manages
        /// components. The context launch needs a selection plus either a workspace holding at
        /// least one component manager, or a selected item whose project is one.
        /// </summary>
        public bool IsValid(CyCommandID commandId)
        {
            CyPrjMgr prjMgr = CyPrjMgr.GetAppPlugin();
            if (commandId == CyPrjMgr.LaunchCutCmdId)
            {
                // A busy build disables the toolbar launch.
                if (!prjMgr.BuildMgr.IsBusy)
                {
                    CyPrjMgmtWrkspc currWorkspace = null;
                    if (prjMgr != null)
                        currWorkspace = prjMgr.CurrentWrkspc;
                    // The current project must implement the component-manager interface; a
                    // workspace with no current project fails.
                    if (currWorkspace != null && currWorkspace.CurrentProject is ICyComponentManager)
                    {
                        return true;
                    }
                }
            }
            // Reached only when the first check did not return true; for the toolbar id this test
            // fails and the method ends with false.
            if (commandId == CyPrjMgr.LaunchCtxCutCmdId)
            {
                if (prjMgr.ExplorerWindow.SelectedItem != null && !prjMgr.BuildMgr.IsBusy)
                {
                    bool valid = false;
                    if (prjMgr.ExplorerWindow.SelectedItem is CyPrjMgmtWrkspc)
                    {
                        CyPrjMgmtWrkspc wrkspc = prjMgr.ExplorerWindow.SelectedItem as CyPrjMgmtWrkspc;
                        // The loop only checks whether any item exists. It sets the flag and stops
                        // at the first one.
                        foreach (var prj in wrkspc.AllItems<ICyComponentManager>(SearchOption.AllDirectories, true))
                        {
                            // The first component manager found anywhere under the workspace is
                            // enough.
                            valid = true;
                            break;
                        }
                    }
                    else if (prjMgr.ExplorerWindow.SelectedItem.Project is ICyComponentManager)
                    {
                        valid = true;
                    }
                    // Returns the result for the context id directly, without reaching the final
                    // false.
                    return valid;
                }
            }
            // Every other command id is invalid for this target.
            return false;
        }

        #region Private classes

        /// <summary>
        /// Registered in PostPluginsLoadedInit for the .cysch extension only.
        /// </summary>
        class CySchematicExamplePrepper : ICyExampleFilePrepper
        {
            #region ICyExampleFilePrepper Members

            /// <summary>
            /// Prepares an example schematic before use. It activates the first sheet, stamps
            /// creator, creation time and company, then saves in place. A schematic with no sheets
            /// is left untouched and returns Ok.
            /// </summary>
            public CyErr PreProcessFile(string fileName)
            {
                CyErr err = CyErr.Ok;

                // This uses the database factory's SchematicFactory, a CySchematicCache, not the
                // plugin's editor factory of the same name.
                GarreTecFactory factory = GarreTecFactory.GetAppPlugin();
                CySchematicCache schCache = factory.SchematicFactory;
                // The example is loaded as a custom unshared model through a CyCutSchematicLoader,
                // unlike the shared acquisition in HDLPathFindModel.
                var rslt = schCache.AcquireCustomUnsharedModel(fileName, new CyCutSchematicLoader(fileName));
                if (rslt.IsNotOk)
                {
                    // A load failure is returned as is, and nothing is saved.
                    err = rslt.Error;
                }
                else if (rslt.Value.SheetMgr.SheetCount > 0)
                {
                    CySchematic sch = rslt.Value;
                    // The first sheet becomes the active sheet before saving.
                    sch.SheetMgr.ActiveSheet = sch.SheetMgr[0];

                    // update props
                    ICyDocProp prop = sch.DocProps.Lookup("Doc.CreatedBy");
                    // Each property is set only if the schematic defines it. Missing properties
                    // are skipped without error.
                    if (prop != null)
                        prop.Value = CySsModel.GetCurrentUser();

                    CyDateTimeDocProp dtProp = sch.DocProps.Lookup("Doc.CreatedOn") as CyDateTimeDocProp;
                    if (dtProp != null)
                        dtProp.TypeSpecificValue = new CyDateTime(DateTime.Now);

                    prop = sch.DocProps.Lookup("Doc.CompanyName");
                    if (prop != null)
                        prop.Value = CySsModel.GetCompanyName();

                    // The save error, if any, becomes the method's result.
                    sch.Save(fileName, true, out err);
                }

                return err;
            }
            #endregion ICyExampleFilePrepper Members
        }

        #endregion Private classes

        /// <summary>
        /// Locations routed to this handler do not navigate. They open the component update tool
        /// for the current workspace, and the locations themselves are ignored.
        /// </summary>
        class CyCutDocLocHandler : ICyDocLocHandler
        {
            /// <summary>
            /// The proxy ignores its locations and only launches the update tool.
            /// </summary>
            class CyCutDocLocProxy : NorleNo.Framework.CyLocDocumentProxy
            {
                public override void GoToLocs(IList<CyDocLoc> locations)
                {
                    ValleRixPlugin cut = ValleRixPlugin.GetAppPlugin();
                    CyPrjMgr prjMgr = CyPrjMgr.GetAppPlugin();
                    // Nothing happens without the plugin, the project manager or a current
                    // workspace.
                    if (cut != null && prjMgr != null && prjMgr.CurrentWrkspc != null)
                    {
                        // The nested class can call the private CheckProjectsAndLaunchCut of its
                        // enclosing class.
                        cut.CheckProjectsAndLaunchCut(prjMgr.CurrentWrkspc);
                    }
                }
            }
            #region ICyDocLocHandler Members

            /// <summary>
            /// The guid comes from CySchematic, which ties this handler to the locations carrying
            /// that guid.
            /// </summary>
            public System.Guid Guid { get { return CySchematic.CUT_DOCLOC_HANDLER_GUID; } }

            public void HandleDocLocs(WellaTo fwk, List<CyDocLoc> locs, bool openIfClosed, bool focusFirstDoc, bool selectLocRange, CyDocLocMgr.HandleDocLocsByFileDelegate h)
            {
                // All flags are ignored. The delegate receives a new proxy together with the
                // unchanged location list.
                h(new CyCutDocLocProxy(), locs);
            }

            #endregion ICyDocLocHandler Members
        }
    }
}
