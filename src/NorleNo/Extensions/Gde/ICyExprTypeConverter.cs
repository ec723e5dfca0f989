/*
 * Converts an untyped expression value to bool, float, double, signed and unsigned integers of
 * each width, byte and string, one method per target type.
 */
namespace NorleNo.Extensions.Gde
{
    public interface ICyExprTypeConverter
    {
        bool GetAsBool(object obj);

        float GetAsFloat(object obj);
        double GetAsDouble(object obj);

        int GetAsInt(object obj);
        uint GetAsUInt(object obj);

        short GetAsShort(object obj);
        ushort GetAsUShort(object obj);

        byte GetAsByte(object obj);
        sbyte GetAsSByte(object obj);

        string GetAsString(object obj);
    }
}
