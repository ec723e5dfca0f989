/*
 * Wraps the parcel catalog manager so automation callers can list, look up and install components
 * and examples. Each public method runs its work inside SafeCall and hands results back through
 * out parameters as lightweight wrapper objects that hold only names, versions and paths. Both
 * install methods follow the same path. They resolve the optional project path, map the requested
 * items to a de-duplicated set of parcels, and call DownloadAndInstallParcels. That method gathers
 * the download URLs, runs a downloader into a temporary directory, and installs the downloaded
 * files on the GUI thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using NorleNo.JalneMex;
using NorleNo.Framework;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.GUI;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.ProjMgmt
{
    public class CyAutoPmWcdMgr : CyAutoFwkBase, ICyAutoPmWcdMgr
    {
        /// <summary>
        /// Every access waits until the catalog manager reports that its initial manifest update
        /// has finished. The loop pumps the Windows Forms message queue on each pass, so the
        /// calling thread keeps processing UI messages instead of freezing while it waits.
        /// </summary>
        private static CyWcdMgr WcdMgr
        {
            get
            {
                var wcdMgr = CyWcdMgr.GetAppPlugin();
                while (!wcdMgr.FinishedInitialManifestUpdate)
                {
                    Application.DoEvents();
                }
                return wcdMgr;
            }
        }

        public CyAutoPmWcdMgr(WellaTo fwk) : base(fwk)
        {
        }

        public CyAutoErr GetComponentByName(string name, out ICyAutoPmWcdComponent comp)
        {
            // C# lambdas cannot capture out parameters, so the result is built in this local and
            // copied to the out parameter once SafeCall returns.
            ICyAutoPmWcdComponent _comp = null;
            var err = SafeCall(delegate
            {
                var wcdComp = WcdMgr.ParcelCollection.GetComponentByName(name);
                if (wcdComp != null)
                {
                    _comp = new CyAutoPmWcdComponent(GetFramework(), wcdComp);
                    return CyAutoErr.Ok;
                }
                
                // When no component matches, the out parameter ends up null alongside the error.
                _comp = null;
                return new CyAutoErr("Unable to find component '{0}'.", name);
            });
            comp = _comp;
            return err;
        }

        public CyAutoErr GetAllComponents(bool showHiddenComps, out IEnumerable<ICyAutoPmWcdComponent> comps)
        {
            IEnumerable<ICyAutoPmWcdComponent> _comps = null;
            var err = SafeCall(delegate
            {
                var compsList = new List<ICyAutoPmWcdComponent>();
                var wcdParcels = WcdMgr.ParcelCollection;
                // Hidden components are included only when showHiddenComps is true.
                foreach (var wcdComp in wcdParcels.Components(showHiddenComps))
                {
                    compsList.Add(new CyAutoPmWcdComponent(WellaTo.MainFramework, wcdComp));
                }
                _comps = compsList;
                return CyAutoErr.Ok;
            });
            comps = _comps;
            return err;
        }

        public CyAutoErr GetInstallableComponents(out IEnumerable<ICyAutoPmWcdComponent> comps)
        {
            return GetInstallableComponents(null, out comps);
        }

        public CyAutoErr GetInstallableComponents(ICyAutoPmPrj prj, out IEnumerable<ICyAutoPmWcdComponent> comps)
        {
            IEnumerable<ICyAutoPmWcdComponent> _comps = null;
            var err = SafeCall(delegate
            {
                var compsList = new List<ICyAutoPmWcdComponent>();
                var wcdCollection = WcdMgr.ParcelCollection;
                // This stays null when no project is given or its canonical name is empty.
                // Installation is then checked without a project path.
                CyAbsPath projPath = null;
                var prjErr = CyAutoErr.Ok;
                if (prj != null && !String.IsNullOrEmpty(prj.CanonicalName))
                {
                    var rsltToPath = CyAbsPath.Convert(prj.CanonicalName);
                    if (rsltToPath.IsOk)
                    {
                        projPath = rsltToPath.Value;    
                    }
                    else
                    {
                        // If the project path cannot be converted, no components are gathered. The
                        // caller gets an empty list together with this error rather than a null
                        // list.
                        prjErr = CyAutoHost.CreateAutoErr(rsltToPath.Error);
                    }
                }
                
                if (prjErr.IsOk)
                {
                    // Hidden components are always considered here, so anything not yet installed
                    // is offered regardless of visibility.
                    foreach (var wcdComp in wcdCollection.Components(true))
                    {
                        if (!WcdMgr.IsComponentInstalled(wcdComp, projPath))
                        {
                            compsList.Add(new CyAutoPmWcdComponent(WellaTo.MainFramework, wcdComp));
                        }
                    }
                }
                _comps = compsList;
                return prjErr;
            });
            comps = _comps;
            return err;
        }

        public CyAutoErr InstallComponents(ICyAutoPmPrj prj, IEnumerable<ICyAutoPmWcdComponent> comps)
        {
            return SafeCall(delegate
                                {
                                    var err = CyAutoErr.Ok;
                                    CyAbsPath absPrjPath = null;
                                    // A set is used because several components can live in the
                                    // same parcel. That parcel is then downloaded and installed
                                    // only once.
                                    var parcelsToInstall = new HashSet<CyWcdParcel>();
                                    if (prj != null)
                                    {
                                        var rsltPrjPath = CyAbsPath.Convert(prj.CanonicalName);
                                        if (rsltPrjPath.IsOk)
                                        {
                                            absPrjPath = rsltPrjPath.Value;
                                        }
                                        else
                                        {
                                            err = CyAutoHost.CreateAutoErr(rsltPrjPath.Error);
                                        }
                                    }
                                    if (err.IsOk)
                                    {
                                        foreach (var wcdComp in comps)
                                        {
                                            var wcdParcel = WcdMgr.ParcelCollection.GetParcelByName(wcdComp.ParcelName);
                                            if (wcdParcel == null)
                                            {
                                                // The first component whose parcel is missing ends
                                                // the loop, and nothing is downloaded, even for
                                                // components already matched.
                                                err = new CyAutoErr("Unable to find parcel '{0}' for component '{1}'.",
                                                                    wcdComp.ParcelName, wcdComp.ComponentName);
                                                break;
                                            }
                                            parcelsToInstall.Add(wcdParcel);
                                        }
                                    }
                                    if (err.IsOk)
                                    {
                                        err = CyAutoHost.CreateAutoErr(DownloadAndInstallParcels(absPrjPath, parcelsToInstall));
                                    }
                                    return err;
                                });
        }

        public CyAutoErr GetExampleByName(string name, out ICyAutoPmWcdExample example)
        {
            ICyAutoPmWcdExample _example = null;
            var err = SafeCall(delegate
            {
                // Names are compared exactly with ==, so case must match and the first example
                // with that name wins.
                var ex = WcdMgr.ParcelCollection.Examples.FirstOrDefault(t => name == t.Name);
                if (ex != null)
                {
                    _example = new CyAutoPmWcdExample(GetFramework(), ex);
                    return CyAutoErr.Ok;
                }
                
                _example = null;
                return new CyAutoErr("Unable to find example, '{0};", name);
            });
            example = _example;
            return err;
        }

        public CyAutoErr GetAllExamples(out IEnumerable<ICyAutoPmWcdExample> examples)
        {
            // The list is created before SafeCall, so examples always receives a non-null list,
            // even when SafeCall reports an error.
            var e = new List<ICyAutoPmWcdExample>();
            var err = SafeCall(() =>
                                   {
                                       e.AddRange(WcdMgr.ParcelCollection.Examples.Select(ex => new CyAutoPmWcdExample(GetFramework(), ex)));
                                       return CyAutoErr.Ok;
                                   });
            examples = e;
            return err;
        }

        public CyAutoErr GetAllInstallableExamples(out IEnumerable<ICyAutoPmWcdExample> examples)
        {
            var e = new List<ICyAutoPmWcdExample>();
            var err = SafeCall(() =>
            {
                // Force parse of the examples.
                if (WcdMgr.ParcelCollection.Examples != null)
                {
                }
                var prjMgr = CyPrjMgr.GetAppPlugin();
                // This maps each locally present example project name to its version. If two local
                // projects share a name, the later one overwrites the earlier.
                var localPrjVersions = new Dictionary<string, CyVersion>();
                foreach (var examplePrj in prjMgr.ExamplePrjMgr.ExampleProjects)
                {
                    localPrjVersions[examplePrj.PrjName] = CyVersion.Create(examplePrj.ExamplePrjVersion);
                }
                e.AddRange(WcdMgr.ParcelCollection.Examples.Where(p =>
                                                                    {
                                                                        CyVersion localPrjVersion;
                                                                        // An example is offered when no local project has
                                                                        // its name, or when the local version is older. For
                                                                        // example, local 1.0 against catalog 1.1 is
                                                                        // included, while equal versions are excluded.
                                                                        return !localPrjVersions.TryGetValue(p.Name, out localPrjVersion) ||
                                                                               localPrjVersion < p.Version;
                                                                    }).Select(p => new CyAutoPmWcdExample(GetFramework(), p)));
                return CyAutoErr.Ok;
            });
            examples = e;
            return err;
        }

        public CyAutoErr InstallExamples(ICyAutoPmPrj prj, IEnumerable<ICyAutoPmWcdExample> examples)
        {
            return SafeCall(() =>
            {
                var err = CyAutoErr.Ok;
                CyAbsPath absPrjPath = null;
                // As with components, several examples from one parcel collapse into a single
                // parcel to install.
                var parcelsToInstall = new HashSet<CyWcdParcel>();
                if (prj != null)
                {
                    var rsltPrjPath = CyAbsPath.Convert(prj.CanonicalName);
                    if (rsltPrjPath.IsOk)
                    {
                        absPrjPath = rsltPrjPath.Value;
                    }
                    else
                    {
                        err = CyAutoHost.CreateAutoErr(rsltPrjPath.Error);
                    }
                }
                if (err.IsOk)
                {
                    foreach (var ex in examples)
                    {
                        var wcdParcel = WcdMgr.ParcelCollection.GetParcelByName(ex.ParcelName);
                        if (wcdParcel == null)
                        {
                            err = new CyAutoErr("Unable to find parcel '{0}' for example '{1}'.", ex.ParcelName,
                                                ex.ExampleName);
                            break;
                        }
                        parcelsToInstall.Add(wcdParcel);
                    }
                }
                if (err.IsOk)
                {
                    // Unlike components, examples use a modal progress dialog for the download
                    // instead of blocking the thread on the downloader.
                    err = CyAutoHost.CreateAutoErr(DownloadAndInstallParcels(absPrjPath, parcelsToInstall, downloader =>
                        {
                            var dialogRslt = DialogResult.OK;
                            using (var catalogDownloader = new CyWcdDownloader(downloader))
                                dialogRslt = catalogDownloader.ShowDialog(CyApp.Current.AppForm);
                            // Closing the dialog with any result other than OK is treated as a
                            // cancel. Installation is then skipped.
                            if (dialogRslt != DialogResult.OK)
                            {
                                return new CyErr("Download canceled");
                            }
                            return CyErr.Ok;
                        }));
                }
                CyAbsPath installedExamplesPath = null;
                if (err.IsOk)
                {
                    // This step runs only after the parcels have installed. It resolves the root
                    // folder under which installed examples are placed.
                    var rsltInstallRoot = CyWcdMgr.GetInstalledExamplesPath();
                    if (rsltInstallRoot.IsNotOk)
                    {
                        err = new CyAutoErr(rsltInstallRoot.Error.Message);
                    }
                    else
                    {
                        installedExamplesPath = rsltInstallRoot.Value;
                    }
                }
                if (err.IsOk)
                {
                    // Each example's relative path is joined to the installed-examples root and
                    // registered with the example project manager as recently installed.
                    foreach (var ex in examples)
                    {
                        var rsltFullExPath = installedExamplesPath.Append(ex.ExamplePath);
                        if (rsltFullExPath.IsOk)
                        {
                            CyPrjMgr.GetAppPlugin().ExamplePrjMgr.PopulateRecentlyInstalledParcel(rsltFullExPath.Value);
                        }
                        else
                        {
                            // A bad example path stops registration of the remaining examples. The
                            // parcels installed above stay installed.
                            err = new CyAutoErr(rsltFullExPath.Error.Message);
                            break;
                        }
                    }
                }
                return err;
            });
        }

        /// <summary>
        /// Turns the downloader's event-driven completion into a blocking call. The semaphore
        /// starts at 0 with a maximum of 1, so WaitOne blocks until AllFilesDone releases it once.
        /// </summary>
        private static CyErr DownloadAndBlockCurrentThread(CyDownloader downloader)
        {
            var err = CyErr.Ok;
            using var s = new System.Threading.Semaphore(0, 1);
            // The handler is attached before StartDownload, so a completion raised right away
            // still releases the semaphore. The error carried by the event becomes the method's
            // result.
            downloader.AllFilesDone += (sender, e) =>
            {
                err = e.Error;
                s.Release();
            };
            downloader.StartDownload();
            s.WaitOne();
            return err;
        }

        /// <summary>
        /// Used by both install paths with an optional download strategy. When performDownload is
        /// omitted, the calling thread blocks until the download ends. Installation happens only
        /// when the download reports success.
        /// </summary>
        public static CyErr DownloadAndInstallParcels(CyAbsPath absPrjPath, IEnumerable<CyWcdParcel> parcels, Func<CyDownloader, CyErr> performDownload = null)
        {
            var err = CyErr.Ok;
            if (performDownload == null)
            {
                performDownload = DownloadAndBlockCurrentThread;
            }
            if (err.IsOk)
            {
                CyAbsPath tempDirPath;
                // The temporary directory lives until this block ends. The downloaded files
                // therefore still exist while InstallParcelOnGuiThread installs them.
                using (CyPathMgr.GetAppPlugin().CreateTempDirectory(out tempDirPath))
                {
                    // URLs are merged into a set, so a file needed by several parcels is
                    // downloaded only once.
                    var allDownloadUrls = new HashSet<Uri>();
                    foreach (var wcdParcel in parcels)
                    {
                        var rsltUrls = WcdMgr.GetParcelDownloadUrls(parcels, absPrjPath);
                        // The first URL lookup failure stops the loop, and no download is started.
                        if (rsltUrls.Error.IsNotOk)
                        {
                            err = rsltUrls.Error;
                            break;
                        }
                        allDownloadUrls.UnionWith(rsltUrls.Value);
                    }
                    if (err.IsOk)
                    {
                        // The downloader writes into the temporary directory. Its DownloadedPaths
                        // are what get installed afterwards.
                        var downloader = new CyDownloader(tempDirPath, allDownloadUrls, "new components");
                        err = performDownload(downloader);
                        if (err.IsOk)
                        {
                            err = InstallParcelOnGuiThread(downloader);
                        }
                    }
                }
            }

            return err;
        }

        /// <summary>
        /// Installation must run on the application's GUI thread. From another thread, the method
        /// queues itself there with the same downloader. EndInvoke then blocks until that call
        /// finishes and returns its error. The queued call then finds InvokeRequired false and
        /// takes the direct branch.
        /// </summary>
        private static CyErr InstallParcelOnGuiThread(CyDownloader downloader)
        {
            CyErr err;
            if (CyApp.Current.InvokeRequired)
            {
                var result = CyApp.Current.BeginInvoke(InstallParcelOnGuiThread, downloader);
                err = (CyErr) CyApp.Current.EndInvoke(result);
            }
            else
            {
                ICollection<CyWcdParcel> oldParcels;
                // The installed parcels come from the files the downloader actually fetched, not
                // from the parcel list passed in.
                err = WcdMgr.InstallParcels(downloader.DownloadedPaths, out oldParcels);
            }
            return err;
        }

        /// <summary>
        /// Holds a fixed snapshot of a catalog component's name and its parcel's name, taken at
        /// construction. InstallComponents later uses ParcelName to find the parcel again.
        /// </summary>
        private class CyAutoPmWcdComponent : CyAutoFwkBase, ICyAutoPmWcdComponent
        {
            public string ComponentName { get; private set; }
            public string ParcelName { get; private set; }

            public CyAutoPmWcdComponent(WellaTo fwk, CyWcdComponent comp) : base(fwk)
            {
                ComponentName = comp.Name.ComponentName;
                ParcelName = comp.Parcel.Name;
            }
        }

        /// <summary>
        /// Holds a snapshot of a catalog example as strings. The version and path are converted
        /// with ToString at construction. InstallExamples relies on ParcelName to find the parcel
        /// and on ExamplePath to locate the installed example.
        /// </summary>
        private class CyAutoPmWcdExample : CyAutoFwkBase, ICyAutoPmWcdExample
        {
            public string ExampleName { get; private set; }
            public string ExampleVersion { get; private set; }
            public string ExamplePath { get; private set; }
            public string ParcelName { get; private set; }

            public CyAutoPmWcdExample(WellaTo fwk, CyWcdExample example) : base(fwk)
            {
                ExampleName = example.Name;
                ExampleVersion = example.Version.ToString();
                ExamplePath = example.Path.ToString();
                ParcelName = example.Parcel.Name;
            }
        }
    }
}
