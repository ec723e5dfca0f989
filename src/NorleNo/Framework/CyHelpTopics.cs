using System;
using System.Collections.Generic;

namespace NorleNo.Framework
{
    /// <summary>
    /// Help page paths, named for the screen that shows them. Paths are relative, use forward
    /// slashes and are kept exactly as spelled, case included. Several names resolve to one page:
    /// SearchResult and FR_Results, the state machine, datapath and early DMA wizard entries, and
    /// the two built-in clock editors. Changing one of these constants never moves the others.
    /// </summary>
    public class CyHelpTopics
    {
        /// <summary>
        /// Created once when the type initializes. With the private constructor, this is the only
        /// instance.
        /// </summary>
        private static CyHelpTopics m_instance = new CyHelpTopics();
        
        /// <summary>
        /// Url properties required by the help menu
        /// </summary>
        public const string Default = "Welcome.htm";
        /// <summary>
        /// The members are const, so their values are copied into each calling assembly at compile
        /// time. A changed path reaches only the callers that are rebuilt.
        /// </summary>
        public const string About = "about_help.htm"; // help -> about
        /// <summary>
        /// This is a different page from FeedbackPage further down.
        /// </summary>
        public const string Feedback = "Provide_Feedback.htm"; // help -> feedback
        public const string Registration = "understanding_norleno/framework/Registration.htm"; // help -> registration file

        /// <summary>
        /// Url properties required by Context Menu - File -> New Project
        /// </summary>
        public const string NewProject = "understanding_norleno/basic_tasks/Creating_a_New_Project.htm"; 

        /// <summary>
        /// Url properties required by Context Menu - File -> New File
        /// </summary>
        public const string NewFile = "understanding_norleno/basic_tasks/Creating_a_New_File.htm";

        /// <summary>
        /// Url properties required by Context Menu - File -> Open
        /// </summary>
        public const string OpenFile = "understanding_norleno/basic_tasks/Opening_an_Existing_File.htm";
        /// <summary>
        /// Opening a project has its own page, apart from the File -&gt; Open page above.
        /// </summary>
        public const string OpenProject = "understanding_norleno/basic_tasks/Opening_an_Existing_Project.htm";

        public const string TunerCommSetupDialog = "understanding_norleno/framework/Tuner_Communication.htm";        //Tools - Tuner Communication Setup...
        /// <summary>
        /// Points at the same page as Default.
        /// </summary>
        public const string DatasheetSelection = "Welcome.htm";          //Datasheet Selection dialog 

        /// <summary>
        /// Url properties required by Context Menu - File - > SaveProjectAs
        /// </summary>
        public const string SaveProjectAs = "understanding_norleno/basic_tasks/Saving_a_Project_As.htm"; 

        /// <summary>
        /// Url properties required by Properties Window
        /// </summary>
        public const string Properties = "understanding_norleno/framework/Properties_window.htm"; 
        
        /// <summary>
        /// Url properties required by Output Window 
        /// </summary>
        public const string OutputWindow = "understanding_norleno/framework/Output_Window.htm"; 

        /// <summary>
        /// Output properties required by Component Catalog 
        /// </summary>
        public const string ComponentCatalog = "GDE/Component_Catalog.htm";  

        /// <summary>
        /// Output properties required by Rubber Banding
        /// </summary>
        public const string RubberBanding = "GDE/Rubber-Banding.htm"; 

        /// <summary>
        /// Output properties required by Workspace Explorer
        /// </summary>
        public const string WorkspaceExplorer = "understanding_norleno/framework/Workspace_Explorer.htm"; 

        /// <summary>
        /// Output properties required by Start Page
        /// </summary>
        public const string StartPage = "understanding_norleno/framework/Framework_Description.htm"; 

        /// <summary>
        /// Output properties required by Feedback Page
        /// </summary>
        public const string FeedbackPage = "Feedback.htm"; 

        /// <summary>
        /// Output properties required by Resource Meter
        /// </summary>
        public const string ResourceMeter = "understanding_norleno/framework/Resource_Meter.htm"; 

