/*
 * Keeps a location path in a text box. It holds two cached texts: one for the AddToCurrentWksp
 * action and one for every other action. ActionChangedUpdate swaps the shown text between them.
 * The constructor starts from DefaultLocation in the new-project dialog settings, and
 * OkClickedUpdate writes the other-action cache back there. Text is validated through
 * CyDirectory.IsValidPath. The user-entered flag can change only while the current action is
 * AddToCurrentWksp.
 */
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.GUI.Properties;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.ProjMgmt.GUI
{
    public class CyLocationTextBox : CyUserEnteredTextTrackedTextBox
    {
        /// <summary>
        /// Written only by ActionChangedUpdate. It picks the cache that OnTextChanged fills and
        /// decides whether the UserEnteredText setter has any effect.
        /// </summary>
        private CyWkspAction m_currentAction;
        private string m_cachedAddToCurrentPrjText = string.Empty;
        private string m_cachedNewWkspText = string.Empty;

        public CyLocationTextBox()
        {
            CyNewProjectDialogSettings settings = CyApp.AquireSettings<CyNewProjectDialogSettings>();
            InternallySetText(settings.DefaultLocation);
            // The cache is set explicitly because the OnTextChanged raised by InternallySetText
            // fills whichever cache m_currentAction selects at construction.
            m_cachedNewWkspText = settings.DefaultLocation;
        }

        public void OkClickedUpdate()
        {
            CyNewProjectDialogSettings settings = CyApp.AquireSettings<CyNewProjectDialogSettings>();
            // Saves the other-action cache, not the visible Text, so a path shown for
            // AddToCurrentWksp never becomes the saved default.
            settings.DefaultLocation = m_cachedNewWkspText;
        }

        public void SetUserEnteredText(bool value)
        {
            UserEnteredText = value;
        }

        public override bool UserEnteredText
        {
            get
            {
                return base.UserEnteredText;
            }
            protected set
            {
                // Under any other action the set is ignored. The base OnTextChanged sets the flag
                // through this override, so typing there never marks the text as user-entered.
                if (m_currentAction == CyWkspAction.AddToCurrentWksp)
                {
                    base.UserEnteredText = value;
                }
            }
        }

        protected override void OnTextChanged(System.EventArgs e)
        {
            // Runs before the base call, so the cache already holds the new text when
            // TextChangedAndIsValid fires. Internal and typed changes both land in the current
            // action's cache.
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
            // Set first, so the OnTextChanged raised by InternallySetText stores the shown text in
            // the new action's cache.
            m_currentAction = action;
            if (action == CyWkspAction.AddToCurrentWksp)
            {
                // Restores typed text if the user typed under AddToCurrentWksp; otherwise shows
                // the workspace's CanonicalDir. currentWksp is dereferenced only in that second
                // case.
                string text = UserEnteredText ? m_cachedAddToCurrentPrjText : currentWksp.CanonicalDir;
                InternallySetText(text);
            }
            else
            {
                InternallySetText(m_cachedNewWkspText);
            }
        }

        protected override bool IsTextValid(out CyErr err)
        {
            err = IsTextValid(Text);
            return err.IsOK;
        }

        internal static CyErr IsTextValid(string text)
        {
            CyErr err = CyDirectory.IsValidPath(text);
            return err;
        }
    }
}
