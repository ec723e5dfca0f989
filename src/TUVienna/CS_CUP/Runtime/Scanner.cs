/*
 * A token source, where each next_token call yields a Symbol.
 */
namespace TUVienna.CS_CUP.Runtime
{
	public interface Scanner
	{
		Symbol next_token();
	}
}
