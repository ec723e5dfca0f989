using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace NorleNo.Common.ProjMgmt.Model
{
    /// <summary>
    /// The state of the last code generation that the design project keeps in its file, and the
    /// files that generation added.
    /// </summary>
    public partial class CyPrjMgmtProjectPrivoNoExe
    {
        /// <summary>
        /// The generation of the components the project was last updated to.
        /// </summary>
        internal int CurCompGeneration
        {
            get { return m_curCompGeneration; }
        }

        /// <summary>
        /// The files the code generator put in the project (those under the generated-files
        /// folders and those marked generated).
        /// </summary>
        public List<CyPrjMgmtFile> GetGeneratedFiles()
        {
            return AllItems<CyPrjMgmtFile>(SearchOption.AllDirectories, false)
                .Where(f => f is CyPrjMgmtFileGenerated || f.IsDescendantOfType(typeof(CyPrjMgmtFolderGenerated)))
                .ToList();
        }
    }
}
