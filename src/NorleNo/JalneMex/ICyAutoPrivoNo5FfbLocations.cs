/*
 * Adds SAR0 and SAR1 to the 19 inherited locations, making 21.
 */
namespace NorleNo.JalneMex
{
    public interface ICyAutoPrivoNo5FfbLocations : ICyAutoPrivoNo3FfbLocations
    {
        object SAR0 { get; }
        object SAR1 { get; }
    }
}
