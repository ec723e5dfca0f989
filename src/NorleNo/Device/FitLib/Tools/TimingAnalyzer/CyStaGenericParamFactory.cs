using System;
using System.Collections.Generic;

using NorleNo.Common.Base;

namespace NorleNo.Device.FitLib.Tools.TimingAnalyzer
{
    /// <summary>
    /// A generic factory that can provide multiple (similarly-keyed) dictionaries which are filled
    /// by reading a timing parameters file.  A CyStaGenericParamFactory is subclassed to provide the
    /// CLR types that the dictionaries contain.
    /// </summary>
    public class CyStaGenericParamFactory : CyStaParamFactory
    {
        /// <summary>
        /// Block type names as they appear in the timing parameters file.
        /// </summary>
        public const string CONTROL = "Control";
        public const string DP = "DP";
        public const string DRQ = "Drq";
        public const string MACROCELL = "Macrocell";
        public const string ROUTE = "Route";
        public const string ROUTERC = "RouteRC";
        public const string STATUS = "Status";

        public const string CLOCKRESET = "ClockReset";

        /// <summary>
        /// Maps from a block type (a string) to the CLR type representing the block's delay keys.
        /// </summary>
        private IDictionary<string, Type> m_keyTypes;

        /// <summary>
        /// Construct a CyStaGenericParamFactory given a collection of named types.  It is expected
        /// that the string tags in the timing parameters file will correspond to names given in this
        /// collection.
        /// </summary>
        public CyStaGenericParamFactory(IEnumerable<KeyValuePair<string, Type>> enums)
        {
            // SortedList keeps block types in ordinal key order for GetBlockTypes, and Add throws
            // on a duplicate name, both here and in AddBlock.
            m_keyTypes = new SortedList<string, Type>();
            foreach(KeyValuePair<string, Type> pair in enums)
            {
                m_keyTypes.Add(pair);
            }
        }

        protected void AddBlock(string name, Type enumType) {
            m_keyTypes.Add(name,enumType);
        }

        /// <summary>
        /// Look up the delay key type registered for a block type.
        /// </summary>
        /// <param name="block">A string containing a block type</param>
        /// <returns>The type associated with the string, or null if one is not found.</returns>
        protected override Type GetDelayKeyType(string block)
        {
            Type type;
            // A block name that is not registered yields null, which LoadBlock reports as an
            // error.
            m_keyTypes.TryGetValue(block, out type);
            return type;
        }

        protected override IEnumerable<string> GetBlockTypes()
        {
            return m_keyTypes.Keys;
        }
    }
}
