/*
 * Returns chip protection as a byte out value, alongside a CyErr.
 */
using NorleNo.Common.Base;

namespace NorleNo.Common.ProjMgmt.Platforms
{
    public interface ICyM0S8SRQuery
    {
        CyErr GetChipProtection(out byte protection);
    }
}
