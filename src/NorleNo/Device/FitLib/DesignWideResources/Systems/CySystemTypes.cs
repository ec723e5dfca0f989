namespace NorleNo.Device.FitLib.DesignWideResources.Systems
{
    /// <summary>What to do with bonded pins that the design does not use.</summary>
    public enum CyUnusedBondedIOsOption
    {
        AllowButWarn,
        AllowWithInfo,
        Disallowed,
    }

    /// <summary>Which system setting a notice of another editor points at.</summary>
    public enum CySystemModelDocLocIssue
    {
        DEBUG_ENABLED,
    }
}

namespace NorleNo.Device.FitLib.DesignWideResources.Systems
{
    /// <summary>Checks a value typed for a system setting.</summary>
    public delegate NorleNo.Common.Base.CyErr CySystemDataValidator(CySystemDataInfo data, string value);
}
