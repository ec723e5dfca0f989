using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;
using NorleNo.Common.Base;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.ProjMgmt.Library;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Device.FitLib.Tools
{
    /// <summary>
    ///  Stores all API Parameters for easy extracting via templates and velocity
    /// </summary>
    public class CyTemplateAPIDict : Dictionary<string, string>
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="instParams">source CyParams</param>
        public CyTemplateAPIDict(IEnumerable<CyParam> instParams)
            : this(ConvertParams(instParams))
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="paramValues">value dictionary</param>
        public CyTemplateAPIDict(Dictionary<string, string> paramValues)
            : base(paramValues, paramValues.Comparer)
        {
        }

        /// <summary>
        /// Converts the provided CyParams to a string-string dictionary.
        /// </summary>
        /// <param name="instParams">The source CyParams.</param>
        /// <returns></returns>
        private static Dictionary<string, string> ConvertParams(IEnumerable<CyParam> instParams)
        {
            // Keys are compared ignoring case, so a template may look up a parameter by any casing
            // of its canonical name.
            Dictionary<string, string> paramValues = new Dictionary<string, string>(CyStringComparer.OrdinalIgnoreCase);
            foreach (CyParam param in instParams)
            {
                // The indexer is used rather than Add, so a later parameter with the same
                // canonical name (in any casing) overwrites the earlier one instead of throwing.
                paramValues[param.CanonicalName] = ConvertParamToCStrVal(param);
            }
            return paramValues;
        }

        /// <summary>
        /// Boolean parameters are emitted as their integer value so generated C code gets a numeric
        /// literal; all other types use their string form.
        /// </summary>
        private static string ConvertParamToCStrVal(CyParam param)
        {
            return param.ValueType.IsBoolType ? param.ValueAsInt.ToString() : param.ValueAsString;
        }
    }
}
