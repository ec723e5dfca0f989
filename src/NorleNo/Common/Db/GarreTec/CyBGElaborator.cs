/*
 * Elaborates the top schematic of each changed executable project on a below-normal-priority
 * background thread and passes every result to design-wide models, registered clients, datasheet
 * panes and instance DRC providers. Project events and refresh tickets call SomethingChanged,
 * which bumps a change counter and records project names in the shared CyElabState. The loop in
 * Start wakes every 250 ms and runs ElabAll only when the counter has moved since the last
 * finished pass and has held still across the sleep. Clients, results, changed names, workspace
 * and wakeup counters are guarded by m_elabLock, and waiter callbacks have their own lock. Init
 * must run before PostPluginsLoadedInit hooks events, because it creates the project-marker list
 * those handlers fill; Closed stops the thread and removes the hooks.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt;
using NorleNo.Common.ProjMgmt.Library;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Extensions.Gde;
using NorleNo.Framework;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// Plugin that elaborates the top designs of changed projects on a background thread
    /// and distributes the results to registered clients.
    /// </summary>
    public class CyBGElaborator : ICyPlugin, ICyRfrReceivingClient, ICyRfrProxy
    {
        private readonly CyRfrProxyHelper m_proxyHelper = new CyRfrProxyHelper();

        /// <summary>Delivers model refreshes to the models the elaborator loaded (see CyCacheFactory.InsertModelProxy).</summary>
        public CyRfrProxyHelper ProxyHelper
        {
            get { return m_proxyHelper; }
        }

        /// <summary>
        /// Key under which GetAppPlugin finds the instance in the application's DataRepository, and
        /// the identity handed to CyPluginInfo.
        /// </summary>
        private static readonly Guid m_guid = new Guid("619D2C96-1D46-4acd-84BD-323FF344754E");

        private readonly CyPluginInfo m_info;
        /// <summary>
        /// Incremented by SomethingChanged for every notification; the loop and IsRequireAbort
        /// compare it for equality with snapshots to decide whether to elaborate or to abandon a
        /// pass.
        /// </summary>
        private uint m_changeCounter;
        /// <summary>
        /// The change count snapshot of the last pass that completed; any difference from
        /// m_changeCounter means work is still pending (used by AddClient and Start).
        /// </summary>
        private uint m_lastElabFinishedCounter;
        /// <summary>
        /// Incremented under m_elabLock once per loop iteration, after the sleep;
        /// AcquireUpdateToken hands out its current value.
        /// </summary>
        private ulong m_wakeupCounter;
        /// <summary>
        /// Wakeup count of the latest iteration that ended with nothing pending, either after a
        /// completed pass or because no change was outstanding; WaitForUpdate compares tokens
        /// against it.
        /// </summary>
        private ulong m_lastSuccessfulWakeupCount;
        private WellaTo m_frameWork;
        /// <summary>
        /// Set by Closed; ends the loop in Start and makes IsRequireAbort abort any interruptible
        /// walk.
        /// </summary>
        private bool m_exited;
        private readonly CyStsMsgNoticeReasons m_noticeReason;
        /// <summary>
        /// Null means no background thread was started, which IsForegroundDriven reports and
        /// UpdateAllResults asserts.
        /// </summary>
        private Thread m_bgThread;
        private Thread m_fgThread;
        /// <summary>
        /// Called by ElabAll to obtain the changed executable projects and every project in the
        /// workspace; set once by pvt_StartBackground.
        /// </summary>
        private CyProjectProvider m_prjProvider;
        private readonly CyElabSchMgr m_elabSchMgr;
        /// <summary>
        /// Markers of the loaded component-manager projects; ProcessTkt passes them to
        /// RefreshRequired to decide whether a ticket batch concerns these projects.
        /// </summary>
        private List<ICyProjectMarker> m_rfrRelatedProjs;
        private readonly CyStsMsgMgr m_msgMgr;
        /// <summary>
        /// One notice set is shared by dependency, terminal-width, crash and DRC notices; purges
        /// tell them apart by owner object (this or m_instDRCAgent) and project id.
        /// </summary>
        private readonly CyStsMsgNoticeSet m_noticeSet;
        private readonly ICyDcDevice m_device;

        private readonly object m_waiterLock = new object();
        /// <summary>
        /// One-shot callbacks; HandleWaiters copies and clears the list under m_waiterLock, so each
        /// registered callback is invoked exactly once.
        /// </summary>
        private List<CyNotifyWhenElabResultsReady> m_waiters = new List<CyNotifyWhenElabResultsReady>();
        private CyDocLoc[] m_crashedExceptionDocLocs = new CyDocLoc[0];
        /// <summary>
        /// Replaced wholesale when a workspace unloads; every read and write in this class happens
        /// under m_elabLock.
        /// </summary>
        private CyElabState m_elabState = new CyElabState();
        private readonly object m_elabLock = new object();
        /// <summary>
        /// Owner object for instance and design-wide DRC notices, so _runInstDRCAgent purges can
        /// remove only those and leave the notices owned by this untouched.
        /// </summary>
        private readonly object m_instDRCAgent = new object();
        /// <summary>
        /// Handed to every CyFullDesign.Elaborate call made here.
        /// </summary>
        public readonly object m_cycleAgent = new object();

        /// <summary>
        /// Receives the snapshot of all stored results once the loop next reaches a state with no
        /// pending change.
        /// </summary>
        public delegate void CyNotifyWhenElabResultsReady(IEnumerable<CyElabInfo> infos);
        /// <summary>
        /// Lets _getTopSchematics be marshalled to the UI thread through BeginInvoke.
        /// </summary>
        private delegate Tuple<List<CyElabInfo>, HashSet<string>> GetSchematics(CyProjectProvider prjProvider);
        public delegate void RunClientDelegate(CyElabInfo eInfo, ICyBGElabClient client);
        private delegate void UpdateDataSheetsDelegate(CyElabInfo info);

        /// <summary>
        /// Default: elaboration notice reason, the application's message manager and no device, so
        /// Elaborate is called with a null device.
        /// </summary>
        public CyBGElaborator()
            : this(CyStsMsgNoticeReasons.Elaboration, CyApp.GetCurrentApp().MessageManager, null)
        {
        }

        public CyBGElaborator(CyStsMsgNoticeReasons noticeReason)
            : this(noticeReason, CyApp.GetCurrentApp().MessageManager, null)
        {
        }

        public CyBGElaborator(CyStsMsgMgr msgMgr, ICyDcDevice device)
            : this(CyStsMsgNoticeReasons.Elaboration, msgMgr, device)
        {
        }

        /// <summary>
        /// Every public constructor chains here; the schematic manager is created with this
        /// elaborator as its owner.
        /// </summary>
        protected CyBGElaborator(CyStsMsgNoticeReasons noticeReason, CyStsMsgMgr msgMgr, ICyDcDevice device)
        {
            m_info = new CyPluginInfo(typeof(GarreTecFactory), m_guid,
                CyPluginInfo.GetAssemblyVersion(Assembly.GetAssembly(GetType())),
                "Background Elaborator", "Northwind Circuits",
                System.Windows.Forms.Application.ProductName + " Background Elaborator.");
            m_noticeReason = noticeReason;
            m_elabSchMgr = new CyElabSchMgr(this);
            m_msgMgr = msgMgr;
            m_noticeSet = new CyStsMsgNoticeSet(m_msgMgr);
            m_device = device;
        }

        #region ICyPlugin

        public CyPluginInfo PluginInfo
        {
            get { return m_info; }
        }

        /// <summary>
        /// Records the calling thread as the foreground thread. Only when a framework is supplied
        /// is the background thread started, reading changed projects from the workspace; without
        /// one, callers drive elaboration themselves through UpdateAllResults or DoFullElaboration.
        /// </summary>
        public void Init(WellaTo framework)
        {
            m_frameWork = framework;
            m_rfrRelatedProjs = new List<ICyProjectMarker>();
            m_fgThread = Thread.CurrentThread;
            // Cleared so that pvt_StartBackground, which acts only on a null thread, creates a new
            // one.
            m_bgThread = null;
            if (m_frameWork != null)
            {
                pvt_StartBackground(new CyProjectProvider(GetWorkspaceProjects));
            }
            // Lets the project manager ask for the variation of the latest stored elaboration
            // result of a project.
            CyPrjMgr.GetAppPlugin().GetElaboratedProjectVariation =
                new Func<CyPrjMgmtProjectPrivoNoExe, CyRsltOrErr<DralaLixProjectVariation>>(GetCurrentElabResultVariation);
        }

        /// <summary>
        /// Event and ticket hooks are skipped in unit tests or when there is no project manager;
        /// the automatic device selector is registered in every case.
        /// </summary>
        public void PostPluginsLoadedInit()
        {
            CyPrjMgr mgr = CyPrjMgr.GetAppPlugin();
            if (!CyApp.GetCurrentApp().IsUnitTest && mgr != null)
            {
                // Each project load or unload then hooks or unhooks that project's own change
                // events in ProjectStatusChanged.
                mgr.EventProjectLoadedUnloaded += ProjectStatusChanged;
                RfrMgr.RegisterAsReceivingClient(CyRfrMgrAction.LibraryChanged, this);
                RfrMgr.RegisterAsReceivingClient(CyRfrMgrAction.ProjectChanged, this);
                RfrMgr.RegisterAsReceivingClient(CyRfrMgrAction.DependenciesChanged, this);
                RfrMgr.RegisterAsReceivingClient(CyRfrMgrAction.DeviceChanged, this);
                RfrMgr.RegisterAsReceivingClient(CyRfrMgrAction.ComponentChanged, this);
                RfrMgr.RegisterAsReceivingClient(CyRfrMgrAction.BuildSettingsChanged, this);
                RfrMgr.RegisterAsReceivingClient(CyRfrMgrAction.TopComponentChanged, this);
                RfrMgr.RegisterAsReceivingClient(CyRfrMgrAction.LibraryDependenciesChanged, this);
                // ProcessTkt acts on ModelRefreshed tickets only when they carry the ModelChanged
                // reason.
                RfrMgr.RegisterAsReceivingClient(CyRfrMgrAction.ModelRefreshed, this);
                // Workspace load and unload keep m_elabState.Workspace current and reset the
                // stored state on unload.
                mgr.EventUnloadWrkspc += mgr_EventUnloadWrkspc;
                mgr.EventLoadWrkspc += mgr_EventLoadWrkspc;
            }
            ICyDcCatalog catalog = CyDcPlugin.GetAppPlugin().DeviceCatalog;
            catalog.RegisterAutoDeviceSelector(new CyAutoDeviceSelectorCreator(CyAutoDevSel.Create));
        }

        /// <summary>
        /// Passing null marks every executable project of the current workspace as changed; the
        /// plugin never objects to closing.
        /// </summary>
        public CyClosingResult Closing()
        {
            SomethingChanged(null);
            return CyClosingResult.Continue;
        }

        /// <summary>
        /// m_exited is set first so the loop will not start another iteration; Abort raises
        /// ThreadAbortException in Start and Join blocks until the thread has ended.
        /// </summary>
        public void Closed()
        {
            m_exited = true;
            if (m_bgThread != null)
            {
                m_bgThread.Abort();
                m_bgThread.Join();
            }
            CyPrjMgr mgr = CyPrjMgr.GetAppPlugin();
            if (!CyApp.GetCurrentApp().IsUnitTest && mgr != null)
            {
                mgr.EventProjectLoadedUnloaded -= ProjectStatusChanged;
                RfrMgr.UnRegisterAllActions(this);
                mgr.EventUnloadWrkspc -= mgr_EventUnloadWrkspc;
                mgr.EventLoadWrkspc -= mgr_EventLoadWrkspc;
            }
        }

        #endregion ICyPlugin

        /// <summary>
        /// Returns an error instead of null: with no stored result the message is "no elaborated
        /// result found", and with a stored result whose design is null (elaboration produced
        /// nothing or there was no schematic file) it is "no design found".
        /// </summary>
        public CyRsltOrErr<DralaLixProjectVariation> GetCurrentElabResultVariation(CyPrjMgmtProjectPrivoNoExe proj)
        {
            CyRsltOrErr<DralaLixProjectVariation> result;
            CyElabInfo info = GetElabResultsForProject(proj);
            if (info != null)
            {
                CyFullDesign design = info.Design;
                if (design != null)
                {
                    result = new CyRsltOrErr<DralaLixProjectVariation>(design.ElabVariation);
                }
                else
                {
                    result = new CyRsltOrErr<DralaLixProjectVariation>(new CyErr("no design found"));
                }
            }
            else
            {
                result = new CyRsltOrErr<DralaLixProjectVariation>(new CyErr("no elaborated result found"));
            }
            return result;
        }

        /// <summary>
        /// Only the first call has any effect; later calls keep the existing thread and provider.
        /// The thread is registered with the refresh handshake so the refresh manager can
        /// coordinate with it.
        /// </summary>
        internal void pvt_StartBackground(CyProjectProvider prjProvider)
        {
            if (m_bgThread == null)
            {
                m_bgThread = CyBasic.CreateThreadWithInvariantCulture(new ThreadStart(Start));
                m_bgThread.Priority = ThreadPriority.BelowNormal;
                m_bgThread.IsBackground = true;
                m_bgThread.Name = "Background Elaborator";
                m_bgThread.Start();
                m_prjProvider = prjProvider;
                RfrMgr.HandShake.ServerThread = m_bgThread;
            }
        }

        /// <summary>
        /// Stored under the lock because the background thread reads the workspace in
        /// GetWorkspaceProjects and SomethingChanged.
        /// </summary>
        private void mgr_EventLoadWrkspc(object sender, CyPrjMgrWrkscpEventArgs e)
        {
            lock (m_elabLock)
            {
                m_elabState.Workspace = e.Wrkspc;
            }
        }

        /// <summary>
        /// A fresh CyElabState drops stored results, changed names and the workspace; only clients
        /// whose UnhookOnWkspClose is false are carried over into it.
        /// </summary>
        private void mgr_EventUnloadWrkspc(object sender, CyPrjMgrWrkscpEventArgs e)
        {
            lock (m_elabLock)
            {
                List<ICyBGElabClient> keptClients = new List<ICyBGElabClient>();
                foreach (ICyBGElabClient client in m_elabState.Clients)
                {
                    if (!client.UnhookOnWkspClose)
                    {
                        keptClients.Add(client);
                    }
                }
                m_elabState = new CyElabState();
                foreach (ICyBGElabClient client in keptClients)
                {
                    m_elabState.Clients.Add(client);
                }
            }
        }

        /// <summary>
        /// Returns true when a change has been counted that no completed pass has covered, so the
        /// caller can expect a later result. Example: counter 5 and last finished 3 gives true;
        /// both 5 gives false. Adding the same client twice gives two entries and two Run calls per
        /// result.
        /// </summary>
        public bool AddClient(ICyBGElabClient client)
        {
            bool pending;
            lock (m_elabLock)
            {
                m_elabState.Clients.Add(client);
                pending = m_lastElabFinishedCounter != m_changeCounter;
            }
            return pending;
        }

        /// <summary>
        /// Removes one occurrence; a client that was never added is ignored by List.Remove.
        /// </summary>
        public void RemoveClient(ICyBGElabClient client)
        {
            lock (m_elabLock)
            {
                m_elabState.Clients.Remove(client);
            }
        }

        /// <summary>
        /// Only projects that implement ICyComponentManager are tracked. On load their refresh,
        /// top-component and modification events are hooked and a marker recorded; on unload the
        /// reverse. In both cases the project is marked changed, which ProjectChanged accepts only
        /// for executable projects.
        /// </summary>
        private void ProjectStatusChanged(object sender, CyPrjMgmtPrjStatusEventArgs e)
        {
            ICyComponentManager compMgr = e.Project as ICyComponentManager;
            if (compMgr != null)
            {
                if (e.IsAdd)
                {
                    e.Project.ProjectRefreshed += ProjectChanged;
                    e.Project.ProjectTopComponentChanged += ProjectChanged;
                    e.Project.Modified += ProjectChanged;
                    m_rfrRelatedProjs.Add(e.Project.GetAsMarker());
                }
                else
                {
                    e.Project.ProjectRefreshed -= ProjectChanged;
                    e.Project.ProjectTopComponentChanged -= ProjectChanged;
                    e.Project.Modified -= ProjectChanged;
                    m_rfrRelatedProjs.Remove(e.Project.GetAsMarker());
                }
                ProjectChanged(e.Project, e);
            }
        }

        /// <summary>
        /// Senders that are not executable projects, including null, are ignored.
        /// </summary>
        private void ProjectChanged(object sender, EventArgs e)
        {
            CyPrjMgmtProjectPrivoNoExe exeProj = sender as CyPrjMgmtProjectPrivoNoExe;
            if (exeProj != null)
            {
                SomethingChanged(exeProj);
            }
        }

        /// <summary>
        /// Returns null when there is no current application, no entry under the GUID string, or an
        /// entry of another type.
        /// </summary>
        public static CyBGElaborator GetAppPlugin()
        {
            object plugin;
            CyApp app = CyApp.GetCurrentApp();
            if (app != null)
            {
                IDictionary<string, object> repository = app.DataRepository;
                if (repository.TryGetValue(m_guid.ToString(), out plugin))
                {
                    return plugin as CyBGElaborator;
                }
            }
            return null;
        }

        /// <summary>
        /// The token is the boxed ulong wakeup count; WaitForUpdate expects exactly that type.
        /// </summary>
        public object AcquireUpdateToken()
        {
            object token;
            lock (m_elabLock)
            {
                token = m_wakeupCounter;
            }
            return token;
        }

        /// <summary>
        /// Polls every 100 ms until the last successful wakeup is at least two past the token.
        /// Iteration token+1 may have read the change counter before its sleep, and so before the
        /// token was taken; token+2 is the first that surely read it afterwards. The first check
        /// happens without sleeping: a 1000 ms timeout gives 10 checks with 9 sleeps, and a timeout
        /// of 100 or less gives a single check.
        /// </summary>
        public bool WaitForUpdate(object updateToken, int timeoutInMs)
        {
            ulong startCount = (ulong)updateToken;
            ulong lastSuccessful;
            int remaining = timeoutInMs;
            bool updated = true;
            do
            {
                if (remaining < timeoutInMs)
                {
                    Thread.Sleep(100);
                }
                remaining -= 100;
                lock (m_elabLock)
                {
                    lastSuccessful = m_lastSuccessfulWakeupCount;
                }
                updated = lastSuccessful >= startCount + 2ul;
            } while (remaining > 0 && !updated);
            return updated;
        }

        /// <summary>
        /// True when Init ran without a framework, so no background thread exists.
        /// </summary>
        public bool IsForegroundDriven
        {
            get { return m_bgThread == null; }
        }

        /// <summary>
        /// The counter moves even when nothing is recorded (null project and no workspace), so the
        /// loop still runs a pass; that pass finds no changed projects and, with no workspace,
        /// clears the stored results.
        /// </summary>
        public void SomethingChanged(CyPrjMgmtProjectPrivoNoExe proj)
        {
            m_changeCounter++;
            lock (m_elabLock)
            {
                if (proj != null)
                {
                    m_elabState.ChangedPrjNames.Add(proj.VirtualName);
                }
                else if (m_elabState.Workspace != null)
                {
                    // Copied before iterating so the workspace's own collection is not enumerated
                    // while the lock is held across other work.
                    List<CyPrjMgmtProject> projects = new List<CyPrjMgmtProject>(m_elabState.Workspace.AllProjects);
                    foreach (CyPrjMgmtProject project in projects)
                    {
                        if (project is CyPrjMgmtProjectPrivoNoExe)
                        {
                            m_elabState.ChangedPrjNames.Add(project.VirtualName);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Matches by object identity, not by name, so a project object that has been reloaded
        /// under the same name finds no result; null yields null.
        /// </summary>
        public CyElabInfo GetElabResultsForProject(CyPrjMgmtProjectPrivoNoExe exeproj)
        {
            if (exeproj == null)
            {
                return null;
            }
            CyElabInfo found = null;
            lock (m_elabLock)
            {
                foreach (CyElabInfo info in m_elabState.ElabResults)
                {
                    if (object.ReferenceEquals(exeproj, info.Project))
                    {
                        found = info;
                        break;
                    }
                }
            }
            return found;
        }

        /// <summary>
        /// Case-insensitive match of VirtualName against the given path over a snapshot of the
        /// results; returns the first match or null.
        /// </summary>
        public CyElabInfo GetElabResultsForProject(string prjPath)
        {
            return GetAllResults().FirstOrDefault(e => e.Project.VirtualName.Equals(prjPath, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Copied under the lock; ElabAll and Elaborate replace the list rather than changing it,
        /// so the copy stays consistent while the caller enumerates it.
        /// </summary>
        public IEnumerable<CyElabInfo> GetAllResults()
        {
            IEnumerable<CyElabInfo> results;
            lock (m_elabLock)
            {
                results = new List<CyElabInfo>(m_elabState.ElabResults);
            }
            return results;
        }

        /// <summary>
        /// Loads the top schematic through the schematic manager and returns null when that fails
        /// or when the refresh handshake asks for a suspension after elaborating. Otherwise
        /// publishes each notice set, sets drcsFound if any holds an Error message, and merges
        /// instances produced by the project's resource models into the elaborated root. err ends
        /// as the result of the last merge, or of Elaborate when nothing was merged.
        /// </summary>
        private CyFullDesign DoElaborate(CyPrjMgmtProjectPrivoNoExe topProject, string schFileName, bool doChecks, out CyErr err, out bool drcsFound)
        {
            drcsFound = false;
            CySchematic topSchematic = ElabSchMgr.GetSchematic(topProject, schFileName, null, new List<string>(), out err);
            if (err.IsNotOk || topSchematic == null)
            {
                return null;
            }

            IEnumerable<CyStsMsgNoticeSet> noticeSets;
            CyFullDesign design = new CyFullDesign(m_msgMgr);
            err = design.Elaborate(m_device, topSchematic, out noticeSets, m_cycleAgent, ElabSchMgr, doChecks);
            if (RfrMgr.HandShake.IsSuspendRequired())
            {
                return null;
            }

            foreach (CyStsMsgNoticeSet noticeSet in noticeSets)
            {
                noticeSet.Publish(CyStsMsgNoticeReasons.Elaboration);
                drcsFound = drcsFound | noticeSet.Msgs.Exists(msg => msg.MsgType == CyStsMsgType.Error);
            }

            // The modify assertion is lifted only while generated instances are merged; the
            // finally block restores it even when a generator throws.
            design.ElabRoot.IsAssertIfModify = false;
            try
            {
                foreach (CyInst inst in GetInstsCreatedByDwr(design.ElabRoot, topProject))
                {
                    err = design.ElabRoot.JamInInstDuringElab(inst);
                }
            }
            finally
            {
                design.ElabRoot.IsAssertIfModify = true;
            }
            return design;
        }

        /// <summary>
        /// Off the UI thread the method re-invokes itself there and blocks on EndInvoke, with the
        /// handshake state showing WaitingOnForeground meanwhile. On the UI thread each model
        /// implementing ICyBGElabInstGenerator contributes instances; null ones are skipped, and
        /// instances are keyed by user-given name, so a later generator replaces an earlier one of
        /// the same name. No project or resource manager gives an empty array.
        /// </summary>
        private IEnumerable<CyInst> GetInstsCreatedByDwr(CySchematic topSchematic, CyPrjMgmtProjectPrivoNoExe project)
        {
            object insts;
            if (CyApp.Current.InvokeRequired)
            {
                IAsyncResult asyncResult = CyApp.Current.BeginInvoke(
                    new Func<CySchematic, CyPrjMgmtProjectPrivoNoExe, IEnumerable<CyInst>>(GetInstsCreatedByDwr),
                    new object[] { topSchematic, project });
                RfrMgr.HandShake.ServerState = CyRfrMgr.CyServerState.Busy;
                RfrMgr.HandShake.ServerState = CyRfrMgr.CyServerState.WaitingOnForeground;
                insts = CyApp.Current.EndInvoke(asyncResult);
                RfrMgr.HandShake.ServerState = CyRfrMgr.CyServerState.Busy;
            }
            else if (project != null && project.DWRMgr != null)
            {
                Dictionary<string, CyInst> instsByName = new Dictionary<string, CyInst>();
                List<ICyResourceModel> models = new List<ICyResourceModel>(project.DWRMgr.AllModels);
                foreach (ICyResourceModel model in models)
                {
                    ICyBGElabInstGenerator generator = model as ICyBGElabInstGenerator;
                    if (generator != null)
                    {
                        foreach (CyInst inst in generator.GenerateInsts(topSchematic))
                        {
                            if (inst != null)
                            {
                                instsByName[inst.GetUserGivenName()] = inst;
                            }
                        }
                    }
                }
                insts = instsByName.Values;
            }
            else
            {
                insts = new CyInst[0];
            }
            return insts as IEnumerable<CyInst>;
        }

        /// <summary>
        /// Expects a project with a top component whose master exists for the selected device;
        /// returns the file name of that master's schematic representation.
        /// </summary>
        private string GetTopSchematicPath(CyPrjMgmtProjectPrivoNoExe prj)
        {
            CyPrjMgmtComponent topComponent = prj.TopComponent;
            CyComponentMaster master = prj.Library.GetComponentMaster(topComponent.DisplayName, new DralaZaelector(prj.SelectedDevice));
            string fileName = master.GetFileName(CyComponentRepTypeEnums.SCHEMATIC);
            return fileName;
        }

        /// <summary>
        /// These convenience overloads derive the schematic path from the project or discard
        /// drcsFound; all of them end in the five-argument version.
        /// </summary>
        public CyFullDesign DoFullElaboration(CyPrjMgmtProjectPrivoNoExe prj, bool doChecks, out CyErr err)
        {
            bool drcsFound;
            return DoFullElaboration(prj, doChecks, out err, out drcsFound);
        }

        public CyFullDesign DoFullElaboration(CyPrjMgmtProjectPrivoNoExe prj, bool doChecks, out CyErr err, out bool drcsFound)
        {
            string schFileName = GetTopSchematicPath(prj);
            return DoFullElaboration(prj, schFileName, doChecks, out err, out drcsFound);
        }

        public CyFullDesign DoFullElaboration(CyPrjMgmtProjectPrivoNoExe topProject, string schFileName, bool doChecks, out CyErr err)
        {
            bool drcsFound;
            return DoFullElaboration(topProject, schFileName, doChecks, out err, out drcsFound);
        }

        /// <summary>
        /// Synchronous elaboration on the calling thread: nothing is stored and no client is run.
        /// On success it checks dependencies and terminal widths, flattens, and publishes the flat
        /// design's notices; with change count 0 and interrupts off, only a suspend request cuts
        /// the hierarchy walk short.
        /// </summary>
        public CyFullDesign DoFullElaboration(CyPrjMgmtProjectPrivoNoExe topProject, string schFileName, bool doChecks, out CyErr err, out bool drcsFound)
        {
            CyFullDesign design = DoElaborate(topProject, schFileName, doChecks, out err, out drcsFound);
            if (err.IsOk && design != null && design.ElabRoot != null)
            {
                ProcessElaboratedDesign(topProject, design.ElabRoot, 0u, false);
                design.Flatten();
                design.FlatDesign.Notices.Publish(CyStsMsgNoticeReasons.Elaboration);
            }
            return design;
        }

        /// <summary>
        /// Runs the same Elaborate as the loop, so the result is stored and clients are notified,
        /// then reads the stored entry back. When no design was produced the stored entry is the
        /// default info, so err is Ok and the returned design is null.
        /// </summary>
        public CyFullDesign DoFullElaborationAndNotifyClients(CyPrjMgmtProjectPrivoNoExe topProject, string schFileName, out CyErr err)
        {
            Elaborate(new CyElabInfo(topProject, null, schFileName, CyErr.Ok, false));
            CyElabInfo info = GetElabResultsForProject(topProject);
            err = info.Err;
            return info.Design;
        }

        /// <summary>
        /// Foreground-only path. A provider returning just this project as both the changed list
        /// and the full list is built; elaboration happens only if exactly one info comes back, and
        /// none comes back when a suspend request is pending.
        /// </summary>
        public void UpdateAllResults(CyPrjMgmtProjectPrivoNoExe prj)
        {
            Trace.Assert(m_bgThread == null, "can't call this method if a background processing thread exists!");
            Trace.Assert(Thread.CurrentThread == m_fgThread, "Must be called from the foreground thread.");

            CyPrjMgmtProjectPrivoNoExe[] exeProjects = new CyPrjMgmtProjectPrivoNoExe[] { prj };
            CyPrjMgmtProject[] allProjects = new CyPrjMgmtProject[1];
            allProjects[0] = prj;
            Tuple<IEnumerable<CyPrjMgmtProjectPrivoNoExe>, IEnumerable<CyPrjMgmtProject>> projects =
                new Tuple<IEnumerable<CyPrjMgmtProjectPrivoNoExe>, IEnumerable<CyPrjMgmtProject>>(exeProjects, allProjects);

            Tuple<List<CyElabInfo>, HashSet<string>> topSchematics = GetTopSchematics(new CyProjectProvider(() => projects));
            if (topSchematics.Item1.Count == 1)
            {
                Elaborate(topSchematics.Item1[0]);
            }
        }

        /// <summary>
        /// Returns false without work if a new change or a suspend request appeared since the
        /// snapshot. Top schematics are gathered on the UI thread, stored results are pruned to
        /// projects still in the workspace, then each changed project is elaborated; an
        /// interruption mid-list returns false so the loop does not count the pass as finished.
        /// </summary>
        private bool ElabAll(uint changeCount, CyProjectProvider prjProvider)
        {
            if (IsRequireAbort(changeCount, true))
            {
                return false;
            }

            Tuple<List<CyElabInfo>, HashSet<string>> topSchematics = GetTopSchematics(prjProvider);
            lock (m_elabLock)
            {
                List<CyElabInfo> keptResults = new List<CyElabInfo>();
                if (m_elabState.Workspace != null)
                {
                    foreach (CyElabInfo info in m_elabState.ElabResults)
                    {
                        // Example: results for A and B, workspace now holding A and C, keeps only
                        // A's result; with no workspace every result is dropped.
                        if (topSchematics.Item2.Contains(info.Project.VirtualName))
                        {
                            keptResults.Add(info);
                        }
                    }
                }
                m_elabState.ElabResults = keptResults;
            }

            bool completed = true;
            foreach (CyElabInfo info in topSchematics.Item1)
            {
                if (IsRequireAbort(changeCount, true))
                {
                    completed = false;
                    break;
                }
                Elaborate(info);
            }
            return completed;
        }

        /// <summary>
        /// Removes the project from the changed set before elaborating, so a change that arrives
        /// meanwhile adds it back for the next pass. Old notices owned by this for the project are
        /// purged, checks are off, and an empty file name or a null design leaves the default info,
        /// with a null design, as the stored result.
        /// </summary>
        private void Elaborate(CyElabInfo topSchematicDefaultElabInfo)
        {
            lock (m_elabLock)
            {
                m_elabState.ChangedPrjNames.Remove(topSchematicDefaultElabInfo.Project.VirtualName);
            }
            PurgeNotices(topSchematicDefaultElabInfo.Project.ProjectID);

            CyElabInfo result = topSchematicDefaultElabInfo;
            if (!string.IsNullOrEmpty(result.FileName))
            {
                CyErr err;
                bool drcsFound;
                CyFullDesign design = DoElaborate(result.Project, result.FileName, false, out err, out drcsFound);
                if (design != null && design.ElabRoot != null)
                {
                    result = new CyElabInfo(result.Project, design, result.FileName, err, drcsFound);
                }
            }

            lock (m_elabLock)
            {
                // FindAll builds a new list that replaces any earlier entry of the same name
                // (exact, case-sensitive comparison here); it is assigned rather than changed in
                // place so snapshots from GetAllResults stay unaffected.
                List<CyElabInfo> results = m_elabState.ElabResults.FindAll(
                    info => info.Project.VirtualName != result.Project.VirtualName);
                results.Add(result);
                m_elabState.ElabResults = results;
            }

            if (result.Design != null)
            {
                // Runs only after the result is stored, so the hierarchy checks and flattening
                // operate on the design clients will receive.
                ProcessElaboratedDesign(result.Project, result.Design.ElabRoot, 0u, false);
                result.Design.Flatten();
                result.Design.FlatDesign.Notices.Publish(CyStsMsgNoticeReasons.Elaboration);
            }

            List<ICyBGElabClient> clients;
            lock (m_elabLock)
            {
                // Clients are copied under the lock so a client may add or remove clients while it
                // is being run.
                clients = new List<ICyBGElabClient>(m_elabState.Clients);
            }
            _runAllClients(clients, result);

            // Without a framework no ModelRefreshed event is raised. The raise repeats for as long
            // as it throws InvalidOperationException; any other exception passes to the caller.
            if (m_frameWork != null)
            {
                bool retry;
                do
                {
                    retry = false;
                    try
                    {
                        RfrMgr.RaiseEvent(CyRfrMgrAction.ModelRefreshed, result.Project.GetAsMarker(), CySsModelRefreshReasons.ElaborationDone);
                    }
                    catch (InvalidOperationException ex)
                    {
                        ZalroVio.SuppressUnused(ex);
                        retry = true;
                    }
                } while (retry);
            }
        }

        /// <summary>
        /// Checks the project's dependencies, then walks the schematic hierarchy breadth-first,
        /// checking terminal widths of each instance that has a child schematic. A child reached
        /// through several instances is enqueued, and checked, once per instance. An abort inside
        /// the instance loop stops that schematic, and the check before the next dequeue then
        /// returns.
        /// </summary>
        private void ProcessElaboratedDesign(CyPrjMgmtProjectPrivoNoExe topPrj, CySchematic topSch, uint changeCount, bool checkForInterrupt)
        {
            Queue<CySchematic> pending = new Queue<CySchematic>();
            CheckDependencies(topPrj);
            if (topSch != null)
            {
                pending.Enqueue(topSch);
            }

            while (pending.Count > 0)
            {
                if (IsRequireAbort(changeCount, checkForInterrupt))
                {
                    return;
                }
                CySchematic schematic = pending.Dequeue();
                foreach (CyInst inst in schematic.Insts)
                {
                    if (IsRequireAbort(changeCount, checkForInterrupt))
                    {
                        break;
                    }
                    if (inst.ChildSchematic != null)
                    {
                        pending.Enqueue(inst.ChildSchematic);
                        CheckTerminalMismatch(inst);
                    }
                }
            }
        }

        /// <summary>
        /// Gathers component and code dependencies into one set, so a path named by both is checked
        /// once, and adds an UnableToFindDependency notice for each path that does not exist or
        /// whose existence check fails. Nothing is checked without a project manager and current
        /// workspace.
        /// </summary>
        private void CheckDependencies(CyPrjMgmtProjectPrivoNoExe topPrj)
        {
            ISet<string> dependencies = new HashSet<string>();
            CyPrjMgr mgr = CyPrjMgr.GetAppPlugin();
            if (mgr != null)
            {
                CyPrjMgmtWrkspc workspace = mgr.CurrentWrkspc;
                if (workspace != null)
                {
                    dependencies.UnionWith(topPrj.GetComponentDependencies(CyPrjMgmtDependencySetFlags.All));
                    CyErr err;
                    dependencies.UnionWith(workspace.GetCodeDependencies(topPrj.VirtualName, CyPrjMgmtDependencySetFlags.All, out err));
                    foreach (string path in dependencies)
                    {
                        if (!CyFile.Exists(path, out err) || err.IsNotOk)
                        {
                            NorleNo.Common.ProjMgmt.prj.UnableToFindDependency(m_noticeSet, CyPrjMgmtProject.GetProjectId(topPrj), this,
                                new CyDocLoc[0], path, Path.GetFileNameWithoutExtension(path), path);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For each visible instance terminal, looks up the child schematic's terminal with the
        /// same base name and reports when the schematic's terminal is narrower. Example: instance
        /// width 8 against schematic width 4 gives a notice with 8 and 4; equal or wider widths, or
        /// no matching terminal, give none.
        /// </summary>
        private void CheckTerminalMismatch(CyInst inst)
        {
            CySchematic childSchematic = inst.ChildSchematic;
            foreach (CyInstTerminal instTerm in inst.Terminals)
            {
                if (instTerm.IsVisible)
                {
                    CySchematicTerminal schTerm = childSchematic.GetTerminalByBaseName(instTerm.BaseName);
                    if (schTerm != null && schTerm.FullName.Width < instTerm.FullName.Width)
                    {
                        sdb.InstTermTooWide(m_noticeSet, CyInst.GetProjectId(inst.Host), this,
                            new CyDocLoc[] { childSchematic.CreateDocLoc(schTerm), inst.Host.CreateDocLoc(instTerm) },
                            inst.Host.FileName, instTerm.CanonicalName, inst.GetUserGivenName(),
                            instTerm.FullName.Width, schTerm.FullName.Width);
                    }
                }
            }
        }

        /// <summary>
        /// Removes notices owned by this for the project and republishes and displays them at once,
        /// so stale messages disappear before the new elaboration runs; DRC notices owned by
        /// m_instDRCAgent are left in place.
        /// </summary>
        private void PurgeNotices(Guid? projectID)
        {
            m_noticeSet.Purge(null, this, projectID);
            m_noticeSet.Publish(m_noticeReason);
            m_msgMgr.NoticeMgr.Display(m_noticeReason, false);
        }

        /// <summary>
        /// Off the UI thread it posts itself there and returns immediately, so the background loop
        /// does not wait for clients. On the UI thread it skips everything, registered clients
        /// included, when the project, its resource manager or model list is null; otherwise order
        /// is model clients, registered clients, datasheets, then instance DRCs.
        /// </summary>
        private void _runAllClients(List<ICyBGElabClient> clients, CyElabInfo eInfo)
        {
            if (CyApp.Current.InvokeRequired)
            {
                CyApp.Current.BeginInvoke(new Action<List<ICyBGElabClient>, CyElabInfo>(_runAllClients), new object[] { clients, eInfo });
                return;
            }

            CyPrjMgmtProjectPrivoNoExe project = eInfo.Project;
            if (project == null || project.DWRMgr == null || project.DWRMgr.AllModels == null)
            {
                return;
            }

            List<ICyResourceModel> models = new List<ICyResourceModel>(project.DWRMgr.AllModels);
            foreach (ICyResourceModel model in models)
            {
                ICyBGElabClient modelClient = model as ICyBGElabClient;
                if (modelClient != null)
                {
                    RunClient(eInfo, modelClient);
                }
            }
            foreach (ICyBGElabClient client in clients)
            {
                RunClient(eInfo, client);
            }
            UpdateDataSheets(eInfo);
            _runInstDRCCustomizers(eInfo);
        }

        /// <summary>
        /// Marshals synchronously when off the UI thread; when called from _runAllClients it is
        /// already on the UI thread and calls through directly.
        /// </summary>
        private void UpdateDataSheets(CyElabInfo eInfo)
        {
            CyApp app = CyApp.GetCurrentApp();
            if (app.InvokeRequired)
            {
                UpdateDataSheetsDelegate update = new UpdateDataSheetsDelegate(_updateDataSheets);
                IAsyncResult asyncResult = app.BeginInvoke(update, new object[] { eInfo });
                RfrMgr.HandShake.ServerState = CyRfrMgr.CyServerState.WaitingOnForeground;
                app.EndInvoke(asyncResult);
                RfrMgr.HandShake.ServerState = CyRfrMgr.CyServerState.Busy;
                return;
            }
            _updateDataSheets(eInfo);
        }

        /// <summary>
        /// Acts only in a graphical application with a design root, an explorer window and a
        /// project with a resource manager. Documentation paths come from the root's direct
        /// instances and are sorted with CyCompDoc.Compare; design-wide datasheets come from the
        /// component model for the names collected by FindAllElabInsts.
        /// </summary>
        private void _updateDataSheets(CyElabInfo eInfo)
        {
            if (!CyApp.GetCurrentApp().IsGraphical)
            {
                return;
            }
            if (eInfo.Design == null || eInfo.Design.ElabRoot == null)
            {
                return;
            }
            NorleNo.Common.ProjMgmt.GUI.CyExplorerWindow explorer = CyPrjMgr.GetAppPlugin().ExplorerWindow;
            if (explorer == null)
            {
                return;
            }

            List<CyCompDoc> docs = new List<CyCompDoc>();
            CyElabInstBindContext bindContext = new CyElabInstBindContext(eInfo.Project);
            if (eInfo.Project == null || eInfo.Project.DWRMgr == null)
            {
                return;
            }

            ISet<CyCompName> compNames = eInfo != null ? GetInstCompNamesInDesign(eInfo.Design) : new HashSet<CyCompName>();
            IDralaZaModel componentsModel = eInfo.Project.DWRMgr.GetResourceModel<IDralaZaModel>(CyResourceType.Component);
            SortedList<CyCompDoc, string> dwDataSheets = componentsModel != null
                ? componentsModel.GetSortedSelectedValidComponentDataSheets(compNames)
                : new SortedList<CyCompDoc, string>();

            foreach (CyInst inst in eInfo.Design.ElabRoot.Insts)
            {
                CyCompName compName = new CyCompName(inst.ComponentName);
                CyRsltOrErr<List<string>> paths = GetDocumentationPaths(bindContext, inst, compName);
                if (paths.IsOk)
                {
                    foreach (string path in paths.Value)
                    {
                        docs.Add(new CyElabedCompDoc(path, compName, bindContext.ComponentSelector, bindContext.ComponentManager));
                    }
                }
            }
            docs.Sort(new Comparison<CyCompDoc>(CyCompDoc.Compare));
            explorer.UpdateComponentDataSheets(bindContext.ComponentManager, docs);
            explorer.UpdateDwComponentDataSheets(bindContext.ComponentManager, dwDataSheets.Keys);
        }

        /// <summary>
        /// Reports "No datasheet found." when the component master is missing or the provider says
        /// it has no datasheet; otherwise the instance's own path lookup decides, and its message
        /// output is discarded.
        /// </summary>
        public static CyRsltOrErr<List<string>> GetDocumentationPaths(CyInstBindContext bindContext, CyInst inst, CyCompName compName)
        {
            CyLibrary library = bindContext.Library;
            DralaZaelector selector = bindContext.ComponentSelector;
            CyComponentMaster master = library.GetComponentMaster(compName.ComponentName, selector);
            if (master != null && CyDatasheetProvider.HasDatasheet(master, selector, library, false))
            {
                string errMsg;
                return CyInst.GetDocumentationPaths(bindContext, inst, out errMsg);
            }
            return new CyRsltOrErr<List<string>>(new CyErr("No datasheet found."));
        }

        /// <summary>
        /// Provider the background thread uses. Under the lock it copies every workspace project
        /// and selects the executable ones whose name is in the changed set; with no workspace both
        /// lists are empty.
        /// </summary>
        private Tuple<IEnumerable<CyPrjMgmtProjectPrivoNoExe>, IEnumerable<CyPrjMgmtProject>> GetWorkspaceProjects()
        {
            List<CyPrjMgmtProjectPrivoNoExe> changedExeProjects = new List<CyPrjMgmtProjectPrivoNoExe>();
            List<CyPrjMgmtProject> allProjects = new List<CyPrjMgmtProject>();
            lock (m_elabLock)
            {
                if (m_elabState.Workspace != null)
                {
                    allProjects.AddRange(m_elabState.Workspace.AllProjects);
                    foreach (CyPrjMgmtProject project in allProjects)
                    {
                        if (m_elabState.ChangedPrjNames.Contains(project.VirtualName))
                        {
                            CyPrjMgmtProjectPrivoNoExe exeProject = project as CyPrjMgmtProjectPrivoNoExe;
                            if (exeProject != null)
                            {
                                changedExeProjects.Add(exeProject);
                            }
                        }
                    }
                }
            }
            return new Tuple<IEnumerable<CyPrjMgmtProjectPrivoNoExe>, IEnumerable<CyPrjMgmtProject>>(changedExeProjects, allProjects);
        }

        /// <summary>
        /// The callback runs on the background thread, either after the next completed pass or at
        /// the next iteration that finds nothing pending.
        /// </summary>
        public void NotifyWhenElabResultsReady(CyNotifyWhenElabResultsReady waiter)
        {
            lock (m_waiterLock)
            {
                m_waiters.Add(waiter);
            }
        }

        /// <summary>
        /// Polling loop of the background thread; every exception except thread abort is caught so
        /// the loop keeps running.
        /// </summary>
        private void Start()
        {
            Exception crashedException = null;
            bool crashPending = false;
            string prevLoggedMessage = null;
            // Changes counted before the thread started are treated as already handled.
            uint changeCount = m_changeCounter;
            m_lastElabFinishedCounter = changeCount;
            GarreTecFactory factory = GarreTecFactory.GetAppPlugin();
            CyLogMgr logMgr = CyApp.GetCurrentApp().LogMgr;

            while (!m_exited)
            {
                try
                {
                    // The snapshot is taken before the sleep and compared again after it, so a
                    // pass runs only once a full 250 ms goes by with no new change. Example: edits
                    // at 0, 100 and 200 ms keep moving the counter; the pass runs at the first
                    // wake-up that finds it equal to its pre-sleep snapshot.
                    changeCount = m_changeCounter;
                    // A crash caught in the previous iteration is reported here, on the next
                    // iteration.
                    if (crashPending)
                    {
                        crashPending = false;
                        prevLoggedMessage = UpdateBGECrashNotice(crashedException, prevLoggedMessage);
                    }
                    Thread.Sleep(250);

                    bool flushCaches;
                    // The flag is read and cleared in one locked step so each request flushes the
                    // caches once.
                    lock (m_elabLock)
                    {
                        m_wakeupCounter++;
                        flushCaches = m_elabState.FlushCaches;
                        m_elabState.FlushCaches = false;
                    }
                    if (flushCaches)
                    {
                        factory.SchematicFactory.FlushEntries();
                        factory.SymbolFactory.FlushEntries();
                        factory.SchMacroFactory.FlushEntries();
                        m_elabSchMgr.FlushMasters();
                    }

                    // While a suspend is requested the iteration does nothing beyond advancing the
                    // wakeup count, so waiters are not released.
                    if (!RfrMgr.HandShake.IsSuspendRequired())
                    {
                        bool needsElab = m_lastElabFinishedCounter != changeCount;
                        bool changedMeanwhile = changeCount != m_changeCounter;
                        if (needsElab && !changedMeanwhile)
                        {
                            try
                            {
                                RfrMgr.HandShake.ServerState = CyRfrMgr.CyServerState.Busy;
                                // Elaboration notices are retracted before the pass, and ticket
                                // distribution is held until the using block ends.
                                m_msgMgr.NoticeMgr.RetractAll(CyStsMsgNoticeReasons.Elaboration);
                                using (RfrMgr.SuspendDistributeTkts("CyBGElaborator.Start"))
                                {
                                    logMgr.Starting(CyLogAction.BackgroundElaboration);
                                    bool completed = ElabAll(changeCount, m_prjProvider);
                                    logMgr.Finished(CyLogAction.BackgroundElaboration);
                                    // Only a completed pass records its snapshot as finished, so
                                    // changes that arrived during the pass stay pending and an
                                    // interrupted pass is retried. A crash notice left from an
                                    // earlier failure is cleared at this point.
                                    if (completed)
                                    {
                                        if (crashedException != null)
                                        {
                                            crashPending = false;
                                            crashedException = null;
                                            prevLoggedMessage = UpdateBGECrashNotice(crashedException, prevLoggedMessage);
                                        }
                                        m_msgMgr.NoticeMgr.Display(CyStsMsgNoticeReasons.Elaboration, false);
                                        m_lastElabFinishedCounter = changeCount;
                                        HandleWaiters(GetAllResults());
                                        lock (m_elabLock)
                                        {
                                            m_lastSuccessfulWakeupCount = m_wakeupCounter;
                                        }
                                    }
                                }
                            }
                            finally
                            {
                                // The handshake is returned to Idle even when the pass throws.
                                RfrMgr.HandShake.ServerState = CyRfrMgr.CyServerState.Idle;
                            }
                        }
                        else if (!needsElab && !changedMeanwhile)
                        {
                            HandleWaiters(GetAllResults());
                            lock (m_elabLock)
                            {
                                m_lastSuccessfulWakeupCount = m_wakeupCounter;
                            }
                        }
                    }
                }
                catch (ThreadAbortException)
                {
                }
                catch (Exception ex)
                {
                    crashedException = ex;
                    crashPending = true;
                    changeCount = m_changeCounter;
                    m_lastElabFinishedCounter = changeCount;
                }
            }
        }

        /// <summary>
        /// The list is swapped out under the lock and callbacks run outside it, so a callback may
        /// register again for the following round.
        /// </summary>
        private void HandleWaiters(IEnumerable<CyElabInfo> infos)
        {
            List<CyNotifyWhenElabResultsReady> waiters;
            lock (m_waiterLock)
            {
                waiters = new List<CyNotifyWhenElabResultsReady>(m_waiters);
                m_waiters.Clear();
            }
            foreach (CyNotifyWhenElabResultsReady waiter in waiters)
            {
                waiter(infos);
            }
        }

        /// <summary>
        /// With an exception it adds a crash notice every time but writes details to the log only
        /// when the message differs from the last logged one, returning the message to remember;
        /// the same message twice logs once. With null it purges every notice owned by this across
        /// all projects and returns null.
        /// </summary>
        private string UpdateBGECrashNotice(Exception crashedException, string prevLoggedExceptionMessage)
        {
            string loggedMessage;
            if (crashedException != null)
            {
                loggedMessage = prevLoggedExceptionMessage;
                sdb.BGEExceptionOccurred(m_noticeSet, null, this, m_crashedExceptionDocLocs, crashedException.Message);
                if (prevLoggedExceptionMessage != crashedException.Message)
                {
                    CyApp.CurrentLogFileMsgMgr.WriteLine("BGE crash details: ");
                    CyApp.CurrentLogFileMsgMgr.WriteLine(crashedException.ToString());
                    loggedMessage = crashedException.Message;
                }
                m_noticeSet.Publish(CyStsMsgNoticeReasons.BackgroundElaboratorCrash);
                m_msgMgr.NoticeMgr.Display(CyStsMsgNoticeReasons.BackgroundElaboratorCrash, false);
            }
            else
            {
                m_noticeSet.Purge(null, this, null);
                m_noticeSet.Publish(CyStsMsgNoticeReasons.BackgroundElaboratorCrash);
                m_msgMgr.NoticeMgr.Display(CyStsMsgNoticeReasons.BackgroundElaboratorCrash, false);
                loggedMessage = null;
            }
            return loggedMessage;
        }

        /// <summary>
        /// Marshals _getTopSchematics to the UI thread synchronously, showing WaitingOnForeground
        /// in the handshake while it waits.
        /// </summary>
        private Tuple<List<CyElabInfo>, HashSet<string>> GetTopSchematics(CyProjectProvider prjProvider)
        {
            object topSchematics;
            CyApp app = CyApp.GetCurrentApp();
            if (app.InvokeRequired)
            {
                IAsyncResult asyncResult = app.BeginInvoke(new GetSchematics(_getTopSchematics), new object[] { prjProvider });
                RfrMgr.HandShake.ServerState = CyRfrMgr.CyServerState.WaitingOnForeground;
                topSchematics = app.EndInvoke(asyncResult);
                RfrMgr.HandShake.ServerState = CyRfrMgr.CyServerState.Busy;
            }
            else
            {
                topSchematics = _getTopSchematics(prjProvider);
            }
            return topSchematics as Tuple<List<CyElabInfo>, HashSet<string>>;
        }

        /// <summary>
        /// Item1 holds one default info per changed executable project with the best-fit schematic
        /// of its top component, or an empty name when there is none, which Elaborate treats as
        /// nothing to elaborate. Item2 holds the names of every project and drives result pruning.
        /// A suspend request ends Item1 early while Item2 is still filled completely.
        /// </summary>
        private Tuple<List<CyElabInfo>, HashSet<string>> _getTopSchematics(CyProjectProvider prjProvider)
        {
            List<CyElabInfo> infos = new List<CyElabInfo>();
            HashSet<string> projectNames = new HashSet<string>();
            Tuple<IEnumerable<CyPrjMgmtProjectPrivoNoExe>, IEnumerable<CyPrjMgmtProject>> projects = prjProvider();
            if (projects == null)
            {
                return new Tuple<List<CyElabInfo>, HashSet<string>>(infos, projectNames);
            }

            List<CyPrjMgmtProjectPrivoNoExe> exeProjects = new List<CyPrjMgmtProjectPrivoNoExe>(projects.Item1);
            foreach (CyPrjMgmtProjectPrivoNoExe exeProject in exeProjects)
            {
                if (RfrMgr.HandShake.IsSuspendRequired())
                {
                    break;
                }
                string fileName = string.Empty;
                CyPrjMgmtComponent topComponent = exeProject.TopComponent;
                if (topComponent != null)
                {
                    fileName = exeProject.GetBestFitFileForTopComponent(CyComponentRepTypeEnums.SCHEMATIC);
                }
                infos.Add(new CyElabInfo(exeProject, null, fileName, CyErr.Ok, false));
            }
            foreach (CyPrjMgmtProject project in projects.Item2)
            {
                projectNames.Add(project.VirtualName);
            }
            return new Tuple<List<CyElabInfo>, HashSet<string>>(infos, projectNames);
        }

        /// <summary>
        /// Marshals synchronously so the client finishes before the caller goes on.
        /// </summary>
        private void RunClient(CyElabInfo eInfo, ICyBGElabClient client)
        {
            CyApp app = CyApp.GetCurrentApp();
            if (app.InvokeRequired)
            {
                RunClientDelegate run = new RunClientDelegate(_runClient);
                IAsyncResult asyncResult = app.BeginInvoke(run, new object[] { eInfo, client });
                RfrMgr.HandShake.ServerState = CyRfrMgr.CyServerState.WaitingOnForeground;
                app.EndInvoke(asyncResult);
                RfrMgr.HandShake.ServerState = CyRfrMgr.CyServerState.Busy;
                return;
            }
            _runClient(eInfo, client);
        }

        /// <summary>
        /// A throwing client is logged with its type names, so one failure does not stop the
        /// remaining clients.
        /// </summary>
        private void _runClient(CyElabInfo eInfo, ICyBGElabClient client)
        {
            try
            {
                client.Run(eInfo);
            }
            catch (Exception ex)
            {
                m_msgMgr.WriteLine("Elaboration client '{0}.{1}' failed with exception {2}",
                    new object[] { client.GetType().AssemblyQualifiedName, client.GetType().Name, ex });
            }
        }

        /// <summary>
        /// A suspend request always aborts. With checkForInterrupt set it also aborts when the
        /// counter has moved past the snapshot or the plugin is exiting; example: snapshot 4 and
        /// counter 5 gives true.
        /// </summary>
        private bool IsRequireAbort(uint changeCount, bool checkForInterrupt)
        {
            return RfrMgr.HandShake.IsSuspendRequired() || checkForInterrupt && (changeCount != m_changeCounter || m_exited);
        }

        public CyElabSchMgr ElabSchMgr
        {
            get { return m_elabSchMgr; }
        }

        public WellaTo Framework
        {
            get { return m_frameWork; }
        }

        /// <summary>
        /// Looked up from the current application on every access.
        /// </summary>
        private CyRfrMgr RfrMgr
        {
            get { return CyApp.GetCurrentApp().RfrMgr; }
        }

        /// <summary>
        /// The whole batch is handled by the action of its first ticket. Library, component and
        /// dependency changes flush the schematic manager's masters before marking projects
        /// changed; each ticket's project goes through ProjectChanged, which ignores non-executable
        /// projects.
        /// </summary>
        public void ProcessTkt(List<ICyRfrTkt> rfrInfos)
        {
            ICyRfrTkt firstTkt = rfrInfos[0];
            switch (firstTkt.RfrAction)
            {
                case CyRfrMgrAction.LibraryChanged:
                case CyRfrMgrAction.ComponentChanged:
                case CyRfrMgrAction.DependenciesChanged:
                case CyRfrMgrAction.LibraryDependenciesChanged:
                    if (RfrMgr.RefreshRequired(rfrInfos, m_rfrRelatedProjs))
                    {
                        m_elabSchMgr.FlushMasters();
                        foreach (ICyRfrTkt tkt in rfrInfos)
                        {
                            ProjectChanged(CyPrjMgmtProject.GetAsProject(tkt.Project), EventArgs.Empty);
                        }
                    }
                    break;
                case CyRfrMgrAction.ProjectChanged:
                case CyRfrMgrAction.DeviceChanged:
                case CyRfrMgrAction.BuildSettingsChanged:
                case CyRfrMgrAction.TopComponentChanged:
                    if (RfrMgr.RefreshRequired(rfrInfos, m_rfrRelatedProjs))
                    {
                        foreach (ICyRfrTkt tkt in rfrInfos)
                        {
                            ProjectChanged(CyPrjMgmtProject.GetAsProject(tkt.Project), EventArgs.Empty);
                        }
                    }
                    break;
                case CyRfrMgrAction.ModelRefreshed:
                    if (RfrMgr.RefreshRequired(rfrInfos, m_rfrRelatedProjs))
                    {
                        foreach (ICyRfrTkt tkt in CyRfrMgr.GetAllThatContainsReason(rfrInfos, CySsModelRefreshReasons.ModelChanged))
                        {
                            ProjectChanged(CyPrjMgmtProject.GetAsProject(tkt.Project), EventArgs.Empty);
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Previous DRC notices for the project are purged even when there is no design, and that
        /// case returns before publishing. Each enabled instance that bound without error is asked
        /// for its DRC provider, queried inside a CyInstMgr disposed afterwards; provider failures
        /// become customizer-bug messages. Design-wide components selected among the used names are
        /// checked next.
        /// </summary>
        private void _runInstDRCCustomizers(CyElabInfo eInfo)
        {
            m_noticeSet.Purge(null, m_instDRCAgent, eInfo.Project.ProjectID);
            if (eInfo.Design == null)
            {
                return;
            }

            CyElabInstBindContext bindContext = new CyElabInstBindContext(eInfo.Project);
            if (eInfo.Design.ElabRoot != null)
            {
                foreach (CyInst inst in eInfo.Design.FindAllElabInsts())
                {
                    if (!CyInst.ShouldRenderDisabled(inst) && !inst.BindStatus.IsNotOk)
                    {
                        CyInstCustomizerProvider provider;
                        CyErr err = inst.GetCustomizerProvider(bindContext, out provider);
                        if (err.IsNotOk)
                        {
                            sdb.ErrorGettingDRCCustomizer(m_msgMgr, inst.HierName, err.Message);
                        }
                        else
                        {
                            ICyDRCProvider_v1 drcProvider = provider.GetDRCProvider_v1();
                            if (drcProvider != null)
                            {
                                try
                                {
                                    using (CyInstMgr instMgr = new CyInstMgr(inst, bindContext, null))
                                    {
                                        CyDRCProviderArgs args = new CyDRCProviderArgs(instMgr);
                                        IEnumerable<CyDRCInfo_v1> drcs = drcProvider.GetDRCs(args);
                                        GenerateDRCs(eInfo, inst.HierName, inst.CreateDocLoc(), drcs);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    sdb.CustomizerBug(m_msgMgr, inst.ComponentName, "GetDRCs", ex.ToString());
                                }
                            }
                        }
                    }
                }
            }

            // DWRMgr is not null here, because _runAllClients returns early when it is.
            IDralaZaModel componentsModel = eInfo.Project.DWRMgr.GetResourceModel<IDralaZaModel>(CyResourceType.Component);
            ISet<CyCompName> compNames = GetInstCompNamesInDesign(eInfo.Design);
            if (componentsModel != null)
            {
                foreach (CyCompName compName in componentsModel.GetSelectedValidComponents(compNames))
                {
                    string displayName = string.Format("Design Wide Component - {0}", compName.BaseName);
                    List<CyDRCInfo_v1> drcs = GetDwCompDRCs(compName, bindContext, eInfo, m_msgMgr);
                    GenerateDRCs(eInfo, displayName, null, drcs);
                }
            }
            m_noticeSet.Publish(m_noticeReason);
            m_msgMgr.NoticeMgr.Display(m_noticeReason, false);
        }

        /// <summary>
        /// Returns an empty list when the project has no such design-wide component, when GetDRCs
        /// returns null, or when it throws; a throw is also reported as a customizer bug under the
        /// component's display name.
        /// </summary>
        public static List<CyDRCInfo_v1> GetDwCompDRCs(CyCompName compName, CyInstBindContext context, CyElabInfo eInfo, CyStsMsgMgr msgMgr)
        {
            List<CyDRCInfo_v1> drcs = new List<CyDRCInfo_v1>();
            ICyDWComponent_v1 dwComponent = CyInstCustomizerProvider.GetDesignWideComponent_v1(compName, context, eInfo.Project);
            if (dwComponent != null)
            {
                CyDWComponentDRCArgs_v1 args = new CyDWComponentDRCArgs_v1(eInfo);
                try
                {
                    IEnumerable<CyDRCInfo_v1> found = dwComponent.GetDRCs(args);
                    if (found != null)
                    {
                        drcs = new List<CyDRCInfo_v1>(found);
                    }
                }
                catch (Exception ex)
                {
                    string displayName = string.Format("Design Wide Component - {0}", compName.BaseName);
                    sdb.CustomizerBug(msgMgr, displayName, "GetDRCs", ex.ToString());
                }
            }
            return drcs;
        }

        /// <summary>
        /// Each DRC is located by resolving its origin GUID paths in the design, skipping
        /// unresolved ones; the default location is used only when none resolved, and a
        /// component-update-tool location is appended when requested. Error, Warning and Info map
        /// to notices owned by m_instDRCAgent; other types produce nothing.
        /// </summary>
        private void GenerateDRCs(CyElabInfo eInfo, string instHierName, CyDocLoc defaultDocLoc, IEnumerable<CyDRCInfo_v1> drcInfos)
        {
            if (drcInfos != null)
            {
                foreach (CyDRCInfo_v1 drcInfo in drcInfos)
                {
                    List<CyDocLoc> docLocs = new List<CyDocLoc>();
                    if (eInfo != null && eInfo.Design != null)
                    {
                        foreach (string guidPath in drcInfo.Origin)
                        {
                            CyInst inst = eInfo.Design.GetInstByGuidPath(guidPath);
                            if (inst != null)
                            {
                                docLocs.Add(inst.CreateDocLoc());
                            }
                        }
                    }
                    if (docLocs.Count == 0 && defaultDocLoc != null)
                    {
                        docLocs.Add(defaultDocLoc);
                    }
                    if (drcInfo.IncludeComponentUpdateToolInOrigin)
                    {
                        docLocs.Add(CySchematic.CreateDocLocForCut());
                    }

                    switch (drcInfo.Type)
                    {
                        case CyDRCInfo_v1.CyDRCType_v1.Error:
                            sdb.InstDRCError(m_noticeSet, CyElabInfo.GetProjectId(eInfo), m_instDRCAgent, docLocs, instHierName, drcInfo.Message);
                            break;
                        case CyDRCInfo_v1.CyDRCType_v1.Warning:
                            sdb.InstDRCWarning(m_noticeSet, CyElabInfo.GetProjectId(eInfo), m_instDRCAgent, docLocs, instHierName, drcInfo.Message);
                            break;
                        case CyDRCInfo_v1.CyDRCType_v1.Info:
                            sdb.InstDRCInfo(m_noticeSet, CyElabInfo.GetProjectId(eInfo), m_instDRCAgent, docLocs, instHierName, drcInfo.Message);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns an empty set for a null design; instances of the same component collapse into
        /// one entry.
        /// </summary>
        public static ISet<CyCompName> GetInstCompNamesInDesign(CyFullDesign design)
        {
            HashSet<CyCompName> compNames = new HashSet<CyCompName>();
            if (design != null)
            {
                foreach (CyInst inst in design.FindAllElabInsts())
                {
                    compNames.Add(new CyCompName(inst.ComponentName));
                }
            }
            return compNames;
        }

        /// <summary>
        /// Captures the three query objects when constructed, inside the CyInstMgr using block, and
        /// serves them through the versioned interface.
        /// </summary>
        private class CyDRCProviderArgs : ICyDRCProviderArgs_v1
        {
            private ICyInstQuery_v1 m_instQuery;
            private ICyTerminalQuery_v1 m_termQuery;
            private ICyDeviceQuery_v1 m_devQuery;

            public CyDRCProviderArgs(CyInstMgr instMgr)
            {
                m_instQuery = instMgr.GetInstQueryV1();
                m_termQuery = instMgr.GetTerminalQueryV1();
                m_devQuery = instMgr.GetDeviceQueryV1();
            }

            ICyInstQuery_v1 ICyDRCProviderArgs_v1.InstQueryV1
            {
                get { return m_instQuery; }
            }

            ICyTerminalQuery_v1 ICyDRCProviderArgs_v1.TermQueryV1
            {
                get { return m_termQuery; }
            }

            ICyDeviceQuery_v1 ICyDRCProviderArgs_v1.DeviceQueryV1
            {
                get { return m_devQuery; }
            }
        }
    }
}
