using System;
using System.Collections;
using System.Collections.Generic;
using NorleNo.Common.Base;
using System.Runtime.InteropServices;
using System.Text;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.Library;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Extensions.Common;
using NorleNo.Extensions.Gde;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// Represents the entire design as a tree of schematics and device insts.
    /// </summary>
	public class CyFullDesign 
	{
	    private CyStsMsgMgr m_msgMgr;
	    private CyStsMsgNoticeSet m_noticeSet;

	    private CyFlatDesign m_flatDesign;
	    private CySymbolCache m_symbolFactory;

		public CyFullDesign() : this(null)
		{
		}

	    public readonly object m_cycleErrorAgent = new object();

		public CyFullDesign(CyStsMsgMgr msgMgr)
		{
            if (msgMgr == null)
            {
                if (CyApp.GetCurrentApp() != null)
                {
                    msgMgr = CyApp.CurrentMsgMgr;
                }
                else
                {
                    msgMgr = new CyStsMsgMgr(CyStsMsgLevel.All, CyStsMsgType.Info);
                }
            }
            m_msgMgr = msgMgr;
            m_noticeSet = new CyStsMsgNoticeSet(m_msgMgr);

            GarreTecFactory db = GarreTecFactory.GetAppPlugin();
		    m_symbolFactory = db.SymbolFactory;
		}

		public CySchematic ElabRoot { get; private set; }
		
		/// <summary>
		/// Computed variation when the design was elaborated
		/// </summary>
        public DralaLixProjectVariation ElabVariation { get; private set; }

		public CyBootloaderBuildData ElabBootloaderBuildData { get; private set; }

		public CyBootloadableBuildData ElabBootloadableBuildData { get; private set; }

		public CyInst ElabBootloadableInst { get; private set; }

	    #region Property Bundles
        private Dictionary<string, List<CyInst>> m_bundleIDToInsts;

		/// <summary>
		/// Given a bundle ID, returns all the CyInsts in the FD that provide
		/// the given bundle ID.
		/// </summary>
        /// <param name="bundleID">Bundle ID to search</param>
		/// <returns>All matching instances</returns>
        public IEnumerable<CyInst> GetInstsForBundleID(string bundleID)
		{
            // Cache the dictionary of Bundle ID -> List of CyInst to
            // to optimize. 
            // We generate it if we need it to avoid crawling
		    // every time we elaborate.
            if (m_bundleIDToInsts == null)
            {
                // The cache is built on the first call only and then reused by every later call
                // until the next elaboration. Insts rendered disabled never enter it, so they never provide a
                // bundle.
                m_bundleIDToInsts = new Dictionary<string, List<CyInst>>();
                var bindContext = CreateInstBindContext(ElabRoot);

                foreach (CyInst elabInst in FindAllElabInsts())
                {
                    // Disabled insts are left out so that their customizers are never asked for
                    // bundle IDs.
                    if (CyInst.ShouldRenderDisabled(elabInst) == true)
                    {
                        continue;
                    }
                    
                    // The same bind context, created for the root, is shared by every inst during
                    // this one crawl.
                    this.UpdateBundleIdCacheFor(elabInst, bindContext);
                }
            }

			// Find the matching instances.
			List<CyInst> instances;
			// An unknown bundle ID yields a new empty list that is not stored in the cache, so
			// callers always get a non-null sequence.
			if (!m_bundleIDToInsts.TryGetValue(bundleID, out instances))
			{
				instances = new List<CyInst>();
			}
			
			return instances;
		}

		/// <summary>
		/// Given a bundle ID, return all the CyPropertyBundle's that
		/// match that bundle ID. Each property bundle will contain
		/// the result of the customizer for that component.
		/// </summary>
        /// <param name="bundleID">Bundle ID to search</param>
		public IList<CyPropertyBundle> GetPropertyBundlesFor(string bundleID)
		{
			List<CyPropertyBundle> providedBundles = new List<CyPropertyBundle>();
			
			// Find the corresponding instances and try to get the
			// bundles from their customizers.
			CyElabInstBindContext bindContext = CreateInstBindContext();
			var insts = GetInstsForBundleID(bundleID);

			foreach (CyInst inst in insts)
			{
				CyInstCustomizerProvider custProvider;
				// Insts whose customizer provider cannot be obtained, or that lack the bundle
				// provider interface, are passed over without a message.
				CyErr err = inst.GetCustomizerProvider(bindContext, out custProvider);
				if (err.IsOk)
				{
                    ICyPropertyBundleProvider_v1 bundleProviderV1 = custProvider.GetPropertyBundleProvider_v1();
					if (bundleProviderV1 != null)
					{
                        // Found matching instance, lets get bundles from the customizer.
					    CyPropertyBundleData propertyBundleData = null;
                        // A customizer that throws is reported and gives no bundle. The remaining
                        // insts are still queried, so one faulty component does not block the
                        // others.
                        try
                        {
                            using (var instMgr = new CyInstMgr(inst, bindContext, null))
                            {
                                CyProvidedBundleArgs_v1 requestProvidedBundleArgsV1 =
                                    new CyProvidedBundleArgs_v1(instMgr.GetInstQueryV1(),
                                                                instMgr.GetTerminalQueryV1(),
                                                                bundleID);
                                propertyBundleData = bundleProviderV1.GetPropertyBundle(requestProvidedBundleArgsV1);
                            }
						}
						catch (Exception error)
						{
                            CyInst.GenerateCustomizerExceptionMsg(inst.ComponentName, error, "ICyPropertyBundleProvider_v1.GetPropertyBundle", true);
						}

						// A null result means the customizer offers nothing for this ID, even
						// though it listed the ID.
						if (propertyBundleData != null)
						{
							CyPropertyBundle propertyBundle = 
								new CyPropertyBundle(inst.HierName, inst.ComponentName, inst.InstGuidPath, propertyBundleData);
							providedBundles.Add(propertyBundle);
						}
					}
				}
			}
			
			return providedBundles;
		}

		private void UpdateBundleIdCacheFor(CyInst inst, CyElabInstBindContext bindContext)
		{
			CyInstCustomizerProvider custProvider;
			CyErr err = inst.GetCustomizerProvider(bindContext, out custProvider);
			if (err.IsOk)
			{
                // See if the customizer implements the interface that
			    // allows us to ask what bundles it provides.
			    var bundleProviderV1 = custProvider.GetPropertyBundleProvider_v1();
				if (bundleProviderV1 != null)
				{
                    IEnumerable<string> bundleIDS;
				    using (var instMgr = new CyInstMgr(inst, bindContext, null))
				    {
				        var requestProvidedBundleIDsArgsV1 = 
                            new CyProvidedBundleIDsArgs_v1(instMgr.GetInstQueryV1(), instMgr.GetTerminalQueryV1());
                        // An exception from the customizer is reported as a customizer bug. The
                        // inst then counts as providing no bundle IDs, and the cache build goes
                        // on.
                        try
                        {
                            bundleIDS = bundleProviderV1.GetProvidedBundleIDs(requestProvidedBundleIDsArgsV1);
                        }
                        catch (Exception e)
                        {
                            sdb.CustomizerBug(m_msgMgr, inst.HierName, "GetProvidedBundleIDs", e.ToString());
                            bundleIDS = new string[0];
                        }
				    }

					// A customizer may return null instead of an empty sequence. Both cases add no
					// mapping.
					if (bundleIDS != null)
					{
						// Create Bundle ID to CyInst mapping on the outermost
						// class, so we can reference it later.
						foreach (string bundleId in bundleIDS)
						{
							// Add the Bundle -> CyInst mapping
							List<CyInst> insts;
						    // The list for an ID is created the first time that ID is seen. If an
						    // inst lists the same ID twice, it is added twice and queried twice
						    // later.
						    if (!m_bundleIDToInsts.TryGetValue(bundleId, out insts))
						    {
						        insts = new List<CyInst>();
						        m_bundleIDToInsts[bundleId] = insts;
						    }

						    insts.Add(inst);
						}
					}
				}
			}
		}
		#endregion

		public CyInst GetInstByGuidPath(string guidPath)
		{
			// This is a linear scan over the whole hierarchy on every call. The first inst whose
			// GUID path matches is returned, and null is returned when none matches.
			foreach (CyInst elabInst in FindAllElabInsts())
			{
			    if (elabInst.InstGuidPath == guidPath)
			    {
			        return elabInst;
			    }
			}

		    return null;
		}

		public IEnumerable<CyInst> FindAllElabInsts()
		{
			// With no elaborated root the sequence is empty rather than null.
			if (ElabRoot != null)
			{
				// The walk is breadth-first. Every inst of one schematic is yielded before any
				// inst of its child schematics. Because the iterator is lazy, it reads
				// ChildSchematic at the moment each inst is reached.
				Queue<CySchematic> schematics = new Queue<CySchematic>();
				schematics.Enqueue(ElabRoot);

				while (schematics.Count > 0)
				{
					CySchematic schematic = schematics.Dequeue();

					foreach (CyInst inst in schematic.Insts)
					{
						yield return inst;
						// The child is queued only after its parent inst is yielded. A caller that
						// stops early therefore never visits deeper levels.
						if ( inst.ChildSchematic != null )
						{
							schematics.Enqueue(inst.ChildSchematic);
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns the associated flat design.
		/// </summary>
		public CyFlatDesign FlatDesign
		{
			get { return m_flatDesign; }
		}

	    public CyErr ElaborateForUnitTest(CySchematic elabRoot)
	    {
            CyErr err = CyErr.Ok;
	        CyBGElaborator elaborator = CyBGElaborator.GetAppPlugin();

            // A schematic that is not yet elaborated is copied first, so the caller's schematic is
            // not modified by elaboration.
            if ( !elabRoot.IsElaborated )
            {
                elabRoot = elabRoot.CopyForElaboration(out err);
            }

            // Elaboration runs only if the copy succeeded. Any error from the copy is returned
            // unchanged.
            if (err.IsOk)
            {
                IEnumerable<CyStsMsgNoticeSet> sets;
                err = Elaborate(null, elabRoot, out sets, null, elaborator.ElabSchMgr, false);
            }
            return err;
	    }

		/// <summary>
		/// Elaborate the design by unrolling all the component implementations.
		/// </summary>
		/// <param name="elabRoot">The root schematic of the hierarchy.</param>
		/// <param name="sets">The note sets touched while elaborating.</param>
		/// <param name="agent">Identifies who called elaborate</param>
		public CyErr Elaborate(ICyDcDevice device, CySchematic elabRoot, out IEnumerable<CyStsMsgNoticeSet> sets, object agent, CyElabSchMgr elabSchMgr, bool doChecks)
		{
		    //The context is used to get properties from the instances. It is being created for the root.
		    var bindContext = CreateInstBindContext(elabRoot);

		    //Declared out parameter and initializing it
			ISet<CyStsMsgNoticeSet> returnSets = new HashSet<CyStsMsgNoticeSet>();
		    // The out parameter is assigned first so the caller gets a set even if an exception
		    // escapes below.
		    sets = returnSets;
            ElabRoot = elabRoot;
		    // The flat design from an earlier run is dropped because it no longer matches the new
		    // root. Call Flatten again after elaborating.
		    m_flatDesign = null;
		    m_bundleIDToInsts = null;
            // This is the default when no bootloader or bootloadable inst is found. The final
            // value is chosen after the traversal.
            ElabVariation = DralaLixProjectVariation.Standard;

            //Holds the Schematics to be traversed. 
            Queue<CySchematic> schematics = new Queue<CySchematic>();
		    // The three queues are kept in lockstep. Every enqueue adds one item to each queue and
		    // every dequeue takes one from each, so a schematic, its parent inst and its name path
		    // stay paired.
		    Queue<CyInst> parentInsts = new Queue<CyInst>(); 
            //Holds the hierarchical path of the component instance names.
		    Queue<List<string>> instHierarchies = new Queue<List<string>>();

		    var foundBootloader = false;
            var foundMultiApp = false;
		    var foundLauncher = false;
            ElabBootloadableInst = null;
            ElabBootloaderBuildData = null;
            ElabBootloadableBuildData = null;
		    CyErr err = CyErr.Ok;

			try
			{
				//Enqueue the root schematic. When elaborating recursively, initialize a queue with 
				//the root schematic and evaluate its components and their implementations and enqueue
				//the implementation schematics of the components. Ensure that there is no infinite recursion.
				//Traverse the hierarchy until the leaf level.
                schematics.Enqueue(elabRoot);
			    // The root has no parent inst, so null is queued to keep the queues aligned.
			    parentInsts.Enqueue(null);
                instHierarchies.Enqueue(new List<string>());

                //Purge any old errors reported by the BGE for this design.
                m_noticeSet.Purge(null, null, null);
		        returnSets.Add(m_noticeSet);

				while (schematics.Count > 0)
				{
                    // On a suspend request the traversal stops at once and returns Ok. The notice
                    // sets are already cleared and ElabRoot is already null, so the caller sees an
                    // empty result rather than an error.
                    if (CheckAndHandleBGEAbort(returnSets))
                    {
                        err = CyErr.Ok; //Don't make any noise about aborting the service, as it was intentional.
                        break;
                    }

					CySchematic schematic = schematics.Dequeue();
					CyInst parentInst = parentInsts.Dequeue();
                    List<string> instHierarchy = instHierarchies.Dequeue();

                    //If the current schematic is not elaborated, copy it for elaboration.
                    CyErr copyErr = CyErr.Ok;
                    if (!schematic.IsElaborated)
                    {
                        // On a copy failure err carries that error. The schematic is skipped and
                        // none of its children are visited.
                        schematic = schematic.CopyForElaboration(out copyErr);
                    }                    
                    if ( copyErr.IsNotOk)
                    {
						err = copyErr;
						continue;
                    }


                    returnSets.Add(schematic.NoticeSet);
                    // With doChecks set, a schematic that already has error notices is not
                    // expanded. Its subtree is left out, but the remaining queued schematics are
                    // still processed.
                    if (doChecks && schematic.NoticeSet.CountType(CyStsMsgType.Error) > 0)
                    {
                        err = new CyErr("The schematic {0} contains errors and cannot be elaborated.",
                                        schematic.CompName);
                        continue;
                    }
					// The parent link is set before the insts are walked, because the cycle check
					// below climbs through ParentInst.
					schematic.ParentInst = parentInst;
					if (parentInst != null)
					{
						parentInst.SetElaboration(schematic);
					}

					foreach (CyInst inst in schematic.Insts)
					{
                        if (CheckAndHandleBGEAbort(returnSets))
                        {
                            err = CyErr.Ok;
                            // This break leaves only the inst loop. The outer loop then checks for
                            // a suspend again and exits.
                            break;
                        }

                        // An inst without a shared master is skipped entirely. It takes no part in
                        // bootloader detection, component lookup or the cycle check.
                        if (inst.SharedMaster == null)
						    continue;

					    if (CyInst.ShouldRenderDisabled(inst) == false)
				        {
				            CyBootloaderBuildData bootloaderBuildData;
                            // If several bootloaders exist, the last one visited in breadth-first
                            // order sets the build data and flags. The same applies to
                            // ElabBootloadableInst below.
                            if (IsInstABootloader(inst, bindContext, out bootloaderBuildData))
                            {
                                foundBootloader = true;
                                foundMultiApp = bootloaderBuildData.IsMultiApp;
                                foundLauncher = bootloaderBuildData.IsLauncher;
                                ElabBootloaderBuildData = bootloaderBuildData;
                            }
                            
                            if (IsInstABootloadable(inst, bindContext))
                            {
                                ElabBootloadableInst = inst;
                            }
				        }

                        var componentSelector = bindContext.ComponentSelector;
                        // An explicit device overrides the bind context's selector, so the master
                        // is looked up for that device.
                        if (device != null)
                        {
                            componentSelector = new DralaZaelector(device);
                        }
					    CyComponentMaster master = bindContext.Library.GetComponentMaster(inst.ComponentName,
					                                                                          componentSelector);
						// A missing master is reported on the schematic's notice set, and the inst
						// is skipped without a descent. err is not changed, so this alone does not
						// make the result fail.
						if (master == null)
						{
                            CyDocLoc[] docLocs = new CyDocLoc[]
                            {
                                inst.CreateDocLoc()
                            };

                            sdb.UnableToFindComponent(schematic.NoticeSet, 
                                                      CySsModel.GetProjectId(elabRoot), 
                                                      null, docLocs, schematic.FileName, inst.ComponentName);
						    continue;
						}

						//If any of the parent schematics has the same component name as the current instance
						//it means that we have a cycle. This stops infinite recursion from occurring.
                        var sch = schematic as ICyInstHost;
                        var schName = schematic.CompName;
					    // This walks up the parent chain, comparing the component name of each
					    // ancestor schematic with this inst's component. For example, if A
					    // contains B and B's schematic contains an A, the walk from B's schematic
					    // reaches A and finds the cycle.
					    while (sch != null)
					    {
					        if (schName == inst.ComponentName)
					        {
					            // A cycle sets err but the traversal goes on, so other errors in
					            // the design are still reported. The message goes to the shared
					            // notice set only when a caller agent is given.
					            err = ReportCycleError(inst);
					            if (agent != null)
					            {
					                CyDocLoc docLoc = sch.CreateDocLoc(inst.ShapeName, inst.ShapeName);
					                List<CyDocLoc> docLocs = new List<CyDocLoc>();
					                docLocs.Add(docLoc);

					                sdb.DesignCycle(this.m_noticeSet, CySsModel.GetProjectId(elabRoot), agent, docLocs, inst.ComponentName);
					            }
					            // Leaving the loop keeps sch non-null. That is how the code below
					            // knows a cycle was found, and it prevents descending into the
					            // cyclic schematic.
					            break;
					        }

					        // schName must be read before sch is reassigned, because both values
					        // come from the same ParentInst of the current sch.
					        schName = (sch.ParentInst != null) ? sch.ParentInst.ComponentName : null;
					        sch = (sch.ParentInst != null) ? sch.ParentInst.Host : null;
					    }

					    // If sch == null, then we didn't find cycle in the most common
					    // parent hierarchy rule.  Now we must check implementation to
					    // independently ensure that component is not implemented in-line.
					    if (sch == null)
					    {
                            bool isParentSchNeeded = false;

                            //
                            // Check to see if instance is not rendered or it has bind
                            // errors, and thus surpresses schematic lookup entirely.
                            //
                            if (CyInst.ShouldRenderDisabled(inst) || inst.BindStatus.IsNotOk)
                            {
                                //
                                // Don't need to do anything: CyInst is disabled
                                // and thus any bind errors at this time are
                                // not likely to be real issues either.
                                //
                                isParentSchNeeded = false;
                            }
                            else if (inst.SharedMaster.IsAnnotation)
                            {
                                //
                                // Note: Annotations are not truly final components,
                                // but schematics; though for GUI rendering, they
                                // are treated as a final component due to the annotation
                                // GT's special processing rules.
                                //
                                isParentSchNeeded = false;

                                //
                                // Warn user about poor implementation of annotation,
                                // which is unique to Annotations (meaning special
                                // handling for it).
                                //
                                if (master.HasImplementationRep())
                                {
                                    CyDocLoc[] docLocs = new CyDocLoc[]
                                    {
                                        inst.CreateDocLoc()
                                    };

                                    sdb.AnnotationComponentContainsImplementation(schematic.NoticeSet, 
                                                                                  CySsModel.GetProjectId(elabRoot),
                                                                                  null, docLocs, inst.ComponentName);
                                }
                            }
                            else if (false /* master has no All representation: CyComponentRepTypeEnums lacks it */
                                  || false /* master has no Test representation: CyComponentRepTypeEnums lacks it */
                                  || false /* master has no Deprecated representation: CyComponentRepTypeEnums lacks it */
                                  || false /* master has no Archive representation: CyComponentRepTypeEnums lacks it */)
                            {
                                //
                                // A symbol will not have any representation.
                                // Except when it's deprecated or test.
                                //
                                isParentSchNeeded = false;
                            }
                            else if (master.HasRepresentation(CyComponentRepTypeEnums.SCHEMATIC))
                            {
							    //
                                // Was built as schematic, so need to walk down the hierarchy
                                // to continue to perform the cylic check.
                                //
                                isParentSchNeeded = true;
                            }
                            else if (false /* master has no Expression representation: CyComponentRepTypeEnums lacks it */)
                            {
                                //
                                // The representation required for expression components.
                                // We don't need to recurse into it as it has no sub-components.
                                //
                                isParentSchNeeded = false;
                            }
                            // Verilog implementations are dead ends in the hierarchy tree.
                            else if (master.HasRepresentation(CyComponentRepTypeEnums.VERILOG))
                            {
                                isParentSchNeeded = false;
                            }
                            else
                            {
                                //
                                // Missing representation, which is an error.
                                //
                                err = new CyErr(GarreTecResource.UnableToFindImplementationForBlock, inst.ComponentName, schematic);
                                CyDocLoc[] docLocs = new CyDocLoc[]
                                {
                                    inst.CreateDocLoc()
                                };

                                sdb.UnableToFindImplementation(schematic.NoticeSet, CySsModel.GetProjectId(elabRoot),
                                                               null, docLocs, schematic.FileName, inst.ComponentName, 
                                                               schematic.CompName);
                                continue;
                            }

                            //
                            // Recursion down is needed only for schematic representations
                            // to continue to be able to catch their hierarchy cycle detections.
                            // For non schematic representations, such as symbols, we
                            // can stop the descent down the hierarchy.
                            //
                            if (isParentSchNeeded)
                            {
                                string fileName = master.GetFileName(CyComponentRepTypeEnums.SCHEMATIC);
                                
                                // The path is copied for each child so that siblings do not share
                                // or extend one list. For example, root path [] with inst "U1"
                                // gives ["U1"] for that child only.
                                var parentInstHierarchy = new List<string>(instHierarchy);
                                parentInstHierarchy.Add(inst.GetUserGivenName());
                                
                                //GetSchematic won't report invalid param values, so the
                                //implementation params are checked here per instance.
                                bool hasParamErrors = false;
                                // The first parameter with errors is enough to skip the descent.
                                // No error is set here, because the parameter itself carries the
                                // report.
                                foreach (CyParam param in inst.ActiveParams.Params)
                                {
                                    if (param.ErrorCount > 0)
                                    {
                                        hasParamErrors = true;
                                        break;
                                    }
                                }
                                if ( !hasParamErrors)
                                {
                                    if (CheckAndHandleBGEAbort(returnSets))
                                    {
                                        err = CyErr.Ok;
                                        break;
                                    }

                                    // A root whose project is not this project type gives a null
                                    // project to GetSchematic.
                                    var prj = (ElabRoot != null) ? ElabRoot.Project.Project as CyPrjMgmtProjectPrivoNoExe : null;
                                    // GetSchematic may overwrite err even when it succeeds. So an
                                    // earlier error in this same pass can be replaced.
                                    var parentSch = elabSchMgr.GetSchematic(prj, fileName, inst, parentInstHierarchy, out err);

                                    if (parentSch != null)
                                    {
                                        schematics.Enqueue(parentSch);
                                        parentInsts.Enqueue(inst);
                                        instHierarchies.Enqueue( parentInstHierarchy );
                                    }
                                    else
                                    {
                                        // A schematic that fails to load sets err, but the
                                        // traversal continues with the other queued schematics.
                                        err = new CyErr(GarreTecResource.UnableToLoadSchematicFromDisk, fileName);
                                    }
                                }
                            }
					    }
					}
				}

                bool foundBootloadable = (ElabBootloadableInst != null);
                if (foundBootloadable)
                {
                    // The exclude size is the sum over every inst providing the bundle, for
                    // example 16 + 32 = 48. The sum is a uint, so in an unchecked context it wraps
                    // past 4294967295.
                    uint checksumExcludeSize = 0;
                    var bundles = GetPropertyBundlesFor("CHECKSUM_EXCLUDE_SIZE_BUNDLE");
                    foreach (var bundle in bundles)
                    {
                        checksumExcludeSize += bundle.GetProperty<uint>("CHECKSUM_EXCLUDE_SIZE");
                    }
                    ElabBootloadableBuildData = GetBootloadableBuildDataFromInst(ElabBootloadableInst, bindContext, checksumExcludeSize);
                }

                //
                // Determine Variation
                //
                if (foundBootloader)
                {
                    if (foundMultiApp)
                    {
                        if (foundLauncher)
                        {
                            ElabVariation = DralaLixProjectVariation.Launcher;
                        }
                        else
                        {
                            ElabVariation = (foundBootloadable)
                                                  ? DralaLixProjectVariation.LoadableAndBootloader
                                                  : DralaLixProjectVariation.MultiAppBootloader;
                        }
                    }
                    else
                    {
                        if (foundLauncher)
                        {
                            ElabVariation = DralaLixProjectVariation.Launcher;
                        }
                        else
                        {
                            ElabVariation = (foundBootloadable)
                                                  ? DralaLixProjectVariation.LoadableAndBootloader
                                                  : DralaLixProjectVariation.Bootloader;
                        }
                    }
                }
                else
                {
                    ElabVariation = (foundBootloadable)
                                          ? DralaLixProjectVariation.Loadable
                                          : DralaLixProjectVariation.Standard;
                }
			}
			finally
			{
			    // Do some cleanup to break the cycles left around due to parenting.
                // We need to be sure to do this even when doing some early errors.
			    while (schematics.Count > 0)
			    {
			        CySchematic schematic = schematics.Dequeue();
			        schematic.Disentangle();
			    }
			}

		    return err;
		}

		private CyErr ReportCycleError(CyInst inst)
		{
		    string name = inst.ComponentName;

		    // The arguments are the user-given name, the component name and the host file, which
		    // yields lines such as "    top.cysch has U1 (component A)".
		    const string msg = "    {2} has {0} (component {1})\n";
		    StringBuilder sb = new StringBuilder();

			CyInst parentInst = inst.Host.ParentInst;
            sb.AppendFormat(msg, inst.GetUserGivenName(), inst.ComponentName, inst.Host.FileName);

			// The walk stops at the ancestor with the same component name, so only the insts that
			// form the cycle are listed. A null parent ends the walk at the root.
			while (parentInst != null && parentInst.ComponentName != name)
			{
				// Each line is inserted at the front, so the listing runs from the outermost inst
				// of the cycle down to the one that closes it.
				sb.Insert(0, String.Format(msg, parentInst.GetUserGivenName(), parentInst.ComponentName, parentInst.Host.FileName));

				parentInst = parentInst.Host.ParentInst;
			}
			
			string buf = string.Format("Design hierarchy error. A cycle has been found between one or more component implementations.\n{0}", sb.ToString());
		    return new CyErr(buf);
		}

        /// <summary>
        /// When the BGE is busy servicing a query, it may be the case that we
        /// need to suspend it's work for a period, usually for performing
        /// UI events which take priority. BGE-based services must call this
        /// to check if UI wants a suspension, and if so, to relinquish control.
        /// </summary>
        /// <returns>True iff BGE-based service is to proceed no further, and to
        /// explicitly check work out of itself and leave it to the UI handshake
        /// handler to pick-back up the work once UI is done.</returns>
        private bool CheckAndHandleBGEAbort(ICollection<CyStsMsgNoticeSet> sets)
        {
            // Without a current application there is no suspend request to honour.
            var app = CyApp.GetCurrentApp();
            if (app == null)
            {
                return false;
            }
            var rfrMgr = app.RfrMgr;

            if (!rfrMgr.HandShake.IsSuspendRequired())
            {
                return false; //We're ok running
            }

            // The caller's set is cleared in place, so the notice sets gathered so far are
            // discarded along with the elaboration.
            sets.Clear();
            ElabRoot = null;
            m_flatDesign = null;
            //Don't report errors, as we intentionally want to be stopped in this case.
            return true; //Suspend the BGE service.

        }

        private static CyElabInstBindContext CreateInstBindContext(CySchematic root)
        {
            // A root that is not in this project type gives the context a null project.
            var prj = root.Project.Project as CyPrjMgmtProjectPrivoNoExe;
            CyElabInstBindContext context = new CyElabInstBindContext(prj);
            return context;
        }

        // Helper method for creating CyElabInstBindContext. 
        public CyElabInstBindContext CreateInstBindContext()
        {
            return CreateInstBindContext(ElabRoot);
        }

        /// <summary>
        /// Check if the given inst is a bootloader.
        /// </summary>
        /// <param name="inst"></param>
        /// <param name="context"></param>
        /// <param name="data"></param>
        public static bool IsInstABootloader(CyInst inst, CyInstBindContext context,
                                      out CyBootloaderBuildData data)
        {
            bool isBootloader = false;
            data = null;

            ICyBootloaderProvider_v1 bootloaderProvider;
            CyInstCustomizerProvider provider;
            var err = inst.GetCustomizerProvider(context, out provider);
            // Without a customizer the inst is never treated as a bootloader, even if its
            // component would otherwise qualify.
            if (err.IsOk && provider.HasCustomizer)
            {
                bootloaderProvider = provider.GetBootloaderProvider_v1();
                
                if (bootloaderProvider != null)
                {
                    using (CyInstMgr instMgr = new CyInstMgr(inst, context))
                    {
                        CyLoaderLoadableArgs loadableArgs = 
                            new CyLoaderLoadableArgs(instMgr.GetInstQueryV1());
				        
                        CyBootloaderData_v1 bootloaderData = null;

                        CyCustErr custErr;
                        try
                        {
                            // An exception from the customizer is turned into a failed result, so
                            // the inst is then not a bootloader.
                            custErr = bootloaderProvider.GetBootloaderData(loadableArgs, out bootloaderData);
                        }
                        catch (Exception e)
                        {
                            string msg =
                                CyInst.GenerateCustomizerExceptionMsg(inst, e,
                                                                      "ICyBootloaderProvider_v1.GetBootloaderData");
                            custErr = new CyCustErr(e, msg);
                        }
				    
                        if (custErr.IsOk)
                        {
                            isBootloader = true;

                            var comm = bootloaderData.SelectedCommunicationComponent;
                            // The display texts of the communication choice are mapped to fixed
                            // tokens. Both spellings of the custom interface map to the same
                            // token, and any other value is kept as given.
                            if (CyBasic.StringEqual("None, launcher only", comm))
                            {
                                comm = "LAUNCHER_ONLY";
                            }
                            if (CyBasic.StringEqual("Custom interface", comm) || CyBasic.StringEqual("Custom_Interface", comm))
                            {
                                comm = "CUSTOM_IO";
                            }
                            // Only the Default type defers to the instance parameter. The MultiApp
                            // type is multi-app without reading it.
                            var multiApp = (bootloaderData.BootloaderType == CyBootloaderType_v1.Default)
                                                    ? QueryIsBootloaderMultiAppFromParam(inst)
                                                    : (bootloaderData.BootloaderType == CyBootloaderType_v1.MultiApp);
                            var launcher = (bootloaderData.BootloaderType == CyBootloaderType_v1.Launcher);
                            var copier = bootloaderData.CopierEnabled;

                            data = new CyBootloaderBuildData(bootloaderData.Version, (byte)bootloaderData.CommunicationChecksum,
                                                             inst.HierName, comm, multiApp, launcher, copier);
                        }
                    }
                }
            }

            return isBootloader;
        }

        /// <summary>
        /// A static method for finding CyInsts that hold multi-app enabling.
        /// Performs no writing to Project in accomplishing this.
        /// </summary>
        /// <param name="bootloader">CyInst that is (presumed) bootloader.</param>
        /// <returns>True iff instance indicates multi-app enabling.</returns>
        public static bool QueryIsBootloaderMultiAppFromParam(CyInst bootloader)
        {
            if (bootloader == null)
            {
                return false;
            }

          var retValue = bootloader.GetParamValue<bool>("multiAppBootloader");
          // This reads Value directly, so the result follows whatever the parameter query holds
          // for "multiAppBootloader".
          return retValue.Value;
        }

	    /// <summary>
	    /// Gets the bootloadable build data of the given inst.
	    /// </summary>
	    /// <param name="inst"></param>
	    /// <param name="bindContext"></param>
	    /// <returns>Null if the inst provides no bootloadable data.</returns>
	    public static CyBootloadableBuildData GetBootloadableBuildDataFromInst(CyInst inst, CyInstBindContext bindContext, uint checksumExcludeSize,
            out string bootloadableInstName, out CyDocLoc bootloadableDocLoc)
		{
            bootloadableInstName = null;
            bootloadableDocLoc = null;

		    ICyBootloadableProvider_v1 bootloader;
		    CyInstCustomizerProvider provider;
		    var err = inst.GetCustomizerProvider(bindContext, out provider);
		    if (err.IsOk && provider.HasCustomizer)
		    {
		        bootloader = provider.GetBootloadableProvider_v1();

		        if (bootloader != null)
		        {
		            using (CyInstMgr instMgr = new CyInstMgr(inst, bindContext, null))
		            {
                        // The name and location are set as soon as a provider exists, even if the
                        // data request then fails. Callers can still point to the inst when null
                        // is returned.
                        bootloadableInstName = inst.GetUserGivenName();
                        bootloadableDocLoc = inst.CreateDocLoc();
                        CyLoaderLoadableArgs loadableArgs =
					        new CyLoaderLoadableArgs(instMgr.GetInstQueryV1());
				            
						CyBootloadableData_v1 bootloadableData = null;

						CyCustErr custErr;
						try 
						{
							custErr = bootloader.GetBootloadableData(loadableArgs, out bootloadableData);
						}
						catch (Exception e)
						{
							string msg =
								CyInst.GenerateCustomizerExceptionMsg(inst, e,
                                                                      "ICyBootloadableProvider_v1.GetBootloadableData", true);
							custErr = new CyCustErr(e, msg);
						}
				    
						if (custErr.IsOk)
						{
                            // The custom start address is widened to ulong, and the summed exclude
                            // size from the caller is passed through unchanged.
                            return new CyBootloadableBuildData(bootloadableData.BootloaderHexFilePath, bootloadableData.BootloaderElfFilePath,
                                bootloadableData.UseDefaultStartAddress, bootloadableData.CustomStartAddress,
                                bootloadableData.ID, bootloadableData.Version, bootloadableData.CustomID, checksumExcludeSize);
				        }
		            }
                }
            }

            return null;
        }

        /// <summary>
        /// This overload is for callers that do not need the inst name or location.
        /// </summary>
        public static CyBootloadableBuildData GetBootloadableBuildDataFromInst(CyInst inst,
            CyInstBindContext bindContext, uint checksumExcludeSize)
        {
            string bootloadableInstName;
            CyDocLoc  bootloadableDocLoc;
            return GetBootloadableBuildDataFromInst(inst, bindContext, checksumExcludeSize, out bootloadableInstName, 
                out bootloadableDocLoc);

        }

        /// <summary>
        /// This only checks that the provider interface exists. The customizer is never asked for
        /// data here, so an inst can pass this check and still yield null build data.
        /// </summary>
        public static bool IsInstABootloadable(CyInst inst, CyInstBindContext bindContext)
        {
            CyInstCustomizerProvider provider = null;
            CyErr err = inst.GetCustomizerProvider(bindContext, out provider);
            if (err.IsOk && provider.HasCustomizer)
        {
                ICyBootloadableProvider_v1 bootloader = provider.GetBootloadableProvider_v1();
				if (bootloader != null)
			    {
                    return true;
                }
        }

            return false;
        }

        /// <summary>
        /// Converts the current elaborated schematic to a flat list of
        /// primitive component instances, plus the connectivity between those
        /// instances.
        /// </summary>
        public void Flatten()
        {
            // Each call replaces the earlier flat design with a new one built from the current
            // ElabRoot.
            m_flatDesign = new CyFlatDesign();
            m_flatDesign.GenerateFlatDesign(ElabRoot);
        }

        /// <summary>
        /// Static method that check for null throughout the hierarchy and
        /// safely construct a project ID from the hierarchy.
        /// </summary>
        /// <param name="fullDesign">Design ot convert.</param>
        /// <returns>Null if null values, or valid project ID from design.</returns>
        public static Guid? GetProjectId(CyFullDesign fullDesign)
        {
            // Each link is checked in order, so a design without a root or project gives null
            // rather than throwing.
            if (fullDesign != null
                && fullDesign.ElabRoot != null
                && fullDesign.ElabRoot.Project != null
                && fullDesign.ElabRoot.Project.Project != null)
            {
                return fullDesign.ElabRoot.Project.Project.ProjectID;
            }

            return null;
        }

	}

	/// <summary>
	/// Shared base class for schematics, instances, and nets; i.e. those
	/// objects which are Db-serialized to a data storage.
	/// </summary>
	[CySerializable]
	[Guid("95B4FB76-4707-4D19-89F1-239C2955D90C")]
	public abstract class CyElabBase
	{
        #region Construction

		protected CyElabBase()
		{
		}
        protected CyElabBase(CyArchiver ar)
        {
            // The archiver is accepted only so that subclasses can chain to this constructor
            // during deserialization.
            ZalroVio.SuppressUnused( ar );
        }

        #endregion

        #region Properties

        public abstract string CanonicalName { get; }

        #endregion

	}

}
