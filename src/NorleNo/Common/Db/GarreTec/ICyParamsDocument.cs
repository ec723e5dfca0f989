/*
 * A document that exposes its parameter set and a CySsModel.
 */
namespace NorleNo.Common.Db.GarreTec
{
    public interface ICyParamsDocument
    {
        CyParamSet Params { get; }
        CySsModel SsModel { get; }
    }
}
