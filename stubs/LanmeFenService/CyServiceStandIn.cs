// A stand-in for the registration and usage-data web services (SOAP, RPC style) that LanmeFen
// calls, listening on this machine. It answers the registration check as "not registered" (only
// a test may set Registered), takes the machine description sent on registration, and keeps the
// usage-data packets it receives.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security;
using System.Text;
using System.Threading;
using System.Xml;
using NorleNo.StandIns;

namespace LanmeFenService
{
    /// <summary>
    /// Answer loads each request's SOAP envelope, takes the first element of the Body as the call
    /// and its child elements' texts as arguments, then switches on the call's local name. A known
    /// call is answered with a "&lt;call&gt;Response" element, holding a "&lt;call&gt;Return"
    /// string except for doInsertCollectionData. An unknown call throws, so the shared listener
    /// sends status 500 with Fault's soap:Fault. The packet and registration lists are locked
    /// because the listener thread fills them while callers read copies.
    /// </summary>
    public sealed class CyServiceStandIn : IDisposable
    {
        public const int DefaultPort = 8723;
        private const string SoapNs = "http://schemas.xmlsoap.org/soap/envelope/";

        private readonly CyHttpStandIn m_http;
        private readonly List<KeyValuePair<string, byte[]>> m_packets = new List<KeyValuePair<string, byte[]>>();
        private readonly List<string> m_registrations = new List<string>();

        public CyServiceStandIn(int port)
        {
            m_http = new CyHttpStandIn("LanmeFen service stand-in", Answer, Fault, "http://127.0.0.1:" + port + "/api/");
        }

        /// <summary>Whether the registration check accepts the user (false: not registered).</summary>
        public bool Registered { get; set; }

        /// <summary>The usage-data packets received: their names and gzip-packed bytes.</summary>
        public IList<KeyValuePair<string, byte[]>> Packets { get { lock (m_packets) return m_packets.ToArray(); } }

        /// <summary>The machine descriptions sent on registration (XML).</summary>
        public IList<string> Registrations { get { lock (m_registrations) return m_registrations.ToArray(); } }

        public void Start()
        {
            m_http.Start();
        }

        public void Dispose()
        {
            m_http.Dispose();
        }

        private static void Fault(HttpListenerContext context, Exception e)
        {
            Reply(context, "<soap:Fault><faultcode>soap:Server</faultcode><faultstring>" + SecurityElement.Escape(e.Message) + "</faultstring></soap:Fault>");
        }

        private void Answer(HttpListenerContext context)
        {
            XmlDocument request = new XmlDocument();
            request.Load(context.Request.InputStream);
            XmlNamespaceManager ns = new XmlNamespaceManager(request.NameTable);
            ns.AddNamespace("soap", SoapNs);
            XmlElement call = (XmlElement)request.SelectSingleNode("/soap:Envelope/soap:Body/*", ns);
            List<string> args = new List<string>();
            foreach (XmlNode arg in call.ChildNodes)
                if (arg is XmlElement) args.Add(arg.InnerText);

            string result = null;
            switch (call.LocalName)
            {
                case "IsRegistered":
                    result = "<RegisterCheck><AccessKey>Accepted</AccessKey><Authenticated>" + (Registered ? "YES" : "NO")
                        + "</Authenticated><UserID>" + SecurityElement.Escape(Registered ? args[1] : string.Empty) + "</UserID></RegisterCheck>";
                    break;
                case "SetRegistrationInfo":
                    lock (m_registrations) m_registrations.Add(args[1]);
                    result = "OK";
                    break;
                case "doInsertCollectionData":
                    lock (m_packets) m_packets.Add(new KeyValuePair<string, byte[]>(args[1], Convert.FromBase64String(args[2])));
                    break;
                default:
                    throw new InvalidOperationException("Unknown call " + call.LocalName);
            }
            string body = "<m:" + call.LocalName + "Response xmlns:m=\"" + call.NamespaceURI + "\">"
                + (result == null ? string.Empty : "<" + call.LocalName + "Return xsi:type=\"xsd:string\">" + SecurityElement.Escape(result) + "</" + call.LocalName + "Return>")
                + "</m:" + call.LocalName + "Response>";
            Reply(context, body);
        }

        private static void Reply(HttpListenerContext context, string body)
        {
            string envelope = "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"" + SoapNs
                + "\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">"
                + "<soap:Body soap:encodingStyle=\"http://schemas.xmlsoap.org/soap/encoding/\">" + body + "</soap:Body></soap:Envelope>";
            CyHttpStandIn.Reply(context, "text/xml; charset=utf-8", Encoding.UTF8.GetBytes(envelope));
        }

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : DefaultPort;
            using (CyServiceStandIn service = new CyServiceStandIn(port))
            {
                service.Start();
                Console.WriteLine("Registration and usage-data services on 127.0.0.1:" + port + " (not registered).");
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
