using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;

using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Common;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.ProjMgmt.Platforms
{
    public class CyCustomizerAssemblyRefPropDesc : CyToolChainPropDesc
    {
        public const string InsensitiveAssemblyReferencesName = "Assembly References";
        
        public CyCustomizerAssemblyRefPropDesc(CyCustomizerAssemblyRefPropDesc orig)
            : base(orig)
        { }

        /// <summary>
        /// Value is a colon-separated list with a file-finder editor for .dll and .exe files;
        /// ValidateAssemblies checks it.
        /// </summary>
        public CyCustomizerAssemblyRefPropDesc()
            :base(typeof(CyColonSepList),
                   ProtectedDefault,
                   GetAssemblyReferences,
                   new CyColonSepListEditorWithFileFinder(assemblyFilter), new CyColonSepListTypeConverter(),
                   ValidateAssemblies, false,
                   InsensitiveAssemblyReferencesName)
        {
        }

        /// <summary>
        /// This policy attempts to not report to the user when they are legitimately using the same name for the .dll as the directory.
        /// In particular, we're fairly confident that we don't want to prevent them searching for a common dll name in several different 
        /// extension libraries, eg: 
        ///   targetDir1\targetDir1.dll
        ///   targetDir2\targetDir2.dll
        /// with both search expansions:  "..\targetDir1\;..\targetDir2\".  
        /// This is a legitimate (even likely) choice in the development environment since the extension libraries would be in their own
        /// source control directories, but in the customizer's browse directory (which is where the production build will look for the targetDir?.dll
        /// libraries) they all live together in the local platform library assembly directory.
        /// We do NOT warn them if the extension library directory doesn't have the same dll name in it (for instance if they have an 
        /// extension library directory "MyJunk" with the expected two extension assemblies:  "MyJunk/Project.dll" and "MyJunk/Schematic.dll").
        /// </summary>
        /// <returns></returns>
        private static bool ValidateAssemblies(PropertyDescriptor pd, object value, out string msg)
        {
            CyColonSepList collection = value as CyColonSepList;
            msg = string.Empty;

            if (collection != null)
            {
                foreach (string asmPath in collection)
                {
                    // Strings ending in ".dll" are allowed unless the file is in a directory with the same name,
                    //  in this case the user most likely didn't use the UI and is making a mistake
                    if ((string.IsNullOrEmpty(asmPath) == false) && 
                        CyBasic.StringEqual(Path.GetExtension(asmPath), ".dll"))
                    {
                        string fileName = Path.GetFileNameWithoutExtension(asmPath);
                        string strippedPath = Path.GetDirectoryName(asmPath);
                        // A bare file name has no directory to compare, so it is skipped.
                        if (string.IsNullOrEmpty(strippedPath))
                            continue;

                        // DirectoryInfo only reads the last path segment here; the directory does
                        // not have to exist.
                        DirectoryInfo directoryInfo = new DirectoryInfo(strippedPath);
                        string directoryName = directoryInfo.Name;

                        // For example "..\Foo\Foo.dll" gives a warning, but
                        // "..\MyJunk\Project.dll" does not.
                        if (CyBasic.StringEqual(directoryName, fileName))
                        {
                            // This only warns; validation still succeeds.
                            prj.CustomizerExtAssemblyDirWarning(CyApp.GetCurrentApp().MessageManager, asmPath);
                        }
                    }
                }
            }

            // Asm's with relative paths do not get validated, they are assumed to be run time relative
            // to some place on the actual machine's file system
            return true;
        }

        private static IEnumerable<string> GetAssemblyReferences(CyToolChainPropDesc desc, CyPropBag bag)
        {
            string charNames;
            desc.GetValueAsString(out charNames);

            // Empty entries are dropped, so a leading, trailing or doubled separator adds no empty
            // reference.
            string[] names = charNames.Split(new char[] { CyColonSepList.DirSep }, StringSplitOptions.RemoveEmptyEntries);

            return names;
        }

        #region  CyColonSepList Overrides protected properties

        protected override string ProtectedCategory
        {
            get { return CyPrjMgmtResource.GeneralPageName; }
        }

        protected override string ProtectedName
        {
            get { return CyPrjMgmtResource.CustomizerAssemblyReferences; }
        }

        protected override string ProtectedDesc
        {
            get { return CyPrjMgmtResource.CustomizerAssemblyReferencesDescr; }
        }

        protected override System.Collections.ICollection ProtectedValues
        {
            get { return null; }
        }

        protected static object ProtectedDefault
        {
            // A new empty list each time, so instances never share a default.
            get { return new CyColonSepList(); }
        }

        #endregion

        /// <summary>
        /// Browse filter offering .dll and .exe files.
        /// </summary>
        private static readonly string assemblyFilter = CyBasic.CreateFilter(CyPrjMgmtResource.CustomizerAssemblyFileFilterText, new string[] { ".dll", ".exe" });
    }
}
