using System.Collections.Generic;

using NorleNo.Common.Base;

namespace NorleNo.Common.Db.GarreTec
{
    public static class CyCentralHdlNameHelper
    {
        /// <summary>
        /// Analyze the context chain and return a name that is not used in any
        /// of the contexts starting with the given prefix.
        /// The prefix must be a base name (well-formed but without characters
        /// that would cause a problem in the expander.
        /// Ideally one or more digits will be added to the prefix to form the
        /// returned name.
        /// </summary>
        /// <param name="context"> The instance containing this hdl name provider </param>
        /// <param name="prefix"> the prefix string that the returned name
        /// should begin </param>
        /// <returns> a name in the given context not colliding with it
        /// try to make this prefix + number, unless than the number would be
        /// part of the same identifier as the part of the prefix </returns>
        public static string GetAvailableHdlName(ICyHdlNameProvider context, string prefix)
        {
            return GetAvailableHdlName(context, prefix,1);
        }

        /// <summary>
        /// The returned name is either the bare prefix or the prefix followed by a number from
        /// startingIndex up to 9999, e.g. "Terminal_" gives "Terminal_1", "Terminal_2" and so on.
        /// Returns null when every candidate is taken.
        /// </summary>
        public static string GetAvailableHdlName(ICyHdlNameProvider context, string prefix, int startingIndex)
        {
            CyErr errIsValidIdentifierName = CyBasic.IsValidIdentifierName(prefix);
            // An invalid prefix is replaced by "Inst_N", so a bad prefix still yields a name and
            // never an error.
            if (errIsValidIdentifierName.IsNotOk)
            {
                // If the literal is not valid as an identifier replace it
                prefix = "Inst_N";
            }

            // Try just the literal with no N at the end when the literal does not end with _
            if (!prefix.EndsWith("_"))
            {
                // A prefix ending in "_" is skipped here because IsProhibitedUserHdlName would
                // always reject it as a bare name.
                if (IsAvailableHdlName(context, prefix).IsOk)
                {
                    return prefix;
                }
            }

            const int MAX_ITERATIONS = 10000;
            // Starting at startingIndex rather than zero lets callers resume past names they
            // already know are taken.
            for (int n = startingIndex; n < MAX_ITERATIONS; n++)
            {
                string hdlName = prefix + n;
                if (IsAvailableHdlName(context, hdlName).IsOk)
                {
                    return hdlName;
                }
            }

            // This is just a safety thing
            return null;
        }

        public static string GetAvailableTerminalName(ICyHdlNameProvider context)
        {
            return GetAvailableHdlName(context, "Terminal_");
        }

        /// <summary>
        /// The counter for "Net_" is shared through hdlNameCounters and only ever increases, so
        /// later calls continue from the last number handed out instead of rescanning from 1. A
        /// missing counter starts at 0, which makes the first candidate "Net_1".
        /// </summary>
        public static string GetAvailableNetName(ICyHdlNameProvider context, CyDictionary<string, int> hdlNameCounters)
        {
            if (!hdlNameCounters.ContainsKey("Net_"))
            {
                hdlNameCounters["Net_"] = 0;
            }
            const int MAX_ITERATIONS = 10000;
            for (int n = 0; n < MAX_ITERATIONS; n++)
            {
                // The counter is incremented before the name is built, so the stored value always
                // equals the number of the last name tried.
                hdlNameCounters["Net_"]++;
                string hdlName = "Net_" + hdlNameCounters["Net_"];

                if (IsAvailableHdlName(context, hdlName).IsOk)
                {
                    return hdlName;
                }
            }

            // This is just a safety thing
            return null;
        }

        /// <summary>
        /// Name shape is checked first, so a malformed name is rejected without walking the
        /// contexts; the first error found is returned.
        /// </summary>
        public static CyErr IsAvailableHdlName(ICyHdlNameProvider context, string name)
        {
            CyErr err = IsWellFormedUserHdlName(name);
            if (err.IsNotOk)
            {
                return err;
            }
            err = IsInUseHdlName(context, name);
            return err;
        }

        /// <summary>
        /// Checks whether the name is in use in any of the contexts of the context chain
        /// </summary>
        private static CyErr IsInUseHdlName(ICyHdlNameProvider context, string canonicalBaseName)
        {
            // Every context in the chain must accept the name, and the first one that reports it
            // in use ends the search with its error.
            IEnumerable<ICyHdlNameProvider> contexts = CyCentralHelper.GetContextChain(context);
            foreach (ICyHdlNameProvider c in contexts)
            {
                CyErr err = c.IsInUseHdlName(canonicalBaseName);
                if (err.IsNotOk)
                {
                    return err;
                }
            }
            return CyErr.Ok;
        }

        /// <summary>
        /// Performs an arbitrary well-formed HDL name test
        /// Must have identifier form and not contain parameter form
        /// </summary>
        private static CyErr IsWellFormedUserHdlName(string name)
        {
            CyErr err;
            if (!GarreTecName.IsNormalBaseName(name, out err))
            {
                return err;
            }
            return IsProhibitedUserHdlName(name);
        }

        /// <summary>
        /// Performs a trailing underscore check
        /// </summary>
        private static CyErr IsProhibitedUserHdlName(string name)
        {
            CyErr err = CyErr.Ok;
            // User created names are not allowed to end in an underscore
            if (name.EndsWith("_"))
            {
                // Error code 7 is returned together with the rejected name.
                err = new CyErr(7, "Names are not allowed to end with an '_'.", name);
            }
            return err;
        }

    }
}
