/*
 * Holds the vendor, pack name and three-part version of a pack and formats them as dotted names.
 * For example, vendor 'V', pack 'P' and version 1.2.3 give PDSCName 'V.P' and FullPackName
 * 'V.P.1.2.3'.
 */
using System;

namespace NorleNo.Common.ProjMgmt.IDE.CmsisPack
{
    /// <summary>
    /// Defines the components of a PDSC name.
    /// </summary>
    public class CyPackName : MarshalByRefObject
    {
        public readonly string Vendor;
        public readonly string UserPackName;
        public readonly int Major;
        public readonly int Minor;
        public readonly int Revision;

        public CyPackName(string vendor, string userPackName, int major, int minor, int revision)
        {
            Vendor = vendor;
            UserPackName = userPackName;
            Major = major;
            Minor = minor;
            Revision = revision;
        }

        /// <summary>
        /// Vendor.UserPackName
        /// </summary>
        public string PDSCName
        {
            get { return String.Format("{0}.{1}", Vendor, UserPackName); }
        }

        /// <summary>
        /// Vendor.UserPackName.Major.Minor.Revision
        /// </summary>
        public string FullPackName
        {
            get { return String.Format("{0}.{1}.{2}", Vendor, UserPackName, PackVersion); }
        }

        /// <summary>
        /// Major.Minor.Revision
        /// </summary>
        public string PackVersion
        {
            get { return String.Format("{0}.{1}.{2}", Major, Minor, Revision); }
        }

        /// <summary>
        /// Returning null gives this remoting object an infinite lease, so a proxy in another
        /// application domain does not see it expire.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }
    }
}
