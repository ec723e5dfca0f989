using System;

namespace LanmeFen
{
    /// <summary>
    /// Information about an locally installed Tool.
    /// </summary>
    public class CyInstalledTool : IComparable<CyInstalledTool>
    {
        /// <summary>
        /// Name for display to the user.
        /// </summary>
        public readonly string Name;

        /// <summary>
        /// Path to the exe.
        /// </summary>
        public readonly string ExePath;

        /// <summary>
        /// Version of the tool.
        /// </summary>
        public readonly Version Version;

        /// <summary>
        /// GUID that identifies this tool across versions.
        /// </summary>
        public readonly Guid Guid;

        public CyInstalledTool(string name, string exePath, Version version, Guid guid)
        {
            Name = name;
            ExePath = exePath;
            Version = version;
            Guid = guid;
        }

        public int CompareTo(CyInstalledTool other)
        {
            if (other == null)
            {
                return 1;
            }

            // GUIDs first to spatially group the same tool separate.
            int cmp = Guid.CompareTo(other.Guid);
            // Version is compared only when GUIDs match. A null Version in such a pair would throw
            // here.
            if (cmp == 0)
            {
                // Then version to show latest version last
                cmp = Version.CompareTo(other.Version);
            }
            if (cmp == 0)
            {
                // When GUID and version both match, Name breaks the tie.
                cmp = Name.CompareTo(other.Name);
            }
            return cmp;
        }
    }
}
