/*
 * Read-only catalog of connection points, each an object property with only a getter, grouped by
 * name prefix: pin groups P0 to P6, P12 and P15, then the SC, DAC, COMP, OPAMP, DSM, CAPS, LPF,
 * VREF and LCD members. There are 141 properties in all. ICyAutoPrivoNo5AccessPoints inherits
 * every one of them, so a member added here must be implemented by the implementers of both
 * interfaces. The values are typed object, so callers cast them or pass them on with no
 * compile-time check of their kind.
 */
namespace NorleNo.JalneMex
{
    public interface ICyAutoPrivoNo3AccessPoints
    {
        /// <summary>
        /// P0 through P6 each hold eight members with suffixes 0 to 7, giving 56.
        /// </summary>
        object P0_0     { get; }
        object P0_1     { get; }
        object P0_2     { get; }
        object P0_3     { get; }
        object P0_4     { get; }
        object P0_5     { get; }
        object P0_6     { get; }
        object P0_7     { get; }
	    
        object P1_0     { get; }
        object P1_1     { get; }
        object P1_2     { get; }
        object P1_3     { get; }
        object P1_4     { get; }
        object P1_5     { get; }
        object P1_6     { get; }
        object P1_7     { get; }

        object P2_0     { get; }
        object P2_1     { get; }
        object P2_2     { get; }
        object P2_3     { get; }
        object P2_4     { get; }
        object P2_5     { get; }
        object P2_6     { get; }
        object P2_7     { get; }

        object P3_0     { get; }
        object P3_1     { get; }
        object P3_2     { get; }
        object P3_3     { get; }
        object P3_4     { get; }
        object P3_5     { get; }
        object P3_6     { get; }
        object P3_7     { get; }

        object P4_0     { get; }
        object P4_1     { get; }
        object P4_2     { get; }
        object P4_3     { get; }
        object P4_4     { get; }
        object P4_5     { get; }
        object P4_6     { get; }
        object P4_7     { get; }

        object P5_0     { get; }
        object P5_1     { get; }
        object P5_2     { get; }
        object P5_3     { get; }
        object P5_4     { get; }
        object P5_5     { get; }
        object P5_6     { get; }
        object P5_7     { get; }

        object P6_0     { get; }
        object P6_1     { get; }
        object P6_2     { get; }
        object P6_3     { get; }
        object P6_4     { get; }
        object P6_5     { get; }
        object P6_6     { get; }
        object P6_7     { get; }

        /// <summary>
        /// P12 has eight members, 0 to 7, while P15 below stops at 5 with six members; the pin
        /// groups total 70.
        /// </summary>
        object P12_0    { get; }
        object P12_1    { get; }
        object P12_2    { get; }
        object P12_3    { get; }
        object P12_4    { get; }
        object P12_5    { get; }
        object P12_6    { get; }
        object P12_7    { get; }

        object P15_0    { get; }
        object P15_1    { get; }
        object P15_2    { get; }
        object P15_3    { get; }
        object P15_4    { get; }
        object P15_5    { get; }

        /// <summary>
        /// Four SC blocks, 0 to 3, each with vout, vref and vin, give 12 members.
        /// </summary>
        object SC0_vout          { get; }
        object SC0_vref          { get; }
        object SC0_vin           { get; }

        object SC1_vout          { get; }
        object SC1_vref          { get; }
        object SC1_vin           { get; }

        object SC2_vout          { get; }
        object SC2_vref          { get; }
        object SC2_vin           { get; }

        object SC3_vout          { get; }
        object SC3_vref          { get; }
        object SC3_vin           { get; }

        /// <summary>
        /// Four DAC blocks, 0 to 3, each with iout and vout, give 8 members.
        /// </summary>
        object DAC0_iout     { get; }
        object DAC0_vout	    { get; }

        object DAC1_iout     { get; }
        object DAC1_vout	    { get; }

        object DAC2_iout     { get; }
        object DAC2_vout	    { get; }

        object DAC3_iout     { get; }
        object DAC3_vout	    { get; }

        /// <summary>
        /// Four COMP blocks, each with vminus and vplus, give 8 members.
        /// </summary>
        object COMP0_vminus  { get; }
        object COMP0_vplus   { get; }

        object COMP1_vminus  { get; }
        object COMP1_vplus   { get; }

        object COMP2_vminus  { get; }
        object COMP2_vplus   { get; }

        object COMP3_vminus  { get; }
        object COMP3_vplus   { get; }

        /// <summary>
        /// Four OPAMP blocks, each with vplus, vminus and vout, give 12 members.
        /// </summary>
        object OPAMP0_vplus          { get; }
        object OPAMP0_vminus         { get; }
        object OPAMP0_vout           { get; }

        object OPAMP1_vplus          { get; }
        object OPAMP1_vminus         { get; }
        object OPAMP1_vout           { get; }

        object OPAMP2_vplus          { get; }
        object OPAMP2_vminus         { get; }
        object OPAMP2_vout           { get; }

        object OPAMP3_vplus          { get; }
        object OPAMP3_vminus         { get; }
        object OPAMP3_vout           { get; }
        
        /// <summary>
        /// DSM is a single block with six members and no index.
        /// </summary>
        object DSM_vplus         { get; }
        object DSM_vminus        { get; }
        object DSM_qtz_ref       { get; }
        object DSM_ext_vssa      { get; }
        object DSM_ext_pin_1     { get; }
        object DSM_ext_pin_2     { get; }
        
        /// <summary>
        /// Two CAPS blocks with three members each, and below them two LPF blocks with two each,
        /// give 10 in all.
        /// </summary>
        object CAPS0_vin        { get; }
        object CAPS0_vref       { get; }
        object CAPS0_vout       { get; }
        
        object CAPS1_vin        { get; }
        object CAPS1_vref       { get; }
        object CAPS1_vout       { get; }
        
        object LPF0_vin         { get; }
        object LPF0_vout        { get; }
        
        object LPF1_vin         { get; }
        object LPF1_vout        { get; }

        /// <summary>
        /// Ten VREF members with no index, followed by five LCD members, v0 to v4.
        /// </summary>
        object VREF_Vdda        { get; }
        object VREF_half_Vdda   { get; }
        object VREF_Vdda_pin    { get; }
        object VREF_1_024V      { get; }
        object VREF_0_256V      { get; }
        object VREF_1_2V        { get; }
        object VREF_Vssa        { get; }
        object VREF_Vccd        { get; }
        object VREF_Vddd_pin    { get; }
        object VREF_Vbat_pin    { get; }

        object LCD_v0           { get; }
        object LCD_v1           { get; }
        object LCD_v2           { get; }
        object LCD_v3           { get; }
        object LCD_v4           { get; }
    }
}