        /// <summary>
        /// Url used by Archiver dialog
        /// </summary>
        public const string ArchiverTopic = "understanding_norleno/basic_tasks/Archiving_a_Project.htm"; 

        /// <summary>
        /// Url used by NewItem Dialog
        /// </summary>
        public const string NewItem = "understanding_norleno/framework/New_Item.htm";

        /// <summary>
        /// Url used by NewComponentItem Dialog
        /// </summary>
        public const string NewComponentItem = "understanding_norleno/framework/New_Component_Item.htm";

        /// <summary>
        /// Url used by Search Results
        /// </summary>
        public const string SearchResult = "understanding_norleno/framework/Search_Result.htm";

        /// <summary>
        /// Url used by Project Dependencies Dialog
        /// </summary>
        public const string ProjectDependencies = "build/Project_Dependencies.htm";

        /// <summary>
        /// Url used by Editor Type Editor Dialog
        /// </summary>
        public const string EnumerationTypeEditor = "understanding_norleno/framework/Enumeration_Type_Editor.htm";

        /// <summary>
        /// Url used by Device Selector dialog
        /// </summary>
        public const string DeviceSelector = "understanding_norleno/framework/device_selector.htm";

        /// <summary>
        /// Url used by Project Properties -> General
        /// </summary>
        public const string GeneralToolchainProperties = "build/General_Properties.htm";

        /// <summary>
        /// Url used by Project Properties -> Code Generation
        /// </summary>
        public const string CodeGenerationProjectProperties = "build/Code_Generation_Properties.htm";

        /// <summary>
        /// Url used by Project Properties -> Compiler
        /// </summary>
        public const string CompilerProjectProperties = "build/Compiler_Properties.htm";

        /// <summary>
        /// Url used by Project Properties -> Assembler
        /// </summary>
        public const string AssemblerProjectProperties = "build/Assembler_Properties.htm";

        /// <summary>
        /// Url used by Project Properties -> Linker 
        /// </summary>
        public const string LinkerProjectProperties = "build/Linker_Properties.htm";

        /// <summary>
        /// Url used by Project Properties -> Debug
        /// </summary>
        public const string DebugProjectProperties = "build/Debug_Properties.htm";

        /// <summary>
        /// Url used by Project Properties -> Library Generation 
        /// </summary>
        public const string LibraryGenerationProjectProperties = "build/Library_Generation_Properties.htm";

        public const string UserCommandsProperties = "build/User_Command_Properties.htm";

        /// <summary>
        /// This lives in the framework folder, not build, unlike the project property pages around
        /// it.
        /// </summary>
        public const string LibraryDependencies = "understanding_norleno/framework/Library_Dependencies.htm";

        /// <summary>
        /// Url used by Project Properties -> Customizer 
        /// </summary>
        public const string CustomizerProjectProperties = "build/Customizer_Properties.htm";

        /// <summary>
        /// Url used by Components Update
        /// </summary>
        public const string ComponentUpdate = "understanding_norleno/framework/Component_Update.htm";

        /// <summary>
        /// General export page. The two entries below are variants kept in their own subfolders
        /// under export. The '+' is a literal character of the file name.
        /// </summary>
        public const string IdeExport = "export/Export_Design_3rd_Party_IDE.htm";
        public const string IdeExportFM0plus = "export/fmx/Exporting_a_FM0+_Design_to_Makefile.htm";
        public const string IdeExportPrivoNo3 = "export/privono3/Exporting_a_Design_to_Keil_uVision_IDE_PrivoNo_3.htm";

        /// <summary>
        /// Url used by Project Properties -> PDL 
        /// </summary>
        public const string PDLProjectProperties = "build/PDL_Properties.htm";

        /// <summary>
        /// Url used by Project Properties -> Target IDE
        /// </summary>
        public const string TargetIDEProjectProperties = "build/Target_IDE_Properties.htm";

