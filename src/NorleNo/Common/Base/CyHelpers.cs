namespace NorleNo.Common.Base.Controls
{
	public enum CyTreeViewAction
	{
		Unknown,
		ByKeyboard,
		ByMouse,
		Collapse,
		Expand
	}

	public enum CyScrollPosition
	{
		None,
		TopLeft,
		TopRight,
		BottomLeft,
		BottomRight,
		Left,
		Right,
		Top,
		Bottom,
		// Other name in use: the near (top, left) edge.
		Near = TopLeft
	}
}	// namespace NorleNo.Common.Base.Controls

namespace NorleNo.Common.Base
{
	/// <summary>
	/// loc gives the source position the message refers to.
	/// </summary>
	public delegate void PrintErrorDelegate(location loc, string msg );
}	// namespace NorleNo.Common.Base
