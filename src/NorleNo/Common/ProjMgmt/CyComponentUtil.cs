using NorleNo.Common.Base;

namespace NorleNo.Common.ProjMgmt
{
    /// <summary>
    /// Helpers for component names ("Name_v1_0": base name and version).
    /// </summary>
    internal static class CyComponentUtil
    {
        /// <summary>
        /// The name with its minor version one higher: "PWM_v1_0" gives "PWM_v1_1"; a name without
        /// a version counts as version 1.0. err tells when the name is not a valid component name
        /// (the new name is made all the same).
        /// </summary>
        internal static string IncrementMinorVersion(string componentName, out CyErr err)
        {
            err = CyCompName.IsValidName(componentName)
                ? CyErr.Ok
                : new CyErr(string.Format("Not a valid component name: {0}", componentName));
            CyCompName name = new CyCompName(componentName);
            int major = name.Version != null ? name.Version.Major : 1;
            int minor = name.Version != null ? name.Version.Minor : 0;
            return new CyCompName(name.BaseName, major, minor + 1).ComponentName;
        }
    }
}
