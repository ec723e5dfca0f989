using System.Diagnostics.CodeAnalysis;

namespace NorleNo.Common.Transport
{
    /// <summary>
    /// UNDEFINED is implicitly zero and is never a real procedure, so a zero value marks the
    /// setting as not yet chosen.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1028:EnumStorageShouldBeInt32")]
    public enum CyScanProcedureType : byte
    {
        UNDEFINED,//cap value for error checking. feat : used in API layer.
        LIMITED_DISCOVERY_PROCEDURE = 0x01,
        GENERAL_DISCOVERY_PROCEDURE = 0x02
    }
}
