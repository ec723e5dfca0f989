/*
 * Launches a component's tuner DLL, either interactively or for automation, and writes the
 * parameters it returns back into the schematic instance. TunerSetup finds the tuner DLL through
 * the instance's component master, copies the instance parameters into a CyTunerParams_v1 and
 * passes them to a startup routine. Both startup routines start a named STA thread at _StartTuner,
 * which loads the DLL in a separate AppDomain through a MarshalByRefObject loader, runs the tuner,
 * and unloads the domain afterward. When the tuner reports success, CommitTunerParams moves the
 * new values to the UI thread and applies them to the instance with an undo entry. The automation
 * path also uses a handshake, so its caller receives the v2 provider together with the tuner
 * thread.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Reflection;
using System.Windows.Forms;

using NorleNo.Common.Base;
using NorleNo.Common.Db;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.ProjMgmt;
using NorleNo.Common.ProjMgmt.Library;
using NorleNo.Framework;
using NorleNo.Extensions.Gde;
using NorleNo.Extensions.Tuner;
using NorleNo.Gde.Common;
using NorleNo.Gde.Schematic;
using NorleNo.JalneMex;

namespace NorleNo.Gde.Tuner
{
    public static class CyTunerStartup
    {
        /// <summary>
        /// Carries everything _StartTuner needs across the thread start as its single object
        /// argument; Handshake is null on the interactive path.
        /// </summary>
        private class CyTunerStartData
        {
            public readonly String AssemblyPath;
            public readonly ICyTunerCommApi_v2 Communications;
            public readonly CyTunerParams_v1   Parameters;

            public String                      InstGuid;
            public String                      EditorPath;
            public ParamCommit                 CommitDelegate;

            public readonly CyTunerAutomationHandshake Handshake;

            public CyTunerStartData(String editor, String guid, String assemblyPath, ICyTunerCommApi_v2 comm, CyTunerParams_v1 parameters, CyTunerAutomationHandshake handshake)
            {
                AssemblyPath = assemblyPath;
                Communications = comm;
                Parameters     = parameters;
                EditorPath     = editor;
                InstGuid       = guid;
                Handshake      = handshake;
            }
        }

        /// <summary>
        /// Lives in the tuner AppDomain; the caller holds only a remoting proxy to it, so the tuner
        /// assembly and the provider it creates are loaded into that domain rather than the calling
        /// one.
        /// </summary>
        private class CyTunerAssemblyLoader : MarshalByRefObject
        {
            /// <summary>
            /// Holds the provider between LoadTunerAssembly and LaunchTuner, so those calls must be
            /// made in that order on the same loader.
            /// </summary>
            private CyTunerProviderBase_v1 m_tuner = null;

            /// <summary>
            /// Returns OK once a concrete subclass of CyTunerProviderBase_v1 has been instantiated,
            /// otherwise a CyAutoErr carrying the reason.
            /// </summary>
            public CyAutoErr LoadTunerAssembly(String path)
            {
                CyAutoErr rslt;
                try
                {
                    Type tunerType = typeof(CyTunerProviderBase_v1);
                    Assembly assembly = Assembly.LoadFrom(path);
                    Type[] types = assembly.GetTypes();

                    foreach (Type t in types)
                    {
                        // Every matching type is instantiated in turn and overwrites m_tuner, so
                        // with two provider classes in one DLL the last one returned by GetTypes
                        // is kept.
                        if (t.IsClass && !t.IsAbstract && t.IsSubclassOf(tunerType))
                        {
                            m_tuner = (CyTunerProviderBase_v1) Activator.CreateInstance(t);
                        }
                    }
                    rslt = (null != m_tuner) ? CyAutoErr.OK : new CyAutoErr(ValleRixResource.TunerNoClass);
                }
                catch (ReflectionTypeLoadException rex)
                {
                    // GetTypes failed for one or more types; the individual loader messages are
                    // joined line by line so the error shows each underlying failure.
                    StringBuilder sb = new StringBuilder();
                    foreach (var exLoad in rex.LoaderExceptions)
                    {
                        sb.AppendLine(exLoad.Message);
                    }
                    rslt = new CyAutoErr(rex, "Error loading {0}: {1}", path, sb.ToString());
                }
                catch (Exception ex)
                {
                    rslt = new CyAutoErr(ex, "Error loading {0}: {1}", path, ex);
                }

                return rslt;
            }

            /// <summary>
            /// Runs the tuner and, when it reports success, returns true with newParameters read
            /// back from it; on false, newParameters stays null.
            /// </summary>
            internal bool LaunchTuner(CyTunerParams_v1 parameters, ICyTunerCommApi_v2 comm, CyTunerAutomationHandshake handshake, out CyTunerParams_v1 newParameters, CyTunerActive ActiveTuners)
            {
                bool ok = false;
                newParameters = null;

                // A v2 provider is used when available; a provider that only derives from v1 takes
                // the second branch below.
                CyTunerProviderBase_v2 provider = m_tuner as CyTunerProviderBase_v2;
                if (null != handshake && null != provider)
                {
                    // Handing the provider to the handshake before launching lets the automation
                    // caller obtain it.
                    handshake.TunerLoadedAndReadyForAutomation(provider);
                }

                // The provider is listed as active only while the launch runs; the finally block
                // removes it even if the launch throws.
                ActiveTuners.AddTuner(provider);
                try
                {
                    if (null != provider && provider.LaunchTuner(parameters, comm, CyTunerGUIMode_v1.GUIMODE_NORMAL))
                    {
                        newParameters = provider.GetParameters();
                        ok = true;
                    }
                    else if (null == provider && null != m_tuner && m_tuner.LaunchTuner(parameters, comm, CyTunerGUIMode_v1.GUIMODE_NORMAL))
                    {
                        newParameters = m_tuner.GetParameters();
                        ok = true;
                    }
                }
                finally
                {
                    ActiveTuners.RemoveTuner(provider);
                }

                return ok;
            }

            /// <summary>
            /// Returning null gives this remoting object an unlimited lease, so the proxy held by
            /// _StartTuner does not expire during a long tuner session.
            /// </summary>
            public override Object InitializeLifetimeService()
            {
                return null;
            }
        }

        /// <summary>
        /// Signature of the callback that writes a tuner's results back to the instance with the
        /// given GUID in the given editor file.
        /// </summary>
        public delegate void ParamCommit(String instId, String editorFile, CyTunerParams_v1 newParameters);

        /// <summary>
        /// Returns as soon as the tuner thread is started; results arrive later through
        /// CommitTunerParams.
        /// </summary>
        public static void StartTuner(CyInst tunerInst)
        {
            TunerSetup(tunerInst, StartTunerAsync);
        }

        /// <summary>
        /// The lambda runs synchronously inside TunerSetup, so tunerRslt and newThread are set by
        /// the time TunerSetup returns; if setup failed before calling it, tunerRslt stays null and
        /// the error result is returned.
        /// </summary>
        public static CyRsltOrErr<CyAutoGdeTunerWrapper> StartTunerAutomation(CyInst tunerInst)
        {
            CyTunerProviderBase_v2 tunerRslt = null;
            Thread newThread = null;
            ICyTunerCommApi_v2 comm = new CyTunerComm();

            TunerSetup(tunerInst, (file, guid, assemblyPath, parameters, paramCommitDelegate) =>
            {
                using (CyTunerAutomationHandshake handshake = new CyTunerAutomationHandshake())
                {
                    var tunerStartData = new CyTunerStartData(file, guid, assemblyPath, comm, parameters, handshake);
                    tunerStartData.CommitDelegate = paramCommitDelegate;

                    // The handshake is prepared before the tuner thread starts, and the returned
                    // object is then used to take the provider that thread hands over.
                    var tunerLoading = handshake.PrepareToLoadTuner();

                    // Now we're ready to actually load the tuner
                    newThread = CyBasic.CreateThreadWithInvariantCulture(_StartTuner);
                    // The tuner shows Windows Forms UI on this thread, which requires a
                    // single-threaded apartment.
                    newThread.SetApartmentState(ApartmentState.STA);
                    newThread.Name = "Tuner";
                    newThread.Start(tunerStartData);

                    // Whatever is acquired here becomes the result; null means no provider was
                    // received.
                    tunerRslt = tunerLoading.AcquireTunerForAutomation();

                    // Given some automation calls a bit of time to run, we're going to let them the tuner catch up
                    // This is needed because the GUI is still being loaded when we get here.  When that happens we'll have out of sync parameters
                    // between the tuner and the device.  Once the GUI is loaded this will not be a problem.
                    Thread.Sleep(5000);
                }
            });
            if (null == tunerRslt)
            {
                return new CyRsltOrErr<CyAutoGdeTunerWrapper>(new CyErr("Unable to start tuner"));
            }
            // The caller gets the provider together with the same comm object the tuner was
            // launched with and the thread running it.
            return new CyRsltOrErr<CyAutoGdeTunerWrapper>(new CyAutoGdeTunerWrapper(tunerRslt, comm as CyTunerComm, newThread));
        }

        /// <summary>
        /// Variant without a handshake; the tuner thread owns the comm object and disconnects it
        /// when the tuner finishes.
        /// </summary>
        private static void StartTunerAsync(String file, String guid, String assemblyPath,  CyTunerParams_v1 parameters, ParamCommit paramCommitDelegate)
        {
            ICyTunerCommApi_v2 comm = new CyTunerComm();
            var tunerStartData = new CyTunerStartData(file, guid, assemblyPath, comm, parameters, null);
            tunerStartData.CommitDelegate = paramCommitDelegate;
            Thread newThread = CyBasic.CreateThreadWithInvariantCulture(_StartTuner);
            newThread.SetApartmentState(ApartmentState.STA);
            newThread.Name = "Tuner";
            newThread.Start(tunerStartData);
        }

        /// <summary>
        /// Any failure, including an exception thrown by startup, is reported through the message
        /// manager rather than thrown to the caller.
        /// </summary>
        private static void TunerSetup(CyInst tunerInst, Action<String, String, String, CyTunerParams_v1, ParamCommit> startup)
        {
            CyErr Err = CyErr.Ok;

            if (null != tunerInst && null != tunerInst.Host)
            {
                CyComponentMaster master = tunerInst.Host.ComponentManager.Library.GetComponentMaster(tunerInst.ComponentName, tunerInst.Host.ComponentSelector);
                if (null != master)
                {
                    String masterPath = master.GetFileName(CyComponentRepTypeEnums.TUNER_DLL);
                    // CyFile.Exists sets Err, but the else branch replaces it with the
                    // file-not-found message, which is also used when masterPath is null.
                    if ((null != masterPath) && CyFile.Exists(masterPath, out Err))
                    {
                        // Not sure if another try catch is needed here, but seems like a good idea for now
                        try
                        {
                            CyTunerParams_v1 paramsData = new CyTunerParams_v1();
                            // Parameters travel as canonical-name and string-value pairs;
                            // CommitTunerParams converts them back using the master's parameter
                            // definitions.
                            foreach (CyParam param in tunerInst.Params)
                            {
                                paramsData.SetParameter(param.CanonicalName, param.ValueAsString);
                            }
                            ParamCommit paramCommitDelegate = CommitTunerParams;
                            String guid = tunerInst.InstGuid;
                            // Host.FileName is the editor path CommitTunerParams later uses to
                            // find or reopen the document.
                            startup(tunerInst.Host.FileName, guid, masterPath, paramsData, paramCommitDelegate);
                        }
                        catch (Exception ex)
                        {
                            Err = new CyErr(ex);
                        }
                    }
                    else
                    {
                        Err = new CyErr(String.Format(ValleRixResource.TunerFileNotFound, masterPath));
                    }
                }
                else
                {
                    Err = new CyErr(ValleRixResource.TunerNullItem);
                }
            }
            else
            {
                Err = new CyErr(ValleRixResource.TunerNullItem);
            }

            if (Err.IsNotOk)
            {
                // A null instance is reported under the name "null".
                gde.TunerCannotBeLoaded(CyApp.GetCurrentApp().MessageManager, tunerInst != null ? tunerInst.GetUserGivenName() : "null", Err.Message);
            }
        }

        /// <summary>
        /// This method is the entry point from the GDE to start a tuner.  It will start an appdomain for the
        /// tuner and create a tuner assembly loader instance in that domain.  This assembly loader will
        /// iterate through all of the types in the assembly indentified by the passed in path.  Once it
        /// identifies one and instantiates it, it is called via the LaunchTuner Call.
        /// </summary>
        /// <param name="data">The parameter data (CyTunerStartData)</param>
        private static void _StartTuner(object data)
        {
            // Declared outside the try so the finally block can unregister the handler and unload
            // the domain whatever point was reached.
            AppDomain tunerAppDomain = null;
            ResolveEventHandler resolveTuner = null;
            CyTunerActive activeTuners = ValleRixPlugin.GetAppPlugin().ActiveTuners;

            try
            {
                CyTunerStartData tunerData = (CyTunerStartData)data;

                // The tuner's own objects reach this domain too (the handler of the status event
                // it subscribes to), which finds the tuner's assembly only at the tuner's path.
                resolveTuner = (sender, args) => AssemblyName.GetAssemblyName(tunerData.AssemblyPath).Name == new AssemblyName(args.Name).Name
                    ? Assembly.LoadFrom(tunerData.AssemblyPath) : null;
                // Registered on the calling domain, not the tuner domain; it compares simple names
                // only and returns null for every other assembly so normal resolution continues.
                AppDomain.CurrentDomain.AssemblyResolve += resolveTuner;

                Type loaderType = typeof(CyTunerAssemblyLoader);
                AppDomain currentDomain = AppDomain.CurrentDomain;
                // The new domain copies the current evidence and setup information so the loader's
                // own assembly resolves the same way there.
                tunerAppDomain = AppDomain.CreateDomain("Tuner AppDomain", currentDomain.Evidence, currentDomain.SetupInformation);
                // Because the loader derives from MarshalByRefObject, this yields a proxy and
                // calls on it run inside the tuner domain.
                CyTunerAssemblyLoader tunerLoader = (CyTunerAssemblyLoader)tunerAppDomain.CreateInstanceAndUnwrap(loaderType.Assembly.FullName, loaderType.FullName);

                CyAutoErr loadRslt = tunerLoader.LoadTunerAssembly(tunerData.AssemblyPath);
                if (loadRslt.IsOk)
                {
                    CyTunerParams_v1 newParameters;
                    if (tunerLoader.LaunchTuner(tunerData.Parameters, tunerData.Communications, tunerData.Handshake, out newParameters, activeTuners))
                    {
                        // Called on the tuner thread; CommitTunerParams itself moves the work to
                        // the UI thread.
                        tunerData.CommitDelegate(tunerData.InstGuid, tunerData.EditorPath, newParameters);
                    }
                }
                else
                {
                    // On a load failure the message is shown from the tuner thread and nothing is
                    // committed.
                    MessageBox.Show(loadRslt.Message, CyCmBaseResources.error);
                }

                // Reached after a tuner run and after a load failure alike.
                tunerData.Communications.Disconnect();
            }
            catch (Exception ex)
            {
                new CyRsltOrErr<CyTunerProviderBase_v1>(new CyErr("Unable to start tuner: " + ex.Message));
                CyApp.CurrentMsgMgr.WriteLine(ex.ToString());
                MessageBox.Show(String.Format(ValleRixResource.TunerCrash, ex.Message), CyCmBaseResources.error);
            }
            finally
            {
                // Removing the handler here keeps repeated launches from stacking resolve handlers
                // on the calling domain.
                AppDomain.CurrentDomain.AssemblyResolve -= resolveTuner;
                if (null != tunerAppDomain)
                {
                    try
                    {
                        // Unload can throw, for example when threads in the domain cannot be
                        // stopped; such failures are swallowed so the tuner thread ends quietly.
                        AppDomain.Unload(tunerAppDomain);
                    }
                    catch (Exception)
                    {
                        // ignore
                    }
                }
            }
        }

        /// <summary>
        /// Runs first on the tuner thread and, through BeginInvoke, again on the UI thread, where
        /// the document work happens.
        /// </summary>
        private static void CommitTunerParams(String instId, String editorPath, CyTunerParams_v1 newParameters)
        {
            CyApp currentApp = CyApp.GetCurrentApp();
            // Without an app form there is no UI thread to marshal to, so the tuned values are
            // dropped after a message.
            if ((null == currentApp) || (null == currentApp.AppForm))
            {
                MessageBox.Show(ValleRixResource.TunerCannotSave);
                return;
            }

            if (currentApp.InvokeRequired)
            {
                // BeginInvoke queues the same call asynchronously, so the tuner thread does not
                // wait for the schematic update.
                currentApp.BeginInvoke(new ParamCommit(CommitTunerParams), instId, editorPath, newParameters);
            }
            else
            {
                var DocMgr = WellaTo.MainFramework.DocumentManager;

                ICyDocument doc;
                // If the editor was closed while the tuner ran, the file is reopened; an open
                // error is reported but the second lookup is still tried.
                DocMgr.TryGetDocument(editorPath, out doc);
                if (null == doc)
                {
                    CyErr err;
                    DocMgr.OpenFile(editorPath, out err);
                    if (err.IsNotOk)
                    {
                        fmk.ErrorOpeningFile(CyApp.CurrentMsgMgr, editorPath, err.Message);
                    }
                    DocMgr.TryGetDocument(editorPath, out doc);
                }

                // A non-schematic document, or an instance no longer found by GUID, leaves the
                // model unchanged without a message.
                CySchematicDocument schematic = doc as CySchematicDocument;
                if (null != schematic)
                {
                    CySchematic model = schematic.Model;
                    CyInst inst = model.GetInstByGuid(instId);
                    if (null != inst)
                    {
                        // looks odd to do this, but for consistency with ICyUndoObj aux data 
                        // free it immediately after using
                        using (ValleRixSessionScope undoScope = ValleRixSessionScope.Create(schematic.UndoStack, schematic.ActiveEditor.UndoHelper))
                        {
                            // The instance is pushed to the undo stack before its parameters
                            // change, so undo restores the values from before tuning.
                            schematic.UndoStack.PushModify(inst, schematic.ActiveEditor.UndoHelper);

                            var updatedParams = new CyParamSet();
                            // Import turns the tuner's name and value strings back into typed
                            // parameters using the definitions of the instance's shared master.
                            updatedParams.Import(newParameters, inst.SharedMaster.ParamDefSet, inst.GetUserGivenName());
                            var ctx = new CyEditorInstBindContext(inst.Host);
                            inst.pvt_SetParams(updatedParams, ctx, true);

                            // Model and connections are refreshed after the parameter change so
                            // dependent schematic data reflects the tuned values.
                            model.MakeAllUpToDate(schematic);
                            model.MakeConnUpToDate();
                        }
                    }
                }
            }
        }
    }
}
