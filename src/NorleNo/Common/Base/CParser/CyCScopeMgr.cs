using System.Collections.Generic;

namespace NorleNo.Common.Base.CParser
{
    /// <summary>
    /// The names declared in each open scope, innermost last, marked as typedef names or ordinary
    /// identifiers; the lexer asks it whether a name is a type. A name declared in an inner scope
    /// hides the same name of an outer one until that scope is left.
    /// </summary>
    public class CyCScopeMgr
    {
        private List<Dictionary<string, bool>> m_scopes = new List<Dictionary<string, bool>>();

        public CyCScopeMgr()
        {
            Clear();
        }

        /// <summary>
        /// Back to a single, empty file scope.
        /// </summary>
        public void Clear()
        {
            m_scopes.Clear();
            m_scopes.Add(new Dictionary<string, bool>());
        }

        /// <summary>
        /// Open scopes, the file scope included.
        /// </summary>
        public int Depth { get { return m_scopes.Count; } }

        public void EnterScope()
        {
            m_scopes.Add(new Dictionary<string, bool>());
        }

        /// <summary>
        /// The file scope is never left.
        /// </summary>
        public void ExitScope()
        {
            if (m_scopes.Count > 1)
            {
                m_scopes.RemoveAt(m_scopes.Count - 1);
            }
        }

        public void AddTypeDefType(string name)
        {
            m_scopes[m_scopes.Count - 1][name] = true;
        }

        public void AddIdentifier(string name)
        {
            m_scopes[m_scopes.Count - 1][name] = false;
        }

        public bool IsTypeDefType(string name)
        {
            bool isType;
            for (int i = m_scopes.Count - 1; i >= 0; i--)
            {
                if (m_scopes[i].TryGetValue(name, out isType))
                {
                    return isType;
                }
            }
            return false;
        }
    }
}
