/*
 * String-keyed get and set of tuner values, each returning a CyAutoErr, plus Close.
 */
namespace NorleNo.JalneMex
{
    public interface ICyAutoGdeTunerBase
    {
        CyAutoErr GetValue(string id, out string value);
        CyAutoErr SetValue(string id, string value);
        CyAutoErr Close();
    }
}
