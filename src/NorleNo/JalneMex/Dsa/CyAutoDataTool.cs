/*
 * Gives automation clients access to the usage-data queue and to the framework's queue monitor.
 * Reads go straight to CyDataTool static members or to the framework, and every call runs inside
 * the base class's SafeCall or SafeCallCustom. ConfigureDataTool copies the client's settings into
 * a CyDataTool builder and applies them to the running monitor. It returns a CyRestoreConfig that
 * holds the replaced settings, so disposing it restores them. CyAutoService and CyServiceAdapter
 * wrap collection services in opposite directions: the product's service for the client, and the
 * client's service for the monitor.
 */
using System;

using LanmeFen;
using NorleNo.Framework;

namespace NorleNo.JalneMex.Dsa
{
    /// <summary>
    /// Automation access to the usage-data queue (LanmeFen.CyDataTool) and to the framework's queue
    /// monitor: a client may point the queue at its own collection service for a while.
    /// </summary>
    public class CyAutoDataTool : CyAutoFwkBase, ICyAutoDataTool
    {
        public CyAutoDataTool(WellaTo fwk)
            : base(fwk)
        {
        }

        public string StoragePath
        {
            get { return CyDataTool.StoragePath; }
        }

        public bool IsDataToolRunning
        {
            get
            {
                // The null check runs first, so a missing monitor yields false instead of reading
                // IsAlive.
                return SafeCallCustom(() => GetFramework().DataToolQueueMonitor != null && GetFramework().DataToolQueueMonitor.IsAlive);
            }
        }

        public ICyAutoDataCollectionService DefaultDataCollectionService
        {
            // Each read builds a new wrapper, and that wrapper's Dispose does nothing, so
            // disposing it leaves the default service untouched.
            get { return new CyAutoService(CyDataTool.DefaultDataCollectionService); }
        }

        /// <summary>
        /// Reconfigures the running queue monitor; disposing the result puts the earlier
        /// configuration back.
        /// </summary>
        public IDisposable ConfigureDataTool(CyAutoDataToolConfigInfo info)
        {
            return SafeCallCustom<IDisposable>(() =>
            {
                CyDataTool.MonitorHandle monitor = GetFramework().DataToolQueueMonitor;
                // The monitor must already be running, for example after StartDataTool returned
                // Ok.
                if (monitor == null)
                {
                    throw new InvalidOperationException("The data tool queue monitor is not running.");
                }
                // A client service is wrapped in an adapter, so the monitor calls back into the
                // client's Send and Dispose.
                var builder = new CyDataTool.CyDataToolConfigInfoBuilder
                {
                    QueueExtension = info.QueueExtension,
                    MonitorIntervalMS = info.MonitorIntervalMS,
                    SendThresholdBytes = info.SendThresholdBytes,
                    DataAgeThreshold = info.DataAgeThreshold,
                    DataCollectionService = info.DataCollectionService == null ? null : new CyServiceAdapter(info.DataCollectionService)
                };
                CyDataTool.CyDataToolConfigInfo oldSettings;
                // The configuration being replaced comes back in oldSettings and is kept for the
                // restore handle.
                CyDataTool.ConfigureDataTool(monitor, builder.BuildConfigInfo(), out oldSettings);
                return new CyRestoreConfig(monitor, oldSettings);
            });
        }

        public CyAutoErr StartDataTool()
        {
            // The framework's boolean result becomes Ok or an error carrying a message.
            return SafeCall(() => GetFramework().StartDataToolQueueMonitor() ? CyAutoErr.Ok : new CyAutoErr("The data tool could not be started."));
        }

        public CyAutoErr StopDataTool()
        {
            return SafeCall(() => GetFramework().StopDataToolQueueMonitor() ? CyAutoErr.Ok : new CyAutoErr("The data tool could not be stopped."));
        }

        /// <summary>The product's collection service as the automation client sees it.</summary>
        private class CyAutoService : CyAutoMarshalByRefObject, ICyAutoDataCollectionService
        {
            private readonly ICyDataCollectionService m_service;

            public CyAutoService(ICyDataCollectionService service)
            {
                m_service = service;
            }

            public bool Send(string canonicalFileName)
            {
                return m_service.Send(canonicalFileName);
            }

            public void Dispose()
            {
            }
        }

        /// <summary>A collection service of the automation client as the queue monitor sees it.</summary>
        private class CyServiceAdapter : ICyDataCollectionService
        {
            private readonly ICyAutoDataCollectionService m_service;

            public CyServiceAdapter(ICyAutoDataCollectionService service)
            {
                m_service = service;
            }

            public bool Send(string canonicalFileName)
            {
                return m_service.Send(canonicalFileName);
            }

            public void Dispose()
            {
                // Disposing the adapter also disposes the client's service.
                m_service.Dispose();
            }
        }

        private class CyRestoreConfig : CyAutoMarshalByRefObject, IDisposable
        {
            private readonly CyDataTool.MonitorHandle m_monitor;
            private CyDataTool.CyDataToolConfigInfo m_settings;

            public CyRestoreConfig(CyDataTool.MonitorHandle monitor, CyDataTool.CyDataToolConfigInfo settings)
            {
                m_monitor = monitor;
                m_settings = settings;
            }

            public void Dispose()
            {
                // After the first restore m_settings is set to null, so later Dispose calls do
                // nothing.
                if (m_settings != null)
                {
                    CyDataTool.CyDataToolConfigInfo replaced;
                    // The configuration that the restore overwrites is discarded.
                    CyDataTool.ConfigureDataTool(m_monitor, m_settings, out replaced);
                    m_settings = null;
                }
            }
        }
    }
}
