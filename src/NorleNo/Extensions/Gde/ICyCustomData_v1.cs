/*
 * Turns an object into bytes and back, decoding with an instance query.
 */
namespace NorleNo.Extensions.Gde
{
    public interface ICyCustomData_v1 {
        object DecodeCustomData(byte[] encodedData, ICyInstQuery_v1 query);
        byte[] EncodeCustomData(object o);
    }
}
