using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Framework;
using System.IO;
using NorleNo.Common.ProjMgmt.DWR;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.Library;
using CyBuildType = NorleNo.Common.ProjMgmt.Model.CyBuildType;

namespace NorleNo.Common.ProjMgmt.PDL
{
    public static class CyPackExtension
    {
        /// <summary>
        /// Generates the component string based on the given filter type.
        /// </summary>
        /// <param name="filterType">Type of the filter.</param>
        /// <returns>
        /// Returns the string in the following format:
        /// CClass:CGroup:CApiVersion:CSub:CVersion:CVariant
        /// </returns>
        public static string ToStringForComponent(this ObnoVik.FilterType filterType)
        {
            if(filterType.CClass == null)
            {
                return null;
            }

            StringBuilder st = new StringBuilder();

            st.Append(filterType.CClass.Value);
            st.AppendFormat(":{0}", filterType.CGroup.Value);
            if(filterType.CApiVersion != null)
            {
                st.AppendFormat(":{0}", filterType.CApiVersion.Value);
            }
            if(filterType.CSub != null)
            {
                st.AppendFormat(":{0}", filterType.CSub.Value);
            }
            if(filterType.CVersion != null)
            {
                st.AppendFormat(":{0}", filterType.CVersion.Value);
            }
            if(filterType.CVariant != null)
            {
                st.AppendFormat(":{0}", filterType.CVariant.Value);
            }

            return st.ToString();
        }
    }
}

namespace NorleNo.Common.ProjMgmt.Templates
{
    public static class CyPrjTemplates
    {
        private const string MAIN_INIT_BASIC =
@"CyGlobalIntEnable; /* Enable global interrupts. */";

        private const string MAIN_INIT_OTHER_CORE =
@"__enable_irq(); /* Enable global interrupts. */";

        private const string MAIN_INIT_FIRST_CORE =
@"__enable_irq(); /* Enable global interrupts. */
    /* Enable CM4.  CY_CORTEX_M4_APPL_ADDR must be updated if CM4 memory layout is changed. */
    Cy_SysEnableCM4(CY_CORTEX_M4_APPL_ADDR); ";

        private const string MAIN_FILE_CONTENTS =
@"/* ========================================
 *
 * Copyright YOUR COMPANY, THE YEAR
 * All Rights Reserved
 * UNPUBLISHED, LICENSED SOFTWARE.
 *
 * CONFIDENTIAL AND PROPRIETARY INFORMATION
 * WHICH IS THE PROPERTY OF your company.
 *
 * ========================================
*/
#include ""project.h""

int main(void)
{{
    {0}

    /* Place your initialization/startup code here (e.g. MyInst_Start()) */

    for(;;)
    {{
        /* Place your application code here. */
    }}
}}

/* [] END OF FILE */
";

        private const string APICALLBACK_FILE_CONTENTS = 
@"/* ========================================
 *
 * Copyright YOUR COMPANY, THE YEAR
 * All Rights Reserved
 * UNPUBLISHED, LICENSED SOFTWARE.
 *
 * CONFIDENTIAL AND PROPRIETARY INFORMATION
 * WHICH IS THE PROPERTY OF your company.
 *
 * ========================================
*/
#ifndef CYAPICALLBACKS_H
#define CYAPICALLBACKS_H
    
{0}
    
#endif /* CYAPICALLBACKS_H */   
/* [] */
";
        private const string SINGLE_CORE_CALLBACKS_CONTENTS =
@"
    /*Define your macro callbacks here */
";
        private const string MULTI_CORE_CALLBACKS_CONTENTS =
@"
#if CY_CPU_CORTEX_{0}
    /*Define your Cortex-{1} macro callbacks here */
#endif
";

        private const string CALLBACKS_CONTENTS_HELP =
@"    /*For more information, refer to the Writing Code topic in the PrivoNo Creator Help.*/
";

