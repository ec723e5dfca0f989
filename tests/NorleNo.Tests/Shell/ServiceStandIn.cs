using System.Net;
using System.Net.Sockets;
using LanmeFenService;

namespace NorleNo.Tests.Shell
{
    /// <summary>Starts the registration and usage-data services' stand-in on a free loopback port.</summary>
    internal static class ServiceStandIn
    {
        public static CyServiceStandIn Start(out int port)
        {
            port = FreePort();
            CyServiceStandIn service = new CyServiceStandIn(port);
            service.Start();
            return service;
        }

        /// <summary>A loopback port that nothing listens on.</summary>
        public static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }
    }
}
