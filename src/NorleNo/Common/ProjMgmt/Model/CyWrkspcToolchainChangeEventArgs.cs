using System;

namespace NorleNo.Common.ProjMgmt.Model {
    /// <summary>
    /// This EventArgs describes a change of the workspace toolchain platform
    /// </summary>
    public class CyWrkspcToolchainChangeEventArgs : EventArgs {
        /// <summary>
        /// Both values are platform GUIDs, so handlers can compare them without loading the
        /// platforms.
        /// </summary>
        private Guid m_oldPlatform;
        private Guid m_newPlatform;

        /// <summary>
        /// The GUID of the workspace settings platform before this change
        /// </summary>
        public Guid OldPlatform {
            get {
                return m_oldPlatform;
            }
        }

        /// <summary>
        /// The GUID of the workspace settings platform after this change
        /// </summary>
        public Guid NewPlatform {
            get {
                return m_newPlatform;
            }
        }

        /// <summary>
        /// Captures the platform before and after the switch.
        /// </summary>
        public CyWrkspcToolchainChangeEventArgs(Guid oldPlatform, Guid newPlatform) {
            m_oldPlatform = oldPlatform;
            m_newPlatform = newPlatform;
        }
    }
}
