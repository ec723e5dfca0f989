/*
 * Decides which component parameters appear in generated datasheet output.
 * NordaVexGenCompParamFilterFactory maps a component name to a filter and falls back to one shared
 * default instance. Every filter hides six fixed CY_ names plus any extra names given for that
 * component. The CharLCD filter also depends on parameter values: because RequiresValues returns
 * true, ValueSet must run with the component's parameters before IsParamDisplayed, since its
 * handling of CUSTOM parameters uses state set there.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using NorleNo.Common.Base;

namespace NorleNo.Common.ProjMgmt.DatasheetGen
{
	public class NordaVexGenCompParamFilter : INordaVexGenCompParamFilter
    {
        /// <summary>
        /// This parameter's visibility depends on its value rather than on membership in the filter
        /// set.
        /// </summary>
        public const string SUPPRESS_API_PARAM_NAME = "CY_SUPPRESS_API_GEN";
        /// <summary>
        /// Uses the default case-sensitive comparer, so "cy_version" is not filtered.
        /// </summary>
        protected ISet<string> m_paramsToFilterOut = new HashSet<string>();

        public NordaVexGenCompParamFilter()
        {
			m_paramsToFilterOut.Add("CY_COMPONENT_NAME");
            m_paramsToFilterOut.Add("CY_CONTROL_FILE");
            m_paramsToFilterOut.Add("CY_MAJOR_VERSION");
            m_paramsToFilterOut.Add("CY_MINOR_VERSION");
            m_paramsToFilterOut.Add("CY_REMOVE");
            m_paramsToFilterOut.Add("CY_VERSION");
        }

		/// <summary>
		/// Chaining to the parameterless constructor keeps the six CY_ names filtered in every
		/// per-component filter; the set ignores duplicate names.
		/// </summary>
		public NordaVexGenCompParamFilter(string[] paramNames) : this()
        {
            foreach (string paramName in paramNames)
            {
                m_paramsToFilterOut.Add(paramName);
            }
        }

        /// <summary>
        /// The base filter ignores values, so callers need not supply them and ValueSet does
        /// nothing.
        /// </summary>
        virtual public bool RequiresValues() { return false; }
        virtual public void ValueSet(IEnumerable<NordaVexParamInfo> paramSet) { }

        /// <summary>
        /// Example: ("CY_SUPPRESS_API_GEN", "True") gives true, ("CY_SUPPRESS_API_GEN", "no") gives
        /// false, ("CY_VERSION", anything) gives false, and any name outside the set gives true.
        /// </summary>
        virtual public bool IsParamDisplayed(string name, string value)
        {
            if (name.Equals(SUPPRESS_API_PARAM_NAME))
            {
                return value.ToLower().Equals("true");
            }
            else
            {
                return !m_paramsToFilterOut.Contains(name);
            }
            
        }
    }

	public static class NordaVexGenCompParamFilterFactory
    {
        /// <summary>
        /// Lookup is by exact name, so a component with no entry, such as "ADC", gets the default
        /// filter. Each call for the same name returns the same instance, so the CharLCD filter's
        /// state carries over between uses.
        /// </summary>
        public static INordaVexGenCompParamFilter GetParamFilterForComponent(string name)
        {
            INordaVexGenCompParamFilter paramFilter = defaultFilter;
            if (m_filters.Keys.Contains(name))
            {
                paramFilter = m_filters[name];
            }
            return paramFilter;
        }

        static private INordaVexGenCompParamFilter defaultFilter = new NordaVexGenCompParamFilter();
        const string DEFAULT_FILTER_NAME = "__default";
        static private CyDictionary<string, INordaVexGenCompParamFilter> m_filters = new CyDictionary<string, INordaVexGenCompParamFilter>()
        {
            { "SPI_Master", new NordaVexGenCompParamFilter(new string[]{ "UseInternalInterrupt" })},
            { "FanController", new NordaVexGenCompParamFilter(new string[]{ "ParameterErrorString" })},
            { "LIN", new NordaVexGenCompParamFilter(new string[]{ "Frames", "Signals", "Transparency" })},
            { "SPI_Slave", new NordaVexGenCompParamFilter(new string[]{ "ControlFileName" })},
            { "DFB", new NordaVexGenCompParamFilter(new string[]{ "CustomizerLayout", "AssemblyCodeString" })},
            { "Filter", new NordaVexGenCompParamFilter(new string[]{ "ChannelSettingsA", "ChannelSettingsB" })},
            { "LUT", new NordaVexGenCompParamFilter(new string[]{ "BitField" })},
            { "StaticSegLCD", new NordaVexGenCompParamFilter(new string[]{ "Helpers" })},
            { "USBFS", new NordaVexGenCompParamFilter(new string[]{ "rm_arb_int", "rm_dma_1", "rm_dma_2", "rm_dma_3", "rm_dma_4", "rm_dma_5", "rm_dma_6", "rm_dma_7", "rm_dma_8", "rm_dp_int", "rm_ep_isr_0", "rm_ep_isr_1", "rm_ep_isr_2", "rm_ep_isr_3", "rm_ep_isr_4", "rm_ep_isr_5", "rm_ep_isr_6", "rm_ep_isr_7", "rm_ep_isr_8", "rm_ord_int", "rm_sof_int", "rm_usb_int" })},
            { "CharLCD", new NordaVexGenCharLCDParamFilter(new string[]{ "" })},
        };
    }

    public class NordaVexGenCharLCDParamFilter : NordaVexGenCompParamFilter
    {
        /// <summary>
        /// Stays false until ValueSet sees a CustomCharacterSet parameter, and a later ValueSet
        /// call without one leaves it unchanged.
        /// </summary>
        bool customCharSet;

        public NordaVexGenCharLCDParamFilter(string[] paramNames)
            : base(paramNames)
        {
        }

        public override bool RequiresValues() { return true; }
        public override void ValueSet(IEnumerable<NordaVexParamInfo> paramSet) {
            foreach (NordaVexParamInfo parame in paramSet)
            {
                // The name match ignores case. Any value other than "none" in any case, e.g.
                // "UserDefined", shows CUSTOM parameters, while "None" hides them.
                if (parame.Name.ToLower().Equals("customcharacterset"))
                {
                    customCharSet = parame.Value.ToLower() != "none";
                }
            }
        }

        public override bool IsParamDisplayed(string name, string value)
        {
            // StartsWith is case-sensitive here, so "CustomFoo" falls through to the base rules.
            if (name.StartsWith("CUSTOM"))
            {
                return customCharSet;
            }
            else
            {
                return base.IsParamDisplayed(name, value);
            }
        }
    }
}