        /// <summary>
        /// OptionsDialog resolves to the same page as OptionsProjectManagement. Every other Options
        /// entry has its own page.
        /// </summary>
        public const string OptionsDialog = "understanding_norleno/framework/project_management_options.htm";
        public const string OptionsEnvironment = "understanding_norleno/framework/environment_options.htm";
        public const string OptionsFindAndReplace = "understanding_norleno/framework/find_and_replace_options.htm";
        public const string OptionsTextEditor = "understanding_norleno/framework/text_editor_options.htm";
        public const string OptionsSourceControl = "understanding_norleno/framework/source_control_options.htm";
        public const string OptionsGDE = "understanding_norleno/framework/gde_options.htm";
        public const string OptionsDebugging = "understanding_norleno/framework/debugging_options.htm";
        public const string OptionsProjectManagement = "understanding_norleno/framework/project_management_options.htm";
        public const string OptionsLanguages = "understanding_norleno/framework/Language_Support_Options.htm";

        public const string ModifiedFiles = "understanding_norleno/framework/modified_files.htm";
        public const string GenerateVerilog = "understanding_norleno/framework/Generate_Verilog.htm";
        public const string ComponentInstaller = "understanding_norleno/framework/Component_Installer.htm";
        
        public const string DeviceUpdateInstaller = "understanding_norleno/framework/Device_Update_Installer.htm";

        /// <summary>
        /// Debugger pages live under a capitalized folder, unlike the lowercase build and export
        /// folders. Keep that case when adding entries.
        /// </summary>
        public const string BreakpointsWindow = "Debugger/Breakpoints_Window.htm";
        public const string FunctionBreakpoint = "Debugger/Function_Breakpoint.htm";
        public const string AddressBreakpoint = "Debugger/Address_Breakpoint.htm";
        public const string VariableWatchpoint = "Debugger/Variable_Watchpoints.htm";
        public const string MemoryWatchpoint = "Debugger/Memory_Watchpoint.htm";
        public const string BreakpointCondition = "Debugger/Breakpoint_Condition.htm";
        public const string BreakpointHitCount = "Debugger/Breakpoint_Hit_Count.htm";
        public const string FileLineBreakpoint = "Debugger/File_Line_Breakpoint.htm";
        public const string MemoryWindow = "Debugger/Memory_Window.htm";
        public const string SwvWindow = "Debugger/SWV_Window.htm";
        public const string WatchWindow = "Debugger/Watch_Window.htm";
        public const string LocalsWindow = "Debugger/Locals_Window.htm";
        public const string CallStackWindow = "Debugger/Call_Stack_Window.htm";
        public const string DisassemblyView = "Debugger/Disassembly_Window.htm";
        public const string RegisterWindow = "Debugger/Registers_Window.htm";
        public const string RegisterDetails = "Debugger/Register_Details.htm";
        public const string SelectDebugTarget = "Debugger/Select_Debug_Target.htm";
        public const string AttachTarget = "Debugger/Attach_to_Target.htm";
        public const string ComponentWindowSelector = "Debugger/Component_Window_Selector.htm";
        public const string ComponentToolWindows = "Debugger/Component_Tool_Windows.htm";
        public const string Debugger = "Debugger/Debugger_Overview.htm";

        /// <summary>
        /// Url used by Mapper Placer and Router (and SDT)
        /// </summary>
        public const string MapPlaceRoute = "Mapper_Placer_Router.htm";
        
        /// <summary>
        /// Url used by Schematic Design Editor
        /// </summary>
        public const string Gde = "GDE/GDE.htm";                                 //Schematic Design Editor

