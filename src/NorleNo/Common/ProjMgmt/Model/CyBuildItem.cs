/*
 * Holds one build entry: a build type and a parent string given at construction, plus a flag for
 * leaving the entry out of the project header. Only the build type and the flag can be changed
 * afterwards.
 */
using System.Diagnostics;

namespace NorleNo.Common.ProjMgmt.Model
{
    [DebuggerDisplay("BuildType={BuildType.ToString()}, Parent={Parent}")]
    public class CyBuildItem
    {
        private CyBuildType m_buildType;
        private string m_parent;

        public CyBuildType BuildType
        {
            get { return m_buildType; }
            set { m_buildType = value; }
        }

        public string Parent
        {
            get { return m_parent; }
        }

        public bool ExcludeFromProjectHeader
        { get; set; }

        public CyBuildItem(CyBuildType buildType, string parent, bool excludeFromProjectHeader = false)
        {
            m_buildType = buildType;
            m_parent = parent;
            ExcludeFromProjectHeader = excludeFromProjectHeader;
        }
    }

}
