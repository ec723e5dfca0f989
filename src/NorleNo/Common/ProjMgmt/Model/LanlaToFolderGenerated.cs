using NorleNo.Common.Base;
using System.Xml.Serialization;

namespace NorleNo.Common.ProjMgmt.Model
{
    /// <summary>
    /// Folder for generated sources. It sorts at a fixed priority, cannot be cut, and accepts only
    /// GeneratedFilesDirName as its display name.
    /// </summary>
    public class CyPrjMgmtFolderGenerated : CyPrjMgmtPhyFolder
    {
        #region Tree Related Overrides

        /// <summary>
        /// Item that effects where this object will show up.
        /// </summary>
        override public int SortPriority
        {
            get
            {
                // The priority is constant, so its place among siblings does not change with its
                // name or contents.
                return 3;
            }
        }

        /// <summary>
        /// True iff can cut in the model.
        /// </summary>
        override public bool CanCut
        {
            get
            {
                // Always false, so it cannot be moved away from its parent by cut and paste.
                return false;
            }
        }

        #endregion Tree Related Overrides

        /// <summary>
        /// Restore this model based on the serialized data.
        /// </summary>
        /// <param name="parent">The parent of this model.</param>
        /// <param name="serializedData">The serialized data.</param>
        /// <returns>Any errors encountered during deserialization.</returns>
        static public CyRsltOrErr<CyPrjMgmtFolderGenerated> Restore(ICyBaseContainer parent, CyPrjMgmtFolderGeneratedSerialize serializedData)
        {
            // Create
            CyPrjMgmtFolderGenerated item = new CyPrjMgmtFolderGenerated(parent, serializedData);

            // Cleanup
            CyErr errors = item.DeserializationCleanup(parent, serializedData);

            // Done
            if (!errors.IsOk)
            {
                // On failed cleanup only the errors are returned, never the partly restored
                // folder.
                return new CyRsltOrErr<CyPrjMgmtFolderGenerated>(errors);
            }
            else
            {
                return new CyRsltOrErr<CyPrjMgmtFolderGenerated>(item);
            }
        } 

        protected CyPrjMgmtFolderGenerated(ICyBaseContainer parent, CyPrjMgmtFolderGeneratedSerialize serializedData) 
            : base (parent, serializedData)
        {
        }

        /// <summary>
        /// Created with canonical name.
        /// </summary>
        /// <param name="canonicalName">The canonical name of the folder.</param>
        public CyPrjMgmtFolderGenerated(CyAbsPath canonicalName)
            : base (canonicalName)
        {

        }

        /// <summary>
        /// Can't rename to something besides the generated folder.
        /// </summary>
        /// <param name="displayName">The display name.</param>
        /// <returns>True if this display name is valid to rename to.</returns>
        override protected CyErr IsValidDisplayName(string displayName)
        {
            // The != comparison is ordinal and case-sensitive, so a name that differs only in case
            // is rejected.
            if (displayName != CyPrjMgmtResource.GeneratedFilesDirName)
            {
                return new CyErr ("The generate source folder can only be named {0}.", CyPrjMgmtResource.GeneratedFilesDirName);
            }
            // The fixed name must still pass the base folder's checks.
            return base.IsValidDisplayName(displayName);
        }

        #region Serialization and Cloning

        /// <summary>
        /// Override to provide serialization object.
        /// </summary>
        /// <returns>The serialization interface that can be stored.</returns>
        override internal IXmlSerializable CreateSerializationObject()
        {
            return new CyPrjMgmtFolderGeneratedSerialize (this);
        }

        #endregion Serialization and Cloning
    }
}
