/*
 * Looks up a fitter API entry string by its key.
 */
namespace NorleNo.Extensions.Gde
{
    public interface ICyAPIFitterQuery_v2
    {
        string GetFitterAPIEntry(string key);
    }
}
