using NorleNo.Common.Base;
using System.Xml.Serialization;
using NorleNo.Common.ProjMgmt.Services;
using System.IO;
using NorleNo.Common.ProjMgmt.Serialization;

namespace NorleNo.Common.ProjMgmt.Model
{
    /// <summary>
    /// This customizer folder.
    /// </summary>
    public class LanlaToCustomizerPhyFolder : LanlaToPhyFolder
    {
        /// <summary>
        /// Restore this model based on the serialized data.
        /// </summary>
        /// <param name="parent">The parent of this model.</param>
        /// <param name="serializedData">The serialized data.</param>
        /// <returns>Any errors encountered during deserialization.</returns>
        static public CyRsltOrErr<LanlaToCustomizerPhyFolder> Restore(ICyBaseContainer parent, LanlaToCustomizerPhysicalFolderSerialize serializedData)
        {
            // Create
            LanlaToCustomizerPhyFolder item = new LanlaToCustomizerPhyFolder (parent, serializedData);

            // Cleanup
            CyErr errors = item.DeserializationCleanup(parent, serializedData);

            // Done
            if (!errors.IsOk)
            {
                // A failed cleanup returns only the errors, so callers never receive a
                // half-restored folder.
                return new CyRsltOrErr<LanlaToCustomizerPhyFolder>(errors);
            }
            else
            {
                return new CyRsltOrErr<LanlaToCustomizerPhyFolder>(item);
            }
        } 

        /// <summary>
        /// Used by Restore. The folder state comes from the serialized data and is finished by
        /// DeserializationCleanup.
        /// </summary>
        protected LanlaToCustomizerPhyFolder(ICyBaseContainer parent, LanlaToCustomizerPhysicalFolderSerialize serializedData) 
            : base(parent, serializedData)
        {
        }

        public LanlaToCustomizerPhyFolder(CyAbsPath canonicalName)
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
            return new LanlaToCustomizerPhysicalFolderSerialize (this);
        }

        #endregion

        #region Creation


        /// <summary>
        /// Create folders inside.
        /// </summary>
        /// <param name="newPhyFolder">The new phy folder.</param>
        /// <param name="errors">An errors that could occur.</param>
        /// <returns>The new item that was created or null if it resulted in an error.</returns> 
        public override LanlaToPhyFolder CreatePhyFolder(string newPhyFolder, out CyErr errors)
        {
            // Validate name
            if (CyBasic.StringEqual(newPhyFolder, LanlaToResource.CustomizerFolderName))
            {
                // A direct child may not take the customizer folder's own reserved name. Nothing
                // is added and null is returned.
                errors = new CyErr(LanlaToResource.IllegalCustomSubDirName);
                return null;
            }

            // Create
            CyAbsPath newItemName = CyAbsPath.Convert(Path.Combine(this.VirtualName, newPhyFolder)).Value;
            // Children are always subfolder types, whose CreatePhyFolder skips this check. So the
            // reserved name is refused only at this level.
            LanlaToCustomizerPhySubFolder customizerItem = new LanlaToCustomizerPhySubFolder(newItemName);

            // Add
            CreateAndAddFolder(newPhyFolder, customizerItem, out errors);
            // CreateAndAddFolder sets errors. On failure the built item is dropped and the caller
            // gets null.
            return errors.IsNotOk ? null :  customizerItem;
        }
        #endregion
    }
}
