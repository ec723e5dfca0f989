using System;
using System.Collections.Generic;

namespace Galdenia.CE
{
    /// <summary>
    /// What the code intelligence needs to know about the design a source file belongs to: the
    /// include paths, defines and linked files of its project, and the compiler arguments that
    /// match its toolchain and CPU.
    /// </summary>
    public interface IDralaLixContext
    {
        /// <summary>The file the context was made for.</summary>
        string Filename { get; }

        /// <summary>Files with the same key share one parsing index (one per project).</summary>
        string IndexKey { get; }

        IList<string> GetUserIncludePaths();
        IList<string> GetSystemIncludePaths();
        IDictionary<string, string> GetCustomDefines();
        IList<string> GetCustomUndefines();
        IList<string> GetCustomKeywordsForCodeComplete();

        /// <summary>The other source files built together with this one.</summary>
        IEnumerable<string> GetLinkedFiles();

        bool CutstomDefineIsAMacro(string custDefineName);
        IEnumerable<string> GetClangCpuCmdLineArgs();
        IEnumerable<string> GetClangToolchainCmdLineArgs();
        bool ShouldExcludeIdentifierFromCodeCompletion(string identifier);
    }

    /// <summary>
    /// Hands out the design context of a file, and tells when contexts must be asked again
    /// (project changed, items added or removed, settings changed).
    /// </summary>
    public interface IDralaLixContextProvider : IDisposable
    {
        IDralaLixContext GetDesignContext(string filename);
        event EventHandler ContextChanged;
    }
}
