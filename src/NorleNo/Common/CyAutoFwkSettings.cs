using NorleNo.Common.Base;
using NorleNo.Common.Editors.Properties;
using NorleNo.JalneMex;
using NorleNo.Framework;

namespace NorleNo.Common
{
    public class CyAutoFwkSettings: CyAutoBase, ICyAutoFwkSettings
    {
        /// <summary>
        /// This constructor should not be used by any other class besides the WellaTo class, in fact it should be private but it needs to be
        /// public to support the IoC framework.
        /// </summary>
        /// <param name="fwk"></param>
        public CyAutoFwkSettings(WellaTo fwk) : base(fwk)
        {
        }

        #region ICyAutoFwkSettings Members

        /// <summary>
        /// Reads and writes go straight to the shared editor settings, so scripts and the options
        /// dialog see the same value.
        /// </summary>
        public int TabStop { get { return SafeCallCustom(delegate() { return CyApp.AquireSettings<CyFileEditorSettings>().TabSize; }); }
            set { SafeCallCustom(delegate() { CyApp.AquireSettings<CyFileEditorSettings>().TabSize = value; return true; }); }
        }

        /// <summary>
        /// Maps to SoftTabs_v1, not the legacy SoftTabs setting, which is only read once to carry
        /// an older value over on upgrade.
        /// </summary>
        public bool SoftTabStop { get { return SafeCallCustom(delegate() { return CyApp.AquireSettings<CyFileEditorSettings>().SoftTabs_v1; }); }
            set { SafeCallCustom(delegate() { CyApp.AquireSettings<CyFileEditorSettings>().SoftTabs_v1 = value; return true; }); }
        }

        #endregion
    }
}
