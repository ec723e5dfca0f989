/*
 * Loads symbol models for the base factory's cache and lets component imports pull a symbol into
 * it. Acquire calls the base lookup and raises a symbol-changed event through the current app's
 * refresh manager, but only on a cache hit. SymbolImported takes the same path by acquiring the
 * imported name and discarding the result. The path and header loaders turn thrown exceptions into
 * an error and a null return, while the byte and cloning loaders let exceptions propagate.
 */
using System;
using System.IO;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.GarreTec
{
    public class CySymbolFactory : CyCacheFactory<CySymbol, CySymbolHeader>, ICyComponentImport
    {
        public CySymbolFactory(object lck)
            : base(lck)
        {}

        public CySymbol Acquire(string key)
        {
            bool cacheHit;
            var sym = Acquire(key, out cacheHit);
            // The app and refresh manager are fetched only on the hit path, where the event needs
            // them.
            if (cacheHit)
            {
                CyApp app = CyApp.GetCurrentApp();
                CyRfrMgr cyRfrMgr = app.RfrMgr;
                cyRfrMgr.RaiseEvent(CyRfrMgrAction.CAM_SymbolChanged, sym.Project.Project.GetAsMarker(),
                    sym.CompName, string.Empty, true);
            }
            return sym;
        }

        public override CySymbol Load(string path, out byte[] bytes, out CyErr err)
        {
            CySymbol sym = null;
            bool fromCache;
            bytes = null;
            try
            {
                // If the model is of another type, the cast fails and the catch turns that into an
                // error.
                sym = (CySymbol)CySsModel.Load(path, null, out bytes, out fromCache, out err);
            }
            catch (Exception tExc)
            {
                err = new CyErr(tExc);
            }
            if (err.IsNotOK || sym == null)
                return null;
            return sym;
        }

        public override CySymbolHeader LoadHeader(string path, out CyErr err)
        {
            err = CyErr.OK;
            bool fromCache;
            CySymbolHeader symbolHeader = null;
            try
            {
                // Because of as, a header of another type becomes null even when err is OK, and
                // the check below then returns null.
                symbolHeader = CySsModel.LoadHeader(path, out fromCache, out err) as CySymbolHeader;

            }
            catch (Exception tExc)
            {
                err = new CyErr(tExc);
            }
            if (err.IsNotOK || symbolHeader == null)
                return null;
            return symbolHeader;
        }

        public override CySymbol LoadFromBytes(byte[] bytes, string path, out CyErr err)
        {
            using (var memStream = new MemoryStream(bytes))
            {
                // Exceptions escape to the caller, and a result that is not a symbol becomes null.
                return CySsModel.LoadFromStream(memStream, null, path, out err) as CySymbol;
            }
        }

        public override CySymbol LoadUsingCloning(CySymbol src, string path, out CyErr err)
        {
            return CySsModel.LoadUsingCloning(src, null, path, out err) as CySymbol;
        }

        /// <summary>
        /// Implements ICyComponentImport by using the imported name as the cache key, so an already
        /// cached symbol triggers the change event.
        /// </summary>
        public void SymbolImported(string canonicalSymName)
        {
            Acquire(canonicalSymName);
        }
    }
}
