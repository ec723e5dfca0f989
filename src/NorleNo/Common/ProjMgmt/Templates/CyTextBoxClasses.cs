/*
 * Tracks, for the text boxes of a new-project dialog, whether the user typed the current text or
 * code set it, and fills in default project name, workspace name and location until the user types
 * their own. The base box flags internal writes through InternallySetText so OnTextChanged can
 * tell them apart, and raises TextChangedAndIsValid only when the subclass's IsTextValid accepts
 * the text. The project name box recomputes its default from action, location and workspace name
 * on each *Update call. The workspace name box follows the project name box wired to it through
 * TextController, and caches its own text while a current workspace is shown. The location box
 * keeps one remembered path for adding to the current workspace and another for new workspaces,
 * and callers drive all boxes by calling their ActionChangedUpdate and LocationChangedUpdate
 * methods as dialog inputs change.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.ProjMgmt.GUI.Properties;
using NorleNo.Common.Base;
using System.IO;

using NorleNo.Common.ProjMgmt.Templates;

namespace NorleNo.Common.ProjMgmt.Templates
{
    /// <summary>
    /// UserEnteredText becomes true on the first TextChanged not caused by InternallySetText and
    /// stays true until ResetState or a subclass clears it.
    /// </summary>
    public class CyUserEnteredTextTrackedTextBox : TextBox
    {
        private bool m_userTypedTexted = false;
        /// <summary>
        /// True only for the duration of InternallySetText, so OnTextChanged, which runs inside the
        /// Text setter, does not mark that change as typed.
        /// </summary>
        private bool m_internallySettingText = false;
        /// <summary>
        /// Guards add and remove on the private TextChangedAndIsValid delegate so that concurrent
        /// subscriptions don't lose a handler.
        /// </summary>
        private readonly object m_lock = new object();

        /// <summary>
        /// Virtual so a subclass can filter which values are stored; OnTextChanged writes through
        /// this property, so an override also decides what counts as typed.
        /// </summary>
        public virtual bool UserEnteredText
        {
            get { return m_userTypedTexted; }
            protected set { m_userTypedTexted = value; }
        }

        private bool InternallySettingText
        {
            get { return m_internallySettingText; }
            set { m_internallySettingText = value; }
        }

        /// <summary>
        /// The flag is set before the assignment and cleared after it, so any TextChanged raised by
        /// the assignment sees it set.
        /// </summary>
        protected void InternallySetText(string text)
        {
            InternallySettingText = true;
            Text = text;
            InternallySettingText = false;
        }

        protected override void OnTextChanged(EventArgs e)
        {
            if (!InternallySettingText)
            {
                UserEnteredText = true;
            }
            CyErr err;
            // The error is discarded here; it only decides whether TextChangedAndIsValid is
            // raised, and that happens before the base class raises TextChanged to its own
            // subscribers.
            if (IsTextValid(out err))
            {
                OnTextChangedAndIsValid(EventArgs.Empty); 
            }
            base.OnTextChanged(e);
        }

        private event EventHandler m_textChangedAndIsValid;

        public event EventHandler TextChangedAndIsValid
        {
            add { lock (m_lock) { m_textChangedAndIsValid += value; } }
            remove { lock (m_lock) { m_textChangedAndIsValid -= value; } }
        }        

        protected virtual void OnTextChangedAndIsValid(EventArgs e)
        {
            CyBasic.RaiseEvent(m_textChangedAndIsValid, this, e);
        }

        /// <summary>
        /// The default accepts every text with CyErr.Ok; subclasses override it, and both
        /// OnTextChanged and focus validation use the override.
        /// </summary>
        protected virtual bool IsTextValid(out CyErr err)
        {
            err = CyErr.Ok;
            return true;
        }

        /// <summary>
        /// Clears the typed flag and makes the box editable again; the current text is kept.
        /// </summary>
        public virtual void ResetState()
        {
            UserEnteredText = false;
            ReadOnly = false;
        }
    }

    /// <summary>
    /// Adds a check on focus leave: invalid text is reported and the WinForms validation is
    /// cancelled, which keeps focus in the box.
    /// </summary>
    public class CyValidatingUserEnteredTextTrackedTextBox : CyUserEnteredTextTrackedTextBox
    {
        protected override void OnValidating(CancelEventArgs e)
        {
            CyErr err;
            if (!IsTextValid(out err))
            {
                // The report is built from the rejected text and the reason that IsTextValid
                // returned.
                prj.InvalidName(CyApp.CurrentMsgMgr, this.Text, err.Message);
                e.Cancel = true;
            }
            base.OnValidating(e);
        }
    }

    public class CyProjectNameTextBox : CyValidatingUserEnteredTextTrackedTextBox
    {
        /// <summary>
        /// Checks the name as a file name first and returns that error if there is one; only a name
        /// that passes is then rejected for holding an environment variable, so at most one error
        /// comes back.
        /// </summary>
        public static bool IsValidPrjMgmtItemAndFileName(string text, out CyErr err)
        {
            err = CyFile.IsValidName(text);
            if (err.IsNotOk)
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

        protected override bool IsTextValid(out NorleNo.Common.Base.CyErr err)
        {
            return IsValidPrjMgmtItemAndFileName(this.Text, out err);
        }

        private CyWkspAction m_currentAction = null;

        /// <summary>
        /// All four *Update entry points recompute the default name the same way;
        /// ActionChangedUpdate also records the action.
        /// </summary>
        public void SelectedTemplateChangedUpdate(
            CyPrjType prjType,
            string nameTempalte, 
            string location, 
            CyWkspAction action, 
            CyWorkspaceNameTextBox wkspTextBox)
        {
            UpdateText(prjType, nameTempalte, location, action, wkspTextBox);
        }

        public void LocationChangedUpdate(
            CyPrjType prjType,
            string nameTempalte, 
            string location, 
            CyWkspAction action,
            CyWorkspaceNameTextBox wkspTextBox)
        {
            UpdateText(prjType, nameTempalte, location, action, wkspTextBox);
        }

        public void ActionChangedUpdate(
            CyPrjType prjType,
            string nameTempalte, 
            string location, 
            CyWkspAction action,
            CyWorkspaceNameTextBox wkspTextBox)
        {
            m_currentAction = action;
            UpdateText(prjType, nameTempalte, location, action, wkspTextBox);
        }

        public void WkspNameChangedUpdate(
            CyPrjType prjType,
            string nameTempalte, 
            string location, 
            CyWkspAction action,
            CyWorkspaceNameTextBox wkspTextBox)
        {
            UpdateText(prjType, nameTempalte, location, action, wkspTextBox);
        }

        private void UpdateText(
            CyPrjType prjType,
            string nameTempalte, 
            string location, 
            CyWkspAction action,
            CyWorkspaceNameTextBox wkspTextBox)
        {
            // Once the user has typed a name, no dialog change overwrites it until ResetState.
            if (!UserEnteredText)
            {
                // Only the three listed actions produce a default; any other action leaves the
                // text unchanged.
                if (action == CyWkspAction.AddToNewWksp)
                {
                    // If the user named the workspace, the default is looked up under the location
                    // joined with that name (C:\Work and Alpha give C:\Work\Alpha) with the flag
                    // false; otherwise the bare location is used with the flag true.
                    if (wkspTextBox.UserEnteredText)
                    {
                        InternallySetText(
                            CyPrjMgr.GetDefaultProjectName(
                                nameTempalte, prjType, 
                                System.IO.Path.Combine(location, wkspTextBox.Text),
                                false, action));
                    }
                    else
                    {
                        InternallySetText(
                            CyPrjMgr.GetDefaultProjectName(
                                nameTempalte, prjType, 
                                location, true, action));
                    }
                }
                else if (action == CyWkspAction.AddToCurrentWksp)
                {
                    // Adding to the current workspace looks up the default under the bare location
                    // with the flag false.
                    InternallySetText(
                        CyPrjMgr.GetDefaultProjectName(
                            nameTempalte, 
                            prjType, location,
                            false,
                            action));
                }
                else if (action == CyWkspAction.CreateEmptyWksp)
                {
                    InternallySetText(
                            CyPrjMgr.GetDefaultProjectName(
                                nameTempalte, prjType,
                                location, true,
                                action));
                }
            }
        }
    }

    /// <summary>
    /// While the user hasn't typed here, the box mirrors the project name box set as
    /// TextController; under AddToCurrentWksp it instead shows that workspace's name read-only and
    /// caches the text it had.
    /// </summary>
    public class CyWorkspaceNameTextBox : CyValidatingUserEnteredTextTrackedTextBox
    {
        /// <summary>
        /// Separate from the base class's private flag of the same name; it is set around this
        /// box's own writes so that project-name changes happening meanwhile don't overwrite
        /// m_cachedText.
        /// </summary>
        private bool m_internallySettingText = false;
        /// <summary>
        /// Tells ActionChangedUpdate that leaving AddToCurrentWksp must restore m_cachedText and
        /// make the box editable.
        /// </summary>
        private bool m_prevActionAddToCurrent = false;
        /// <summary>
        /// Text to restore when the action moves away from AddToCurrentWksp; refreshed from the
        /// project name while the user hasn't typed here.
        /// </summary>
        private string m_cachedText = string.Empty;
        private CyProjectNameTextBox m_textController = null;
        private CyWkspAction m_currentAction = null;

        /// <summary>
        /// The setter detaches from the previous box before attaching to the new one, so there is
        /// exactly one subscription, even when the same box is assigned again; null just detaches.
        /// </summary>
        public CyProjectNameTextBox TextController
        {
            get { return m_textController; }
            set
            {
                if (m_textController != null)
                {
                    m_textController.TextChanged -= m_textController_TextChanged;
                }
                m_textController = value;
                if (m_textController != null)
                {
                    m_textController.TextChanged += m_textController_TextChanged;
                }
            }
        }

        /// <summary>
        /// Runs on every project-name change, typed or set internally.
        /// </summary>
        void m_textController_TextChanged(object sender, EventArgs e)
        {
            if (!UserEnteredText)
            {
                // A read-only box or the current-workspace action keeps the name it shows;
                // otherwise the project name is copied in.
                if (!ReadOnly && m_currentAction != CyWkspAction.AddToCurrentWksp)
                {
                    InternallySetText(TextController.Text);
                }

                // Caching happens even while the box is read-only, so the text restored on leaving
                // AddToCurrentWksp is the latest project name.
                if (!m_internallySettingText)
                {
                    m_cachedText = TextController.Text;
                }
            }
        }

        /// <summary>
        /// Switches between showing the current workspace and the editable name, then recomputes
        /// the default through UpdateName.
        /// </summary>
        public void ActionChangedUpdate(CyWkspAction action,
            CyPrjMgmtWrkspc currentWksp,
            string templateName,
            string location)
        {
            m_currentAction = action;
            if (action == CyWkspAction.AddToCurrentWksp)
            {
                m_internallySettingText = true;
                // Cached before the write below so the pre-switch text, not the workspace name, is
                // what gets restored; currentWksp must be non-null on this path.
                m_cachedText = this.Text;
                InternallySetText(currentWksp.DisplayName);
                this.ReadOnly = true;
                m_prevActionAddToCurrent = true;
                m_internallySettingText = false;
            }
            else if (m_prevActionAddToCurrent)
            {
                // Only the first switch away from AddToCurrentWksp restores; switching between
                // other actions skips this block.
                m_internallySettingText = true;
                InternallySetText(m_cachedText);
                m_cachedText = string.Empty;
                this.ReadOnly = false;
                m_prevActionAddToCurrent = false;
                m_internallySettingText = false;
            }

            UpdateName(action, templateName, location);
        }

        public void LocationChangedUpdate(CyWkspAction action, string templateName, string location)
        {
            UpdateName(action, templateName, location);
        }

        private void UpdateName(CyWkspAction action, string templateName, string location)
        {
            // Does nothing once the user has typed a name, while the current workspace is shown,
            // or before TextController is set.
            if (!UserEnteredText && action != CyWkspAction.AddToCurrentWksp)
            {
                if (TextController != null)
                {
                    m_internallySettingText = true;
                    // A new workspace takes the project name; the other case takes a default built
                    // from the template and location with the flag true.
                    if (action == CyWkspAction.AddToNewWksp)
                    {
                        InternallySetText(TextController.Text);
                    }
                    else // only CreateEmptyWksp 
                    {
                        InternallySetText(
                            CyPrjMgr.GetDefaultProjectName(
                                templateName, CyPrjType.ZZZ,
                                location, true, action));
                    }
                    m_internallySettingText = false;
                }
            }
        }

        /// <summary>
        /// Detaches from the project name box so that box's TextChanged list no longer references
        /// this disposed control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (TextController != null)
                {
                    TextController.TextChanged -= m_textController_TextChanged;
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Uses the same name rule as the project name box.
        /// </summary>
        protected override bool IsTextValid(out NorleNo.Common.Base.CyErr err)
        {
            return CyProjectNameTextBox.IsValidPrjMgmtItemAndFileName(this.Text, out err);
        }
    }

    /// <summary>
    /// Keeps one remembered path for adding to the current workspace and one for new workspaces,
    /// swaps them in on action changes, and writes only the new-workspace path back to the dialog
    /// settings on OK.
    /// </summary>
    public class CyLocationTextBox : CyUserEnteredTextTrackedTextBox
    {
        private string m_cachedAddToCurrentPrjText = string.Empty;
        private string m_cachedNewWkspText = string.Empty;

        private CyWkspAction m_currentAction = null;

        public CyLocationTextBox()
        {
            // m_currentAction is still null here, so OnTextChanged also stores the default
            // location in the new-workspace cache.
            InitText();
        }

        private void InitText()
        {
            CyNewProjectDialogSettings settings = CyApp.AquireSettings<CyNewProjectDialogSettings>();
            InternallySetText(settings.DefaultLocation);
            m_cachedNewWkspText = settings.DefaultLocation;
        }

        /// <summary>
        /// Also reloads the stored default location, which refills m_cachedNewWkspText through
        /// InitText.
        /// </summary>
        public override void ResetState()
        {
            base.ResetState();
            InitText();
        }

        /// <summary>
        /// Saves the new-workspace path even if the current action is AddToCurrentWksp; the other
        /// cache is never persisted.
        /// </summary>
        public void OkClickedUpdate()
        {
            CyNewProjectDialogSettings settings = CyApp.AquireSettings<CyNewProjectDialogSettings>();
            settings.DefaultLocation = m_cachedNewWkspText;
        }

        public void SetUserEnteredText(bool value)
        {
            UserEnteredText = value;
        }

        /// <summary>
        /// Because base OnTextChanged writes through this override, typing under any action other
        /// than AddToCurrentWksp leaves the flag as it was; SetUserEnteredText goes through the
        /// same filter.
        /// </summary>
        public override bool UserEnteredText
        {
            get { return base.UserEnteredText; }
            protected set
            { // only mark user entered text if it's update to current workspace; clearing always applies
                if (m_currentAction == CyWkspAction.AddToCurrentWksp || !value)
                {
                    base.UserEnteredText = value;
                }
            }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            // Every change, typed or internal, lands in the cache of the current action before the
            // base handling runs.
            if (m_currentAction == CyWkspAction.AddToCurrentWksp)
            {
                m_cachedAddToCurrentPrjText = Text;
            }
            else
            {
                m_cachedNewWkspText = Text;
            }
            base.OnTextChanged(e);
        }

        public void ActionChangedUpdate(CyWkspAction action, CyPrjMgmtWrkspc currentWksp)
        {
            // Recorded first so that the InternallySetText below, through OnTextChanged, stores
            // its text in the cache for the new action.
            m_currentAction = action;
            if (action == CyWkspAction.AddToCurrentWksp)
            {
                // A path typed earlier under this action, or a missing workspace, brings back the
                // cached text; otherwise the workspace's VirtualDirectoryName is shown. Example:
                // type D:\x under AddToCurrentWksp, switch away and back, and D:\x returns because
                // the flag is still true.
                string textToSet = (UserEnteredText || currentWksp == null) ? m_cachedAddToCurrentPrjText : currentWksp.VirtualDirectoryName; 
                InternallySetText(textToSet);
            }
            else
            {
                InternallySetText(m_cachedNewWkspText);
            }
        }

        protected override bool IsTextValid(out CyErr err)
        {
            err = IsTextValid(Text);
            return err.IsOk;
        }

        /// <summary>
        /// Static form that checks a bare path; the instance override applies it to Text.
        /// </summary>
        internal static CyErr IsTextValid(string text)
        {
            CyErr err = CyDirectory.IsValidPath(text);
            return err;
        }
    }
}
