using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using NorleNo.Common.Base;
using NorleNo.Framework;

namespace NorleNo.Common.Debugger
{
    /// <summary>
    /// Base for every breakpoint and watchpoint kind. Derived types supply the location text, the
    /// anchor and the XML element; the base keeps the shared flags and writes them as attributes.
    /// </summary>
    public abstract class CyBreakpoint : IXmlSerializable, ICloneable, ICyBreakpoint
    {
        /// <summary>Automation wrapper over this breakpoint.</summary>
        public NorleNo.JalneMex.ICyAutoDbgBrkpt CreateAutoDbgBrkPtProxy()
        {
            return new CyAutoDbgBrkpt(NorleNo.Framework.WellaTo.MainFramework, this);
        }

        #region Xml Tags

        private const string EnabledTag = "enabled";
        private const string HitCountTag = "hitcount";
        private const string ConditionTag = "condition";
        private const string HardwareTag = "hardware";
        /// <summary>
        /// The attribute name is spelled this way in saved projects, so changing it would stop
        /// older files from loading their temporary flag.
        /// </summary>
        private const string TemporaryTag = "temparary";
        private const string BreakpointFiltersTag = "breakpoint_filters";

        private bool m_enabled;
        private string m_condition;
        private uint m_hitCount;
        private bool m_temp;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the location line of this breakpoint.
        /// </summary>
        public string Location
        {
            // Builds the display text as the derived location followed by the filter text, for
            // example "main.c:42" plus a space and the filter's display string.
            get
            {
                var sb = new System.Text.StringBuilder();
                sb.Append(GetLocation());
                if (BreakpointFilter != null)
                {
                    sb.Append(" ").Append(BreakpointFilter.DisplayString);
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// Gets or sets whether this breakpoint is enabled or not.
        /// </summary>
        public bool Enabled
        {
            get { return m_enabled; }
            set { m_enabled = value; }
        }

        /// <summary>
        /// Gets or sets the break-condition for this breakpoint.
        /// </summary>
        public string Condition
        {
            get { return m_condition; }
            set { m_condition = value; }
        }

        /// <summary>
        /// Gets or sets the hit-count of this breakpoint.
        /// </summary>
        public uint HitCount
        {
            get { return m_hitCount; }
            set { m_hitCount = value; }
        }

        /// <summary>
        /// Gets or sets whether the breakpoint should persist after it is hit, or whether 
        /// it should be deleted.
        /// </summary>
        /// <summary>
        /// Breakpoints are set in the target's breakpoint unit; WriteXml saves this as true.
        /// </summary>
        public bool Hardware
        {
            get { return true; }
        }

        public bool Temporary
        {
            get { return m_temp; }
            set { m_temp = value; }
        }

        /// <summary>
        /// A full implementation of the breakpoint information from the underlying
        /// provider.  Exposed by the extension inteface.
        /// </summary>
        public CyReturnedBreakPoint BackendData
        {
            get { return m_backendData; }
            set { m_backendData = value; }
        }

        #region Access To Hardware Location

        /// <summary>
        /// The impelmentation varies on the creation method and requirements.
        /// The base needs to be able to return to the UI the addresses the breakpoints
        /// are at.
        /// </summary>
        public virtual CyErr GetHardwareAddress(out ulong addr)
        {
            // Only works once the backend has returned data for this breakpoint; before that the
            // address is 0 and an error is returned.
            if (BackendData != null)
            {
                addr = BackendData.Address;
                return CyErr.Ok;
            }
            addr = 0;
            return new CyErr("Unable to obtain requested information.");
        }


        #endregion
        
        #endregion

        protected CyBreakpoint(string condition, uint hitCount, bool temp)
        {
            // New breakpoints always start enabled; the automation constructors overwrite this
            // afterwards from their info.
            m_enabled = true;
            m_condition = condition;
            m_hitCount = hitCount;
            m_temp = temp;
        }

        /// <summary>
        /// Holds at most one filter even though a list is kept, because setting always clears
        /// first. Setting null removes the filter, and the getter returns null when the list is
        /// empty.
        /// </summary>
        public NorleNo.Framework.ICyBreakpointFilter BreakpointFilter
        {
            get
            {
                if (m_breakpointFilters.Count > 0)
                {
                    return m_breakpointFilters[0];
                }
                return null;
            }
            set
            {
                m_breakpointFilters.Clear();
                if (value != null)
                    m_breakpointFilters.Add(value);

            }
        }

        #region IXmlSerializable Members

        System.Xml.Schema.XmlSchema IXmlSerializable.GetSchema()
        {
            return null;
        }

        public abstract void ReadXml(XmlReader reader);

        public abstract void WriteXml(XmlWriter writer);

        #endregion

        #region Base Serialization

        /// <summary>
        /// Hit count and enabled must be present and well formed or Parse throws, while a missing
        /// or unreadable temporary attribute quietly becomes false.
        /// </summary>
        protected void ReadBaseAttributes(XmlReader reader)
        {
            Condition = reader[ConditionTag];
            HitCount = uint.Parse(reader[HitCountTag]);
            Enabled = bool.Parse(reader[EnabledTag]);

            var tempvalue = reader[TemporaryTag];
            bool temp;
            bool.TryParse(tempvalue, out temp);
            Temporary = temp;
        }

        /// <summary>
        /// Must be called after all attributes are read, because it moves the reader into the child
        /// content. Every listed element has to be a filter or the load fails.
        /// </summary>
        protected void ReadBaseElements_v2(XmlReader reader)
        {
            CyXmlSerializableTools.ReadToContent(reader);
            var filterElements = CyXmlSerializableTools.ReadXmlListNoCount(reader, BreakpointFiltersTag);
            foreach (var filterElement in filterElements)
            {
                var filter = filterElement as ICyBreakpointFilter;
                if (filter != null)
                    m_breakpointFilters.Add(filter);
                else
                    throw new CyXmlIllFormedVersionException(GetType().ToString(), "1",
                        reader.Depth);
            }
            // Leaves the reader on the end element so the caller's end check succeeds.
            CyXmlSerializableTools.ReadToContent(reader);
        }

        /// <summary>
        /// Method to write the base XML on every breakpoint type.
        /// </summary>
        /// <param name="writer">The writer for the current element.</param>
        /// <remarks>Follow this by writing the attributes for the derived type.</remarks>
        protected void WriteBaseAttributes(XmlWriter writer)
        {
            writer.WriteAttributeString(HitCountTag, m_hitCount.ToString());
            writer.WriteAttributeString(ConditionTag, m_condition);
            writer.WriteAttributeString(EnabledTag, m_enabled.ToString());
            // The hardware attribute is always written as true and is never read back.
            writer.WriteAttributeString(HardwareTag, true.ToString());
            writer.WriteAttributeString(TemporaryTag, m_temp.ToString());
        }

        /// <summary>
        /// Writes no element at all when there is no filter; the derived types pick format 2 only
        /// when a filter exists.
        /// </summary>
        protected void WriteBaseElements_v2(XmlWriter writer)
        {
            CyXmlSerializableTools.WriteSerializableListNoCount(writer, BreakpointFiltersTag, m_breakpointFilters);
        }

        #endregion

        /// <summary>
        /// Gets the canonical path, typically filename, of this breakpoint.
        /// </summary>
        public abstract string CanonicalAnchor { get; set; }

        protected abstract string GetLocation();

        /// <summary>
        /// Clones this breakpoint.
        /// </summary>
        /// <returns>Copy of this breakpoint.</returns>
        public abstract object Clone();

        public override string ToString()
        {
            return Location;
        }

        #region Member Variables

        private readonly List<ICyBreakpointFilter> m_breakpointFilters = new List<ICyBreakpointFilter>();

        private CyReturnedBreakPoint m_backendData;

        #endregion

    }
}
