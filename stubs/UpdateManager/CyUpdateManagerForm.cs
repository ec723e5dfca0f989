// A stand-in for the update manager (bin/update_manager.exe) that Help > Update Manager starts. It
// lists the products registered as its clients (HKLM\SOFTWARE\NorleNo\UpdateManager\Clients: a
// key per product with its "productname" and "releaseversion"), asks the update service for a
// newer release of each, and downloads the chosen releases into the user's Downloads folder.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Win32;

namespace UpdateManager
{
    public sealed class CyUpdateManagerForm : Form
    {
        public const string ClientsRegPath = @"SOFTWARE\NorleNo\UpdateManager\Clients";

        private readonly ListView m_products = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, CheckBoxes = true };
        private readonly Label m_status = new Label { Dock = DockStyle.Bottom, Height = 40, Padding = new Padding(4) };
        private readonly Button m_download = new Button { Text = "&Download", Enabled = false, AutoSize = true };
        private readonly string m_serviceUrl;

        public CyUpdateManagerForm(string serviceUrl)
        {
            m_serviceUrl = serviceUrl.EndsWith("/") ? serviceUrl : serviceUrl + "/";
            Text = "Update Manager";
            ClientSize = new Size(560, 300);
            m_products.Columns.Add("Product", 220);
            m_products.Columns.Add("Installed", 100);
            m_products.Columns.Add("Available", 100);
            Button close = new Button { Text = "&Close", AutoSize = true, DialogResult = DialogResult.Cancel };
            close.Click += (s, e) => Close();
            m_download.Click += (s, e) => Download();
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            buttons.Controls.Add(close);
            buttons.Controls.Add(m_download);
            Controls.Add(m_products);
            Controls.Add(m_status);
            Controls.Add(buttons);
            CancelButton = close;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            List<KeyValuePair<string, Version>> clients = ReadClients();
            foreach (KeyValuePair<string, Version> client in clients)
                m_products.Items.Add(new ListViewItem(new[] { client.Key, client.Value.ToString(), string.Empty }));
            m_status.Text = clients.Count == 0 ? "No products are registered for updates." : "Checking for updates...";
            if (clients.Count > 0)
                new Thread(() => Check(clients)) { IsBackground = true }.Start();
        }

        /// <summary>The registered products and their installed versions.</summary>
        private static List<KeyValuePair<string, Version>> ReadClients()
        {
            List<KeyValuePair<string, Version>> clients = new List<KeyValuePair<string, Version>>();
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(ClientsRegPath))
            {
                if (key == null)
                    return clients;
                foreach (string name in key.GetSubKeyNames())
                {
                    using (RegistryKey client = key.OpenSubKey(name))
                    {
                        Version version;
                        if (client != null && Version.TryParse(client.GetValue("releaseversion") as string ?? string.Empty, out version))
                            clients.Add(new KeyValuePair<string, Version>(client.GetValue("productname") as string ?? name, version));
                    }
                }
            }
            return clients;
        }

        private void Check(List<KeyValuePair<string, Version>> clients)
        {
            string[] available = new string[clients.Count];
            string[] files = new string[clients.Count];
            string error = null;
            try
            {
                using (WebClient web = new WebClient())
                {
                    for (int i = 0; i < clients.Count; i++)
                    {
                        XmlDocument answer = new XmlDocument();
                        answer.LoadXml(web.DownloadString(m_serviceUrl + "check?product=" + Uri.EscapeDataString(clients[i].Key) + "&version=" + clients[i].Value));
                        available[i] = answer.DocumentElement.GetAttribute("available");
                        files[i] = answer.DocumentElement.GetAttribute("file");
                    }
                }
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            BeginInvoke(new MethodInvoker(() => ShowChecked(available, files, error)));
        }

        private void ShowChecked(string[] available, string[] files, string error)
        {
            int updates = 0;
            for (int i = 0; i < available.Length; i++)
            {
                ListViewItem item = m_products.Items[i];
                item.SubItems[2].Text = available[i] == null ? "Check failed" : string.IsNullOrEmpty(available[i]) ? "Up to date" : available[i];
                item.Tag = string.IsNullOrEmpty(files[i]) ? null : files[i];
                item.Checked = item.Tag != null;
                if (item.Tag != null) updates++;
            }
            m_download.Enabled = updates > 0;
            m_status.Text = error != null ? "The update service cannot be reached: " + error
                : updates == 0 ? "All products are up to date." : updates + " update(s) available.";
        }

        private void Download()
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads");
            Directory.CreateDirectory(folder);
            List<string> saved = new List<string>();
            try
            {
                using (WebClient web = new WebClient())
                {
                    foreach (ListViewItem item in m_products.CheckedItems)
                    {
                        string file = item.Tag as string;
                        if (file == null) continue;
                        web.DownloadFile(m_serviceUrl + "files/" + Uri.EscapeDataString(file), Path.Combine(folder, file));
                        saved.Add(file);
                    }
                }
                m_status.Text = saved.Count == 0 ? "No update is checked." : "Downloaded to " + folder + ": " + string.Join(", ", saved);
            }
            catch (Exception e)
            {
                m_status.Text = "The download failed: " + e.Message;
            }
        }

        [STAThread]
        public static void Main(string[] args)
        {
            if (args.Length > 0 && args[0] == "-service")
            {
                string folder = args.Length > 1 ? args[1] : Path.Combine(Path.GetTempPath(), "UpdateService");
                int port = args.Length > 2 ? int.Parse(args[2]) : CyUpdateService.DefaultPort;
                using (CyUpdateService service = new CyUpdateService(folder, port))
                {
                    service.Start();
                    Console.WriteLine("Update service on 127.0.0.1:" + port + ", releases in " + folder + ".");
                    Thread.Sleep(Timeout.Infinite);
                }
            }
            string url = Environment.GetEnvironmentVariable("NORLENO_UPDATE_SERVICE_URL");
            Application.EnableVisualStyles();
            Application.Run(new CyUpdateManagerForm(string.IsNullOrEmpty(url) ? ConfigurationManager.AppSettings["UpdateServiceUrl"] : url));
        }
    }
}
