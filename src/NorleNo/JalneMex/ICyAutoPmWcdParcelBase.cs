/*
 * Shared base of components and examples, giving each a parcel name.
 */
namespace NorleNo.JalneMex
{
    public interface ICyAutoPmWcdParcelBase
    {
        string          ParcelName          { get; }
    }
}
