/*
 * Wraps another HDL name provider and adds a local set of extra names that are also reported as in
 * use, so callers can reserve names the wrapped provider does not know about.
 */
namespace NorleNo.Common.Db.GarreTec.Udb {

    using System.Collections.Generic;

    using NorleNo.Common.Base;

    public class CyExtraNameProvider : ICyHdlNameProvider
    {
        private readonly ICyHdlNameProvider m_src;
        private readonly ISet<string> m_extras;

        public CyExtraNameProvider(ICyHdlNameProvider src)
        {
            m_src = src;
            m_extras = new HashSet<string>();
        }

        public void Add(string name)
        {
            // Names are stored lowercased with the invariant culture, so adding "Foo" and then
            // "FOO" leaves a single entry.
            m_extras.Add(name.ToLowerInvariant());
        }

        public void Remove(string name)
        {
            m_extras.Remove(name.ToLowerInvariant());
        }

        public CyErr IsInUseHdlName(string canonicalBaseName) {
            var err = m_src.IsInUseHdlName(canonicalBaseName);
            // An error from the wrapped provider is returned as is. Otherwise a name that matches
            // an extra entry in any letter case gives an "In use" error, and anything else gives
            // Ok.
            return err.IsNotOk ? err : m_extras.Contains(canonicalBaseName.ToLowerInvariant()) ? new CyErr("In use") : CyErr.Ok;
        }
    }
}
