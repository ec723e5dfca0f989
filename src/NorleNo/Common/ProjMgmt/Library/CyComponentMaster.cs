using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Linq;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Model;
using CyBuildType = NorleNo.Common.ProjMgmt.Model.CyBuildType;

namespace NorleNo.Common.ProjMgmt.Library
{
    /// <summary>
    /// an external interface to a component that returns the full paths to representations
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("UserName={UserName} StorageName={StorageName} Category={DisplayCategory}")]
    public class CyComponentMaster
    {
        private string                      m_storageName;
        private string                      m_compDir;
        private string                      m_displayCategory;
        private CyComponent                 m_component;
        private string                      m_componentName;
        private bool                        m_hasMultipleVersions;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="componentName">Name of the component. The name of the folder (including name of version and
        /// architecture) i.e. "PWM32_1.0_PrivoNo5A"</param>
        /// <param name="compPath">The path to the component "/.../components/Timers/PWM32_1.0_PrivoNo5A"</param>
        public CyComponentMaster(string componentName, string compPath, string displayCat)
        {
            // The storage name, component name and internal component name all start as the folder
            // name, for example "PWM32_1.0_PrivoNo5A".
            m_storageName = componentName;
            m_compDir = compPath;
            m_displayCategory = displayCat;
            m_component = new CyComponent(componentName);
            m_componentName = componentName;
            m_component.Name = componentName;
            m_hasMultipleVersions = false;
        }

        /// <summary>
        /// Copy constructor. Copies the names, directory, category and version flag;
        /// the new instance gets an empty internal component.
        /// </summary>
        /// <param name="b">Component to copy</param>
        public CyComponentMaster(CyComponentMaster b)
        {
            m_storageName = b.m_storageName;
            m_compDir = b.m_compDir;
            m_displayCategory = b.m_displayCategory;
            m_hasMultipleVersions = b.HasMultipleVersions;
            // m_componentName has not been assigned yet in this constructor, so the inner
            // component is built with a null name; its matches against the component name in
            // SetRepresentation therefore never succeed.
            m_component = new CyComponent(m_componentName);
            m_component.Name = b.m_storageName;
        }


        /// <summary>
        /// Get the name of the component.
        /// </summary>
        public string StorageName
        {
            get { return m_storageName; }
            set { m_storageName = value; }
        }

        /// <summary>
        /// Get the componentDir that this component resides in. This is the top folder of the
        /// component usually ".../components/[category]/[componentName]_[version]_[architecture]/
        /// </summary>
        public string ComponentDir
        {
            get { return m_compDir; }
        }

        /// <summary>
        /// The component directory under its older name (library path).
        /// </summary>
        public string LibPath
        {
            get { return m_compDir; }
        }
        public string DisplayCategory
        {
            get { return m_displayCategory; }
            set { m_displayCategory = value; }
        }

        internal CyComponent Component
        {
            get { return m_component; }
            set { m_component = value; }
        }

        /// <summary>
        /// Indiciares wheather this component has mulitple versions, both
        /// identical (only 1 supports current architecture) and different 
        /// (all support architecture).
        /// </summary>
        public bool HasMultipleVersions
        {
            get { return m_hasMultipleVersions; }
            set { m_hasMultipleVersions = value; }
        }

        /// <summary>
        /// Get the full path of a file name in the given component knowing only the
        /// file name. DEPRECATED : May need to specify representation type using GetFileName().
        /// </summary>
        /// <param name="fileName">Name of file to search for (doesn't include the path).</param>
        /// <returns>The full path to the file or null if the file was not found.</returns>
        public string GetFileName(string fileName)
        {
            string absComponentRepPath = null;
            foreach (KeyValuePair<CyComponentRepTypeEnums, string> kvp in m_component.GetRepresentations())
            {
                string tmp = System.IO.Path.GetFileName(kvp.Value);
                if (String.Compare(tmp, fileName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // The stored path is relative to the component folder; this result is not
                    // slash-normalised, unlike GetFileName(repType).
                    absComponentRepPath = Path.Combine(m_compDir, kvp.Value);
                    break;
                }
            }
            return absComponentRepPath;
        }

        /// <summary>
        /// Get the full path of a file name in the given component knowing only the
        /// file name and the type. Used if you know the extension type that should be 
        /// returned and need to check all alternatives of that type.
        /// </summary>
        /// <param name="fileName">Name of file to search for (doesn't include the path).</param>
        /// <param name="repType">The representation type that should be searched.</param>
        /// <returns>The full path to the file or null if the file was not found.</returns>
        public string GetFileNameWithAlts(CyComponentRepTypeEnums repType, string fileName)
        {
            string absComponentRepPath = null;
            // GetRepresentation can return null; Path.GetFileName(null) returns null, and the
            // comparison with a non-null name then fails.
            string curr = m_component.GetRepresentation(repType);
            {
                string tmp = System.IO.Path.GetFileName(curr);
                if (String.Compare(tmp, fileName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    absComponentRepPath = Path.Combine(m_compDir, curr);
                }
            }
            if (absComponentRepPath == null)
            {
                foreach (string rep in m_component.GetAlternativeRepresentations(repType))
                {
                    string tmp = System.IO.Path.GetFileName(rep);
                    // There is no break, so when several alternates share the name the last match
                    // wins.
                    if (String.Compare(tmp, fileName, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        absComponentRepPath = Path.Combine(m_compDir, rep);
                    }
                }
            }
            return absComponentRepPath;            
        }

        public string GetFileName(string fileName, CyComponentRepTypeEnums repType)
        {
            if (repType == CyComponentRepTypeEnums.NONE)
                return GetFileName(fileName);
            string absPath = GetFileName(repType);
            string baseNameMain = System.IO.Path.GetFileName(absPath);
            // A null fileName falls back to absPath, so the main file of the type is returned
            // whenever one exists.
            string baseNameOther = System.IO.Path.GetFileName(fileName ?? absPath);
            if (CyBasic.StringEqual(baseNameMain, baseNameOther))
            {
                return absPath;
            }
            return GetFileNameWithAlts(repType, fileName);
        }

        /// <returns>
        /// Null if the representation does not exist in this component.
        /// </returns>
        public string GetFileName(CyComponentRepTypeEnums repType)
        {  
            // Check to see if this repType has been specified (and unspecified is allowed).
            if ((repType & m_component.RepresentationTypes) == 0 ||
                (CyComponentRepTypeInfo.IsExcludable(repType) && m_component.IsExcluded))
                return null;

            string relPath = m_component.GetRepresentation(repType);
            if (relPath != null)
            {
                // MakeSlashesUniform is applied here only, so paths from this overload and from
                // GetFileName(string) may use different separators for the same file.
                string abspath = CyPathUtil.MakeSlashesUniform(Path.Combine(m_compDir, relPath));                
                return abspath;
            }
            else
                return null;
        }
        /// <returns>
        /// An empty list of paths if no API is present in this library.
        /// </returns>
        public List<CyPair<string, string>> GetApiFileNames()
        {
            // Check to see if this repType has been specified (and unspecified is allowed).
            if (((CyComponentRepTypeEnums.API & m_component.RepresentationTypes) == 0) || m_component.IsExcluded)
                return new List<CyPair<string, string>>();

            // This returns the live list; changes made by the caller alter the component.
            return m_component.ApiFiles;
        }
        /// <returns>
        /// An empty list of paths if no library file is present in this library.
        /// </returns>
        public List<CyPair<string, CyBuildType>> GetLibraryFileNames()
        {
            // Check to see if this repType has been specified (and unspecified is allowed).
            if (((CyComponentRepTypeEnums.LIBRARY & m_component.RepresentationTypes) == 0) || m_component.IsExcluded)
                return new List<CyPair<string, CyBuildType>>();

            return m_component.LibraryFiles;
        }

        public CyAbsPath GetLibraryPath(string fileName)
        {
            foreach (CyPair<string, CyBuildType> pair in GetLibraryFileNames())
            {
                // .Value is read without a check, so a path that CyAbsPath.Convert cannot convert
                // fails here.
                CyAbsPath actualPath = CyAbsPath.Convert(pair.First).Value;
                string actualFilename = actualPath.FileName.ToString();
                // The comparison is case-sensitive, unlike the other file-name lookups in this
                // class.
                if(actualFilename == fileName)
                    return actualPath;
            }
            return null;
        }

        public static string GetGenFileName(string templateFileName, string instName, string apiPrefix)
        {
            string result = instName;
            string tmp = Path.GetFileName(templateFileName);
            // A ".tpl" template drops that extension: "PWM_api.c.tpl", instance "PWM_1", prefix
            // "PWM" gives "PWM_1_api.c".
            if (Path.GetExtension(templateFileName).ToLowerInvariant() == ".tpl")
                tmp = Path.GetFileNameWithoutExtension(tmp);
            //We have to check to see if the rest of the result does 
            //indeed come with the prefix. Only if it does do we  
            //take the prefix out.
            if (!string.IsNullOrEmpty(apiPrefix) && tmp.StartsWith(apiPrefix))
                tmp = tmp.Remove(0, apiPrefix.Length);
            
            //if the value of result ends with an underscore,
            //we don't have to add one
            if (tmp.Length > 0 && tmp[0] != '.' && tmp[0] != '_')
                result += "_";
            result += tmp;
            return result;
        }

        /// <summary>
        /// Count the number of alternative file paths present for the given
        /// representation type.
        /// </summary>
        public int GetAltFileCountForType(CyComponentRepTypeEnums repType)
        {
            return m_component.GetAlternativeRepresentations(repType).Count<string>();
        }

        /// <returns>
        /// Null if no schematic macro lib is in this component.
        /// </returns>
        public CyDictionary<string, string> GetSchMacroFileNames()
        {
            // Check to see if this repType has been specified (and unspecified is allowed).
            if (((CyComponentRepTypeEnums.SCHEMATIC_MACRO & m_component.RepresentationTypes) == 0))
                return null;

            return m_component.SchematicMacroFiles;
        }

        /// <returns>
        /// Empty if no customizer source file is in this component.
        /// </returns>
        public CyDictionary<string, string> GetCustomizerSrcFileNames()
        {
            return m_component.CustomizerSourceFiles;
        }

        /// <returns>
        /// Empty if no customizer resx file is in this component.
        /// </returns>
        public CyDictionary<string, string> GetCustomizerResxFileNames()
        {
            return m_component.CustomizerResxFiles;
        }

        public IEnumerable<KeyValuePair<CyComponentRepTypeEnums, string>> GetRepresentations()
        {
            return Component.GetRepresentations();
        }

        /// <summary>
        /// Check if the library contains this type of representation. This method checks for
        /// 1 representation not alternatives.
        /// </summary>
        /// <param name="repType">The representation type.</param>
        /// <returns>true if a rep of this type (and NOT an alternative)
        /// exists in the component, false otherwise.</returns>
        public bool HasRepresentation(CyComponentRepTypeEnums repType)
        {
            // For a combined flag every bit must be present, not just one.
            return ((m_component.RepresentationTypes & repType) == repType)
                && (!CyComponentRepTypeInfo.IsExcludable(repType) || !m_component.IsExcluded);
        }

        public bool HasImplementationRep()
        {
            return m_component.HasImplementationRep();
        }
    }
}
