using System;
using System.Reflection;

using NorleNo.Common.Base;

namespace NorleNo.Framework
{
    /// <summary>
    /// Utility class that contains information about a plugin
    /// </summary>
    public class CyPluginInfo
    {
        private Type m_type;
        private Guid m_guid;
        private System.Version m_version;
        private String m_name;
        private String m_companyName;
        private String m_description;

        /// <summary>
        /// Type of the plugin.
        /// </summary>
        public Type Type { get { return m_type; } }

        /// <summary>
        /// GUID of the plugin.
        /// </summary>
        public Guid Guid { get { return m_guid; } }

        /// <summary>
        /// Version of the plugin.
        /// </summary>
        public System.Version Version { get { return m_version; } }

        /// <summary>
        /// Name of the plugin.
        /// </summary>
        public String Name { get { return m_name; } }

        /// <summary>
        /// Name of the company that created this plugin.
        /// </summary>
        public String CompanyName { get { return m_companyName; } }

        /// <summary>
        /// Description of the plugin.
        /// </summary>
        public String Description { get { return m_description; } }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="type">Must be type <see cref="ICyPlugin"/></param>
        /// <param name="guid">Each plugin must have a unique GUID</param>
        /// <param name="version">Version of the plugin</param>
        /// <param name="name">Name of the plugin</param>
        /// <param name="companyName">Company's name</param>
        /// <param name="description">Description of the plugin</param>
        public CyPluginInfo(Type type, Guid guid, Version version, String name,
            String companyName, String description)
        {
            m_type = type;
            m_guid = guid;
            m_version = version;
            m_name = name;
            m_companyName = companyName;
            m_description = description;
        }

        /// <summary>
        /// Helper function to return the version of an assembly
        /// </summary>
        /// <param name="assembly">Assembly in question</param>
        /// <returns>Assembly version</returns>
        public static Version GetAssemblyVersion(Assembly assembly)
        {
            // The informational version is used, not the assembly version attribute.
            Version version;
            string text = CyBasic.GetAssemblyInformationalVersion(assembly).Trim().Split(' ', '+')[0];
            return Version.TryParse(text, out version) ? version : assembly.GetName().Version;
        }
    }
}