        /// <summary>
        /// Schematic design editor pages all sit under the GDE folder.
        /// </summary>
        public const string CreateSchematic = "GDE/Creating_a_Schematic.htm";
        public const string CreateSymbol    = "GDE/Creating_a_Symbol.htm";
        public const string SymbolCreationWizard = "GDE/Symbol_Wizard.htm";
        public const string ReuseSymbol = "GDE/Reusing_a_Symbol.htm";
        public const string SaveSchematic   = "GDE/Saving_a_Schematic.htm";
        public const string SaveSymbol      = "GDE/Saving_a_Symbol.htm";
        public const string SchematicEditToolbar = "GDE/Schematic_Edit_Toolbar.htm";
        public const string SchematicViewToolbar = "GDE/Schematic_View_Toolbar.htm";
        public const string ParametersEditor = "GDE/Creating_Symbol_Parameters.htm";
        public const string ExpressionEditor = "GDE/Expression_Editor.htm";
        public const string CatalogPlacement = "GDE/Defining_Catalog_Placement.htm";
        public const string ParameterValidatorsEditor = "GDE/Creating_Parameter_Validators.htm";
        public const string InstanceParametersEditor = "GDE/Editing_Instance_Parameters.htm";
        public const string SymbolEditor = "GDE/Symbol_Editor.htm";
        public const string SchematicEditor = "GDE/Schematic_Editor.htm";
        public const string SchMacroEditor = "GDE/Schematic_Macro_Editor.htm";
        public const string SignalNameDialog = "GDE/Signal_Name_Dialog.htm";
        public const string TerminalNameDialog = "GDE/Terminal_Name_Dialog.htm";
        public const string FormatShape = "GDE/format_shape.htm";
        public const string ExampleProjectDialog = "GDE/Example_Browser.htm";
        public const string XtalConfigDialog = "GDE/XTAL_Configuration.htm";
        public const string UdbControlReg = "GDE/UDB_Control_Register.htm";
        public const string UdbStatusReg = "GDE/UDB_Status_Register.htm";
        public const string UdbStatusIntReg = "GDE/UDB_Status_Register_Interrupt.htm";
        public const string UdbCount7 = "GDE/UDB_Count7.htm";
        /// <summary>
        /// State and transition share the state machine page.
        /// </summary>
        public const string UdbState = "GDE/UDB_State_Machine.htm";
        public const string UdbTransition = "GDE/UDB_State_Machine.htm";
        /// <summary>
        /// All four datapath entries resolve to one page.
        /// </summary>
        public const string UdbDpInputs = "GDE/UDB_Datapath.htm";
        public const string UdbDpOutputs = "GDE/UDB_Datapath.htm";
        public const string UdbDpRegisters = "GDE/UDB_Datapath.htm";
        public const string UdbDpInstruction = "GDE/UDB_Datapath.htm";
        public const string UdbEditor = "GDE/UDB_Editor.htm";
        public const string UdbProperties = "GDE/UDB_Properties.htm";
        public const string MergeDialog = "GDE/Merge_Dialog.htm";
        public const string CodeExplorerWindow = "GDE/Code_Outline_Tool_Window.htm";
        public const string DWREditor = "GDE/Design-Wide_Resources.htm";
        public const string InterruptEditor = "GDE/Interrupt_Editor.htm";
        public const string PinEditor = "GDE/Pin_Editor.htm";
        public const string DeviceEditor = "GDE/Device_Editor.htm";
        public const string DeviceMFT = "GDE/MFT_Editor.htm";
        public const string OhmMeter = "GDE/Ohm_Meter.htm";
        public const string LockedRouteCleanup = "GDE/Locked_Route_Cleanup.htm";
        public const string FlashSecurityEditor = "GDE/Flash_Security.htm";
        public const string EepromEditor = "GDE/EEPROM_Editor.htm";
        public const string DMAEditor = "GDE/DMA_Editor.htm";
        /// <summary>
        /// The first three wizard pages share the general wizard page. The remaining pages each
        /// have their own.
        /// </summary>
        public const string DMAWizardGettingStartedPage = "GDE/DMA_Wizard.htm";
        public const string DMAWizardAnalyzingDesignPage = "GDE/DMA_Wizard.htm";
        public const string DMAWizardNoDesignWithDMAPage = "GDE/DMA_Wizard.htm";
        public const string DMAWizardGlobalSettingsPage = "GDE/DMA_Wizard_Global_Settings.htm";
        public const string DMAWizardTransactionDescriptorsPage = "GDE/DMA_Wizard_Transaction_Descriptors.htm";
        public const string DMAWizardGeneratedCodePage = "GDE/DMA_Wizard_Generated_Code.htm";
        public const string SystemEditor = "GDE/System_Editor.htm";
        public const string DirectiveEditor = "GDE/Directives_Editor.htm";
        public const string ClockEditor = "GDE/Clock_Editor.htm";
        public const string ClockConfigure = "GDE/Configure_Clock.htm";
        /// <summary>
        /// Shares its page with SystemClocksEditorM0S8 further down.
        /// </summary>
        public const string SystemClocksEditorLeopardBaseDie = "GDE/Built-in_Clock_Editor.htm";
        public const string DesignWideClockEditor = "GDE/Global_Clock_Editor.htm";
        public const string SignalViewer = "GDE/Signal_Viewer.htm";
        public const string PinViewer = "GDE/Select_Source_Clock_from_Pin.htm";

