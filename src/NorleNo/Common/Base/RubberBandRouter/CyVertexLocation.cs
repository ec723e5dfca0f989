/*
 * Names four compass corners, listed counterclockwise from NorthWest.
 */
namespace NorleNo.Common.Base.RubberBandRouter
{
	public enum CyVertexLocation
	{
		NorthWest,
		SouthWest,
		SouthEast,
		NorthEast
	}
}
