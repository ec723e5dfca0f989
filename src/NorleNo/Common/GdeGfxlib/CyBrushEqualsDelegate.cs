/*
 * Declares a delegate type that takes two System.Drawing brushes and returns a bool.
 */
namespace NorleNo.Common.GdeGfxlib {
	internal delegate bool CyBrushEqualsDelegate(System.Drawing.Brush b1, System.Drawing.Brush b2);
}