        public static string ProjTemplateDir
        {
            get
            {
                string templatesDir = CyApp
                    .GetCurrentApp()
                    .InstallLocation;

                string projTemplDir = Path.Combine("templates", "projects");

                string fullPath = string.Empty;
                CyErr error = CyBasicPath.Combine(templatesDir, projTemplDir, out fullPath);

                if (error.IsNotOk)
                {
                    string fullTemplateDirPath = templatesDir + CyPathUtil.PathDirSeperator + projTemplDir;

                    prj.UnableToCreateDir(CyApp.GetCurrentApp().MessageManager,
                        fullTemplateDirPath, error.Message);
                    return string.Empty;
                }

                return fullPath;
            }
        }

        public static CyErr AddSourceFilesFolder(CyPrjMgmtProject proj)
        {
            CyErr error = CyErr.Ok;
            CyPrjMgmtFolder srcFilesFolder = proj.CreateFolder(CyPrjMgmtResource.SourceFilesFolderName,
                                                               out error) as CyPrjMgmtFolder;

            if (error.IsNotOk)
            {
                return error;
            }

            AddSourceFileExtensions(srcFilesFolder);

            return error;
        }

        public static CyPrjMgmtMCUFolder GetSourceFolder(this CyPrjMgmtBaseContainer container)
        {
            return container.FindItemByDisplayName<CyPrjMgmtMCUFolder>(CyPrjMgmtResource.SourceFilesFolderName,
                                                                       SearchOption.TopDirectoryOnly, true);
        }

        public static CyPrjMgmtMCUFolder GetHeaderFolder(this CyPrjMgmtBaseContainer container)
        {
            return container.FindItemByDisplayName<CyPrjMgmtMCUFolder>(CyPrjMgmtResource.HeaderFilesFolderName,
                                                                       SearchOption.TopDirectoryOnly, true);
        }

        public static CyErr AddHeaderFilesSourceFilesFolders(CyPrjMgmtProject proj, IEnumerable<CyDcProcessor> processors)
        {
            CyErr error = CyErr.Ok;
            bool isProjLib = proj is CyPrjMgmtProjectLib,
                 multipleCores = processors.Count() > 1 && !isProjLib;

            if(multipleCores)
            {
                int idx = 0;
                foreach (var key in processors)
                {
                    string coreName = GenCoreFolderName(key, idx++);
                    var coreFolder = proj.FindItemByDisplayName<CyPrjMgmtMCUFolder>(coreName, SearchOption.TopDirectoryOnly, true);

                    if(null == coreFolder)
                    {
                        coreFolder = proj.CreateMCUFolder(coreName, out error) as CyPrjMgmtMCUFolder;
                    }

                    if(!error.IsOk || coreFolder == null)
                    {
                        break;
                    }

                    var coresList = new List<CyDcProcessor>();
                    coresList.Add(key);
                    coreFolder.Cores = coresList;
                            
                    var headerFolder = GetHeaderFolder(coreFolder); 
                    if (null == headerFolder)
                    {
                        headerFolder = coreFolder.CreateMCUFolder(CyPrjMgmtResource.HeaderFilesFolderName, out error) as CyPrjMgmtMCUFolder;
                    }
                    
                    if (error.IsOk && headerFolder != null)
                    {
                        headerFolder.Cores = coresList;
                        AddHeaderFileExtensions(headerFolder);
                    }

                    var sourceFolder = GetSourceFolder(coreFolder); 
                    if (null == sourceFolder)
                    {
                        sourceFolder = coreFolder.CreateMCUFolder(CyPrjMgmtResource.SourceFilesFolderName, out error) as CyPrjMgmtMCUFolder;
                    }
                    
                    if (error.IsOk && sourceFolder != null)
                    {
                        sourceFolder.Cores = coresList;
                        AddSourceFileExtensions(sourceFolder);
                    }
                }
            }

            return error;
        }

        internal static string GenCoreFolderName(CyDcProcessor proc, int idx)
        {
            string coreTypeName = proc.Type.ToShortString(true);
            string coreName = string.Format("{0} (Core {1})", coreTypeName, idx);
            return coreName;
        }

