using System;
using System.Drawing;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace NorleNo.JalneMex
{
    /// <summary>
    /// Defines the field for a document in a PM project.
    /// </summary>
    public class CyAutoPmCompDoc : CyAutoMarshalByRefObject
    {
        /// <summary>
        /// Gets the name of the document.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public String Name { get; private set; }

        /// <summary>
        /// Gets the paths to the files associated with the document.
        /// </summary>
        /// <value>
        /// The paths.
        /// </value>
        public IEnumerable<String> Paths { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="CyAutoPmCompDoc"/> class.
        /// </summary>
        /// <param name="componentName">Name of the component</param>
        /// <param name="paths"> Paths of the files associated with this document.</param>
        public CyAutoPmCompDoc(String componentName, IEnumerable<String> paths)
        {
            // The sequence is stored by reference, so ContainsFile sees any later changes made to
            // it.
            Name = componentName;
            Paths = paths;
        }

        /// <summary>
        /// Return true if the documentation paths contains the specified filename.
        /// </summary>
        /// <param name="filename">The filename.</param>
        /// <returns>True if the filename exists; otherwise, false.</returns>
        public Boolean ContainsFile(String filename)
        {
            // Paths is enumerated on every call, and a null Paths throws here.
            foreach (String path in Paths)
            {
                // Only the file-name part of each path is compared, using an ordinal,
                // case-sensitive match. For example, "docs/a.pdf" matches "a.pdf" but not "A.pdf".
                if (String.Equals(Path.GetFileName(path), filename))
                {
                    return true;
                }
            }

            // An empty Paths, or no match, gives false.
            return false;
        }
    }

    /// <summary>
    /// Defines the field for a datasheet in a PM project.
    /// </summary>
    public class CyAutoPmProjectDatasheetDoc : CyAutoMarshalByRefObject
    {
        /// <summary>
        /// Gets the name of the datasheet
        /// </summary>
        public String Name { get; private set; }

        /// <summary>
        /// Gets the path to the pdf file.
        /// </summary>
        public String Path { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="CyAutoPmProjectDatasheetDoc" /> class.
        /// </summary>
        /// <param name="datasheetName"> The datasheet name. </param>
        /// <param name="path"> The path to the pdf file. </param>
        public CyAutoPmProjectDatasheetDoc(String datasheetName, String path)
        {
            // Both values are stored as given, with no check for null or empty.
            Name = datasheetName;
            Path = path;
        }
    }

    /// <summary>
    /// Common class defining the infromation on the the projects under the various templates.
    /// </summary>
    [Serializable]
    public abstract class CyAutoPmNewPrjInfo : CyAutoPmNewPrjWksInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CyAutoPmNewPrjInfo" /> class.
        /// </summary>
        /// <param name="wksName"> The workspace name. </param>
        /// <param name="prjName"> The project name. </param>
        /// <param name="wksOrPrjDir">
        /// The location where the workspace or project will be created.
        /// </param>
        /// <param name="tplVariety"> The template variety. </param>
        /// <param name="addToCurrentWks">
        /// Indicates whether the project should be added to the current workspace or whether the
        /// whole new workspace should be created as marked. If this method is passed in "True"
        /// value then a valid "currently" opened project must exist in the design manager. This
        /// project might for example be of a "starter" or a "library" type. If "False", then the wks
        /// will be created as a whole and the new project will be added to it.
        /// </param>
        protected CyAutoPmNewPrjInfo(String wksName, String prjName, String wksOrPrjDir,
                                     CyAutoPmNewPrjTemplateVariety tplVariety,
                                     Boolean addToCurrentWks)
            : base(wksName, prjName, wksOrPrjDir, tplVariety)
        {
            // When true, a project must already be open in the design manager for the settings to
            // be usable, as the parameter description states.
            AddToCurrentWks = addToCurrentWks;
        }

        /// <summary>
        /// Get whether AddToCurrentWks flag is set.
        /// </summary> 
        /// <returns> A bool indicating whether AddToCurrentWks flag is set,
        /// whether the project should be added to the current workspace or whether the
        /// whole new workspace should be created and the project added to it </returns>
        public Boolean AddToCurrentWks { get; private set; }
    }

    /// <summary>
    /// Common class defining the infromation on the the projects under the various templates.
    /// </summary> 
    public class CyAutoPmNewDsnPrjInfo : CyAutoPmNewPrjInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CyAutoPmNewDsnPrjInfo" /> class.
        /// with type of template as Empty, Part Number or Kit HW.
        /// </summary>
        /// <param name="wksName">The workspace name.</param>
        /// <param name="prjName">The project name.</param>
        /// <param name="wksOrPrjDir">The directory containing either the workspace or the project, depending on the addToCurrentWks flag</param>
        /// <param name="tplVariety">The template variety WORKSPACE, LIBRARY, DESIGN.</param>
        /// <param name="addToCurrentWks">
        /// The add to current WKS flag
        /// Indicates whether the project should be added to the current workspace or whether the
        /// whole new workspace should be created as marked. If this method is passed in "True"
        /// value then a valid "currently" opened project must exist in the design manager. This
        /// project might for example be of a "starter" or a "library" type. If "False", then the wks
        /// will be created as a whole and the new project will be added to it.
        /// </param>
        /// <param name="tplEmptyOrPrePopulated">The template type can be Empty, Part Number or Kit HW</param>
        /// <param name="partNumber">The part number.</param>
        /// <param name="kitHw">The kit hw.</param>
        /// <param name="moduleHw">The module hw.</param>
        private CyAutoPmNewDsnPrjInfo(String wksName, String prjName, String wksOrPrjDir,
                                      CyAutoPmNewPrjTemplateVariety tplVariety,
                                      Boolean addToCurrentWks,
                                      CyAutoPmNewPrjProjectTemplate tplEmptyOrPrePopulated,
                                      String partNumber, String kitHw, String moduleHw)
            :
                this(wksName, prjName, wksOrPrjDir, null, tplVariety, addToCurrentWks, tplEmptyOrPrePopulated, partNumber, kitHw, moduleHw)
        {
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="CyAutoPmNewDsnPrjInfo" /> class.
        /// with type of template as Empty, Part Number or Kit HW.
        /// </summary>
        /// <param name="wksName">The workspace name.</param>
        /// <param name="prjName">The project name.</param>
        /// <param name="wksOrPrjDir">The directory containing either the workspace or the project, depending on the addToCurrentWks flag</param>
        /// <param name="myTemplateName">The my template project name</param>
        /// <param name="tplVariety">The template variety WORKSPACE, LIBRARY, DESIGN.</param>
        /// <param name="addToCurrentWks">
        /// The add to current WKS flag
        /// Indicates whether the project should be added to the current workspace or whether the
        /// whole new workspace should be created as marked. If this method is passed in "True"
        /// value then a valid "currently" opened project must exist in the design manager. This
        /// project might for example be of a "starter" or a "library" type. If "False", then the wks
        /// will be created as a whole and the new project will be added to it.
        /// </param>
        /// <param name="tplEmptyOrPrePopulated">The template type can be Empty, Part Number or Kit HW</param>
        /// <param name="partNumber">The part number.</param>
        /// <param name="kitHw">The kit hw.</param>
        /// <param name="moduleHw">The module hw.</param>
        private CyAutoPmNewDsnPrjInfo(String wksName, String prjName, String wksOrPrjDir, string myTemplateName,
                                      CyAutoPmNewPrjTemplateVariety tplVariety,
                                      Boolean addToCurrentWks,
                                      CyAutoPmNewPrjProjectTemplate tplEmptyOrPrePopulated,
                                      String partNumber, String kitHw, String moduleHw)
            : base(wksName, prjName, wksOrPrjDir, tplVariety, addToCurrentWks)
        {
            // MyTemplateName is null whenever the shorter private constructor is used. Only the
            // FromTemplate factories set it, and they also force MY_TEMPLATES.
            MyTemplateName = myTemplateName;
            TemplateEmptyOrPrePopulated = tplEmptyOrPrePopulated;
            PartNumber = partNumber;
            // Each factory sets exactly one of PartNumber, KitHw or ModuleHw, and leaves the other
            // two null.
            KitHw = kitHw;
            ModuleHw = moduleHw;
        }

       /// <summary>
        /// Gets or sets the template empty or pre populated.
        /// </summary>
        /// <value>
        /// The template empty or pre populated.
        /// </value>
        public CyAutoPmNewPrjProjectTemplate TemplateEmptyOrPrePopulated { get; private set; }

        /// <summary>
        /// Gets or sets the part number.
        /// </summary>
        /// <value>
        /// The part number.
        /// </value>
        public String PartNumber { get; private set; }

        /// <summary>
        /// Gets or sets the _kit hw.
        /// </summary>
        /// <value>
        /// The _kit hw.
        /// </value>
        public String KitHw { get; private set; }

        /// <summary>
        /// Gets or sets the _module hw.
        /// </summary>
        /// <value>
        /// The _module hw.
        /// </value>
        public String ModuleHw { get; private set; }

        /// <summary>
        /// Gets or sets the name of my template submenu item. My Templates menus can be nested
        /// and this parameter contains the dotted "path" to the requested template.
        /// </summary>
        /// <value>
        /// The name of my template.
        /// </value>
        public String MyTemplateName { get; private set; }

        /// <summary>
        /// The info the New Project dialog makes: the part chosen, the title of the sheet template
        /// and the application type. The template caption names the kind of project, which this
        /// class already is.
        /// </summary>
        public CyAutoPmNewDsnPrjInfo(String prjName, String location, String tplName, String partNumber,
                                     String sheetTemplate, CyAutoPmAppType appType, Boolean addToCurrentWks, String wksName)
            : this(wksName, prjName, location, CyAutoPmNewPrjTemplateVariety.DESIGN, addToCurrentWks,
                   CyAutoPmNewPrjProjectTemplate.DefaultSchematic, partNumber, null, null)
        {
            SheetTemplate = sheetTemplate;
            ApplicationType = appType;
        }

        /// <summary>
        /// The title of the sheet template chosen in the New Project dialog.
        /// </summary>
        public String SheetTemplate { get; private set; }

        /// <summary>
        /// The application type chosen in the New Project dialog.
        /// </summary>
        public CyAutoPmAppType ApplicationType { get; private set; }

        /// <summary>
        /// Create a New Design Project with "Empty" template info in the same workspace as the current project
        /// </summary>
        /// <param name="prjName"> Project name </param>
        /// <param name="tpl"> The project template. </param>
        /// <param name="partNumber"> The part number. </param>
        /// <returns>the CyAutoPmNewDsnPrjInfo</returns>
        public static CyAutoPmNewDsnPrjInfo CreateInCurrentWksWithPartNumber(String prjName, CyAutoPmNewPrjProjectTemplate tpl, String partNumber)
        {
            // A null directory asks for the default location.
            return CreateInCurrentWksWithPartNumber(prjName, null, tpl, partNumber);
        }

        /// <summary>
        /// Create a New Design Project with "Empty" template info in the same workspace as the current project
        /// </summary>
        /// <param name="prjName"> Project name </param>
        /// <param name="prjDir"> Project directory or null for a default</param>
        /// <param name="tpl"> The project template. </param>
        /// <param name="partNumber"> The part number. </param>
        /// <returns> The <see cref="CyAutoPmNewDsnPrjInfo"/> </returns>
        public static CyAutoPmNewDsnPrjInfo CreateInCurrentWksWithPartNumber(String prjName, String prjDir, CyAutoPmNewPrjProjectTemplate tpl, String partNumber)
        {
            // The workspace name is null because the project joins the current workspace.
            return new CyAutoPmNewDsnPrjInfo(null, prjName, prjDir, CyAutoPmNewPrjTemplateVariety.DESIGN, true, tpl, partNumber, null, null);
        }

        /// <summary>
        /// Create a New Design Project with "Kit HW" template info in the same workspace as the current project
        /// </summary>
        /// <param name="prjName"> Project name </param>
        /// <param name="tpl"> The project template. </param>
        /// <param name="kitHw"> The kit hw.</param>
        /// <returns> The <see cref="CyAutoPmNewDsnPrjInfo"/> </returns>
        public static CyAutoPmNewDsnPrjInfo CreateInCurrentWksWithKitHw(String prjName, CyAutoPmNewPrjProjectTemplate tpl, String kitHw)
        {
            return CreateInCurrentWksWithKitHw(prjName, null, tpl, kitHw);
        }

        /// <summary>
        /// Create a New Design Project with "Kit HW" template info in the same workspace as the current project
        /// </summary>
        /// <param name="prjName">Project name</param>
        /// <param name="prjDir"> Project directory</param>
        /// <param name="tpl"> The project template. </param>
        /// <param name="kitHw"> The kit hw.</param>
        /// <returns>The <see cref="CyAutoPmNewDsnPrjInfo"/></returns>
        public static CyAutoPmNewDsnPrjInfo CreateInCurrentWksWithKitHw(String prjName, string prjDir, CyAutoPmNewPrjProjectTemplate tpl, String kitHw)
        {
            // Same shape as the part-number factory, with only KitHw set.
            return new CyAutoPmNewDsnPrjInfo(null, prjName, prjDir, CyAutoPmNewPrjTemplateVariety.DESIGN, true, tpl, null, kitHw, null);
        }

        /// <summary>
        /// Create a New Design Project with "Module HW" template info in the same workspace as the current project
        /// </summary>
        /// <param name="prjName">Project name</param>
        /// <param name="tpl"> The project template. </param>
        /// <param name="moduleHw"> The module hw.</param>
        /// <returns> The <see cref="CyAutoPmNewDsnPrjInfo"/> </returns>
        public static CyAutoPmNewDsnPrjInfo CreateInCurrentWksWithModuleHw(String prjName, CyAutoPmNewPrjProjectTemplate tpl, String moduleHw)
        {
            return CreateInCurrentWksWithModuleHw(prjName, null, tpl, moduleHw);
        }

        /// <summary>
        /// Create a New Design Project with "Module HW" template info in the same workspace as the current project
        /// </summary>
        /// <param name="prjName">Project name</param>
        /// <param name="prjDir"> Project directory</param>
        /// <param name="tpl"> The project template. </param>
        /// <param name="moduleHw"> The module hw.</param>
        /// <returns> The <see cref="CyAutoPmNewDsnPrjInfo"/> </returns>
        public static CyAutoPmNewDsnPrjInfo CreateInCurrentWksWithModuleHw(String prjName, string prjDir, CyAutoPmNewPrjProjectTemplate tpl, String moduleHw)
        {
            // Same shape as the part-number factory, with only ModuleHw set.
            return new CyAutoPmNewDsnPrjInfo(null, prjName, prjDir, CyAutoPmNewPrjTemplateVariety.DESIGN, true, tpl, null, null, moduleHw);
        }

        /// <summary>
        /// Create a New Design Project with "Empty" template info in the new workspace
        /// </summary>
        /// <param name="wksName">The workspace name.</param>
        /// <param name="prjName">The project name.</param>
        /// <param name="wksDir">The workspace location.</param>
        /// <param name="tpl"> The project template. </param>
        /// <param name="partNumber"> The part number. </param>
        /// <returns> The <see cref="CyAutoPmNewDsnPrjInfo"/> </returns>
        public static CyAutoPmNewDsnPrjInfo CreateInNewWksWithPartNumber(String wksName, String prjName, String wksDir, CyAutoPmNewPrjProjectTemplate tpl, String partNumber)
        {
            // Passing false means a whole new workspace named wksName is created at wksDir.
            return new CyAutoPmNewDsnPrjInfo(wksName, prjName, wksDir, CyAutoPmNewPrjTemplateVariety.DESIGN, false, tpl, partNumber, null, null);
        }

        /// <summary>
        /// Create a New Design Project with "Kit HW" template info in the new workspace
        /// </summary>
        /// <param name="wksName">The workspace name.</param>
        /// <param name="prjName">The project name.</param>
        /// <param name="wksDir">The workspace location.</param>
        /// <param name="tpl"> The project template. </param>
        /// <param name="kitHw"> The kit hw.</param>
        /// <returns> The <see cref="CyAutoPmNewDsnPrjInfo"/> </returns>
        public static CyAutoPmNewDsnPrjInfo CreateInNewWksWithKitHw(String wksName, String prjName, String wksDir, CyAutoPmNewPrjProjectTemplate tpl, String kitHw)
        {
            return new CyAutoPmNewDsnPrjInfo(wksName, prjName, wksDir, CyAutoPmNewPrjTemplateVariety.DESIGN, false, tpl, null, kitHw, null);
        }

        /// <summary>
        /// Create a New Design Project with "Module HW" template info in the new workspace
        /// </summary>
        /// <param name="wksName">The workspace name.</param>
        /// <param name="prjName">The project name.</param>
        /// <param name="wksDir">The workspace location.</param>
        /// <param name="tpl"> The project template. </param>
        /// <param name="moduleHw"> The module hw.</param>
        /// <returns> The <see cref="CyAutoPmNewDsnPrjInfo"/> </returns>
        public static CyAutoPmNewDsnPrjInfo CreateInNewWksWithModuleHw(String wksName, String prjName, String wksDir, CyAutoPmNewPrjProjectTemplate tpl, String moduleHw)
        {
            return new CyAutoPmNewDsnPrjInfo(wksName, prjName, wksDir, CyAutoPmNewPrjTemplateVariety.DESIGN, false, tpl, null, null, moduleHw);
        }

        /// <summary>
        /// Create a New Design Project with "Part Number" template info in the same workspace as the current project
        /// </summary>
        /// <param name="prjName">The new project name.</param>
        /// <param name="prjDir">The new project location.</param>
        /// <param name="templateName">The template name.</param>
        /// <param name="partNumber">The part number.</param>
        /// <returns> The <see cref="CyAutoPmNewDsnPrjInfo"/> </returns>
        public static CyAutoPmNewDsnPrjInfo CreateInCurrentWksWithPartNumberFromTemplate(String prjName, string prjDir, String templateName, String partNumber)
        {
            // The template kind is always MY_TEMPLATES here. templateName is the dotted path to
            // the nested template.
            return new CyAutoPmNewDsnPrjInfo(null, prjName, prjDir, templateName, CyAutoPmNewPrjTemplateVariety.DESIGN, true, CyAutoPmNewPrjProjectTemplate.MY_TEMPLATES, partNumber, null, null);
        }

        /// <summary>
        /// Create a New Design Project with "Kit HW" template info in the same workspace as the current project
        /// </summary>
        /// <param name="prjName">The new project name.</param>
        /// <param name="prjDir">The new project location.</param>
        /// <param name="templateName">The template name.</param>
        /// <param name="kitHw">The kit hw.</param>
        /// <returns> The <see cref="CyAutoPmNewDsnPrjInfo"/> </returns>
        public static CyAutoPmNewDsnPrjInfo CreateInCurrentWksWithKitHwFromTemplate(String prjName, string prjDir, String templateName, String kitHw)
        {
            return new CyAutoPmNewDsnPrjInfo(null, prjName, prjDir, templateName, CyAutoPmNewPrjTemplateVariety.DESIGN, true, CyAutoPmNewPrjProjectTemplate.MY_TEMPLATES, null, kitHw, null);
        }

        /// <summary>
        /// Create a New Design Project with "Module HW" template info in the same workspace as the current project
        /// </summary>
        /// <param name="prjName">The new project name.</param>
        /// <param name="prjDir">The new project location.</param>
        /// <param name="templateName">The template name.</param>
        /// <param name="moduleHw">The module hw.</param>
        /// <returns> The <see cref="CyAutoPmNewDsnPrjInfo"/> </returns>
        public static CyAutoPmNewDsnPrjInfo CreateInCurrentWksWithModuleHwFromTemplate(String prjName, string prjDir, String templateName, String moduleHw)
        {
            return new CyAutoPmNewDsnPrjInfo(null, prjName, prjDir, templateName, CyAutoPmNewPrjTemplateVariety.DESIGN, true, CyAutoPmNewPrjProjectTemplate.MY_TEMPLATES, null, null, moduleHw);
        }

        /// <summary>
        /// Create a New Design Project with "Part Number" template info in the new workspace
        /// </summary>
        /// <param name="wksName">The new workspace name.</param>
        /// <param name="prjName">The new project name.</param>
        /// <param name="wksDir">The new workspace location.</param>
        /// <param name="templateName">The template name.</param>
        /// <param name="partNumber">The part number.</param>
        /// <returns> The <see cref="CyAutoPmNewDsnPrjInfo"/> </returns>
        public static CyAutoPmNewDsnPrjInfo CreateInNewWksWithPartNumberFromTemplate(String wksName, String prjName, String wksDir, String templateName, String partNumber)
        {
            // New workspace plus a named template; only PartNumber among the hardware fields is
            // set.
            return new CyAutoPmNewDsnPrjInfo(wksName, prjName, wksDir, templateName, CyAutoPmNewPrjTemplateVariety.DESIGN, false, CyAutoPmNewPrjProjectTemplate.MY_TEMPLATES, partNumber, null, null);
        }

        /// <summary>
        /// Create a New Design Project with "Kit HW" template info in the new workspace
        /// </summary>
        /// <param name="wksName">The new workspace name.</param>
        /// <param name="prjName">The new project name.</param>
        /// <param name="wksDir">The new workspace location.</param>
        /// <param name="templateName">The template name.</param>
        /// <param name="kitHw">The kit hw.</param>
        /// <returns> The <see cref="CyAutoPmNewDsnPrjInfo"/> </returns>
        public static CyAutoPmNewDsnPrjInfo CreateInNewWksWithKitHwFromTemplate(String wksName, String prjName, String wksDir, String templateName, String kitHw)
        {
            return new CyAutoPmNewDsnPrjInfo(wksName, prjName, wksDir, templateName, CyAutoPmNewPrjTemplateVariety.DESIGN, false, CyAutoPmNewPrjProjectTemplate.MY_TEMPLATES, null, kitHw, null);
        }

        /// <summary>
        /// Create a New Design Project with "Module HW" template info in the new workspace
        /// </summary>
        /// <param name="wksName">The new workspace name.</param>
        /// <param name="prjName">The new project name.</param>
        /// <param name="wksDir">The new workspace location.</param>
        /// <param name="templateName">The template name.</param>
        /// <param name="moduleHw">The module hw.</param>
        /// <returns> The <see cref="CyAutoPmNewDsnPrjInfo"/> </returns>
        public static CyAutoPmNewDsnPrjInfo CreateInNewWksWithModuleHwFromTemplate(String wksName, String prjName, String wksDir, String templateName, String moduleHw)
        {
            return new CyAutoPmNewDsnPrjInfo(wksName, prjName, wksDir, templateName, CyAutoPmNewPrjTemplateVariety.DESIGN, false, CyAutoPmNewPrjProjectTemplate.MY_TEMPLATES, null, null, moduleHw);
        }
    }

    /// <summary>
    /// Class defining the infromation on the the projects under the various templates.
    /// </summary>
    public class CyAutoPmNewLibPrjInfo : CyAutoPmNewPrjInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CyAutoPmNewLibPrjInfo" /> class.
        /// with type of Library.
        /// </summary>
        /// <param name="wksName">The workspace name.</param>
        /// <param name="prjName">The project name.</param>
        /// <param name="prjDir">The directory of the project.</param>
        /// <param name="addToCurrentWks">
        /// The add to current WKS flag
        /// Indicates whether the project should be added to the current workspace or whether the
        /// whole new workspace should be created as marked. If this method is passed in "True"
        /// value then a valid "currently" opened project must exist in the design manager. This
        /// project might for example be of a "starter" or a "library" type. If "False", then the wks
        /// will be created as a whole and the new project will be added to it.
        /// </param>
        /// <param name="procs">The list of processors.</param>
        private CyAutoPmNewLibPrjInfo(String wksName, String prjName, string prjDir, Boolean addToCurrentWks, IEnumerable<String> procs)
            : base(wksName, prjName, prjDir, CyAutoPmNewPrjTemplateVariety.LIBRARY, addToCurrentWks)
        {
            // The sequence is stored without copying or null checks.
            Processors = procs;
        }

        /// <summary>
        /// Gets or sets the _processors.
        /// </summary>
        /// <value>
        /// The _processors.
        /// </value>
        public IEnumerable<String> Processors { get; private set; }

        /// <summary>
        /// The info the New Project dialog makes; the dialog itself adds the dependency on the
        /// chosen project, so no processors are named here.
        /// </summary>
        public CyAutoPmNewLibPrjInfo(String prjName, String location, String tplName, ICyAutoPmPrj depPrj,
                                     Boolean addToCurrentWks, String wksName)
            : this(wksName, prjName, location, addToCurrentWks, new String[0])
        {
        }

        /// <summary>
        /// Create a new library project in the current workspace that automatically chooses location based on where
        /// the current project was created.
        /// </summary>
        /// <param name="prjName">The project name.</param>
        /// <param name="prjProcs">The project processors.</param>
        /// <returns> The <see cref="CyAutoPmNewLibPrjInfo"/> </returns>
        public static CyAutoPmNewLibPrjInfo CreateInCurrentWks(String prjName, IEnumerable<String> prjProcs)
        {
            // Both the workspace name and the directory are null, so the location follows the
            // current project.
            return new CyAutoPmNewLibPrjInfo(null, prjName, null, true, prjProcs);
        }

        /// <summary>
        /// Create a new library project in a new workspace
        /// </summary>
        /// <param name="wksName">The workspace name.</param>
        /// <param name="prjName">The project name.</param>
        /// <param name="wksDir">The workspace location.</param>
        /// <param name="prjProcs">The project processors.</param>
        /// <returns> The <see cref="CyAutoPmNewLibPrjInfo"/> </returns>
        public static CyAutoPmNewLibPrjInfo CreateInNewWks(String wksName, String prjName, String wksDir,
                                                           IEnumerable<String> prjProcs)
        {
            return new CyAutoPmNewLibPrjInfo(wksName, prjName, wksDir, false, prjProcs);
        }

        /// <summary>
        /// Create a new library project in the current workspace that automatically chooses location based on where
        /// the current project was created.
        /// </summary>
        /// <param name="prjName">The project name.</param>
        /// <returns> The <see cref="CyAutoPmNewLibPrjInfo"/> </returns>
        public static CyAutoPmNewLibPrjInfo CreateInCurrentWks(String prjName)
        {
            // The overloads without processors default to a single-entry list, "CortexM0".
            return new CyAutoPmNewLibPrjInfo(null, prjName, null, true, new String[] { "CortexM0" });
        }

        /// <summary>
        /// Create a new library project in a new workspace
        /// </summary>
        /// <param name="wksName">The workspace name.</param>
        /// <param name="prjName">The project name.</param>
        /// <param name="wksDir">The workspace location.</param>
        /// <returns> The <see cref="CyAutoPmNewLibPrjInfo"/> </returns>
        public static CyAutoPmNewLibPrjInfo CreateInNewWks(String wksName, String prjName, String wksDir)
        {
            // Same default processor list as the current-workspace overload.
            return new CyAutoPmNewLibPrjInfo(wksName, prjName, wksDir, false, new String[] { "CortexM0" });
        }
    }

    /// <summary>
    /// Class defining the information on the starter projects
    /// </summary>
    public class CyAutoPmNewStarterPrjInfo : CyAutoPmNewPrjInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CyAutoPmNewStarterPrjInfo" /> class.
        /// with type of Starter.
        /// </summary>
        /// <param name="examplePrj">The example project.</param>
        /// <param name="wksOrPrjDir"> The directory containing the new project, if creating in an existing workspace, the option set by the addToCurrentWks flag</param>
        /// <param name="addToCurrentWks">
        /// The add to current WKS flag
        /// Indicates whether the project should be added to the current workspace or whether the
        /// whole new workspace should be created as marked. If this method is passed in "True"
        /// value then a valid "currently" opened project must exist in the design manager. This
        /// project might for example be of a "starter" or a "library" type. If "False", then the wks
        /// will be created as a whole and the new project will be added to it.
        /// </param>
        /// <param name="partNumber">The part number.</param>
        /// <param name="kitHw">The kit hw.</param>
        /// <param name="moduleHw">The module hw.</param>
        private CyAutoPmNewStarterPrjInfo(ICyAutoPmExPrj examplePrj, String wksOrPrjDir,
                                          Boolean addToCurrentWks, String partNumber, String kitHw,
                                          String moduleHw)
            :
                base(null, null, wksOrPrjDir, CyAutoPmNewPrjTemplateVariety.STARTER_DESIGN, addToCurrentWks)
        {
            // No workspace or project name is passed to the base, so both stay null for starter
            // projects.
            CodeExample = examplePrj;
            // Each factory sets exactly one of PartNumber, KitHw or ModuleHw.
            PartNumber = partNumber;
            KitHw = kitHw;
            ModuleHw = moduleHw;
        }

        /// <summary>
        /// Gets or sets the code example.
        /// </summary>
        /// <value>
        /// The code example.    
        /// </value>
        public ICyAutoPmExPrj CodeExample { get; set; }

        /// <summary>
        /// Gets or sets the part number.
        /// </summary>
        /// <value>
        /// The part number.
        /// </value>
        public String PartNumber { get; private set; }

        /// <summary>
        /// Gets or sets the _kit hw.
        /// </summary>
        /// <value>
        /// The _kit hw.
        /// </value>
        public String KitHw { get; private set; }

        /// <summary>
        /// Gets or sets the _module hw.
        /// </summary>
        /// <value>
        /// The _module hw.
        /// </value>
        public String ModuleHw { get; private set; }

        /// <summary>
        /// Create a New Starter Project with "Part Number" template info in the same workspace as the current project.
        /// </summary>
        /// <param name="examplePrj">Example Project</param>
        /// <param name="partNumber">Part Number</param>
        /// <returns> The <see cref="CyAutoPmNewStarterPrjInfo"/> </returns>
        public static CyAutoPmNewStarterPrjInfo CreateInCurrentWksWithPartNumber(ICyAutoPmExPrj examplePrj, String partNumber)
        {
            // Null directory and true flag: the project is added to the current workspace.
            return new CyAutoPmNewStarterPrjInfo(examplePrj, null, true, partNumber, null, null);
        }

        /// <summary>
        /// Create a New Starter Project with "Part Number" template info in the new workspace.
        /// </summary>
        /// <param name="examplePrj">Example Project</param>
        /// <param name="wksDir">The directory to save the new project.</param>
        /// <param name="partNumber">Part Number</param>
        /// <returns> The <see cref="CyAutoPmNewStarterPrjInfo"/> </returns>
        public static CyAutoPmNewStarterPrjInfo CreateInNewWksWithPartNumber(ICyAutoPmExPrj examplePrj, string wksDir, String partNumber)
        {
            // wksDir is the only location given, and false requests a new workspace.
            return new CyAutoPmNewStarterPrjInfo(examplePrj, wksDir, false, partNumber, null, null);
        }

        /// <summary>
        /// Create a New Starter Project with "Kit HW" template info in the same workspace as the current project.
        /// </summary>
        /// <param name="examplePrj">Example Project</param>
        /// <param name="kitHw">Kit Hardware</param>
        /// <returns> The <see cref="CyAutoPmNewStarterPrjInfo"/> </returns>
        public static CyAutoPmNewStarterPrjInfo CreateInCurrentWksWithKitHw(ICyAutoPmExPrj examplePrj, String kitHw)
        {
            return new CyAutoPmNewStarterPrjInfo(examplePrj, null, true, null, kitHw, null);
        }

        /// <summary>
        /// Create a New Starter Project with "Module HW" template info in the same workspace as the current project.
        /// </summary>
        /// <param name="examplePrj">Example Project</param>
        /// <param name="moduleHw">Module Hardware</param>
        /// <returns> The <see cref="CyAutoPmNewStarterPrjInfo"/> </returns>
        public static CyAutoPmNewStarterPrjInfo CreateInCurrentWksWithModuleHw(ICyAutoPmExPrj examplePrj, String moduleHw)
        {
            return new CyAutoPmNewStarterPrjInfo(examplePrj, null, true, null, null, moduleHw);
        }

        /// <summary>
        /// Create a New Starter Project with "KitHw" template info in the new workspace.
        /// </summary>
        /// <param name="examplePrj">Example Project</param>
        /// <param name="wksDir">The directory to save the new project.</param>
        /// <param name="kitHw">Kit Hardware</param>
        /// <returns> The <see cref="CyAutoPmNewStarterPrjInfo"/> </returns>
        public static CyAutoPmNewStarterPrjInfo CreateInNewWksWithKitHw(ICyAutoPmExPrj examplePrj, string wksDir, String kitHw)
        {
            return new CyAutoPmNewStarterPrjInfo(examplePrj, wksDir, false, null, kitHw, null);
        }

        /// <summary>
        /// Create a New Starter Project with "Module HW" template info in the new workspace.
        /// </summary>
        /// <param name="examplePrj">Example Project</param>
        /// <param name="wksDir">The directory to save the new project.</param>
        /// <param name="moduleHw">Module Hardware</param>
        /// <returns> The <see cref="CyAutoPmNewStarterPrjInfo"/> </returns>
        public static CyAutoPmNewStarterPrjInfo CreateInNewWksWithModuleHw(ICyAutoPmExPrj examplePrj, string wksDir, String moduleHw)
        {
            return new CyAutoPmNewStarterPrjInfo(examplePrj, wksDir, false, null, null, moduleHw);
        }
    }

    /// <summary>
    /// Class defining the infromation on the IDE exports.
    /// </summary>
    [Serializable]
    public class CyAutoPmIdeExportInfo : CyAutoMarshalByRefObject
    {
        /// <summary>
        /// Gets or sets the type of the ides.
        /// </summary>
        /// <value>
        /// The type of the ide.
        /// </value>
        public String IdeType { get; private set; }

        /// <summary>
        /// Gets or sets the _name of the wks.
        /// </summary>
        /// <value>
        /// The _name of the wks.
        /// </value>
        public String WorkspaceName { get; private set; }

        /// <summary>
        /// Gets or sets the _name of the prj.
        /// </summary>
        /// <value>
        /// The _name of the prj.
        /// </value>
        public String ProjectName { get; private set; }

        /// <summary>
        /// Gets or sets the _location.
        /// </summary>
        /// <value>
        /// The _location.
        /// </value>
        public String Location { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [is merge].
        /// </summary>
        /// <value>
        /// <c>true</c> if [is merge]; otherwise, <c>false</c>.
        /// </value>
        public bool IsMerge { get; private set; }

        /// <summary>
        /// Gets or sets the _toolchain.
        /// </summary>
        /// <value>
        /// The _toolchain.
        /// </value>
        public string Toolchain { get; private set; }

        /// <summary>
        /// Gets or sets the _files to export.
        /// </summary>
        /// <value>
        /// The _files to export.
        /// </value>
        public IEnumerable<String> FilesToExport { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether [add datasheet to pack].
        /// </summary>
        /// <value>
        /// <c>true</c> if [add datasheet to pack]; otherwise, <c>false</c>.
        /// </value>
        public Boolean AddDatasheetToPack { get; set; }

        /// <summary>
        /// Gets or sets the packtools INI path.
        /// </summary>
        /// <value>
        /// The _packtools INI path.
        /// </value>
        public String PackToolsIniPath { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [pack install DVP].
        /// </summary>
        /// <value>
        /// <c>true</c> if [pack install DVP]; otherwise, <c>false</c>.
        /// </value>
        public Boolean PackInstallDvp { get; set; }

        /// <summary>
        /// Gets or sets the pack vendor.
        /// </summary>
        /// <value>
        /// The pack vendor.
        /// </value>
        public String PackVendor { get; set; }

        /// <summary>
        /// Gets or sets the pack name.
        /// </summary>
        /// <value>
        /// The pack name.
        /// </value>
        public String PackName { get; set; }

        /// <summary>
        /// Gets or sets the pack version major.
        /// </summary>
        /// <value>
        /// The pack version major.
        /// </value>
        public Int32 PackMajor { get; set; }

        /// <summary>
        /// Gets or sets the pack version minor.
        /// </summary>
        /// <value>
        /// The pack version minor.
        /// </value>
        public Int32 PackMinor { get; set; }

        /// <summary>
        /// Gets or sets the pack version revision.
        /// </summary>
        /// <value>
        /// The pack version revision.
        /// </value>
        public Int32 PackRevision { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="CyAutoPmIdeExportInfo" /> class.
        /// For exports to IDE which do not need a packtools + toolchain selection, this function is the constructor function to use.
        /// </summary>
        /// <param name="ideType">Type of the ide.</param>
        /// <param name="wksName">The wks name.</param>
        /// <param name="prjName">The prj name.</param>
        /// <param name="location">The location.</param>
        public CyAutoPmIdeExportInfo(string ideType, string wksName, string prjName, string location)
            : this(ideType, wksName, prjName, location, false, null, null, false, null, false, null, null, 0, 0, 0)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CyAutoPmIdeExportInfo" /> class.
        /// For exports to uVision using the software pack methodology.
        /// Use this constructor for export initialization.
        /// </summary>
        /// <param name="location">The location.</param>
        /// <param name="wksName">Name of the WKS.</param>
        /// <param name="prjName">Name of the PRJ.</param>
        /// <param name="filesToExport">The files to export.</param>
        /// <param name="packAddDatasheet">if set to <c>true</c> [pack add datasheet].</param>
        /// <param name="packToolsIniPath">The pack tools INI path.</param>
        /// <param name="packInstallDvp">if set to <c>true</c> [pack install DVP].</param>
        /// <param name="packVendor">The pack vendor.</param>
        /// <param name="packName">Name of the pack.</param>
        /// <param name="packMajor">The pack major.</param>
        /// <param name="packMinor">The pack minor.</param>
        /// <param name="packRevision">The pack revision.</param>
        public CyAutoPmIdeExportInfo(string location, string wksName, string prjName, IEnumerable<String> filesToExport,
            Boolean packAddDatasheet, String packToolsIniPath, Boolean packInstallDvp,
            String packVendor, String packName, Int32 packMajor, Int32 packMinor, Int32 packRevision)
            : this("uVisionSoftwarePack", wksName, prjName, location, false, null, filesToExport, packAddDatasheet, packToolsIniPath, packInstallDvp,
                packVendor, packName, packMajor, packMinor, packRevision)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CyAutoPmIdeExportInfo" /> class.
        /// For exports to IDE which do not need a packtools selection, this function is the constructor function to use.
        /// </summary>
        /// <param name="ideType">Type of the ide.</param>
        /// <param name="wksName">The wks name.</param>
        /// <param name="prjName">The prj name.</param>
        /// <param name="location">The location.</param>
        /// <param name="toolchain">The toolchain.</param>
        /// <param name="filesToExport">The files to export.</param>
        public CyAutoPmIdeExportInfo(string ideType, string wksName, string prjName, string location, string toolchain, IEnumerable<String> filesToExport)
            : this(ideType, wksName, prjName, location, false, toolchain, filesToExport, false, null, false, null, null, 0, 0, 0)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CyAutoPmIdeExportInfo" /> class.
        /// This constructor function is for use primarily by the design manager and not
        /// with the automation API (exports for those IDEsshould happen through a different API function.)
        /// </summary>
        /// <param name="ideType">Type of the ide.</param>
        /// <param name="wksName">The wks name.</param>
        /// <param name="prjName">The prj name.</param>
        /// <param name="location">The location.</param>
        /// <param name="packAddDatasheet">if set to <c>true</c> [pack add datasheet].</param>
        /// <param name="packToolsIniPath">The pack tools INI path.</param>
        /// <param name="packInstallDvp">if set to <c>true</c> [pack install DVP].</param>
        /// <param name="packVendor">The pack vendor.</param>
        /// <param name="packName">Name of the pack.</param>
        /// <param name="packMajor">The pack major.</param>
        /// <param name="packMinor">The pack minor.</param>
        /// <param name="packRevision">The pack revision.</param>
        public CyAutoPmIdeExportInfo(string ideType, string wksName, string prjName, string location, string toolchain, IEnumerable<String> filesToExport,
            Boolean packAddDatasheet, String packToolsIniPath, Boolean packInstallDvp,
            String packVendor, String packName, Int32 packMajor, Int32 packMinor, Int32 packRevision)
            : this(ideType, wksName, prjName, location, false, toolchain, filesToExport, packAddDatasheet, packToolsIniPath, packInstallDvp,
                packVendor, packName, packMajor, packMinor, packRevision)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CyAutoPmIdeExportInfo" /> class.
        /// Private constructor.
        /// </summary>
        /// <param name="ideType">Type of the ide.</param>
        /// <param name="wksName">The wks name.</param>
        /// <param name="prjName">The prj name.</param>
        /// <param name="location">The location.</param>
        /// <param name="isMerge">if set to <c>true</c> [is merge].</param>
        /// <param name="toolchain">The toolchain.</param>
        /// <param name="filesToExport">The files to export.</param>
        /// <param name="packAddDatasheet">if set to <c>true</c> [pack add datasheet].</param>
        /// <param name="packToolsIniPath">The pack tools INI path.</param>
        /// <param name="packInstallDvp">if set to <c>true</c> [pack install DVP].</param>
        /// <param name="packVendor">The pack vendor.</param>
        /// <param name="packName">Name of the pack.</param>
        /// <param name="packMajor">The pack major.</param>
        /// <param name="packMinor">The pack minor.</param>
        /// <param name="packRevision">The pack revision.</param>
        private CyAutoPmIdeExportInfo(string ideType, string wksName, string prjName, string location, bool isMerge, string toolchain, IEnumerable<String> filesToExport,
            Boolean packAddDatasheet, String packToolsIniPath, Boolean packInstallDvp,
            String packVendor, String packName, Int32 packMajor, Int32 packMinor, Int32 packRevision)
        {
            // IsMerge is false from every public constructor, because each of them passes false.
            IdeType = ideType;
            WorkspaceName = wksName;
            ProjectName = prjName;
            Location = location;
            IsMerge = isMerge;
            Toolchain = toolchain;
            // The file list is stored by reference, and it is null from the four-argument
            // constructor.
            FilesToExport = filesToExport;

            AddDatasheetToPack = packAddDatasheet;
            PackToolsIniPath = packToolsIniPath;
            PackInstallDvp = packInstallDvp;
            PackVendor = packVendor;
            PackName = packName;
            // The pack version parts are zero when a constructor without pack settings is used.
            PackMajor = packMajor;
            PackMinor = packMinor;
            PackRevision = packRevision;
        }
    }

    /// <summary>
    /// Archive information class.
    /// </summary>
    [Serializable]
    public class CyAutoPmArchiveInfo : CyAutoMarshalByRefObject
    {
        /// <summary>
        /// Gets or sets the destination.
        /// </summary>
        /// <value>
        /// The destination.
        /// </value>
        public String Destination { get; private set; }

        /// <summary>
        /// Gets a value indicating whether [compress archive].
        /// </summary>
        /// <value>
        /// <c>true</c> if [compress archive]; otherwise, <c>false</c>.
        /// </value>
        public Boolean CompressArchive { get; private set; }

        /// <summary>
        /// Gets the archive level.
        /// </summary>
        /// <value>
        /// The archive level.
        /// </value>
        public CyAutoPmArchiveLevel ArchiveLevel { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this instance is bundle.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is bundle; otherwise, <c>false</c>.
        /// </value>
        public Boolean IsBundle { get { return !String.IsNullOrEmpty(BundleName); } }

        /// <summary>
        /// Gets the name of the bundle.
        /// </summary>
        /// <value>
        /// The name of the bundle.
        /// </value>
        public String BundleName { get; private set; }

        /// <summary>
        /// Gets a value indicating whether [include STD cy libraries].
        /// </summary>
        /// <value>
        /// <c>true</c> if [include STD cy libraries]; otherwise, <c>false</c>.
        /// </value>
        public Boolean IncludeStdCyLibraries { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="CyAutoPmArchiveInfo"/> class.
        /// </summary>
        /// <param name="destination">The destination.</param>
        /// <param name="compressArchive">if set to <c>true</c> [compress archive].</param>
        /// <param name="archiveLevel">The archive level.</param>
        public CyAutoPmArchiveInfo(string destination, bool compressArchive, CyAutoPmArchiveLevel archiveLevel)
        {
            // The bundle name stays null here, so IsBundle is false for this constructor.
            Destination = destination;
            CompressArchive = compressArchive;
            ArchiveLevel = archiveLevel;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CyAutoPmArchiveInfo" /> class.
        /// </summary>
        /// <param name="destination">The destination.</param>
        /// <param name="compressArchive">if set to <c>true</c> [compress archive].</param>
        /// <param name="bundleName">Name of the bundle.</param>
        /// <param name="incStdCyLib">if set to <c>true</c> [inc STD cy library].</param>
        public CyAutoPmArchiveInfo(string destination, bool compressArchive, String bundleName, bool incStdCyLib)
            : this(destination, compressArchive, CyAutoPmArchiveLevel.Minimal)
        {
            // Bundle archives always use the Minimal level set by the chained constructor.
            // IsBundle is true only if bundleName is non-empty.
            BundleName = bundleName;
            IncludeStdCyLibraries = incStdCyLib;
        }
    }

    /// <summary>
    /// Class defining the information on the projects to add
    /// </summary>
    public class CyAutoPmAddExPrjInfo : CyAutoMarshalByRefObject
    {
        /// <summary>
        /// Gets the name of the project to add.
        /// </summary>
        /// <value>
        /// The project name.
        /// </value>
        public String PrjName { get; private set; }
        /// <summary>
        /// Gets the name of the workspace to add project to.
        /// </summary>
        /// <value>
        /// The _wks name.
        /// </value>
        public String WksName { get; private set; }
        /// <summary>
        /// Gets the project to add.
        /// </summary>
        /// <value>
        /// The _prj to open.
        /// </value>
        public ICyAutoPmExPrj ProjectToAdd { get; private set; }
        /// <summary>
        /// Gets a value indicating whether this instance is add to new workspace.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is add to new workspace; otherwise, <c>false</c>.
        /// </value>
        public Boolean IsAddToNewWorkspace { get; private set; }
        /// <summary>
        /// Gets the target canonical path where the project will be copied.
        /// </summary>
        /// <value>
        /// The target canonical path.
        /// </value>
        public String TargetCanonicalPath { get; private set; }

        /// <summary>
        /// Gets the project 'Device Family Name' entered as a Symbol attribute for existing projects.
        /// </summary>
        /// <value>The 'Device Family Name' of the project.</value>
        public String ProjectDeviceFamilyName { get; private set; }
        
        /// <summary>
        /// Private Constructor used by publics constructors
        /// </summary>
        /// <param name="prjName"> The project name. </param>
        /// <param name="wksName"> The workspace name. </param>
        /// <param name="prjToOpen">The project to open.</param>
        /// <param name="targetCanonicalPath">The target canonical path.</param>
        /// <param name="addToNewWks">
        /// The add to new WKS flag
        /// Indicates whether the project will belong to a new or an existing workspace.
        /// </param>
        /// <param name="projectDeviceFamilyName">The 'Device Family Name' of the project set in the GUI.</param>
        private CyAutoPmAddExPrjInfo(String prjName, String wksName, ICyAutoPmExPrj prjToOpen,
            String targetCanonicalPath, Boolean addToNewWks, String projectDeviceFamilyName)
        {
            // The public constructor without a workspace passes a null workspace name and null
            // target path, with addToNewWks false, which means the default location. The other
            // public constructor passes true.
            PrjName = prjName;
            WksName = wksName;
            ProjectToAdd = prjToOpen;
            TargetCanonicalPath = targetCanonicalPath;
            IsAddToNewWorkspace = addToNewWks;
            // The family name is stored as given, with no check for null or empty.
            ProjectDeviceFamilyName = projectDeviceFamilyName;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CyAutoPmAddExPrjInfo"/> class.
        /// No location information so copy to default location.
        /// </summary>
        /// <param name="prjName">The project name.</param>
        /// <param name="prjToOpen">The project to open.</param>
        /// <param name="projectDeviceFamilyName">The project 'Device Family Name' entered as a Symbol attribute for existing projects.</param>
        public CyAutoPmAddExPrjInfo(String prjName, ICyAutoPmExPrj prjToOpen, String projectDeviceFamilyName)
            : this(prjName, null, prjToOpen, null, false, projectDeviceFamilyName)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="CyAutoPmAddExPrjInfo"/> class.
        /// Project copied to a new workspace.
        /// </summary>
        /// <param name="prjName">The project name.</param>
        /// <param name="wksName">The workspace name.</param>
        /// <param name="prjToOpen">The project to open.</param>
        /// <param name="targetCanonicalPath">The target canonical path.</param>
        /// <param name="projectDeviceFamilyName">The project 'Device Family Name' entered as a Symbol attribute for existing projects.</param>
        public CyAutoPmAddExPrjInfo(String prjName, String wksName, ICyAutoPmExPrj prjToOpen, String targetCanonicalPath, String projectDeviceFamilyName)
            : this(prjName, wksName, prjToOpen, targetCanonicalPath, true, projectDeviceFamilyName)
        { }
    }


    /// <summary>
    /// Specify one or more filters to assist in locating a desired project.
    /// </summary>
    public class CyAutoPmExPrjFilterInfo : CyAutoMarshalByRefObject
    {
        /// <summary>
        /// Gets or sets the primary container filter.
        /// </summary>
        /// <value>
        /// The primary container filter.
        /// </value>
        public String PrimaryContainerFilter { get; private set; }
        /// <summary>
        /// Gets or sets the keyword filter.
        /// </summary>
        /// <value>
        /// The keyword filter.
        /// </value>
        public String[] KeywordsFilter { get; set; }

        /// <summary>
        /// Gets or sets the name of the project filter.
        /// </summary>
        /// <value>
        /// The name of the project filter.
        /// </value>
        [Obsolete("The project name must be included in keywordsFilter array instead.")]
        public String ProjectNameFilter { get { return null; } }

        /// <summary>
        /// Initializes a new instance of the <see cref="CyAutoPmExPrjFilterInfo"/> class.
        /// </summary>
        /// <param name="primaryContainerFilter">The primary container filter.</param>
        /// <param name="keywordFilter">The keyword filter.</param>
        /// <param name="projectNameFilter">The project name filter.</param>
        /// <summary>
        /// All categories, keywords set afterwards.
        /// </summary>
        public CyAutoPmExPrjFilterInfo()
            : this(String.Empty, new String[0])
        {
        }

        [Obsolete("The project name must be included in keywordsFilter array instead.")]
        public CyAutoPmExPrjFilterInfo(String primaryContainerFilter, String keywordFilter, String projectNameFilter)
        {
            // "All" category is passed as empty string.
            if (primaryContainerFilter.Equals("All", StringComparison.InvariantCultureIgnoreCase))
            {
                // "All" is matched without regard to case, so "all" and "ALL" also select every
                // category. primaryContainerFilter must not be null, since Equals is called on it
                // directly.
                PrimaryContainerFilter = String.Empty;
            }
            else
            {
                PrimaryContainerFilter = primaryContainerFilter;
            }

            // The obsolete form keeps working by putting the keyword and the project name into a
            // two-element keyword array, in that order. Either element may be null, because
            // neither argument is checked.
            KeywordsFilter = new String[] { keywordFilter, projectNameFilter };
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CyAutoPmExPrjFilterInfo" /> class.
        /// </summary>
        /// <param name="primaryContainerFilter">The primary container filter.</param>
        /// <param name="keywordsFilter">The keyword filter.</param>
        public CyAutoPmExPrjFilterInfo(String primaryContainerFilter, String[] keywordsFilter)
        {
            // "All" category is passed as empty string.
            if (primaryContainerFilter.Equals("All", StringComparison.InvariantCultureIgnoreCase))
            {
                // Same "All" rule as the obsolete constructor. A null primaryContainerFilter
                // throws here, because Equals is called on it before any other check.
                PrimaryContainerFilter = String.Empty;
            }
            else
            {
                PrimaryContainerFilter = primaryContainerFilter;
            }

            // The caller's array is stored as is, not copied, so later changes to its elements
            // show through KeywordsFilter.
            KeywordsFilter = keywordsFilter;
        }
    }



    /// <summary>
    /// Common class defining the attributes for new component items
    /// </summary>
    [Serializable]
    public abstract class CyAutoPmNewComponentItemInfo : CyAutoMarshalByRefObject
    {
        /// <summary>
        /// Get the name of the component.  required.
        /// </summary>
        /// <returns>A string of the component name</returns>
        public String ComponentName { get; private set;}

        /// <summary>
        /// Get the name of the item.  required.
        /// </summary>
        /// <returns>A string of the item name</returns>
        public String ItemName { get; protected set; }

        /// <summary>
        /// Gets the architecture arch of all files to create.  options.
        /// </summary>
        /// <returns>A string of the archutecture, or null if not used</returns>
        public String Architecture { get; private set;}

        /// <summary>
        /// Gets the device family of all files to create.  optional.
        /// </summary>
        /// <returns>A string of the device family, or null if not used</returns>
        public String Family { get; private set; }

        /// <summary>
        /// Gets the part number of all files to create.  optional.
        /// </summary>
        /// <returns>A string of the part number, or null if not used</returns>
        public String PartNumber { get; private set; }

        /// <summary>
        /// Gets the source location (a suggested place to copy from).  optional.
        /// </summary>
        /// <returns>A string of the source location, or null if not used</returns>
        public String SourceLocation { get; private set; }

        /// <summary>
        /// Gets the template type of the file.  required.
        /// </summary>
        /// <returns>the CyAutoPmTplType</returns>
        public CyAutoPmTplType TemplateType { get; protected set; }

        /// <summary>
        /// Gets the template type of the file.  required.
        /// </summary>
        /// <returns>the CyAutoPmTplType</returns>
        public CyAutoPmLibTplConfig Config { get; protected set; }

        /// <summary>
        /// Return true if this tpltype collection of attributes (or more specifically the files it will create) require
        /// a fixed name.
        /// </summary>
        public virtual Boolean HasFixedName
        {
            // The base default is false. Schematic, UDB, symbol, symbol wizard and Verilog infos
            // override it to return true, because they derive ItemName from the component name.
            // Macro and 8051 assembly infos keep false, because they accept their own itemName.
            get { return false; }
        }

        protected CyAutoPmNewComponentItemInfo(String componentName, String itemName, String architecture,
                                               String family, String partNumber, String sourceLocation,
                                               CyAutoPmTplType fileType)
        {
            // Undo the effect of the CLI bridge's backwards compatibility hack that converts nulls to empty strings. 
            if (String.IsNullOrEmpty(componentName))
                componentName = null;
            // Empty strings are turned back into null so that later code only needs to test for
            // null. For example, Path.ChangeExtension("", ".cysch") returns "", and this step
            // turns that ItemName into null.
            if (String.IsNullOrEmpty(itemName))
                itemName = null;
            if (String.IsNullOrEmpty(architecture))
                architecture = null;
            if (String.IsNullOrEmpty(family))
                family = null;
            if (String.IsNullOrEmpty(partNumber))
                partNumber = null;

            ComponentName = componentName;
            ItemName = itemName;
            Architecture = architecture;
            Family = family;
            PartNumber = partNumber;
            // Unlike the five fields above, sourceLocation is stored as given, so an empty string
            // stays empty here.
            SourceLocation = sourceLocation;
            TemplateType = fileType;
            // This constructor always leaves the library template config Disabled; only the
            // overload that takes a config can set another value.
            Config = CyAutoPmLibTplConfig.Disabled;
        }

        protected CyAutoPmNewComponentItemInfo(String componentName, String itemName, String architecture,
                                               String family, String partNumber, String sourceLocation,
                                               CyAutoPmTplType fileType, CyAutoPmLibTplConfig config)
        {
            // Undo the effect of the CLI bridge's backwards compatibility hack that converts nulls to empty strings. 
            if (String.IsNullOrEmpty(componentName))
                componentName = null;
            // Same null normalization as the first constructor. The two constructors must be kept
            // in step, because they differ only in how Config is set.
            if (String.IsNullOrEmpty(itemName))
                itemName = null;
            if (String.IsNullOrEmpty(architecture))
                architecture = null;
            if (String.IsNullOrEmpty(family))
                family = null;
            if (String.IsNullOrEmpty(partNumber))
                partNumber = null;

            ComponentName = componentName;
            ItemName = itemName;
            Architecture = architecture;
            Family = family;
            PartNumber = partNumber;
            SourceLocation = sourceLocation;
            TemplateType = fileType;
            // Config is taken from the caller here, while TemplateType still comes from the
            // subclass.
            Config = config;
        }
    }

    /// <summary>
    /// Class defining the attributes for a new schematic file
    /// </summary>
    public class CyAutoPmNewSchInfo : CyAutoPmNewComponentItemInfo
    {
        /// <summary>
        /// Path.ChangeExtension replaces any existing extension rather than appending one. "Foo"
        /// gives "Foo.cysch" and "Foo.bar" gives "Foo.cysch". A null component name gives a null
        /// item name.
        /// </summary>
        private const String EXT = ".cysch";

        /// <summary>
        /// Initializes a new instance of the <see cref="CyAutoPmNewSchInfo"/> class.
        /// No source location information.
        /// </summary>
        /// <param name="componentName">Name of the component.</param>
        public CyAutoPmNewSchInfo(String componentName)
            : base(componentName, Path.ChangeExtension(componentName, EXT), null, null, null, null, CyAutoPmTplType.Schematic)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="CyAutoPmNewSchInfo"/> class.
        /// Using architecture, family, and part number information.
        /// No source location information.
        /// </summary>
        /// <param name="componentName">Name of the component.</param>
        /// <param name="arch">The arch.</param>
        /// <param name="family">The family.</param>
        /// <param name="partNumber">The part number.</param>
        public CyAutoPmNewSchInfo(String componentName, String arch, String family, String partNumber)
            : base(componentName, Path.ChangeExtension(componentName, EXT), arch, family, partNumber, null, CyAutoPmTplType.Schematic)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="CyAutoPmNewSchInfo"/> class.
        /// Using source location information only.
        /// </summary>
        /// <param name="componentName">Name of the component.</param>
        /// <param name="srcCanonicalName">Name of the source canonical.</param>
        public CyAutoPmNewSchInfo(String componentName, String srcCanonicalName)
            : base(componentName, Path.ChangeExtension(componentName, EXT), null, null, null, srcCanonicalName, CyAutoPmTplType.Schematic)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="CyAutoPmNewSchInfo"/> class.
        /// </summary>
        /// <param name="componentName">Name of the component.</param>
        /// <param name="arch">The arch.</param>
        /// <param name="family">The family.</param>
        /// <param name="partNumber">The part number.</param>
        /// <param name="srcCanonicalName">Name of the source canonical.</param>
        public CyAutoPmNewSchInfo(String componentName, String arch, String family, String partNumber, String srcCanonicalName)
            : base(componentName, Path.ChangeExtension(componentName, EXT), arch, family, partNumber, srcCanonicalName, CyAutoPmTplType.Schematic)
        { }

        public override bool HasFixedName
        {
            get
            {
                // The item name is always the component name with EXT, so the name is fixed.
                return true;
            }
        }

    }

    /// <summary>
    /// Class defining the attributes for a new udb file
    /// </summary>
    public class CyAutoPmNewUdbInfo : CyAutoPmNewComponentItemInfo
    {
        /// <summary>
        /// Applied with Path.ChangeExtension. "Counter" becomes "Counter.cyudb".
        /// </summary>
        private const String EXT = ".cyudb";

        /// <summary>
        /// Initializes a new instance of the <see cref="CyAutoPmNewSchInfo"/> class.
        /// No source location information.
        /// </summary>
        /// <param name="componentName">Name of the component.</param>
        public CyAutoPmNewUdbInfo(String componentName)
            : base(componentName, Path.ChangeExtension(componentName, EXT), null, null, null, null, CyAutoPmTplType.UDB)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="CyAutoPmNewSchInfo"/> class.
        /// Using architecture, family, and part number information.
        /// No source location information.
        /// </summary>
        /// <param name="componentName">Name of the component.</param>
        /// <param name="arch">The arch.</param>
        /// <param name="family">The family.</param>
        /// <param name="partNumber">The part number.</param>
        public CyAutoPmNewUdbInfo(String componentName, String arch, String family, String partNumber)
            : base(componentName, Path.ChangeExtension(componentName, EXT), arch, family, partNumber, null, CyAutoPmTplType.UDB)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="CyAutoPmNewSchInfo"/> class.
        /// Using source location information only.
        /// </summary>
        /// <param name="componentName">Name of the component.</param>
        /// <param name="srcCanonicalName">Name of the source canonical.</param>
        public CyAutoPmNewUdbInfo(String componentName, String srcCanonicalName)
            : base(componentName, Path.ChangeExtension(componentName, EXT), null, null, null, srcCanonicalName, CyAutoPmTplType.UDB)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="CyAutoPmNewUdbInfo"/> class.
        /// </summary>
        /// <param name="componentName">Name of the component.</param>
        /// <param name="arch">The arch.</param>
        /// <param name="family">The family.</param>
        /// <param name="partNumber">The part number.</param>
        /// <param name="srcCanonicalName">Name of the source canonical.</param>
        public CyAutoPmNewUdbInfo(String componentName, String arch, String family, String partNumber, String srcCanonicalName)
            : base(componentName, Path.ChangeExtension(componentName, EXT), arch, family, partNumber, srcCanonicalName, CyAutoPmTplType.UDB)
        { }

        public override bool HasFixedName
        {
            get
            {
                // The name is fixed because every constructor builds ItemName from componentName.
                return true;
            }
        }

    }

    /// <summary>
    /// Class defining the attributes for a new schematic macro file
    /// </summary>
    public class CyAutoPmNewSchMacroInfo : CyAutoPmNewComponentItemInfo
    {
        /// <summary>
        /// EXT is used only by the single-argument constructor. The other constructors take
        /// itemName verbatim, with no extension added or checked.
        /// </summary>
        private const String EXT = ".cymacro";

        /// <summary>
        /// Initializes a new instance of the <see cref="CyAutoPmNewSchMacroInfo"/> class.
        /// No source location information.
        /// Assume the item and component shared the same name.
        /// </summary>
        /// <param name="componentName">Name of the component.</param>
        public CyAutoPmNewSchMacroInfo(String componentName)
            : base(componentName, Path.ChangeExtension(componentName, EXT), null, null, null, null, CyAutoPmTplType.SchematicMacro)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="CyAutoPmNewSchMacroInfo"/> class.
        /// No source location information.
        /// </summary>
        /// <param name="componentName">Name of the component.</param>
        /// <param name="itemName">Name of the item.</param>
        public CyAutoPmNewSchMacroInfo(String componentName, String itemName)
            : base(componentName, itemName, null, null, null, null, CyAutoPmTplType.SchematicMacro)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="CyAutoPmNewSchMacroInfo"/> class.
        /// Using architecture, family, and part number information.
        /// No source location information.
        /// </summary>
        /// <param name="componentName">Name of the component.</param>
        /// <param name="itemName">Name of the item.</param>
        /// <param name="arch">The arch.</param>
        /// <param name="family">The family.</param>
        /// <param name="partNumber">The part number.</param>
        public CyAutoPmNewSchMacroInfo(String componentName, String itemName, String arch, String family, String partNumber)
            : base(componentName, itemName, arch, family, partNumber, null, CyAutoPmTplType.SchematicMacro)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="CyAutoPmNewSchMacroInfo"/> class.
        /// Using source location information only.
        /// </summary>
        /// <param name="componentName">Name of the component.</param>
        /// <param name="itemName">Name of the item.</param>
        /// <param name="srcCanonicalName">Name of the source canonical.</param>
        public CyAutoPmNewSchMacroInfo(String componentName, String itemName, String srcCanonicalName)
            : base(componentName, itemName, null, null, null, srcCanonicalName, CyAutoPmTplType.SchematicMacro)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="CyAutoPmNewSchMacroInfo"/> class.
        /// </summary>
        /// <param name="componentName">Name of the component.</param>
        /// <param name="itemName">Name of the item.</param>
        /// <param name="arch">The arch.</param>
        /// <param name="family">The family.</param>
        /// <param name="partNumber">The part number.</param>
        /// <param name="srcCanonicalName">Name of the source canonical.</param>
        public CyAutoPmNewSchMacroInfo(String componentName, String itemName, String arch, String family, String partNumber, String srcCanonicalName)
            : base(componentName, itemName, arch, family, partNumber, srcCanonicalName, CyAutoPmTplType.SchematicMacro)
        { }
    }

    /// <summary>
    /// Holds the settings for a new symbol file whose item name is the component name with
    /// ".cysym". No architecture, family or part number can be given.
    /// </summary>
    public class CyAutoPmNewSymbolInfo : CyAutoPmNewComponentItemInfo
    {
        /// <summary>
        /// "Amp" becomes "Amp.cysym", and "Amp.v" would also become "Amp.cysym".
        /// </summary>
        private const String EXT = ".cysym";

        /// <summary>
        /// Initializes a new instance of the <see cref="CyAutoPmNewSymbolInfo"/> class.
        /// No source location information.
        /// </summary>
        /// <param name="componentName">Name of the component.</param>
        public CyAutoPmNewSymbolInfo(String componentName)
            : base(componentName, Path.ChangeExtension(componentName, EXT), null, null, null, null, CyAutoPmTplType.Symbol)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="CyAutoPmNewSymbolInfo"/> class.
        /// Using source location information only.
        /// </summary>
        /// <param name="componentName">Name of the component.</param>
        /// <param name="srcCanonicalName">Name of the source canonical.</param>
        public CyAutoPmNewSymbolInfo(String componentName, String srcCanonicalName)
            : base(componentName, Path.ChangeExtension(componentName, EXT), null, null, null, srcCanonicalName, CyAutoPmTplType.Symbol)
        { }

        public override bool HasFixedName
        {
            get
            {
                // The name is fixed because ItemName is always derived from componentName.
                return true;
            }
        }
    }

    /// <summary>
    /// Class defining the attributes for a new symbol from the Create Symbol wizard.
    /// </summary>
    public class CyAutoPmNewSymbolWizardInfo : CyAutoPmNewComponentItemInfo
    {
        /// <summary>
        /// This is the same extension as CyAutoPmNewSymbolInfo, so both kinds of info yield the
        /// same item name for a given component.
        /// </summary>
        private const String EXT = ".cysym";

        /// <summary>
        /// The color to display the symbol title on.
        /// </summary>
        public readonly Color TitleColor;

        /// <summary>
        /// The title label drawn as text in the symbol.
        /// </summary>
        public readonly String SymbolLabel;

        /// <summary>
        /// The "Terminal Information" data stored as a list in Item1 of the tuple and the
        /// connector orientation information stored as an enum in Item2 of the tuple. 
        /// </summary>
        public readonly IEnumerable<Tuple<String, CyAutoPmNewSymbolWizardInfo.CyAutoPmNewSymbolWizardTermType>> TerminalInfo;

        /// <summary>
        /// Initializes a new instance of the <see cref="CyAutoPmNewSymbolWizardInfo"/> class.
        /// </summary>
        /// <param name="componentName">Name of the component.</param>
        /// <param name="titleColor">The block/symbol title color.</param>
        /// <param name="symbolLabel">The block/symbol title.</param>
        /// <param name="terminalInfo">The list of block/symbol terminals and corresponding
        /// block/symbol orientation. The orientation of all terminals are clockwise.</param>
        public CyAutoPmNewSymbolWizardInfo(String componentName, Color titleColor, String symbolLabel, IEnumerable<Tuple<String, CyAutoPmNewSymbolWizardInfo.CyAutoPmNewSymbolWizardTermType>> terminalInfo) :
            base(componentName, Path.ChangeExtension(componentName, EXT), null, null, null, null, CyAutoPmTplType.SymbolWizard)
        {
            TitleColor = titleColor;
            SymbolLabel = symbolLabel;
            // The terminals are copied into a new list, so later changes to the caller's sequence
            // do not affect this info. A null argument becomes an empty list, so TerminalInfo is
            // never null.
            TerminalInfo = terminalInfo != null ? new List<Tuple<String, CyAutoPmNewSymbolWizardInfo.CyAutoPmNewSymbolWizardTermType>>(terminalInfo) : new List<Tuple<String, CyAutoPmNewSymbolWizardInfo.CyAutoPmNewSymbolWizardTermType>>(0);
        }

        /// <summary>
        /// Boolean that determines whether the Create Symbol wizard should be displayed after the user clicks OK
        /// on the Component Catalog.  The wizard will be displayed using the default settings only if this returns true.
        /// </summary>
        public virtual Boolean DisplayWizard
        {
            get
            {
                // Always false here; a subclass must override it for the wizard to be shown.
                return false;
            }
        }

        /// <summary>
        /// Return true so that the component catalog will fix the name of the symbol to be the component name.
        /// </summary>
        public override bool HasFixedName
        {
            get
            {
                // The name is fixed because ItemName is always componentName with ".cysym".
                return true;
            }
        }

        /// <summary>
        /// Terminal descriptions for new symbol created.
        /// </summary>
        public enum CyAutoPmNewSymbolWizardTermType
        {
            /// <summary>
            /// Members have implicit values 0 to 5 in declaration order. Reordering or inserting
            /// members changes the numeric value of any stored or marshalled terminal type.
            /// </summary>
            DIGITAL_INPUT,
            DIGITAL_OUTPUT,
            DIGITAL_INOUT,
            ANALOG_INOUT,
            CLOCK_INPUT,
            EXTERNAL_INOUT,
            // Names other parts use for the same values.
            DM_INPUT = DIGITAL_INPUT,
            DM_OUTPUT = DIGITAL_OUTPUT,
            DM_BIDIR = DIGITAL_INOUT,
            PORT_DISCONNECTED = ANALOG_INOUT,
            DM_INPUT_INVERTED = CLOCK_INPUT,
            NEVER_CONNECT = EXTERNAL_INOUT
        }
    }

    /// <summary>
    /// Holds the settings for a new Verilog file whose item name is the component name with ".v".
    /// </summary>
    public class CyAutoPmNewVerilogInfo : CyAutoPmNewComponentItemInfo
    {
        /// <summary>
        /// "Uart" becomes "Uart.v" through Path.ChangeExtension.
        /// </summary>
        private const String EXT = ".v";

        /// <summary>
        /// Initializes a new instance of the <see cref="CyAutoPmNewVerilogInfo"/> class.
        /// No source location information.
        /// </summary>
        /// <param name="componentName">Name of the component.</param>
        public CyAutoPmNewVerilogInfo(String componentName)
            : base(componentName, Path.ChangeExtension(componentName, EXT), null, null, null, null, CyAutoPmTplType.Verilog)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="CyAutoPmNewVerilogInfo"/> class.
        /// Using architecture, family, and part number information.
        /// No source location information.
        /// </summary>
        /// <param name="componentName">Name of the component.</param>
        /// <param name="arch">The arch.</param>
        /// <param name="family">The family.</param>
        /// <param name="partNumber">The part number.</param>
        public CyAutoPmNewVerilogInfo(String componentName, String arch, String family, String partNumber)
            : base(componentName, Path.ChangeExtension(componentName, EXT), arch, family, partNumber, null, CyAutoPmTplType.Verilog)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="CyAutoPmNewVerilogInfo"/> class.
        /// Using source location information only.
        /// </summary>
        /// <param name="componentName">Name of the component.</param>
        /// <param name="srcCanonicalName">Name of the source canonical.</param>
        public CyAutoPmNewVerilogInfo(String componentName, String srcCanonicalName)
            : base(componentName, Path.ChangeExtension(componentName, EXT), null, null, null, srcCanonicalName, CyAutoPmTplType.Verilog)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="CyAutoPmNewVerilogInfo"/> class.
        /// </summary>
        /// <param name="componentName">Name of the component.</param>
        /// <param name="arch">The arch.</param>
        /// <param name="family">The family.</param>
        /// <param name="partNumber">The part number.</param>
        /// <param name="srcCanonicalName">Name of the source canonical.</param>
        public CyAutoPmNewVerilogInfo(String componentName, String arch, String family, String partNumber, String srcCanonicalName)
            : base(componentName, Path.ChangeExtension(componentName, EXT), arch, family, partNumber, srcCanonicalName, CyAutoPmTplType.Verilog)
        { }

        public override bool HasFixedName
        {
            get
            {
                // The name is fixed because every constructor derives ItemName from componentName.
                return true;
            }
        }
    }

    /// <summary>
    /// Holds the settings for a new 8051 assembly file. Only the single-argument constructor
    /// derives the item name; the others take itemName as given.
    /// </summary>
    public class CyAutoPmNew8051KeilAsmInfo : CyAutoPmNewComponentItemInfo
    {
        /// <summary>
        /// Applied only when no itemName is passed. "Boot" becomes "Boot.a51".
        /// </summary>
        private const String EXT = ".a51";

        /// <summary>
        /// Initializes a new instance of the <see cref="CyAutoPmNew8051KeilAsmInfo"/> class.
        /// No source location information.
        /// Assume the item and component shared the same name.
        /// </summary>
        /// <param name="componentName">Name of the component.</param>
        public CyAutoPmNew8051KeilAsmInfo(String componentName)
            : base(componentName, Path.ChangeExtension(componentName, EXT), null, null, null, null, CyAutoPmTplType.Keil8051Assembly)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="CyAutoPmNew8051KeilAsmInfo"/> class.
        /// No source location information.
        /// </summary>
        /// <param name="componentName">Name of the component.</param>
        /// <param name="itemName">Name of the item.</param>
        public CyAutoPmNew8051KeilAsmInfo(String componentName, String itemName)
            : base(componentName, itemName, null, null, null, null, CyAutoPmTplType.Keil8051Assembly)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="CyAutoPmNew8051KeilAsmInfo"/> class.
        /// Using architecture, family, and part number information.
        /// No source location information.
        /// </summary>
        /// <param name="componentName">Name of the component.</param>
        /// <param name="itemName">Name of the item.</param>
        /// <param name="arch">The arch.</param>
        /// <param name="family">The family.</param>
        /// <param name="partNumber">The part number.</param>
        public CyAutoPmNew8051KeilAsmInfo(String componentName, String itemName, String arch, String family, String partNumber)
            : base(componentName, itemName, arch, family, partNumber, null, CyAutoPmTplType.Keil8051Assembly)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="CyAutoPmNew8051KeilAsmInfo"/> class.
        /// Using source location information only.
        /// </summary>
        /// <param name="componentName">Name of the component.</param>
        /// <param name="itemName">Name of the item.</param>
        /// <param name="srcCanonicalName">Name of the source canonical.</param>
        public CyAutoPmNew8051KeilAsmInfo(String componentName, String itemName, String srcCanonicalName)
            : base(componentName, itemName, null, null, null, srcCanonicalName, CyAutoPmTplType.Keil8051Assembly)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="CyAutoPmNew8051KeilAsmInfo"/> class.
        /// </summary>
        /// <param name="componentName">Name of the component.</param>
        /// <param name="itemName">Name of the item.</param>
        /// <param name="arch">The arch.</param>
        /// <param name="family">The family.</param>
        /// <param name="partNumber">The part number.</param>
        /// <param name="srcCanonicalName">Name of the source canonical.</param>
        public CyAutoPmNew8051KeilAsmInfo(String componentName, String itemName, String arch, String family, String partNumber, String srcCanonicalName)
            : base(componentName, itemName, arch, family, partNumber, srcCanonicalName, CyAutoPmTplType.Keil8051Assembly)
        { }
    }
}
