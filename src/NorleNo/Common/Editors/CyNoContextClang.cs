/*
 * Gives a file that has no project a fixed, minimal context. Include paths, defines, undefines and
 * Clang arguments are all empty, the only code-completion keyword is "register", and the only
 * linked file is the file itself. Each getter builds a new collection on every call, so callers
 * never share state through them.
 */
using Galdenia.CE ;
using System.Collections.Generic;

namespace NorleNo.Common.Editors
{
    class CyNoContextClang : IDralaLixContext
    {
        /// <summary>
        /// The constructor never leaves this null, and a null filename becomes the empty string. As
        /// a result Filename, IndexKey and the single linked file are never null.
        /// </summary>
        private string m_filename;

        public CyNoContextClang(string filename)
        {
            m_filename = filename ?? string.Empty;
        }

        string IDralaLixContext.Filename
        {
            get { return m_filename; }
        }

        string IDralaLixContext.IndexKey
        {
            // Without a project, each file serves as its own index key.
            get { return m_filename; }
        }

        IList<string> IDralaLixContext.GetUserIncludePaths()
        {
            // Zero-length arrays satisfy IList but are fixed-size. Calling Add on the result
            // throws NotSupportedException instead of growing it.
            return new string[0];
        }

        IList<string> IDralaLixContext.GetSystemIncludePaths()
        {
            return new string[0];
        }

        IDictionary<string, string> IDralaLixContext.GetCustomDefines()
        {
            return new Dictionary<string, string>();
        }

        IList<string> IDralaLixContext.GetCustomUndefines()
        {
            return new List<string>();
        }

        IList<string> IDralaLixContext.GetCustomKeywordsForCodeComplete()
        {
            return new string[] { "register" };
        }

        IEnumerable<string> IDralaLixContext.GetLinkedFiles()
        {
            return new string[] { m_filename };
        }

        bool IDralaLixContext.CutstomDefineIsAMacro(string custDefineName)
        {
            return false;
        }

        IEnumerable<string> IDralaLixContext.GetClangCpuCmdLineArgs()
        {
            return new string[0];
        }

        IEnumerable<string> IDralaLixContext.GetClangToolchainCmdLineArgs()
        {
            return new string[0];
        }

        bool IDralaLixContext.ShouldExcludeIdentifierFromCodeCompletion(string identifier)
        {
            return false;
        }
    }
}