        private static void AddSourceFileExtensions(CyPrjMgmtFolder sourceFolder)
        {
            CyPrjMgmtFolder f = sourceFolder;
            var arr = new List<string>();
            arr.Add(".c".TrimStart(new[] { '.' }));
            arr.Add(".s".TrimStart(new[] { '.' }));
            arr.Add(".asm".TrimStart(new[] { '.' }));
            arr.Add(".a51".TrimStart(new[] { '.' }));
            f.Filters = arr;
        }

        public static CyErr AddHeaderFilesFolder(CyPrjMgmtProject proj)
        {
            CyErr error;
            CyPrjMgmtFolder headerFilesFolder = proj.CreateFolder(CyPrjMgmtResource.HeaderFilesFolderName, out error) as CyPrjMgmtFolder;
            if (error.IsOk)
            {
                AddHeaderFileExtensions(headerFilesFolder);
            }

            return error;
        }

        private static void AddHeaderFileExtensions(CyPrjMgmtFolder headerFolder)
        {
            CyPrjMgmtFolder f = headerFolder;
            var arr = new List<string>();
            arr.Add(".h".TrimStart(new[] { '.' }));
            f.Filters = arr;
        }

        public static CyErr AddSharedFilesFolder(CyPrjMgmtProject proj)
        {
            CyErr error;
            CyPrjMgmtMCUFolder sharedFilesFolder = proj.CreateMCUFolder(CyPrjMgmtResource.SharedFilesFolderName,
                                                                        out error) as CyPrjMgmtMCUFolder;
            if (error.IsOk)
            {
                CyPrjMgmtMCUFolder f = sharedFilesFolder;
                var arr = new List<string>();
                arr.Add(".h".TrimStart(new[] { '.' }));
                arr.Add(".c".TrimStart(new[] { '.' }));
                arr.Add(".s".TrimStart(new[] { '.' }));
                arr.Add(".asm".TrimStart(new[] { '.' }));
                arr.Add(".a51".TrimStart(new[] { '.' }));
                arr.Add(".ld".TrimStart(new[] { '.' }));
                arr.Add(".scat".TrimStart(new[] { '.' }));
                arr.Add(".icf".TrimStart(new[] { '.' }));
                f.Filters = arr;
            }

            return error;
        }

        public static CyErr AddTopDesignComponent(CyPrjMgmtProjectPrivoNoExe proj)
        {
            CyErr error = CyErr.Ok;

            string vName = Path.Combine(proj.VirtualDirectoryName, CyPrjMgmtResource.TopDesign);
            var comp = proj.CreateComponent(vName, out error);

            if(error.IsOk)
            {
                proj.TopComponent = comp;
            }
            
            return error;
        }
        
        /// <summary>
        /// Adds the main file.
        /// </summary>
        /// <param name="proj">The project.</param>
        /// <returns>CyErr object that specifies success of the operation.</returns>
        public static CyErr AddMainFile(CyPrjMgmtProjectPrivoNoExe proj)
        {
            CyErr error = CyErr.Ok;

            try
            {
                ICyDcDevice td = proj.SelectedDevice;
                const int minCoresForFolder = 2;
                int totalProcs = td.UsableProcessors.Count; 
            
                int idx = 0;
                foreach (var proc in td.UsableProcessors)
                {
                    string mainFileName = proj.GenerateMainFileName(td, proc);
                    string fullMainFilePath;
                    CyPrjMgmtFolder coreFolder = null,
                                    sourceFolder = null;
                
                    if(totalProcs >= minCoresForFolder)
                    {
                        string coreName = GenCoreFolderName(proc, idx++);
                        coreFolder = proj.FindItemByDisplayName<CyPrjMgmtFolder>(coreName, SearchOption.TopDirectoryOnly, true);
                        sourceFolder = coreFolder.GetSourceFolder();

                        fullMainFilePath = Path.Combine(coreFolder.VirtualDirectoryName, 
                                                        sourceFolder.VirtualDirectoryName, 
                                                        mainFileName);
                    }
                    else
                    {
                        fullMainFilePath = Path.Combine(proj.VirtualDirectoryName, mainFileName);
                    }

                    CyAbsPath absPathToMn = CyAbsPath.Convert(fullMainFilePath).Value;
                    
                    CyBuildType bt;
                    if (td.HardwareDie.AllProcessors.Count > 1)
                    {
                        bt = new CyBuildType(CyFileType.SOURCE_C, new[] { proc.Type }, new[] { proc }, null, null);
                    }
                    else
                    {
                        bt = CyBuildType.SOURCE_C;
                    }
                    
                    if(totalProcs >= minCoresForFolder)
                    {
                        CyPrjMgmtFile main = new CyPrjMgmtFile(absPathToMn, bt, false);
                        error = sourceFolder.AddFile(main);
                    }
                    else
                    {
                        proj.CreateFile(absPathToMn, bt, out error);
                    }

                    error = GenerateMainFile(proc, td, fullMainFilePath);
                }
            }
            catch (Exception e)
            {
                error = new CyErr(e);
            }

            return error;
        }

