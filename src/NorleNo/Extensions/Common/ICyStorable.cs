/*
 * Lets a type write itself to and read itself from binary streams, reporting status.
 */
namespace NorleNo.Extensions.Common
{
    public interface ICyStorable
    {
        CyCustErr ToBytes(CyBinaryWriter bWriter);
        CyCustErr FromBytes(CyBinaryReader bReader);
    }
}
