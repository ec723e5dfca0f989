/*
 * Loads schematic macro models for the base factory's cache. It follows the same pattern as the
 * schematic and symbol factories but raises no change event. Acquire only discards the cache-hit
 * flag from the base lookup. Load and LoadHeader catch exceptions into an error and return null on
 * any error or missing model, while LoadFromBytes and LoadUsingCloning let exceptions propagate.
 */
using System;
using System.IO;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.GarreTec
{
    public class CySchMacroFactory : CyCacheFactory<CySchMacro, CySchMacroHeader>
    {
        public CySchMacroFactory(object lck)
            : base(lck)
        {}

        public CySchMacro Acquire(string key)
        {
            bool cacheHit;
            // The hit flag is ignored, so cached and freshly loaded macros are returned the same
            // way.
            return Acquire(key, out cacheHit);
        }

        public override CySchMacro Load(string path, out byte[] bytes, out CyErr err)
        {
            CySchMacro schMacro = null;
            bool fromCache;
            bytes = null;
            try
            {
                // bytes stays null if the loader throws before setting it.
                schMacro = (CySchMacro)CySsModel.Load(path, null, out bytes, out fromCache, out err);
            }
            catch (Exception tExc)
            {
                err = new CyErr(tExc);
            }
            if (err.IsNotOK || schMacro == null)
                return null;
            return schMacro;
        }

        public override CySchMacroHeader LoadHeader(string path, out CyErr err)
        {
            err = CyErr.OK;
            bool fromCache;
            CySchMacroHeader schMacroHeader = null;
            try
            {
                // A header that is not a CySchMacroHeader becomes null through as, and the check
                // below returns null.
                schMacroHeader = CySsModel.LoadHeader(path, out fromCache, out err) as CySchMacroHeader;
            }
            catch (Exception tExc)
            {
                err = new CyErr(tExc);
            }
            if (err.IsNotOK || schMacroHeader == null)
                return null;
            return schMacroHeader;
        }

        public override CySchMacro LoadFromBytes(byte[] bytes, string path, out CyErr err)
        {
            using (var memStream = new MemoryStream(bytes))
            {
                // The stream is disposed once the loader returns or throws.
                return CySsModel.LoadFromStream(memStream, null, path, out err) as CySchMacro;
            }
        }

        public override CySchMacro LoadUsingCloning(CySchMacro src, string path, out CyErr err)
        {
            return CySsModel.LoadUsingCloning(src, null, path, out err) as CySchMacro;
        }
    }
}
