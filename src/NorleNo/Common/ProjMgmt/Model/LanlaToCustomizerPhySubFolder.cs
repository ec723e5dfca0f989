using NorleNo.Common.Base;
using System.IO;
using System.Xml.Serialization;

namespace NorleNo.Common.ProjMgmt.Model
{
    /// <summary>
    /// A customizer sub folders.
    /// </summary>
    public class CyPrjMgmtCustomizerPhySubFolder : CyPrjMgmtPhyFolder
    {
        /// <summary>
        /// Restore this model based on the serialized data.
        /// </summary>
        /// <param name="parent">The parent of this model.</param>
        /// <param name="serializedData">The serialized data.</param>
        /// <returns>Any errors encountered during deserialization.</returns>
        static public CyRsltOrErr<CyPrjMgmtCustomizerPhySubFolder> Restore(ICyBaseContainer parent, CyPrjMgmtCustomizerPhysicalSubFolderSerialize serializedData)
        {
            // Create
            CyPrjMgmtCustomizerPhySubFolder item = new CyPrjMgmtCustomizerPhySubFolder(parent, serializedData);

            // Cleanup
            CyErr errors = item.DeserializationCleanup(parent, serializedData);

            // Done
            if (!errors.IsOk)
            {
                // Errors win over the item, so a folder whose cleanup failed is never handed back.
                return new CyRsltOrErr<CyPrjMgmtCustomizerPhySubFolder>(errors);
            }
            else
            {
                return new CyRsltOrErr<CyPrjMgmtCustomizerPhySubFolder>(item);
            }
        } 

        /// <summary>
        /// Called from Restore, which runs DeserializationCleanup before the folder is returned.
        /// </summary>
        protected CyPrjMgmtCustomizerPhySubFolder(ICyBaseContainer parent, CyPrjMgmtCustomizerPhysicalSubFolderSerialize serializedData) 
            : base(parent, serializedData)
        {
        }

        public CyPrjMgmtCustomizerPhySubFolder(CyAbsPath canonicalName)
            : base(canonicalName)
        {

        }

        #region Serialization and Cloning

        /// <summary>
        /// Override to provide serialization object.
        /// </summary>
        /// <returns>The serialization interface that can be stored.</returns>
        override internal IXmlSerializable CreateSerializationObject()
        {
            return new CyPrjMgmtCustomizerPhysicalSubFolderSerialize(this);
        }

        #endregion

        #region Creation

        /// <summary>
        /// Create folders inside.
        /// </summary>
        /// <param name="newPhyFolder">The new phy folder.</param>
        /// <param name="errors">An errors that could occur.</param>
        /// <returns>The new item that was created or null if it resulted in an error.</returns>
        public override CyPrjMgmtPhyFolder CreatePhyFolder(string newPhyFolder, out CyErr errors)
        {
            // Don't validate

            // Create
            CyAbsPath newItemName = CyAbsPath.Convert(Path.Combine(this.VirtualName, newPhyFolder)).Value;
            // There is no reserved-name check here, unlike the top customizer folder. A null name
            // throws ArgumentNullException from Path.Combine rather than returning an error.
            // Nested folders stay customizer subfolders at every depth.
            CyPrjMgmtCustomizerPhySubFolder customizerItem = new CyPrjMgmtCustomizerPhySubFolder(newItemName);

            // Add
            CreateAndAddFolder(newPhyFolder, customizerItem, out errors);
            // Returns null on failure, and errors holds the reason set by CreateAndAddFolder.
            return errors.IsNotOk ? null : customizerItem;
        }

        #endregion Creation
    }
}
