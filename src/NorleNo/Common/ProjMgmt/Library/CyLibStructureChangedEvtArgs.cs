using System;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.ProjMgmt.Library {
    /// <summary>
    /// Describes a change made to a block of a library project
    /// </summary>
    public class CyLibStructureChangedEvtArgs : EventArgs {
        /// <summary>
        /// Immutable apart from the name and representation, which SetUpdatedBlock can change.
        /// </summary>
        private CyBlockChangeAction m_action;
        private CyPrjMgmtProject m_project;
        private string m_blockName;
        private CyBlockRepTypeEnum m_rep;
        /// <summary>
        /// Donot have a direct reference to CyAbstractDocument
        /// As there might be chance that changedblock can be 
        /// in the project even when its associated document(CyAbstractDocument)
        /// is not avaialble. 
        /// </summary>
        private string m_canonicalRepName;

        /// <summary>
        /// return the action that was performed
        /// </summary>
        public CyBlockChangeAction Action {
            get {
                return m_action;
            }
        }

        /// <summary>
        /// Returns the project that changed
        /// </summary>
        public CyPrjMgmtProject Project {
            get {
                return m_project;
            }
        }

        /// <summary>
        /// Returns the canonicalname
        /// </summary>
        public string CanonicalName {
            get {
                return m_canonicalRepName;
            }
        }

        /// <summary>
        /// Returns the name of the block that changed
        /// </summary>
        public string BlockName {
            get {
                return m_blockName;
            }
        }

        /// <summary>
        /// Returns the CyBlockRepTypeEnum of the block that changed
        /// </summary>
        public CyBlockRepTypeEnum Representation {
            get {
                return m_rep;
            }
        }

        /// <summary>
        /// canonicalFilename is stored as a string so the event stays valid when the document is
        /// not loaded.
        /// </summary>
        public CyLibStructureChangedEvtArgs(CyBlockChangeAction action, CyPrjMgmtProject project, string blockName, CyBlockRepTypeEnum rep, string canonicalFilename) {
            m_action = action;
            m_project = project;
            m_blockName = blockName;
            m_rep = rep;
            m_canonicalRepName = canonicalFilename;
        }

        /// <summary>
        /// This method modifies the blockname and representation
        /// </summary>
        /// <param name="blockName"></param>
        /// <param name="libPath"></param>
        /// <param name="rep"></param>
        public void SetUpdatedBlock(string blockName, string libPath, CyBlockRepTypeEnum rep) {
            // libPath is accepted but not stored; CanonicalName keeps its original value.
            m_blockName = blockName;
            m_rep = rep;
        }
    }

}
