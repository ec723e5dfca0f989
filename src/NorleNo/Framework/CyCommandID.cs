using System;

using NorleNo.Common.Base;

namespace NorleNo.Framework
{
    /// <summary>
    /// Implements the ID of a user initiated action
    /// </summary>
    public class CyCommandID
    {
        /// <summary>
        /// Registry of every ID issued, keyed by "Category.Name". Entries are never removed, so
        /// each name maps to one instance for the life of the process and IDs can be compared by
        /// reference.
        /// </summary>
        static readonly CyDictionary<String, CyCommandID> s_commands = new CyDictionary<String, CyCommandID>();
        static readonly Object s_lock = new object();

        private readonly String m_category;
        private readonly String m_name;
        private readonly String m_fullname;

        /// <summary>
        /// Category of this command.
        /// </summary>
        public String Category
        {
            get { return m_category; }
        }

        /// <summary>
        /// Name of this command.
        /// </summary>
        public String Name
        {
            get { return m_name; }
        }

        /// <summary>
        /// Fullname of this command.
        /// </summary>
        public String FullName
        {
            get { return m_fullname; }
        }

        /// <summary>
        /// Private so that ObtainID is the only way to create an ID, which keeps one instance per
        /// full name.
        /// </summary>
        private CyCommandID(String category, String name)
        {
            m_category = category;
            m_name = name;
            m_fullname = m_category + "." + m_name;
        }

        /// <summary>
        /// Converts this ID to a string;
        /// </summary>
        /// <returns>FullName</returns>
        public override string ToString()
        {
            return FullName;
        }

        /// <summary>
        /// Obtains a unique ID based on a category and command name
        /// </summary>
        /// <param name="category">Category of command</param>
        /// <param name="name">Name of command</param>
        /// <returns>Unique ID</returns>
        public static CyCommandID ObtainID(String category, String name)
        {
            CyCommandID id;
            // The key joins the parts with a dot, so category "A.B" with name "C" and category "A"
            // with name "B.C" both give "A.B.C" and share one ID.
            String key = category + "." + name;
            // Lookup and insert run under one lock so two threads asking for a new name cannot
            // both create and add it; a second Add of the same key would throw.
            lock (s_lock)
            {
                if (s_commands.ContainsKey(key))
                    id = s_commands[key];
                else
                {
                    id = new CyCommandID(category, name);
                    s_commands.Add(key, id);
                }
                return id;
            }
        }
    }
}
