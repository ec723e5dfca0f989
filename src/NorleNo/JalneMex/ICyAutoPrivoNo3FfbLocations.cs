/*
 * Read-only set of 19 object-typed block locations named like the access point groups: LPF, CAPS
 * and DAC with two each, COMP, SC and OPAMP with four each, and a single DSM.
 * ICyAutoPrivoNo5FfbLocations adds two more.
 */
namespace NorleNo.JalneMex
{
    public interface ICyAutoPrivoNo3FfbLocations
    {
        object LPF0     { get; }
        object LPF1     { get; }
        object COMP0    { get; }
        object COMP1    { get; }
        object COMP2    { get; }
        object COMP3    { get; }
        object CAPS0    { get; }
        object CAPS1    { get; }
        object SC0      { get; }
        object SC1      { get; }
        object SC2      { get; }
        object SC3      { get; }
        object DAC0     { get; }
        object DAC1     { get; }
        object DSM      { get; }
        object OPAMP0   { get; }
        object OPAMP1   { get; }
        object OPAMP2   { get; }
        object OPAMP3   { get; }
    }
}
