/*
 * An internal setting type that adds nothing to CyToolChainSetting: its constructor passes every
 * argument straight to the base, so it behaves exactly like a base setting.
 */
using NorleNo.Common.ProjMgmt.Model;
using System;
using System.Collections.Generic;

namespace NorleNo.Common.ProjMgmt.Toolchains
{
    internal class CyUnregisteredToolChainSetting : CyToolChainSetting
    {
        public CyUnregisteredToolChainSetting(string id, Group category,
            string name, string desc, string defaultVal, CyToolChainEditStyle editStyle,
            Func<CyPrjMgmtProject, string, IEnumerable<string>> cmdLineFormat)
            :
            base(id, category, name, desc, defaultVal, editStyle, cmdLineFormat)
        { }
    }
}
