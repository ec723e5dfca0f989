/*
 * Pairs a block with its library folder and display category, and turns the block's relative
 * representation files into full paths under that folder. Representation types are bit flags
 * checked against the block's RepresentationTypes. Excludable types count as missing when the
 * block is excluded. Lookups by file name compare only the name part, ignoring case.
 */
namespace NorleNo.Common.ProjMgmt.Library {
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Xml.Schema;
    using NorleNo.Common.Base;
    using System.Collections.Generic;

    /// <summary>
    /// Master Block object.
    /// </summary>
    [DebuggerDisplay("UserName={UserName} StorageName={StorageName} Category={DisplayCategory}")]
    public class CyBlockMaster {
        #region Instance Members

        private string m_storageName;
        private string m_libPath;
        private string m_displayCategory;

        private CyBlock m_block;
        private string m_blockName;

        private bool m_hasMultipleVersions; 

        #endregion

        #region Constructors

        /// <summary>
        /// The storage name, the block name and the block's Name all start from the same blockName.
        /// </summary>
        public CyBlockMaster(string blockName, string libPath, string displayCat) {
            this.m_storageName = blockName;
            this.m_libPath = libPath;
            this.m_displayCategory = displayCat;

            this.m_block = new CyBlock(blockName);
            this.m_blockName = blockName;
            this.m_block.Name = blockName;

            this.m_hasMultipleVersions = false;
        }

        /// <summary>
        /// Copies the library fields and flag but builds a new CyBlock named after the source's
        /// storage name instead of sharing the source's block.
        /// </summary>
        public CyBlockMaster(CyBlockMaster b) {
            this.m_storageName = b.m_storageName;
            this.m_libPath = b.m_libPath;
            this.m_displayCategory = b.m_displayCategory;
            this.m_hasMultipleVersions = b.HasMultipleVersions;

            this.m_block = new CyBlock(this.m_blockName);
            this.m_block.Name = b.m_storageName;
        }

        #endregion

        #region Instance Properties

        public string StorageName {
            get { return this.m_storageName; }
            set { this.m_storageName = value; }
        }

        public string LibPath {
            get { return this.m_libPath; }
            set { this.m_libPath = value; }
        }

        public string DisplayCategory {
            get { return this.m_displayCategory; }
            set { this.m_displayCategory = value; }
        }

        internal CyBlock Block {
            get { return this.m_block; }
            set { this.m_block = value; }
        }

        /// <summary>
        /// Gets/sets a flag which indicates whether or not this master item has multiple
        /// versions.
        /// </summary>
        public bool HasMultipleVersions {
            get { return this.m_hasMultipleVersions; }
            set { this.m_hasMultipleVersions = value; }
        }

        #endregion

        #region Instance Methods

        /// <summary>
        /// Returns the first representation whose file name matches, joined to LibPath, or null.
        /// For example, "foo.CYSYM" matches "Sub\Foo.cysym" and gives LibPath\Sub\Foo.cysym.
        /// </summary>
        public string GetFileName(string fileName) {
            string fullFileName = null;

            foreach (KeyValuePair<CyBlockRepTypeEnum, string> repPair in this.m_block.GetRepresentations()) {
                string repFileName = Path.GetFileName(repPair.Value);

                if (string.Compare(repFileName, fileName, StringComparison.OrdinalIgnoreCase) == 0) {
                    fullFileName = Path.Combine(this.m_libPath, repPair.Value);
                    break;
                }
            }

            return fullFileName;
        }

        /// <summary>
        /// The main representation of the type is tried first. Alternatives are searched only when
        /// it does not match, and with no break a later matching alternative replaces an earlier
        /// one.
        /// </summary>
        public string GetFileNameWithAlts(CyBlockRepTypeEnum repType, string fileName) {
            string fullFileName = null;

            string repFileName = this.m_block.GetRepresentation(repType);
            string compFileName = Path.GetFileName(repFileName);
            if (string.Compare(compFileName, fileName, StringComparison.OrdinalIgnoreCase) == 0) {
                fullFileName = Path.Combine(this.m_libPath, repFileName);
            }

            if (fullFileName == null) {
                foreach (string altFileName in this.m_block.GetAlternativeRepresentations(repType)) {
                    string altCompFileName = Path.GetFileName(altFileName);
                    if (string.Compare(altCompFileName, fileName, StringComparison.OrdinalIgnoreCase) == 0) {
                        fullFileName = Path.Combine(this.m_libPath, altFileName);
                    }
                }
            }

            return fullFileName;
        }

        public string GetFileName( CyBlockRepTypeEnum repType ) {
            // Null when none of the requested bits is present, or when an excludable type is asked
            // for on an excluded block.
            if ((repType & this.m_block.RepresentationTypes) == 0 || (CyBlockRepTypeInfo.IsExcludable(repType) && this.m_block.IsExcluded)) {
                return null;
            }

            string relPath = this.m_block.GetRepresentation(repType);
            if (relPath != null) {
                // The path's slashes are made uniform before it is returned.
                string fileName = CyPathUtil.MakeSlashesUniform(Path.Combine(this.m_libPath, relPath));
                return fileName;
            }
            else {
                return null;
            }
        }


        public List<CyPair<string, string>> GetApiFileNames() {
            // Returns an empty list instead of null when there is no API representation or the
            // block is excluded. Otherwise it returns the block's own list.
            if ((CyBlockRepTypeEnum.Api & this.m_block.RepresentationTypes) == 0 || this.m_block.IsExcluded) {
                return new List<CyPair<string, string>>();
            }

            return this.m_block.ApiFiles;
        }

        public CyDictionary<string, string> GetSchMacroFileNames()
        {
			// Unlike the API files, a missing schematic macro representation gives null, and
			// exclusion is not checked here.
			if( (CyBlockRepTypeEnum.SchematicMacro & this.m_block.RepresentationTypes) == 0 )
			{
				return null;
			}

			return m_block.SchematicMacroFiles;
		}

		public CyDictionary<string, string> GetCustomizerSrcFileNames()
		{
			return m_block.CustomizerSourceFiles;
		}

		public CyDictionary<string, string> GetCustomizerResxFileNames()
		{
			return m_block.CustomizerResxFiles;
		}

        /// <summary>
        /// Re-yields the block's representation pairs lazily, as relative paths, without joining
        /// them to LibPath.
        /// </summary>
        public IEnumerable<KeyValuePair<CyBlockRepTypeEnum, string>> GetRepresentations() {
            foreach( KeyValuePair<CyBlockRepTypeEnum,string> repPair in this.Block.GetRepresentations()) {
                yield return repPair;
            }
        }

        /// <summary>
        /// Requires every bit of repType to be present, while GetFileName by type needs only one.
        /// Excludable types count as missing on an excluded block.
        /// </summary>
        public bool HasRepresentation(CyBlockRepTypeEnum repType) {
            return ((this.m_block.RepresentationTypes & repType) == repType) 
                && !(CyBlockRepTypeInfo.IsExcludable(repType) && this.m_block.IsExcluded);
        }

        public bool HasImplementationRep() {
            return this.m_block.HasImplementationRep();
        }

        #endregion
    }
}