        public static CyErr GenerateMainFile(CyDcProcessor processor, ICyDcDevice device, string pathToMain)
        {
            CyErr error = CyErr.Ok;

            string coreInit;

            if(CyDcUtils.UsesDriverStyleApis(device))
            {
                if (device.UsableProcessors.Count > 1 && processor.Type != CyDcProcessorType.CortexM4)
                {
                    coreInit = MAIN_INIT_FIRST_CORE;
                }
                else
                {
                    coreInit = MAIN_INIT_OTHER_CORE;
                }
            }
            else
            {
                coreInit = MAIN_INIT_BASIC;
            }

            if (error.IsOk)
            {
                try
                {
                    File.WriteAllText(pathToMain, String.Format(MAIN_FILE_CONTENTS, coreInit));
                }
                catch (Exception e)
                {
                    error = new CyErr(e);
                }
            }

            return error;
        }
        
        public static CyErr AddAPICallbacksFile(CyPrjMgmtProject proj, IEnumerable<CyDcProcessor> processors)
        {
            CyErr error = CyErr.Ok;
            string fullPath, callbacksContents;

            if(processors.Count() > 1)
            {
                var sharedFilesFolder = proj.FindItemByDisplayName<CyPrjMgmtFolder>(CyPrjMgmtResource.SharedFilesFolderName,
                                                                                    SearchOption.TopDirectoryOnly, true);
                fullPath = sharedFilesFolder.VirtualDirectoryName;
                
                var sb = new StringBuilder();
                foreach (var key in processors)
                {
                    string tempName = key.Type.ToShortString(true).ToUpper();
                    if(tempName.StartsWith("C"))
                    {
                        tempName = tempName.Substring(1);
                    }

                    sb.Append(string.Format(MULTI_CORE_CALLBACKS_CONTENTS, tempName, tempName));
                }

                sb.AppendLine();
                sb.Append(CALLBACKS_CONTENTS_HELP);
                callbacksContents = sb.ToString();
            }
            else
            {
                fullPath = proj.VirtualDirectoryName;
                callbacksContents = SINGLE_CORE_CALLBACKS_CONTENTS + CALLBACKS_CONTENTS_HELP;
            }

            string contents = string.Format(APICALLBACK_FILE_CONTENTS, callbacksContents);
            string fileName = Path.Combine(fullPath, "cyapicallbacks.h");
            CyAbsPath pathToCB = CyAbsPath.Convert(fileName).Value;
            proj.CreateFile(pathToCB, CyBuildType.HEADER, out error);
            if (error.IsOk)
            {
                try
                {
                    File.WriteAllText(fileName, contents);
                }
                catch(Exception e)
                {
                    error = new CyErr(e);
                }
            }

            return error;
        }

