namespace NorleNo.Common.ProjMgmt.Toolchains
{
    /**
    * Each toolchain's configuration differs based on the CPU Family
    * Then the toolchain also sets configuration based on device information
    * i.e. CY8C4 silicon or S25FL129P FLash ROM silicon
    */
	public enum CyProcessorFamilyType
	{
		/// <summary>
		/// The toolchain is configured from this family first, then from the device.
		/// </summary>
		DP8051,
		ARM
	}
}
