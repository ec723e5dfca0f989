using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using NorleNo.Framework;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;

namespace NorleNo.Common.ProjMgmt.Library
{
    /// <summary>
    /// Plugin to manage localization.
    /// </summary>
    public class CyLanguagePlugin : ICyPlugin
    {
        /// <summary>
        /// This class is to handle core appliation -related functionality of the langauge
        /// plugin.
        /// </summary>
        public CyLanguagePlugin()
        {
            m_info = new CyPluginInfo(typeof(CyLanguagePlugin), m_guid,
                                      CyPluginInfo.GetAssemblyVersion(Assembly.GetAssembly(GetType())),
                                      "Language Plugin",
                                      "Galdenia Semiconductor",
                                      "Supports user files in multiple languages");
        }

        /// <summary>
        /// Convert an ISO 639-1 language code to its display name.
        /// </summary>
        /// <param name="code">ISO 639-1 code. Usually comes from database.</param>
        /// <returns>Display name, or code if not applicable</returns>
        public static string GetLanguageDisplayFromCode(string code)
        {
            // Falls back to the raw code, so an unknown or invalid code is shown as-is instead of
            // failing.
            string display = code;

            //DB is using "zh" where .Net requires "zh-CHS"
            if (code == "zh")
            {
                // Only this one remapping is done; any other code is passed to CultureInfo
                // unchanged.
                code = "zh-CHS";
            }
            // CultureInfo throws for codes it does not recognise; the exception is swallowed so
            // the fallback display is returned.
            try
            {
                System.Globalization.CultureInfo ci = new System.Globalization.CultureInfo(code);
                display = ci.DisplayName;
            }
            catch (Exception)
            {
            }

            return display;
        }

        #region Gui-only

        /// <summary>
        /// Language plugin Gui-related functionality, including options page.
        /// </summary>
        /// <param name="framework"></param>
        /// <returns></returns>
        private static CyOptionsTreeNode
        CreateOptionsNode(WellaTo framework)
        {
            // Parent and child nodes point to the same help topic.
            string helpTopic = @"understanding_norleno/framework/Language_Support_Options.htm";
            var dataSheetSettingsNode = new CyOptionsTreeNode(cylibresource.LanguageSupport, helpTopic);

            string generalAppSettingsHelpTopic = @"understanding_norleno/framework/Language_Support_Options.htm";
            var generalAppSettingsPage = new CyLanguageOptions(
                CyApp.AquireSettings<NorleNo.Common.ProjMgmt.Library.Properties.CyLanguageSettings>());
            var addinManagerNode = new CyOptionsTreeNode(cylibresource.General, generalAppSettingsPage, generalAppSettingsHelpTopic);
            dataSheetSettingsNode.Nodes.Add(addinManagerNode);

            return dataSheetSettingsNode;
        }
        #endregion //Gui-only

        #region ICyPlugin Members

        /// <summary>
        /// Return plugin informaton.
        /// </summary>
        public CyPluginInfo PluginInfo
        {
            get { return m_info; }
        }

        /// <summary>
        /// Plugin initalization, including loading of resources.
        /// </summary>
        /// <param name="framework"></param>
        public void Init(WellaTo framework)
        {
            m_framework = framework;
        }

        /// <summary>
        /// Plugin initialization after plugins have been loaded. Includes registering of generalized options node.
        /// </summary>
        public void PostPluginsLoadedInit()
        {
            // check if GUI app
            if (CyApp.GetCurrentApp().IsGraphical)
            {
                // Init may not have run, so m_framework can still be null here; registration is
                // then skipped.
                if (m_framework != null)
                {
                    // The page is created lazily through this callback, and only in graphical
                    // apps, matching the CyLanguageOptions contract.
                    m_framework.RegisterOptionsPage(CreateOptionsNode);
                }
            }
        }

