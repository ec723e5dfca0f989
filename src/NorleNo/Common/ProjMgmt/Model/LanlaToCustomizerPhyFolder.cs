using NorleNo.Common.Base;
using System.Xml.Serialization;
using System.IO;

namespace NorleNo.Common.ProjMgmt.Model
{
    /// <summary>
    /// This customizer folder.
    /// </summary>
    public class CyPrjMgmtCustomizerPhyFolder : CyPrjMgmtPhyFolder
    {
        /// <summary>
        /// Restore this model based on the serialized data.
        /// </summary>
        /// <param name="parent">The parent of this model.</param>
        /// <param name="serializedData">The serialized data.</param>
        /// <returns>Any errors encountered during deserialization.</returns>
        static public CyRsltOrErr<CyPrjMgmtCustomizerPhyFolder> Restore(ICyBaseContainer parent, CyPrjMgmtCustomizerPhysicalFolderSerialize serializedData)
        {
            // Create
            CyPrjMgmtCustomizerPhyFolder item = new CyPrjMgmtCustomizerPhyFolder (parent, serializedData);

            // Cleanup
            CyErr errors = item.DeserializationCleanup(parent, serializedData);

            // Done
            if (!errors.IsOk)
            {
                // A failed cleanup returns only the errors, so callers never receive a
                // half-restored folder.
                return new CyRsltOrErr<CyPrjMgmtCustomizerPhyFolder>(errors);
            }
            else
            {
                return new CyRsltOrErr<CyPrjMgmtCustomizerPhyFolder>(item);
            }
        } 

        /// <summary>
        /// Used by Restore. The folder state comes from the serialized data and is finished by
        /// DeserializationCleanup.
        /// </summary>
        protected CyPrjMgmtCustomizerPhyFolder(ICyBaseContainer parent, CyPrjMgmtCustomizerPhysicalFolderSerialize serializedData) 
            : base(parent, serializedData)
        {
        }

        public CyPrjMgmtCustomizerPhyFolder(CyAbsPath canonicalName)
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
            return new CyPrjMgmtCustomizerPhysicalFolderSerialize (this);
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
            // Validate name
            if (CyBasic.StringEqual(newPhyFolder, CyPrjMgmtResource.CustomizerFolderName))
            {
                // A direct child may not take the customizer folder's own reserved name. Nothing
                // is added and null is returned.
                errors = new CyErr(CyPrjMgmtResource.IllegalCustomSubDirName);
                return null;
            }

            // Create
            CyAbsPath newItemName = CyAbsPath.Convert(Path.Combine(this.VirtualName, newPhyFolder)).Value;
            // Children are always subfolder types, whose CreatePhyFolder skips this check. So the
            // reserved name is refused only at this level.
            CyPrjMgmtCustomizerPhySubFolder customizerItem = new CyPrjMgmtCustomizerPhySubFolder(newItemName);

            // Add
            CreateAndAddFolder(newPhyFolder, customizerItem, out errors);
            // CreateAndAddFolder sets errors. On failure the built item is dropped and the caller
            // gets null.
            return errors.IsNotOk ? null :  customizerItem;
        }
        #endregion
    }
}
