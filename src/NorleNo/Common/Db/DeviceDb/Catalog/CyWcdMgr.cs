using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using ICSharpCode.SharpZipLib.Zip;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Catalog
{
    /// <summary>
    /// Web content manager: reads the manifest of the parcels (components, examples, device data)
    /// offered by the content service, gives their download addresses, and installs downloaded
    /// parcels under the user's install base directory. The manifest address comes from
    /// <see cref="CyWcdSettings.OverrideTopManifestUrl"/> or from the setting
    /// <see cref="TopManifestUrlSetting"/>; by default it points at this machine.
    /// </summary>
    public class CyWcdMgr
    {
        /// <summary>Environment setting that names the top manifest address.</summary>
        public const string TopManifestUrlSetting = "NORLENO_WCD_MANIFEST_URL";
        private const string DEFAULT_TOP_MANIFEST_URL = "http://localhost:8087/wcd/manifest.cywcd";
        private const string EXAMPLES_DIR = "Examples";

        private readonly object m_lock = new object();
        private readonly ManualResetEvent m_initialized = new ManualResetEvent(false);
        private Thread m_updateThread;
        private bool m_disabled;
        private Func<CyWcdComponent, CyAbsPath, bool> m_isComponentInstalled;
        private Func<CyWcdComponent, CyAbsPath, CyErr> m_componentInstall;
        private Func<CyErr> m_buildComponentCustomizers;

        public CyWcdMgr()
        {
            // A service that takes the request but never answers ends the check after 5 s (not
            // the web request's 100 s), so the tools waiting for the manifest go on.
            Settings = new CyWcdSettings { WebClientTimeout = 5000 };
            ParcelCollection = new CyWcdParcelCollection(DateTime.MinValue, TopManifestUrl);
        }

        public CyWcdSettings Settings { get; private set; }

        /// <summary>The parcels of the last manifest read; none until one was read.</summary>
        public CyWcdParcelCollection ParcelCollection { get; private set; }

        /// <summary>Set once the first manifest check has ended, well or not.</summary>
        public bool FinishedInitialManifestUpdate { get; private set; }

        /// <summary>Signalled once the first manifest check has ended.</summary>
        public WaitHandle Initialized
        {
            get { return m_initialized; }
        }

        /// <summary>
        /// The project manager's part in installing content: whether a component is installed
        /// (in a project), installing a component from an unpacked parcel, and building the
        /// customizers of the components installed.
        /// </summary>
        public void SetComponentInstallDelegates(Func<CyWcdComponent, CyAbsPath, bool> isComponentInstalled,
            Func<CyWcdComponent, CyAbsPath, CyErr> componentInstall, Func<CyErr> buildComponentCustomizers)
        {
            m_isComponentInstalled = isComponentInstalled;
            m_componentInstall = componentInstall;
            m_buildComponentCustomizers = buildComponentCustomizers;
        }

        /// <summary>Raised (on the checking thread) at the end of every manifest check.</summary>
        public event EventHandler<CyValueEventArgs<CyErr>> ManifestCheckComplete;

        /// <summary>Downloaded device parcels waiting to be installed when the program closes.</summary>
        public static List<CySysPath> PendingDeviceInstallParcels = new List<CySysPath>();

        public static CyWcdMgr GetAppPlugin()
        {
            var addins = CyAddinManager.GetAppPlugin();
            return addins == null ? null : addins.WebContentMgr;
        }

        /// <summary>
        /// The user's folder of installed content for this release:
        /// &lt;application data&gt;/NorleNo/&lt;major.minor&gt;.
        /// </summary>
        public static CyRsltOrErr<CyAbsPath> InstallBaseDir
        {
            get
            {
                var version = CyApp.Current.AppVersion;
                var dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                                       "NorleNo", string.Format("{0}.{1}", version.Major, version.Minor));
                return CyAbsPath.Convert(dir);
            }
        }

        public static CyRsltOrErr<CyAbsPath> GetInstalledExamplesPath()
        {
            var baseDir = InstallBaseDir;
            if (baseDir.IsNotOk)
            {
                return baseDir;
            }
            return baseDir.Value.Append(EXAMPLES_DIR);
        }

        public Uri TopManifestUrl
        {
            get
            {
                if (Settings.OverrideTopManifestUrl != null)
                {
                    return Settings.OverrideTopManifestUrl;
                }
                var setting = Environment.GetEnvironmentVariable(TopManifestUrlSetting);
                return new Uri(string.IsNullOrEmpty(setting) ? DEFAULT_TOP_MANIFEST_URL : setting);
            }
        }

        /// <summary>
        /// Starts reading the manifest on a background thread; ManifestCheckComplete tells the end.
        /// A check already running is not started twice.
        /// </summary>
        public void BeginManifestUpdate()
        {
            lock (m_lock)
            {
                if (m_disabled || (m_updateThread != null && m_updateThread.IsAlive))
                {
                    return;
                }
                m_updateThread = new Thread(UpdateManifest) { IsBackground = true, Name = "Web content manifest" };
                m_updateThread.Start();
            }
        }

        private void UpdateManifest()
        {
            CyErr err;
            try
            {
                var url = TopManifestUrl;
                string text;
                using (var client = new CyWcdWebClient(Settings.WebClientTimeout))
                {
                    text = client.DownloadString(url);
                }
                CyRsltOrErr<CyWcdParcelCollection> rslt;
                using (var reader = new StringReader(text))
                {
                    rslt = CyWcdParser.ParseParcels(reader, url);
                }
                err = rslt.Error;
                if (err.IsOk)
                {
                    err = rslt.Value.Validate();
                    if (err.IsOk)
                    {
                        ParcelCollection = rslt.Value;
                    }
                }
            }
            catch (Exception ex)
            {
                err = new CyErr(ex, "Unable to read the web content manifest: {0}", ex.Message);
            }

            FinishedInitialManifestUpdate = true;
            m_initialized.Set();
            if (!m_disabled)
            {
                var handler = ManifestCheckComplete;
                if (handler != null)
                {
                    handler(this, new CyValueEventArgs<CyErr>(err));
                }
            }
        }

        /// <summary>Stops raising events; called when the program closes.</summary>
        public void DisableForShutdown()
        {
            lock (m_lock)
            {
                m_disabled = true;
            }
        }

        /// <summary>
        /// True when the project manager finds the component, at its version or newer, in the
        /// libraries the project (or, without one, every project) depends on.
        /// </summary>
        public bool IsComponentInstalled(CyWcdComponent comp, CyAbsPath projPath)
        {
            return m_isComponentInstalled != null && m_isComponentInstalled(comp, projPath);
        }

        /// <summary>
        /// The download addresses of the parcels and of the parcels that provide the components
        /// they require and that are not installed yet.
        /// </summary>
        public CyRsltOrErr<IEnumerable<Uri>> GetParcelDownloadUrls(IEnumerable<CyWcdParcel> parcels, CyAbsPath absPrjPath)
        {
            if (ParcelCollection == null)
            {
                return new CyRsltOrErr<IEnumerable<Uri>>(new CyErr("The web content manifest has not been read."));
            }
            var urls = new List<Uri>();
            var todo = new Queue<CyWcdParcel>(parcels);
            var seen = new HashSet<CyWcdParcel>();
            while (todo.Count > 0)
            {
                var parcel = todo.Dequeue();
                if (!seen.Add(parcel))
                {
                    continue;
                }
                urls.Add(parcel.ParcelUrl);
                foreach (var comp in parcel.Components)
                {
                    foreach (var req in comp.ComponentRequirements)
                    {
                        var provider = ParcelCollection.GetParcelByComponent(req.ComponentName);
                        if (provider == null)
                        {
                            return new CyRsltOrErr<IEnumerable<Uri>>(new CyErr("No parcel provides component '{0}' required by '{1}'.", req.ComponentName, comp.Name));
                        }
                        var required = provider.Components.FirstOrDefault(c => c.Name == req.ComponentName);
                        if (required == null || !IsComponentInstalled(required, absPrjPath))
                        {
                            todo.Enqueue(provider);
                        }
                    }
                }
            }
            return new CyRsltOrErr<IEnumerable<Uri>>(urls);
        }

        public CyRsltOrErr<IEnumerable<Uri>> GetParcelDownloadUrls(string parcelName, CyAbsPath absPrjPath)
        {
            var parcel = ParcelCollection == null ? null : ParcelCollection.GetParcelByName(parcelName);
            if (parcel == null)
            {
                return new CyRsltOrErr<IEnumerable<Uri>>(new CyErr("Unknown parcel '{0}'.", parcelName));
            }
            return GetParcelDownloadUrls(new[] { parcel }, absPrjPath);
        }

        /// <summary>
        /// Unpacks each downloaded parcel archive (zip, named after its parcel) into a folder beside
        /// it and installs the components the manifest gives that parcel from there. The parcels of
        /// the same names known from the manifest are returned in oldParcels.
        /// </summary>
        public CyErr InstallParcels(IEnumerable<CySysPath> parcelFiles, out ICollection<CyWcdParcel> oldParcels)
        {
            oldParcels = new List<CyWcdParcel>();
            try
            {
                foreach (var file in parcelFiles)
                {
                    var path = file.ToString();
                    var parcelDir = Path.Combine(Path.GetDirectoryName(path), Path.GetFileNameWithoutExtension(path));
                    new FastZip().ExtractZip(path, parcelDir, null);
                    var old = ParcelCollection == null ? null : ParcelCollection.GetParcelByName(Path.GetFileNameWithoutExtension(path));
                    if (old != null)
                    {
                        oldParcels.Add(old);
                        if (m_componentInstall != null)
                        {
                            foreach (var comp in old.Components)
                            {
                                var err = m_componentInstall(comp, CyAbsPath.Convert(parcelDir).Value);
                                if (err.IsNotOk)
                                {
                                    return err;
                                }
                            }
                        }
                    }
                }
                if (m_buildComponentCustomizers != null && oldParcels.Count > 0)
                {
                    return m_buildComponentCustomizers();
                }
            }
            catch (Exception ex)
            {
                return new CyErr(ex, "Unable to install parcel: {0}", ex.Message);
            }
            return CyErr.Ok;
        }

        private class CyWcdWebClient : WebClient
        {
            private readonly int m_timeout;

            public CyWcdWebClient(int timeout)
            {
                m_timeout = timeout;
            }

            protected override WebRequest GetWebRequest(Uri address)
            {
                var request = base.GetWebRequest(address);
                if (request != null && m_timeout > 0)
                {
                    request.Timeout = m_timeout;
                }
                return request;
            }
        }
    }
}
