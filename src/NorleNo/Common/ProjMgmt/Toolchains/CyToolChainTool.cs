/*
 * The four toolchain tools: assemble, compile, link and library generation.
 */
namespace NorleNo.Common.ProjMgmt.Toolchains
{
	public enum CyToolChainTool
	{
		ASSEMBLE,
		COMPILE,
		LINK,
		LIBRARY_GEN
	}
}
