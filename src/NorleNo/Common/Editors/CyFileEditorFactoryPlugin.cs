/*
 * Registers editor factories for many file types with the host framework. It also sets up their
 * edit commands, keyboard shortcuts, toolbar, new-file templates, font and color settings, the
 * options page, and per-extension semantic-parsing support. The host calls it in stages: the
 * constructor fixes the template directory, Init registers commands and one factory per language,
 * and PostPluginsLoadedInit adds project-manager templates, parsing supporters and settings.
 * Template callbacks copy files from the templates directory into a project and roll back any Api
 * or customizer folder they created. GetProjectResolver caches resolvers in a per-instance temp
 * directory, which Closed prunes, deletes and disposes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Resources;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

using ActiproSoftware.UIStudio;
using ActiproSoftware.UIStudio.Bar;
using ActiproSoftware.UIStudio.Dock;
using ActiproSoftware.UIStudio.TabStrip;
using Microsoft.Win32;
using ActiproSoftware.ComponentModel;
using ActiproSoftware.SyntaxEditor;
using ActiproSoftware.SyntaxEditor.Addons.DotNet.Dom;
using ActiproSoftware.SyntaxEditor.Addons.Dynamic;

using NorleNo.Framework;
using NorleNo.Common.Editors.Properties;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt;
using NorleNo.Framework.FontColor;
using NorleNo.JalneMex;
using NorleNo.Common.ProjMgmt.Model;
using CyBuildType = NorleNo.Common.ProjMgmt.Model.CyBuildType;
using NorleNo.Common.ProjMgmt.Library;
using NorleNo.Framework.FindReplace;
using NorleNo.Common.ProjMgmt.Common;

namespace NorleNo.Common.Editors
{
    /// <summary>
    /// Registers an editor to create and edit text and markup files using Actipro SyntaxEditor.
    /// Each instance is initialized with a different file type. For example,
    /// html and text can each get an instance, then each with its
    /// own syntax language from SE.
    /// </summary>
    [Guid("5B0F519B-01D3-4942-91EF-BE3C1E68A40D")]
    public class CyFileEditorFactoryPlugin : NorleNo.Framework.ICyPlugin, NorleNo.Framework.ICyCommandTarget
    {
        #region Constructors

        /// <summary>
        /// Builds the plugin's identity from its own type and reads the current app's install
        /// location. A current app must therefore exist before the plugin is constructed.
        /// </summary>
        public CyFileEditorFactoryPlugin()
        {
            // The GUID comes from this type's Guid attribute, so it equals the m_guid constant
            // declared further down.
            m_info = new NorleNo.Framework.CyPluginInfo(
                typeof(CyFileEditorFactoryPlugin),
                this.GetType().GUID,
                NorleNo.Framework.CyPluginInfo.GetAssemblyVersion(Assembly.GetAssembly(this.GetType())),
                CyEditorResources.EditorFactoryPluginName,
                CyEditorResources.CompanyName,
                CyEditorResources.EditorFactoyPluginDescription);
            string installLocation = CyApp.GetCurrentApp().InstallLocation;
            // Every template constant below is a bare file name joined to this directory when
            // used. For example, API_C_TEMPLATE resolves to
            // <install>/templates/files/apiCBlockItem.c.
            m_templatesDir = Path.Combine(installLocation, "templates", "files");
            // Init fills this with one entry per factory it registers. Factories that share a mode
            // add it again, so entries can repeat.
            m_modes = new List<string>();
        }
        #endregion
        #region ICyPlugin Members

        public NorleNo.Framework.CyPluginInfo PluginInfo
        {
            get { return m_info; }
        }

        // ***************************************************************************

        public void Init(WellaTo framework)
        {
            // Registers everything that does not depend on other plugins: the edit commands, one
            // editor factory per language with its new-file list item, image strips, navigation
            // commands with per-mode shortcuts, the text-editor toolbar, and the bookmark handler.
            // Each factory adds its mode to m_modes before the shortcut and toolbar loops at the
            // end run over that list, so a factory added after those loops would get neither.
            CyApp app = CyApp.GetCurrentApp();
            // Trace.Assert reports a failed check but does not throw by itself. The app is used
            // again just below to build the conf path.
            Trace.Assert(app != null, "app == null");
            // Registers framework-level automation settings with the application's settings
            // object.
            if (framework != null)
            {
                (framework.AutomationApp.ApplicationSettings as CyAutoAppSettings).RegisterFwkSettings(
                    new CyAutoFwkSettings(framework));
            }
            // Language definition XML files are looked up in the conf folder under the install
            // location.
            string resourceRepo = Path.Combine(app.InstallLocation, "conf");

            // Stored before the commands are obtained, because every Obtain call below takes
            // m_framework.
            m_framework = framework;

            #region Register all possible menu item commands

            // Obtains the standard edit commands by command ID. In the captions, & marks the
            // mnemonic letter, so &Undo underlines the U.
            CyButtonCommand undoCommand =
                CyButtonCommand.Obtain(
                m_framework,
                CyCommandIDs.EditUndo,
                "&Undo");
            CyButtonCommand redoCommand =
                CyButtonCommand.Obtain(
                m_framework,
                CyCommandIDs.EditRedo,
                "&Redo");

            CyButtonCommand cutCommand =
                CyButtonCommand.Obtain(
                m_framework,
                CyCommandIDs.EditCut,
                "Cut");
            CyButtonCommand copyCommand =
                CyButtonCommand.Obtain(
                m_framework,
                CyCommandIDs.EditCopy,
                "Copy");
            CyButtonCommand pasteCommand =
                CyButtonCommand.Obtain(
                m_framework,
                CyCommandIDs.EditPaste,
                "Paste");
            CyButtonCommand deleteCommand =
                CyButtonCommand.Obtain(
                m_framework,
                CyCommandIDs.EditDelete,
                "Delete");
            CyButtonCommand selectAllCommand =
                CyButtonCommand.Obtain(
                m_framework,
                CyCommandIDs.EditSelectAll,
                "Select All");

            // Go To, the tabify and case commands, view white space and incremental search are
            // obtained here under their IDs and captions. Their local variables are not used again
            // in this method.
            CyButtonCommand gotoCommand =
                CyButtonCommand.Obtain(
                m_framework,
                CyCommandIDs.EditGoTo,
                "Go To");
            CyButtonCommand untabifyCommand =
                CyButtonCommand.Obtain(
                m_framework,
                CyCommandIDs.EditAdvUnTabifySelection,
                "U&nTabify-Selection");
            CyButtonCommand tabifyCommand =
                CyButtonCommand.Obtain(
                m_framework,
                CyCommandIDs.EditAdvTabifySelection,
                "&Tabify-Selection");
            CyButtonCommand upperCaseCommand =
                CyButtonCommand.Obtain(
                m_framework,
                CyCommandIDs.EditAdvMakeUpperCase,
                "Make &Uppercase");
            CyButtonCommand lowerCaseCommand =
                CyButtonCommand.Obtain(
                m_framework,
                CyCommandIDs.EditAdvMakeLowerCase,
                "Make &Lowercase");
            CyButtonCommand viewWhitespaceCommand =
                CyButtonCommand.Obtain(
                m_framework,
                CyCommandIDs.EditAdvViewWhiteSpace,
                "View &White Space");
            CyButtonCommand incrementalSearchCommand =
                CyButtonCommand.Obtain(
                m_framework,
                CyCommandIDs.EditAdvIncrementalSearch,
                "&Incremental Search");

            // The outlining commands are obtained the same way. Like the group above, they get no
            // links, images or shortcuts in this method.
            CyButtonCommand toggleOutlineCommand =
                CyButtonCommand.Obtain(
                m_framework,
                CyCommandIDs.EditOutToggleOutlining,
                "T&oggle Outlining Expansion");
            CyButtonCommand toggleAllOutlineCommand =
                CyButtonCommand.Obtain(
                m_framework,
                CyCommandIDs.EditOutToggleAllOutlining,
                "Toggle &All Outlining");
            CyButtonCommand stopOutlineCommand =
                CyButtonCommand.Obtain(
                m_framework,
                CyCommandIDs.EditOutStopOutling,
                "&Stop Outlining");
            CyButtonCommand autoOutlineCommand =
                CyButtonCommand.Obtain(
                m_framework,
                CyCommandIDs.EditOutStartOutlining,
                "S&tart Automatic Outlining");

            #endregion

            #region Define common command links

            // Define the classic text editor command links
            m_commonCommands =
                new BarCommandLink[]{
                    undoCommand.CreateCommandLink(),
                    redoCommand.CreateCommandLink(),
                    cutCommand.CreateCommandLink(true),
                    copyCommand.CreateCommandLink(),
                    pasteCommand.CreateCommandLink(),
                    deleteCommand.CreateCommandLink(),
                    selectAllCommand.CreateCommandLink(true),
                };

            #endregion

            // Locals for each language: a definition-file path under conf and the factory built
            // from it. Of the seven common links assigned to m_commonCommands above, only Cut and
            // Select All pass true to CreateCommandLink; CommonCommandLinks exposes the array.
            CyFileEditorFactory factory;
            string languagePath;
            // cfactory and cheaderFactory share one language definition file and one editor mode.
            CyFileEditorFactory cfactory, cheaderFactory;
            string asmLanguagePath;
            CyFileEditorFactory asmfactory;
            string armAsmLanguagePath;
            CyFileEditorFactory armAsmfactory;
            string klAsmLanguagePath;
            CyFileEditorFactory klasmfactory;
            string xmlLanguagePath;
            CyFileEditorFactory xmlfactory;
            string htmlLanguagePath;
            CyFileEditorFactory htmlfactory;
            string verilogLanguagePath;
            CyFileEditorFactory verilogfactory;
            string javaLanguagePath;
            CyFileEditorFactory javafactory;
            string csharpLanguagePath;
            CyFileEditorFactory csharpfactory;
            string perlLanguagePath;
            CyFileEditorFactory perlfactory;
            string vbNetLanguagePath;
            CyFileEditorFactory vbNetfactory;
            string reportLanguagePath;
            CyFileEditorFactory reportfactory;

            // IDs of the image strips added after the factories are registered. Commands refer to
            // an image by strip ID plus an index within the strip.
            CyUniqueID breakpointImages;
            CyUniqueID textEditImages;

            // These commands carry images or keyboard shortcuts. They are obtained only after the
            // image strips they refer to have been added.
            CyButtonCommand gotoDeclarationCommand, gotoDefinitionCommand,
                            toggleBookmarkCommand, increaseLineIndentCommand, decreaseLineIndentCommand,
                            commentSelectionCommand, uncommentSelectionCommand, goBackCommand, goForwardCommand,
                            findAllReferencesCommand;

            // **************************************
            CyDockableToolBar toolbar;

            // ***** Text Editor ***
            factory = new CyFileEditorFactory(
                CyEditorResources.TextFileCaption, /*used as editor caption, used as name of ListView group */
                new string[] { ".txt", "." }, /* for existing files */
                CyEditorResources.TextEditorMode,
                framework,
                ".txt",
                CreateFilter(CyEditorResources.TextFilesFilterText, ".txt", "."), // used in the file-open dialog
                false);
            // The plain text factory is built without a language path, unlike every later factory.
            // Its existing-file extensions are .txt and a lone dot.
            m_modes.Add(CyEditorResources.TextEditorMode);

            framework.RegisterEditorFactory(factory);
            // Registered first, and made the framework's DefaultEditor.
            framework.DefaultEditor = factory;

            // listview item for new text file option
            framework.RegisterFileListViewItem(
                new CyListViewItem(
                    CyEditorResources.textIcon,
                    CyEditorResources.TextFileCaption,
                    CyEditorResources.TextFileNameTemplateWithoutExtension + ".",
                    CyEditorResources.textFileDescription
                    )
                );

            // ***** C Editor ***
            languagePath = Path.Combine(resourceRepo, "cylanguagedef.C.xml");


            // C source factory: it handles .c, gives new files the SOURCE_C build type, and its
            // file-open filter covers both .c and .h. Its last flag is true, which no other
            // factory here passes.
            cfactory = new CyCFileEditorFactory(
                CyEditorResources.CFileCaption, // used as editor caption, used as name of ListView group 
                new string[] { ".c" }, /* used to see existing files */
                CyEditorResources.CFileEditorMode,
                m_framework,
                languagePath,
                ".c",
                CreateFilter(CyEditorResources.SourceFilesFilterText, ".c", ".h"), // used in the file-open dialog
                CyBuildType.SOURCE_C,
                false,
                true
            );

            // Header factory: it shares the C factory's definition file and mode but handles only
            // .h and uses the HEADER build type.
            cheaderFactory = new CyCFileEditorFactory(
                CyEditorResources.HeaderFileCaption, // used as editor caption, used as name of ListView group 
                new string[] { ".h"  }, /* used to see existing files */
                CyEditorResources.CFileEditorMode,
                m_framework,
                languagePath,
                ".h",
                CreateFilter(CyEditorResources.HeaderFileFlterText, ".h"), // used in the file-open dialog
                CyBuildType.HEADER,
                false,
                false
            );

            // One entry covers both C factories, since they share CFileEditorMode.
            m_modes.Add(CyEditorResources.CFileEditorMode);

            framework.RegisterEditorFactory(cfactory);
            framework.RegisterEditorFactory(cheaderFactory);

            // listview item for new file option
            framework.RegisterFileListViewItem(
                new CyListViewItem(
                    CyEditorResources.cIcon,
                    CyEditorResources.CFileCaption,
                    CyEditorResources.SourceFileNameTemplateWithoutExtension + ".c",
                    Path.Combine(m_templatesDir, API_C_TEMPLATE),
                    CyEditorResources.cFileDescription
                    )
                );

            // Like the C item above, the header list item points at its API template in the
            // templates directory.
            framework.RegisterFileListViewItem(
                new CyListViewItem(
                    CyEditorResources.headerIcon,
                    CyEditorResources.HeaderFileCaption,
                    CyEditorResources.HeaderFileNameTemplateWithoutExtension + ".h",
                    Path.Combine(m_templatesDir, API_H_TEMPLATE),
                    CyEditorResources.headerFileDescription
                    )
                );


            // ***** ASM Editor ***
            asmLanguagePath = Path.Combine(resourceRepo, "cylanguagedef.Thumb2.xml");

            // GNU ARM assembly factory. It and the MDK factory below both list .s and .asm and
            // load the same Thumb2 definition. They differ in caption, filter text and build type:
            // SOURCE_ASM_ARM_GCC here, SOURCE_ASM_ARM_MDK there.
            asmfactory = new CyFileEditorFactory(
                CyEditorResources.GnuArmAssemblyFileCaption, // used as editor caption, used as name of ListView group 
                new string[] { ".s", ".asm" }, /* used to see existing files */
                CyEditorResources.AssemblyEditorMode,
                m_framework,
                asmLanguagePath,
                ".s",
                CreateFilter(CyEditorResources.GnuArmAssemblyFileFilterText, ".s", ".asm"), // used in the file-open dialog
                CyBuildType.SOURCE_ASM_ARM_GCC,
                false,
                false
            );

            // AssemblyEditorMode is added here and again for the MDK and 8051 factories, so
            // m_modes holds it three times.
            m_modes.Add(CyEditorResources.AssemblyEditorMode);

            framework.RegisterEditorFactory(asmfactory);
            framework.RegisterFileListViewItem(
                new CyListViewItem(
                    CyEditorResources.asmIcon,
                    CyEditorResources.GnuArmAssemblyFileCaption,
                    CyEditorResources.GnuArmAssemblyFileNameTemplateWithoutExtension + ".s",
                    Path.Combine(m_templatesDir, API_GNU_ASM_TEMPLATE),
                    CyEditorResources.GnuArmAssemblyFileDescription
                    )
                );

            // ***** ASM Editor ***
            armAsmLanguagePath = Path.Combine(resourceRepo, "cylanguagedef.Thumb2.xml");

            // MDK ARM factory: same extensions, definition file and mode as the GNU one, with
            // build type SOURCE_ASM_ARM_MDK.
            armAsmfactory = new CyFileEditorFactory(
                CyEditorResources.MDKArmAsmFileCaption, // used as editor caption, used as name of ListView group 
                new string[] { ".s", ".asm" }, /* used to see existing files */
                CyEditorResources.AssemblyEditorMode,
                m_framework,
                armAsmLanguagePath,
                ".s",
                CreateFilter(CyEditorResources.MDKArmAsmFileFilterText, ".s", ".asm"), // used in the file-open dialog
                CyBuildType.SOURCE_ASM_ARM_MDK,
                false,
                false
            );

            m_modes.Add(CyEditorResources.AssemblyEditorMode);

            framework.RegisterEditorFactory(armAsmfactory);
            // The MDK list item uses the RV assembly template, but its default file name still
            // ends in .s.
            framework.RegisterFileListViewItem(
                new CyListViewItem(
                    CyEditorResources.asmIcon,
                    CyEditorResources.MDKArmAsmFileCaption,
                    CyEditorResources.MDKArmAsmFileNameTemplateWithoutExtension + ".s",
                    Path.Combine(m_templatesDir, API_RV_ASM_TEMPLATE),
                    CyEditorResources.MDKArmAsmFileDescription
                    )
                );


            // ***** 8051 ASM Editor ***
            klAsmLanguagePath = Path.Combine(resourceRepo, "cylanguagedef.8051.xml");

            // 8051 assembly factory: existing files are matched by .a51, while its file-open
            // filter lists both .s and .a51.
            klasmfactory = new CyFileEditorFactory(
                CyEditorResources.KeilAssemblyFileCaption, // used as editor caption, used as name of ListView group 
                new string[] { ".a51" }, /* used to see existing files */
                CyEditorResources.AssemblyEditorMode,
                m_framework,
                klAsmLanguagePath,
                ".a51",
                CreateFilter(CyEditorResources.Keil8051AssemblyFileFilterText, ".s", ".a51"), // used in the file-open dialog
                CyBuildType.SOURCE_ASM_8051_PK51,
                false,
                false
            );

            m_modes.Add(CyEditorResources.AssemblyEditorMode);

            framework.RegisterEditorFactory(klasmfactory);
            framework.RegisterFileListViewItem(
                new CyListViewItem(
                    CyEditorResources.asmIcon,
                    CyEditorResources.KeilAssemblyFileCaption,
                    CyEditorResources.KeilAssemblyFileNameTemplateWithoutExtension + ".a51",
                    Path.Combine(m_templatesDir, API_8051_KEIL_ASM_TEMPLATE),
                    CyEditorResources.KeilAssemblyFileDescription
                    )
                );

            // ***** XML Editor ***
            xmlLanguagePath = Path.Combine(resourceRepo, "ActiproSoftware.XML.xml");

            // The XML factory also handles .resx, .cycdx and .cydmacap. The last two are the
            // extensions of the component debug and DMA capability templates registered in
            // PostPluginsLoadedInit.
            xmlfactory = new CyFileEditorFactory(
                CyEditorResources.XmlFileCaption, // used as editor caption, used as name of ListView group 
                new string[] { ".xml", ".resx", ".cycdx", ".cydmacap" }, /* used to see existing files */
                CyEditorResources.XmlEditorMode,
                m_framework,
                xmlLanguagePath,
                ".xml",
                CreateFilter(CyEditorResources.XmlFilterText, ".xml", ".resx", ".cycdx", ".cydmacap"), // used in the file-open dialog
                CyBuildType.NONE,
                false,
                false
            );

            m_modes.Add(CyEditorResources.XmlEditorMode);

            framework.RegisterEditorFactory(xmlfactory);
            framework.RegisterFileListViewItem(
                new CyListViewItem(
                    CyEditorResources.XmlIcon,
                    CyEditorResources.XmlFileCaption,
                    CyEditorResources.WebfileNameTemplateWithoutExtension + ".xml",
                    Path.Combine(m_templatesDir, XML_FILE_TEMPLATE),
                    CyEditorResources.XmlFileDescription
                    )
                );

            // ***** HTML Editor ***
            htmlLanguagePath = Path.Combine(resourceRepo, "ActiproSoftware.HTML.xml");

            // The HTML factory gets no new-file list item in this method. PostPluginsLoadedInit
            // does register an HTML project item template.
            htmlfactory = new CyFileEditorFactory(
                CyEditorResources.HtmlFileCaption, // used as editor caption, used as name of ListView group 
                new string[] { ".html", ".htm", ".xhtml" }, /* used to see existing files */
                CyEditorResources.HtmlEditorMode,
                m_framework,
                htmlLanguagePath,
                ".html",
                CreateFilter(CyEditorResources.HtmlFilterText, ".html", ".htm", ".xhtml"), // used in the file-open dialog
                CyBuildType.NONE,
                false,
                false
            );

            m_modes.Add(CyEditorResources.HtmlEditorMode);

            framework.RegisterEditorFactory(htmlfactory);

            // ***** Verilog Editor ***
            verilogLanguagePath = Path.Combine(resourceRepo, "cylanguagedef.Verilog.xml");

            // Verilog factory with build type NONE, handling .v files only.
            verilogfactory = new CyFileEditorFactory(
                CyEditorResources.VerilogFileCaption, // used as editor caption, used as name of ListView group 
                new string[] { ".v" }, /* used to see existing files */
                CyEditorResources.VerilogEditorMode,
                m_framework,
                verilogLanguagePath,
                ".v",
                CreateFilter(CyEditorResources.VerilogFilterText, ".v"), // used in the file-open dialog
                CyBuildType.NONE,
                false,
                false
            );

            m_modes.Add(CyEditorResources.VerilogEditorMode);

            framework.RegisterEditorFactory(verilogfactory);
            // This item uses the verilogBlockItem.v template, the same one the Verilog component
            // item uses later.
            framework.RegisterFileListViewItem(
                new CyListViewItem(
                    CyEditorResources.verilog,
                    CyEditorResources.VerilogFileCaption,
                    CyEditorResources.VerilogNameTemplateWithoutFileExtension + ".v",
                    Path.Combine(m_templatesDir, VERILOG_BLOCK_TEMPLATE),
                    CyEditorResources.VerilogFileDescription
                    )
                );


            // ***** Java Editor ***
            javaLanguagePath = Path.Combine(resourceRepo, "ActiproSoftware.Java.xml");

            // The Java, C#, Perl and VB.NET factories load ActiproSoftware.*.xml definitions from
            // conf and use build type NONE. Of these four, only C# also gets a new-file list item.
            javafactory = new CyFileEditorFactory(
                CyEditorResources.JavaFileCaption, // used as editor caption, used as name of ListView group 
                new string[] { ".java" }, /* used to see existing files */
                CyEditorResources.JavaEditorMode,
                m_framework,
                javaLanguagePath,
                ".java",
                CreateFilter(CyEditorResources.JavaFilterText, ".java"), // used in the file-open dialog
                CyBuildType.NONE,
                false,
                false
                );

            m_modes.Add(CyEditorResources.JavaEditorMode);

            framework.RegisterEditorFactory(javafactory);

            // ***** C# Editor ***
            csharpLanguagePath = Path.Combine(resourceRepo, "ActiproSoftware.CSharp.xml");

            csharpfactory = new CyFileEditorFactory(
                CyEditorResources.CSharpFileCaption, // used as editor caption, used as name of ListView group 
                new string[] { ".cs" }, /* used to see existing files */
                CyEditorResources.CSharpEditorMode,
                m_framework,
                csharpLanguagePath,
                ".cs",
                CreateFilter(CyEditorResources.CSharpFilterText, ".cs"), // used in the file-open dialog
                CyBuildType.NONE,
                false,
                false
                );

            m_modes.Add(CyEditorResources.CSharpEditorMode);

            framework.RegisterEditorFactory(csharpfactory);
            // The C# list item uses the plain C# source template, not the customizer template.
            framework.RegisterFileListViewItem(
                new CyListViewItem(
                    CyEditorResources.CSharpIcon,
                    CyEditorResources.CSharpFileCaption,
                    CyEditorResources.CSharpNameTemplateWithoutExtension + ".cs",
                    Path.Combine(m_templatesDir, CSHARP_SRC_FILE_TEMPLATE),
                    CyEditorResources.CSharpFileDescription
                    )
                );

            // ***** Perl Editor ***
            perlLanguagePath = Path.Combine(resourceRepo, "ActiproSoftware.Perl.xml");

            perlfactory = new CyFileEditorFactory(
                CyEditorResources.PerlFileCaption, // used as editor caption, used as name of ListView group 
                new string[] { ".pl" }, /* used to see existing files */
                CyEditorResources.PerlEditorMode,
                m_framework,
                perlLanguagePath,
                ".pl",
                CreateFilter(CyEditorResources.PerlFilterText, ".pl"), // used in the file-open dialog
                CyBuildType.NONE,
                false,
                false
                );

            m_modes.Add(CyEditorResources.PerlEditorMode);

            framework.RegisterEditorFactory(perlfactory);

            // ***** VB.NET Editor ***
            vbNetLanguagePath = Path.Combine(resourceRepo, "ActiproSoftware.VBDotNet.xml");

            vbNetfactory = new CyFileEditorFactory(
                CyEditorResources.VbDotNetFileCaption, // used as editor caption, used as name of ListView group 
                new string[] { ".vb" }, /* used to see existing files */
                CyEditorResources.VbDotNetEditorMode,
                m_framework,
                vbNetLanguagePath,
                ".vb",
                CreateFilter(CyEditorResources.VbDotNetFilterText, ".vb"), // used in the file-open dialog
                CyBuildType.NONE,
                false,
                false
                );

            m_modes.Add(CyEditorResources.VbDotNetEditorMode);

            framework.RegisterEditorFactory(vbNetfactory);

            // ***** Report Editor ***
            reportLanguagePath = Path.Combine(resourceRepo, "cylanguagedef.rpt.xml");

            // Report factory for .rpt files; it is the only factory that passes true as its ninth
            // argument.
            reportfactory = new CyFileEditorFactory(
                CyEditorResources.ReportFileCaption, // used as editor caption, used as name of ListView group 
                new string[] { ".rpt" }, /* used to see existing files */
                CyEditorResources.ReportEditorMode,
                m_framework,
                reportLanguagePath,
                ".rpt",
                CreateFilter(CyEditorResources.ReportFileFitlerText, ".rpt"), // used in the file-open dialog
                CyBuildType.NONE,
                true,
                false
                );

            m_modes.Add(CyEditorResources.ReportEditorMode);

            framework.RegisterEditorFactory(reportfactory);

            // these images are referenced by the name of the editor above
            breakpointImages = new CyUniqueID(
                m_info.Name,
                m_info.Guid,
                "Images for commands");
            // Bookmark image strip. Index 0 is used by the Toggle Bookmark command below.
            m_framework.ImageStrips.Add(breakpointImages, CyEditorResources.BookmarkImage);

            // these images are referenced by the name of the editor above
            textEditImages = new CyUniqueID(
                m_info.Name,
                m_info.Guid,
                "Images for Text Edit commands");
            // Text-edit image strip: indices 0 to 3 go to increase indent, decrease indent,
            // comment and uncomment, as passed to Obtain below.
            m_framework.ImageStrips.Add(textEditImages, CyEditorResources.text_edit);

            // Added under the static AdvancedEditImages ID. Go to declaration and go to definition
            // use its indices 2 and 3.
            m_framework.ImageStrips.Add(AdvancedEditImages, CyEditorResources.AdvancedEditor);


            // The number after the caption is the image index within the named strip. Here it is 2
            // in AdvancedEditImages.
            gotoDeclarationCommand =
                CyButtonCommand.Obtain(
                m_framework,
                EditGotoDeclarationId,
                CyEditorResources.GotoDeclaration, 2, AdvancedEditImages);

            // CanCustomizeCreate is cleared for the goto, navigation, find-references and bookmark
            // commands, but not for the indent and comment commands.
            gotoDeclarationCommand.CanCustomizeCreate = false;


            gotoDefinitionCommand =
                CyButtonCommand.Obtain(
                m_framework,
                EditGotoDefinitionId,
                CyEditorResources.GotoDefinition, 3, AdvancedEditImages);

            gotoDefinitionCommand.CanCustomizeCreate = false;


            // Uses the shared bookmark command ID, the same ID that the handler registered at the
            // end of Init listens on and that IsValid accepts.
            toggleBookmarkCommand =
                CyButtonCommand.Obtain(
                    m_framework,
                    CyCommandIDs.EditToggleBookmarkId,
                    "Toggle Bookmark", 0, breakpointImages);

            toggleBookmarkCommand.CanCustomizeCreate = false;


            // The indent and comment commands draw their images from the text-edit strip, at
            // indices 0, 1, 2 and 3 in turn.
            increaseLineIndentCommand =
                CyButtonCommand.Obtain(
                    m_framework,
                    CyCommandIDs.EditAdvIncreaseLineIndent,
                    "Increase Line Indent", 0, textEditImages);
            decreaseLineIndentCommand =
                CyButtonCommand.Obtain(
                    m_framework,
                    CyCommandIDs.EditAdvDecreaseLineIndent,
                    "Decrease Line Indent", 1, textEditImages);
            commentSelectionCommand =
                CyButtonCommand.Obtain(
                    m_framework,
                    CyCommandIDs.EditAdvCommentSelection,
                    "Comment Selection", 2, textEditImages);
            uncommentSelectionCommand =
                CyButtonCommand.Obtain(
                    m_framework,
                    CyCommandIDs.EditAdvUncommentSelection,
                    "Uncomment Selection", 3, textEditImages);

            // Go Back, Go Forward and Find All References are obtained without any image strip or
            // index.
            goBackCommand =
                CyButtonCommand.Obtain(
                    m_framework,
                    EditGoBack,
                    CyEditorResources.GoBack);

            goBackCommand.CanCustomizeCreate = false;

            goForwardCommand =
                CyButtonCommand.Obtain(
                    m_framework,
                    EditGoForward,
                    CyEditorResources.GoForward);

            goForwardCommand.CanCustomizeCreate = false;


            findAllReferencesCommand =
                CyButtonCommand.Obtain(m_framework,
                    EditFindAllReferences,
                    CyEditorResources.FindAllReferences);

            findAllReferencesCommand.CanCustomizeCreate = false;

            // Shortcuts are added once for each entry in m_modes, repeats included, so every
            // registered editor mode gets the same key bindings.
            foreach (string mode in m_modes)
            {
                // The bookmark shortcut pairs Ctrl+K with Ctrl+K. The other shortcuts pass
                // Keys.None as the first key.
                toggleBookmarkCommand.KeyboardShortcuts.
                    Add(new BarKeyboardShortcut(mode, Keys.Control | Keys.K, Keys.Control | Keys.K));

                // F12 goes to the declaration, and Ctrl+F12 to the definition.
                gotoDeclarationCommand.KeyboardShortcuts.
                    Add(new BarKeyboardShortcut(mode, Keys.None, Keys.F12));

                gotoDefinitionCommand.KeyboardShortcuts.
                    Add(new BarKeyboardShortcut(mode, Keys.None, Keys.Control | Keys.F12));

                // Ctrl+Minus goes back, Ctrl+Shift+Minus goes forward, and Ctrl+Shift+R finds all
                // references.
                goBackCommand.KeyboardShortcuts.
                    Add(new BarKeyboardShortcut(mode, Keys.None, Keys.Control | Keys.OemMinus));

                goForwardCommand.KeyboardShortcuts.
                    Add(new BarKeyboardShortcut(mode, Keys.None, Keys.Control | Keys.Shift | Keys.OemMinus));

                findAllReferencesCommand.KeyboardShortcuts.
                    Add(new BarKeyboardShortcut(mode, Keys.None, Keys.Shift | Keys.Control | Keys.R));

            }

            // This defines the toolbar shown for all text-editor windows.             

            toolbar = new CyDockableToolBar(m_framework,
                new CyUniqueID(
                    "CyFileEditorFactoryPlugin",
                    m_info.Guid,
                    "Text Editor"));

            // Add the command links            
            toolbar.CommandLinks.Add(decreaseLineIndentCommand.CreateCommandLink());
            // Toolbar links, in order: decrease indent, increase indent, comment, uncomment,
            // toggle bookmark.
            toolbar.CommandLinks.Add(increaseLineIndentCommand.CreateCommandLink());
            toolbar.CommandLinks.Add(commentSelectionCommand.CreateCommandLink());
            toolbar.CommandLinks.Add(uncommentSelectionCommand.CreateCommandLink());
            toolbar.CommandLinks.Add(toggleBookmarkCommand.CreateCommandLink());
            // The same five links also become the toolbar's default set.
            toolbar.DefaultCommandLinks.AddRange(toolbar.CommandLinks.CloneToArray());

            // The one toolbar is requested for every mode in m_modes. After this loop, the
            // bookmark command's handler is tied to ToggleBookmarkClicked through this command
            // target.
            foreach (string mode in m_modes)
            {
                m_framework.RequestVisible(mode, new CyDockableToolBar[] { toolbar });
            }
            
            // now that the toggle-button has been created, register it to listen for click events.
            m_framework.RegisterCommandHandler(
                CyCommandIDs.EditToggleBookmarkId, this,
                // Tie the invocation of the command to the ToggleBookmark method
                ToggleBookmarkClicked);
        }

        // ***************************************************************************

        public void PostPluginsLoadedInit()
        {
            // Second-stage setup: registers the external and non-readable editor factories, the
            // project manager's item and component templates, the semantic-parsing supporters,
            // and, in graphical sessions, font and color settings and the options page. Its
            // language loop walks every factory registered with the framework, so it relies on
            // Init having registered the language factories first.
            CyExtenalEditorFactory factory = new CyExtenalEditorFactory(m_framework);
            m_framework.RegisterEditorFactory(factory);

            // Library files, whose extensions come from the LIBRARY component type, open in a
            // non-readable editor.
            CyNonReadableEditorFactory libEditorFactory = new CyNonReadableEditorFactory(CyEditorResources.MDKCM0LibFileCaption,
                CyComponentRepTypeInfo.GetFileExtensions(CyComponentRepTypeEnums.LIBRARY));
            m_framework.RegisterEditorFactory(libEditorFactory);

            // register item template callback
            CyPrjMgr prjMgr = CyPrjMgr.GetAppPlugin();
            // Templates are registered only when the project manager plugin exists. Otherwise this
            // block is skipped and the parsing and settings setup below still runs.
            if (prjMgr != null)
            {
                // file
                prjMgr.RegisterItemTemplate(
                    new CyItemListViewItem(
                    CyEditorResources.textIcon,
                    CyEditorResources.TextFileCaption,
                    CyEditorResources.TextFileNameTemplateWithoutExtension,
                    ".txt",
                    CyEditorResources.textFileDescription,
                    CreateNewItem,
                    true,
                    CyParentTypes.ProjectAndFolder,
                    CyAutoPmTplType.TextFile));

                // add api file
                prjMgr.RegisterItemTemplate(
                    new CyItemListViewItem(CyEditorResources.cIcon,
                    CyEditorResources.CFileCaption,
                    CyEditorResources.CNameTemplateWithoutExtension, ".c",
                    API_C_TEMPLATE,
                    CyEditorResources.cFileDescription,
                    CreateNewItem,
                    true,
                    CyParentTypes.ProjectAndFolder,
                    CyAutoPmTplType.CSourceFile));

                // The header item and the three assembly items wrap CreateNewItem in
                // NewFileDelegateHelper. That way the build type passed here is set on the new
                // file after creation, on top of the one CreateNewItem derives from the template
                // type.
                prjMgr.RegisterItemTemplate(
                    new CyItemListViewItem(
                    CyEditorResources.headerIcon,
                    CyEditorResources.HeaderFileCaption,
                    CyEditorResources.HeaderFileNameTemplateWithoutExtension,
                    ".h",
                    API_H_TEMPLATE,
                    CyEditorResources.headerFileDescription,
                    NewFileDelegateHelper.GetNewItemDelegate(CreateNewItem, CyBuildType.HEADER),
                    true,
                    CyParentTypes.ProjectAndFolder,
                    CyAutoPmTplType.CHeaderFile));

                // The GNU ARM and MDK items both default to .s. Only the build type set by the
                // wrapper and the template tell them apart.
                prjMgr.RegisterItemTemplate(
                    new CyItemListViewItem(
                    CyEditorResources.asmIcon,
                    CyEditorResources.GnuArmAssemblyFileCaption,
                    CyEditorResources.GnuArmAssemblyFileNameTemplateWithoutExtension,
                    ".s",
                    API_GNU_ASM_TEMPLATE,
                    CyEditorResources.GnuArmAssemblyFileDescription,
                    NewFileDelegateHelper.GetNewItemDelegate(CreateNewItem, CyBuildType.SOURCE_ASM_ARM_GCC),
                    true, CyParentTypes.ProjectAndFolder,
                    CyAutoPmTplType.AsmSourceFileArmGnuc));

                prjMgr.RegisterItemTemplate(
                    new CyItemListViewItem(
                    CyEditorResources.asmIcon,
                    CyEditorResources.MDKArmAsmFileCaption,
                    CyEditorResources.MDKArmAsmFileNameTemplateWithoutExtension,
                    ".s",
                    API_RV_ASM_TEMPLATE,
                    CyEditorResources.MDKArmAsmFileDescription,
                    NewFileDelegateHelper.GetNewItemDelegate(CreateNewItem, CyBuildType.SOURCE_ASM_ARM_MDK),
                    true, CyParentTypes.ProjectAndFolder,
                    CyAutoPmTplType.AsmSourceFileArmMdk));

                // 8051 assembly item: default extension .a51, with the wrapper setting
                // SOURCE_ASM_8051_PK51.
                prjMgr.RegisterItemTemplate(
                    new CyItemListViewItem(
                    CyEditorResources.asmIcon,
                    CyEditorResources.KeilAssemblyFileCaption,
                    CyEditorResources.KeilAssemblyFileNameTemplateWithoutExtension,
                    ".a51",
                    API_8051_KEIL_ASM_TEMPLATE,
                    CyEditorResources.KeilAssemblyFileDescription,
                    NewFileDelegateHelper.GetNewItemDelegate(CreateNewItem, CyBuildType.SOURCE_ASM_8051_PK51),
                    true, CyParentTypes.ProjectAndFolder,
                    CyAutoPmTplType.AsmSourceFile8051));

                // add xml file
                prjMgr.RegisterItemTemplate(
                    new CyItemListViewItem(
                    CyEditorResources.XmlIcon,
                    CyEditorResources.XmlFileCaption,
                    CyEditorResources.WebfileNameTemplateWithoutExtension,
                    ".xml",
                    XML_FILE_TEMPLATE,
                    CyEditorResources.XmlFileDescription,
                    CreateNewItem,
                    true, CyParentTypes.ProjectAndFolder,
                    CyAutoPmTplType.XmlFile));

                // add html file
                prjMgr.RegisterItemTemplate(
                    new CyItemListViewItem(
                    CyEditorResources.HtmlIcon,
                    CyEditorResources.HtmlFileCaption,
                    CyEditorResources.WebfileNameTemplateWithoutExtension,
                    ".html",
                    HTML_FILE_TEMPLATE,
                    CyEditorResources.HtmlFileDescription,
                    CreateNewItem,
                    true, CyParentTypes.ProjectAndFolder,
                    CyAutoPmTplType.HtmlFile));

                // add cs file
                prjMgr.RegisterItemTemplate(
                    new CyItemListViewItem(
                    CyEditorResources.CSharpIcon,
                    CyEditorResources.CSharpFileCaption,
                    CyEditorResources.CSharpNameTemplateWithoutExtension,
                    ".cs",
                    CSHARP_SRC_FILE_TEMPLATE,
                    CyEditorResources.CSharpFileDescription,
                    CreateNewItem,
                    true, CyParentTypes.ProjectAndFolder,
                    CyAutoPmTplType.CSharpFile));

                // add resx file
                prjMgr.RegisterItemTemplate(
                    new CyItemListViewItem(
                    CyEditorResources.XmlIcon,
                    CyEditorResources.ResxFileCaption,
                    CyEditorResources.ResxNameTemplateWithoutExtension,
                    ".resx",
                    CUSTOMIZER_RESX_FILE_TEMPLATE,
                    CyEditorResources.ResxFileDescription,
                    CreateNewItem,
                    true, CyParentTypes.ProjectAndFolder,
                    CyAutoPmTplType.CustomizerResxFile));

                // add verilog component file
                prjMgr.RegisterComponentItemTemplate(
                    new CyComponentItemListViewItem(
                        CyEditorResources.verilog,
                        CyEditorResources.VerilogFileCaption,
                        new CyVector<string> { CyEditorResources.VerilogNameTemplateWithoutFileExtension + ".v" },
                        CyEditorResources.VerilogFileDescription,
                        CyComponentItemGroup.None,
                        CreateNewOnDisk,
                        CopyExistingOnDisk,
                        false,
                        false,
                        VERILOG_BLOCK_TEMPLATE,
                        CyEditorResources.VerilogFileAlreadyExists,
                        CyAutoPmTplType.VerilogComponentFile));

                // add customizer cs file only to component customizer
                prjMgr.RegisterComponentItemTemplate(
                    new CyComponentItemListViewItem(
                        CyEditorResources.CSharpIcon,
                        "C# Customizer File",
                        new CyVector<string> { "customizer#.cs" },
                        "Creates a C# customizer file.",
                        CyComponentItemGroup.Customizer,
                        CreateNewCSharpCustomizerFileOnDisk,
                        CopyExistingCustomizerFileOnDisk,
                        true,
                        true,
                        CUSTOMIZER_SRC_FILE_TEMPLATE,
                        CyEditorResources.AlreadyExists,
                        CyAutoPmTplType.CSharpFile));

                // add resx file to component customizer folder
                prjMgr.RegisterComponentItemTemplate(
                    new CyComponentItemListViewItem(
                        CyEditorResources.XmlIcon,
                        CyEditorResources.ResxFileCaption,
                        new CyVector<string> { CyEditorResources.ResxNameTemplateWithoutExtension + ".resx" },
                        CyEditorResources.ResxFileDescription,
                        CyComponentItemGroup.Customizer,
                        CreateNewCustomizerFileOnDisk,
                        CopyExistingCustomizerFileOnDisk,
                        false,
                        true,
                        CUSTOMIZER_RESX_FILE_TEMPLATE,
                        CyEditorResources.AlreadyExists,
                        CyAutoPmTplType.CustomizerResxFile));

                // add "Controls" folder file
                prjMgr.RegisterComponentItemTemplate(
                    new CyComponentItemListViewItem(
                        CyEditorResources.CtrIcon,
                        CyEditorResources.ControlFileCaption,
                        new CyVector<string> { CyEditorResources.VerilogNameTemplateWithoutFileExtension + ".ctl" },
                        CyEditorResources.ControlFileDescription,
                        CyComponentItemGroup.Customizer,
                        CreateNewOnDisk,
                        CopyExistingOnDisk,
                        false,
                        false,
                        false,
                        CyEditorResources.ControlFileAlreadyExists,
                        CyAutoPmTplType.ControlFile));

                // add documentation file
                string docTemplate = CyEditorResources.DocNameTemplateWithoutExtension;
                // Offers five extensions under one name stem. CreateNewDocumentationFileOnDisk
                // chooses the template by the extension actually used, so PDF_FILE_TEMPLATE is
                // used only for .pdf. string.Empty is passed where other items pass an
                // already-exists message.
                prjMgr.RegisterComponentItemTemplate(
                    new CyComponentItemListViewItem(
                        CyEditorResources.textIcon,
                        CyEditorResources.DocFileCaption,
                        new CyVector<string> 
                        { 
                            docTemplate + ".pdf",
                            docTemplate + ".htm",
                            docTemplate + ".html",
                            docTemplate + ".xhtml",
                            docTemplate + ".chm"
                        },
                        CyEditorResources.DocFileDescription,
                        CyComponentItemGroup.Customizer,
                        CreateNewDocumentationFileOnDisk,
                        CopyExistingDocumentationFileOnDisk,
                        true,
                        true,
                        PDF_FILE_TEMPLATE,
                        string.Empty,
                        CyAutoPmTplType.DocFile));

                // add api C file
                prjMgr.RegisterComponentItemTemplate(
                    new CyComponentItemListViewItem(CyEditorResources.cIcon,
                        CyEditorResources.ApiCFileCaption,
                        new CyVector<string>{ CyEditorResources.CNameTemplateWithoutExtension + ".c" },
                        CyEditorResources.ApiCFileDescription,
                        CyComponentItemGroup.Api,
                        CreateNewApiFileOnDisk,
                        CopyExistingApiFileOnDisk,
                        false,
                        true,
                        API_C_TEMPLATE,
                        CyEditorResources.AlreadyExists,
                        CyAutoPmTplType.CSourceFile));

                // add api header file
                prjMgr.RegisterComponentItemTemplate(
                    new CyComponentItemListViewItem(CyEditorResources.headerIcon,
                        CyEditorResources.ApiHeaderFileCaption,
                        new CyVector<string>{ CyEditorResources.HeaderFileNameTemplateWithoutExtension + ".h" },
                        CyEditorResources.ApiHeaderFileDescription,
                        CyComponentItemGroup.Api,
                        CreateNewApiFileOnDisk,
                        CopyExistingApiFileOnDisk,
                        false,
                        true,
                        API_H_TEMPLATE,
                        CyEditorResources.AlreadyExists,
                        CyAutoPmTplType.CHeaderFile));

                // add api file
                prjMgr.RegisterComponentItemTemplate(
                    new CyComponentItemListViewItem(
                        CyEditorResources.asmIcon,
                        CyEditorResources.GnuArmAssemblyFileCaption,
                        new CyVector<string>
                        {
                            CyEditorResources.GnuArmAssemblyFileNameTemplateWithoutExtension + ".s"
                        },
                        CyEditorResources.GnuArmAssemblyFileDescription,
                        CyComponentItemGroup.Api,
                        GetCreateNewAPIFileDelegateForBuildType(CyBuildType.SOURCE_ASM_ARM_GCC),
                        CopyExistingApiFileOnDisk,
                        false,
                        true,
                        API_GNU_ASM_TEMPLATE,
                        CyEditorResources.AlreadyExists,
                        CyAutoPmTplType.AsmSourceFileArmGnuc));

                // Each assembly API item gets its own closure from
                // GetCreateNewAPIFileDelegateForBuildType. The new file is placed in the Api
                // folder with the matching build type.
                prjMgr.RegisterComponentItemTemplate(
                    new CyComponentItemListViewItem(
                        CyEditorResources.asmIcon,
                        CyEditorResources.MDKArmAsmFileCaption,
                        new CyVector<string>
                        {
                            CyEditorResources.MDKArmAsmFileNameTemplateWithoutExtension + ".s"
                        },
                        CyEditorResources.MDKArmAsmFileDescription,
                        CyComponentItemGroup.Api,
                        GetCreateNewAPIFileDelegateForBuildType(CyBuildType.SOURCE_ASM_ARM_MDK),
                        CopyExistingApiFileOnDisk,
                        false,
                        true,
                        API_RV_ASM_TEMPLATE,
                        CyEditorResources.AlreadyExists,
                        CyAutoPmTplType.AsmSourceFileArmMdk));

                // 8051 API item: placed in the Api folder with build type SOURCE_ASM_8051_PK51 and
                // the Keil assembly template.
                prjMgr.RegisterComponentItemTemplate(
                    new CyComponentItemListViewItem(
                        CyEditorResources.asmIcon,
                        CyEditorResources.KeilAssemblyFileCaption,
                        new CyVector<string>
                        {
                            CyEditorResources.KeilAssemblyFileNameTemplateWithoutExtension + ".a51"
                        },
                        CyEditorResources.KeilAssemblyFileDescription,
                        CyComponentItemGroup.Api,
                        GetCreateNewAPIFileDelegateForBuildType(CyBuildType.SOURCE_ASM_8051_PK51),
                        CopyExistingApiFileOnDisk,
                        false,
                        true,
                        API_8051_KEIL_ASM_TEMPLATE,
                        CyEditorResources.AlreadyExists,
                        CyAutoPmTplType.AsmSourceFile8051));

                // add library compiled files to api folder
                prjMgr.RegisterComponentItemTemplate(          
                    new CyLibraryCompItemListViewItem(
                        CyEditorResources.KeilLibFileCaption,
                        new CyVector<string> { CyEditorResources.KeilLibTemplateNoExt + ".lib" },
                        CyEditorResources.KeilLibFileDescription,
                        LIB_KEIL_8051_TEMPLATE,
                        CyAutoPmTplType.LibFile8051));

                // Compiled library items, one per toolchain and core. The Keil one uses .lib and
                // the ARM ones .a, and each names its own template from the constants below.
                prjMgr.RegisterComponentItemTemplate(
                    new CyLibraryCompItemListViewItem(
                        CyEditorResources.GNUCM0LibFileCaption,
                        new CyVector<string> { CyEditorResources.GNUCM0LibTemplateNoExt + ".a" },
                        CyEditorResources.GNUCM0LibFileDescription,
                        LIB_GCC_M0_TEMPLATE,
                        CyAutoPmTplType.LibFileArmGnucM0));

                prjMgr.RegisterComponentItemTemplate(
                    new CyLibraryCompItemListViewItem(
                        CyEditorResources.GNUCM0pLibFileCaption,
                        new CyVector<string> { CyEditorResources.GNUCM0pLibTemplateNoExt + ".a" },
                        CyEditorResources.GNUCM0pLibFileDescription,
                        LIB_GCC_M0P_TEMPLATE,
                        CyAutoPmTplType.LibFileArmGnucM0P));

                prjMgr.RegisterComponentItemTemplate(
                    new CyLibraryCompItemListViewItem(
                        CyEditorResources.GNUCM3LibFileCaption,
                        new CyVector<string> { CyEditorResources.GNUCM3LibTemplateNoExt + ".a" },
                        CyEditorResources.GNUCM3LibFileDescription,
                        LIB_GCC_M3_TEMPLATE,
                        CyAutoPmTplType.LibFileArmGnucM3));

                prjMgr.RegisterComponentItemTemplate(
                    new CyLibraryCompItemListViewItem(
                        CyEditorResources.GNUCM4LibFileCaption,
                        new CyVector<string> { CyEditorResources.GNUCM4LibTemplateNoExt + ".a" },
                        CyEditorResources.GNUCM4LibFileDescription,
                        LIB_GCC_M4_TEMPLATE,
                        CyAutoPmTplType.LibFileArmGnucM4));

                prjMgr.RegisterComponentItemTemplate(
                    new CyLibraryCompItemListViewItem(
                        CyEditorResources.GNUCM7LibFileCaption,
                        new CyVector<string> { CyEditorResources.GNUCM7LibTemplateNoExt + ".a" },
                        CyEditorResources.GNUCM7LibFileDescription,
                        LIB_GCC_M7_TEMPLATE,
                        CyAutoPmTplType.LibFileArmGnucM7));

                // MDK library items for M0, M0P, M3, M4 and M7 follow the same pattern as the GCC
                // ones above.
                prjMgr.RegisterComponentItemTemplate(
                    new CyLibraryCompItemListViewItem(
                        CyEditorResources.MDKCM0LibFileCaption,
                        new CyVector<string> { CyEditorResources.MDKCM0LibTemplateNoExt + ".a" },
                        CyEditorResources.MDKCM0LibFileDescription,
                        LIB_MDK_M0_TEMPLATE,
                        CyAutoPmTplType.LibFileArmMdkM0));

                prjMgr.RegisterComponentItemTemplate(
                    new CyLibraryCompItemListViewItem(
                        CyEditorResources.MDKCM0pLibFileCaption,
                        new CyVector<string> { CyEditorResources.MDKCM0pLibTemplateNoExt + ".a" },
                        CyEditorResources.MDKCM0pLibFileDescription,
                        LIB_MDK_M0P_TEMPLATE,
                        CyAutoPmTplType.LibFileArmMdkM0P));

                prjMgr.RegisterComponentItemTemplate(
                    new CyLibraryCompItemListViewItem(
                        CyEditorResources.MDKCM3LibFileCaption,
                        new CyVector<string> { CyEditorResources.MDKCM3LibTemplateNoExt + ".a" },
                        CyEditorResources.MDKCM3LibFileDescription,
                        LIB_MDK_M3_TEMPLATE,
                        CyAutoPmTplType.LibFileArmMdkM3));

                prjMgr.RegisterComponentItemTemplate(
                    new CyLibraryCompItemListViewItem(
                        CyEditorResources.MDKCM4LibFileCaption,
                        new CyVector<string> { CyEditorResources.MDKCM4LibTemplateNoExt + ".a" },
                        CyEditorResources.MDKCM4LibFileDescription,
                        LIB_MDK_M4_TEMPLATE,
                        CyAutoPmTplType.LibFileArmMdkM4));

                prjMgr.RegisterComponentItemTemplate(
                    new CyLibraryCompItemListViewItem(
                        CyEditorResources.MDKCM7LibFileCaption,
                        new CyVector<string> { CyEditorResources.MDKCM7LibTemplateNoExt + ".a" },
                        CyEditorResources.MDKCM7LibFileDescription,
                        LIB_MDK_M7_TEMPLATE,
                        CyAutoPmTplType.LibFileArmMdkM7));

                // IAR library items for the same five cores.
                prjMgr.RegisterComponentItemTemplate(
                    new CyLibraryCompItemListViewItem(
                        CyEditorResources.IARCM0LibFileCaption,
                        new CyVector<string> { CyEditorResources.IARCM0LibTemplateNoExt + ".a" },
                        CyEditorResources.IARCM0LibFileDescription,
                        LIB_IAR_M0_TEMPLATE,
                        CyAutoPmTplType.LibFileArmIarM0));

                prjMgr.RegisterComponentItemTemplate(
                    new CyLibraryCompItemListViewItem(
                        CyEditorResources.IARCM0pLibFileCaption,
                        new CyVector<string> { CyEditorResources.IARCM0pLibTemplateNoExt + ".a" },
                        CyEditorResources.IARCM0pLibFileDescription,
                        LIB_IAR_M0P_TEMPLATE,
                        CyAutoPmTplType.LibFileArmIarM0P));

                 prjMgr.RegisterComponentItemTemplate(
                    new CyLibraryCompItemListViewItem(
                        CyEditorResources.IARCM3LibFileCaption,
                        new CyVector<string> { CyEditorResources.IARCM3LibTemplateNoExt + ".a" },
                        CyEditorResources.IARCM3LibFileDescription,
                        LIB_IAR_M3_TEMPLATE,
                        CyAutoPmTplType.LibFileArmIarM3));

                 prjMgr.RegisterComponentItemTemplate(
                    new CyLibraryCompItemListViewItem(
                        CyEditorResources.IARCM4LibFileCaption,
                        new CyVector<string> { CyEditorResources.IARCM4LibTemplateNoExt + ".a" },
                        CyEditorResources.IARCM4LibFileDescription,
                        LIB_IAR_M4_TEMPLATE,
                        CyAutoPmTplType.LibFileArmIarM4));

                 prjMgr.RegisterComponentItemTemplate(
                    new CyLibraryCompItemListViewItem(
                        CyEditorResources.IARCM7LibFileCaption,
                        new CyVector<string> { CyEditorResources.IARCM7LibTemplateNoExt + ".a" },
                        CyEditorResources.IARCM7LibFileDescription,
                        LIB_IAR_M7_TEMPLATE,
                        CyAutoPmTplType.LibFileArmIarM7));

                // define xml debug file 
                prjMgr.RegisterComponentItemTemplate(
                    new CyComponentItemListViewItem(CyEditorResources.XmlIcon,
                        CyEditorResources.XmlDebugFileCaption,
                        new CyVector<string> { "untitled#.cycdx" },
                        CyEditorResources.XmlDebugFileDescription,
                        CyComponentItemGroup.Customizer,
                        CreateNewOnDisk,
                        CopyExistingOnDisk,
                        false,
                        false,
                        COMPONENT_DEBUG_TEMPLATE,
                        CyEditorResources.AlreadyExists,
                        CyAutoPmTplType.XmlFile));

                // define cydmacap file 
                prjMgr.RegisterComponentItemTemplate(
                    new CyComponentItemListViewItem(CyEditorResources.XmlIcon,
                        CyEditorResources.DMACapabilityCaption,
                        new CyVector<string> { "untitled#.cydmacap" },
                        CyEditorResources.DMACapabilityDescription,
                        CyComponentItemGroup.Customizer,
                        CreateNewOnDisk,
                        CopyExistingOnDisk,
                        false,
                        false,
                        DMA_CAPABILITY_TEMPLATE,
                        CyEditorResources.AlreadyExists,
                        CyAutoPmTplType.DmaCapabilityFile));

                // define exclude file 
                prjMgr.RegisterComponentItemTemplate(
                    new CyComponentItemListViewItem(CyEditorResources.ExcludeIcon,
                        CyEditorResources.ExcludeFileCaption,
                        new CyVector<string> { ".exclude" },
                        CyEditorResources.ExcludeFileDescription,
                        CyComponentItemGroup.Customizer,
                        CreateNewOnDisk,
                        CopyExistingOnDisk,
                        null,
                        false,
                        true,
                        false,
                        true,
                        false,
                        null,
                        CyEditorResources.AlreadyExists,
                        CyAutoPmTplType.ExcludeFile));
            }

            // Runs whether or not the project manager exists. It fills m_enhancedEditorSupporters
            // only when semantic parsing is enabled.
            RegisterEnhandedEditorSupporters();

            #region Get the settings for  text editor commands, font, language
            CyApp app = CyApp.GetCurrentApp();
            // Font, color and options-page setup happens only in graphical sessions.
            if (app.IsGraphical)
            {
                // check if EnableSemanticParsing setting is enabled before registering the outlining window

                CyFileEditorSettings fileEditorSettings = CyApp.AquireSettings<CyFileEditorSettings>();
                // The outline window is created only when semantic parsing is enabled. The new
                // object is not stored here.
                if (fileEditorSettings.EnableSemanticParsing)
                {
                    // Register ToolTip code outlining for CY editors
                    // It does not matter whether the dockable window is visible or not, as long as the underlying plugin exists,
                    // we will always instantiate the associated window. Always instantiate the window object
                    // to ensure it is listening for relevant events
                    new CyCodeOutlineWindow(m_framework);
                }

                // The shared font and color store; every language's group is registered into it.
                CyFileEditorFontColorSettings fontColorSettings = CyApp.AquireSettings<CyFileEditorFontColorSettings>();

                // Each language yields a settings group keyed by the language key. When factories
                // share a definition, as the .c and .h ones do, the first registers new settings
                // and the later ones find them and only widen the file-type name.
                foreach (var langAttr in GetLanguageDefinitions(m_framework))
                {
                    CyFileEditorFactory editorFactory = langAttr.Item1;
                    CyDynamicOutliningLanguage lang = langAttr.Item2;

                    CyFileEditorFontSettings currentSettings;
                    // Settings found under this key keep their styles untouched; only the
                    // file-type name is updated with this factory's types.
                    if (fontColorSettings.TryGetEditorSettings(lang.Key, out currentSettings) == true)
                    {
                        // update the file extension names in the opening dialogs
                        currentSettings.UpdateNameForAdditionalFileTypeSupport(editorFactory.FileTypeHandled);
                    }
                    else
                    {
                        // A new settings object starts from the language key and this factory's
                        // handled file types.
                        CyFileEditorFontSettings editorSettings = new CyFileEditorFontSettings(lang.Key, editorFactory.FileTypeHandled);
                        // One font and color entry is added per highlighting style of the
                        // language, keyed by the style's key.
                        foreach (HighlightingStyle style in lang.HighlightingStyles)
                        {
                            RegisterNewFontColorGroup(editorSettings, style);
                        }

                        // settings for both the editor and configuration
                        fontColorSettings.Register(editorSettings);                        
                    }
                }

                // we need to register for some things not in the languagedef file - comments, text, errors, inactive code
                CyFileEditorFontSettings commonSettings = new CyFileEditorFontSettings(
                    NON_SYNTAX_FONT_LANGUAGE_KEY, NON_SYNTAX_FONT_LANGUAGE_KEY );

                // Text outside any language style gets a group under the key Other with style
                // Text, using the system window text and window background colors.
                RegisterNewFontColorGroup(commonSettings,
                    new HighlightingStyle(NON_SYNTAX_FONT_STYLE_KEY, NON_SYNTAX_FONT_STYLE_KEY,
                    SystemColors.WindowText, SystemColors.Window));
                fontColorSettings.Register(commonSettings);

                // Registers CreateOptionsNode as the builder of the Text Editor options page.
                m_framework.RegisterOptionsPage(CreateOptionsNode);
            }
            #endregion
        }

        //******************************************************************************

        private static IEnumerable<Tuple<CyFileEditorFactory, CyDynamicOutliningLanguage>> GetLanguageDefinitions(
            WellaTo fwk)
        {
            // Lazily walks every editor factory registered with the framework and loads the
            // definition XML of each CyFileEditorFactory that has a path. Factories of other
            // types, factories with no path, and languages that do not load as
            // CyDynamicOutliningLanguage are skipped. Each enumeration loads the files again.
            foreach (ICyEditorFactory factory in fwk)
            {
                CyFileEditorFactory editorFactory = factory as CyFileEditorFactory;
                if (editorFactory != null && editorFactory.LanguageDefinitionPath != null)
                {
                    DynamicSyntaxLanguage lang = DynamicSyntaxLanguage.LoadFromXml(editorFactory.LanguageDefinitionPath, 0);
                    CyDynamicOutliningLanguage outliningLang = lang as CyDynamicOutliningLanguage;
                    if (outliningLang != null)
                    {
                        // Pairs the factory with its language, so callers get both the file types
                        // and the style set.
                        yield return new Tuple<CyFileEditorFactory, CyDynamicOutliningLanguage>(editorFactory, outliningLang);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the Text Editor options subtree: General and Inline Diagnostics nodes over the
        /// shared CyFileEditorSettings, a Fonts and Colors node, and a Find and Replace node, all
        /// with one help topic.
        /// </summary>
        private static CyOptionsTreeNode CreateOptionsNode(WellaTo fwk)
        {
            string helpTopic = "understanding_norleno/framework/text_editor_options.htm";
            CyOptionsTreeNode textEditorNode = new CyOptionsTreeNode("Text Editor", helpTopic);
            CyOptionsTreeNode generalNode = new CyOptionsTreeNode("General",
                new CyFileEditorGeneralOptions(CyApp.AquireSettings<CyFileEditorSettings>()), helpTopic);
            CyOptionsTreeNode parsingNode = new CyOptionsTreeNode("Inline Diagnostics and Autocomplete",
                new CyFileEditorParsingOptions(CyApp.AquireSettings<CyFileEditorSettings>()), helpTopic);
            textEditorNode.Nodes.Add(generalNode);
            textEditorNode.Nodes.Add(parsingNode);

            CyFontColorOptionsControl fontColorControl = new CyFontColorOptionsControl();
            CyOptionsTreeNode fontColorNode = new CyOptionsTreeNode("Fonts and Colors", fontColorControl, helpTopic);
            CyFileEditorFontColorSettings fontColorSettings = CyApp.AquireSettings<CyFileEditorFontColorSettings>();
            CyFileEditorFontSettings editorSettings;
            // Tracks settings already added, so languages that resolve to the same settings, such
            // as the shared C definition, appear only once.
            HashSet<CyFileEditorFontSettings> addedSettings = new HashSet<CyFileEditorFontSettings>();

            foreach (var langAttr in GetLanguageDefinitions(fwk))
            {
                CyDynamicOutliningLanguage lang = langAttr.Item2;
                if (fontColorSettings.TryGetEditorSettings(lang.Key, out editorSettings) &&
                    !addedSettings.Contains(editorSettings))
                {
                    fontColorControl.AddFontColorGroup(editorSettings);
                    addedSettings.Add(editorSettings);
                }
            }

            // The common group under NON_SYNTAX_FONT_LANGUAGE_KEY is added after all language
            // groups, if it was registered.
            if (fontColorSettings.TryGetEditorSettings(NON_SYNTAX_FONT_LANGUAGE_KEY, out editorSettings))
            {
                fontColorControl.AddFontColorGroup(editorSettings);
            }
            textEditorNode.Nodes.Add(fontColorNode);

            CyOptionsTreeNode findReplaceNode = new CyOptionsTreeNode(CyEditorResources.FindReplace,
                new CyFindReplaceUserOptions(CyApp.AquireSettings<CyFindReplaceSettings>()), helpTopic);
            // Find and Replace is the last child, after Fonts and Colors.
            textEditorNode.Nodes.Add(findReplaceNode);

            return textEditorNode;
        }

        /// <summary>
        /// Turns an editor highlighting style into a font and color group and registers it with a
        /// default on the given settings. Bold and italic count only when explicitly True.
        /// Strike-out and underline count when set to any line style other than None or Default.
        /// </summary>
        private void RegisterNewFontColorGroup(CyFileEditorFontSettings editorSettings, HighlightingStyle style)
        {
            // Example: Bold True, Italic Default and a concrete underline style give Bold |
            // Underline, with no italic or strike-out.
            FontStyle fontStyle = FontStyle.Regular;
            if (style.Bold == DefaultableBoolean.True)
            {
                fontStyle |= FontStyle.Bold;
            }
            if (style.Italic == DefaultableBoolean.True)
            {
                fontStyle |= FontStyle.Italic;
            }
            if (style.StrikeOutStyle != HighlightingStyleLineStyle.None &&
                style.StrikeOutStyle != HighlightingStyleLineStyle.Default)
            {
                fontStyle |= FontStyle.Strikeout;
            }
            if (style.UnderlineStyle != HighlightingStyleLineStyle.None &&
                style.UnderlineStyle != HighlightingStyleLineStyle.Default)
            {
                fontStyle |= FontStyle.Underline;
            }

            // With no family name, the font falls back to Courier New at 10 points. Otherwise the
            // size is raised to at least 1, because the Font constructor rejects sizes of zero or
            // less.
            Font font = style.FontFamilyName == null
                ? new Font("Courier New", 10f, fontStyle)
                : new Font(style.FontFamilyName, Math.Max(1f, style.FontSize), fontStyle);

            CyFontColor fontColor = new CyFontColor(style.ForeColor, style.BackColor, font);
            // The default gets its own cloned Font, so the current and default entries do not
            // share one Font object.
            CyFontColor defaultFontColor = new CyFontColor(style.ForeColor, style.BackColor, (Font)font.Clone());
            // The group takes the style's key and name and is created with EnablementOpts.ALL.
            CyFontColorGroup group = new CyFontColorGroup(style.Key, style.Name,
                CyFontColorGroup.EnablementOpts.ALL, fontColor);
            editorSettings.Register(group, defaultFontColor);
        }

        /********************************************************************************/

        internal const string NON_SYNTAX_FONT_LANGUAGE_KEY = "Other";

        /// <summary>
        /// Style key of the common group. Together with NON_SYNTAX_FONT_LANGUAGE_KEY, it names the
        /// plain-text entry.
        /// </summary>
        internal const string NON_SYNTAX_FONT_STYLE_KEY = "Text";

        /// <summary>
        /// Template names are bare file names joined to m_templatesDir when used. Several appear
        /// both in Init's list items and in the project-manager templates.
        /// </summary>
        const string VERILOG_BLOCK_TEMPLATE = "verilogBlockItem.v";

        const string CUSTOMIZER_SRC_FILE_TEMPLATE = "customizerSrcFile.cs";
        const string CSHARP_SRC_FILE_TEMPLATE = "csharpSrcFile.cs";
        const string CUSTOMIZER_RESX_FILE_TEMPLATE = "customizerResxFile.resx";
        const string API_C_TEMPLATE = "apiCBlockItem.c";
        const string API_H_TEMPLATE = "apiHBlockItem.h";
        const string API_GNU_ASM_TEMPLATE = "apiGNUAsmBlockItem.asm";
        const string API_RV_ASM_TEMPLATE = "apiRVAsmBlockItem.asm";
        const string API_8051_KEIL_ASM_TEMPLATE = "api8051KeilAsmBlockItem.a51";
        const string COMPONENT_DEBUG_TEMPLATE = "componentDebug.xml";
        const string PDF_FILE_TEMPLATE = "dummyPdf.pdf";
        /// <summary>
        /// Used by the HTML item template, and for documentation files other than .pdf and .chm.
        /// </summary>
        const string HTML_FILE_TEMPLATE = "dummyHtml.html";
        const string XML_FILE_TEMPLATE = "dummyXml.xml";
        /// <summary>
        /// Used only by CreateNewDocumentationFileOnDisk, for .chm documentation.
        /// </summary>
        const string CHM_FILE_TEMPLATE = "dummyChm.chm";
        const string DMA_CAPABILITY_TEMPLATE = "cydmacapability.cydmacap";

        // declare library file names
        const string LIB_GCC_M0_TEMPLATE = "gcclibcm0.a";
        /// <summary>
        /// Library templates, one per toolchain and core. Each is referenced by exactly one library
        /// item in PostPluginsLoadedInit.
        /// </summary>
        const string LIB_GCC_M0P_TEMPLATE = "gcclibcm0p.a";
        const string LIB_GCC_M3_TEMPLATE = "gcclibcm3.a";
        const string LIB_GCC_M4_TEMPLATE = "gcclibcm4.a";
        const string LIB_GCC_M7_TEMPLATE = "gcclibcm7.a";
        const string LIB_MDK_M0_TEMPLATE = "mdklibcm0.a";
        const string LIB_MDK_M0P_TEMPLATE = "mdklibcm0p.a";
        const string LIB_MDK_M3_TEMPLATE = "mdklibcm3.a";
        const string LIB_MDK_M4_TEMPLATE = "mdklibcm4.a";
        const string LIB_MDK_M7_TEMPLATE = "mdklibcm7.a";
        const string LIB_IAR_M0_TEMPLATE = "iarlibcm0.a";
        const string LIB_IAR_M0P_TEMPLATE = "iarlibcm0p.a";
        const string LIB_IAR_M3_TEMPLATE = "iarlibcm3.a";
        const string LIB_IAR_M4_TEMPLATE = "iarlibcm4.a";
        const string LIB_IAR_M7_TEMPLATE = "iarlibcm7.a";
        const string LIB_KEIL_8051_TEMPLATE = "keillib8051.lib";

        // ***************************************************************************

        internal static readonly NorleNo.Framework.CyCommandID EditGoBack =
            CyCommandID.ObtainID("FileEdit", "GoBack");


        /// <summary>
        /// Navigation command IDs in the FileEdit group. Init gives them per-mode shortcuts.
        /// </summary>
        internal static readonly NorleNo.Framework.CyCommandID EditGoForward =
            CyCommandID.ObtainID("FileEdit", "GoForward");


        /// <summary>
        /// The go-to-declaration, go-to-definition and find-references IDs are also in the FileEdit
        /// group.
        /// </summary>
        public static readonly NorleNo.Framework.CyCommandID EditGotoDeclarationId =
            NorleNo.Framework.CyCommandID.ObtainID("FileEdit", "GotoDeclaration");

        public static readonly NorleNo.Framework.CyCommandID EditGotoDefinitionId =
            NorleNo.Framework.CyCommandID.ObtainID("FileEdit", "GotoDefinition");

        public static readonly NorleNo.Framework.CyCommandID EditFindAllReferences =
            NorleNo.Framework.CyCommandID.ObtainID("FileEdit", "FindAllReferences");


        /// <summary>
        /// Same GUID as the class's Guid attribute, so IDs built from it match m_info.Guid. Its
        /// string form is the DataRepository key that GetAppPlugin looks up.
        /// </summary>
        private static readonly Guid m_guid =
            new Guid("5B0F519B-01D3-4942-91EF-BE3C1E68A40D");

        // identify the breakpoint infrastructure as a context 
        public static readonly CyUniqueID BreakpointContextMenuId =
            new CyUniqueID(CyEditorResources.EditorFactoryPluginName, m_guid, "Breakpoint Context Menu");


        /// <summary>
        /// Static and shared: Init adds the AdvancedEditor image strip under this ID, and the two
        /// goto commands refer to it.
        /// </summary>
        internal static readonly CyUniqueID AdvancedEditImages =
            new CyUniqueID(
                CyEditorResources.EditorFactoryPluginName,
                m_guid,
                "Images for Advanced Text Edit commands");

        // helper class to get the create new file on disk
        private class NewFileDelegateHelper
        {
            #region helpers

            /// <summary>
            /// Creates a helper instance that holds the wrapped delegate and a build type, and
            /// returns that instance's CreateNewFile as a new NewItem. Each call site therefore
            /// gets its own build type.
            /// </summary>
            public static CyItemListViewItem.NewItem GetNewItemDelegate(
                CyItemListViewItem.NewItem templateDelegate,
                CyBuildType buildType)
            {
                return new CyItemListViewItem.NewItem(
                    new NewFileDelegateHelper(templateDelegate, buildType).CreateNewFile);
            }

            #endregion         

            private NewFileDelegateHelper(CyItemListViewItem.NewItem templateDelegate, CyBuildType buildType)
            {
                m_templateDelegate = templateDelegate;
                m_buildType = buildType;
            }

            /// <summary>
            /// Runs the wrapped delegate, then on success overrides the new file's BuildType.
            /// Success is judged from err alone; the wrapped delegate's boolean result is not read.
            /// On failure it returns false and leaves the out values as the delegate set them.
            /// </summary>
            private bool CreateNewFile(string canonicalName, string fileTemplate, CyAutoPmTplType template,
                out CyPrjMgmtFile file, out CyErr err, out string canonicalNameFileCreated)
            {
                m_templateDelegate(canonicalName, fileTemplate, template, out file, out err, out canonicalNameFileCreated);
                if (!err.IsOk)
                {
                    return false;
                }
                file.BuildType = m_buildType;
                return true;
            }

            private CyItemListViewItem.NewItem m_templateDelegate;
            private CyBuildType m_buildType;
        }

        /// <summary>
        /// Create a file filter in the format:
        /// Description (*.ext)|*.ext
        /// </summary>
        /// <param name="text">The description of the filter</param>
        /// <param name="extensions">The extensions to search for.</param>
        /// <returns>The new filter string</returns>
        public static string CreateFilter(string text, params string[] extensions)
        {
            // Delegates to CyBasic.CreateFilter. Init passes one or more extensions per filter,
            // for example .c and .h for source files.
            return CyBasic.CreateFilter(text, extensions);
        }

        /// <summary>
        /// Two-level cache: each parsing supporter maps its own index keys to project resolvers.
        /// Keying first by supporter keeps keys from different supporters apart. Closed sets it to
        /// null.
        /// </summary>
        private Dictionary<ICyEnhancedEditorSupport, Dictionary< string, DotNetProjectResolver >> m_projectResolvers = new Dictionary<ICyEnhancedEditorSupport, Dictionary< string, DotNetProjectResolver >>();

        /// <summary>
        /// Flattens the cache into one sequence of resolvers and yields nothing once Closed has
        /// nulled it. It enumerates live dictionaries, so the cache must not change while a loop
        /// over this runs.
        /// </summary>
        private IEnumerable< DotNetProjectResolver > PrjResolvers
        {
            get
            {
                if (m_projectResolvers == null) yield break;
                foreach (var keyObj in m_projectResolvers.Keys)
                {
                    var resolver = m_projectResolvers[keyObj];
                    foreach (var prjResolver in resolver.Values)
                    {
                        yield return prjResolver;
                    }
                }
            }
        }

        /// <summary>
        /// Looks up by lower-cased extension, so .C and .c both find the clang wrapper when parsing
        /// is enabled. An extension with no entry, or any extension when parsing is disabled,
        /// returns null. fileExt itself must not be null.
        /// </summary>
        public ICyEnhancedEditorSupport GetEnhancedEditorSupporter(string fileExt)
        {
            ICyEnhancedEditorSupport enhancedEditorSupport;

            m_enhancedEditorSupporters.TryGetValue(fileExt.ToLower(), out enhancedEditorSupport);
            return enhancedEditorSupport;
        }
        

        // this allows file types not in the semantic parsing addin to register, by implementing the ICYEnhancedEditorSupport
        public void RegisterEnhandedEditorSupporters()
        {
            // Registers parsing supporters only when semantic parsing is enabled: one shared clang
            // wrapper for .c, .h and .cpp, and a C# wrapper for .cs. Dictionary.Add throws on a
            // key that already exists, so this can run only once per instance.
            CyFileEditorSettings fileEditorSettings = CyApp.AquireSettings<CyFileEditorSettings>();
            if (fileEditorSettings.EnableSemanticParsing)
            {
                var clangWrapper = new CyClangWrapper();
                m_enhancedEditorSupporters.Add(".c", clangWrapper);
                m_enhancedEditorSupporters.Add(".h", clangWrapper);
                m_enhancedEditorSupporters.Add(".cpp", clangWrapper);

                var csEditorSupport = new CyActiproCSharpWrapper();
                m_enhancedEditorSupporters.Add( ".cs", csEditorSupport );
            }
        }

        /// <summary>
        /// Returns the project resolver for a file, or null when the file's extension has no
        /// supporter. It starts the semantic parser service if it is not running, then finds or
        /// creates that supporter's inner map.
        /// </summary>
        public DotNetProjectResolver GetProjectResolver(string filename)
        {
            string fileExt = Path.GetExtension( filename );
            ICyEnhancedEditorSupport enhancedEditorSupport = GetEnhancedEditorSupporter(fileExt);
            if (enhancedEditorSupport == null) return null;


            if (!ActiproSoftware.SyntaxEditor.SemanticParserService.IsRunning)
            {
                ActiproSoftware.SyntaxEditor.SemanticParserService.Start();
            }

            // get a project resolver factory for every version of enhancedEditorSupport.  This is used to create a DotNetProjectResolver
            // which is indexed in a dictionary, so type of editor can be different, and hashcodes won't match, as they are from a different enhancedEditorSupport
            Dictionary<string, DotNetProjectResolver> strProjectResolverFactory;
            if (!m_projectResolvers.TryGetValue(enhancedEditorSupport, out strProjectResolverFactory))
            {
                strProjectResolverFactory = new Dictionary<string, DotNetProjectResolver>();
                m_projectResolvers[enhancedEditorSupport] = strProjectResolverFactory;
            }
            
            DotNetProjectResolver projectResolver;

            // The supporter decides how files group into resolvers. If two files get the same
            // index key, the first request creates the resolver and the second reuses it after
            // UpdateProjectResolver.
            var indexKey = enhancedEditorSupport.GetIndexKeyFor(filename);

            if (!strProjectResolverFactory.TryGetValue(indexKey, out projectResolver))
            {
                // New resolvers get m_cachePath, so every resolver of this plugin shares the one
                // temp directory that Closed deletes.
                projectResolver = enhancedEditorSupport.CreateProjectResolver(filename, m_cachePath);
                strProjectResolverFactory[indexKey] = projectResolver;
            }
            else
            {
                enhancedEditorSupport.UpdateProjectResolver(filename, projectResolver);
            }

            return projectResolver;
        }

        /// <summary>
        /// Empties a resolver by removing every external reference and then clearing its source
        /// project content. The names are copied to a list first, so removal does not change the
        /// collection being enumerated.
        /// </summary>
        internal static void ClearReferences(DotNetProjectResolver prjResolver)
        {
            List<string> extReferences = new List<string>();
            foreach (string referenceName in prjResolver.ExternalReferences)
            {
                extReferences.Add(referenceName);
            }
            foreach (string referenceName in extReferences)
            {
                prjResolver.RemoveExternalReference(referenceName);
            }
            prjResolver.SourceProjectContent.Clear();
        }

        //******************************************************************************

        public static CyFileEditorFactoryPlugin GetAppPlugin()
        {
            // Looks up the instance stored in the app's DataRepository under m_guid's string form.
            // Returns null when there is no app, no entry, or an entry of another type.
            var app = CyApp.GetCurrentApp();
            if (null != app)
            {
                object theObj;
                if (app.DataRepository.TryGetValue(m_guid.ToString(), out theObj))
                {
                    return theObj as CyFileEditorFactoryPlugin;
                }
            }

            return null;
        }

        //******************************************************************************

        public NorleNo.Framework.CyClosingResult Closing()
        {
            // Never blocks closing.
            return NorleNo.Framework.CyClosingResult.Ok;
        }

        // ***************************************************************************

        public void Closed()
        {
            // Shuts down in order: stop the parser service, clear each resolver's references,
            // prune each resolver's cache and delete the cache directory if it exists, dispose the
            // resolvers, drop the cache map, and dispose the supporters. Disposal comes after
            // pruning, so each resolver is still live when PruneCache runs.
            if (ActiproSoftware.SyntaxEditor.SemanticParserService.IsRunning)
            {
                ActiproSoftware.SyntaxEditor.SemanticParserService.Stop();
            }
            foreach (DotNetProjectResolver projectResolver in PrjResolvers)
            {
                ClearReferences(projectResolver);
            }

            CyErr err;
            if (CyDirectory.Exists(m_cachePath, out err))
            {
                foreach (DotNetProjectResolver projectResolver in PrjResolvers)
                {
                    // Pruning exceptions are swallowed, so one failing resolver does not stop the
                    // others or the directory delete.
                    try
                    {
                        projectResolver.PruneCache();
                    }
                    catch (Exception)
                    {
                    }
                }
                // Deletes the per-instance cache directory together with its contents.
                err = CyDirectory.Delete(m_cachePath, true);
            }
            foreach (DotNetProjectResolver projectResolver in PrjResolvers)
            {
                projectResolver.Dispose();
            }
            // From here on, PrjResolvers yields nothing.
            m_projectResolvers = null;

            foreach ( ICyEnhancedEditorSupport enhancedEditorSupport in m_enhancedEditorSupporters.Values )
            {
                enhancedEditorSupport.Dispose();
            }
        }

        #endregion

        /// <summary>
        /// Maps a lower-case extension with its dot to a parsing supporter.
        /// RegisterEnhandedEditorSupporters fills it, and Closed disposes its values.
        /// </summary>
        private Dictionary<string, ICyEnhancedEditorSupport> m_enhancedEditorSupporters = new Dictionary<string, ICyEnhancedEditorSupport>();

        /// <summary>
        /// The seven common edit links built in Init; null until Init runs.
        /// </summary>
        BarCommandLink[] m_commonCommands;

        CyPluginInfo m_info;
        WellaTo m_framework;

        /// <summary>
        /// Editor modes registered by Init, repeats included. IsValid and the per-mode shortcut and
        /// toolbar loops read it.
        /// </summary>
        List<string> m_modes;
        readonly string m_templatesDir;
        /// <summary>
        /// A fresh folder named by a new GUID under the temp path, one per instance. Every
        /// CreateProjectResolver call receives it, and Closed deletes it.
        /// </summary>
        readonly string m_cachePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        // Public properties
        public BarCommandLink[] CommonCommandLinks
        {
            get { return m_commonCommands; }
        }

        /// <summary>
        /// Builds a create-new callback that puts the file in the Api folder through
        /// CreateNewInFolderOnDisk and sets the captured build type on it. It returns false when no
        /// file comes back; the as-cast gives null for containers that are not ICyFolderContainer.
        /// </summary>
        public CyComponentItemListViewItem.CreateNewDelegate GetCreateNewAPIFileDelegateForBuildType(CyBuildType buildType)
        {
            CyComponentItemListViewItem.CreateNewDelegate retVal =
                ((canonicalName, fileTemplate, manager, container, info) =>
                {
                    CyPrjMgmtFile file = CreateNewInFolderOnDisk(
                        CyPrjMgr.ApiFolderName, canonicalName, fileTemplate,
                        container as ICyFolderContainer);

                    if (file != null)
                    {
                        file.BuildType = buildType;
                        return true;
                    }
                    return false;
                });
            return retVal;
        }

        /// <summary>
        /// Create a new item and register it with the project manager
        /// </summary>
        /// <param name="canonicalName">canonical name for new item</param>
        /// <param name="fileTemplate">path to template file</param>
        /// <param name="templateType">type of template</param>
        /// <param name="file">out param - new item or null</param>
        /// <param name="err">out param - error of the operation</param>
        /// <returns>boolean indicating success of operation</returns>
        private bool CreateNewItem(string canonicalName, string fileTemplate,
            CyAutoPmTplType templateType,
            out CyPrjMgmtFile file, out CyErr err, out string canonicalNameFileCreated)
        {
            // Creates a project file object at canonicalName, with the build type derived from the
            // template type. With no template, it makes a new document through the document
            // manager, saves it and shows it. With a template, it copies the template from
            // m_templatesDir to the file's path and opens it. canonicalNameFileCreated is empty on
            // failure.
            CyDocumentManager dm = m_framework.DocumentManager;
            CyBuildType buildType = CyBuildType.BuildTypeFromTemplateType(templateType);
            CyAbsPath cp = CyAbsPath.Convert(canonicalName).Value;
            file = new CyPrjMgmtFile(cp, buildType);

            // Example: for the C item's API_C_TEMPLATE, the copy branch below runs and reads
            // <install>/templates/files/apiCBlockItem.c.
            if (string.IsNullOrEmpty(fileTemplate))
            {
                ICyDocument doc =
                    dm.NewFile(file.DisplayName, file.VirtualName, out err);
                if (doc != null && err.IsOk)
                {
                    // The document is saved before it is shown, so the new file exists on disk.
                    doc.Save();
                    doc.ShowDoc(true);
                    // In this branch the reported name is the document's canonical name; the
                    // template branch reports the file's virtual name instead.
                    canonicalNameFileCreated = doc.CanonicalName;
                    return true;
                }
                else
                {
                    canonicalNameFileCreated = string.Empty;
                    return false;
                }
            }

            // Use a template

            string fname = Path.Combine(m_templatesDir, fileTemplate);
            // Copies the template to the new file's virtual path. A copy error returns false
            // without opening anything.
            err = CyFile.Copy(fname, file.VirtualName, true);
            if (err.IsNotOk)
            {
                canonicalNameFileCreated = string.Empty;
                return false;
            }

            dm.OpenFile(file.VirtualName, out err);
            canonicalNameFileCreated = file.VirtualName;
            // The result reflects only the open step; the copied file stays on disk if opening
            // fails.
            return err.IsOk;
        }

        /// <summary>
        /// Forwards to the config overload with info.Config, so info must not be null here.
        /// </summary>
        public bool CreateNewOnDisk(string canonicalName, string fileTemplate, ICyComponentManager manager, ICyFileContainer container, CyAutoPmNewComponentItemInfo info)
        {
            return CreateNewOnDisk(canonicalName, fileTemplate, manager, container, info.Config);
        }

        /// <summary>
        /// With a template, copies it from m_templatesDir into the container as an existing file.
        /// Without one, creates an empty file there. Returns whether a file object came back.
        /// </summary>
        public bool CreateNewOnDisk(string canonicalName, string fileTemplate, ICyComponentManager manager, ICyFileContainer container, CyAutoPmLibTplConfig config)
        {
            if (!string.IsNullOrEmpty(fileTemplate))
            {
                string template = Path.Combine(m_templatesDir, fileTemplate);
                return CopyExistingOnDisk(canonicalName, template, manager, container, config);
            }

            CyPrjMgmtFile file =
                CyPrjMgmtCommon.CreateOnDisk(canonicalName, container, m_framework);

            return (file != null);
        }

        /// <summary>
        /// Like CreateNewOnDisk, but places the file in the named subfolder beside canonicalName
        /// and creates that folder if needed.
        /// </summary>
        internal CyPrjMgmtFile CreateNewInFolderOnDisk(string folderName, string canonicalName, string fileTemplate,
            ICyFolderContainer container)
        {
            if( !string.IsNullOrEmpty( fileTemplate ) )
            {
                string template = Path.Combine(m_templatesDir, fileTemplate);
                return CopyExistingOnDiskInFolder(folderName, canonicalName, template, container);
            }

            return _createNewInFolderOnDisk(folderName, canonicalName, container);
        }

        /// <summary>
        /// Creates the folder, then an empty file inside it. If the file cannot be made, it undoes
        /// only what CreateFolder did in this call: it removes the folder from the container if it
        /// was added, and deletes it from disk if it was created.
        /// </summary>
        private CyPrjMgmtFile _createNewInFolderOnDisk(string folderName, string canonicalName,
                                                ICyFolderContainer container)
        {
            string updatedDstCanonicalName;
            bool folderCreated, folderAddedToContainer;

            CyPrjMgmtPhyFolder folder = CreateFolder(canonicalName, folderName, container,
                out updatedDstCanonicalName, out folderCreated, out folderAddedToContainer);

            if (folder != null)
            {
                // No template is passed here, so creation is all-or-nothing and a null result
                // means the rollback below applies.
                CyPrjMgmtFile file =
                /* don't pass in the template, since we need the 'isNew' information to rollback in case of error */
            CyPrjMgmtCommon.CreateOnDisk(updatedDstCanonicalName, folder, m_framework);

                if (file == null)
                {
                    // remove file from container
                    // delete folder from disk
                    string folderPath = folder.VirtualName;
                    if (folderAddedToContainer)
                    {
                        container.RemoveItem(folder);
                    }
                    if (folderCreated)
                    {
                        CyDirectory.Delete(folderPath);
                    }
                    return null;
                }

                return file;
            }
            return null;
        }

        /// <summary>
        /// Copies srcCanonicalName into the container at dstCanonicalName and reports whether a
        /// file object was produced.
        /// </summary>
        private bool CopyExistingOnDisk(string dstCanonicalName, string srcCanonicalName,
            ICyComponentManager manager, ICyFileContainer container, CyAutoPmLibTplConfig config)
        {
            CyPrjMgmtFile file =
                CyPrjMgmtCommon.CopyExistingOnDisk(dstCanonicalName, srcCanonicalName, container, m_framework);

            return (file != null);
        }

        /// <summary>
        /// Copies a source file into the named subfolder beside dstCanonicalName. If the copy
        /// fails, it rolls back a folder that was newly created or newly added, then returns the
        /// file or null.
        /// </summary>
        internal CyPrjMgmtFile CopyExistingOnDiskInFolder(string folderName,
            string dstCanonicalName, string srcCanonicalName,
            ICyFolderContainer container)
        {
            string updatedDstCanonicalName;
            bool folderCreated, folderAddedToContainer;

            CyPrjMgmtPhyFolder folder = CreateFolder(dstCanonicalName, folderName, container,
                out updatedDstCanonicalName, out folderCreated, out folderAddedToContainer);

            if (folder != null)
            {
                CyPrjMgmtFile file =
                CyPrjMgmtCommon.CopyExistingOnDisk(updatedDstCanonicalName,
                srcCanonicalName, folder, m_framework);

                if (file == null)
                {
                    // remove file from container
                    // delete folder from disk
                    string folderPath = folder.VirtualName;
                    if (folderAddedToContainer)
                    {
                        container.RemoveItem(folder);
                    }
                    if (folderCreated)
                    {
                        CyDirectory.Delete(folderPath);
                    }
                }

                return file;
            }
            return null;
        }

        /// <summary>
        /// Finds or creates folderName beside dstCanonicalName, on disk and in the project, and
        /// computes where the file moves. Example: &lt;dir&gt;/x.c with folder F gives folder
        /// &lt;dir&gt;/F and updated name &lt;dir&gt;/F/x.c. folderCreated is true only if the
        /// directory was missing, and folderAddedToContainer only if the project had no item for
        /// it.
        /// </summary>
        private CyPrjMgmtPhyFolder CreateFolder(string dstCanonicalName, string folderName, ICyFolderContainer container,
            out string updatedDstCanonicalName,
            out bool folderCreated, 
            out bool folderAddedToContainer)
        {
            CyErr err;

            CyApp app = CyApp.GetCurrentApp();

            // Out values start as not created and not added, so any early return reports no
            // changes.
            updatedDstCanonicalName = null;
            folderCreated = false;
            folderAddedToContainer = false;

            // create folder path
            string dir = Path.GetDirectoryName(dstCanonicalName);
            string folderPath = app.PathUtil.CreateCanonical(Path.Combine(dir, folderName), app.InstallLocation, out err);
            // does folder exist on disk
            bool folderExists = CyDirectory.Exists(folderPath, out err);
            // An error from the existence check aborts before anything is created.
            if (err.IsNotOk)
            {
                return null;
            }

            if (!folderExists)
            {
                // create folder
                err = CyDirectory.CreateDirectory(folderPath);
                if (err.IsNotOk)
                {
                    // A directory that cannot be created is reported with the error text, and null
                    // is returned.
                    prj.CannotPerformDiskOperation(CyApp.GetCurrentApp().MessageManager, err.Message);
                    return null;
                }
                folderCreated = true;
            }

            // does folder exists in project
            CyPrjMgmtPhyFolder folder =
                container.FindItemByCanonicalName<CyPrjMgmtPhyFolder>(CyAbsPath.Convert(folderPath).Value, true);

            if (folder == null)
            {
                CyAbsPath cp = CyAbsPath.Convert(folderPath).Value;
                // The customizer folder name gets the customizer folder type; any other name gets
                // a plain physical folder.
                folder = folderName == CyPrjMgr.CustomizerFolderName ?
                    new CyPrjMgmtCustomizerPhyFolder(cp) :
                    new CyPrjMgmtPhyFolder(cp);

                // add folder to project
                err = container.AddItem(folder, false, false);
                if (err.IsNotOk)
                {
                    // If the project rejects the folder, a directory created by this call is
                    // deleted and folderCreated is reset, so callers do not try to delete it
                    // again.
                    if (folderCreated)
                    {
                        // delete folder from disk
                        CyDirectory.Delete(folderPath);
                        folderCreated = false;
                    }
                    prj.CannotAdd(app.MessageManager, folderPath, err.Message);
                    return null;
                }
                folderAddedToContainer = true;
            }

            // The file keeps its name but now sits inside the folder.
            string fileName = Path.GetFileName(dstCanonicalName);
            updatedDstCanonicalName =
                app.PathUtil.CreateCanonical(Path.Combine(folderPath, fileName), app.InstallLocation, out err);

            return folder;
        }

        /// <summary>
        /// Copies an existing file into the Api folder.
        /// </summary>
        private bool CopyExistingApiFileOnDisk(string dstCanonicalName, string srcCanonicalName,
            ICyComponentManager manager, ICyFileContainer container, CyAutoPmLibTplConfig config)
        {
            CyPrjMgmtFile file = CopyExistingOnDiskInFolder(CyPrjMgr.ApiFolderName,
                dstCanonicalName, srcCanonicalName, container as ICyFolderContainer);

            return (file != null);
        }

        /// <summary>
        /// Creates a new file, from a template or empty, in the Api folder.
        /// </summary>
        private bool CreateNewApiFileOnDisk(string canonicalName, string fileTemplate, ICyComponentManager manager, ICyFileContainer container, CyAutoPmNewComponentItemInfo info = null)
        {
            CyPrjMgmtFile file = CreateNewInFolderOnDisk(CyPrjMgr.ApiFolderName, canonicalName, fileTemplate, container as ICyFolderContainer);
            return (file != null);
        }

        /// <summary>
        /// Copies an existing file into the customizer folder.
        /// </summary>
        private bool CopyExistingCustomizerFileOnDisk(string dstCanonicalName, string srcCanonicalName,
            ICyComponentManager manager, ICyFileContainer container, CyAutoPmLibTplConfig config)
        {
            CyPrjMgmtFile file = CopyExistingOnDiskInFolder(CyPrjMgr.CustomizerFolderName,
                dstCanonicalName, srcCanonicalName, container as ICyFolderContainer);

            return (file != null);
        }

        /// <summary>
        /// Expands the customizer template by replacing the COMPONENT_NAME token with the component
        /// name from the library's selector. It writes the result to a temp file, creates the
        /// customizer-folder file from that temp file, then deletes the temp file. Any error along
        /// the way leaves file null, so the method returns false.
        /// </summary>
        private bool CreateNewCSharpCustomizerFileOnDisk(string canonicalName, string fileTemplate,
            ICyComponentManager manager, ICyFileContainer container, CyAutoPmNewComponentItemInfo info = null)
        {
            // GetTempFileName creates an empty file and returns its full path. Because that path
            // is rooted, Path.Combine returns it unchanged.
            string tempFile = Path.Combine(Path.GetTempPath(), Path.GetTempFileName());

            // Get comp name from the directory above the parent folder.
            CyErr err;

            DralaZaelector selector;
            string componentName;
            err = manager.Library.GetComponentSelector(canonicalName, out selector, out componentName);

            if (err.IsOk)
            {
                // template with tokens
                string template = Path.Combine(m_templatesDir, fileTemplate);
                string templateText;
                err = CyFile.ReadAllText(template, out templateText);

                if (err.IsOk)
                {
                    // tokens & replacements
                    CyDictionary<string, string> tokens =
                        new CyDictionary<string, string>(){
                            {"COMPONENT_NAME", componentName}
                        };

                    // merge tokens with replacments
                    string expandedText = CyTemplate.ExpandString(templateText, tokens);

                    // create temp output file
                    err = CyFile.WriteAllText(tempFile, expandedText);
                }
            }

            CyPrjMgmtFile file = null;
            if (err.IsOk)
            {
                // The temp file is passed as the template. Since it is rooted, joining it to
                // m_templatesDir in CreateNewInFolderOnDisk keeps the temp path as it is.
                file = CreateNewInFolderOnDisk(CyPrjMgr.CustomizerFolderName,
                    canonicalName, tempFile, container as ICyFolderContainer);
            }

            // delete tempFile
            err = CyFile.Delete(tempFile);

            return (file != null);
        }

        /// <summary>
        /// Creates a new file, from a template or empty, in the customizer folder.
        /// </summary>
        private bool CreateNewCustomizerFileOnDisk(string canonicalName, string fileTemplate, 
            ICyComponentManager manager, ICyFileContainer container, CyAutoPmNewComponentItemInfo info = null)
        {
            CyPrjMgmtFile file = CreateNewInFolderOnDisk(CyPrjMgr.CustomizerFolderName, canonicalName, fileTemplate, container as ICyFolderContainer);
            return (file != null);
        }


        /// <summary>
        /// Rejects extensions outside the DOCUMENTATION type list with a message. Otherwise it
        /// picks the template: the given one for .pdf, dummyChm.chm for .chm, and dummyHtml.html
        /// for any other valid extension. Example: a valid .xhtml name gets dummyHtml.html.
        /// </summary>
        private bool CreateNewDocumentationFileOnDisk(string canonicalName, string fileTemplate,
            ICyComponentManager manager, ICyFileContainer container, CyAutoPmNewComponentItemInfo info)
        {
            string ext = Path.GetExtension(canonicalName);
            bool valid = IsValidDocumentationExt(ext);
            if (!valid)
            {
                edt.InvalidExtn( CyApp.CurrentMsgMgr );
                return false;
            }

            if (!CyBasic.StringEqual(ext, ".pdf"))
            {                
                fileTemplate = CyBasic.StringEqual(ext, ".chm") ? CHM_FILE_TEMPLATE : HTML_FILE_TEMPLATE;
            }

            string template = Path.Combine(m_templatesDir, fileTemplate);
            return CreateNewOnDisk(canonicalName, template, manager, container, info);
        }

        /// <summary>
        /// Validates the source file's extension the same way, then copies it in as an existing
        /// file.
        /// </summary>
        private bool CopyExistingDocumentationFileOnDisk(string dstCanonicalName, string srcCanonicalName,
            ICyComponentManager manager, ICyFileContainer container, CyAutoPmLibTplConfig config)
        {
            string ext = Path.GetExtension(srcCanonicalName);
            bool valid = IsValidDocumentationExt(ext);
            if (!valid)
            {
                edt.InvalidExtn(CyApp.CurrentMsgMgr );              
                return false;
            }

            return CopyExistingOnDisk(dstCanonicalName, srcCanonicalName, manager, container, config);
        }

        /// <summary>
        /// True when extension matches any DOCUMENTATION extension under CyBasic.StringEqual; false
        /// when none match or the list is empty.
        /// </summary>
        private static bool IsValidDocumentationExt(string extension)
        {
            bool valid = false;
            foreach (string ext in CyComponentRepTypeInfo.GetFileExtensions(CyComponentRepTypeEnums.DOCUMENTATION))
            {
                if (CyBasic.StringEqual(extension, ext))
                {
                    valid = true;
                    break;
                }
            }
            return valid;
        }

        #region Code to handle dynamic toggling of breakpoint state for buttons when the editor which supports
        // breakpoints are toggled
        private void ToggleBookmarkClicked(object sender, NorleNo.Framework.CyCommandClickedEventArgs e)
        {
            // Toggles bookmarks on the current line of the selected document: if there is none, it
            // adds one; otherwise it removes every bookmark on that line. Documents that are not
            // margin-indicator documents are ignored. The indicators are copied to a list first,
            // so removing them does not change the sequence being read.
            ICyMarginIndicatorDocument iDoc = m_framework.SelectedDocument as ICyMarginIndicatorDocument;
            if (null != iDoc)
            {
                var indicatorList =
                    new List<CyBookmark>(iDoc.GetIndicatorsAt<CyBookmark>(iDoc.CurrentLine));

                if (indicatorList.Count == 0)
                {
                    m_framework.DocumentManager.AddIndicator(iDoc,
                        new CyBookmark(iDoc.CurrentLine));
                }
                else foreach (var indicator in indicatorList)
                    {
                        m_framework.DocumentManager.RemoveIndicator(indicator);
                    }
            }
        }

        /// <summary>
        /// Runs the handler given at registration, here ToggleBookmarkClicked, with the click's
        /// sender and arguments.
        /// </summary>
        public void Execute(EventHandler<CyCommandClickedEventArgs> handler, object sender, CyCommandClickedEventArgs e)
        {
            handler(sender, e);
        }

        /// <summary>
        /// Enables only the bookmark command, and only when a document is selected whose mode Init
        /// registered. Example: a document in XmlEditorMode passes, while one whose mode is not in
        /// m_modes fails.
        /// </summary>
        public bool IsValid(CyCommandID commandId)
        {
            return commandId == CyCommandIDs.EditToggleBookmarkId
                && m_framework.SelectedDocument != null
                && m_modes.Contains(m_framework.SelectedDocument.Mode);
        }
        #endregion
    }
}
