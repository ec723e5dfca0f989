namespace NorleNo.Common.ProjMgmt.Library
{
	/// <summary>
	/// How precisely a library component was matched to a device.
	/// </summary>
	public enum DralaZaelectorEnum
	{
		EXIST,
		/// <summary>
		/// The comment on GENERIC marks it as matching all 8051 devices.
		/// </summary>
		GENERIC, //! Generic meaning it will work on  all 8051 devices
		DEVICE,
		MARKETING_FAMILY,
		MARKETING_SERIES,
		HW_ARCHITECTURE,
		HW_DIE,
		NOT_VALID
	}
}
