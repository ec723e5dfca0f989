/*
 * A parcel describing an example by name, version and path, plus the inherited ParcelName.
 */
namespace NorleNo.JalneMex
{
    public interface ICyAutoPmWcdExample : ICyAutoPmWcdParcelBase
    {
        string          ExampleName         { get; }
        string          ExampleVersion      { get; }
        string          ExamplePath         { get; }
    }
}