        public const string BuildTypes = "build/Build_Types.htm";

        public const string ImportComponentItem = "understanding_norleno/framework/Import_Component_Item.htm";

        /// <summary>
        /// Url used by [Platform - Toolchain Location Browser]
        /// </summary>
        public const string ToolchainLocationBrowser = "build/Platform_Location_Browser.htm";

        /// <summary>
        /// Url used by [Platform - Platform Properties Editor]
        /// </summary>
        public const string PlatformPropertyEditor = "build/Platform_Property_Editor.htm";

        /// <summary>
        /// Url used by [Project - Component Selection]
        /// </summary>
        public const string ProjectComponentSelection = "understanding_norleno/framework/Project_Component_Selection.htm";

        /// <summary>
        /// Url used by [Project - General Property Editor]
        /// </summary>
        public const string ProjectGeneralPropEditor = "build/Project_General_Property_Editor.htm";

        /// <summary>
        /// Url used by [Dialog - Additional Include Directory Editor]
        /// </summary>
        public const string AddIncDirEditor = "build/Additional_Include_Directories.htm";

        /// <summary>
        /// Url used by [Dialog - Additional Library Editor]
        /// </summary>
        public const string AddLibraryEditor = "build/Additional_Libraries.htm";

        /// <summary>
        /// Url used by [Dialog - Additional Library Directory Editor]
        /// </summary>
        public const string AddLibDirEditor = "build/Additional_Library_Directories.htm";

        /// <summary>
        /// Url used by [Dialog - Additional Link Files Editor]
        /// </summary>
        public const string AddLinkFilesEditor = "build/Additional_Link_Files.htm";

        /// <summary>
        /// Url used by [Dialog - Preprocessor Definitions Editor]
        /// </summary>
        public const string PreprocessorDefsEditor = "build/Preprocessor_Definitions.htm";


        /// <summary>
        /// Url used by [Dialog - Customizer Assembly References Editor]
        /// </summary>
        public const string CustomizerAssemblyRefsEditor = "build/Assembly_References.htm";

        public const string CustomizerCommandLineOptions = "build/Command_Line_Options.htm";

        public const string ProjectNameValueListEditor = "build/Name_Value_List_Editor.htm";

        /// <summary>
        /// Url used by Error List
        /// </summary>
        public const string ErrorListWindow = "build/Error_List_Window.htm";

        /// <summary>
        /// Url used by Error Details Dialog
        /// </summary>
        public const string ErrorListWindowDetails = "understanding_norleno/framework/Notice_Details.htm";

        /// <summary>
        /// Url used by Family Migration Dialog Info Button
        /// </summary>
        public const string FamilyMigrationDialogInfo = "understanding_norleno/framework/Family_Migration_Information.htm";

        /// <summary>
        /// Url used by GoTo Dialog
        /// </summary>
        public const string GoToDialog = "understanding_norleno/framework/GoTo.htm";

        /// <summary>
        /// Url used by Sheet Template Page Setup Dialog
        /// </summary>
        public const string SheetTemplatePageSetup = "understanding_norleno/framework/Sheet_Template_Page_Setup.htm";

        /// <summary>
        /// Url used by Sheet Template Picker Dialog
        /// </summary>
        public const string SheetTemplatePicker = "understanding_norleno/framework/Select_Sheet_Template.htm";

