// A stand-in for the maker's device-support download service (the web content the program's
// CyWcdMgr reads): it serves, on this machine, the manifest of the parcels it holds and each
// parcel as a zip archive. Every folder of its content folder that holds a parcel.cywcd (one
// <parcel> element) is a parcel: the manifest gathers those elements, giving each <devices> its
// date from the version.txt of its device data, and a parcel is packed from its folder when it is
// asked for.
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;
using NorleNo.StandIns;

namespace WcdService
{
    public sealed class CyWcdServiceStandIn : IDisposable
    {
        public const int DefaultPort = 8087;
        public const string ParcelFile = "parcel.cywcd";
        private const string Ns = "http://galdenia.com/xsd/cywcd_v1";

        private readonly CyHttpStandIn m_http;
        private readonly string m_content;

        /// <summary>Serves the parcels of the content folder at http://127.0.0.1:port/wcd/ (or localhost).</summary>
        public CyWcdServiceStandIn(int port, string content)
        {
            m_content = content;
            m_http = new CyHttpStandIn("Device-support download service stand-in", Answer, CyHttpStandIn.ReplyText,
                "http://127.0.0.1:" + port + "/wcd/", "http://localhost:" + port + "/wcd/");
        }

        /// <summary>The address of the manifest.</summary>
        public static string ManifestUrl(int port)
        {
            return "http://127.0.0.1:" + port + "/wcd/manifest.cywcd";
        }

        public void Start()
        {
            m_http.Start();
        }

        public void Dispose()
        {
            m_http.Dispose();
        }

        private void Answer(HttpListenerContext context)
        {
            string name = Path.GetFileName(context.Request.Url.AbsolutePath);
            string parcel = Path.Combine(m_content, Path.GetFileNameWithoutExtension(name));
            if (name == "manifest.cywcd")
                CyHttpStandIn.Reply(context, "text/xml; charset=utf-8", Encoding.UTF8.GetBytes(Manifest()));
            else if (Path.GetExtension(name) == ".cyparcel" && File.Exists(Path.Combine(parcel, ParcelFile)))
                CyHttpStandIn.Reply(context, "application/zip", Pack(parcel));
            else
            {
                context.Response.StatusCode = 404;
                context.Response.Close();
            }
        }

        /// <summary>The manifest: a <parcels> element holding the <parcel> of every parcel folder.</summary>
        public string Manifest()
        {
            XmlDocument manifest = new XmlDocument();
            XmlElement parcels = manifest.CreateElement("parcels", Ns);
            parcels.SetAttribute("date", DateTime.Now.ToString("s", CultureInfo.InvariantCulture));
            manifest.AppendChild(parcels);
            foreach (string folder in Directory.GetDirectories(m_content))
            {
                string file = Path.Combine(folder, ParcelFile);
                if (!File.Exists(file))
                    continue;
                XmlDocument parcel = new XmlDocument();
                parcel.Load(file);
                foreach (XmlElement devices in parcel.GetElementsByTagName("devices", Ns))
                {
                    string version = Path.Combine(Path.Combine(folder, devices.GetAttribute("path")), "version.txt");
                    devices.SetAttribute("datetime", DateTime.Parse(File.ReadAllText(version).Trim(), CultureInfo.InvariantCulture).ToString("s", CultureInfo.InvariantCulture));
                }
                parcels.AppendChild(manifest.ImportNode(parcel.DocumentElement, true));
            }
            return manifest.OuterXml;
        }

        /// <summary>The parcel folder packed as a zip archive, its paths relative to the folder.</summary>
        public static byte[] Pack(string folder)
        {
            using (MemoryStream bytes = new MemoryStream())
            {
                using (ZipArchive zip = new ZipArchive(bytes, ZipArchiveMode.Create, true))
                {
                    foreach (string file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
                    {
                        string entry = file.Substring(folder.Length + 1).Replace(Path.DirectorySeparatorChar, '/');
                        using (Stream to = zip.CreateEntry(entry).Open())
                        using (Stream from = File.OpenRead(file))
                            from.CopyTo(to);
                    }
                }
                return bytes.ToArray();
            }
        }

        /// <summary>
        /// `WcdService [port] [content folder]` serves the parcels (by default on 8087, from the
        /// wcd folder beside the program); `cymkparcel -install "parcel" ...` installs parcels.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length > 0 && args[0] == "-install")
                return CyParcelInstaller.Run(args);
            int port = args.Length > 0 ? int.Parse(args[0]) : DefaultPort;
            string content = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "wcd");
            using (CyWcdServiceStandIn service = new CyWcdServiceStandIn(port, Path.GetFullPath(content)))
            {
                service.Start();
                Console.WriteLine("Device-support download service on " + ManifestUrl(port) + ", parcels from " + content + ".");
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
