/*
 * Two toolbar command types whose button captions carry a project or workspace name, built when a
 * command link's text is requested. Each command's static Obtain looks up the framework's command
 * collection by full name and returns the registered command if there is one, or else constructs a
 * new command. Each command's override makes its links the matching link type. The link's
 * pct_GetText picks a name through the project manager plugin and formats it into the command's
 * BaseFormatText. The project command picks a focused, selected, active or first project,
 * depending on its ID and its UseSelectedProject flag. The exclude command uses the project of the
 * selected item or falls back to the workspace caption.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.ProjMgmt.Common;


using NorleNo.Framework;
using System.Diagnostics;
using ActiproSoftware.UIStudio.Dock;

namespace NorleNo.Common.ProjMgmt
{
    /// <summary>
    /// Command whose caption names a project; which project depends on its full name and the
    /// UseSelectedProject flag read by CyPrjButtonCommandLink.
    /// </summary>
    internal class CyPrjButtonCommand : CyVariableButtonCommand
    {
        /// <summary>
        /// Private, so callers get instances only through Obtain, which checks for an existing
        /// command first.
        /// </summary>
        private CyPrjButtonCommand(WellaTo framework, CyCommandID id, String text, int imageIndex, CyUniqueID imageID) : base(framework, id, text, imageIndex, imageID)
        {
        }

        /// <summary>
        /// Defaults to false, so unless it is set the caption follows the active project and
        /// workspace fallbacks.
        /// </summary>
        private bool m_useSelectedProject;
        public bool UseSelectedProject
        {
            get
            {
                return m_useSelectedProject;
            }
            set
            {
                m_useSelectedProject = value;
            }
        }

        /// <summary>
        /// Gives every link of this command the project-aware link type, whose pct_GetText supplies
        /// the formatted caption.
        /// </summary>
        protected override ActiproSoftware.UIStudio.Bar.BarCommandLink pct_CreateCommandLinke()
        {
            return new CyPrjButtonCommandLink(this);
        }

        /// <summary>
        /// Commands are keyed by full ID, so a repeated call returns the registered instance and
        /// not a new one.
        /// </summary>
        public static CyPrjButtonCommand Obtain(WellaTo framework, CyCommandID id, String text, int imageIndex, CyUniqueID imageID)
        {
            // Set inside the condition from IndexOf; -1 means no command is registered under this
            // full name.
            Int32 i;
            //if this command already exists, reuse it
            if ((i = framework.Commands.IndexOf(id.FullName)) != -1)
            {
                ActiproSoftware.UIStudio.Bar.BarCommand existingCmd = framework.Commands[i];
                // Asserts that a command registered under this ID is of the same type; otherwise
                // the cast below returns null.
                Trace.Assert(!(existingCmd as CyPrjButtonCommand == null), "Cannot create CyPrjButtonCommand with id " + id + ". A command with that id already exists of a different type.");

                // An image is assigned to a reused command only if it has none yet; an existing
                // image is kept.
                if (existingCmd.ImageIndex == -1
                    && imageIndex != -1)
                    existingCmd.ImageIndex = framework.pvt_GetOffset(imageID) + imageIndex;
                return existingCmd as CyPrjButtonCommand;
            }

            // No command is registered under this full name, so a new one is built from the given
            // arguments.
            CyPrjButtonCommand retVal = new CyPrjButtonCommand(framework, id, text, imageIndex, imageID);

            return retVal;

        }
    }

    internal class CyPrjButtonCommandLink : CyVariableButtonCommandLink
    {
        public CyPrjButtonCommandLink(CyPrjButtonCommand cmd)
            : base(cmd)
        { 
        }

        protected override string pct_GetText()
        {
            // Starts empty so that any branch finding no project falls through to the generic
            // caption below.
            String prjName = "";
            CyPrjMgr prjMgr = CyPrjMgr.GetAppPlugin();

            // This command names the focused project first, then the active project.
            if ( ((CyPrjButtonCommand)CommandCore).FullName == "Project.Update Components" )
            {
                // Only the first focused project is named, even when several projects are focused.
                System.Collections.Generic.List<CyPrjMgmtProject> projs = prjMgr.GetFocusedProjects();
                if ( projs.Count > 0 )
                {
                    prjName = projs[0].DisplayName;
                }
                else
                {
                    if ( prjMgr.CurrentWrkspc != null )
                    {
                        if (prjMgr.GetActiveProject() != null)
                        { 
                            prjName = prjMgr.GetActiveProject().DisplayName;
                        }
                    }
                }
            }
            else if( ((CyPrjButtonCommand)CommandCore).UseSelectedProject )
            {
                // A selected node whose Project is null leaves the name empty, so the generic
                // caption is used.
                if ( prjMgr.ExplorerWindow.SelectedItem != null )
                {
                    if ( prjMgr.ExplorerWindow.SelectedItem.Project != null )
                    {
                        prjName = prjMgr.ExplorerWindow.SelectedItem.Project.DisplayName;
                    }
                }
            }
            else if (prjMgr.CurrentWrkspc != null)
            {
                if (prjMgr.GetActiveProject() != null)
                {
                    prjName = prjMgr.GetActiveProject().DisplayName;
                }
                else if (prjMgr.CurrentWrkspc.AllProjects.Count > 0)
                {
                    // The explorer's selected project is preferred over the first project in the
                    // workspace.
                    CyPrjMgmtProject p = prjMgr.ExplorerWindow.SelectedProject;
                    if (p == null)
                    {
                        // With no active or selected project, the first project in the workspace
                        // is named.
                        List<CyPrjMgmtProject> lst = new List<CyPrjMgmtProject>( prjMgr.CurrentWrkspc.AllProjects );
                        // Indexing is in range because AllProjects.Count was checked to be above
                        // zero.
                        p = lst[0];
                    }
                    if (p != null)
                    {
                        prjName = p.DisplayName;
                    }
                }
            }
            // Falls back to the generic project caption when no project name is found.
            if (String.IsNullOrEmpty(prjName))
            {
                prjName = CyPrjMgmtResource.Project;
            }
            // If BaseFormatText were "Build {0}" and the active project were "Blinky", the result
            // would be "Build Blinky".
            return String.Format(((CyPrjButtonCommand)CommandCore).BaseFormatText, prjName);
        }
    }

    /// <summary>
    /// Uses the same lookup and reuse pattern as CyPrjButtonCommand, but its link names the
    /// selected item's project or the workspace.
    /// </summary>
    internal class CyExcludeButtonCommand : CyVariableButtonCommand
    {
        private CyExcludeButtonCommand(WellaTo framework, CyCommandID id, String text, int imageIndex, CyUniqueID imageID) : base(framework, id, text, imageIndex, imageID)
        {
        }

        protected override ActiproSoftware.UIStudio.Bar.BarCommandLink pct_CreateCommandLinke()
        {
            return new CyExcludeButtonCommandLink(this);
        }

        /// <summary>
        /// Returns the command already registered under this full name, asserting it has this type,
        /// or constructs a new one.
        /// </summary>
        public static CyExcludeButtonCommand Obtain(WellaTo framework, CyCommandID id, String text, int imageIndex, CyUniqueID imageID)
        {
            Int32 i;
            //if this command already exists, reuse it
            if ((i = framework.Commands.IndexOf(id.FullName)) != -1)
            {
                ActiproSoftware.UIStudio.Bar.BarCommand existingCmd = framework.Commands[i];
                Trace.Assert(!(existingCmd as CyExcludeButtonCommand == null), "Cannot create CyExcludeButtonCommand with id " + id + ". A command with that id already exists of a different type.");

                // The stored index is the image set's offset plus the local index; for example,
                // offset 40 and index 3 give 43.
                if (existingCmd.ImageIndex == -1
                    && imageIndex != -1)
                    existingCmd.ImageIndex = framework.pvt_GetOffset(imageID) + imageIndex;
                return existingCmd as CyExcludeButtonCommand;
            }

            CyExcludeButtonCommand retVal = new CyExcludeButtonCommand(framework, id, text, imageIndex, imageID);

            return retVal;

        }
    }

    internal class CyExcludeButtonCommandLink : CyVariableButtonCommandLink
    {
        public CyExcludeButtonCommandLink(CyExcludeButtonCommand cmd)
            : base(cmd)
        { 
        }

        protected override string pct_GetText()
        {
            String prjName = "";
            CyPrjMgr prjMgr = CyPrjMgr.GetAppPlugin();

            // With nothing selected the name stays empty, so the workspace caption is used.
            if ( prjMgr.ExplorerWindow.SelectedItem != null )
            {
                // Selecting a project node itself gives the workspace caption and not the project
                // name.
                if (!(prjMgr.ExplorerWindow.SelectedItem is CyPrjMgmtProject))
                {
                    if (prjMgr.ExplorerWindow.SelectedItem.Project != null)
                    {
                        prjName = prjMgr.ExplorerWindow.SelectedItem.Project.DisplayName;
                    }
                }
            }
            if (String.IsNullOrEmpty(prjName))
            {
                prjName = CyPrjMgmtResource.WorkspaceName;
            }
            // CommandCore is cast back to read BaseFormatText; links of this type are created by
            // CyExcludeButtonCommand's override.
            return String.Format(((CyExcludeButtonCommand)CommandCore).BaseFormatText, prjName);
        }
    }

}