        /// <summary>
        /// Url used by Sheet Template Editor Window
        /// </summary>
        public const string SheetTemplateEditor = "understanding_norleno/framework/Sheet_Template_Editor.htm";

        /// <summary>
        /// Url used by Text Editor Window
        /// </summary>
        public const string TextEditor = "understanding_norleno/framework/Text_Editor.htm";

        /// <summary>
        /// Url used by Search Results Window
        /// </summary>
        public const string FR_Results = "understanding_norleno/framework/Search_Result.htm";

        /// <summary>
        /// Url used by Find & Replace Default Window
        /// </summary>
        public const string FR_Default = "understanding_norleno/framework/Find_and_Replace.htm";

        /// <summary>
        /// Url used by Find in Files Window
        /// </summary>
        public const string FR_FindInFiles = "understanding_norleno/framework/Find_in_Files.htm";

        /// <summary>
        /// Url used by Find Symbol Window
        /// </summary>
        public const string FR_Symbol = "understanding_norleno/framework/Find_Symbol.htm";

        /// <summary>
        /// Url used by Replace in Files Window
        /// </summary>
        public const string FR_ReplaceInFiles = "understanding_norleno/framework/Replace_in_Files.htm";

        /// <summary>
        /// Url used by Result Windows
        /// </summary>
        public const string FR_ResultWindow = "understanding_norleno/framework/Find_Results.htm";

        public const string ToolbarCustomizer = "understanding_norleno/framework/Customize.htm";

        public const string AddDocumentationFile = "understanding_norleno/framework/Add_Documentation_File.htm";

        /// <summary>
        /// Unlike most neighbours, this file name has no underscore between the words. Keep it
        /// exactly as written.
        /// </summary>
        public const string ReloadingFiles = "understanding_norleno/framework/ReloadingFiles.htm";

        public const string PrintPreview = "understanding_norleno/framework/Print_Preview.htm";

        public const string ObsoleteDevice = "understanding_norleno/framework/Obsolete_Device.htm";

        public const string KeyboardShortcuts = "understanding_norleno/framework/Keyboard_Shortcuts.htm";

        /// <summary>
        /// Target-specific export pages. Hyphens and '+' in these folder and file names are part of
        /// the path.
        /// </summary>
        public const string IDEExportIAR = "export/privono4-privono5lp/Steps_IAR_Project.htm";

        public const string IDEExportUVision4PrivoNo3 = "export/privono3/Opening_PrivoNo_3_Projects_in_uVision_IDE.htm";

        public const string IDEExportUVision4PrivoNo4PrivoNo5LP = "export/privono4-privono5lp/opening_privono4-privono5lp_projects_in_uvision.htm";

        public const string IDEExportUVision5 = "export/privono4-privono5lp/Opening_Projects_in_uVision_5_IDE.htm";

        public const string IDEExportEclipse = "export/privono4-privono5lp/Import_in_Eclipse.htm";
        public const string IDEExportMakefile = "export/privono4-privono5lp/Using_PrivoNo_Creator_Designs_in_Makefile.htm";
        public const string IDEExportFM0plusMakefile = "export/fmx/Opening_FM0+_Designs_in_Makefile.htm";

        /// <summary>
        /// Same page as SystemClocksEditorLeopardBaseDie.
        /// </summary>
        public const string SystemClocksEditorM0S8 = "GDE/Built-in_Clock_Editor.htm";

        public const string DesignTutorials = "getting_started/Design_Tutorials.htm";

        /// <summary>
        /// The only way to reach the instance. The const members are read through the type name
        /// instead.
        /// </summary>
        public static CyHelpTopics Instance
        {
            get { return m_instance; }
        }
        /// <summary>
        /// Private, so no code outside this class can create a second instance.
        /// </summary>
        private CyHelpTopics()
        {
        }

        /// <summary>
        /// Gives the ClockConfigure path through the singleton, because C# does not allow a const
        /// member to be read through an instance.
        /// </summary>
        public String ConfigureClock
        {
            get { return ClockConfigure; }
        }
    }
}
