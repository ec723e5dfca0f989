/*
 * Describes a free-form string property whose value is split into separate option arguments when
 * options are gathered. GetCmdLineOptions is handed to the base as the option getter and turns the
 * stored string into a list. The default value is an empty string, which yields no options.
 */
using System.Collections;
using System.Collections.Generic;

using NorleNo.Common.Base;

namespace NorleNo.Common.ProjMgmt.Platforms
{
    public class CyCmdLinePropDesc : CyToolChainPropDesc
    {
        #region CyCmdLinePropDesc Constructors

        public CyCmdLinePropDesc(CyCmdLinePropDesc orig)
            : base(orig)
        { }

        public CyCmdLinePropDesc()
            :this("Command Line", ProtectedDefault)
        {
        }

        public CyCmdLinePropDesc(string insensitiveName)
            :this(insensitiveName, ProtectedDefault)
        { }

        public CyCmdLinePropDesc(string insensitiveName, object defaultVal)
            :base(typeof(string), ProtectedDefault, 
            new CyGetCompileOptions(GetCmdLineOptions), null, null, null, false, insensitiveName)
        { }

        /// <summary>
        /// Reads the value as text. A null or empty value gives an empty list without calling the
        /// splitter. Otherwise the string goes through the CommandLineToArgvW wrapper, and each
        /// returned argument becomes a list item, so "-g -O2" yields two options.
        /// </summary>
        private static IEnumerable<string> GetCmdLineOptions(CyToolChainPropDesc desc, CyPropBag bag)
        {
            string cmdLine;
            desc.GetValueAsString(out cmdLine);

            if (string.IsNullOrEmpty(cmdLine))
                return new List<string>();

            int argc;
            CyErr getArgError;
            string[] argv = CyPInvoke.CommandLineToArgvW(cmdLine, out argc, out getArgError);

            return new List<string>(argv);
        }

        #endregion

        #region Protected Overrides

        protected override string ProtectedCategory
        {
            get { return CyPrjMgmtResource.CmdLinePageName; }
        }

        protected override string ProtectedName
        {
            get { return CyPrjMgmtResource.CustomFlags; }
        }

        protected override string ProtectedDesc
        {
            get { return CyPrjMgmtResource.CmdLineDesc; }
        }

        protected override ICollection ProtectedValues
        {
            get { return null; }
        }

        protected static object ProtectedDefault
        {
            get { return string.Empty; }
        }

        #endregion
    }

}
