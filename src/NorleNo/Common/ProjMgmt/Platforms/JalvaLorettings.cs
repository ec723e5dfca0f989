/*
 * Provides the shared base for one build tool's settings: a dictionary from page name to property
 * bag, which derived classes fill and turn into command-line arguments through GetOptionArgs and
 * GetTool. The base reads and writes single properties by page and property name, compares two
 * tools page by page, pushes serialization mode and user values down into the pages, and flattens
 * properties into context-qualified key/value pairs. Reading XML never adds pages: each stored
 * page is parsed into a temporary bag, and its values are copied onto the page of the same name
 * that the derived constructor created. Clone rebuilds the object through the runtime type's copy
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Windows.Forms;


using NorleNo.Common.Base;
using NorleNo.Framework;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.ProjMgmt.Platforms
{
    [CyTypeMapper]
	[System.Runtime.InteropServices.Guid("FA243C5D-94D5-4fcd-BA55-16037C276503")]
    public abstract class JalvaLorettings : CyDictionary<string, CyPropBag>, IXmlSerializable, ICyCloneable<JalvaLorettings>, ICloneable
    {
        #region errors

        /// <summary>
        /// Format string for the error returned when a page name is not in the dictionary; the page
        /// name fills the placeholder.
        /// </summary>
        internal static string PageNotFound = "Page not found: {0}";

        #endregion

        protected string m_helpTopic;
        protected string m_name;
        protected CyPropBag m_curPage;
        private bool m_enabled;        
        protected CySerializationMode m_serialMode;

        public abstract CyPropertyPagesEnum PropertyPageEnumVal { get; }
        public abstract string InsensitiveName { get; }
        public abstract string LocalizedName { get; }

        protected abstract string GetHelpTopic(CyHelpTopics helpTopics);
        public abstract IEnumerable<string> GetOptionArgs(CyPrjMgmtProject proj);
        public abstract string GetTool();

        #region property declarations
        public CyPropBag CurPage
        {
            get { return m_curPage; }
            set { m_curPage = value; }
        }

        public bool Enabled
        {
            get { return m_enabled; }
        }
        #endregion

        #region construct
        /// <summary>
        /// Chains to the default constructor for the help lookup, then deep-copies each page and
        /// replaces the looked-up help topic with the original's. Derived copy constructors rely on
        /// this for their pages.
        /// </summary>
        public JalvaLorettings(JalvaLorettings orig)
            : this()
        {
            foreach (KeyValuePair<string, CyPropBag> kvp in orig)
            {
                this[kvp.Key] = kvp.Value.Clone();
            }
            m_enabled = orig.m_enabled;
            m_helpTopic = orig.m_helpTopic;
        }

        /// <summary>
        /// GetHelpTopic is virtual and runs here before any derived constructor body, so overrides
        /// must not depend on derived fields; the derived page builders then read m_helpTopic.
        /// Without a documentation plugin the topic stays null.
        /// </summary>
        public JalvaLorettings()
        {
            CyDocumentationPlugin docs = CyDocumentationPlugin.GetAppPlugin();
            if (docs != null)
            {
                m_helpTopic = GetHelpTopic(docs.Topics);
            }
        }
        #endregion construct

        #region methods

        #region diff properties (used by the component editor)
        /// <summary>
        /// Walks only this tool's pages, and a page that is null in otherTool is skipped, so
        /// properties present only in otherTool are never reported. A difference is recorded when
        /// the descriptors match, both values read as strings and the strings differ; the recorded
        /// value is this tool's.
        /// </summary>
        internal List<CyPageDiff> GetDiffs(JalvaLorettings otherTool)
        {
            List<CyPageDiff> diffs = new List<CyPageDiff>();

            foreach (KeyValuePair<string, CyPropBag> kvp in this)
            {
                CyPropBag thisProps = kvp.Value;
                CyPropBag otherProps = otherTool[kvp.Key];

                if (otherProps == null)
                    continue;

                foreach (CyPropDescriptor desc in thisProps)
                {
                    CyPropDescriptor otherDesc = otherProps[desc.InsensitiveName];
                    if (otherDesc != null && desc.Matches(otherDesc))
                    {
                        string thisVal, otherVal;
                        if (desc.GetValueAsString(out thisVal)
                            && otherDesc.GetValueAsString(out otherVal)
                            && thisVal != otherVal)
                        {
                            diffs.Add(new CyPageDiff(kvp.Key, desc.InsensitiveName, thisVal));
                        }
                    }
                }
            }

            return diffs;
        }
        #endregion

        #region properties
        /// <summary>
        /// Returns false with PageNotFound when the page is missing; otherwise it forwards to the
        /// page and returns false with the page's error. deserializedData is passed through
        /// unchanged, and SetProperty always passes false.
        /// </summary>
        internal bool pvt_SetProperty(string pageName, string propertyName, string value, bool deserializedData, out CyErr errors)
        {
            errors = CyErr.Ok;
            CyPropBag page = null;
            TryGetValue(pageName, out page);

            if (page == null)
            {
                errors = new CyErr(PageNotFound, pageName);
                return false;
            }

            if ((errors = page.SetPropertyValueFromString(propertyName, value, deserializedData)).IsNotOK)
            {
                return false;
            }
            return true;

        }
        public bool SetProperty(string pageName, string propertyName, string value, out CyErr errors)
        {
            return pvt_SetProperty(pageName, propertyName, value, false, out errors);
        }

        /// <summary>
        /// A missing page gives false and an empty string; otherwise the page's own lookup decides
        /// both.
        /// </summary>
        public bool GetPropertyAsString(string pageName, string property, out string value)
        {
            CyPropBag page = null;
            if (!TryGetValue(pageName, out page))
            {
                value = string.Empty;
                return false;
            }
            return page.GetPropertyAsString(property, out value);
        }

        public bool GetPropertyObject(string pageName, string property, out object value)
        {
            CyPropBag page = null;
            if (!TryGetValue(pageName, out page))
            {
                value = null;
                return false;
            }
            return page.GetPropertyObject(property, out value);
        }
        #endregion

        /// <summary>
        /// Collects options from every property whose type is CyToolChainPropDesc or derives from
        /// it, page by page in the dictionary's enumeration order; other descriptors contribute
        /// nothing.
        /// </summary>
        protected virtual IEnumerable<string> GetOptionsArgs()
        {
            List<string> returnVal = new List<string>();

            foreach (CyPropBag pPropBag in Values)
            {
                foreach (CyPropDescriptor pPropDesc in pPropBag.Properties)
                {
                    Type propDescVal = pPropDesc.GetType();

                    if (typeof(CyToolChainPropDesc).IsAssignableFrom(propDescVal))
                    {
                        CyToolChainPropDesc pToolChainProp = (CyToolChainPropDesc)pPropDesc;
                        returnVal.AddRange(pToolChainProp.Options(pPropBag));
                    }
                }
            }

            return returnVal;
        }

        #region validation
        /// <summary>
        /// Stops at the first page that reports a change; an empty dictionary returns false.
        /// </summary>
        public bool PropertyChanged()
        {
            foreach (KeyValuePair<string, CyPropBag> kvp in this)
            {
                if (kvp.Value.HaveAnyValuesChanged())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Stops at the first invalid page: the page name it reports is passed to
        /// prj.InvalidPropValue with the current message manager, then false is returned.
        /// </summary>
        internal bool PropertiesValid()
        {
            foreach (KeyValuePair<string, CyPropBag> kvp in this)
            {
                string pageName;
                if (!kvp.Value.PropertiesValid(out pageName))
                {
                    prj.InvalidPropValue(CyApp.CurrentMsgMgr, pageName);
                    return false;
                }
            }
            return true;
        }
        #endregion


        /// <summary>
        /// Stores the mode and pushes it to every page present now; pages added later do not
        /// receive it from here.
        /// </summary>
        public void SetSerialMode(CySerializationMode mode)
        {
            m_serialMode = mode;

            foreach (KeyValuePair<string, CyPropBag> kvp in this)
            {
                kvp.Value.SetSerialMode(mode);
            }
        }

        #endregion

        /// <summary>
        /// Only pages present in both dictionaries are merged; pages found only in usrTS are
        /// ignored, and pages missing from it keep their values.
        /// </summary>
        internal void LoadUserProperties(JalvaLorettings usrTS)
        {
            foreach (KeyValuePair<string, CyPropBag> entry in this)
            {
                CyPropBag propBag = null;
                usrTS.TryGetValue(entry.Key, out propBag);

                if (propBag != null)
                {
                    entry.Value.LoadUserProperties(propBag);
                }
            }
        }

        #region getProperty pair methods

        /// <summary>
        /// Only properties whose SerialMode equals mode are written. Keys join the context, tool
        /// name, page name and property name with '@'; for example, a context whose string is
        /// Debug, tool Linker, page General and property Map give Debug@Linker@General@Map.
        /// Dictionary.Add throws on a duplicate key, so properties must not already hold that key.
        /// </summary>
        internal void GetPropertyPairs(CySerializationMode mode, CyBuildContext context, Dictionary<string, string> properties)
        {
            string toolInsensitiveName = InsensitiveName;

            foreach (CyPropBag propBag in Values)
            {
                foreach (CyPropDescriptor propDesc in propBag.Properties)
                {
                    if (propDesc.SerialMode == mode)
                    {
                        string propKey = string.Format("{1}{0}{2}{0}{3}{0}{4}", '@',
                            context.ToString('@'.ToString()), toolInsensitiveName, propBag.InsensitiveName, propDesc.InsensitiveName);
                        string propValue;
                        propDesc.GetValueAsString(out propValue);
                        properties.Add(propKey, propValue);
                    }
                }
            }
        }
        #endregion

        #region cmd line methods

        protected CyPropBag MakeCmdLinePropBag(string helpTopic)
        {
            CyPropBag retVal = new CyCmdLinePropBag(helpTopic);
            CyCmdLinePropDesc pCmdLineProp = new CyCmdLinePropDesc();
            retVal.AddProp(pCmdLineProp);
            return retVal;
        }
        #endregion

        /// <summary>
        /// Returns an empty list for tools whose page kind is neither Asm nor Compile, but null
        /// when the general page or the include-directories property is missing, so callers must
        /// treat null and empty differently.
        /// </summary>
        internal virtual List<string> GetIncludePath()
        {
            List<string> returnVal = new List<string>();

            if (PropertyPageEnumVal != CyPropertyPagesEnum.Asm && 
                PropertyPageEnumVal != CyPropertyPagesEnum.Compile)
            {
                return returnVal;
            }

            CyPropBag genPage = null;
            if (!TryGetValue(CyPrjMgmtResource.GeneralPageName, out genPage))
            {
                return null;   
            }

            string includeDirs = null;
            if (!genPage.GetPropertyAsString(CyPrjMgmtResource.AddIncDirsName, out includeDirs))
            {
                return null;
            }

            returnVal = CyBasic.ConvertStringToList(includeDirs);
            return returnVal;
        }


        #region Serialization
        #region deserializing

        /// <summary>
        /// Creates the page type named in the XML through its assembly, which needs a parameterless
        /// constructor, and reads the subtree into that temporary bag. Values are then copied by
        /// property name onto the existing page with the same InsensitiveName; if no such page
        /// exists the stored values are discarded, so the set of pages always comes from the
        /// derived constructor.
        /// </summary>
        private void DeserializePropertyPagesDelegate(XmlReader reader)
        {
            Type pType = CyXmlSerializableTools.ReadType(reader);
            CyPropBag newPropBag = (CyPropBag)pType.Assembly.CreateInstance(pType.ToString());

            //Read the properties 
            XmlReader subReader = reader.ReadSubtree();
            newPropBag.ReadXml(subReader);
            subReader.Close();


            CyPropBag currentPropBag;
            this.TryGetValue(newPropBag.InsensitiveName, out currentPropBag);

            if (currentPropBag == null)
                return;

            string propValueString;
            foreach (CyPropDescriptor currentPropDesc in newPropBag)
            {
                currentPropDesc.GetValueAsString(out propValueString);
                currentPropBag.SetPropertyValueFromString(currentPropDesc.InsensitiveName, propValueString);
            }
        }

        /// <summary>
        /// Loops until the expected end tag or the end of input. Closing each subtree reader moves
        /// the parent reader to the end of that element, so unknown elements are skipped whole;
        /// only property_pages entries are read.
        /// </summary>
        private void Deserialize(XmlReader reader, string expectedEndTag)
        {
            string pName = reader["name"];
            string configName = reader["config"];

            CyXmlSerializableTools.ReadToContent(reader);

            while ((reader.LocalName != expectedEndTag) &&
                !reader.EOF)
            {
                XmlReader subReader = reader.ReadSubtree();
                string localName = reader.LocalName;

                switch (localName)
                {
                    case "property_pages":

                        CyXmlSerializableTools.CyXmlListReadEntryDelegate listReadEntry =
                            new CyXmlSerializableTools.CyXmlListReadEntryDelegate(DeserializePropertyPagesDelegate);

                        CyXmlSerializableTools.ReadXmlList(reader, "property_pages",
                            CyXmlSerializableTools.CreateGuidString(typeof(CyPropBag).GUID), listReadEntry);

                        break;
                }

                subReader.Close();

                CyXmlSerializableTools.ReadToContent(reader);
            }
        }
        #endregion

        #region IXmlSerializable implementation
        public XmlSchema GetSchema()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void ReadXml(XmlReader reader)
        {
            // READ START
            int version;
            string startKeyWord;

            // If the bool is true, the version was set. Otherwise, it was "" and the instance can be ignored.
            if (CyXmlSerializableTools.ReadTypeStartElement(reader, GetType(), out startKeyWord, out version))
            {
                // Only version 1 is understood; any other version throws CyXmlUnknownVersion with
                // the type name and the reader depth.
                switch (version)
                {
                    case 1:
                        Deserialize(reader, startKeyWord);
                        break;
                    default:
                        throw new CyXmlUnknownVersion(GetType().ToString(), version, reader.Depth);
                }
            }
            // READ END
            CyXmlSerializableTools.CheckEndElement(reader, startKeyWord);
            CyXmlSerializableTools.ReadToContent(reader);
        }

        public void WriteXml(XmlWriter writer)
        {
            throw new Exception("JalvaLorettings serialization is no longer directly supported. Use the WriteXmlPlatform method instead.");
        }
        #endregion
        #endregion serialization

        /// <summary>
        /// The type's own copy constructor is tried first. Pages are then cloned again over the
        /// result so every entry is a fresh copy. If the constructor is missing or throws,
        /// InvalidOperationException is thrown with the original cause as its inner exception.
        /// </summary>
        public JalvaLorettings Clone()
        {
            Type type = this.GetType();
            JalvaLorettings clone = null;
            try
            {
                // GetConstructor returns null when the runtime type lacks a constructor taking
                // exactly its own type; the resulting NullReferenceException from Invoke is caught
                // below.
                ConstructorInfo cInfo = type.GetConstructor(new Type[] { type });
                clone = (JalvaLorettings)cInfo.Invoke(new object[] { this });
            }
            catch (Exception ex)
            {
                // Report the failing type, keeping the original exception as the cause.
                throw new InvalidOperationException(string.Format("Cannot clone {0}.", type), ex);
            }

            foreach (KeyValuePair<string, CyPropBag> kvp in this)
            {
                clone[kvp.Key] = kvp.Value.Clone();
            }

            return clone;
        }

        /// <summary>
        /// Explicit ICloneable implementation that forwards to the typed Clone, so both paths
        /// behave the same.
        /// </summary>
        object ICloneable.Clone()
        {
            return this.Clone();
        }
    }
}
