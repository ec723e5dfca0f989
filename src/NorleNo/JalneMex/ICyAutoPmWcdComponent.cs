/*
 * A parcel that also carries a component name, next to the inherited ParcelName.
 */
namespace NorleNo.JalneMex
{
    public interface ICyAutoPmWcdComponent : ICyAutoPmWcdParcelBase
    {
        string          ComponentName           { get; }
    }
}
