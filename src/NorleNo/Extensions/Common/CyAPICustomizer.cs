using System.Collections.Generic;
using System.Text;
using NorleNo.Common.Base;
using NorleNo.Extensions.Gde;

namespace NorleNo.Extensions.Common
{
    /// <summary>
    ///   <para>
    /// Provides a means of customizing the generated API file for a component.</para>
    /// 
    ///   <para>
    /// The purpose of customizing the API file is to add or dynamically create macros, 
    ///<br/> 
    ///that will be used in the generated header files in applications.</para>
    /// </summary>
    public class CyAPICustomizer
    {
        /// <summary>
        /// OriginalName and OriginalContent have no setter and stay as passed to the constructor;
        /// OutputName and OutputContent start with the same values and may be changed.
        /// </summary>
        private string m_originalName;
        private string m_outputName;
        private string m_originalContent;
        private string m_outputContent;
        private Dictionary<string, string> m_macroDictionary;
        private CyCustBuildTypeEnum m_buildType;
        private Encoding m_encoding;

        ///<summary>A readonly property holding the original name of the
        ///file being passed as a parameter to the customizer.</summary>
        public string OriginalName { get { return m_originalName; } }
        ///<summary>A property holding the output name of the customized file.</summary>
        public string OutputName { get { return m_outputName; } set { m_outputName = value; } }
        ///<summary>A readonly property holding the original content of the
        ///file being passed as a parameter to the customizer.</summary>
        public string OriginalContent { get { return m_originalContent; } }

        ///<summary>A property holding modified content of the customized file.
        ///If this property is null, the parameter file will be copied as is into the project's Generated_Source folder</summary>
        public string OutputContent { get { return m_outputContent; } set { m_outputContent = value; } }

        /// <summary>
        /// Only set by the constructor; the shorter constructors pass Encoding.Default.
        /// </summary>
        public Encoding FileEncoding { get { return m_encoding; } }

        /// <summary> A Dictionary of Macro Definitions.  The keys of the Dictionary are macro names;
        /// the values are macro values.  If no value is associated with the macro name, the value should be empty or null string.
        /// 
        /// When writing macro definitions, if the value part of a definition is empty or null, then the equal sign should not be present.
        ///<br/><br/>
        /// Example,_PREFIX_GPIO0#_INTR can to be defined as follows:
        ///<code>CyGetMacroDictionary().Add("_PREFIX_GPIO0#_INTR", null)</code></summary>
        public Dictionary<string, string> MacroDictionary
        {
            //
            // set must be a copy so it doesn't alter the original dictionary;
            // you can always get a reference to the original by using the get
            //
            get { return new Dictionary<string, string>(m_macroDictionary); }
            // Both accessors copy, so neither the caller's dictionary nor the one handed out
            // aliases the stored one; a null value throws ArgumentNullException from the
            // Dictionary copy constructor.
            set { m_macroDictionary = new Dictionary<string, string>(value); }
        }

        /// <summary> The build mode attribute value of the customizer file for this component.
        /// Customizer GDE_extension files with CustBuildType = 1 only get run on builds, and customizer files with
        /// CustBuildType = 2 are not run on builds.
        /// </summary>
        public CyCustBuildTypeEnum BuildType { get { return m_buildType; } set { m_buildType = value; } }

        /// <summary>Allows a customized api to specify that it should not be included in the project header"/></summary>
        public bool ExcludeFromProjectHeader { get; set; }

        /// <summary>Allows a customized api to add files to the component's dependency list, represented as an
        /// IEnumerable of relative file names"/></summary>
        public IEnumerable<string> AdditionalDependencies { get; private set; }

        ///<summary>Defines an API Customizer with the default encoding.</summary>
        public CyAPICustomizer(string originalName, string outputName, string originalContent, Dictionary<string, string> macroDictionary, CyCustBuildTypeEnum buildType)
            :this(originalName, outputName, originalContent, 
                    System.Text.Encoding.Default, macroDictionary, buildType, null)
        { }

        /// <summary>Defines an API Customizer with the default encoding.  Allows specification of additional dependencies
        /// of the customized API file.</summary>
        public CyAPICustomizer(string originalName, string outputName, string originalContent, 
            Dictionary<string, string> macroDictionary, CyCustBuildTypeEnum buildType, IList<string> additionalDependencies)
            :this(originalName, outputName, originalContent, 
                    System.Text.Encoding.Default, macroDictionary, buildType, additionalDependencies)
        { }

        /// <summary>Defines an API Customizer with a specified encoding.  Allows specification of additional dependencies
        /// of the customized API file.</summary>
        public CyAPICustomizer(string originalName, string outputName, string originalContent, Encoding encoding,
            Dictionary<string, string> macroDictionary, CyCustBuildTypeEnum buildType, IList<string> additionalDependencies)
        {
            m_originalName = originalName;
            m_outputName = outputName;
            //
            // By default the customized file will have the same content as the original unmodified file.
            //
            m_originalContent = m_outputContent = originalContent;
            m_encoding = encoding;
            // The constructor stores the caller's dictionary by reference, unlike the
            // MacroDictionary setter, so later edits by the caller to that dictionary show up here
            // until the setter replaces it.
            m_macroDictionary = macroDictionary;
            m_buildType = buildType;

            // A null list becomes an empty array so AdditionalDependencies is never null; a given
            // list is copied, so later changes to the caller's list are not seen.
            AdditionalDependencies = (additionalDependencies == null) ?
                new string[] { } :
                new List<string>(additionalDependencies);
        }
    }
}
