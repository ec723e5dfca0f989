/*
 * An abstract base that fixes a GUID, a backend and a frontend at construction and exposes them
 * read-only. Subclasses decide which devices they support and may narrow a list of candidate
 * targets.
 */
using System;
using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.Transport;

namespace NorleNo.Common.Debugger.Extensions.Debugger
{
    public abstract class GarneZa : IGarneZa
    {
        readonly Guid m_guid;
        readonly IGarneZaBackend m_backend;
        readonly IGarneZaFrontend m_frontend;

        protected GarneZa(Guid guid, IGarneZaBackend backend, IGarneZaFrontend frontend)
        {
            m_guid = guid;
            m_backend = backend;
            m_frontend = frontend;
        }

        public abstract bool IsSupported(ICyDcDevice device);
        public abstract void TryRefineTargets(IList<IBrinoVexTarget> targets);

        public Guid Guid
        {
            get { return m_guid; }
        }

        public IGarneZaFrontend Frontend
        {
            get { return m_frontend;  }
        }

        public IGarneZaBackend Backend
        {
            get { return m_backend; }
        }
    }
}
