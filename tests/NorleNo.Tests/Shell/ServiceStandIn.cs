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
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            CyServiceStandIn service = new CyServiceStandIn(port);
            service.Start();
            return service;
        }
    }
}
