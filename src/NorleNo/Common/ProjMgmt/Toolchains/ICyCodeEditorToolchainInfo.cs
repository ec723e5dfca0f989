/*
 * Gives a code editor the toolchain's name, C99 support, include paths, defines and keywords; the
 * Clang method adds entries to the caller's set.
 */
using System.Collections.Generic;

namespace NorleNo.Common.ProjMgmt.Toolchains
{
	public interface ICyCodeEditorToolchainInfo
	{
		string GenericName { get; }

		bool SupportsC99 { get; }

		IEnumerable<string> GetSystemIncludePaths();

		Dictionary<string, string> GetDefines();

		Dictionary<string, string> GetCustomKeywords();

		void AddAdditionalClangDefinesForToolchain(HashSet<string> defines);
	}
}
