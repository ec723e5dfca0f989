/*
 * Serializable records describing a component's API for datasheet generation: variables with name,
 * type and description; functions, also used for macros, with description, parameters, return type
 * and side effects; groups of globals, macros and functions; and a named component holding those
 * groups. Each class has read-only properties and an IsValid check. IsValid requires the class's
 * own strings to be non-empty and recurses into contained items, so a component is valid only if
 * every nested variable and function is. The CyArchiver constructors assign no fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Model;
using System.Runtime.InteropServices;


namespace NorleNo.Common.ProjMgmt.DatasheetGen
{
    #region Document types
    /// <summary>
    /// The Guid attribute gives this class a fixed COM identity; each class in this file carries
    /// its own.
    /// </summary>
    [CySerializable(Version=1)]
    [CyTypeMapper]
    [Guid("211E3C4B-B4F4-4318-BF03-F8FF810A2AE9")]
    public class NordaVexApiVariableInfo
    {
        public NordaVexApiVariableInfo(string name, string type, string description)
        {
            m_name = name;
            m_type = type;
            m_description = description;
        }

        /// <summary>
        /// Leaves all three strings null, so IsValid on an object built this way returns false
        /// unless the fields are filled by other means.
        /// </summary>
        protected NordaVexApiVariableInfo(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
        }
        
        public string Name
        {
            get { return m_name; }
        }
        public string Type
        {
            get { return m_type; }
        }
        public string Description
        {
            get { return m_description; }
        }
        /// <summary>
        /// Null and empty strings both fail, e.g. a variable with an empty description is invalid.
        /// </summary>
        public bool IsValid()
        {
            bool valid = !String.IsNullOrEmpty(m_name);
            valid &= !String.IsNullOrEmpty(m_type);
            valid &= !String.IsNullOrEmpty(m_description);
            return valid;
        }

        string m_name;
        string m_type;
        string m_description;

    }

    [CySerializable(Version = 1)]
    [CyTypeMapper]
    [Guid("35229F17-E52A-43b7-BDB4-5AD3246F3008")]
    public class NordaVexApiFunctionInfo
    {
        public NordaVexApiFunctionInfo(string name, string desc, CyVector<NordaVexApiVariableInfo> parameters, string returnType, string returnDesc, string sideEffects)
        {
            m_name = name;
            m_description = desc;
            m_parameters = parameters;
            m_returnType = returnType;
            m_returnDescription = returnDesc;
            m_sideEffectDescription = sideEffects;
        }

        protected NordaVexApiFunctionInfo(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
        }
        
        public string Name
        {
            get { return m_name; }
        }

        public string Description
        {
            get { return m_description; }
        }

        public IEnumerable<NordaVexApiVariableInfo> Parameters
        {
            get { return m_parameters; }
        }

        public string ReturnType
        {
            get { return m_returnType; }
        }

        public string ReturnDescription
        {
            get { return m_returnDescription; }
        }

        public string SideEffectDescription
        {
            get { return m_sideEffectDescription; }
        }

        /// <summary>
        /// Every string field must be non-empty and every parameter valid. An empty parameter list
        /// passes unchanged. The loop keeps checking after a failure because &amp;= does not stop
        /// early.
        /// </summary>
        public bool IsValid()
        {
            bool valid = !String.IsNullOrEmpty(m_name);
            valid &= !String.IsNullOrEmpty(m_description);
            valid &= !String.IsNullOrEmpty(m_returnType);
            valid &= !String.IsNullOrEmpty(m_returnDescription);
            valid &= !String.IsNullOrEmpty(m_sideEffectDescription);
            foreach (NordaVexApiVariableInfo var in m_parameters)
            {
                valid &= var.IsValid();
            }
            return valid;
        }

        string m_name;
        string m_description;
        CyVector<NordaVexApiVariableInfo> m_parameters;
        string m_returnType;
        string m_returnDescription;
        string m_sideEffectDescription;
    }

    [CySerializable(Version = 1)]
    [CyTypeMapper]
    [Guid("49F1C7DE-9C1B-405b-B5DF-A2CB17C714E9")]
    public class NordaVexApiInfo
    {
        /// <summary>
        /// Macros and functions share NordaVexApiFunctionInfo, so both are validated by the same
        /// rules.
        /// </summary>
        public NordaVexApiInfo(CyVector<NordaVexApiVariableInfo> globals, CyVector<NordaVexApiFunctionInfo> macros, CyVector<NordaVexApiFunctionInfo> functions)
        {
            m_globals = globals;
            m_macros = macros;
            m_functions = functions;
        }

        protected NordaVexApiInfo(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
        }
        
        public IEnumerable<NordaVexApiVariableInfo> Globals
        {
            get { return m_globals; }
        }
        public IEnumerable<NordaVexApiFunctionInfo> Macros
        {
            get { return m_macros; }
        }
        public IEnumerable<NordaVexApiFunctionInfo> Functions
        {
            get { return m_functions; }
        }

        /// <summary>
        /// Checks globals, then macros, then functions, and returns false as soon as a whole group
        /// fails, so later groups are skipped. Within a group every item is still checked. Example:
        /// one invalid global returns false without visiting any macro. Empty groups count as
        /// valid.
        /// </summary>
        public bool IsValid()
        {
            bool valid = true;
            foreach (NordaVexApiVariableInfo var in m_globals)
            {
                valid &= var.IsValid();
            }
            if (!valid)
            {
                return valid;
            }
            foreach (NordaVexApiFunctionInfo var in m_macros)
            {
                valid &= var.IsValid();
            }
            if (!valid)
            {
                return valid;
            }
            foreach (NordaVexApiFunctionInfo var in m_functions)
            {
                valid &= var.IsValid();
            }
            return valid;
        }

        CyVector<NordaVexApiVariableInfo> m_globals;
        CyVector<NordaVexApiFunctionInfo> m_macros;
        CyVector<NordaVexApiFunctionInfo> m_functions;
    }

    /// <summary>
    /// Top-level record holding a component's name, its combined type-and-version string, and its
    /// API groups.
    /// </summary>
    [CySerializable(Version = 1)]
    [CyTypeMapper]
    [Guid("3D8A2E77-3C8D-453f-80AF-A61C757169F1")]
    public class NordaVexComponentAPIInfo
    {
        public NordaVexComponentAPIInfo(string name, string type, CyVector<NordaVexApiInfo> apis)
        {
            m_name = name;
            m_typeAndVersion = type;
            m_apis = apis;
        }

        protected NordaVexComponentAPIInfo(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
        }
        
        public string Name
        {
            get { return m_name; }
        }

        public string TypeAndVersion
        {
            get { return m_typeAndVersion; }
        }

        public IEnumerable<NordaVexApiInfo> APIs
        {
            get { return m_apis; }
        }

        /// <summary>
        /// Requires a non-empty name and type-and-version and every API group to be valid; with no
        /// groups, only the two strings decide.
        /// </summary>
        public bool IsValid()
        {
            bool valid = !string.IsNullOrEmpty(m_name);
            valid &= !string.IsNullOrEmpty(m_typeAndVersion);
            foreach (var api in m_apis)
            {
                valid &= api.IsValid();
            }
            if (!valid)
            {
                return valid;
            }
            return valid;
        }

        string m_name;
        string m_typeAndVersion;
        CyVector<NordaVexApiInfo> m_apis;
    }

    #endregion
}
