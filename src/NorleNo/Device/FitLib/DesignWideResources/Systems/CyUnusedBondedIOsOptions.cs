/*
 * Names three options for handling unused bonded IOs.
 */
#region using directives


#endregion

namespace NorleNo.Device.FitLib.DesignWideResources.Systems
{
    public enum CyUnusedBondedIOsOptions
    {
        /// <summary>
        /// Implicit value 0, so an unset field defaults here.
        /// </summary>
        AllowButWarn,

        AllowWithInfo,

        Disallowed
    }
}