        public static CyErr GenerateAPICallbacksFile(CyPrjMgmtProject proj, string pathToCBFile)
        {
            CyErr error = CyErr.Ok;
            string callbacksContents;

            if(proj.SelectedProcessors.Count() > 1)
            {
                var sb = new StringBuilder();
                foreach (var key in proj.SelectedProcessors)
                {
                    string tempName = key.Type.ToShortString(true);
                    if(tempName.StartsWith("C"))
                    {
                        tempName = tempName.Substring(1);
                    }

                    sb.Append(string.Format(MULTI_CORE_CALLBACKS_CONTENTS, tempName, tempName));
                }

                sb.AppendLine();
                sb.Append(CALLBACKS_CONTENTS_HELP);
                callbacksContents = sb.ToString();
            }
            else
            {
                callbacksContents = SINGLE_CORE_CALLBACKS_CONTENTS + CALLBACKS_CONTENTS_HELP;
            }

            string contents = string.Format(APICALLBACK_FILE_CONTENTS, callbacksContents);
            if(error.IsOk)
            {
                try
                {
                    File.WriteAllText(pathToCBFile, contents);
                }
                catch(Exception e)
                {
                    error = new CyErr(e);
                }
            }

            return error;
        }
 
        /// <summary>
        /// Adds the dwr file to main design folder.
        /// </summary>
        /// <param name="proj">The project.</param>
        /// <returns>CyErr object that specifies success of the operation.</returns>
        public static CyErr AddDwrFile(CyPrjMgmtProjectPrivoNoExe proj)
        {
            CyDWRData.CreateDefaultDataFileOnDisk(proj.DWRMgr.CanonicalName, true);
            CyErr error;
            proj.CreateNameRestrictedFile(proj.DWRMgr.CanonicalName, CyBuildType.NONE, CyParentTypes.Design, out error);
            
            return error;
        }

        /// <summary>
        /// Adds the top design schematic file.
        /// </summary>
        /// <param name="proj">The project.</param>
        /// <returns>CyErr object that specifies success of the operation.</returns>
        public static CyErr AddTopDesignSchematicFile(CyPrjMgmtProjectPrivoNoExe proj,
            string sheetTemplateName, System.Func<string, string, string, CyErr> createEmptySchOnDisk)
        {
            CyErr error;

            var topDesignSchematic = proj.TopComponent;
            string fileName = CyPrjMgmtResource.TopDesign + CyComponentRepTypeInfo.GetFileExtension(CyComponentRepTypeEnums.SCHEMATIC);
            string virtName = Path.Combine(topDesignSchematic.VirtualName, fileName);
            CyAbsPath pathToSchematic = CyAbsPath.Convert(virtName).Value;
            topDesignSchematic.CreateFile(pathToSchematic, CyBuildType.NONE, out error);
            if (error.IsOk)
            {
                error = createEmptySchOnDisk(fileName, virtName, sheetTemplateName);
            }

            return error;
        }
    }

    public class CySchematicStyleComboBox : ComboBox
    {
        public CySchematicStyleComboBox() : base()
        {
            DropDownStyle = ComboBoxStyle.DropDownList;
        }

        public void UpdateTemplates(ICySheetTemplateHelper helper)
        {
            // Save these off in case we're replacing existing stuff
            object priorSelection = SelectedItem;

            // Dump the old stuff
            ResetToDefaults();

            DisplayMember = helper.DisplayMember;
            
            // Add some new stuff
            foreach (object temp in helper.GetTemplates())
            {
                Items.Add(temp);
            }

            // Retain the old selection if possible, else return to a default
            if (priorSelection != null && Items.Contains(priorSelection))
            {
                SelectedItem = priorSelection;
            }
            else
            {
                SelectDefaultItem();
            }
        }

        /// <summary>
        /// Indicates if the "More..." option was selected
        /// </summary>
        public bool LaunchSheetTemplatePickerSelected
        {
            get
            {
                return SelectedItem != null && SelectedItem.ToString() == CyPrjMgmtResource.LaunchSheetTemplatePicker;
            }
        }

        /// <summary>
        /// The title of the selected sheet template
        /// </summary>
        public String SelectedSheetTemplateTitle
        {
            get
            {
                var helper = CyPrjMgr.GetAppPlugin();
                return helper.SheetTemplateHelper.GetTitleForSheetTemplate(SelectedItem);
            }
        }

