// A stand-in for the update service that the update manager asks, listening on this machine. It
// offers the release files of a folder, named "<product>_<version>.<extension>": asked for a
// product and its installed version, it answers with the newest release above that version, and
// it serves the release files themselves. It keeps the questions it was asked.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security;
using System.Text;
using NorleNo.StandIns;

namespace UpdateManager
{
    public sealed class CyUpdateService : IDisposable
    {
        public const int DefaultPort = 8724;

        private readonly CyHttpStandIn m_http;
        private readonly string m_folder;
        private readonly List<string> m_checks = new List<string>();

        public CyUpdateService(string folder, int port)
        {
            m_folder = folder;
            m_http = new CyHttpStandIn("Update service stand-in", Answer, CyHttpStandIn.ReplyText, "http://127.0.0.1:" + port + "/updates/");
        }

        /// <summary>The products asked about, as "product version".</summary>
        public IList<string> Checks { get { lock (m_checks) return m_checks.ToArray(); } }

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
            string path = context.Request.Url.AbsolutePath;
            if (path.StartsWith("/updates/files/", StringComparison.Ordinal))
            {
                string file = Path.Combine(m_folder, Path.GetFileName(Uri.UnescapeDataString(path.Substring("/updates/files/".Length))));
                if (!File.Exists(file))
                {
                    context.Response.StatusCode = 404;
                    CyHttpStandIn.Reply(context, "text/plain", Encoding.UTF8.GetBytes("No such release."));
                    return;
                }
                CyHttpStandIn.Reply(context, "application/octet-stream", File.ReadAllBytes(file));
                return;
            }
            string product = context.Request.QueryString["product"];
            Version installed = new Version(context.Request.QueryString["version"]);
            lock (m_checks) m_checks.Add(product + " " + installed);

            string newest = null;
            Version newestVersion = installed;
            foreach (string file in Directory.Exists(m_folder) ? Directory.GetFiles(m_folder, product + "_*") : new string[0])
            {
                Version v;
                string name = Path.GetFileNameWithoutExtension(file);
                if (Version.TryParse(name.Substring(product.Length + 1), out v) && v > newestVersion)
                {
                    newestVersion = v;
                    newest = Path.GetFileName(file);
                }
            }
            string xml = "<update product=\"" + SecurityElement.Escape(product) + "\" installed=\"" + installed + "\""
                + (newest == null ? string.Empty : " available=\"" + newestVersion + "\" file=\"" + SecurityElement.Escape(newest) + "\"") + " />";
            CyHttpStandIn.Reply(context, "text/xml; charset=utf-8", Encoding.UTF8.GetBytes(xml));
        }
    }
}
