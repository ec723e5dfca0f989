/*
 * Extends the access points with ten SAR members, five each for SAR0 and SAR1, so an
 * implementation supplies 151 getters in all.
 */
namespace NorleNo.JalneMex
{
    public interface ICyAutoPrivoNo5AccessPoints : ICyAutoPrivoNo3AccessPoints
    {
        object SAR0_vplus           { get; }
        object SAR0_vminus          { get; }
        object SAR0_vrefhi_out      { get; }
        object SAR0_vref            { get; }
        object SAR0_ext_pin         { get; }

        object SAR1_vplus           { get; }
        object SAR1_vminus          { get; }
        object SAR1_vrefhi_out      { get; }
        object SAR1_vref            { get; }
        object SAR1_ext_pin         { get; }
    }
}
