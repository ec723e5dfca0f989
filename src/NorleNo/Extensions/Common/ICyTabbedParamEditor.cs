using System.Collections.Generic;
using System.Windows.Forms;
using System;

namespace NorleNo.Extensions.Common
{
    /// <summary>
    /// Parameter editor that lays parameters out on tab pages, either default name/value grids or
    /// custom controls.
    /// </summary>
    public interface ICyTabbedParamEditor : ICyParamEditor
    {
        #region Properties

        /// <summary>
        /// Delegate pointing to a method that will filter params displayed in a
        /// default page with no extender. The default for this is a method that
        /// returns true always.
        /// </summary>
        CyParamFilterDelegate ParamFilter { get; set; }

        /// <summary>
        /// Delegate pointing to a method that will filter params whose expressions
        /// are displayed in a default page with no extender. The default for
        /// this is a method that returns true always.
        /// </summary>
        CyParamExprFilterDelegate ParamExprFilter { get; set; }

        #endregion
        #region Method
        /// <summary>
        /// Add a tab page with the columns param name, param value based on the param names
        /// given.
        /// </summary>
        /// <param name="tabDisplayName">Tab name to display</param>
        /// <param name="paramTabNames">Names for params to display in the tab (originally associated
        /// with param.TabName during parsing</param>
        void AddDefaultPage(string tabDisplayName, IEnumerable<string> paramTabNames);

        /// <summary>
        /// Add a tab page with the columns param name, param value based on the param names
        /// given.
        /// </summary>
        /// <param name="tabDisplayName">Tab name to display</param>
        /// <param name="paramTabNames">Names for params to display in the tab (originally associated
        /// with param.TabName during parsing</param>
        void AddDefaultPage(string tabDisplayName, params string[] paramTabNames);

        /// <summary>
        /// Add a tab page with the columns param name, param value for all params that are in the
        /// tab specified. This will only show parameters that are public even if set to expert.
        /// </summary>
        /// <param name="tabName">The actual source tab name to include</param>
        /// <param name="extender">Use this to modify the view/edit ability of this page.</param>
        void AddDefaultPage(string tabName, CyTabParamEditorDefaultPageExtender extender = null);

        /// <summary>
        /// Add a tab page with all the passed controls to this tab.
        /// </summary>
        /// <param name="tabDisplayName">Tab name to display</param>
        /// <param name="controlToDisplay">Control to display in the tab.  It should implement the 
        /// ICyParamEditingControl interface</param>
        /// <param name="refreshParamInCustEditor">A delegate to the method to call when the editing
        /// of this param is complete (value committed).  Null if no special action is required.
        /// </param>
        /// <param name="paramTabNames">Names for params to display in the tab (originally associated
        /// with param.TabName during parsing</param>
        void AddCustomPage(string tabDisplayName, ICyParamEditingControl controlToDisplay, CyParamExprDelegate refreshParamInCustEditor, 
            IEnumerable<string> paramTabNames);

        /// <summary>
        /// Add a tab page with all the passed controls to this tab.
        /// </summary>
        /// <param name="tabDisplayName">Tab name to display</param>
        /// <param name="controlToDisplay">Control to display in the tab.  It should implement the 
        /// ICyParamEditingControl interface</param>
        /// <param name="refreshParamInCustEditor">A delegate to the method to call when the editing
        /// of this param is complete (value committed).  Null if no special action is required.
        /// </param>
        /// <param name="paramTabNames">Names for params to display in the tab (originally associated
        /// with param.TabName during parsing</param>
        void AddCustomPage(string tabDisplayName, ICyParamEditingControl controlToDisplay, CyParamExprDelegate refreshParamInCustEditor,
            params string [] paramTabNames);

        /// <summary>
        /// This will hide the custom page and not allow it to be accessible by the user.
        /// </summary>
        /// <param name="tabDisplayName">Tab name displayed originally during the AddCustomPage call (if one
        /// was used.).
        /// </param>
        void HideCustomPage(string tabDisplayName);

        /// <summary>
        /// This will show the custom page.
        /// </summary>
        /// <param name="tabDisplayName">Tab name displayed originally during the AddCustomPage call (if one
        /// was used.).
        /// </param>
        void ShowCustomPage(string tabDisplayName);

        /// <summary>
        /// Set the selected tab.
        /// </summary>
        /// <param name="tabDisplayName">Name displayed in the tab.  Same as the DisplayName originally
        /// passed to the AddTab...() methods.</param>
        /// <returns>Set status with ok if successful.</returns>
        CyCustErr SetSelectedPage(string tabDisplayName);

        /// <summary>
        /// This is a convenience method to add all of the default property pages, including all tabs
        /// from the default list plus parameters that had no tab name.  This method should only be
        /// called once, after all other custom pages are added in order to keep them in the proper order.
        /// </summary>
        void AddAllDefaultPages();
        #endregion
    }
}
