/*
 * Answers a component customizer's questions about one instance, reading from the wrapped CyInst
 * and from the bind context passed in. Parameter questions go through the instance's master: a
 * parameter's definition is found by name in the master's definition set, and its enumeration is
 * found by that definition's type name. The device answers come from the context's component
 * selector. That same selector also builds the CyDeviceQuery base, so the object serves as its own
 * device query. CyInstEdit derives from this class and reaches the wrapped instance through
 * Instance.
 */
using System;
using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.Common.Db.GarreTec.Properties;
using NorleNo.Common.ProjMgmt.Library;
using NorleNo.Extensions.Common;
using NorleNo.Extensions.Gde;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// An instance as its component's customizer sees it: names, parameters (with enumeration
    /// display names), and the device it is placed for.
    /// </summary>
    public class CyInstQuery : CyDeviceQuery, ICyInstQuery_v1
    {
        private readonly CyInst m_inst;
        private readonly CyInstBindContext m_context;

        /// <summary>
        /// context must not be null, because the base constructor reads context.ComponentSelector
        /// before the fields are set.
        /// </summary>
        public CyInstQuery(CyInst inst, CyInstBindContext context)
            : base(context.ComponentSelector)
        {
            m_inst = inst;
            m_context = context;
        }

        /// <summary>
        /// CyInstEdit commits its staged parameter expressions to the instance through this
        /// property.
        /// </summary>
        protected CyInst Instance
        {
            get { return m_inst; }
        }

        public string ComponentName
        {
            get { return m_inst.ComponentName; }
        }

        public string SymbolFileName
        {
            // With no master the answer is an empty string, not null.
            get { return m_inst.Master == null ? string.Empty : m_inst.Master.FileName; }
        }

        public string InstanceName
        {
            get { return m_inst.GetUserGivenName(); }
        }

        public string InstanceIdPath
        {
            get { return m_inst.InstGuidPath; }
        }

        public string CurrentDevice
        {
            get
            {
                DralaZaelector sel = m_context.ComponentSelector;
                // Gives an empty string when the context has no selector or the selector has no
                // device.
                return sel == null || sel.Device == null ? string.Empty : sel.Device.PartNumber;
            }
        }

        public string[] Cores
        {
            get { return new string[0]; }
        }

        public bool IsPreviewCanvas
        {
            // An instance with no host is taken to be on a preview canvas.
            get { return m_inst.Host == null; }
        }

        public string DefaultToolTipText
        {
            get { return m_inst.ToolTipText; }
        }

        private CyParamDef GetDef(string paramName)
        {
            return m_inst.Master == null || m_inst.Master.ParamDefSet == null ? null : m_inst.Master.ParamDefSet[paramName];
        }

        private CySimpleEnumSet GetEnumSet(string paramName)
        {
            CyParamDef def = GetDef(paramName);
            // Parameters whose definitions share a type name resolve to the same enum set.
            return def == null || m_inst.Master == null ? null : m_inst.Master.FindEnumSet(def.TypeName);
        }

        public bool IsBoolType(string paramName)
        {
            CyParamDef def = GetDef(paramName);
            return def != null && def.ExprType != null && def.ExprType.IsBoolType;
        }

        public bool IsEnumType(string paramName)
        {
            CyParamDef def = GetDef(paramName);
            return def != null && def.ExprType != null && def.ExprType.IsEnumType;
        }

        public IEnumerable<string> GetPossibleEnumValues(string paramName)
        {
            var names = new List<string>();
            CySimpleEnumSet set = GetEnumSet(paramName);
            if (set != null)
            {
                // Display names keep the order of the set's items; a parameter with no enumeration
                // gives an empty list, never null.
                foreach (CySimpleEnumItem item in set.Items) names.Add(item.DisplayName);
            }
            return names;
        }

        public string ResolveEnumDisplayToId(string paramName, string displayName)
        {
            CySimpleEnumSet set = GetEnumSet(paramName);
            if (set != null)
            {
                foreach (CySimpleEnumItem item in set.Items)
                {
                    // The string comparison is exact and case-sensitive, and the first match wins.
                    // If two items share a display name, the first item's id is returned; with no
                    // match the method gives null.
                    if (item.DisplayName == displayName) return item.IdName;
                }
            }
            return null;
        }

        public string ResolveEnumIdToDisplay(string paramName, string idName)
        {
            CySimpleEnumSet set = GetEnumSet(paramName);
            if (set != null)
            {
                foreach (CySimpleEnumItem item in set.Items)
                {
                    if (item.IdName == idName) return item.DisplayName;
                }
            }
            return null;
        }

        public CyCustErr ResolveEnumParamToDisplay(CyCompDevParam param, out string displayName)
        {
            // On failure displayName stays null and the error carries both the value and the
            // parameter name.
            displayName = ResolveEnumIdToDisplay(param.Name, param.Value);
            return displayName == null
                ? new CyCustErr("'{0}' is not a value of the enumeration of parameter '{1}'.", param.Value, param.Name)
                : CyCustErr.Ok;
        }

        public int ParamCount
        {
            get { return m_inst.Params.Count; }
        }

        public IEnumerable<string> GetParamNames()
        {
            return m_inst.Params.ParamNames;
        }

        public CyCompDevParam GetCommittedParam(string paramName)
        {
            CyParam param = m_inst.GetParamByName(paramName);
            // Visibility and read-only state are worked out with this bind context each time the
            // method is called, so they reflect the current parameter values.
            return param == null ? null : CyInstCustomizer.CreateCompDevParam(param, GetDef(paramName),
                m_inst.IsParamVisible(m_context, paramName, null), m_inst.IsParamReadonly(m_context, paramName, null));
        }

        public bool ContainsParam(string paramName)
        {
            return m_inst.ContainsParam(paramName);
        }

        public IEnumerable<string> GetPossibleEnumValuesFromType(string enumType)
        {
            return CyInstCustomizer.GetPossibleEnumValuesFromType(m_inst, enumType);
        }

        /// <summary>
        /// Instances here keep no customizer data, and no design query is offered (there is no
        /// editing interface that would set them).
        /// </summary>
        public object CustomData
        {
            // CyInstEdit hides this property with new, not override, so a reference typed as
            // CyInstQuery still reads null for an edit object.
            get { return null; }
        }

        public IDralaLixQuery_v1 DesignQuery
        {
            get { return null; }
        }

        public IDralaLixEntryPrefs_v1 Preferences
        {
            get { return CyApp.AquireSettings<GarreTecSettings>(); }
        }

        public ICyDeviceQuery_v1 DeviceQuery
        {
            // Returns this object, since it derives from CyDeviceQuery built on the context's
            // selector.
            get { return this; }
        }

        public ICyVoltageQuery_v1 VoltageQuery
        {
            get { return null; }
        }

        public bool IsInSystemBuilder
        {
            get { return false; }
        }
    }
}
