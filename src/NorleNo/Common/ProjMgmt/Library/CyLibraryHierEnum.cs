/*
 * Library hierarchy levels, with NOT_VALID marking an unusable level.
 */
namespace NorleNo.Common.ProjMgmt.Library
{
	public enum CyLibraryHierEnum
	{
		LIBRARY,
		COMPONENT,
		MARKETING_FAMILY,
		MARKETING_SERIES,
		DEVICE,
		PACKAGE,
		NOT_VALID
	}
}
