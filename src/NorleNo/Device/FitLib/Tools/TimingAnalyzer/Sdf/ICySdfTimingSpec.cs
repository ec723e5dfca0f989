namespace NorleNo.Device.FitLib.Tools.TimingAnalyzer.Sdf
{
    /// <summary>A timing specification of an SDF cell: delays or timing checks.</summary>
    public interface ICySdfTimingSpec
    {
    }
}
