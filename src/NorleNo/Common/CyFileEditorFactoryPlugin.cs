/*
 * Adds text-based file editing to the host framework. In Init it registers one editor factory per
 * file format, the new-file list entries, the edit commands, a text editor toolbar and the
 * bookmark command handler. In PostPluginsLoadedInit it registers the external editor factory,
 * then the project item templates, block item templates and Text Editor options pages. Init must
 * run first, because PostPluginsLoadedInit reads m_framework, which only Init sets. The creation
 * methods share m_templatesDir, which the constructor sets, and join bare template names with it
 * before copying a template into the project and opening the result. Every file placed in an API
 * or customizer subfolder goes through one CreateNewFileInFolder routine: it finds or makes the
 * folder, chooses where the content comes from, adds the file to the folder and to source control,
 * and removes a folder it made itself if adding the file fails.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Reflection;
using System.IO;
using System.Diagnostics;

using NorleNo.Framework;
using NorleNo.JalneMex;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.ProjMgmt;
using NorleNo.Common.ProjMgmt.GUI;
using NorleNo.Common.ProjMgmt.Library;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.Properties;

using ActiproSoftware.UIStudio.Bar;

using System.Runtime.InteropServices;

namespace NorleNo.Common
{
	/////////////////////////////////////////////////////////////////////////
	/// <summary>
	/// <p>
	/// This plug-in adds support to create/edit files in the various text
	/// based formats.
	/// </p>
	/// <p>
	/// This plugin registers the file editor factories, file item templates,
	/// block item templates, options pages, and command handlers.
	/// </p>
	/// </summary>
	/////////////////////////////////////////////////////////////////////////
    [Guid("5B0F519B-01D3-4942-91EF-BE3C1E68A40D")]
	public class CyFileEditorFactoryPlugin : ICyPlugin, NorleNo.Framework.ICyCommandTarget
	{
        /// <summary>
        /// Holds the same value as the Guid attribute on the class. GetType().GUID in the
        /// constructor reads that attribute, so m_info.Guid, the key GetAppPlugin looks up and
        /// BreakpointContextMenuId all agree only while the attribute and this literal are changed
        /// together.
        /// </summary>
        private static readonly Guid m_guid = new Guid("5B0F519B-01D3-4942-91EF-BE3C1E68A40D");

		/////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// The common commands
		/// </summary>
		/////////////////////////////////////////////////////////////////////////
		private static BarCommandLink[] m_commonCommands;
		/// <summary>
		/// Editor mode names, filled only by Init as each factory is registered. The bookmark
		/// shortcut, toolbar visibility and IsValid all depend on this list, so a factory whose
		/// mode is never added here gets none of them.
		/// </summary>
		private List<string> m_modes; 

		/////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// Indicates what plugin this is
		/// </summary>
		/////////////////////////////////////////////////////////////////////////
		CyPluginInfo m_info;

		/////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// The doc framework
		/// </summary>
		/////////////////////////////////////////////////////////////////////////
		WellaTo m_framework;

		/////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// The location of the template files
		/// </summary>
		/////////////////////////////////////////////////////////////////////////
		string m_templatesDir;

        /////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Create the filter
        /// </summary>
        /// <param name="text"></param>
        /// <param name="extensions"></param>
        /// <returns></returns>
        /////////////////////////////////////////////////////////////////////////
        public static string CreateFilter(string text, params string[] extensions)
        {
            // Passes straight through to CyBasic.CreateFilter, with the extensions in the given
            // order. Init builds every open/save filter through it, for example the text filter
            // from ".txt" and ".".
            return CyBasic.CreateFilter(text, extensions);
        }

        /////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Template file names
        /// </summary>
        /////////////////////////////////////////////////////////////////////////
        private string m_templatesPartialDir = "templates/files";
        /// <summary>
        /// These are bare file names, not paths. Init joins some of them with m_templatesDir for
        /// the file list entries. The others are passed on as they are and joined later by
        /// CopyTemplateOpenFile, CreateNewItem or AddAndOpenDocFile, so a value containing a
        /// directory would be resolved under the templates folder.
        /// </summary>
        private string m_verilogBlockTemplate = "verilogBlockItem.v";
        private string m_customizerSrcFileTemplate = "customizerSrcFile.cs";
        private string m_customizerResxFileTemplate = "customizerResxFile.resx";
        private string m_apiCTemplate = "apiCBlockItem.c";
        private string m_apiHTemplate = "apiHBlockItem.h";
        private string m_apiGNUAsmTemplate = "apiGNUAsmBlockItem.asm";
        private string m_apiRVAsmTemplate = "apiRVAsmBlockItem.asm";
        private string m_api8051KeilAsmTemplate = "api8051KeilAsmBlockItem.a51";
        private string m_componentDebugTemplate = "componentDebug.xml";
        /// <summary>
        /// This is the fileTemplate that the documentation block item hands to AddAndOpenDocFile.
        /// That method keeps it only when the chosen extension is ".pdf" and otherwise replaces it
        /// with the chm or html dummy below.
        /// </summary>
        private string m_dummypdfFileTemplate = "dummyPdf.pdf";
        private string m_dummyhtmlFileTemplate = "dummyHtml.html";
        private string m_dummyxmlFileTemplate = "dummyXml.xml";
        private string m_dummychmFileTemplate = "dummyChm.chm";
        /// <summary>
        /// Template for the DMA capability block item. Its ".cydmacap" extension is also one of the
        /// four extensions the XML factory lists in Init.
        /// </summary>
        private string m_dmaCapabilityTemplate = "cydmacapability.cydmacap";


        /////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// Constructor
		/// </summary>
		/////////////////////////////////////////////////////////////////////////
		public CyFileEditorFactoryPlugin()
		{
			// GetType().GUID returns the value of the class's Guid attribute, so the plugin info
			// carries the same GUID as m_guid. The version is read from the assembly that contains
			// this type.
			m_info = new CyPluginInfo(typeof(CyFileEditorFactoryPlugin), GetType().GUID, CyPluginInfo.GetAssemblyVersion(Assembly.GetAssembly(GetType())),
                CyEditorResources.EditorFactoryPluginName, CyEditorResources.CompanyName, CyEditorResources.EditorFactoyPluginDescription);
			// The current app is used directly, so it must already exist when the plugin is
			// constructed.
			string installLocation = CyApp.GetCurrentApp().InstallLocation;
            // Path.Combine does not rewrite the forward slash in the partial path. An install
            // location of C:\Tool gives C:\Tool\templates/files, which the file APIs still accept.
            m_templatesDir = Path.Combine(installLocation, m_templatesPartialDir);
            // Starts empty here. Mode names are added in Init.
            m_modes = new List<string>();
		}

		/////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// Return the plugin information for this plug in and then fill in the
		/// rest as appropriate
		/// </summary>
		/////////////////////////////////////////////////////////////////////////
		public CyPluginInfo PluginInfo
		{
			get
			{
				return m_info;
			}
		}

		/////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// Create the editor factories and then register
		/// </summary>
		/// <param name="framework"></param>
		/////////////////////////////////////////////////////////////////////////
		public void Init(WellaTo framework)
        {
            CyApp app = CyApp.GetCurrentApp();
			// Trace.Assert only reports the failure. No early return follows, and app is used
			// again to build confLocation.
			Trace.Assert(app != null, "app == null");

			#region Register Framework Settings
			// ApplicationSettings must be a CyAutoAppSettings for this call. With any other type
			// the as-cast yields null before RegisterFwkSettings is reached.
			if (framework != null)
			{
				(framework.AutomationApp.ApplicationSettings as CyAutoAppSettings).RegisterFwkSettings(new CyAutoFwkSettings(framework));
			}
			#endregion

			// Every language definition file below is looked up in the "conf" folder of the
			// install location.
			string confLocation = Path.Combine(app.InstallLocation, "conf");

            // Must be set before the commands and factories below are created, since each of them
            // receives m_framework.
            m_framework = framework;

            // Stored in a static field and exposed by CommonCommandLinks, so all instances share
            // the array built by the most recent Init. Until Init has run, the property returns
            // null.
            m_commonCommands = new BarCommandLink[]
            {
                CyButtonCommand.Obtain(m_framework, CyCommandIDs.EditUndo, "&Undo").CreateCommandLink(),
                CyButtonCommand.Obtain(m_framework, CyCommandIDs.EditRedo, "&Redo").CreateCommandLink(),
                CyButtonCommand.Obtain(m_framework, CyCommandIDs.EditCut, "Cut").CreateCommandLink(true),
                CyButtonCommand.Obtain(m_framework, CyCommandIDs.EditCopy, "Copy").CreateCommandLink(),
                CyButtonCommand.Obtain(m_framework, CyCommandIDs.EditPaste, "Paste").CreateCommandLink(),
                CyButtonCommand.Obtain(m_framework, CyCommandIDs.EditDelete, "Delete").CreateCommandLink(),
                CyButtonCommand.Obtain(m_framework, CyCommandIDs.EditSelectAll, "Select All").CreateCommandLink(true)
            };
            // The returned commands are not kept and no links are made for them. These calls only
            // have Obtain create the commands for their IDs on the framework.
            CyButtonCommand.Obtain(m_framework, CyCommandIDs.EditGoTo, "Go To");
            CyButtonCommand.Obtain(m_framework, CyCommandIDs.EditAdvUnTabifySelection, "UnTabify-Selection");
            CyButtonCommand.Obtain(m_framework, CyCommandIDs.EditAdvTabifySelection, "Tabify-Selection");
            CyButtonCommand.Obtain(m_framework, CyCommandIDs.EditAdvMakeUpperCase, "Make Uppercase");
            CyButtonCommand.Obtain(m_framework, CyCommandIDs.EditAdvMakeLowerCase, "Make Lowercase");
            CyButtonCommand.Obtain(m_framework, CyCommandIDs.EditAdvViewWhiteSpace, "View White Space");
            CyButtonCommand.Obtain(m_framework, CyCommandIDs.EditAdvIncrementalSearch, "Incremental Search");
            CyButtonCommand.Obtain(m_framework, CyCommandIDs.EditOutToggleOutlining, "Toggle Outlining Expansion");
            CyButtonCommand.Obtain(m_framework, CyCommandIDs.EditOutToggleAllOutlining, "Toggle All Outlining");
            CyButtonCommand.Obtain(m_framework, CyCommandIDs.EditOutStopOutling, "Stop Outlining");
            CyButtonCommand.Obtain(m_framework, CyCommandIDs.EditOutStartOutlining, "Start Automatic Outlining");
            
            #region Editor Factories

           	// A single delegate is shared by every factory below, so find/replace for all formats
           	// resolves documents through FRDocCreator.
           	CyFileEditorFactory.FRDocCreator frCreator = new CyFileEditorFactory.FRDocCreator(FRDocCreator);

			#region Text File
            string filter = CyEditorResources.TextFileCaption;
			// Both the extension list and the filter include "." as well as ".txt". The false
			// passed last is the same for all factories except C source.
			CyFileEditorFactory textFileEditorFactory = new CyFileEditorFactory(frCreator, filter, new string[] {".txt", "."},
                CyEditorResources.TextEditorMode, m_framework, ".txt", CreateFilter(CyEditorResources.TextFilesFilterText, ".txt", "."), false);
            m_modes.Add(CyEditorResources.TextEditorMode);
            m_framework.RegisterEditorFactory(textFileEditorFactory);
            m_framework.DefaultEditor = textFileEditorFactory;

			// The text entry has no template path, unlike the C, header, assembly, XML, Verilog
			// and C# entries that follow.
			m_framework.RegisterFileListViewItem(
				new CyListViewItem(CyEditorResources.textIcon, CyEditorResources.TextFileCaption, CyEditorResources.TextFileNameTemplateWithoutExtension + ".",
                    CyEditorResources.textFileDescription));
			#endregion Text File

			#region CFile
            // The C source and header factories share this language definition and
            // CFileEditorMode, so the mode is added only once for the pair. The source factory
            // gets build type C_FILE and a final true. The header factory gets NONE and a final
            // false.
            string cConf = Path.Combine(confLocation, "cylanguagedef.C.xml");

			CyFileEditorFactory cFileEditorFactory =
				new CyFileEditorFactory(frCreator, CyEditorResources.CFileCaption, new string[] {".c"}, 
                    CyEditorResources.CFileEditorMode, m_framework, cConf, ".c",
                    CreateFilter(CyEditorResources.SourceFilesFilterText, ".c", ".h"), 
                    CyBuildTypeMgr.C_FILE, false, true);

            CyFileEditorFactory cHeaderFileEditorFactory = new CyFileEditorFactory(frCreator, CyEditorResources.HeaderFileCaption, new string[] { ".h" },
                CyEditorResources.CFileEditorMode, m_framework, cConf, ".h",
                CreateFilter(CyEditorResources.HeaderFileFlterText, ".h"),
                CyBuildTypeMgr.NONE, false, false);

            m_modes.Add(CyEditorResources.CFileEditorMode);
            m_framework.RegisterEditorFactory(cFileEditorFactory);
            m_framework.RegisterEditorFactory(cHeaderFileEditorFactory);

			m_framework.RegisterFileListViewItem(
				new CyListViewItem(CyEditorResources.cIcon, CyEditorResources.CFileCaption, CyEditorResources.SourceFileNameTemplateWithoutExtension + ".c", 
				Path.Combine(m_templatesDir, m_apiCTemplate), 
                CyEditorResources.cFileDescription));

			m_framework.RegisterFileListViewItem(
				new CyListViewItem(CyEditorResources.headerIcon, CyEditorResources.HeaderFileCaption, CyEditorResources.HeaderFileNameTemplateWithoutExtension + ".h", 
				Path.Combine(m_templatesDir, m_apiHTemplate),
                CyEditorResources.headerFileDescription));
			#endregion CFile

            #region ARM Assembly File
            // The GNU and RealView factories both claim ".s" and ".asm" and use the same Thumb2
            // definition. They differ only in caption, filter text and build type.
            string ARMLanguageConfFile = Path.Combine(confLocation, "cylanguagedef.Thumb2.xml");

            CyFileEditorFactory ARMAssemblyLangFileEditorFactory = new CyFileEditorFactory(frCreator, CyEditorResources.GnuArmAssemblyFileCaption, new string[] { ".s", ".asm" },
                CyEditorResources.AssemblyEditorMode, m_framework, ARMLanguageConfFile, ".s",
                CreateFilter(CyEditorResources.GnuArmAssemblyFileFilterText, ".s", ".asm"),
                CyBuildTypeMgr.GNU_ARM_ASM_FILE, false, false);

            // Each of the three assembly factories adds AssemblyEditorMode, so m_modes holds that
            // name three times. The shortcut and toolbar loops below therefore run for it three
            // times.
            m_modes.Add(CyEditorResources.AssemblyEditorMode);
            m_framework.RegisterEditorFactory(ARMAssemblyLangFileEditorFactory);

            m_framework.RegisterFileListViewItem(
              new CyListViewItem(CyEditorResources.asmIcon, CyEditorResources.GnuArmAssemblyFileCaption, CyEditorResources.GnuArmAssemblyFileNameTemplateWithoutExtension + ".s",
              Path.Combine(m_templatesDir, m_apiGNUAsmTemplate), 
              CyEditorResources.GnuArmAssemblyFileDescription));

            ARMLanguageConfFile = Path.Combine(confLocation, "cylanguagedef.Thumb2.xml");

            CyFileEditorFactory RVARMAsmLangFileEditorFactory = new CyFileEditorFactory(frCreator, CyEditorResources.RVArmAsmFileCaption, new string[] { ".s", ".asm" },
                CyEditorResources.AssemblyEditorMode, m_framework, ARMLanguageConfFile, ".s",
                CreateFilter(CyEditorResources.RVArmAsmFileFilterText, ".s", ".asm"),
                CyBuildTypeMgr.REALVIEW_ARM_ASM_FILE, false, false);

            m_modes.Add(CyEditorResources.AssemblyEditorMode);
            m_framework.RegisterEditorFactory(RVARMAsmLangFileEditorFactory);

            m_framework.RegisterFileListViewItem(
              new CyListViewItem(CyEditorResources.asmIcon, CyEditorResources.RVArmAsmFileCaption, CyEditorResources.RVArmAsmFileNameTemplateWithoutExtension + ".s",
              Path.Combine(m_templatesDir, m_apiRVAsmTemplate),
              CyEditorResources.RVArmAsmFileDescription));
            #endregion ARM Assembly File

            #region 8051 Assembly File
            // Registered with the single extension ".a51". Its filter text is built from both ".s"
            // and ".a51".
            string Keil8051LanguageConfFile = Path.Combine(confLocation, "cylanguagedef.8051.xml");

            CyFileEditorFactory a8051AssemblyLangFileEditorFactory = new CyFileEditorFactory(frCreator, CyEditorResources.KeilAssemblyFileCaption, new string[] { ".a51" },
                CyEditorResources.AssemblyEditorMode, m_framework, Keil8051LanguageConfFile, ".a51",
                CreateFilter(CyEditorResources.Keil8051AssemblyFileFilterText, ".s", ".a51"), 
                CyBuildTypeMgr.KEIL_8051_ASM_FILE, false, false);

            m_modes.Add(CyEditorResources.AssemblyEditorMode);
            m_framework.RegisterEditorFactory(a8051AssemblyLangFileEditorFactory);
            
            m_framework.RegisterFileListViewItem(
              new CyListViewItem(CyEditorResources.asmIcon, CyEditorResources.KeilAssemblyFileCaption, CyEditorResources.KeilAssemblyFileNameTemplateWithoutExtension + ".a51",
              Path.Combine(m_templatesDir, m_api8051KeilAsmTemplate), 
              CyEditorResources.KeilAssemblyFileDescription));
            #endregion 8051 Assembly File
            
            #region XML File
            string xmlConf = Path.Combine(confLocation, "ActiproSoftware.XML.xml");

			// One XML factory covers ".xml", ".resx", ".cycdx" and ".cydmacap", the same
			// extensions as the resx, component debug and DMA capability templates registered in
			// PostPluginsLoadedInit. The filter variable is reused from the text section.
			filter = CreateFilter(CyEditorResources.XmlFilterText, ".xml", ".resx", ".cycdx", ".cydmacap");
            CyFileEditorFactory xmlFileEditorFactory = new CyFileEditorFactory(frCreator, CyEditorResources.XmlFileCaption,
                new string[] { ".xml", ".resx", ".cycdx", ".cydmacap" },
                CyEditorResources.XmlEditorMode, m_framework, xmlConf, ".xml",
                 filter, CyBuildTypeMgr.NONE, false, false);
            m_modes.Add(CyEditorResources.XmlEditorMode);
            m_framework.RegisterEditorFactory(xmlFileEditorFactory);

			m_framework.RegisterFileListViewItem(
				new CyListViewItem(CyEditorResources.XmlIcon, CyEditorResources.XmlFileCaption, CyEditorResources.WebfileNameTemplateWithoutExtension + ".xml", 
				Path.Combine(m_templatesDir, m_dummyxmlFileTemplate),
                CyEditorResources.XmlFileDescription));
			#endregion XML File

			#region Html File
            string htmlConf = Path.Combine(confLocation, "ActiproSoftware.HTML.xml");

			// HTML gets a factory and a mode but no file list entry here, even though an HTML item
			// template is registered later.
			filter = CreateFilter(CyEditorResources.HtmlFilterText, ".html", ".htm");
            CyFileEditorFactory htmlFileEditorFactory = new CyFileEditorFactory(frCreator, CyEditorResources.HtmlFileCaption, 
                new string[] { ".html", ".htm" }, 
                CyEditorResources.HtmlEditorMode, m_framework, htmlConf, ".html",
                filter, CyBuildTypeMgr.NONE, false, false);
            m_modes.Add(CyEditorResources.HtmlEditorMode);
            m_framework.RegisterEditorFactory(htmlFileEditorFactory);
			#endregion Html File

            #region Verilog File
            string verilogConf = Path.Combine(confLocation, "cylanguagedef.Verilog.xml");
            
            // The Verilog file list entry uses the same verilogBlockItem.v template as the Verilog
            // block item registered in PostPluginsLoadedInit.
            CyFileEditorFactory verilogFileEditorFactory = new CyFileEditorFactory(frCreator, CyEditorResources.VerilogFileCaption,
                new string[] { ".v" },
                CyEditorResources.VerilogEditorMode, m_framework, 
                verilogConf,
                ".v",
                CreateFilter(CyEditorResources.VerilogFilterText, ".v"),
                CyBuildTypeMgr.NONE, false, false);
            m_modes.Add(CyEditorResources.VerilogEditorMode);
            m_framework.RegisterEditorFactory(verilogFileEditorFactory);

            m_framework.RegisterFileListViewItem(
				new CyListViewItem(CyEditorResources.verilog, CyEditorResources.VerilogFileCaption, CyEditorResources.VerilogNameTemplateWithoutFileExtension + ".v", 
				Path.Combine(m_templatesDir, m_verilogBlockTemplate),
                CyEditorResources.VerilogFileDescription));
            #endregion Verilog File

            #region Java File
            // Java, Perl and VB.NET each get a factory and a mode only. None of them has a file
            // list entry or an item template.
            string javaConf = Path.Combine(confLocation, "ActiproSoftware.Java.xml");

            CyFileEditorFactory javaFileEditorFactory = new CyFileEditorFactory(frCreator, CyEditorResources.JavaFileCaption,
                new string[] { ".java" },
                CyEditorResources.JavaEditorMode, m_framework,
                javaConf,
                ".java",
                CreateFilter(CyEditorResources.JavaFilterText, ".java"),
                CyBuildTypeMgr.NONE, false, false);
            m_modes.Add(CyEditorResources.JavaEditorMode);
            m_framework.RegisterEditorFactory(javaFileEditorFactory);
            #endregion

            #region CShar File

            string csharpConf = Path.Combine(confLocation, "ActiproSoftware.CSharp.xml");

            CyFileEditorFactory csharpFileEditorFactory = new CyFileEditorFactory(frCreator, CyEditorResources.CSharpFileCaption,
                new string[] { ".cs" },
                CyEditorResources.CSharpEditorMode, m_framework,
                csharpConf,
                ".cs",
                CreateFilter(CyEditorResources.CSharpFilterText, ".cs"),
                CyBuildTypeMgr.NONE, false, false);
            m_modes.Add(CyEditorResources.CSharpEditorMode);
            m_framework.RegisterEditorFactory(csharpFileEditorFactory);

            // The C# file list entry points at the customizer source template, as the C# item and
            // block templates do.
            m_framework.RegisterFileListViewItem(
				new CyListViewItem(CyEditorResources.CSharpIcon, CyEditorResources.CSharpFileCaption, CyEditorResources.CSharpNameTemplateWithoutExtension + ".cs",
                Path.Combine(m_templatesDir, m_customizerSrcFileTemplate), 
                CyEditorResources.CSharpFileDescription));
            #endregion CShar File

            #region Perl File
            string perlConf = Path.Combine(confLocation, "ActiproSoftware.Perl.xml");

            CyFileEditorFactory perlFileEditorFactory = new CyFileEditorFactory(frCreator, CyEditorResources.PerlFileCaption,
                new string[] { ".pl" },
                CyEditorResources.PerlEditorMode, m_framework, perlConf, ".pl",
                CreateFilter(CyEditorResources.PerlFilterText, ".pl"), CyBuildTypeMgr.NONE, false, false);
            m_modes.Add(CyEditorResources.PerlEditorMode);
            m_framework.RegisterEditorFactory(perlFileEditorFactory);
            #endregion Perl File

            #region Vb.Net File

            string vbConf = Path.Combine(confLocation, "ActiproSoftware.VBDotNet.xml");

            CyFileEditorFactory vbFileEditorFactory = new CyFileEditorFactory(frCreator, CyEditorResources.VbDotNetFileCaption, 
                new string[] { ".vb" }, 
                CyEditorResources.VbDotNetEditorMode, m_framework, 
                vbConf, ".vb",
                CreateFilter(CyEditorResources.VbDotNetFilterText, ".vb"),
                CyBuildTypeMgr.NONE, false, false);
            m_modes.Add(CyEditorResources.VbDotNetEditorMode);
            m_framework.RegisterEditorFactory(vbFileEditorFactory);
            #endregion Vb.Net File

			#region Report File
            string reportConf = Path.Combine(confLocation, "cylanguagedef.rpt.xml");

            // This is the only factory that passes true for the first of the two trailing flags.
            // Every other factory passes false there.
            CyFileEditorFactory textReportFileEditorFactory = new CyFileEditorFactory(frCreator, CyEditorResources.ReportFileCaption, new string[] { ".rpt" },
                CyEditorResources.ReportEditorMode, m_framework, 
                reportConf, ".rpt",
                CreateFilter(CyEditorResources.ReportFileFitlerText, ".rpt"), CyBuildTypeMgr.NONE, true, false);
            m_modes.Add(CyEditorResources.ReportEditorMode);
			m_framework.RegisterEditorFactory(textReportFileEditorFactory);
			#endregion Report File

			#endregion

			#region Add CommandIds
			// Both image strip IDs are built from the plugin's name and GUID. The bookmark command
			// is tied to the first strip, and the four indent and comment commands to the second,
			// with the numbers 0 to 3.
			CyUniqueID iconsId = new CyUniqueID(m_info.Name, m_info.Guid, "Images for commands");
			m_framework.ImageStrips.Add(iconsId, CyEditorResources.BookmarkImage);

            CyUniqueID textEditIconsId = new CyUniqueID(m_info.Name, m_info.Guid, "Images for Text Edit commands");
            m_framework.ImageStrips.Add(textEditIconsId, CyEditorResources.text_edit);

            CyButtonCommand toggleBookmark = CyButtonCommand.Obtain(m_framework, CyCommandIDs.EditToggleBookmarkId, "Toggle Bookmark", 0, iconsId);
            toggleBookmark.CanCustomizeCreate = false;

			CyButtonCommand increaseIndent = CyButtonCommand.Obtain(m_framework, CyCommandIDs.EditAdvIncreaseLineIndent, "Increaes Line Indent", 0, textEditIconsId);
			CyButtonCommand decreaseIndent = CyButtonCommand.Obtain(m_framework, CyCommandIDs.EditAdvDecreaseLineIndent, "Decrease Line Indent", 1, textEditIconsId);
			CyButtonCommand commentSelection = CyButtonCommand.Obtain(m_framework, CyCommandIDs.EditAdvCommentSelection, "Comment Selection", 2, textEditIconsId);
			CyButtonCommand uncommentSelection = CyButtonCommand.Obtain(m_framework, CyCommandIDs.EditAdvUncommentSelection, "Uncomment Selection", 3, textEditIconsId);
			
			// The same Control+K pair is added once for each entry in m_modes. A mode that appears
			// several times, such as the assembly mode, gets one shortcut object per appearance.
			foreach (string mode in m_modes)
				toggleBookmark.KeyboardShortcuts.Add(new BarKeyboardShortcut(mode, Keys.Control | Keys.K, Keys.Control | Keys.K));

			// The toolbar ID uses a literal class name string where the image strips use
			// m_info.Name, so renaming the plugin does not change this ID.
			CyDockableToolBar toolbar = new CyDockableToolBar(m_framework, new CyUniqueID("CyFileEditorFactoryPlugin", m_info.Guid, "Text Editor"));

			toolbar.CommandLinks.Add(increaseIndent.CreateCommandLink());
			toolbar.CommandLinks.Add(decreaseIndent.CreateCommandLink());
			toolbar.CommandLinks.Add(commentSelection.CreateCommandLink());
			toolbar.CommandLinks.Add(uncommentSelection.CreateCommandLink());
			toolbar.CommandLinks.Add(toggleBookmark.CreateCommandLink());
			// Copies the five links just added into DefaultCommandLinks, so the toolbar's default
			// set matches its starting set.
			toolbar.DefaultCommandLinks.AddRange(toolbar.CommandLinks.CloneToArray());
            foreach (string mode in m_modes)
            {
                // Requests the toolbar in every registered mode, which shows the indent, comment
                // and bookmark buttons in every editor this plugin added.
                m_framework.RequestVisible(mode, toolbar);
            }

			// Only the bookmark command gets a handler here. This object is passed as the target,
			// and its ICyCommandTarget members IsValid and Execute are defined at the end of the
			// class.
			m_framework.RegisterCommandHandler(CyCommandIDs.EditToggleBookmarkId, this, ToggleBookmarkClicked);
			#endregion
        }

		/////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// Register item templates, block item templates, and options pages
		/// </summary>
		/////////////////////////////////////////////////////////////////////////
		public void PostPluginsLoadedInit()
		{
			#region Register editor factory that should be last
      		// The external editor factory is created and registered here rather than in Init,
      		// after every factory that Init registered.
      		CyExtenalEditorFactory extenalEditorFactory = new CyExtenalEditorFactory(m_framework);
			m_framework.RegisterEditorFactory(extenalEditorFactory);
			#endregion

			// All templates and option pages depend on the project manager plugin. When it is
			// null, nothing below is registered, though the external editor factory above already
			// is.
			CyPrjMgr pMgt = CyPrjMgr.GetAppPlugin();
            if (pMgt != null)
            {
				//Item Templates
				pMgt.RegisterItemTemplate(new CyItemListViewItem(CyEditorResources.textIcon, CyEditorResources.TextFileCaption,
					CyEditorResources.TextFileNameTemplateWithoutExtension, ".txt", 
                    CyEditorResources.textFileDescription, CreateNewItem, true, CyParentType.SaveLoadFile, CyAutoPmTplType.Text));

				// The C item also calls CreateNewItem directly, so the file keeps whatever build
				// type GetBuildType gives for ".c". The header and assembly items below wrap
				// CreateNewItem in NewFileDelegateHelper, which sets a fixed build type
				// afterwards.
				pMgt.RegisterItemTemplate(new CyItemListViewItem(CyEditorResources.cIcon, CyEditorResources.CFileCaption, 
					CyEditorResources.CNameTemplateWithoutExtension, ".c", m_apiCTemplate, CyEditorResources.cFileDescription, 
					CreateNewItem, true, CyParentType.SaveLoadFile, CyAutoPmTplType.C_File));

				// The header item forces build type NONE after creation, whatever GetBuildType
				// returned for the name.
				pMgt.RegisterItemTemplate(new CyItemListViewItem(CyEditorResources.headerIcon, CyEditorResources.HeaderFileCaption, 
					CyEditorResources.HeaderFileNameTemplateWithoutExtension, ".h", m_apiHTemplate,
					CyEditorResources.headerFileDescription, NewFileDelegateHelper.GetNewItemDelegate(CreateNewItem, CyBuildTypeMgr.NONE), true, CyParentType.SaveLoadFile,
					CyAutoPmTplType.Header_File));

                // GNU and RealView items both produce ".s" files, so only the build type set
                // afterwards tells them apart. A new foo.s from this item ends up as
                // GNU_ARM_ASM_FILE, and the same name from the next item as REALVIEW_ARM_ASM_FILE.
                pMgt.RegisterItemTemplate(new CyItemListViewItem(CyEditorResources.asmIcon, CyEditorResources.GnuArmAssemblyFileCaption,
                    CyEditorResources.GnuArmAssemblyFileNameTemplateWithoutExtension, ".s", m_apiGNUAsmTemplate,
                    CyEditorResources.GnuArmAssemblyFileDescription, NewFileDelegateHelper.GetNewItemDelegate(CreateNewItem, CyBuildTypeMgr.GNU_ARM_ASM_FILE), true, CyParentType.SaveLoadFile,
                    CyAutoPmTplType.GNU_ARM_Assembler_File));

                pMgt.RegisterItemTemplate(new CyItemListViewItem(CyEditorResources.asmIcon, CyEditorResources.RVArmAsmFileCaption,
                    CyEditorResources.RVArmAsmFileNameTemplateWithoutExtension, ".s", m_apiRVAsmTemplate,
                    CyEditorResources.RVArmAsmFileDescription, NewFileDelegateHelper.GetNewItemDelegate(CreateNewItem, CyBuildTypeMgr.REALVIEW_ARM_ASM_FILE), true, CyParentType.SaveLoadFile, 
                    CyAutoPmTplType.RV_ARM_Assembler_File));

                pMgt.RegisterItemTemplate(new CyItemListViewItem(CyEditorResources.asmIcon, CyEditorResources.KeilAssemblyFileCaption,
                    CyEditorResources.KeilAssemblyFileNameTemplateWithoutExtension, ".a51", m_api8051KeilAsmTemplate,
                    CyEditorResources.KeilAssemblyFileDescription, NewFileDelegateHelper.GetNewItemDelegate(CreateNewItem, CyBuildTypeMgr.KEIL_8051_ASM_FILE), true, CyParentType.SaveLoadFile, 
                    CyAutoPmTplType.Keil_8051_File));

				// The XML, HTML, C# and resx items pass template names, which CreateNewItem joins
				// with m_templatesDir before copying.
				pMgt.RegisterItemTemplate(new CyItemListViewItem(CyEditorResources.XmlIcon, CyEditorResources.XmlFileCaption, 
					CyEditorResources.WebfileNameTemplateWithoutExtension, ".xml", m_dummyxmlFileTemplate, 
                    CyEditorResources.XmlFileDescription, CreateNewItem, true, CyParentType.SaveLoadFile, CyAutoPmTplType.Xml_File));
				
				pMgt.RegisterItemTemplate(new CyItemListViewItem(CyEditorResources.HtmlIcon, CyEditorResources.HtmlFileCaption, 
					CyEditorResources.WebfileNameTemplateWithoutExtension, ".html", m_dummyhtmlFileTemplate, 
                    CyEditorResources.HtmlFileDescription, CreateNewItem, true, CyParentType.SaveLoadFile, 
					CyAutoPmTplType.Html_File));

				pMgt.RegisterItemTemplate(new CyItemListViewItem(CyEditorResources.CSharpIcon, CyEditorResources.CSharpFileCaption, 
					CyEditorResources.CSharpNameTemplateWithoutExtension, ".cs", m_customizerSrcFileTemplate, 
                    CyEditorResources.CSharpFileDescription, CreateNewItem, true, CyParentType.SaveLoadFile, 
					CyAutoPmTplType.Customizer_File));

				pMgt.RegisterItemTemplate(new CyItemListViewItem(CyEditorResources.XmlIcon, CyEditorResources.ResxFileCaption, 
					CyEditorResources.ResxNameTemplateWithoutExtension, ".resx", m_customizerResxFileTemplate, 
                    CyEditorResources.ResxFileDescription, CreateNewItem, true, CyParentType.SaveLoadFile, 
                    CyAutoPmTplType.Resx_File));

                // Each block item pairs a create delegate with a copy-existing delegate. Verilog,
                // control, debug, DMA and exclude items use CreateNewFileAndOpenIt and
                // CopyExistingFile, which work on the given path itself. C#, resx and API items
                // use the folder-based creators, which move the file into a subfolder.
                pMgt.RegisterBlockItemTemplate(new CyBlockItemListViewItem(CyEditorResources.verilog, CyEditorResources.VerilogFileCaption, 
					new CyVector<string>() { CyEditorResources.VerilogNameTemplateWithoutFileExtension + ".v" }, 
					CyEditorResources.VerilogFileDescription, CyBlockItemGroups.HardwareDesign, CreateNewFileAndOpenIt, CopyExistingFile, false, false,
					m_verilogBlockTemplate, CyEditorResources.VerilogFileAlreadyExists, CyAutoPmTplType.LogicSupplementalFile));

                // C# and resx block items both use NewCustomizerFile, which is strict. A missing
                // file is always filled from the template, and the dialog offering an existing
                // file is never shown.
                pMgt.RegisterBlockItemTemplate(new CyBlockItemListViewItem(CyEditorResources.CSharpIcon, CyEditorResources.CSharpFileCaption, 
					new CyVector<string>() { CyEditorResources.CSharpNameTemplateWithoutExtension + ".cs" }, 
					CyEditorResources.CSharpFileDescription, CyBlockItemGroups.CustomizerCode, NewCustomizerFile, CopyExistingCustomizerFile, true,
                    true, m_customizerSrcFileTemplate, CyEditorResources.AlreadyExists, CyAutoPmTplType.Customizer_File));

                pMgt.RegisterBlockItemTemplate(new CyBlockItemListViewItem(CyEditorResources.XmlIcon, CyEditorResources.ResxFileCaption, 
					new CyVector<string>() { CyEditorResources.ResxNameTemplateWithoutExtension + ".resx" }, 
					CyEditorResources.ResxFileDescription, CyBlockItemGroups.CustomizerCode,  NewCustomizerFile, CopyExistingCustomizerFile, false, true, 
					m_customizerResxFileTemplate, CyEditorResources.AlreadyExists, CyAutoPmTplType.Resx_File));

                // The control item uses a constructor form with a bool in place of the template
                // name.
                pMgt.RegisterBlockItemTemplate(new CyBlockItemListViewItem(CyEditorResources.CtrIcon, CyEditorResources.ControlFileCaption, 
					new CyVector<string>() { CyEditorResources.VerilogNameTemplateWithoutFileExtension + ".ctl" }, 
					CyEditorResources.ControlFileDescription, CyBlockItemGroups.CustomizerCode, CreateNewFileAndOpenIt, CopyExistingFile, true, false, 
					false, CyEditorResources.ControlFileAlreadyExists, CyAutoPmTplType.Control_File));

				// Five names share one base name, so the doc item offers pdf, htm, html, xhtml and
				// chm forms. AddAndOpenDocFile then picks the real template from the chosen
				// extension. An empty string is passed where other items pass an already-exists
				// message.
				string fileName = CyEditorResources.DocNameTemplateWithoutExtension;
                pMgt.RegisterBlockItemTemplate(new CyBlockItemListViewItem(CyEditorResources.textIcon, CyEditorResources.DocFileCaption,
                    new CyVector<string>() { fileName + ".pdf", fileName + ".htm", 
                        fileName + ".html", fileName + ".xhtml", fileName + ".chm"},
                    CyEditorResources.DocFileDescription, CyBlockItemGroups.CustomizerCode, AddAndOpenDocFile, CopyAndAddDocFile, true, true, 
                    m_dummypdfFileTemplate, string.Empty, CyAutoPmTplType.Userdoc));

                // The C and header API items use NewApiFile, so the file keeps the build type from
                // GetBuildType. The three assembly items below use per-build-type delegates that
                // overwrite it.
                pMgt.RegisterBlockItemTemplate(new CyBlockItemListViewItem(CyEditorResources.cIcon, CyEditorResources.ApiCFileCaption, 
					new CyVector<string>() { CyEditorResources.CNameTemplateWithoutExtension + ".c" }, 
					CyEditorResources.ApiCFileDescription, CyBlockItemGroups.CCode, NewApiFile, CopyExistingAPIFile, false, true, m_apiCTemplate, 
                    CyEditorResources.AlreadyExists, CyAutoPmTplType.C_File));

                pMgt.RegisterBlockItemTemplate(new CyBlockItemListViewItem(CyEditorResources.headerIcon, CyEditorResources.ApiHeaderFileCaption, 
					new CyVector<string>() { CyEditorResources.HeaderFileNameTemplateWithoutExtension + ".h" }, 
					CyEditorResources.ApiHeaderFileDescription, CyBlockItemGroups.CCode, NewApiFile, CopyExistingAPIFile, false, true, m_apiHTemplate, 
                    CyEditorResources.AlreadyExists, CyAutoPmTplType.Header_File));

                // Each call to GetCreateNewAPIFileDelegateForBuildType returns a new delegate
                // bound to the given build type.
                pMgt.RegisterBlockItemTemplate(new CyBlockItemListViewItem(CyEditorResources.asmIcon, CyEditorResources.GnuArmAssemblyFileCaption, 
					new CyVector<string>() { CyEditorResources.GnuArmAssemblyFileNameTemplateWithoutExtension + ".s" },
					CyEditorResources.GnuArmAssemblyFileDescription, CyBlockItemGroups.CCode,
                    GetCreateNewAPIFileDelegateForBuildType(CyBuildTypeMgr.GNU_ARM_ASM_FILE), CopyExistingAPIFile, false, true, m_apiGNUAsmTemplate,
                    CyEditorResources.AlreadyExists, CyAutoPmTplType.GNU_ARM_Assembler_File));

                pMgt.RegisterBlockItemTemplate(new CyBlockItemListViewItem(CyEditorResources.asmIcon, CyEditorResources.RVArmAsmFileCaption,
                    new CyVector<string>() { CyEditorResources.RVArmAsmFileNameTemplateWithoutExtension + ".s" },
                    CyEditorResources.RVArmAsmFileDescription, CyBlockItemGroups.CCode,
                    GetCreateNewAPIFileDelegateForBuildType(CyBuildTypeMgr.REALVIEW_ARM_ASM_FILE), CopyExistingAPIFile, false, true, m_apiRVAsmTemplate,
                    CyEditorResources.AlreadyExists, CyAutoPmTplType.RV_ARM_Assembler_File));

                pMgt.RegisterBlockItemTemplate(new CyBlockItemListViewItem(CyEditorResources.asmIcon, CyEditorResources.KeilAssemblyFileCaption,
                    new CyVector<string>() { CyEditorResources.KeilAssemblyFileNameTemplateWithoutExtension + ".a51" },
                    CyEditorResources.KeilAssemblyFileDescription, CyBlockItemGroups.CCode,
                    GetCreateNewAPIFileDelegateForBuildType(CyBuildTypeMgr.KEIL_8051_ASM_FILE), CopyExistingAPIFile, false, true, m_api8051KeilAsmTemplate,
                    CyEditorResources.AlreadyExists, CyAutoPmTplType.Keil_8051_File));

                // The debug and DMA items use literal "untitled#" names instead of resource name
                // templates.
                pMgt.RegisterBlockItemTemplate(new CyBlockItemListViewItem(CyEditorResources.XmlIcon, CyEditorResources.XmlDebugFileCaption, 
					new CyVector<string>() { "untitled#.cycdx" }, 
					CyEditorResources.XmlDebugFileDescription, CyBlockItemGroups.CustomizerCode, CreateNewFileAndOpenIt, CopyExistingFile, false, false, 
                    m_componentDebugTemplate, CyEditorResources.AlreadyExists, CyAutoPmTplType.Xml_File));

                pMgt.RegisterBlockItemTemplate(new CyBlockItemListViewItem(CyEditorResources.XmlIcon, CyEditorResources.DMACapabilityCaption, 
					new CyVector<string>() { "untitled#.cydmacap" }, 
					CyEditorResources.DMACapabilityDescription, CyBlockItemGroups.CustomizerCode, CreateNewFileAndOpenIt, CopyExistingFile, false,
                    false, m_dmaCapabilityTemplate, CyEditorResources.AlreadyExists, CyAutoPmTplType.DMA_Capability_File));

                pMgt.RegisterBlockItemTemplate(new CyBlockItemListViewItem(CyEditorResources.ExcludeIcon, CyEditorResources.ExcludeFileCaption,
					new CyVector<string>() { ".exclude" }, CyEditorResources.ExcludeFileDescription, 
					CyBlockItemGroups.CustomizerCode, CreateNewFileAndOpenIt, CopyExistingFile, false, true,
                    false, true, CyEditorResources.AlreadyExists, CyAutoPmTplType.Advanced_File));

				// Every option page below shares the topic URL read from the documentation plugin.
				CyDocumentationPlugin docPlugin = CyDocumentationPlugin.GetAppPlugin();

				string topicURL = docPlugin.Topics.OptionsTextEditor;

				#region Register options pages
				// The parent node has only a title and a topic. Its two child pages each receive
				// their settings object from CyApp.AquireSettings for the matching settings type,
				// and only the parent is registered, carrying the children in Nodes.
				CyOptionsTreeNode tePage = new CyOptionsTreeNode("Text Editor", topicURL);

				// The General page edits CyFileEditorSettings.
				CyOptionsTreeNode tePage1 = new CyOptionsTreeNode("General", new CyFileEditorGeneralOptions(CyApp.AquireSettings<CyFileEditorSettings>()),
					topicURL);
                tePage.Nodes.Add(tePage1);

				// The Find/Replace page edits the framework's CyFindReplaceSettings, not a type
				// defined in this assembly.
				CyOptionsTreeNode tePage2 =
                    new CyOptionsTreeNode(CyEditorResources.FindReplace, new CyFindReplaceUserOptions(CyApp.AquireSettings<NorleNo.Framework.Properties.CyFindReplaceSettings>()), topicURL);
				tePage.Nodes.Add(tePage2);

				m_framework.RegisterOptionsPage(tePage);

                #endregion Register options pages
            }
        }

        /// <summary>
        /// Static field initializers run in textual order. m_guid is declared above, so it already
        /// holds its value here. Moving this declaration above m_guid would build the ID from
        /// m_guid's default value.
        /// </summary>
        public static readonly CyUniqueID BreakpointContextMenuId = new CyUniqueID(CyEditorResources.EditorFactoryPluginName, m_guid, "Breakpoint Context Menu");

        /////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Obtains the plugin instance of the current application.
        /// </summary>
        /////////////////////////////////////////////////////////////////////////
        public static CyFileEditorFactoryPlugin GetAppPlugin()
        {
            object obj;
            // Returns null when there is no current app, when nothing is stored under m_guid's
            // string form, or when the stored object is not this type, because the as-cast then
            // yields null.
            CyApp app = CyApp.GetCurrentApp();
            if (app != null)
            {
                if (app.DataRepository.TryGetValue(m_guid.ToString(), out obj))
                    return obj as CyFileEditorFactoryPlugin;
            }

            return null;
        }

        /////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Called when the program is closing
        /// </summary>
        /// <returns></returns>
        /////////////////////////////////////////////////////////////////////////
        public CyClosingResult Closing()
		{
			// Never holds up shutdown. There is nothing to save or ask about.
			return CyClosingResult.Ok;
		}

		/////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// Nothing should need to be closed
		/// </summary>
		/////////////////////////////////////////////////////////////////////////
		public void Closed()
		{
		}

		/////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// The common command links
		/// </summary>
		/////////////////////////////////////////////////////////////////////////
		public static BarCommandLink[] CommonCommandLinks
		{
			get
			{
				// Null until Init has run. After that it is the array from the latest Init, shared
				// by all instances.
				return m_commonCommands;
			}
		}

		/////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// Create the find replace doc
		/// </summary>
		/// <param name="path"></param>
		/// <returns></returns>
		/////////////////////////////////////////////////////////////////////////
		public ICyFindReplaceDoc FRDocCreator(string path)
		{
			// An open document that can be retrieved is used directly if it implements
			// ICyFindReplaceDoc; otherwise null is returned and no proxy is made. A path that is
			// not open, or whose document cannot be retrieved, gets a new CyFindReplaceTextProxy
			// for that path.
			if (m_framework.DocumentManager.IsOpen(path))
			{
                ICyDocument doc;
                if( m_framework.DocumentManager.TryGetDocument(path, out doc) )
                {
                    if (doc is ICyFindReplaceDoc)
                        return (ICyFindReplaceDoc)doc;
                    else
                        return null;
                }
			}

			return new CyFindReplaceTextProxy(path, m_framework);
		}

        /////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Copy a file
        /// </summary>
        /// <param name="sourceFileName"></param>
        /// <param name="destinationFileName"></param>
        /// <returns></returns>
        /////////////////////////////////////////////////////////////////////////
        private bool CopyFile(string sourceFileName, string destinationFileName)
        {
            // Copies first, then sets the destination's last write time to now, so the new file
            // does not keep the time the copy left on it. Both failures are reported through
            // edt.CannotCopyFile with the same source and destination.
            CyErr err = CyFile.Copy(sourceFileName, destinationFileName, true);
            if (err.IsNotOk)
            {
                edt.CannotCopyFile(CyApp.CurrentMsgMgr, sourceFileName, destinationFileName, err.Message);
                return false;
            }

            err = CyFile.SetLastWriteTime(destinationFileName, DateTime.Now);
            // If only this step fails, the copied file is left in place but false is still
            // returned.
            if (err.IsNotOK)
            {
                edt.CannotCopyFile(CyApp.CurrentMsgMgr, sourceFileName, destinationFileName, err.Message);
                return false;
            }
            return true;
        }

        /////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Copy and open the file
        /// </summary>
        /// <param name="canonicalName"></param>
        /// <param name="fileTemplate"></param>
        /// <param name="manager"></param>
        /// <returns></returns>
        /////////////////////////////////////////////////////////////////////////
        private bool CopyTemplateOpenFile(string canonicalName, string fileTemplate,
            ICyBlockManager manager)
        {
            // The template is a bare name and is resolved under m_templatesDir. A file that was
            // copied but cannot be opened stays on disk, and false is returned after the error is
            // reported.
            string sourceFile = Path.Combine(m_templatesDir, fileTemplate);
            if (!CopyFile(sourceFile, canonicalName))
                return false;

			CyErr err;
            if (!m_framework.DocumentManager.OpenFile(canonicalName, out err))
            {
                edt.CannotCopyTemplate(CyApp.CurrentMsgMgr, canonicalName, err.Message);
                return false;
            }

            return true;
        }

		/////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// Create a new file and then open it
		/// </summary>
		/// <param name="canonicalName"></param>
		/// <param name="fileTemplate"></param>
		/// <param name="manager"></param>
		/// <param name="container"></param>
		/// <returns></returns>
		/////////////////////////////////////////////////////////////////////////
		public bool CreateNewFileAndOpenIt(string canonicalName, string fileTemplate, ICyBlockManager manager, ICyFileContainer container)
		{
			CyErr err;
			// The container creates the file entry with the build type GetBuildType derives from
			// the name, and nothing else happens if that fails. With a null template the empty
			// file is opened and true is returned whatever the open reports. Otherwise the
			// template is copied over it and opened.
			container.CreateFile(canonicalName, m_framework.DocumentManager.GetBuildType(canonicalName), out err);
			if (err.IsNotOK)
				return false;
            if (fileTemplate == null)
            {
				m_framework.DocumentManager.OpenFile(canonicalName, out err);
                return true;
            }

            return CopyTemplateOpenFile(canonicalName, fileTemplate, manager);
		}

        private bool NewApiFile(string canonicalName, string fileTemplate, ICyBlockManager manager, ICyFileContainer container)
		{
		    // Strict mode: when the file does not exist yet, CreateNewFileInFolder always fills it
		    // from the template and never shows the dialog. The result is reduced to whether a
		    // file object came back.
		    CyPrjMgmtFile file = CreateNewFileInFolder(canonicalName, fileTemplate, manager, container, CyPrjMgr.ApiFolderName, true);
			return (file != null);
		}

        public CyBlockItemListViewItem.CreateNewDelegate GetCreateNewAPIFileDelegateForBuildType(CyBuildType buildType)
        {
            // The anonymous delegate captures buildType. After CreateNewFileInFolder succeeds, it
            // overwrites the file's BuildType, so a ".s" file in the API folder gets, for example,
            // REALVIEW_ARM_ASM_FILE instead of the type GetBuildType chose.
            CyBlockItemListViewItem.CreateNewDelegate newDelegate = delegate(string canonicalName, string fileTemplate, ICyBlockManager manager, ICyFileContainer container)
            {
		        CyPrjMgmtFile file = CreateNewFileInFolder(canonicalName, fileTemplate, manager, container, CyPrjMgr.ApiFolderName, true);
                if (file != null)
                {
                    file.BuildType = buildType;
                    return true;
                }

                return false;
            };

            return newDelegate;
        }

        private CyPrjMgmtFile CreateNewApiFile(string canonicalName, string fileTemplate, ICyBlockManager manager, ICyFileContainer container)
        {
            // Non-strict: when the file is missing, the user is shown the dialog and may copy in
            // an existing file instead of the template.
            return CreateNewFileInFolder(canonicalName, fileTemplate, manager, container, CyPrjMgr.ApiFolderName);
        }

		private bool NewCustomizerFile(string canonicalName, string fileTemplate, ICyBlockManager manager, ICyFileContainer container)
		{
            // Strict creation in the customizer folder, reduced to a success flag for the block
            // item delegate.
            CyPrjMgmtFile file = CreateNewCustomizerFile(canonicalName, fileTemplate, manager, container);
			return (file != null);
		}

        private CyPrjMgmtFile CreateNewCustomizerFile(string canonicalName, string fileTemplate, ICyBlockManager manager, ICyFileContainer container)
        {
            // Passing the customizer folder name also makes CreateNewFileInFolder create a
            // CyPrjMgmtCustomizerPhyFolder if the folder is not in the container yet.
            return CreateNewFileInFolder(canonicalName, fileTemplate, manager, container, CyPrjMgr.CustomizerFolderName, true);
        }

        private CyPrjMgmtFile CreateNewFileInFolder(string canonicalName, string fileTemplate, ICyBlockManager manager, ICyFileContainer container, string folderName)
        {
			// Defaults strictCreateNew to false, so a missing file triggers the dialog.
			return CreateNewFileInFolder(canonicalName, fileTemplate, manager, container, folderName, false);
        }

        private CyPrjMgmtFile CreateNewFileInFolder(string canonicalName, string fileTemplate, ICyBlockManager manager, ICyFileContainer container, string folderName, bool strictCreateNew)
        {
			// Defaults copyExisting to false, so fileTemplate is treated as a template name to
			// resolve under m_templatesDir.
			return CreateNewFileInFolder(canonicalName, fileTemplate, manager, container, folderName, strictCreateNew, false);
        }

        private CyPrjMgmtFile CreateNewFileInFolder(string canonicalName, string fileTemplate, ICyBlockManager manager, ICyFileContainer container, string folderName, bool strictCreateNew, bool copyExisting)
        {
            CyErr err;
            bool createdFolder = false;
            CyApp app = CyApp.GetCurrentApp();
            Trace.Assert(app != null, "CyApp == null");

            string folderPath = app.PathUtil.CreateCanonical(Path.Combine(Path.GetDirectoryName(canonicalName), folderName), app.InstallLocation, out err);
            CyPrjMgmtPhyFolder folder = null;
            CyPrjMgmtBaseContainer folderContainer = container as CyPrjMgmtBaseContainer;
            Trace.Assert(folderContainer != null, "container was not an ICyFolderContainer");
            // The container must be a CyPrjMgmtBaseContainer. The first physical folder whose
            // canonical name equals folderPath exactly, by string Equals, is reused.
            IEnumerable<CyPrjMgmtPhyFolder> folders = folderContainer.AllItems<CyPrjMgmtPhyFolder>();
            foreach (CyPrjMgmtPhyFolder f in folders)
            {
                if (f.CanonicalName.Equals(folderPath))
                {
                    folder = f;
                    break;
                }
            }

            // didn't find it
            if (folder == null)
            {
                // The folder is created on disk before it is added to the project. If creation
                // fails, the error is reported and null is returned with nothing added.
                err = CyDirectory.CreateDirectory(folderPath);
                if (err.IsNotOK)
                {
                    prj.CannotPerformDiskOperation(CyApp.GetCurrentApp().MessageManager, err.Message);
                    return null;
                }

                // Remembered so that, if adding the file fails below, the folder this call made
                // can be removed again.
                createdFolder = true;
                if (folderName == CyPrjMgr.CustomizerFolderName)
                {
                    // Only the customizer folder name gets the customizer folder type. Every other
                    // name, including the API folder, gets a plain physical folder.
                    folder = new CyPrjMgmtCustomizerPhyFolder(folderPath);
                }
                else
                {
                    folder = new CyPrjMgmtPhyFolder(folderPath);
                }
                // If the container refuses the folder, the directory just made is deleted again,
                // so disk and project stay in step.
                err = folderContainer.AddItem(folder, false, false);
                if (err.IsNotOk)
                {
                    CyDirectory.Delete(folderPath);
                    prj.CannotAdd(app.MessageManager, folderPath, err.Message);
                    return null;
                }
            }

            // The file keeps its name but moves into the folder. foo.c from the earlier example
            // becomes C:\P\blk\F\foo.c, again made canonical against the install location.
            string file = app.PathUtil.CreateCanonical(Path.Combine(folderPath, Path.GetFileName(canonicalName)), app.InstallLocation, out err);
            CyPrjMgmtFile newFile;
            // With copyExisting, fileTemplate is the user's own full path, copied as is without
            // joining it to m_templatesDir. The copied file is not opened.
            if (copyExisting)
            {
                err = CyFile.Copy(fileTemplate, file);
                if (err.IsNotOk)
                {
                    edt.CannotCopyFile(app.MessageManager, fileTemplate, file, err.Message);
                    return null;
                }
                newFile = new CyPrjMgmtFile(file, m_framework.DocumentManager.GetBuildType(file));
            }
            else if (!CyFile.Exists(file, out err))
            {
                // The file object is built before the dialog, whichever content source is then
                // chosen. Because !strictCreateNew is tested first, strict callers never reach
                // ShowDialog and go straight to the template branch.
                newFile = new CyPrjMgmtFile(file, m_framework.DocumentManager.GetBuildType(file));
                using (CyFileNotAvailableDialog dlg = new CyFileNotAvailableDialog(file))
                {
                    CyDocumentationPlugin docPlugin = CyDocumentationPlugin.GetAppPlugin();
                    // Help is attached only when both the app and the documentation plugin are
                    // present. The dialog still shows without it.
                    if (app != null && docPlugin != null)
                        dlg.HelpProvider = app.CreateHelpProvider(dlg, docPlugin.Topics.AddDocumentationFile);
                    if (!strictCreateNew && dlg.ShowDialog() == DialogResult.Yes)
                    {
                        // On Yes, the file picked in the dialog is copied to the target and then
                        // opened. A failure in either step returns null without adding the file.
                        if (CopyFile(dlg.OpenFileName, file))
                        {
                            if (!m_framework.DocumentManager.OpenFile(file, out err))
                            {
                                edt.CannotCopyFile(CyApp.CurrentMsgMgr, dlg.OpenFileName, file, err.Message);
                                return null;
                            }
                        }
                        else
                        {
                            return null;
                        }
                    }
                    else
                    {
                        // If the template copy or open fails, the file is not added to the folder.
                        if (!CopyTemplateOpenFile(file, fileTemplate, manager))
                            return null;
                    }
                }
            }
            else
            {
                // A file that already exists at the target is wrapped as it is: nothing is copied
                // and it is not opened.
                newFile = new CyPrjMgmtFile(file, m_framework.DocumentManager.GetBuildType(file));
            }

            // If the folder rejects the file, the error is reported. A folder made by this call is
            // deleted from disk and removed from the container, while a folder that was already
            // there is kept.
            err = folder.AddFile(newFile);
            if (err.IsNotOK)
            {
                prj.CannotAdd(app.MessageManager, file, err.Message);
                if (createdFolder)
                {
                    err = CyDirectory.Delete(folderPath);
                    folderContainer.RemoveItem(folder);
                }

                return null;
            }
            // The file is added to source control only after it is in the folder, using the file's
            // project canonical name.
            CyPrjMgr.AddItemToSCC(newFile.Project.CanonicalName, newFile.CanonicalName, true);

            return newFile;
        }

        /////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Create a new text item
        /// </summary>
        /// <param name="canonicalName"></param>
        /// <param name="fileTemplate"></param>
        /// <param name="file"></param>
        /// <param name="err"></param>
        /// <param name="canonicalNameFileCreated"></param>
        /// <returns></returns>
        /////////////////////////////////////////////////////////////////////////
        private bool CreateNewItem(string canonicalName, string fileTemplate, out CyPrjMgmtFile file, out CyErr err, out string canonicalNameFileCreated)
        {
			// The file object is created before anything is written, and it is handed back through
			// the out parameter on every path, including failures.
			CyDocumentManager docMgr = m_framework.DocumentManager;
			file = new CyPrjMgmtFile(canonicalName, docMgr.GetBuildType(canonicalName));
			ICyDocument doc;

			// A null or empty template creates a new document through the DocumentManager. It is
			// saved at once and shown, and the created name is read back from the loaded document.
			// If no document comes back or err is not OK, the created name is empty and false is
			// returned.
			if (string.IsNullOrEmpty(fileTemplate))
			{
				doc = docMgr.NewFile(file.Name, file.CanonicalName, out err);
				if (doc != null && err.IsOk)
				{
					((ICyLoadedFile)doc).Save();
					doc.ShowDoc(true);
					canonicalNameFileCreated = ((ICyLoadedFile)doc).CanonicalName;
					return true;
				}
				canonicalNameFileCreated = string.Empty;
				return false;
			}            

			// Otherwise the template under m_templatesDir is copied onto the target and the file
			// is opened. The created name is set even when opening fails, and the result is the
			// open's err.IsOk.
			string sourceFile = Path.Combine(m_templatesDir, fileTemplate);
			
			err = CyFile.Copy(sourceFile, file.CanonicalName, true);
			if (err.IsNotOk)
			{
				canonicalNameFileCreated = string.Empty;
				return false;
			}

			docMgr.OpenFile(file.CanonicalName, out err);

			canonicalNameFileCreated = file.CanonicalName;
			return err.IsOk;    
        }

        /////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Add and open a doc file.  Create it if it does not exists.
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="fileTemplate"></param>
        /// <param name="manager"></param>
        /// <param name="container"></param>
        /// <returns></returns>
        /////////////////////////////////////////////////////////////////////////
        public bool AddAndOpenDocFile(string fileName, string fileTemplate, ICyBlockManager manager, ICyFileContainer container)
        {
            return AddAndOpenDocFile(fileName, fileTemplate, manager, container, false);
        }

        public bool AddAndOpenDocFile(string fileName, string fileTemplate, ICyBlockManager manager, ICyFileContainer container, bool copyExisting)
        {
            string extn = Path.GetExtension(fileName);

            bool found = false;
            // The extension must equal one of the DOC type extensions under ==, which is a
            // case-sensitive comparison. Anything else reports an invalid extension and creates
            // nothing.
            foreach (string s in CyBlockRepTypeInfo.GetExtns(CyBlockRepTypeEnum.DOC))
            {
                if (extn == s)
                {
                    found = true;
                    break;
                }
            }
            if (!found)
            {
                edt.InvalidExtn(CyApp.CurrentMsgMgr);
                return false;
            }

            // When not copying a user file, the template follows the extension. ".pdf" keeps the
            // given template, ".chm" uses the chm dummy, and every other accepted extension falls
            // to the html dummy. For example, guide.xhtml is made from dummyHtml.html under
            // m_templatesDir.
            if (!copyExisting)
            {
                if (extn != ".pdf")
                {
                    switch (extn)
                    {
                        case ".chm":
                            fileTemplate = m_dummychmFileTemplate;
                            break;
                        case ".html":
                        case ".htm":
                        case ".xhtml":
                        default:
                            fileTemplate = m_dummyhtmlFileTemplate;
                            break;
                    }
                }
                fileTemplate = Path.Combine(m_templatesDir, fileTemplate);
            }

            CyErr err;
            // The container entry is created with build type NONE before the copy, and its err is
            // not read.
            container.CreateFile(fileName, CyBuildTypeMgr.NONE, out err);

            // A user file or a template is copied onto fileName, which also stamps the current
            // time.
            if (!CopyFile(fileTemplate, fileName))
                return false;

            // Doc files are added through AddOrReplaceFile with build type NONE. They are opened
            // in an external application via the shell, not through the DocumentManager, and they
            // are not added to source control here.
            CyPrjMgmtFile file = new CyPrjMgmtFile(fileName, CyBuildTypeMgr.NONE);
            container.AddOrReplaceFile(file);

            CyWinShell.OpenFileInExternalApp(fileName);
            
            return true;
        }

        public bool CopyExistingFile(string canonicalName, string userCanonicalName, ICyBlockManager manager, ICyFileContainer container)
        {
            // Copies the user's file onto the item's name with the two-argument Copy. Its type is
            // fixed to NONE rather than taken from the extension, and it is added to source
            // control after the container accepts it.
            CyErr err = CyFile.Copy(userCanonicalName, canonicalName);
            if (err.IsNotOk)
            {
                edt.CannotCopyFile(CyApp.CurrentMsgMgr, userCanonicalName, canonicalName, err.Message);
                return false;
            }
            CyPrjMgmtFile file = new CyPrjMgmtFile(canonicalName, CyBuildTypeMgr.NONE);
            err = container.AddOrReplaceFile(file);
            if (err.IsNotOK)
                return false;

            CyPrjMgr.AddItemToSCC(file.Project.CanonicalName, file.CanonicalName, true);

            return true;
        }

        private bool CopyExistingAPIFile(string itemCanonicalName, string userCanonicalName, ICyBlockManager manager, ICyFileContainer container)
        {
            // copyExisting is true, so userCanonicalName is used as the source path. The copy
            // lands in the API folder and is not opened.
            CyPrjMgmtFile file = CreateNewFileInFolder(itemCanonicalName, userCanonicalName, manager, container, CyPrjMgr.ApiFolderName, false, true);
            return (file != null);
        }

        private bool CopyExistingCustomizerFile(string itemCanonicalName, string userCanonicalName, ICyBlockManager manager, ICyFileContainer container)
        {
            // Same as the API copy but into the customizer folder. A customizer folder made by
            // this call gets the customizer folder type.
            CyPrjMgmtFile file = CreateNewFileInFolder(itemCanonicalName, userCanonicalName, manager, container, CyPrjMgr.CustomizerFolderName, false, true);
            return (file != null);
        }

        public bool CopyAndAddDocFile(string itemCanonicalName, string userCanonicalName, ICyBlockManager manager, ICyFileContainer container)
        {
            // With copyExisting true, the user's path is copied directly and the extension-based
            // template choice is skipped. The extension check still applies.
            return AddAndOpenDocFile(itemCanonicalName, userCanonicalName, manager, container, true);
        }

		#region New Bookmark
		private void ToggleBookmarkClicked(object sender, CyCommandClickedEventArgs e)
		{
			// Only documents that support margin indicators take part. For any other selection the
			// command does nothing.
			ICyMarginIndicatorDocument document = m_framework.SelectedDocument as ICyMarginIndicatorDocument;
			if (document != null)
			{
				// The bookmarks on the current line are copied into a list first, so removing them
				// below does not change the sequence being iterated, and their count can be
				// checked.
				List<CyBookmark> indicators = new List<CyBookmark>(document.GetIndicatorsAt<CyBookmark>(document.CurrentLine));
				//if, as is most common, no indicators were found, add one
				if (indicators.Count == 0)
				{
					m_framework.DocumentManager.AddIndicator(document, new CyBookmark(document.CurrentLine));
				}
				else
				{
					// Removes every bookmark on the line, so a line holding several bookmarks is
					// cleared in one toggle.
					foreach (ICyMarginIndicator item in indicators)
					{
						m_framework.DocumentManager.RemoveIndicator(item);
					}
				}
			}
		}
		#endregion
        public void Execute(EventHandler<CyCommandClickedEventArgs> handler, object sender, CyCommandClickedEventArgs e)
        {
            // Runs the handler at once on the calling thread, with the same sender and arguments.
            handler.Invoke(sender, e);
        }

        public bool IsValid(CyCommandID commandId)
        {
            // Enabled only for the bookmark command, and only when a document is selected whose
            // mode is one this plugin registered in m_modes.
            return commandId == CyCommandIDs.EditToggleBookmarkId && m_framework.SelectedDocument != null && m_modes.Contains( m_framework.SelectedDocument.Mode);
        }

        //Helper class for the anonymous delegates and lambdas
        private class NewFileDelegateHelper
        {
            public static CyItemListViewItem.NewItem GetNewItemDelegate(CyItemListViewItem.NewItem templateDelegate, CyBuildType buildType)
            {
                // Each call builds a new helper holding its own delegate and build type, and
                // returns a NewItem bound to that helper's CreateNewFile.
                return new CyItemListViewItem.NewItem(new NewFileDelegateHelper(templateDelegate, buildType).CreateNewFile);
            }

            private NewFileDelegateHelper(CyItemListViewItem.NewItem templateDelegate, CyBuildType buildType)
            {
                m_templateDelegate = templateDelegate;
                m_buildType = buildType;
            }

            private CyItemListViewItem.NewItem m_templateDelegate;
            private CyBuildType m_buildType;

            private bool CreateNewFile(string canonicalName, string fileTemplate, out CyPrjMgmtFile file, out CyErr err, out string canonicalNameFileCreated)
            {
                // Runs the wrapped creator first. The success of the call is judged by err alone,
                // not by the wrapped delegate's bool result.
                m_templateDelegate(canonicalName, fileTemplate, out file, out err, out canonicalNameFileCreated);

                if (!err.IsOk)
                    return false;

                // Overwrites the build type that the wrapped creator derived from the file name
                // with the one bound to this helper.
                file.BuildType = m_buildType;

                return true;
            }
        }
    }
}
