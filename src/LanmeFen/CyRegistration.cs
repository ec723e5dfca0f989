using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

using LanmeFen.Private;

namespace LanmeFen
{
    /// <summary>
    /// Entry points for the product registration dialog and the stored registration and reporting
    /// settings, keyed by the product GUID as a string.
    /// </summary>
    public static class CyRegistration
    {
        public const string ENV_DISABLE_REPORTING = "CYDATATOOL_DISABLE" ;
        
        public const int ReportingLevel0 = 0;
        public const int ReportingLevel1 = 1;
        public const int ReportingLevel2 = 2;
        public const int ReportingLevel3 = 3;

        private static HelpProvider s_helpProvider = null ;
        private static string s_registrationHelpTopic = null ;

        public static void SetupHelp(string helpNameSpace, string topic)
        {
            // Each call replaces the help provider used by every later registration dialog.
            s_helpProvider = new HelpProvider();
            s_helpProvider.HelpNamespace = helpNameSpace;
            s_registrationHelpTopic = topic ;
        }

        /// <summary>
        /// only the don't show again setting
        /// </summary>
        public static void SetNeverRegisterFlag(Guid productRegId, bool isNeverRegisterSet)
        {
            string productKey = productRegId.ToString() ;
            CyRegistrationStore.SetNeverRegisterFlag(productKey, isNeverRegisterSet);
        }


        /// <summary>
        /// decorating version takes description of levels for more advanced reporting controls
        /// </summary>
        public static void AutoDisplayDialog(IWin32Window owner, string productName, string productVersion, Guid productRegId, LevelInfo levels = null, Icon icon = null )
        {
            // store the key in the string because the GUIDs are hard to debug from DB when spying 
            string key = productRegId.ToString() ;

            bool neverRegister = CyRegistrationStore.GetNeverRegisterFlag(key);
            bool productRegistered = CyRegistrationStore.IsProductRegistered(key);

            if (!neverRegister && !productRegistered) 
            {
                // don't create product entry if user has specified 'no registration' or is already registered
                CreateProductEntry(key, productName);

                ShowRegistrationDialog( owner, productName, productVersion, key, levels, icon );
            }

        }

        /// <summary>
        /// Shows the dialog whatever the stored flags say.
        /// </summary>
        public static void ForceDisplayDialog(IWin32Window owner, string productName, string productVersion, Guid productRegId, LevelInfo levels = null, Icon icon = null)
        {
            string key = productRegId.ToString();
            ShowRegistrationDialog(owner, productName, productVersion, key, levels, icon);
        }

        public static string GetUsername(Guid productRegId)
        {
            string productKey = productRegId.ToString();
            string userName = CyRegistrationStore.GetProductRegisteredUsername(productKey);
            return userName;
        }

        public static bool CanGatherAnonymousInfo(Guid productRegId)
        {
            string key = productRegId.ToString();
            bool canGather = CyRegistrationStore.GetGatherInfo(key);
            return canGather;
        }

        public static int GetReportingLevel(Guid productRegId)
        {
            string productKey = productRegId.ToString();
            int level = CyRegistrationStore.GetReportingLevel(productKey);
            return level;
        }

        /// <summary>
        /// Creates the store entry only when the product is neither registered nor marked as never
        /// register.
        /// </summary>
        public static void CreateProductEntry(string productKey, string productName)
        {
            bool neverRegister = CyRegistrationStore.GetNeverRegisterFlag(productKey);
            bool productRegistered = CyRegistrationStore.IsProductRegistered(productKey);
            if (!neverRegister && !productRegistered)
            {
                // don't create product entry if user has specified 'no registration' or is already registered
                CyRegistrationStore.CreateProductEntry(productKey, productName);
            }
        }

        /// <summary>
        /// common code factoring
        /// </summary>

        private static void ShowRegistrationDialog(IWin32Window owner, string productName, string productVersion, 
                                                   string productKey, LevelInfo levels, Icon icon )
        {
            // The form is disposed when the modal dialog closes.
            using (CyUserRegistrationForm form = new CyUserRegistrationForm(productName, productVersion, productKey, levels))
            {
                form.Icon = icon;

                // Help is wired up only after SetupHelp has been called.
                if (s_helpProvider != null)
                {
                    s_helpProvider.SetShowHelp(form, true);
                    s_helpProvider.SetHelpNavigator(form, HelpNavigator.Topic);
                    s_helpProvider.SetHelpKeyword(form, s_registrationHelpTopic);
                }

                form.ShowDialog(owner);
            }
        }

        /// <summary>
        /// Call this method to add a new info gathering level at runtime
        /// for a given application
        /// </summary>
        /// <param name="productRegId">GUID-style product ID as a data holder. we throw away the details</param>
        /// <param name="level">an info gathering level integer. Preferably an int from 0 to 3</param>
        public static void AddCollectionLevelInfo(Guid productRegId, int level)
        {
            string key = productRegId.ToString() ;

            // this is a clean no-op so caller doesn't need to test if
            // information is already set - we test here instead
            CyRegistrationStore.AddMissingReportingLevel(key, level);
        }

        #region "Data collection level API - for products that need finer grained control over data sent"

        /// <summary>
        /// Object representing an arbitrary number of information gathering levels. Caller can add
        /// as many levels as he wants (tested to 4 anyway), however, only levels 0-3 are supported by the reporting
        /// web service API. Passing in any value other than 0-3 will capture data but not send it.
        /// </summary>
        public class LevelInfo
        {
            // provided for API completeness, should not
            // be required for typical product integration.
            public void AddLevel(int levelVal, string levelText, string levelTitle)
            {
                this.m_levels.Add(new Level(levelVal, levelText, levelTitle)) ;
            }

            List<Level> m_levels = new List<Level>() ;
            internal List<Level> Levels
            {
                get
                {
                    return m_levels;
                }
            }
        }

        internal class Level : IComparable<Level>
        {
            internal Level(int levelVal, string levelText, string levelTitle)
            {
                this.LevelVal = levelVal ;
                this.LevelText = levelText ;
                this.LevelTitle = levelTitle ;
            }
            internal int LevelVal { get; set; }
            internal string LevelText { get; set; }
            internal string LevelTitle { get; set; }

            public int CompareTo(Level other)
            {
                // Compares by LevelVal only. A null other throws.
                return this.LevelVal.CompareTo(other.LevelVal);
            }

        }
        #endregion
    }
}