        /// <summary>
        /// Clean up before closing/exiting Framework.
        /// </summary>
        /// <returns></returns>
        public CyClosingResult Closing()
        {
            return CyClosingResult.CC_Success;
        }

        /// <summary>
        /// Implements CyAppPlugin.Closed
        /// </summary>
        public void Closed()
        {
        }
        #endregion

        /// <summary>
        /// Retrieve the CyLanguagePlugin instance registered with CyApp.
        /// </summary>
        /// <returns>Registered in CyApp instance of CyLanguagePlugin, or null</returns>
        public static CyLanguagePlugin GetAppPlugin()
        {
            CyLanguagePlugin pluginInstance = null;
            CyApp app = CyApp.GetCurrentApp();
            if (app != null)
            {
                Object repInstance;
                // Looked up by the plugin's fixed GUID string; returns null when no app exists or
                // no instance is registered.
                if (app.DataRepository.TryGetValue(m_guid.ToString(), out repInstance))
                {
                    pluginInstance = repInstance as CyLanguagePlugin;
                }
            }

            return pluginInstance;
        }

        internal List<CyLanguagePack> LanguagePacks
        {
            get
            {
                // Built once on first access and cached; packs added to disk later are not seen
                // until a new plugin instance exists.
                if (m_langPacks == null)
                {
                    m_langPacks = new List<CyLanguagePack>();
                    CyAddinManager addinManager = CyAddinManager.GetAppPlugin();
                    foreach (string packDir in addinManager.LanguagePackLocations)
                    {
                        // A directory that fails to load as a pack is skipped so one bad pack does
                        // not stop the others from loading.
                        try
                        {
                            if (Directory.Exists(packDir))
                            {
                                CyLanguagePack newPack = new CyLanguagePack(packDir);
                                m_langPacks.Add(newPack);
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                return m_langPacks;
            }
        }

        /// <summary>
        /// ISO 639-1 code to use, taking user preference and locale into consideration.
        /// Use is evolving; see SWDS and QTTR.
        /// </summary>
        public static string DatasheetLanguage
        {
            get
            {
                string lang = CyApp.AquireSettings<Properties.CyLanguageSettings>().DatasheetLanguage;
                // "default" means follow the UI culture; for example, a culture of fr-FR yields
                // "fr".
                if (lang == DefaultLanguageCode)
                {
                    return CurrentCultureLanguage;
                }
                else
                {
                    return CyApp.AquireSettings<Properties.CyLanguageSettings>().DatasheetLanguage;
                }
            }
        }

        /// <summary>
        /// ISO 639-1 code for current culture.
        /// </summary>
        public static string CurrentCultureLanguage
        {
            get
            {
                System.Globalization.CultureInfo ci = System.Globalization.CultureInfo.CurrentUICulture;
                // The invariant culture has no real language, so English is used; its two-letter
                // name would otherwise be "iv".
                if (ci == System.Globalization.CultureInfo.InvariantCulture)
                {
                    return EnglishLanguageCode;
                }
                // Only the neutral two-letter code is returned, so zh-TW and zh-CN both give "zh",
                // which GetLanguageDisplayFromCode then maps to zh-CHS.
                return ci.TwoLetterISOLanguageName;
            }
        }

        /// <summary>
        /// Code when "default" chosen. See SWDS for details.
        /// </summary>
        public const string DefaultLanguageCode = "default";

        /// <summary>
        /// ISO 639-1 code for English.
        /// </summary>
        public const string EnglishLanguageCode = "en";

        //Data members /////////////////////////////////////////////////////////////////////////////

        private CyPluginInfo m_info;
        private WellaTo m_framework;
        private List<CyLanguagePack> m_langPacks;
        /// <summary>
        /// Fixed identity for this plugin; it is also the key used in the app data repository by
        /// GetAppPlugin, so changing it breaks that lookup.
        /// </summary>
        private static readonly Guid m_guid = new Guid("754C5513-ED56-429f-9FC2-BDCAA23E1CEE");

    }
}
