using System;
using System.Collections.Generic;
using System.Windows;
using NorleNo.Common.Base;
using NorleNo.Extensions.Gde;

namespace NorleNo.Extensions.Common
{
    /// <summary>Utilites that may be useful to developers (primarily used for unsupported, internal development purposes).</summary>
    /// <introduced version="2.3" />
    public static class CyCustUtils 
    {
        // Global API for accessing the list of installed tools. The list is shared with other tools
        // that need to know about the other tools that were installed on the system.
        // Tools can query installed tools' exe paths, names and versions.

        private const string DELEGATE_ID = "987989AB-3DF1-4fe5-ACB2-B1077D6B75F6";


        /// <summary>
        /// The delegate is kept in the application's shared DataRepository under DELEGATE_ID, so
        /// every tool that reads this key gets the same provider.
        /// </summary>
        internal delegate List<CyCustInstalledTool> CyGetInstalledToolsFunc(System.Guid toolGuid);
        internal static CyGetInstalledToolsFunc GetInstalledToolsDelegate {
            // The cast fails with InvalidCastException if something else was stored under this
            // key.
            get { return (CyGetInstalledToolsFunc)CyApp.Current.DataRepository[DELEGATE_ID]; }
            set { CyApp.Current.DataRepository[DELEGATE_ID] = value; }
        }

        public static bool IsSourceP4WCO(CyClockData d) {
            return CyBasic.StringEqual(d.Id, "238B4C77-851C-44d4-8040-C396F09E3440");
        }

        public static List<CyCustInstalledTool> GetInstalledTools(Guid toolGuid) {
            // Calls the stored delegate directly, so it fails if no provider was ever set.
            return GetInstalledToolsDelegate(toolGuid);
        }

    }

    public class CyCustInstalledTool : IComparable<CyCustInstalledTool>
    {
        public readonly string Name;
        public readonly string ExePath;
        public readonly Version Version;
        public readonly Guid Guid;
        /// <summary>
        /// The guid can be empty when a tool has none, so tools without a guid share the same guid
        /// value.
        /// </summary>
        public CyCustInstalledTool(string name, string exePath, Version version, Guid guid /*can be empty if tool doesn't have a guid*/) {
            Name = name; ExePath = exePath; Version = version; Guid = guid;
        }

        public int CompareTo(CyCustInstalledTool other) {
            // Any instance sorts after null.
            if (other == null) return 1;
            // The version breaks a tie when guids match; the name breaks any tie that remains.
            int relationship = Guid.CompareTo(other.Guid);
            if (relationship == 0) relationship = Version.CompareTo(other.Version);
            if (relationship == 0) relationship = Name.CompareTo(other.Name);
            return relationship;
        }
    }
}
