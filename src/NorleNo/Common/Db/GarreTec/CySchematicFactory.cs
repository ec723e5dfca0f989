/*
 * Loads schematic models for a cache managed by the base factory, and turns any failure of the
 * shared model loader into a null result plus an error. Acquire calls the base lookup and raises a
 * schematic-changed event through the current app's refresh manager, but only when the base
 * reports a cache hit. Load, LoadHeader, LoadFromBytes and LoadUsingCloning are the overrides the
 * base uses to get a model from a path, a header, a byte buffer or an existing instance.
 */
using System;
using System.IO;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.GarreTec
{
    public class CySchematicFactory : CyCacheFactory<CySchematic, CySsModelHeader>
    {
        public CySchematicFactory(object lck)
            : base(lck)
        {}

        public CySchematic Acquire(string key)
        {
            CyApp app = CyApp.GetCurrentApp();
            CyRfrMgr rfrMgr = app.RfrMgr;
            bool cacheHit;
            CySchematic schematic = Acquire(key, out cacheHit);
            // A fresh load raises nothing here. The hit path relies on the returned schematic
            // having a Project, because the event needs the owning project's marker and the
            // component name.
            if (cacheHit)
            {
                rfrMgr.RaiseEvent(CyRfrMgrAction.CAM_SchematicChanged, schematic.Project.Project.GetAsMarker(), schematic.CompName, string.Empty, true);
            }
            return schematic;
        }

        public override CySchematic Load(string path, out byte[] bytes, out CyErr err)
        {
            CySchematic schematic = null;
            bool fromCache;
            bytes = null;
            try
            {
                // The direct cast throws InvalidCastException if the model is of another type, and
                // the catch below reports that as an error instead of letting it escape.
                schematic = (CySchematic)CySsModel.Load(path, null, out bytes, out fromCache, out err);
            }
            catch (Exception tExc)
            {
                err = new CyErr(tExc);
            }
            // A null model with an OK error still returns null, so callers must check the return
            // value and not only err.
            if (err.IsNotOK || schematic == null)
                return null;
            return schematic;
        }

        public override CySsModelHeader LoadHeader(string path, out CyErr err)
        {
            err = CyErr.OK;
            bool fromCache;
            CySsModelHeader ssModelHeader = null;
            try
            {
                ssModelHeader = CySsModel.LoadHeader(path, out fromCache, out err);
            }
            catch (Exception tExc)
            {
                err = new CyErr(tExc);
            }
            if (err.IsNotOK || ssModelHeader == null)
                return null;
            return ssModelHeader;
        }

        public override CySchematic LoadFromBytes(byte[] bytes, string path, out CyErr err)
        {
            // There is no catch here, so loader exceptions reach the caller, as does the
            // ArgumentNullException that MemoryStream throws for null bytes. The stream is
            // disposed once loading returns.
            using (var memStream = new MemoryStream(bytes))
            {
                return CySsModel.LoadFromStream(memStream, null, path, out err) as CySchematic;
            }
        }

        public override CySchematic LoadUsingCloning(CySchematic src, string path, out CyErr err)
        {
            return CySsModel.LoadUsingCloning(src, null, path, out err) as CySchematic;
        }
    }
}
