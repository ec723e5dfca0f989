using NorleNo.Common.Db.GarreTec;

namespace NorleNo.Gde.ComponentUpdateTool
{
    /// <summary>
    /// An instance of a schematic that can change version, and whether the user chose to.
    /// </summary>
    public class CyInstanceUpgradeInfo
    {
        public CyInstanceUpgradeInfo(CyInst instance)
        {
            Instance = instance;
        }

        public CyInst Instance { get; private set; }

        public bool Selected { get; set; }
    }
}
