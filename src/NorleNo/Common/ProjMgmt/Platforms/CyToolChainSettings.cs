/*
 * Holds a toolchain's settings in two name-keyed tables, per-tool settings and toolchain-level
 * property pages. It offers lookup, single-property reads and writes, diffing, validation, loading
 * of user values, flattening to key/value pairs and cloning across both tables. The get and set
 * methods that take a tool name route by it: an empty name looks the page up among the toolchain
 * pages, otherwise the tool is found first and resolves the page itself. Derived classes supply
 * tools through GetNewToolSettings, which only the context constructor calls. The parameterless
 * constructor leaves both tables empty and is the one cloning instantiates by reflection.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Forms;

using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Common;
using NorleNo.Common.ProjMgmt.Model;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ComponentModel.Design;
using NorleNo.Framework;

namespace NorleNo.Common.ProjMgmt.Platforms
{
    // This attribute is required to properly map persisted attribute String data to a class
    [CyTypeMapper]
    [Guid("9900E70A-C12F-487a-AA60-FBDF7FDC3F74")]
    public abstract class CyToolChainSettings : IEnumerable<KeyValuePair<string, JalvaLorettings>>, ICyCloneable<CyToolChainSettings>, ICloneable
    {
        #region Fields

        /// <summary>
        /// Format string with two placeholders, filled with the two build contexts being compared.
        /// </summary>
        internal const string BuildContextsDontMatch = "Build Contexts do not match:  {0} != {1}.";

        // Represents the tools used for a toolchain and their properties
        private CyDictionary<string, JalvaLorettings> m_toolSettings;

        // Represents a property page and its properties
        protected CyDictionary<string, CyPropBag> m_pages;

        /// <summary>
        /// Stored here, exposed through EnabledPropertyPages and copied by CopyFrom; nothing else
        /// in this class reads it.
        /// </summary>
        private CyPropertyPagesEnum m_enabledPages;

        #endregion

        #region Toolchain Page Properties

        /// <summary>
        /// Returns a new list on each call, so adding to or removing from it does not change
        /// m_pages, though the bags in it are the same objects.
        /// </summary>
        public List<CyPropBag> Pages
        {
            get { return new List<CyPropBag>(m_pages.Values); }
        }

        public CyPropertyPagesEnum EnabledPropertyPages
        {
            get { return m_enabledPages; }
            set { m_enabledPages = value; }
        }

        #endregion

        #region Construction

        /// <summary>
        /// Called from the context constructor through InitToolSettingsDefaults before a derived
        /// class's constructor body runs, so overrides must not depend on fields that body sets.
        /// </summary>
        protected abstract IEnumerable<JalvaLorettings> GetNewToolSettings(CyBuildContext context);

        /// <summary>
        /// Do not use this constructor if possible, prefer the one that sets the defaults.
        /// We use this constructor to avoid data migration problems.
        /// </summary>
        public CyToolChainSettings()
        {
            // Tool names match ignoring case under the current culture, so "c/c++" finds the
            // "C/C++" entry that GetCIncludePath asks for.
            m_toolSettings = new CyDictionary<string, JalvaLorettings>(CyStringComparer.CurrentCultureIgnoreCase);
            m_pages = new CyDictionary<string, CyPropBag>();
        }

        public CyToolChainSettings(CyBuildContext context)
            : this()
        {
            // Tools are filled in before the general page is built. GetGeneralPage is virtual, and
            // a null result simply leaves the toolchain without a general page.
            InitToolSettingsDefaults(context);

            CyPropBag page = GetGeneralPage();

            if (page != null)
                m_pages.Add(page.InsensitiveName, page);
        }

        /// <summary>
        /// Builds the page holding the output directory property; the help topic stays empty when
        /// no documentation plugin is present.
        /// </summary>
        protected virtual CyPropBag GetGeneralPage()
        {
            string topic = string.Empty;

            CyDocumentationPlugin plugin = CyDocumentationPlugin.GetAppPlugin();

            if (plugin != null)
                topic = plugin.Topics.GeneralToolchainProperties;

            CyPropBag bag = new CyGeneralPropBag(topic);

            // Add output dir property
            CyOutputDirPropDesc outDir = new CyOutputDirPropDesc();
            bag.AddProp(outDir);
            return bag;
        }

        #endregion

        /// <summary>
        /// Copies all the toolchain page properties from the source to the target given the source toolchain 
        /// </summary>
        /// <param name="other"></param>
        protected void CopyFrom(CyToolChainSettings other)
        {
            //Copy the build properties
            foreach (KeyValuePair<string, CyPropBag> kvp in other.m_pages)
            {
                // Each page is cloned and assigned by key, so an existing page of the same name is
                // overwritten instead of causing a duplicate-key error.
                m_pages[kvp.Key] = kvp.Value.Clone();
            }

            // Each source tool is cloned and stored under the clone's InsensitiveName through
            // AddOrReplace, so a tool already present under that name is replaced.
            JalvaLorettings newProperties;

            //Copy the different tool settings
            foreach (KeyValuePair<string, JalvaLorettings> propSetting in other.m_toolSettings)
            {
                //Get a clone of the tool settiing
                newProperties  = propSetting.Value.Clone();

                //Add it to this instance
                this.AddToolSettings(newProperties.InsensitiveName, newProperties);
            }

            EnabledPropertyPages = other.EnabledPropertyPages;
        }

        /// <summary>
        /// Adds the given tool settings with the given name
        /// </summary>
        /// <param name="settingName"></param>
        /// <param name="setting"></param>
        protected void AddToolSettings(string settingName, JalvaLorettings setting)
        {
            m_toolSettings.AddOrReplace(settingName, setting);
        }


        /// <summary>
        /// Returns the option arguments of the first tool, in dictionary enumeration order, whose
        /// page enum equals type. With no such tool the result is an empty list, not null.
        /// </summary>
        public IEnumerable<string> GetOptionString(CyPrjMgmtProject proj, CyPropertyPagesEnum type)
        {
            foreach (KeyValuePair<string, JalvaLorettings> kvp in m_toolSettings)
            {
                if (kvp.Value.PropertyPageEnumVal == type)
                {
                    return kvp.Value.GetOptionArgs(proj);
                }
            }
            return new List<string>();
        }

        /// <summary>
        /// Uses the same first-match search as GetOptionString and returns that tool's GetTool
        /// result, or an empty string when no tool has that page type.
        /// </summary>
        public string GetTool(CyPropertyPagesEnum type)
        {
            foreach (KeyValuePair<string, JalvaLorettings> kvp in m_toolSettings)
            {
                if (kvp.Value.PropertyPageEnumVal == type)
                {
                    return kvp.Value.GetTool();
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Exact lookup by the case-insensitive tool key; returns null when the name is absent.
        /// </summary>
        public JalvaLorettings GetToolProperties(string toolName)
        {
            JalvaLorettings settings;
            m_toolSettings.TryGetValue(toolName, out settings);
            return settings;
        }

        /// <summary>
        /// Tries the key first, then compares each tool's LocalizedName exactly, with case
        /// counting. The loop does not stop on a match, so when several tools share that localized
        /// name the last one enumerated is returned. Null is returned when none match.
        /// </summary>
        public JalvaLorettings FindToolProperties(string toolName)
        {
            JalvaLorettings settings;

            m_toolSettings.TryGetValue(toolName, out settings);

            // Sometimes the caller requests the tool settings by the 
            //  localized name, in this case we didn't find it above, 
            //  try extracting a tool setting using the name
            if (settings == null)
            {
                foreach (string name in m_toolSettings.Keys)
                {
                    if (m_toolSettings[name].LocalizedName == toolName)
                    {
                        settings = m_toolSettings[name];
                    }
                }
            }

            return settings;
        }


        /// <summary>
        /// Given a new toolChain, return a list of properties that have different values
        /// </summary>
        /// <param name="buildContext"></param>
        /// <param name="otherProp"></param>
        /// <returns></returns>
        public List<CyPropDelta> GetDeltas(CyBuildContext buildContext, CyToolChainSettings otherProp)
        {
            // Collects toolchain page differences first, then per-tool differences. A tool present
            // in only one of the two settings contributes nothing.
            List<CyPropDelta> deltas = new List<CyPropDelta>();

            CyPlatformMgr mgr = CyPlatformMgr.GetAppPlugin();

            // Add toolchain differences
            deltas.AddRange(GetDiffs(buildContext, otherProp));

            // Add tool differences
            foreach (KeyValuePair<string, JalvaLorettings> kvp in this)
            {
                JalvaLorettings thisTool = kvp.Value;
                JalvaLorettings otherTool = otherProp.GetToolProperties(kvp.Key);

                if (otherTool != null)
                {
                    List<CyPageDiff> toolDeltas = thisTool.GetDiffs(otherTool);

                    foreach (CyPageDiff pair in toolDeltas)
                    {
                        // Each delta carries this instance's value, tagged with the tool's
                        // InsensitiveName and the page and property names the tool reported.
                        deltas.Add(new CyPropDelta(buildContext, thisTool.InsensitiveName, pair.PageName, pair.PropertyName, pair.PropertyValue));
                    }
                }
            }

            return deltas;
        }

        /// <summary>
        /// Direct setter of a property value
        /// </summary>
        /// <param name="pageName"></param>
        /// <param name="propertyName"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        internal bool pvt_SetProperty(string toolName, string pageName, string propertyName, string value, bool deserializedData, out CyErr errors)
        {
            // Returns false with errors set when the page or tool is missing or the bag or tool
            // rejects the value; errors stays Ok on success.
            errors = CyErr.Ok;

            // If the tool name was not given, try finding it in the pages
            if (string.IsNullOrEmpty(toolName))
            {
                CyPropBag pageBag;
                if (!m_pages.TryGetValue(pageName, out pageBag))
                {
                    errors = new CyErr(JalvaLorettings.PageNotFound, pageName);
                    return false;
                }

                // The assignment keeps the bag's error so the caller sees why the string could not
                // be applied.
                if ((errors = pageBag.SetPropertyValueFromString(propertyName, value, deserializedData)).IsNotOK)
                    return false;
            }
            else // Tool name was given
            {
                JalvaLorettings setting;
                if (!m_toolSettings.TryGetValue(toolName, out setting))
                {
                    errors = new CyErr(JalvaLorettings.PageNotFound, pageName);
                    return false;
                }

                // The tool resolves pageName among its own pages and fills errors itself.
                if (!setting.pvt_SetProperty(pageName, propertyName, value, deserializedData, out errors))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Public safe setter of property values, does not allow setting of deserialized properties
        /// </summary>
        /// <param name="toolName"></param>
        /// <param name="propertyName"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool SetProperty(string toolName, string pageName, string propertyName, string value, out CyErr errors)
        {
            // Always passes false for deserializedData; only the internal pvt_SetProperty can mark
            // a value as coming from stored data.
            return pvt_SetProperty(toolName, pageName, propertyName, value, false, out errors);
        }

        /// <summary>
        /// Compares properties within this toolchain.  This will ignore tool level
        /// properties like commmand line, extra options, etc.  Properties are created from
        /// toolchain pages by using CyPropertyPagesEnum and sample properites are CyOutputDirProp, CyCmdLineProp, etc.
        /// </summary>
        /// <param name="otherToolChain"></param>
        /// <returns></returns>
        internal List<CyPropDelta> GetDiffs(CyBuildContext buildContext, CyToolChainSettings otherToolChain)
        {
            // Only pages present in both toolchains are compared, and only properties the other
            // bag can match. A differing property whose value cannot be read as a string is left
            // out. The empty tool name in each delta marks it as a toolchain-level property.
            List<CyPropDelta> diffs = new List<CyPropDelta>();

            CyPlatformMgr mgr = CyPlatformMgr.GetAppPlugin();

            foreach (KeyValuePair<string, CyPropBag> kvp in m_pages)
            {
                CyPropBag thisBag = kvp.Value;
                CyPropBag thatBag;

                if (otherToolChain.m_pages.TryGetValue(thisBag.InsensitiveName, out thatBag))
                {
                    foreach (CyPropDescriptor thisProp in thisBag)
                    {
                        CyPropDescriptor thatProp = thatBag.GetMatching(thisProp);

                        if (thatProp != null && !thisProp.Matches(thatProp))
                        {
                            string val;
                            if (thisProp.GetValueAsString(out val))
                                diffs.Add(new CyPropDelta(buildContext, string.Empty, thisBag.InsensitiveName, thisProp.Name, val));
                        }
                    }
                }
            }

            return diffs;
        }

        /// <summary>
        /// Needed since the tool level settings don't know about the toolchain settings.
        /// </summary>
        /// <returns></returns>
        public bool GetPropertyAsString(string tool, string page, string property, out string value)
        {
            // Check in toolchain pages first
            if (string.IsNullOrEmpty(tool))
            {
                // On any lookup miss value is set to an empty string and false is returned, so
                // callers always get a non-null out value from this branch.
                CyPropBag bag;
                if (!m_pages.TryGetValue(page, out bag))
                {
                    value = string.Empty;
                    return false;
                }

                return bag.GetPropertyAsString(property, out value);
            }
            // Pages are under tool settings
            else
            {
                JalvaLorettings toolSetting;
                if (!m_toolSettings.TryGetValue(tool, out toolSetting))
                {
                    value = string.Empty;
                    return false;
                }

                return toolSetting.GetPropertyAsString(page, property, out value);
            }
        }

        /// <summary>
        /// Routes like GetPropertyAsString but hands back the raw object, with null when the page
        /// or tool is missing.
        /// </summary>
        public bool GetPropertyObject(string toolName, string pageName, string property, out object value)
        {
            if (string.IsNullOrEmpty(toolName))
            {
                CyPropBag page;

                if (!m_pages.TryGetValue(pageName, out page))
                {
                    value = null;
                    return false;
                }

                return page.GetPropertyObject(property, out value);
            }
            else
            {
                JalvaLorettings setting;

                if(!m_toolSettings.TryGetValue(toolName, out setting))
                {
                    value = null;
                    return false;
                }

                return setting.GetPropertyObject(pageName, property, out value);
            }
        }


        public bool PropertyChanged(string toolName, string pageName)
        {
            JalvaLorettings toolSetting;
            CyPropBag page;

            // Short-circuits, so an unknown tool or page reports no change rather than an error.
            return m_toolSettings.TryGetValue(toolName, out toolSetting) &&
                toolSetting.TryGetValue(pageName, out page) && page.HaveAnyValuesChanged();
        }

        /// <summary>
        /// Checks toolchain pages before tools and returns at the first change found.
        /// </summary>
        public bool PropertyChanged()
        {
            foreach (KeyValuePair<string, CyPropBag> kvp in m_pages)
            {
                if (kvp.Value.HaveAnyValuesChanged())
                    return true;
            }

            foreach (KeyValuePair<string, JalvaLorettings> kvp in m_toolSettings)
            {
                if (kvp.Value.PropertyChanged())
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Stops at the first invalid page or tool. For a page the message is reported here; for a
        /// tool only its boolean result is used.
        /// </summary>
        internal bool PropertiesValid()
        {
            string errMsg;
            foreach (KeyValuePair<string, CyPropBag> kvp in m_pages)
            {
                if (!kvp.Value.PropertiesValid(out errMsg))
                {
                    prj.InvalidPropValue(CyApp.CurrentMsgMgr, errMsg);
                    return false;
                }
            }

            foreach (KeyValuePair<string, JalvaLorettings> kvp in m_toolSettings)
            {
                if (!kvp.Value.PropertiesValid())
                    return false;
            }
            return true;
        }

        #region Serialization

        /// <summary>
        /// For each page and tool of this instance whose name also exists in usrTC, the matching
        /// entry loads its user values from usrTC's one. Names found only in usrTC are ignored and
        /// nothing is added.
        /// </summary>
        internal void LoadUserProperties(CyToolChainSettings usrTC)
        {
            // Load page properties
            foreach (var toolPage in m_pages)
            {
                CyPropBag bag = null;
                usrTC.m_pages.TryGetValue(toolPage.Key, out bag);

                if (bag != null)
                    toolPage.Value.LoadUserProperties(bag);
            }
            
            // Load tool settings
            foreach (var toolSetPair in m_toolSettings)
            {
                JalvaLorettings toolSetting = null;
                usrTC.m_toolSettings.TryGetValue(toolSetPair.Key, out toolSetting);

                if (toolSetting != null)
                    toolSetPair.Value.LoadUserProperties(toolSetting);
            }
        }

        /// <summary>
        /// Appends every page property whose SerialMode equals mode, then lets each tool append its
        /// own pairs to the same dictionary.
        /// </summary>
        internal void GetPropertyPairs(CySerializationMode mode, CyBuildContext context, Dictionary<string, string> properties)
        {
            // Get page properties
            foreach (CyPropBag page in m_pages.Values)
            {
                foreach (CyPropDescriptor prop in page.Properties)
                {
                    if (prop.SerialMode == mode)
                    {
                        // The key is the context text, the page name and the property name joined
                        // by '@', so page General and property OutputDir give
                        // "<context>@General@OutputDir".
                        string key = string.Format("{0}{1}{2}{1}{3}", context.ToString('@'.ToString()), 
                            '@', page.InsensitiveName, prop.InsensitiveName);

                        string val;
                        prop.GetValueAsString(out val);

                        // Dictionary.Add throws ArgumentException if the key already exists, for
                        // example when the same dictionary is filled twice for one context and
                        // mode.
                        properties.Add(key, val);
                    }
                }
            }

            // Get tool settings pairs
            foreach (JalvaLorettings toolSettings in m_toolSettings.Values)
            {
                toolSettings.GetPropertyPairs(mode, context, properties);
            }
        }

        #endregion Serialization

        /// <summary>
        /// C/C++ include paths come first, followed by assembler ones; duplicates are kept.
        /// </summary>
        internal List<string> GetInculdePath()
        {
            List<string> list = GetCIncludePath();
            list.AddRange(GetAsmIncludePath());
            return list;
        }

        /// <summary>
        /// Stores each yielded tool under its InsensitiveName; a later tool with the same name
        /// replaces an earlier one.
        /// </summary>
        protected virtual void InitToolSettingsDefaults(CyBuildContext context)
        {
            foreach (JalvaLorettings setting in GetNewToolSettings(context))
            {
                AddToolSettings(setting.InsensitiveName, setting);
            }
        }

        protected List<string> GetAsmIncludePath()
        {
            // Found case-insensitively among the tool keys; without an "Assembly" tool the result
            // is an empty list.
            string asmName = "Assembly";
            JalvaLorettings asmSettings;
            if (!m_toolSettings.TryGetValue(asmName, out asmSettings))
            {
                return new List<string>();
            }
            return asmSettings.GetIncludePath();
        }

        protected List<string> GetCIncludePath()
        {
            string cName = "C/C++";
            JalvaLorettings cSettings;
            if (!m_toolSettings.TryGetValue(cName, out cSettings))
            {
                return new List<string>();
            }
            return cSettings.GetIncludePath();
        }

        #region IEnumerable<KeyValuePair<string,JalvaLorettings>> Members

        /// <summary>
        /// Enumerates tool settings only, not toolchain pages, which is what the tool loop in
        /// GetDeltas walks.
        /// </summary>
        public IEnumerator<KeyValuePair<string, JalvaLorettings>> GetEnumerator()
        {
            return m_toolSettings.InnerDictionary.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return m_toolSettings.InnerDictionary.GetEnumerator();
        }

        #endregion

        #region ICyCloneable<CyToolChainSettings> Members

        /// <summary>
        /// Creates an empty instance of the runtime type, then copies pages, tools and enabled
        /// pages into it, so each page and tool in the result is a separate clone.
        /// </summary>
        public CyToolChainSettings Clone()
        {
            CyToolChainSettings other = GetEmptyClone();
            other.CopyFrom(this);
            return other;
        }

        /// <summary>
        /// Needs a public parameterless constructor on the runtime type. If it is missing,
        /// GetConstructor gives null, the Invoke call throws, the assert fires in debug builds and
        /// null is returned.
        /// </summary>
        protected virtual CyToolChainSettings GetEmptyClone()
        {
            CyToolChainSettings settings = null;

            Type thisType = this.GetType();

            try
            {
                //Create new instance of tool chain settings 
                ConstructorInfo info = thisType.GetConstructor(new Type[0]);
                settings = (CyToolChainSettings)info.Invoke(new object[0]);

                //Copy the different tool settings
                foreach (KeyValuePair<string, JalvaLorettings> propSetting in this.m_toolSettings)
                {
                    //Get a clone of the tool settiing
                    settings.AddToolSettings(propSetting.Key, propSetting.Value.Clone());
                }
            }
            catch (Exception err)
            {
                Debug.Assert(false, err.Message);
            }

            return settings;
        }

        #endregion

        #region ICloneable Members

        object ICloneable.Clone()
        {
            return Clone();
        }

        #endregion
    }
}
