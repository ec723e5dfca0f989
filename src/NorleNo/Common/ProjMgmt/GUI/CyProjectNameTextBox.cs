/*
 * Fills a project-name box with a default from CyPrjMgr.GetDefaultProjectName whenever the
 * template, location, action or workspace name changes, until the user types into it. All four
 * public update methods route to UpdateText, and only ActionChangedUpdate also records the action.
 * The static name check is shared with CyWorkspaceNameTextBox. It requires a valid file name
 * without an environment variable, and the validating base class blocks leaving the box while the
 * check fails.
 */
using System.IO;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.ProjMgmt.GUI
{
    public class CyProjectNameTextBox : CyValidatingUserEnteredTextTrackedTextBox
    {
        private CyWkspAction m_currentAction;

        /// <summary>
        /// Checks run in order: CyFile.IsValidName first, then the environment-variable test. A
        /// name failing both reports the file-name error. err always holds the result of the last
        /// check that ran.
        /// </summary>
        public static bool IsValidPrjMgmtItemAndFileName(string text, out CyErr err)
        {
            err = CyFile.IsValidName(text);
            if (err.IsNotOK)
            {
                return false;
            }

            if (CyPathUtil.HasEnvVar(text))
            {
                err = new CyErr(CyPrjMgmtResource.PathCannotContainEnvVar);
                return false;
            }

            return true;
        }

        protected override bool IsTextValid(out CyErr err)
        {
            return IsValidPrjMgmtItemAndFileName(Text, out err);
        }

        public void SelectedTemplateChangedUpdate(ICyPrjListViewItem selectedTemplate, string location,
            CyWkspAction action, CyWorkspaceNameTextBox wkspTextBox)
        {
            UpdateText(selectedTemplate, location, action, wkspTextBox);
        }

        public void LocationChangedUpdate(ICyPrjListViewItem selectedTemplate, string location, CyWkspAction action,
            CyWorkspaceNameTextBox wkspTextBox)
        {
            UpdateText(selectedTemplate, location, action, wkspTextBox);
        }

        public void ActionChangedUpdate(ICyPrjListViewItem selectedTemplate, string location, CyWkspAction action,
            CyWorkspaceNameTextBox wkspTextBox)
        {
            m_currentAction = action;
            UpdateText(selectedTemplate, location, action, wkspTextBox);
        }

        public void WkspNameChangedUpdate(ICyPrjListViewItem selectedTemplate, string location, CyWkspAction action,
            CyWorkspaceNameTextBox wkspTextBox)
        {
            UpdateText(selectedTemplate, location, action, wkspTextBox);
        }

        private void UpdateText(ICyPrjListViewItem selectedTemplate, string location, CyWkspAction action,
            CyWorkspaceNameTextBox wkspTextBox)
        {
            // Once the user has typed a name, no later update overwrites it. selectedTemplate is
            // dereferenced in every action branch below.
            if (!UserEnteredText)
            {
                if (action == CyWkspAction.AddToNewWksp)
                {
                    // A typed workspace name makes the default be computed inside location
                    // combined with that name, with the flag false. For example, location C:\Work
                    // and workspace Wk give C:\Work\Wk. An untouched workspace name uses location
                    // with the flag true.
                    if (wkspTextBox.UserEnteredText)
                    {
                        InternallySetText(
                            CyPrjMgr.GetDefaultProjectName(selectedTemplate.NameTemplate, selectedTemplate.PrjType,
                            Path.Combine(location, wkspTextBox.Text), false, action));
                    }
                    else
                    {
                        InternallySetText(
                            CyPrjMgr.GetDefaultProjectName(selectedTemplate.NameTemplate, selectedTemplate.PrjType,
                            location, true, action));
                    }
                }
                else if (action == CyWkspAction.AddToCurrentWksp)
                {
                    // AddToCurrentWksp uses location unchanged, with the flag false.
                    InternallySetText(CyPrjMgr.GetDefaultProjectName(selectedTemplate.NameTemplate,
                        selectedTemplate.PrjType, location, false, action));
                }
                else if (action == CyWkspAction.CreateEmptyWksp)
                {
                    // CreateEmptyWksp uses location with the flag true. Any other action leaves
                    // the text as it is.
                    InternallySetText(CyPrjMgr.GetDefaultProjectName(selectedTemplate.NameTemplate,
                        selectedTemplate.PrjType, location, true, action));
                }
            }
        }
    }
}
