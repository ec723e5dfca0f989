/*
 * Provides clock helpers: a reserved sentinel component name, fresh random GUID strings as clock
 * IDs, and a check whether a component belongs to either system clock set.
 */
using System;
using NorleNo.Common.ProjMgmt.Library;

namespace NorleNo.Device.FitLib.DesignWideResources.Clocks
{
	public static class CyClockModel
	{
		public const string CLOCK_SENTINEL_NAME = "cy_privono3_digital_sentinel_v1_0";

		public static string GenerateNewClkID()
		{
			var retVal = Guid.NewGuid().ToString();

			return retVal;
		}

		public static bool IsClock (string compName)
		{
			return CySystemComponents.IsValidSystemComponent (compName, CySystemComponents.Set.CLOCK, CySystemComponents.Set.CLOCK_PDL);
		}
	}
}