        /// <summary>
        /// Starts us off with the lone more item
        /// </summary>
        private void ResetToDefaults()
        {
            Items.Clear();
            Items.Add(CyPrjMgmtResource.LaunchSheetTemplatePicker);
        }

        /// <summary>
        /// Enumerate over the templates
        /// </summary>
        private IEnumerable<object> Templates
        {
            get
            {
                foreach (object template in Items)
                {
                    yield return template;
                }
            }
        }

        /// <summary>
        /// Selects the 'default' item
        /// </summary>
        private void SelectDefaultItem()
        {
            var helper = CyPrjMgr.GetAppPlugin();

            SelectedItem = helper.SheetTemplateHelper.GetDefaultSheetTemplate(Templates);

            if (SelectedItem == null)
            {
                foreach (object temp in Items)
                {
                    if (!(temp is string)) // Not the special 'More' option
                    {
                        SelectedItem = temp;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// The last accepted selection
        /// </summary>
        private object m_currentSelection;

        /// <summary>
        /// Wrapper around the base event to allow us to show other
        /// forms for picking an item if it is wanted
        /// </summary>
        /// <param name="e"></param>
        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            var helper = CyPrjMgr.GetAppPlugin();

            if (LaunchSheetTemplatePickerSelected)
            {
                var newSel = helper.SheetTemplateHelper.LaunchSheetTemplatePicker(m_currentSelection);

                if (newSel != null)
                {
                    // Find this item and set it
                    foreach (object temp in Items)
                    {
                        // Normal sheet, not our special entry
                        if ((!(temp is string)) &&
                            helper.SheetTemplateHelper.IsMatchingTemplate(newSel, temp))
                        {
                            this.SelectedItem = temp;
                            break;
                        }
                    }
                }
                else if (m_currentSelection != null)
                {
                    SelectedItem = m_currentSelection;  // Put the selection back
                }
                else // In a weird situation where someone hit 'Select More' then cancelled and nothing was selected
                {
                    SelectDefaultItem();
                }
            }

            // Save this off in anticipation of future comboBox selections
            m_currentSelection = SelectedItem;

            base.OnSelectedIndexChanged(e);
        }
    }

    public class CyWkspActionComboBox : ComboBox
    {
        #region Constructor

        public CyWkspActionComboBox() : base()
        {
            this.m_enabledCache = Enabled;
            DropDownStyle = ComboBoxStyle.DropDownList;
        }
        #endregion

        #region Fields

        /// <summary>
        /// Cache the Enabled property state for when the control is readonly and gets Enabled == false,
        /// The cache retains the original state
        /// </summary>
        private bool m_enabledCache;
        /// <summary>
        /// temp bool when updating the Enabled property internally
        /// </summary>
        private bool m_internallySettingEnabled;
        /// <summary>
        /// Is the control read only
        /// </summary>
        private bool m_readOnly;
        /// <summary>
        /// Since we are using this as a proxy for what action should be executed the selectedIndex won't be suffcient since the
        /// items are substituted in the case when this control is readonly.
        /// </summary>
        private CyWkspAction m_selectedAction;

        /// <summary>
        /// Lock object to use when calling add or remove handler.
        /// </summary>
        private readonly Object m_lock = new object();

        #endregion

        #region Properties

        /// <summary>
        /// Indicates whether or not this control allows changes to be made to it.
        /// </summary>
        public bool ReadOnly
        {
            get { return this.m_readOnly; }
            set
            {
                this.m_readOnly = value;
                m_internallySettingEnabled = true;
                if (this.m_readOnly)
                {
                    this.Enabled = false;
                }
                else
                {
                    this.Enabled = m_enabledCache;
                }
                m_internallySettingEnabled = false;
            }
        }

        /// <summary>
        /// Backing delegate for the m_selectedActionChanged event
        /// </summary>
        private EventHandler<CyWkspActionChangedEventArgs> m_selectedActionChanged;

        /// <summary>
        /// Event for when the SelectedAction Property changes.
        /// </summary>
        public event EventHandler<CyWkspActionChangedEventArgs> SelectedActionChanged
        {
            add
            {
                lock (m_lock)
                {
                    this.m_selectedActionChanged += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    this.m_selectedActionChanged -= value;
                }
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Update the Selected Action if the selected index changes.
        /// </summary>
        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            if (SelectedAction != this.SelectedItem)
            {
                SelectedAction = (CyWkspAction)this.SelectedItem;
                OnSelectedActionChanged(new CyWkspActionChangedEventArgs(SelectedAction));
            }
            base.OnSelectedIndexChanged(e);
        }

        /// <summary>
        /// Handler for the SelectedActionChanged event.
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnSelectedActionChanged(CyWkspActionChangedEventArgs e)
        {
            CyBasic.RaiseEvent(m_selectedActionChanged, this, e);
        }
        #endregion

        #region Methods

        /// <summary>
        /// CyWkspActionEventArgs class.
        /// Used in the Selected Action changed event to hold the Action.
        /// </summary>
        public class CyWkspActionChangedEventArgs : EventArgs
        {
            private CyWkspAction m_action;
            /// <summary>
            /// Get the Actions
            /// </summary>
            public CyWkspAction Action
            {
                get { return m_action; }
            }

            /// <summary>
            /// Constructor for the event.
            /// </summary>
            /// <param name="action"></param>
            public CyWkspActionChangedEventArgs(CyWkspAction action)
            {
                m_action = action;
            }
        }

        public static readonly CyWkspAction DefaultAction = CyWkspAction.AddToCurrentWksp;

        /// <summary>
        /// Property to get or set the CyWkspAction that should be performed.
        /// </summary>
        public CyWkspAction SelectedAction
        {
            get
            {
                return m_selectedAction;
            }
            set
            {
                m_selectedAction = value;
                this.SelectedItem = value;
                OnSelectedActionChanged(new CyWkspActionChangedEventArgs(m_selectedAction));
            }
        }

        /// <summary>
        /// Swap out the items in the dropdown with the given actions, keeping the selection if possible.
        /// </summary>
        /// <param name="newActions"></param>
        private void SwapOutItems(IEnumerable<CyWkspAction> newActions)
        {
            CyWkspAction selectedItem = (CyWkspAction)this.SelectedItem;

            this.Items.Clear();
            foreach (CyWkspAction action in newActions)
            {
                this.Items.Add(action);
            }

            if (selectedItem != null && this.Items.Contains(selectedItem))
            {
                // if our original selection is still there, show it
                this.SelectedItem = selectedItem;
            }
            else if (this.Items.Contains(DefaultAction))
            {
                // else try to set it to the default
                this.SelectedItem = DefaultAction;
            }
            else if (this.Items.Count > 0)
            {
                // if all else fails, set it to the first one, this should never happen.
                this.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Hanld the setting of the enabled property.  It will toggle the internal modifying flag to not overwrite
        /// the cached enabled state. We can set the enabled prop from within the set accessor to enforce the cached state
        /// if we are readonly.  This method also records the current state on Enabled property change.
        /// </summary>
        protected override void OnEnabledChanged(EventArgs e)
        {
            if (!m_internallySettingEnabled) 
            { 
                m_enabledCache = Enabled; 
            }
            base.OnEnabledChanged(e);
            m_internallySettingEnabled = true;
            if (ReadOnly)
            {
                Enabled = false;
            }
            m_internallySettingEnabled = false;
        }

        /// <summary>
        /// Handler for when the Selected Template changes.  We want to update the actions that are shown.
        /// </summary>
        /// <param name="actions"></param>
        /// <param name="currentWksp"></param>
        public void SelectedTemplateChangedUpdate(IEnumerable<CyWkspAction> actions, CyPrjMgmtWrkspc currentWksp)
        {
            CyVector<CyWkspAction> l_actions = new CyVector<CyWkspAction>(actions);
            if (currentWksp == null)
            {
                l_actions.Remove(CyWkspAction.AddToCurrentWksp);
            }
            SwapOutItems(l_actions);
        }
        #endregion 
    }
}
