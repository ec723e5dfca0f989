/*
 * Exposes design-manager services to automation. The constructor registers a nested settings
 * object with the application's automation settings and wraps the supplied component catalog.
 * Callers take a token from the background elaborator plugin with AcquireUpdateToken and then pass
 * it to WaitForUpdates, which polls until elaboration is current or the timeout runs out.
 */
using System.Threading;
using NorleNo.Framework;
using NorleNo.JalneMex;
using NorleNo.Gde.Schematic;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.Base;
using NorleNo.Common.Db.GarreTec.Properties;

namespace NorleNo.Gde.Common
{
    public class CyAutoGdeMgr : CyAutoFwkBase, ICyAutoGdeMgr
    {
        /// <summary>
        /// Each property access fetches the database settings anew through CyApp.AquireSettings and
        /// runs inside SafeCallCustom; the setter discards the call's result.
        /// </summary>
        private class CyAutoGdeSettings : CyAutoFwkBase, ICyAutoGdeSettings
        {
            public CyAutoGdeSettings(WellaTo fwk)
                : base(fwk)
            { }

            private GarreTecSettings GetS3DbSettings()
            {
                return CyApp.AquireSettings<GarreTecSettings>();
            }        

            public bool ShowHiddenCatalogComponents
            {
                get
                {
                    return SafeCallCustom<bool>(() => { var settings = GetS3DbSettings();  return settings.ShowHiddenComponents; });
                }

                set
                {
                    SafeCallCustom<bool>(() => { var settings = GetS3DbSettings();  settings.ShowHiddenComponents = value; return value;});
                }
            }
        }

        private CyAutoGdeCatalog m_catalog;

        public CyAutoGdeMgr(WellaTo fwk, CyComponentCatalog catalog) :
            base(fwk)        
        {
            // ApplicationSettings must be a CyAutoAppSettings, or the as-cast yields null and the
            // next line throws.
            CyAutoAppSettings settings = fwk.AutomationApp.ApplicationSettings as CyAutoAppSettings;

            settings.RegisterGdeMgrSettings(new CyAutoGdeSettings(fwk));

            m_catalog = new CyAutoGdeCatalog(fwk, catalog);
        }

        ICyAutoGdeCatalog ICyAutoGdeMgr.CompCatalog
        {
            get
            {
                return m_catalog;
            }
        }

        object ICyAutoGdeMgr.AcquireUpdateToken()
        {
            return SafeCallCustom<object>(() => { return CyBGElaborator.GetAppPlugin().AcquireUpdateToken(); });
        }

        CyAutoErr ICyAutoGdeMgr.WaitForUpdates(object token, int timeOutInMs)
        {
            int i = timeOutInMs;
            
            bool updated = false;

            // i never exceeds timeOutInMs, so every pass sleeps 100 ms, subtracts 100 and polls
            // once with zero wait, and at least one poll always runs. With a timeout of 250, the
            // polls come after about 100, 200 and 300 ms, leaving i at 150, 50 and -50.
            do
            {
                if (i <= timeOutInMs)
                {
                    Thread.Sleep(100);
                }

                i -= 100;
                
                updated = SafeCallCustom<bool>(() => { return CyBGElaborator.GetAppPlugin().WaitForUpdate(token, 0); });

            } while (i > 0 && !updated);

            if (!updated)
            {
                return new CyAutoErr("Timeout expired -- elaboration not up to date.");
            }
            return CyAutoErr.Ok;
        }
    }
}
