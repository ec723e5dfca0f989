/*
 * Keeps one schematic's instances, wires, schematic terminals, sheet connectors and annotations,
 * each in an active list or a disabled list chosen by whether the sheet it lands on is disabled.
 * The public Insert and Remove methods record undo and then call InsertCommon or RemoveCommon, and
 * the undo-host methods reuse those same helpers so undo records no new steps. On load,
 * DeserializationFixup upgrades older archive versions first. PostDeserializeFixup_DoWork then
 * re-links owners, re-keys instances, loads formal parameters from the symbol, purges dead signals
 * and may run wire cleanup. Wire cleanup drains the merge-candidate set and merges overlapping
 * collinear wires, for at most 20 rounds.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Text;
using NorleNo.Common.Base;
using NorleNo.Common.GdeGfxlib;
using NorleNo.Common.ProjMgmt;
using NorleNo.Common.ProjMgmt.Library;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.Db.GarreTec.Properties;
using NorleNo.Framework;


namespace NorleNo.Common.Db.GarreTec
{
    // The GarreTec Schematic

    [Guid("34A069BC-F7A7-42c8-A25A-4CB0D2497DE4")]
    [CyTypeMapper]
    [CySerializable(Version = GarreTec.CySchematic.CURRENT_VERSION)]
    [DebuggerDisplay("Schematic: CompName={CompName} InstCount={InstCount} SignalCount={SignalCount} *TermCount={TerminalCount} WireCount={WireCount}")]
    public class CySchematic : 
        CySsModel,
        ICyUndoHost<CyInst>,
        ICyUndoHost<CyWire>,
        ICyUndoHost<CySchematicTerminal>,
        ICyUndoHost<CySheetConn>,
        ICyUndoHost<CySheetUndoInfo>,
        ICyRfrReceivingClient,
        ICyInstHost,
        ICyHdlNameProvider,
        ICyParamsDocument,
		ICyComponentUpdateDocument
    {
        /// <summary>
        /// Handler id carried by the document locations that CreateDocLocForCut builds, so those
        /// locations can be told apart from ordinary schematic locations.
        /// </summary>
        public static readonly Guid CUT_DOCLOC_HANDLER_GUID = new Guid("25B05C18-0CD3-435F-824B-28B467A773CF");

        /// <summary>
        /// Archive version written with this class. DeserializationFixup compares the archived
        /// version against 2, 3, 6, 7 and 8, and PostDeserializeFixup_DoWork runs an extra upgrade
        /// when it is below 9.
        /// </summary>
        private const uint CURRENT_VERSION = 9;

        /// <summary>
        /// SetupDocProps registers these four document-property keys, and UpdateCachedValues
        /// deliberately passes over them.
        /// </summary>
        [CyNonSerializable]
        public const string SheetCountKey = "Doc.PageCount";
        [CyNonSerializable]
        public const string ActiveSheetNameKey = "Doc.PageName";
        [CyNonSerializable]
        public const string ActiveSheetNumberKey = "Doc.PageNumber";
        [CyNonSerializable]
        public const string SchematicTitleKey = "Doc.SchematicTitle";

        /// <summary>
        /// Active instances keyed by user-given name. The key must track the instance's name:
        /// NotifyNameChange re-keys on rename, and loading repairs keys that no longer match.
        /// </summary>
        private CyDictionary<string, CyInst> m_insts;
        /// <summary>
        /// Items placed on a disabled sheet are parked in these disabled lists instead of the
        /// active ones. Each RemoveCommon tries the disabled list first and only then touches the
        /// active list.
        /// </summary>
        private CyVector<CyInst> m_disabledInsts;
        private CyVector<CySchematicTerminal> m_terminals;
        private CyVector<CySchematicTerminal> m_disabledTerminals;
        private CyVector<CyWire> m_wires;
        private CyVector<CyWire> m_disabledWires;
        private CyVector<CySheetConn> m_sheetConns;
        private CyVector<CySheetConn> m_disabledSheetConns;
        private CyVector<CyCrate> m_disabledAnnotations;

        /// <summary>
        /// Not archived, so both constructors create it. Every connectivity query and cleanup in
        /// this class goes through it.
        /// </summary>
        [CyNonSerializable]
        private CyConnMgr m_connMgr;
        /// <summary>
        /// Set only on copies made by CopyForElaboration, where it points back to the schematic
        /// that was copied.
        /// </summary>
        [CyNonSerializable]
        private CySchematic m_sourceSchematic;
        [CyNonSerializable]
        private CyInst m_parentInst;
        [CyNonSerializable]
        private CyEditInstParams m_editInstParamDelegate;
        /// <summary>
        /// Formal parameters taken from the symbol's defaults. This is null when the constructor
        /// skipped PopulateFormalsFromSymbol, and it is never left null once that method has run.
        /// </summary>
        [CyNonSerializable]
        private CyParamSet m_params;
        /// <summary>
        /// The symbol file name and its last-write time from the previous load.
        /// PopulateFormalsFromSymbol compares them with the current ones to skip re-copying an
        /// unchanged symbol.
        /// </summary>
        [CyNonSerializable]
        private string m_cachedSymbolFileName;
        [CyNonSerializable]
        private DateTime m_symbolLastWrite;
        /// <summary>
        /// True only while WireCleanup is running.
        /// </summary>
        [CyNonSerializable]
        private bool m_isInCleanup;
        /// <summary>
        /// Set by DeserializationFixup for archives older than version 6, and consumed once by
        /// PostDeserializeFixup_DoWork, which then runs a full wire cleanup.
        /// </summary>
        [CyNonSerializable]
        private bool m_cleanupNeeded;
        [CyNonSerializable]
        private bool m_isElaborated;
        [CyNonSerializable]
        private bool m_isElabMaster;
        /// <summary>
        /// Comma-joined list of distinct substituted fonts gathered from terminal and wire
        /// annotations while loading.
        /// </summary>
        [CyNonSerializable]
        private string m_substitutedFonts;
        [CyNonSerializable]
        private string m_replaceFont;

        /// <summary>
        /// Overwritten with the archived class version in DeserializationFixup.
        /// PostDeserializeFixup_DoWork reads it to decide whether the version-9 upgrade is needed.
        /// </summary>
        private uint m_oldCdVersion = CURRENT_VERSION;

        /// <summary>
        /// These objects serve only as identity tags. Notices are filed under them, so
        /// NoticeSet.Purge with a given agent drops just that category, such as terminal-mismatch
        /// notices.
        /// </summary>
        [CyNonSerializable]
        private readonly object m_agent_TermMismatch = new object();
        /// <summary>
        /// Used as a set, so the int value carries nothing. Adding the same connectable again is
        /// harmless because AddOrReplace is used. Outside an undo apply the set must be empty for
        /// SetIsModifiedSanityCheck to pass.
        /// </summary>
        [CyNonSerializable]
        private CyDictionary<ICyConnectable, int> m_mergeCandidates = new CyDictionary<ICyConnectable, int>();
        [CyNonSerializable]
        private object m_agent_invisibleInst = new object();
        [CyNonSerializable]
        private object m_agent_missingFont = new object();
        [CyNonSerializable]
        private object m_agent_visExpr = new object();

        #region Constructor(s) & creator functions

        #region Constructor(s)
        /// <summary>
        /// Builds empty collections and the connection manager. Formals come from the symbol only
        /// when both a file name and a project exist. Document properties are created before the
        /// sheet events are subscribed, and the schematic registers for project-change tickets
        /// last.
        /// </summary>
        public CySchematic(string blockName, ICyComponentManager mgr, string canonicalFileName) : base(blockName, mgr, canonicalFileName)
        {
            m_insts = new CyDictionary<string, CyInst>();
            m_disabledInsts = new CyVector<CyInst>();
            m_terminals = new CyVector<CySchematicTerminal>();
            m_disabledTerminals = new CyVector<CySchematicTerminal>();
            m_wires = new CyVector<CyWire>();
            m_disabledWires = new CyVector<CyWire>();
            m_sheetConns = new CyVector<CySheetConn>();
            m_disabledSheetConns = new CyVector<CySheetConn>();
            m_disabledAnnotations = new CyVector<CyCrate>();
            m_connMgr = new CyConnMgr(this);
            m_parentInst = null;
            m_editInstParamDelegate = null;
            m_cachedSymbolFileName = null;
            m_symbolLastWrite = default(DateTime);

            // Hack (Oct 17, 2004): FileName can be null for a default project being loaded, when we prime the pump.
            if (FileName != null && Project != null)
            {
                // An editor bind context resolves the symbol through this schematic's own project
                // library.
                CyEditorInstBindContext hack = new CyEditorInstBindContext(this);
                PopulateFormalsFromSymbol(true, hack);
            }

            // Must come before the sheet handlers are attached: UpdateSheetCountDocProp sets the
            // sheet-count property's value without a null check.
            SetupDocProps();

            SheetMgr.SheetAdded += SheetMgr_SheetAdded;
            SheetMgr.SheetRemoved += SheetMgr_SheetRemoved;

            RegisterForRfrEvents();
        }

	    /// <summary>
	    /// Returns true when the parameter set was replaced from the symbol, or when the symbol has
	    /// gone and non-empty parameters were dropped. When not forced and the symbol's file name
	    /// and UTC write time both match the cached values, nothing is copied and the result is
	    /// false.
	    /// </summary>
	    public bool PopulateFormalsFromSymbol(bool forceUpdate, CyInstBindContext bindContext)
	    {
			bool didUpdate = false;

	        CyParamSet prev = m_params;

			CySymbol sym = GetSymbol(this, bindContext);
			if (sym != null)
			{
				string newFileName = sym.FileName;

                DateTime newLastWrite;
                // The UTC write time is compared with the cached one, so editing and saving the
                // symbol file counts as a change even when its path stays the same.
                CyFile.GetLastWriteTimeUtc(newFileName, out newLastWrite);
                if (forceUpdate || newFileName != m_cachedSymbolFileName || newLastWrite != m_symbolLastWrite)
				{
					m_cachedSymbolFileName = newFileName;
					m_symbolLastWrite = newLastWrite;
					didUpdate = true;

					// A deep copy keeps edits to this schematic's formals out of the symbol's
					// shared default set.
					m_params = sym.DefaultParams.DeepCopy();
	                EvaluateParamsAfterCopy(sym, this, bindContext);
				}	
			}
			else
			{
                // With no symbol, an update is reported only if there were parameters to lose. A
                // null or empty previous set gives false.
                didUpdate = (prev != null && prev.Count != 0);
                m_params = null;

                m_cachedSymbolFileName = null;
                m_symbolLastWrite = default(DateTime);
			}

			// After this point callers may rely on Params being non-null.
			if (m_params == null)
			{
				m_params = new CyParamSet();
			}

			// This compares references, not contents. Any new copy, or the empty set made after a
			// symbol vanished, counts as changed and triggers re-evaluation of every annotation.
			if (forceUpdate || (prev != m_params))
			{
				EvaluateAllAnnotations();
			}

	        return didUpdate;
	    }

		/// <summary>
		/// To be used when symbol has been freshly loaded and sym.DefaultParams has been assigned
		/// to host.EvaluationDocument.Params
		/// </summary>
		/// <param name="sym"></param>
		/// <param name="host"></param>	/// <param name="bindContext"></param>
		internal static void EvaluateParamsAfterCopy(CySymbol sym, ICyInstHost host, CyInstBindContext bindContext)
		{
			// Apply the proper param expressions from the definition.
			foreach (CyParam param in host.ParamEvaluationDocument.Params.Params)
			{
				// Parameters with no matching definition keep whatever expression they already
				// had. Only those that match a definition are reset to its default.
				CyParamDef paramDef = sym.ParamDefSet[param.CanonicalName];
				if (paramDef != null)
					param.Expression = paramDef.DefaultExpr;
			}

			// Evaluate the formals.  This will properly fix dependent
			// formal expressions.
			//
			ICyExprContext context = CreateParamEvalContext(host, bindContext);
			// The same chained context serves as both evaluation contexts, so dependent formals
			// resolve against this document first and then the symbol.
			host.ParamEvaluationDocument.Params.EvaluateParams(context, context, sym.ParamDefSet, bindContext);
		}
		
		/// <summary>
		/// The chain looks names up in the schematic and then in its symbol.
		/// </summary>
		private static ICyExprContext CreateParamEvalContext(ICyInstHost host, CyInstBindContext bindContext)
        {
            var chain = new CySchematicWithSymbolChain(host, bindContext);
            return chain;
        }

		/// <summary>
		/// Empties the current set before replacing it, so any other holder of that set object sees
		/// it emptied. Parameters passed in take precedence; otherwise the symbol is read with a
		/// forced update.
		/// </summary>
		public void PopulateFormalsForElaboration(CyInstBindContext bindContext, CyParamSet schDocParams)
		{
			if (m_params != null)
			{
				m_params.ClearParams();
			}

		    if (schDocParams != null)
		    {
		        m_params = schDocParams.DeepCopy();
		        return;
		    }

			PopulateFormalsFromSymbol(true, bindContext);
		}

		/// <summary>
		/// Returns null when there is no bind context or library, when the component is not found
		/// or has no symbol view, or when the shared symbol model fails to load. The component is
		/// looked up by the host's CompName together with the bind context's selector.
		/// </summary>
		public static CySymbol GetSymbol(ICyInstHost host, CyInstBindContext bindContext)
		{
			CySymbol sym = null;

			var factory = GarreTecFactory.GetAppPlugin();
			if (bindContext != null && bindContext.Library != null)
			{
				CyComponentMaster comp = bindContext.Library.GetComponentMaster(host.ParamEvaluationDocument.SsModel.CompName, bindContext.ComponentSelector);
				if (comp != null && comp.HasRepresentation(CyComponentRepTypeEnums.SYMBOL))
				{
					string symName = comp.GetFileName(CyComponentRepTypeEnums.SYMBOL);
					CyRsltOrErr<CySymbol> res = factory.SymbolFactory.AcquireSharedModel(symName);
					if (!res.IsNotOk)
						sym = res.Value;
				}
			}
			return sym;
		}
        #endregion Constructor(s)

        #region Constructor(s) for archive

        /// <summary>
        /// Used by CopyForElaboration, which fills in every collection itself.
        /// </summary>
        private CySchematic()
        {
        }

        #endregion Constructor(s) for archive
        #endregion Constructor(s) & creator functions

        #region Refresh
        /// <summary>
        /// Runs for project-change tickets. Symbol-related reason bits force a re-read of the
        /// formals. A SOURCE-only reason re-reads them only when the symbol's file or write time
        /// changed. Wire cleanup and notice publishing follow any change, and the model-updated
        /// event and modified counter follow only a symbol change.
        /// </summary>
        public new void pvt_Refresh(CySsModelRefreshReasons reason)
        {
            // Refresh for user symbol or source changes.
            CySsModelRefreshReasons symbolChanges = (reason & CySsModelRefreshReasons.SYMBOL_USERS) |
                                                    (reason & CySsModelRefreshReasons.SYMBOL_DEVELOPERS) |
                                                    (reason & CySsModelRefreshReasons.SYMBOL_SOURCE);

            CySsModelRefreshReasons sourceChanges = reason & CySsModelRefreshReasons.SOURCE;
            bool symbolChanged = false;

			if (symbolChanges != CySsModelRefreshReasons.NONE || sourceChanges != CySsModelRefreshReasons.NONE)
            {
                // Example: with reason equal to SOURCE alone the first argument is false, so the
                // result is true only if the symbol file name or time differs from the cached
                // pair.
                symbolChanged |= PopulateFormalsFromSymbol(symbolChanges != CySsModelRefreshReasons.NONE, new CyEditorInstBindContext(this));
            }

	        bool mustRebindChain;
			// Instances are refreshed even when no symbol bit is set. They may ask for the binding
			// chain to be rebuilt through mustRebindChain.
			symbolChanged |= CyInst.Refresh(reason, Insts, out mustRebindChain);

			EvaluateAllAnnotations();

            if (symbolChanged || mustRebindChain)
            {
                MakeAllUpToDate(null);
                PublishNoticesViaEditor();
            }

            if (symbolChanged)
            {
                OnModelUpdated(EventArgs.Empty);
                BumpModifiedCounter();
            }
        }
        #endregion Refresh
        #region Preferences

        /// <summary>
        /// Assigning a new editor supporter immediately re-applies the preference-driven styles to
        /// every active item.
        /// </summary>
        public override IDrateZaupporter EditorSupporter
        {
            get { return base.EditorSupporter; }
            set
            {
                base.EditorSupporter = value;
                SetPreferenceDrivenStyles();
            }
        }

        /// <summary>
        /// Only active items are restyled. Disabled wires and sheet connectors get their styles
        /// when they are enabled again, in EnableWire and EnableSheetCon.
        /// </summary>
        public override void SetPreferenceDrivenStyles()
        {
            // Set the styles for Symbol Terminals
            foreach (CySchematicTerminal term in Terminals)
            {
                term.TermShape.SetupStyles();
            }

            // Set the style for Sheet Connects
            foreach (CySheetConn conn in this.SheetConns)
            {
                conn.SheetConnShape.SetupStyles();
            }

            // Set our Instance Terminal styles
            foreach (CyInst inst in this.Insts)
            {
                foreach (CyInstTerminal instTerm in inst.Terminals)
                {
                    instTerm.TermShape.SetupStyles();
                }
            }

            // Set the wires styles.
            foreach (CyWire wire in this.Wires)
            {
                wire.SetupStyles();
            }
        }
        #endregion Preferences
        #region Insts and Wires (and namings thereof)

        #region Instance and Terminal Agents
        /// <summary>
        /// Exposed so other code can file notices under the same tag and have them purged together
        /// with this schematic's own.
        /// </summary>
        public object InvisibleInstAgent
        {
            get { return m_agent_invisibleInst; }
        }
        public string ReplaceFont { get { return m_replaceFont; } }

        public string SubstitutedFonts { get { return m_substitutedFonts; } }

        public object MissingFontAgent
        {
            get { return m_agent_missingFont; }
        }

        public object VisExprAgent
        {
            get { return m_agent_visExpr; }
        }

        #endregion Instance and Terminal Agents
        /// <summary>
        /// True only when the project is a CyPrjMgmtProjectPrivoNoExe whose top component's display
        /// name equals CompName exactly, compared with ordinal string equality.
        /// </summary>
        public bool IsTopSchematic
        {
            get
            {
                // a space in the SsModel.CompName unfairly disqualifies a non-topComponent
                var s2 = Project as CyPrjMgmtProjectPrivoNoExe;
                return s2 != null && s2.TopComponent != null  && s2.TopComponent.DisplayName == CompName;
            }
        }

        /// <summary>
        /// Names are compared case-insensitively. An exact duplicate and a name that differs only
        /// in case produce different messages, and both count as in use.
        /// </summary>
        /// <summary>
        /// Whether a wire may take the name: a well-formed net name that no instance uses.
        /// </summary>
        public bool IsAssignableWireName(string name)
        {
            CyErr err;
            return IsAssignableWireName(name, out err);
        }

        /// <summary>
        /// The name must first parse as a net name; the parser's error is returned as it stands. It
        /// must then not collide with an instance name in any letter case. Example: with an
        /// instance "Clk", the name "clk" fails with the differs-only-in-case message.
        /// </summary>
        public bool IsAssignableWireName(string name, out CyErr err)
        {
            GarreTecName wireName = new GarreTecName(name, GarreTecNameType.NETNAME);
            err = wireName.Error;
            if (err.IsNotOk)
            {
                return false;
            }
            if (IsInUseInstName(wireName.BaseName, out err))
            {
                return false;
            }
            err = CyErr.Ok;
            return true;
        }

        /// <summary>
        /// Scans every key using ordinal case-insensitive comparison and stops at the first hit. An
        /// exact match and a case-only match both return true but carry different messages.
        /// </summary>
        public bool IsInUseInstName(string name, out CyErr err)
        {
            foreach (var key in m_insts.Keys)
            {
                if (0 == string.Compare(key, name, StringComparison.OrdinalIgnoreCase))
                {
                    if (name == key)
                    {
                        err = new CyErr(CyResult.ERROR_IN_USE, "The name '{0}' is already in use as an instance name.", name);
                        return true;
                    }
                    err = new CyErr(CyResult.ERROR_IN_USE, "The name '{0}' differs only in case from an already in use instance name, '{1}'.", name, key);
                    return true;
                }
            }
            err = CyErr.Ok;
            return false;
        }

        /// <summary>
        /// Checks are ordered: instance names, then formal parameter names, then the base model's
        /// names. The first error found is returned.
        /// </summary>
        public override CyErr IsInUseHdlName(string canonicalBaseName)
        {
            CyErr err;
            if (IsInUseInstName(canonicalBaseName, out err))
                return err;

            if (m_params != null && m_params.IsNameInUse(canonicalBaseName, out err))
                return err;

            return base.IsInUseHdlName(canonicalBaseName);
        }

        #region Instances

        /// <summary>
        /// Counts active instances only; instances on disabled sheets are not included.
        /// </summary>
        public int InstCount
        {
            get
            {
                return m_insts == null ? 0 : m_insts.Count;
            }
        }

        public IEnumerable<CyInst> Insts
        {
            get { return m_insts.Values; }
        }

		/// <summary>
		/// Lazy enumeration that matches sheets by reference. Disabled instances are never yielded.
		/// </summary>
		public IEnumerable<CyInst> GetInstsForSheet(CySheet sheet)
		{
			foreach (var inst in m_insts.Values)
				if (inst.Carton.Sheet == sheet)
					yield return inst;
		}

        /// <summary>
        /// Undo is registered even when the instance ends up in the disabled list.
        /// </summary>
        public CyErr InsertInst(CyInst inst)
        {
            SetUndoObj(inst);
            return InsertCommon(inst);
        }

        private CyErr InsertCommon(CyInst inst)
        {
            // On a disabled sheet the instance is only parked. It is not keyed by name,
            // pvt_Inserted is not called, and no achievement is logged.
            if (IsSheetToInsertOnDisabled(inst.Carton))
            {
                m_disabledInsts.Add(inst);
                return CyErr.Ok;
            }
            CyErr result = inst.pvt_Inserted(this);
            // The indexer replaces silently: an existing instance with the same name is dropped
            // from the dictionary without pvt_Remove.
            m_insts[inst.GetUserGivenName()] = inst;

	        WellaTo.LogAchievement(CyAchievement.InstPlaced);

	        return result;
        }

        /// <summary>
        /// This method can only be called during elaboration for versions of the code Washington and
        /// higher.
        /// </summary>
        /// <param name="inst"></param>
        /// <returns></returns>
        public CyErr JamInInstDuringElab(CyInst inst)
        {
            inst.pvt_setHost(this);

            CyErr err;
            if (inst.GetUserGivenName() == null)
                err = new CyErr("Invalid instance name: NULL");
            else if (m_insts.ContainsKey(inst.GetUserGivenName()))
                err = new CyErr("Duplicate instance found: " + inst.GetUserGivenName());
            else
            {
                m_insts[inst.GetUserGivenName()] = inst;
                err = CyErr.Ok;
            }
            return err;
        }

        /// <summary>
        /// Undo is unregistered only when removal succeeded and this is not an elaborated copy.
        /// </summary>
        public CyErr RemoveInst(CyInst inst)
        {
            CyErr res = RemoveCommon(inst);
            if (res.IsOk && !IsElaborated)
                UnsetUndoObj(inst);
            return res;
        }

        /// <summary>
        /// The disabled list is checked first, and an instance removed from it gets no pvt_Remove.
        /// Active removal goes by the instance's current user-given name, so a name that no longer
        /// matches its key gives a not-found error.
        /// </summary>
        private CyErr RemoveCommon(CyInst inst)
        {
            CyErr res = CyErr.Ok;

            bool removeInDisabledList = m_disabledInsts.Remove(inst);

            if (!removeInDisabledList)
            {
                if (m_insts.Remove(inst.GetUserGivenName()))
                {
                    inst.pvt_Remove();
                }
                else
                {
                    res = new CyErr("Inst with name '{0}' not found in schematic.", inst.GetUserGivenName());
                }
            }
            return res;
        }

        /// <summary>
        /// Exact, case-sensitive key lookup, unlike IsInUseInstName.
        /// </summary>
        public CyInst GetInstByName(string canonicalName)
        {
			CyInst inst;
            return m_insts.TryGetValue(canonicalName, out inst) ? inst : null;
        }

        /// <summary>
        /// Linear scan over active instances. The first instance whose GUID string is equal is
        /// returned, or null if none matches.
        /// </summary>
        public CyInst GetInstByGuid(string guid)
        {
            foreach (CyInst inst in m_insts.Values)
            {
                if (inst.InstGuid == guid)
                {
                    return inst;
                }
            }
            return null;
        }
      
        /// <summary>
        /// Uses the shared HDL name counters, which CopyForElaboration copies so names made in a
        /// copy continue the same sequence.
        /// </summary>
        public string GetAvailableNetName()
        {
            return CyCentralHdlNameHelper.GetAvailableNetName(this, m_hdlNameCounters);
        }
        #endregion Instances
        #region Wires
        public int WireCount
        {
            get
            {
                return m_wires == null ? 0 : m_wires.Count;
            }
        }

        public IEnumerable<CyWire> Wires
        {
            get { return m_wires; }
        }

        /// <summary>
        /// Marks a connectable whose wires need merging. WireCleanup consumes the set through
        /// GetExpandedMergeCandidates.
        /// </summary>
        public void AddMergeCandidate(ICyConnectable connectable)
        {
            m_mergeCandidates.AddOrReplace(connectable, 0);
        }

        public void RemoveMergeCandidate(ICyConnectable connectable)
        {
            m_mergeCandidates.Remove(connectable);
        }

        public void ClearMergeCandidates()
        {
            m_mergeCandidates.Clear();
        }

        /// <summary>
        /// Consumes the candidate set. Connectivity is brought up to date first so neighbour
        /// enumeration is current. For each candidate, its own wire (when it is a wire shape) and
        /// every wire shape connected to it are collected. A wire touching two candidates appears
        /// twice; WireCleanup tolerates this through its dictionaries.
        /// </summary>
        private CyWire[] GetExpandedMergeCandidates()
        {
            CyLogMgr logMgr = CyApp.GetCurrentApp().LogMgr;
            logMgr.Starting(CyLogAction.MANUAL_1);
#region LoopOptimization
            List<CyWire> expandedSelection = new List<CyWire>();
            MakeConnUpToDate();
            //make sure we are done with make connection before wire cleanup.
            logMgr.Latching(CyLogAction.MANUAL_1, "MakeConnUpToDate");

            foreach (ICyConnectable c in m_mergeCandidates.Keys)
            {
                CyWireShape wireShape = c as CyWireShape;

                if (wireShape != null)
                {
                    expandedSelection.Add(wireShape.Wire);
                }

                if (c.pvt_ConnNode != null)
                {
                    foreach (ICyConnectable conn in c)
                    {
                        CyWireShape ws = conn as CyWireShape;
                        if (ws != null)
                        {
                            expandedSelection.Add(ws.Wire);
                        }
                    }
                }
            }

            logMgr.Latching(CyLogAction.MANUAL_1, "CollectWireNeighbors");

            CyWire[] retVal = new CyWire[expandedSelection.Count];
            expandedSelection.CopyTo(retVal, 0);
            // Clearing here makes each call a drain. The cleanup loop ends once a round adds no
            // new candidates.
            ClearMergeCandidates();
#endregion

            logMgr.Latching(CyLogAction.MANUAL_1, "CreateArrayAndClearList");
            logMgr.Finished(CyLogAction.MANUAL_1);
            return retVal;
        }

		/// <summary>
		/// Returns the same wire so calls can be chained.
		/// </summary>
		public CyWire InsertWire(CyWire wire)
        {
            SetUndoObj(wire);
            InsertCommon(wire);

			return wire;
        }

        public void RemoveWire(CyWire wire)
        {
            RemoveCommon(wire);
            UnsetUndoObj(wire);
        }

        /// <summary>
        /// Only active wires accept ownership. A wire parked on a disabled sheet is not owned until
        /// EnableWire re-inserts it.
        /// </summary>
        private void InsertCommon(CyWire wire)
        {
            if (IsSheetToInsertOnDisabled(wire.Carton))
            {
                m_disabledWires.Add(wire);
            }
            else
            {
                m_wires.Add(wire);
                wire.AcceptOwner();
            }
        }

        /// <summary>
        /// A wire found in the disabled list was never given ownership, so RejectOwner is skipped
        /// for it.
        /// </summary>
        private void RemoveCommon(CyWire wire)
        {
            bool removeInDisabledList = m_disabledWires.Remove(wire);

            if (!removeInDisabledList)
            {
                wire.RejectOwner();
                m_wires.Remove(wire);
            }
        }
        #endregion Wires
		
        #region Annotations
        /// <summary>
        /// An annotation is parked only when its sheet is disabled and ShouldDisableCrate agrees.
        /// Annotations off the default layer, or on the sheet's disabled overlay, go to the base
        /// collection even on a disabled sheet.
        /// </summary>
        protected override void InsertCommon(CyCrate crate)
        {
            if (IsSheetToInsertOnDisabled(crate.Carton) && ShouldDisableCrate(crate, GetSheetToInsertOn(crate.Carton)))
            {
                m_disabledAnnotations.Add(crate);
            }
            else
            {
                base.InsertCommon(crate);
            }
        }

        protected override void RemoveCommon(CyCrate crate)
        {
            bool removeInDisabledList = m_disabledAnnotations.Remove(crate);

            if (!removeInDisabledList)
            {
                base.RemoveCommon(crate);
            }
        }
        #endregion Annotations
        #region Sheets

        /// <summary>
        /// A null sheet, meaning no carton sheet and no active sheet, counts as enabled.
        /// </summary>
        private bool IsSheetToInsertOnDisabled(CyCarton carton)
        {
            CySheet sheet = GetSheetToInsertOn(carton);
            return sheet != null && sheet.Disabled;
        }

        /// <summary>
        /// The carton's own sheet wins; otherwise the active sheet is used. This lets an item with
        /// no sheet yet land on whatever sheet is being edited.
        /// </summary>
        private CySheet GetSheetToInsertOn(CyCarton carton)
        {
            CySheet sheet = carton != null && carton.Sheet != null
                                ? carton.Sheet
                                : SheetMgr != null && SheetMgr.ActiveSheet != null
                                        ? SheetMgr.ActiveSheet
                                        : null;
            return sheet;
        }

		#endregion
        #region Terminals
        /// <summary>
        /// Counts active schematic terminals only.
        /// </summary>
        public int TerminalCount
        {
            get
            {
                return m_terminals == null ? 0 : m_terminals.Count;
            }
        }

        public IEnumerable<CySchematicTerminal> Terminals
        {
            get { return m_terminals; }
        }

        /// <summary>
        /// Matches the canonical name exactly and returns the first match, or null.
        /// </summary>
        public CySchematicTerminal GetTerminal(string name)
        {
            foreach (CySchematicTerminal term in m_terminals)
            {
                if(term.CanonicalName == name)
                {
                    return term;
                }
            }
            return null;
        }

        /// <summary>
        /// Same scan as GetTerminal, but compares BaseName.
        /// </summary>
        public CySchematicTerminal GetTerminalByBaseName(string name)
        {
            foreach (CySchematicTerminal term in Terminals)
            {
                if (term.BaseName == name)
                {
                    return term;
                }
            }
            return null;
        }

		public CySchematicTerminal InsertTerminal(CySchematicTerminal term)
        {
            SetUndoObj(term);
            InsertCommon(term);
			return term;
        }

        public void RemoveTerminal(CySchematicTerminal term)
        {
            RemoveCommon(term);
            UnsetUndoObj(term);
        }

        /// <summary>
        /// Model must be set before InsertSignalCreator. Every active insertion re-runs
        /// CheckSymSchTermMatch, which loads the symbol and rebuilds the terminal-mismatch notices.
        /// </summary>
        internal void InsertCommon(CySchematicTerminal term)
        {
            if (IsSheetToInsertOnDisabled(term.Carton))
            {
                m_disabledTerminals.Add(term);
            }
            else
            {
                m_terminals.Add(term);
                
                term.Model = this;
                term.InsertSignalCreator();
                
                term.AcceptOwner();
                
                CheckSymSchTermMatch();
            }
        }

        /// <summary>
        /// Active removal undoes the insert steps in reverse order and then re-checks the symbol
        /// match. A disabled terminal is only dropped from its list.
        /// </summary>
        internal void RemoveCommon(CySchematicTerminal term)
        {
            bool removeInDisabledList = m_disabledTerminals.Remove(term);

            if (!removeInDisabledList)
            {
                term.RejectOwner();
                
                term.RemoveSignalCreator();
                
                m_terminals.Remove(term);

                CheckSymSchTermMatch();
            }
        }
        #endregion Terminals
        #region Sheet Connects
        public int SheetConnCount
        {
            get
            {
                return m_sheetConns == null ? 0 : m_sheetConns.Count;
            }
        }

        public IEnumerable<CySheetConn> SheetConns
        {
            get { return m_sheetConns; }
        }

        public CySheetConn InsertSheetConn(CySheetConn sc)
        {
            SetUndoObj(sc);
            InsertCommon(sc);
            return sc;
        }

        public void RemoveSheetConn(CySheetConn sc)
        {
            RemoveCommon(sc);
            UnsetUndoObj(sc);
        }

        /// <summary>
        /// As with wires, only active sheet connectors accept ownership.
        /// </summary>
        internal void InsertCommon(CySheetConn sc)
        {
            if (IsSheetToInsertOnDisabled(sc.Carton))
            {
                m_disabledSheetConns.Add(sc);
            }
            else
            {
                m_sheetConns.Add(sc);
                sc.AcceptOwner();
            }
        }

        internal void RemoveCommon(CySheetConn sc)
        {
            bool removeInDisabledList = m_disabledSheetConns.Remove(sc);

            if (!removeInDisabledList)
            {
                sc.RejectOwner();
                m_sheetConns.Remove(sc);
            }
        }
        #endregion Sheet Connects
        #endregion Insts and Wires (and namings thereof)
        #region Archival 

        /// <summary>
        /// Archive constructor. Collections come from the archive. Sheet-event subscription happens
        /// in DeserializationFixup, which runs after this.
        /// </summary>
        protected CySchematic(CyArchiver ar) : base(ar)
        {
            m_connMgr = new CyConnMgr(this);
            RegisterForRfrEvents();
        }

		/// <summary>
		/// Annotation evaluation stays suspended for the whole method, and every early return
		/// resumes it first. The order matters: owners and undo are linked, instance keys repaired,
		/// formals loaded, then the base and per-instance steps run, signals are purged and
		/// connectivity rebuilt, followed by DRCs, an optional wire cleanup, the symbol match check
		/// and version upgrades.
		/// </summary>
		public override CyErr PostDeserializeFixup_DoWork(string path, CyInstBindContext bindContext, CyParamSet schDocParams)
        {
		    // Need to suspend the Formal/Actual Map to notify the Editor that the Annotations were added back into the Gde.
		    // Without this the editor get double Undo commands.
		    SuspendAnnotationEvaluation();

            // Loaded wires have no undo registration or ownership yet, so each gets both here.
            if (m_wires != null)
            {
                foreach (CyWire wire in m_wires)
                {
                    SetUndoObj(wire);
                    wire.AcceptOwner();
                }
            }

            if (m_sheetConns != null)
            {
                foreach (CySheetConn sc in m_sheetConns)
                {
                    SetUndoObj(sc);
                    sc.AcceptOwner();
                }
            }

            if (Terminals != null)
            {
                foreach (CySchematicTerminal term in m_terminals)
                {
                    term.Model = this;
                    SetUndoObj(term);
                    term.AcceptOwner();

                    // Add the SigSeg.
                    CySigSeg sigSeg = GrabSigSeg(term.CanonicalName);
                    // Every terminal holds one reference on its signal segment. PurgeDeadSigSegs
                    // later removes segments still at zero.
                    sigSeg.RefCount += 1;
                }
            }

			if (ComponentSelector == null)
			{
				ResumeAnnotationEvaluation();
				return new CyErr("Unable to find component selector for file: '{0}'\n", path);
			}

			if (String.IsNullOrEmpty(CompName))
            {
                ResumeAnnotationEvaluation();
                return new CyErr("Schematic is not in a component.");
            }

            #region Insts deserialization
            // Mismatched keys are collected first and changed afterwards, because the dictionary
            // cannot be modified while it is being enumerated.
            List<string> invalidKeys = null;
            foreach (string key in m_insts.Keys)
            {
                CyInst inst = GetInstByName(key);

                SetUndoObj(inst);

                if (key != inst.GetUserGivenName())
                {
                    if (invalidKeys == null)
                    {
                        invalidKeys = new List<string>(m_insts.Count);
                    }
                    invalidKeys.Add(key);
                }
            }
            if (invalidKeys != null)
            {
                foreach (string key in invalidKeys)
                {
                    CyInst inst = m_insts[key];
                    m_insts.Remove(key);

                    // Ensure there isn't an entry for the correct name.  If the
                    // SCHEMATIC WAS DAMAGED somehow, then there may be two entries
                    // which we should ignore.
                    //
                    if (!m_insts.ContainsKey(inst.GetUserGivenName()))
                        m_insts[inst.GetUserGivenName()] = inst;
                }
            }

            // Disabled items also need undo registration. Disabled instances go through their own
            // disabled-sheet step instead of the full one run further down.
            foreach (CyInst inst in m_disabledInsts)
            {
                SetUndoObj(inst);
                inst.PostDeserializeFixupForInstOnDisabledSheet(bindContext);
            }

			foreach (CyWire wire in m_disabledWires)
			{
				SetUndoObj(wire);
			}

			foreach (CySchematicTerminal st in m_disabledTerminals)
			{
				SetUndoObj(st);
				st.PostDeserializeFixup();
			}

			foreach (CySheetConn sc in m_disabledSheetConns)
			{
			    SetUndoObj(sc);
			}

			foreach (CyCrate anno in m_disabledAnnotations)
			{
				SetUndoObj(anno);
			}

					#endregion Insts deserialization
					#region Signal postdeserialization
					// Formals are loaded only when a bind context exists. Parameters handed in for
					// elaboration take precedence over reading the symbol.
					if (bindContext != null)
			{
                if (schDocParams != null)
                {
                    PopulateFormalsForElaboration(bindContext, schDocParams);
                }
				else
                {
                    PopulateFormalsFromSymbol(true, bindContext);
                }
			}

		    // The base step runs after the formals are in place. On error, evaluation is resumed
		    // before returning.
		    CyErr err = base.PostDeserializeFixup_DoWork(path, bindContext, schDocParams);
            if (err.IsNotOk)
            {
                ResumeAnnotationEvaluation();
                return err;
            }

			// The first instance that fails aborts the load with its error; later instances are
			// not processed.
			foreach (CyInst inst in m_insts.Values)
			{
				err = inst.PostDeserializeFixup(bindContext);
                if (err.IsNotOk)
                {
                    ResumeAnnotationEvaluation();
                    return err;
                }
            }

            foreach (CySchematicTerminal term in Terminals)
            {
                term.PostDeserializeFixup();
            }

            // Candidates added while loading are discarded so they do not feed the cleanup below.
            ClearMergeCandidates();
            // Order: dead signals are purged (this also cleans the connection manager),
            // connectivity is rebuilt, then zero-reference segments are dropped before the signal
            // DRCs run.
            PurgeDeadSignals();
            MakeConnUpToDate();
            #endregion Signal postdeserialization
            PurgeDeadSigSegs();

            ConnMgr.RunSignalDRCs();

			// Scan the wires to update the merge candidates appropriately.
			if (m_cleanupNeeded)
			{
				foreach (CyWire wire in Wires)
				{
					AddMergeCandidate(wire.WireShape);
				}

				WireCleanup(null);

				// Gotta redraw our ShapeShifter.
				RebuildShapeShifter();

				SetIsModifiedState(false);
				m_cleanupNeeded = false;
			}

            CheckSymSchTermMatch();

            // Make sure the Annotation evaluation is back on before exiting.
			ResumeAnnotationEvaluation();

			// do this after document properties have been read in.
			UpdateSheetCountDocProp();

			#region Archive version 9 deserialization
			// Upgrade for archives below version 9. Items on disabled sheets are disabled. Parked
			// default-layer annotations become selectable, and parked annotations on other layers
			// are dropped from the disabled list. Removal is deferred because the list is being
			// enumerated.
			if(m_oldCdVersion < 9)
			{
				//if sheet is disabled when reading old version, disable all items on sheet
				foreach(CySheet sheet in SheetMgr.Sheets)
				{
					if(sheet.Disabled == true)
					{
						sheet.DisableItemsOnSheet();
					}
				}
				//change all text to selectable
				List<CyCrate> delayedRemoveList = new List<CyCrate>();
				foreach (CyCrate crate in m_disabledAnnotations)
				{
					if (crate.Layer == GarreTecLayer.Default)
					{
						crate.GdeShape.Shape.Selectable = true;
					}
					else
					{
						delayedRemoveList.Add(crate);
					}
				}
				foreach (CyCrate crate in delayedRemoveList)
				{
					m_disabledAnnotations.Remove(crate);
				}
			}
			#endregion

			return CyErr.Ok;
		}

        /// <summary>
        /// Re-yields the terminals typed as CyTerminal, for the version-2 repair helper.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private IEnumerable<CyTerminal> GetTerminals()
        {
            foreach (CySchematicTerminal terminal in Terminals)
            {
                yield return terminal;
            }
        }

		/// <summary>
		/// Runs during deserialization with the archived class descriptor. Example: an archive at
		/// version 5 skips the version-2 and version-3 steps, flags cleanup (below 6), ensures
		/// sheet connectors exist (below 7), creates empty disabled lists (below 8), and leaves
		/// m_oldCdVersion at 5 so the version-9 upgrade runs later.
		/// </summary>
		[CyOnDeserializationFixup]
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
		private void DeserializationFixup(CyInstanceDesc id, CyClassDesc cd)
		{
			ZalroVio.SuppressUnused(id);

			// Save off the old cd version.
			m_oldCdVersion = cd.Version;

			if (cd.Version < 2)
				CyTerminal.FixImproperlyCreatedTerminalAnnotations(GetTerminals());

			if (cd.Version < 3)
				SetupDocProps();

	        if (cd.Version < 6)
	            m_cleanupNeeded = true;

			if (cd.Version < 7)
			{
				if (m_sheetConns == null)
				{
					m_sheetConns = new CyVector<CySheetConn>();
				}
			}

			// Below version 8 the disabled lists are not in the archive, so they start empty.
			if (cd.Version < 8)
			{
				m_disabledInsts = new CyVector<CyInst>();
				m_disabledAnnotations = new CyVector<CyCrate>();
				m_disabledSheetConns = new CyVector<CySheetConn>();
				m_disabledTerminals = new CyVector<CySchematicTerminal>();
				m_disabledWires = new CyVector<CyWire>();
			}

            // The dictionary acts as a set of distinct substituted fonts. m_replaceFont is
            // overwritten on every shaped terminal and wire, null included, so it ends with the
            // last one seen, wires after terminals.
            Dictionary<string, int>  fonts = new Dictionary<string,int>();
		    string  font;
            if (Terminals != null)
            {
                foreach (CySchematicTerminal term in Terminals)
                {
                    if (term.TermShape != null)
                    {
                        font = term.TermShape.Annotation.SubstitutedFonts;
                        m_replaceFont = term.TermShape.Annotation.ReplaceFont;
                        if (font != null && !fonts.ContainsKey(font))
                        {
                            fonts.Add(font, 0);
                        }
                    }
                }
            }
            if (Wires != null)
            {
                foreach (CyWire wire in Wires)
                {
                    if (wire.WireShape != null)
                    {
                        font = wire.WireShape.Annotation.SubstitutedFonts;
                        m_replaceFont = wire.WireShape.Annotation.ReplaceFont;
                        if (font != null && !fonts.ContainsKey(font))
                        {
                            fonts.Add(font, 0);
                        }
                    }
                }
            }
            // Example: fonts "A" and "B" produce "A,B,", and the trailing comma is then removed to
            // give "A,B". When no fonts are found the field keeps its previous value.
            if (fonts.Count > 0)
            {
                StringBuilder sbFonts = new StringBuilder();
                foreach (string key in fonts.Keys)
                {
                    sbFonts.Append(key);
                    sbFonts.Append(',');
                }
                sbFonts.Remove(sbFonts.Length - 1, 1);
                m_substitutedFonts = sbFonts.ToString();
            }

		    // The archive constructor does not subscribe to sheet events, so subscription happens
		    // here.
		    SheetMgr.SheetAdded += SheetMgr_SheetAdded;
		    SheetMgr.SheetRemoved += SheetMgr_SheetRemoved;
        }

        /// <summary>
        /// Adds four properties. The active sheet number is -1 and the name empty when there is no
        /// active sheet, and the title starts empty.
        /// </summary>
        private void SetupDocProps()
        {
		    DocProps.Add(new CyDocProp<int>(SheetCountKey, String.Empty, SheetMgr.SheetCount, true, GarreTecResource.SchematicDocPropsCategory));
		    DocProps.Add(new CyDocProp<int>(ActiveSheetNumberKey, String.Empty, SheetMgr.ActiveSheet != null ? SheetMgr.ActiveSheet.SheetIndex : -1, true, GarreTecResource.SchematicDocPropsCategory));
		    DocProps.Add(new CyDocProp<string>(ActiveSheetNameKey, String.Empty, SheetMgr.ActiveSheet != null ? SheetMgr.ActiveSheet.Name : String.Empty, true, GarreTecResource.SchematicDocPropsCategory));
		    DocProps.Add(new CyDocProp<string>(SchematicTitleKey, String.Empty, String.Empty, false, GarreTecResource.SchematicDocPropsCategory));
        }

		private void SheetMgr_SheetRemoved(object sender, CySheetEventArgs sheet)
		{
			UpdateSheetCountDocProp();
		}

	    private void SheetMgr_SheetAdded(object sender, CySheetEventArgs sheet)
	    {
			UpdateSheetCountDocProp();
        }

		/// <summary>
		/// Runs on every sheet add or remove, and once after loading.
		/// </summary>
		private void UpdateSheetCountDocProp()
	    {
		    ICyDocProp prop = DocProps.Lookup(SheetCountKey);
		    prop.Value = SheetMgr.SheetCount;
	    }

	    /// <summary>
	    /// Property changes outside the four keys are passed to the base.
	    /// </summary>
	    protected override void UpdateCachedValues(ICyDocProp changedProperty)
	    {
		    string name = changedProperty.Name;
		    switch (name)
		    {
			    case SheetCountKey:
			    case ActiveSheetNumberKey:
			    case ActiveSheetNameKey:
			    case SchematicTitleKey:
					// Don't force a cache update for these guys; Automation API is all that reads these
				    break;
			    default:
				    base.UpdateCachedValues(changedProperty);
				    break;
		    }
		}
		#endregion

		/// <summary>
		/// A location with empty path fields and a fixed display name, tied to
		/// CUT_DOCLOC_HANDLER_GUID.
		/// </summary>
		public static CyDocLoc CreateDocLocForCut()
        {
            return new CyDocLoc(string.Empty, string.Empty, string.Empty, "Component Update Tool", CUT_DOCLOC_HANDLER_GUID);
        }

        /// <summary>
        /// Walks up parent instances until the host's project belongs to the current workspace, so
        /// the location points where the user can edit. If the walk runs out, or there is no
        /// workspace, the original instance is used. Example: an instance inside a library
        /// schematic whose parent instance lives in a workspace project gets the parent's location.
        /// </summary>
        public CyDocLoc CreateDocLoc(CyInst inst)
        {
            CyInst curInst = inst;
            CyPrjMgmtWrkspc ws = CyPrjMgr.GetAppPlugin().CurrentWrkspc;
            if (ws != null)
            {
                //Bubble up with the intent of find the highest level in the workspace (which is where the user can make relevant changes).
                while(curInst != null  &&  curInst.Host != null  && !ws.ContainsProject(curInst.Host.Project.Project))
                {
                    curInst = curInst.Host.ParentInst;
                }

                if (curInst == null)
                {
                    curInst = inst;
                }
            }

            return curInst.Host.CreateDocLoc(curInst.ShapeName, "Instance:" + curInst.GetUserGivenName());
        }

        /// <summary>
        /// The readable-name prefixes such as "SchTerm:" and "Signal:" identify the item kind in
        /// the location text.
        /// </summary>
        public CyDocLoc CreateDocLoc(CySchematicTerminal term)
        {
            return base.CreateDocLoc(term.ShapeName, "SchTerm:" + term.BaseName);
        }

        public CyDocLoc CreateDocLoc(CyWire wire)
        {
            return base.CreateDocLoc(wire.ShapeName, "Signal:" + wire.WireShape.EffectiveName);
        }

        public CyDocLoc CreateDocLoc(CyWire wire, string readableName)
        {
            return base.CreateDocLoc(wire.ShapeName, readableName);
        }

        public CyDocLoc CreateDocLoc(CyInstTerminal term)
        {
            return base.CreateDocLoc(term.ShapeName, "InstTerm: " + term.BaseName);
        }
        #region Parameter(s)

        /// <summary>
        /// Get an evaluation-hook level DocumentContext which chains schematic->symbol
        /// </summary>
        /// <returns></returns>
        public ICyExprContext GetDocumentContextForTest(CyPrjMgmtProjectPrivoNoExe topProject)
        {
            CyInstBindContext bindContext;
            if (!IsElaborated)
                bindContext = new CyEditorInstBindContext(this);
            else
                bindContext = new CyElabInstBindContext(topProject);

            return new CySchematicAnnotationChain(this, bindContext);
        }

        /// <summary>
        /// May be null when the constructor skipped loading formals.
        /// </summary>
        public CyParamSet Params
        {
            get { return m_params; }
        }

		/// <summary>
		/// Replaces the reference only; annotations are not re-evaluated.
		/// </summary>
		public void pvt_SetParams(CyParamSet paramSet)
		{
			m_params = paramSet;
		}

        #region Expression Evaluation
        /// <summary>
        /// Does nothing while annotation evaluation is suspended. Notices for the carton's location
        /// are purged before evaluating so a now-valid expression clears its old error. An error is
        /// reported only when the annotation has a carton, and the interpolated text is applied
        /// even on error.
        /// </summary>
        public override void Evaluate(CyAnnotation annotation)
        {
            if (DoEvaluateAnnotations)
            {
                CyExprTypeMgr tm = Project.AggTypeMgr;
                ICyExprEval eval = CyExprEval.Create(tm);

                CyCarton carton = annotation.Tag as CyCarton;
                CyDocLoc loc = null;
                if (carton != null)
                {
                    // All that's really required here is to identify the Annotation,
                    // so use the Carton's ShapeName as both its ShapeName & readableName
                    loc = CreateDocLoc(carton.ShapeName, carton.ShapeName);
                    NoticeSet.Purge(new[] { loc }, null);
               }
    
                CyErr err;
                ICyExprContext context = new CySchematicAnnotationChain(this, new CyEditorInstBindContext(this));
                string displayText = eval.Interpolate(annotation.EditText, context, out err);
                if (err.IsNotOk && carton != null)
                    sdb.AnnotationEvalError(NoticeSet, GetProjectId(this), null, new[] { loc }, err.Message);
                annotation.JamDisplayText(displayText);
            }
        }

        /// <summary>
        /// Interpolates with the same chain but discards any error.
        /// </summary>
        public override string Evaluate(string text)
        {
            CyExprTypeMgr tm = Project.AggTypeMgr;
            ICyExprEval eval = CyExprEval.Create(tm);

            CyEditorInstBindContext hack = new CyEditorInstBindContext(this);
            string strRet = eval.Interpolate(text, new CySchematicAnnotationChain(this, hack));

            return strRet;
        }

        /// <summary>
        /// Wire-cleanup changes are pushed to the editor's undo only while still in a session;
        /// otherwise cleanup runs with no editor.
        /// </summary>
        public override void StoppingSession(bool isInSession)
        {
            IDrateZaupporter es = isInSession ? EditorSupporter : null;
            MakeAllUpToDate(es);
            PublishNoticesViaEditor();
            base.StoppingSession(isInSession);
        }

        /// <summary>
        /// Clearing candidates first means the cleanup finds nothing to merge and only brings
        /// connectivity up to date, so wires restored by undo are not re-merged.
        /// </summary>
        public override void FinishedUndoApply()
        {
            base.FinishedUndoApply();

            m_mergeCandidates.Clear();
            MakeAllUpToDate(null);
            PublishNoticesViaEditor();
        }

		/// <summary>
		/// Undo-host hooks reuse RemoveCommon and InsertCommon, so applying undo records nothing
		/// new. Undoing an insert removes the object, undoing a remove re-inserts it, and undoing a
		/// modify swaps the current object for the old one.
		/// </summary>
		CyInst ICyUndoHost<CyInst>.UndoInsert(CyInst obj)
	    {
			var inst = UndoInsertPrep(obj);
			RemoveCommon(inst);
			UndoInsertPost(inst);
		    return inst;
	    }

		CyInst ICyUndoHost<CyInst>.UndoRemove(CyInst obj)
	    {
			UndoRemovePrep(obj);
			InsertCommon(obj);
			UndoRemovePost(obj);
		    return obj;
	    }

		CyInst ICyUndoHost<CyInst>.UndoModify(CyInst obj)
		{
			var old = UndoModifyPrep(obj);
			RemoveCommon(old);
			UndoModifyPost(old, obj);
			InsertCommon(obj);
			return old;
		}

		CyWire ICyUndoHost<CyWire>.UndoInsert(CyWire obj)
	    {
		    var wire = UndoInsertPrep(obj);
			RemoveCommon(wire);
			UndoInsertPost(wire);
		    return wire;
	    }

		CyWire ICyUndoHost<CyWire>.UndoRemove(CyWire obj)
	    {
		    UndoRemovePrep(obj);
			InsertCommon(obj);
			UndoRemovePost(obj);
		    return obj;
	    }

		CyWire ICyUndoHost<CyWire>.UndoModify(CyWire obj)
		{
			var old = UndoModifyPrep(obj);
			RemoveCommon(old);
			UndoModifyPost(old, obj);
			InsertCommon(obj);
			return old;
		}

        /// <summary>
        /// Terminal undo follows the same pattern, but through public methods rather than explicit
        /// interface members.
        /// </summary>
        public CySchematicTerminal UndoInsert(CySchematicTerminal obj)
        {
            var term = UndoInsertPrep(obj);
			RemoveCommon(term);
			UndoInsertPost(term);
            return term;
        }

        public CySchematicTerminal UndoRemove(CySchematicTerminal obj)
        {
            UndoRemovePrep(obj);
            InsertCommon(obj);
            UndoRemovePost(obj);
            return obj;
        }

        public CySchematicTerminal UndoModify(CySchematicTerminal obj)
        {
			var old = UndoModifyPrep(obj);
			RemoveCommon(old);
			UndoModifyPost(old, obj);
			InsertCommon(obj);
            return old;
        }

		CySheetConn ICyUndoHost<CySheetConn>.UndoInsert(CySheetConn obj)
		{
			var sc = UndoInsertPrep(obj);
			RemoveCommon(sc);
			UndoInsertPost(sc);
			return sc;
		}


		CySheetConn ICyUndoHost<CySheetConn>.UndoRemove(CySheetConn obj)
		{
			UndoRemovePrep(obj);
			InsertCommon(obj);
			UndoRemovePost(obj);
			return obj;
		}


		CySheetConn ICyUndoHost<CySheetConn>.UndoModify(CySheetConn obj)
		{
			var old = UndoModifyPrep(obj);
			RemoveCommon(old);
			UndoModifyPost(old, obj);
			InsertCommon(obj);
			return old;
		}

	    /// <summary>
	    /// Outside an undo apply, any pending merge candidate makes the check fail.
	    /// </summary>
	    protected override bool SetIsModifiedSanityCheck()
        {
            // If an undo is occuring then the SetIsModifiedCheck could be TRUE
            // because the command has been split up into components.  This could
            // result in a transient INCONSISTENT state for the model.  It is assumed
            // that as these smaller commands are being performed the algorithm will
            // continue to clear bits affects by the command to be undone.
            // The final SanityCheck() should verify that the file is in a consistent
            // state.

            bool ok = true;

            if (!IsInUndoApply)
            {
                // Verify that we have consistent state.
                ok = ok && m_mergeCandidates.Count == 0;
            }

            return ok;
        }
        #endregion Expression Evaluation
        #endregion Parameter(s)

        #region Gather to shapeshifter
        /// <summary>
        /// Only active items are gathered, and terminals without a carton are skipped. Wires and
        /// sheet connectors are added under their shape's own carton.
        /// </summary>
        protected override void GatherShapes(CyShapeShifter ss)
        {
            base.GatherShapes(ss);

            foreach (CySchematicTerminal term in m_terminals)
            {
                if (term.Carton != null)
                {
                    ss.AddShape(term.Carton, term.TermShape);
                }
            }

            foreach (CyWire wire in m_wires)
            {
                CyWireShape ws = wire.WireShape;
                ss.AddShape(ws.Carton, ws);
            }

            foreach (CySheetConn conn in this.m_sheetConns)
            {
                CySheetConnShape scs = conn.SheetConnShape;
                ss.AddShape(scs.Carton, scs);
            }

            foreach (CyInst inst in m_insts.Values)
            {
                ss.AddShape(inst.Carton, inst.Shape);
            }
        }
		#endregion Gather to shapeshifter

		/// <summary>
		/// Adds disabled items to the base list. Terminals without a carton are skipped, while
		/// wires and sheet connectors contribute their shape's carton.
		/// </summary>
		public override List<CyCarton> GetAllDisabledItems()
		{
			var cartons = base.GetAllDisabledItems();

			foreach (CyCrate item in m_disabledAnnotations)
			{
				cartons.Add(item.Carton);
			}

			foreach (CySchematicTerminal item in m_disabledTerminals)
			{
				if (item.Carton != null)  // Schematic Terminals don't always have an Carton
				{
					cartons.Add(item.Carton);
				}
			}

			foreach (CyWire item in m_disabledWires)
			{
				CyWireShape ws = item.WireShape;
				cartons.Add(ws.Carton);
			}

			foreach (CySheetConn item in m_disabledSheetConns)
			{
				CySheetConnShape scs = item.SheetConnShape;
				cartons.Add(scs.Carton);
			}

			foreach (CyInst item in m_disabledInsts)
			{
				cartons.Add(item.Carton);
			}
			return cartons;
		}

        #region Save
        /// <summary>
        /// Saves over the current file and returns only the error.
        /// </summary>
        public CyErr Save()
        {
            CyErr  err;
            Save(FileName, true, out err);
            return err;
        }

        /// <summary>
        /// The saved event is raised whatever the save returned. It is tied to this component name,
        /// so views of the file can refresh.
        /// </summary>
        public override bool Save(string path, bool overwrite, out CyErr err)
        {
            bool  retVal = base.Save(path, overwrite, out err);

            // Force an event to be raised to allow anyone viewing the
            // contents of the file to refresh.

			CyRfrMgr mgr = CyApp.GetCurrentApp().RfrMgr;
			mgr.RaiseEvent(CyRfrMgrAction.SCHEMATIC_SAVED, Project.Project.GetAsMarker(), CompName, String.Empty, true);

            return retVal;
        }
        #endregion Save

        #region Semantic Description File (SDF)
        /// <summary> Semantic Description File </summary>
        protected override void GenerateSemanticDescriptionFile(XmlWriter writer)
        {
            SemanticDescriptionFile_WriteInstances(writer);
			base.GenerateSemanticDescriptionFile(writer);
        }

        /// <summary>
        /// Sorting by GUID keeps the output order stable no matter what order the dictionary holds.
        /// </summary>
        private void SemanticDescriptionFile_WriteInstances(XmlWriter writer)
        {
			var insts = new List<CyInst>(m_insts.Values);
			insts.Sort(SemanticDescriptionFile_InstanceCompare);

            writer.WriteStartElement("Instances");
            writer.WriteAttributeString("count", insts.Count.ToString());

            foreach (CyInst inst in insts)
            {
                SemanticDescriptionFile_WriteInstance(writer, inst);
            }
            writer.WriteEndElement();
        }

        private static void SemanticDescriptionFile_WriteInstance(XmlWriter writer, CyInst inst)
        {
            writer.WriteStartElement("Instance");
			WriteInstanceAttributes(writer, inst);

			// Our (the editors) definition of instance elements - params
			WriteInstanceElements(writer, inst);

            writer.WriteEndElement();
        }

		/// <summary>
		/// Only formal parameters are written, sorted by alphanumeric comparison of canonical
		/// names.
		/// </summary>
		static public void WriteInstanceElements(XmlWriter writer, CyInst inst)
		{
			// So we may sort them.
			var parms = new List<CyParam>();
			foreach (CyParam param in inst.Params)
				if (param.IsFormal)
					parms.Add(param);
			parms.Sort(SemanticDescriptionFile_ParameterCompare);

			// Write all of the *formal* params of the instance.
			foreach (CyParam param in parms)
			{
				SemanticDescriptionFile_WriteParameter(writer, param);
			}
		}

		public static void WriteInstanceAttributes(XmlWriter writer, CyInst inst)
		{
			writer.WriteAttributeString("guid", inst.InstGuid);
			writer.WriteAttributeString("name", inst.GetUserGivenName());
			writer.WriteAttributeString("component", inst.ComponentName);
		}

        /// <summary>
        /// An Expression element is written only when it differs from the value. Example:
        /// expression "8" with value "8" writes Value alone; expression "W*2" with value "16"
        /// writes both.
        /// </summary>
        private static void SemanticDescriptionFile_WriteParameter(XmlWriter writer, CyParam param)
        {
            writer.WriteStartElement("Parameter");
            writer.WriteAttributeString("name", param.CanonicalName);

            CyDescriptionFileWriter.WriteElementStringOrCData(writer, "Value", param.ValueAsString);
            if (param.ValueAsString != param.Expression)
            {
                CyDescriptionFileWriter.WriteElementStringOrCData(writer, "Expression", param.Expression);
            }
            
            writer.WriteEndElement();
        }

        /// <summary>
        /// Covers both active and disabled items. Active annotations come from the base collection.
        /// </summary>
        protected override Dictionary<int, List<CyCarton>> GatherCartonsBySheet()
        {
            Dictionary<int, List<CyCarton>> cartonsBySheet = base.GatherCartonsBySheet();

            CySsModel.AddCartonsTo(cartonsBySheet, m_insts.Values);
            CySsModel.AddCartonsTo(cartonsBySheet, m_sheetConns);
            CySsModel.AddCartonsTo(cartonsBySheet, m_wires);

            CySsModel.AddCartonsTo(cartonsBySheet, m_terminals);
            CySsModel.AddCartonsTo(cartonsBySheet, m_disabledAnnotations);
            CySsModel.AddCartonsTo(cartonsBySheet, m_disabledSheetConns);
            CySsModel.AddCartonsTo(cartonsBySheet, m_disabledTerminals);
            CySsModel.AddCartonsTo(cartonsBySheet, m_disabledInsts);
            CySsModel.AddCartonsTo(cartonsBySheet, m_disabledWires);

            return cartonsBySheet;
        }

        /// <summary>
        /// Ordinal compare of the GUID strings through string.CompareTo.
        /// </summary>
        private int SemanticDescriptionFile_InstanceCompare(CyInst inst1, CyInst inst2)
        {
			// GUID compare
            int result = inst1.InstGuid.CompareTo(inst2.InstGuid);
            return result;
        }

        private static int SemanticDescriptionFile_ParameterCompare(CyParam param1, CyParam param2)
        {
            int result = CyBasic.CompareAlphaNumericStrings(param1.CanonicalName, param2.CanonicalName);
			return result;
        }
        #endregion Semantic Description File

        #region Wire Cleanup (WC)
        /// <summary>
        /// Sweeps the merge candidates created during wire movement
        /// and removes any dangling wires that are created during
        /// wire movement. This is exposed so that the editor has explicit
        /// control over how to calculate this.
        /// </summary>
        public void MakeAllUpToDate(IDrateZaupporter editorSupporter)
        {
            // A null editor supporter means merged wires are not pushed to any editor undo stack.
            CyLogMgr logMgr = CyApp.GetCurrentApp().LogMgr;
            logMgr.Starting(CyLogAction.MANUAL_3);


            WireCleanup(editorSupporter);
            logMgr.Latching(CyLogAction.MANUAL_3, "WireCleanup()");

            logMgr.Finished(CyLogAction.MANUAL_3);
        }
        #endregion

        #region Connection Cleanup (CC)
        /// <summary>
        /// A missing connection manager counts as up to date.
        /// </summary>
        public bool IsConnUpToDate
        {
            get
            {
                // Hack (Oct 6, 2004): I've seen cases where it's null, but don't have the repro handy.
                return m_connMgr == null || m_connMgr.IsUpToDate;
            }
        }

        public void MakeConnUpToDate()
        {
            if (m_connMgr != null)
            {
                m_connMgr.MakeUpToDate();
            }
        }

        private CyConnMgr ConnMgr
        {
            get { return m_connMgr; }
        }

		//Update the soldering dots on the schematic
		public void UpdateSolderDots()
		{
			ConnMgr.UpdateDots();
		}

        /// <summary>
        /// A new node is made on every call. PutConnNode only marks a node TOAST and keeps no pool.
        /// </summary>
        internal CyConnNode GetConnNode(ICyConnectable connable)
        {
            return new CyConnNode(m_connMgr, connable);
        }

        internal static void PutConnNode(CyConnNode node)
        {
            node.State = CyConnState.TOAST;
        }
        #endregion Connection Cleanup (CC)

        #region Curly Magick

        public CyEditInstParams EditInstParamDelegate
        {
            get { return m_editInstParamDelegate; }
            set { m_editInstParamDelegate = value; }
        }

        /// <summary>
        /// Mixed or non-schematic terminal kinds pass early. Otherwise, a pair with one NORMAL and
        /// one ANNOTATION terminal is valid only if their directions differ. Example: a NORMAL
        /// input to an ANNOTATION input is rejected, while a NORMAL output to an ANNOTATION input
        /// is allowed.
        /// </summary>
        public bool IsValidConnect(CyTerminal a, CyTerminal b)
        {
            // If we're connecting to something we don't handle, it's always valid.
            if (!(a is CySchematicTerminal) || !(b is CySchematicTerminal))
                return true;

            // Two normal terminals are always valid.
            if (a.TermType == CyTermType.NORMAL && b.TermType == CyTermType.NORMAL)
                return true;

            // Two annotation terminals are always valid.
            if (a.TermType == CyTermType.ANNOTATION && b.TermType == CyTermType.ANNOTATION)
                return true;

            // If they don't connect in the proper directions, they're bad.
            return a.Direction != b.Direction;
        }

        /// <summary>
        /// Right now we don't have any restrictions on connecting terminals to wires.  If that changes, 
        /// edit these accordingly.
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        public bool IsValidConnect(CyTerminal a, CyWire b)
        {
            ZalroVio.SuppressUnused(a);
            ZalroVio.SuppressUnused(b);
            return true;
        }

        /// <summary>
        /// Same as the terminal-to-wire overload.
        /// </summary>
        public bool IsValidConnect(CyWire a, CyTerminal b)
        {
            ZalroVio.SuppressUnused(a);
            ZalroVio.SuppressUnused(b);
            return true;
        }

        public bool IsValidConnect(CyWire a, CyWire b)
        {
            ZalroVio.SuppressUnused(a);
            ZalroVio.SuppressUnused(b);
            return true;
        }

        /// <summary>
        /// Only set with new New New
        /// </summary>
        public CySchematic SourceSchematic
        {
            get { return m_sourceSchematic; }
        }

        /// <summary>
        /// Set only on copies made by CopyForElaboration. RemoveInst checks it to skip undo
        /// bookkeeping.
        /// </summary>
        public bool IsElaborated
        {
            get { return m_isElaborated; }
            private set { m_isElaborated = value; }
        }

        public bool IsElabMaster
        {
            get { return m_isElabMaster; }
            set { m_isElabMaster = value;}
        }

        public CyInst ParentInst
        {
            get { return m_parentInst; }
            set { m_parentInst = value; }
        }

        /// <summary>
        /// Give a copy of this.  Aggregate schematics are converted to plain schematics.  Chains are replaced
        /// with their non-virtual underlying aggregates.
        /// </summary>
        /// <param name="err"></param>
        /// <returns></returns>
        public CySchematic CopyForElaboration(out CyErr err)
        {
            var objMap = new Dictionary<CyTerminal, CyTerminal>();
            err = CyErr.Ok;
            CySchematic retVal;

            using (CyApp.GetCurrentApp().RfrMgr.SuspendDistributeTkts("CySchematic.CopyForElaboration"))
			{
                retVal = new CySchematic();
                retVal.Disentangle();
			}

			retVal.NoticeSet = new CyStsMsgNoticeSet(CyApp.CurrentMsgMgr);
			retVal.NoticeSet.InsertFrom(NoticeSet);
	
            MakeConnUpToDate();

            //insts
            retVal.m_insts = new CyDictionary<string, CyInst>();
            foreach (CyInst inst in Insts)
            {
                CyInst jamIn = inst.CopyForElaboration(objMap, retVal);
                if (jamIn != null)
                {
                    retVal.m_insts.Add(jamIn.GetUserGivenName(), jamIn);
                }
            }

            //terminals
            retVal.m_terminals = new CyVector<CySchematicTerminal>();
            foreach (CySchematicTerminal term in Terminals)
            {
                CySchematicTerminal copy = term.CopyForElaboration(retVal);
                retVal.m_terminals.Add(copy);

                // The base copy uses this map to reconnect copied wires to the copied terminals.
                objMap.Add(term, copy);
            }

            CopyForElaboration(objMap, retVal);

            //wires deep copy getting taken care by CloneDeepFieldAttribute
            //connectivity also taken care of due to deep copy.

            retVal.pvt_SetFileName(FileName);
            retVal.IsAssertIfModify = true;
            retVal.IsElaborated = true;
            retVal.m_sourceSchematic = this;

            retVal.DocProps = DocProps.CopyForElaboration();
            retVal.m_params = m_params.DeepCopy();
            retVal.SheetMgr = SheetMgr.CopyForElaboration(retVal);

            // Copying the counters means the copy continues the original's name numbering instead
            // of restarting it.
            retVal.m_hdlNameCounters = new CyDictionary<string, int>(m_hdlNameCounters);
            return retVal;
        }
        #endregion Curly Magick 
		#region Disposal

        /// <summary>
        /// Purges the invisible-instance and missing-font notices, reached through the connection
        /// manager's schematic.
        /// </summary>
        private void PurgeAllErrors()
        {
			ConnMgr.Schematic.NoticeSet.Purge(null, m_agent_invisibleInst);
			ConnMgr.Schematic.NoticeSet.Purge(null, m_agent_missingFont);
		}
  
        /// <summary>
        /// On user disposal: terminal-mismatch notices go, terminals and wires are disposed, agent
        /// notices are purged while the connection manager still exists, instances are disposed,
        /// sheet handlers are detached and the connection manager disposed last.
        /// </summary>
        protected override void Dispose(bool wasUser)
        {
            if (wasUser)
            {
				NoticeSet.Purge(null, m_agent_TermMismatch);

                foreach (CySchematicTerminal t in Terminals)
                {
                    t.Dispose();
                }

                if (Wires != null)
                {
                    foreach (CyWire w in Wires)
                    {
                        w.Dispose();
                    }
                }

                if (ConnMgr != null)
                {
                    PurgeAllErrors();
                }

                foreach (CyInst i in Insts)
                {
                    i.Dispose();
                }

                if (SheetMgr != null) 
                {
                    SheetMgr.SheetAdded -= SheetMgr_SheetAdded;
                    SheetMgr.SheetRemoved -= SheetMgr_SheetRemoved;
                } 

                if (ConnMgr != null)
                {
                    ConnMgr.Dispose();
                }

                ParentInst = null;
            }

            base.Dispose(wasUser);
        }
        #endregion Disposal
        #region Signal(s) purge

        /// <summary>
        /// Purge Dead Signals
        /// </summary>
        private void PurgeDeadSignals()
        {
            ConnMgr.CleanEverything(); //Making sure cleaned before running through shared signals.
            foreach (CySignal sig in Signals)
            {   // Clear the use count
                sig.AltUseCount = 0;
            }

            foreach (CySchematicTerminal t in Terminals)
            {   // Terminals are always assumed to be used.
                CySigSeg sigSeg = GrabSigSeg(t.UserGivenName);
                sigSeg.Signal.AltUseCount += 1;
            }

            foreach (CyWire w in Wires)
            {   // Wires are only assumed to be used if there are names.
                CyWireShape ws = w.WireShape;
                if (ws.UserName.BaseName != null)
                {
                    CySigSeg sigSeg = GrabSigSeg(ws.UserName.CanonicalName);
                    sigSeg.Signal.AltUseCount += 1;
                }
            }

            CyVector<CySignal> newlyActivatedSignals = new CyVector<CySignal>();
            foreach (CySignal s in Signals)
            {
                s.ActivateAltUseCount(newlyActivatedSignals);
            }

            foreach (CySignal s in newlyActivatedSignals)
            {
                s.MaybePurgeSignal();
            }
        }
        #endregion Signal(s) purge
        #region SigSeg(s) purge

        /// <summary>
        /// Purge Dead SigSeg
        /// </summary>
        /// <remarks>
        /// This can't be done in the general case, because of the possibility of multiple
        /// SigSegs off the same Signal having their RefCounts modified.  If that occurs,
        /// a SigSeg being purged in the earlier signal could have its answer corrupted by
        /// a RefCount change.  The only way to avoid that is to scan off the end of Signals.
        /// Or how about having CySchematicTerminal::InsertSignalCreator() keep a collection
        /// of the Signal names which were touched?
        /// </remarks>
        private void PurgeDeadSigSegs()
        {
            // Zero-reference segments are collected before purging because a purge can change the
            // collection being enumerated. One list is reused and cleared for each signal.
            List<CySigSeg> undoList = new List<CySigSeg>();

			foreach (CySignal sig in Signals)
			{
                undoList.Clear();

				foreach (CySigSeg seg in sig.SigSegs)
				{
					if (seg.RefCount == 0)
					{
                        undoList.Add(seg);
					}
				}

                foreach (CySigSeg seg in undoList)
                {
                    seg.MaybePurgeSigSeg();
                }
			}
        }
        #endregion SigSeg(s) purge

        #region Wire Cleanup
        // Algorithm:
        // For every wire marked as a "cleanup candidate"
        //   Expand the selection to include all wires connected to the current wire.
        //   For every unprocessed wire in the selection
        //     Get isolated list of overlapping wires
        //     Merge overlapping wires into singles.
        //     Update connections or new wires (will require connection cleanup as a result.
        //   Reset the entire list of connected wires for reselection.
        //   Repeat until there are no more wires to process at this state.
        private void WireCleanup(IDrateZaupporter editorSupporter)
        {
            CyLogMgr logMgr = CyApp.GetCurrentApp().LogMgr;
            logMgr.Starting(CyLogAction.MANUAL_4);

#region Cleanup
            CySchematic schematic = this;

#region Hack
            // Marks the cleanup as running until the end of this method.
            m_isInCleanup = true;
#endregion
            CyWire[] selectedShapes = schematic.GetExpandedMergeCandidates();
            logMgr.Latching(CyLogAction.MANUAL_4, "GetExpandedMergeCandidates");

            // Bounds the number of rounds. If merging keeps producing fresh candidates, cleanup
            // stops after 20 rounds whatever remains.
            int loopCount = 20;
            while (selectedShapes.Length > 0 && loopCount > 0)
            {
                loopCount--;

                #region LoopOptimization
                CyShape[] originalShapes = null;

                CyDictionary<CyShape,int> originalSelected = new CyDictionary<CyShape, int>();

                // The canvas selection is saved so it can be restored after wires are replaced. It
                // stays null when there is no active sheet or canvas.
                if (SheetMgr.ActiveSheet != null && SheetMgr.IsUseCanvas)
                {
                    originalShapes = SheetMgr.ActiveSheet.Canvas.SelectedShapes;
                    foreach (CyShape s in originalShapes) originalSelected.Add(s, 1);
                }

                CyDictionary<CyWire, int> wiresToBeDeleted = new CyDictionary<CyWire, int>();

                CyDictionary<CyWire, int> wiresToBeInserted = new CyDictionary<CyWire, int>();

                CyDictionary<CyWire, int> wiresPreviouslySelected = new CyDictionary<CyWire, int>();

                CyDictionary<CyWire, int> intermediateInsertedWires = new CyDictionary<CyWire, int>();

                logMgr.Reset(CyLogAction.MANUAL_5);
                foreach (CyWire curWire in selectedShapes)
                {
                    // Wires whose shape reports IsZluw are queued for deletion without any
                    // merging.
                    if (curWire.WireShape.IsZluw())
                    {
                        wiresToBeDeleted.AddOrReplace(curWire, 1);
                        continue;
                    }

                    // A wire already handled as part of an earlier group in this round is skipped.
                    if (wiresPreviouslySelected.ContainsKey(curWire))
                    {
                        continue;
                    }

                    List<CyWire> overlappingWires = FindOverlaps(curWire);
                    List<CyWire> validMergeCandidates = FindValidMergeCandidate(curWire, overlappingWires);

#region WashingtonOptimizations

                    List<ICyConnectable> connectionsToOverlaps = FindConnected(validMergeCandidates);

                    logMgr.Resume(CyLogAction.MANUAL_5);
                    List<CyWire> mergedWires = MergeWires(validMergeCandidates, connectionsToOverlaps);
                    logMgr.Suspend(CyLogAction.MANUAL_5);
#endregion
                    #region LoopOptimization
                    foreach(CyWire temp in validMergeCandidates)
                    {
                        wiresPreviouslySelected.AddOrReplace(temp, 1);
                    }

                    // A merged wire identical to a source wire, with the same endpoints and the
                    // same user-given name, is treated as unchanged. Both are removed from the
                    // delete and insert sets, so the original stays. Example: a lone wire with no
                    // overlaps and no interior taps yields an identical copy, and nothing is
                    // replaced.
                    CyDictionary<CyWire, int> liveAnnotees = new CyDictionary<CyWire,int>();

                    // Set when any candidate's shape was in the saved canvas selection. The
                    // group's replacement wires are then re-selected afterwards.
                    bool userNamePresent = false;

                    foreach (CyWire wireToCheck in validMergeCandidates)
                    {
                        if (originalSelected.ContainsKey(wireToCheck.WireShape))
                            userNamePresent = true;

                        if (!liveAnnotees.ContainsKey(wireToCheck))
                        {
                            foreach (CyWire otherWire in mergedWires)
                            {
                                if (!liveAnnotees.ContainsKey(otherWire))
                                {
                                    if (CyBasic.FloatEquals(wireToCheck.WireShape.Point1.X, otherWire.WireShape.Point1.X))
                                    {
                                        if (CyBasic.FloatEquals(wireToCheck.WireShape.Point1.Y, otherWire.WireShape.Point1.Y))
                                        {
                                            if (CyBasic.FloatEquals(wireToCheck.WireShape.Point2.X, otherWire.WireShape.Point2.X))
                                            {
                                                if (CyBasic.FloatEquals(wireToCheck.WireShape.Point2.Y, otherWire.WireShape.Point2.Y))
                                                {
                                                    if (wireToCheck.WireShape.UserName.UserGivenName == otherWire.WireShape.UserName.UserGivenName)
                                                    {
                                                        liveAnnotees.AddOrReplace(wireToCheck, 1);
                                                        liveAnnotees.AddOrReplace(otherWire, 1);
                                                    }   
                                                }
                                            }
                                        }
                                    }   
                                }
                            }   
                        }
                    }

                    foreach (CyWire liveAnno in liveAnnotees.Keys)
                    {
                        // Only a kept original that was a candidate joins the re-selection. The
                        // matching new wire is always dropped.
                        if (validMergeCandidates.Remove(liveAnno))
                        {
                            if (userNamePresent)
                            {
                                intermediateInsertedWires.AddOrReplace(liveAnno, 1);
                            }
                        }

                        mergedWires.Remove(liveAnno);
                    }

                    foreach (CyWire oldW in validMergeCandidates)
                    {
                        wiresToBeDeleted.AddOrReplace(oldW, 1);
                    }

                    foreach (CyWire newW in mergedWires)
                    {
                        if (userNamePresent)
                        {
                            intermediateInsertedWires.AddOrReplace(newW, 1);
                        }
                        wiresToBeInserted.AddOrReplace(newW, 1);
                    }
#endregion
                }
                logMgr.Finished(CyLogAction.MANUAL_5);

                logMgr.Latching(CyLogAction.MANUAL_4, "ProcessedWires");

                // New wires get fresh shape names and no highlight, and are pushed to the editor
                // before insertion. All inserts happen before any deletes.
                foreach (CyWire toInsert in wiresToBeInserted.Keys)
                {
                    toInsert.ShapeName = schematic.GetAvailableShapeName();
                    toInsert.WireShape.HasHighlight = false;

                    if (editorSupporter != null)
                    {
                        editorSupporter.PushInsert(toInsert);
                    }

                    schematic.InsertWire(toInsert);
                }
                
                foreach (CyWire toDelete in wiresToBeDeleted.Keys)
                {
                    if (editorSupporter != null)
                    {
                        editorSupporter.PushRemove(toDelete);
                    }

                    schematic.RemoveWire(toDelete);
                }
                #endregion

                logMgr.Latching(CyLogAction.MANUAL_4, "ReplaceWires");

                // The selection is rebuilt from the saved shapes still on the canvas plus the
                // replacement wires, with change events suppressed during the swap.
                if (SheetMgr.ActiveSheet != null && SheetMgr.IsUseCanvas)
                {
                    SheetMgr.ActiveSheet.Canvas.ClearSelectedItems();

                    List<CyShape> originalSelectedShapesList = new List<CyShape>(originalShapes.Length);
                    foreach (CyShape s in originalShapes)
                    {
                        if (s.IsOnCanvas)
                        {
                            originalSelectedShapesList.Add(s);
                        }
                    }

                    //Add the intermediate to the org list.  THEORY: that would fix the bug with the disappearing
                    //wire that was supposed to be selected.
                    foreach (CyWire inter in intermediateInsertedWires.Keys)
                    {
                        originalSelectedShapesList.Add(inter.WireShape);
                    }

                    SheetMgr.ActiveSheet.Canvas.SuspendSelectedShapesChangedEvent();
                    SheetMgr.ActiveSheet.Canvas.SetSelectedItems(CySelectionType.REPLACE, originalSelectedShapesList);
                    SheetMgr.ActiveSheet.Canvas.ResumeSelectedShapesChangedEvent();
                }
				
				logMgr.Latching(CyLogAction.MANUAL_4, "SetSelectedItems");

                // Setup for the next round.
                selectedShapes = schematic.GetExpandedMergeCandidates();

                logMgr.Latching(CyLogAction.MANUAL_4, "GetExpandedMergeCandidates");
            }
			
            logMgr.Latching(CyLogAction.MANUAL_4, "EndWireCleanupLoop");

            // The above loops can cause dangling wires.  This will take care of it.
            schematic.MakeConnUpToDate();
            logMgr.Latching(CyLogAction.MANUAL_4, "FinalMakeConnUpToDate");

#region Hack
            m_isInCleanup = false;
#endregion

#endregion

            logMgr.Finished(CyLogAction.MANUAL_4);
        }

        /// <summary>
        /// Breadth-first growth over one wire trace. Example: A spans 0–10, B 8–20, C 18–30 and D
        /// 40–50 on the same trace. Starting from A, B joins because it overlaps A, then C joins
        /// through B, and D never joins, giving A, B, C. The queue is sized to overlaps plus one,
        /// so it cannot overflow.
        /// </summary>
        private List<CyWire> FindOverlaps(CyWire wire)
        {
            // Overlaps by default includes our shape, so we need to explicitly remove it.
            // Cannot enumerate while removing.
            List<CyWireShape> wireNet = CyWireShape.WireNetFinder.FindWireTrace(wire.WireShape);

            wireNet.Remove(wire.WireShape);
            CyWireShape[] overlaps = wireNet.ToArray();

            // We want to ensure we don't even process shapes that are not overlapping.
            // This is time-consuming, so we use a queue to cull the original list.            
            CyWire[] queue = new CyWire[overlaps.Length + 1];

            // Setup the processing structures.
            int start = 0;
            int stop = 0;
            queue[start] = wire;

            // Go through the queue until it is exhausted by processing,
            // culling the original array as good ones are found.
            for (; start <= stop; ++start)
            {
                CyWire curWire = queue[start];
                for (int i = 0; i < overlaps.Length; ++i)
                {
                    if (overlaps[i] != null && curWire.WireShape.Overlaps(overlaps[i]))
                    {
                        ++stop;
                        queue[stop] = overlaps[i].Wire;
                        overlaps[i] = null;
                    }
                }
            }

            List<CyWire> retVal = new List<CyWire>();
            for (int j = 0; j < queue.Length; ++j)
            {
                if (queue[j] != null)
                {
                    retVal.Add(queue[j]);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Sorts the group, finds the wire itself by endpoints and user-given name, and widens left
        /// and right while neighbours share its EffectiveName. Example: sorted P(a), Q(b), W(b),
        /// R(b), S(c) with W at index 2 gives Q, W and R. If W is not found, the result is empty.
        /// </summary>
        private List<CyWire> FindValidMergeCandidate(CyWire wire, List<CyWire> overlaps)
        {
            List<CyWire> processThese = new List<CyWire>();
            List<CyWire> sortedOverlaps = SortWireList(overlaps);

            int index = -1;
            if (sortedOverlaps.Count >= 1)
            {
                for (int i = 0; i < sortedOverlaps.Count; i++)
                {
                    CyWire tempWire = sortedOverlaps[i];
                    if (CyBasic.FloatEquals(tempWire.WireShape.Point1.X, wire.WireShape.Point1.X))
                    {
                        if (CyBasic.FloatEquals(tempWire.WireShape.Point1.Y, wire.WireShape.Point1.Y))
                        {
                            if (CyBasic.FloatEquals(tempWire.WireShape.Point2.X, wire.WireShape.Point2.X))
                            {
                                if (CyBasic.FloatEquals(tempWire.WireShape.Point2.Y, wire.WireShape.Point2.Y))
                                {
                                    if (tempWire.WireShape.UserName.UserGivenName == wire.WireShape.UserName.UserGivenName)
                                    {
                                        index = i;
                                        break;
                                    }
                                }
                            }
                        }
                    }   
                }
            }

            if (index >= 0)
            {
                string expectedNetName = wire.WireShape.EffectiveName;

                if (index > 0)
                {
                    for (int i = index - 1; i >= 0; i--)
                    {
                        if (expectedNetName != sortedOverlaps[i].WireShape.EffectiveName)
                        {
                            break;
                        }
                        processThese.Add(sortedOverlaps[i]);
                    }
                }

                processThese.Add(wire);

                if (index < sortedOverlaps.Count)
                {
                    for (int i = index+1; i < sortedOverlaps.Count; i++)
                    {
                        if (expectedNetName != sortedOverlaps[i].WireShape.EffectiveName)
                        {
                            break;
                        }
                        processThese.Add(sortedOverlaps[i]);
                    }
                }
                
            }
            return SortWireList(processThese);
        }

        /// <summary>
        /// Orders wires by starting X for horizontal wires and starting Y for vertical ones. Wires
        /// that are neither are dropped. Wires with equal keys keep their input order, and
        /// already-added wires are skipped.
        /// </summary>
        private static List<CyWire> SortWireList(List<CyWire> unsortedWires)
        {
            List<CyWire> sortedWires = new List<CyWire>();
            List<float> oList = new List<float>();
            foreach (CyWire wire in unsortedWires)
            {
                CyWireShape ws = wire.WireShape;
                if (ws.IsHorizontal) oList.Add(ws.Point1.X);
                else if (ws.IsVertical) oList.Add(ws.Point1.Y);
            }
            oList.Sort();

            List<CyWire> alreadyAddedWires = new List<CyWire>();
            for (int i = 0; i < oList.Count; i++)
            {
                foreach (CyWire wire in unsortedWires)
                {
                    if (!alreadyAddedWires.Contains(wire))
                    {
                        CyWireShape ws = wire.WireShape;
                        if (ws.IsHorizontal)
                        {
                            if (CyBasic.FloatEquals(ws.Point1.X, oList[i]))
                            {
                                sortedWires.Add(wire);
                                alreadyAddedWires.Add(wire);
                            }
                        }

                        if (ws.IsVertical)
                        {
                            if (CyBasic.FloatEquals(ws.Point1.Y, oList[i]))
                            {
                                sortedWires.Add(wire);
                                alreadyAddedWires.Add(wire);
                            }
                        }
                    }
                }
            }
            return sortedWires;
        }

        /// <summary>
        /// Finds where the group must be split. A perpendicular wire is kept only if none of its
        /// endpoints sits at the group's outer extents. Terminals and sheet connectors are always
        /// kept, and parallel wires are ignored. Example: for a horizontal group spanning 0–30, a
        /// vertical wire at x=15 is kept and one at x=30 is not.
        /// </summary>
        private List<ICyConnectable> FindConnected(List<CyWire> overlaps)
        {
            float min, max;
            FindWireExtents(overlaps, out min, out max);

            List<ICyConnectable> connectList = new List<ICyConnectable>();
            foreach (CyWire w in overlaps)
            {
                CyWireShape ws = w.WireShape;
                foreach (ICyConnectable conn in w.WireShape)
                {
                    CyWireShape clash = conn as CyWireShape;

                    if (clash != null)
                    {
                        if (ws.IsPerpendicular(clash))
                        {
                            if (ws.IsHorizontal)
                            {
                                if (!CyBasic.FloatEquals(clash.Point1.X, min))
                                {
                                    if (!CyBasic.FloatEquals(clash.Point2.X, min))
                                    {
                                        if (!CyBasic.FloatEquals(clash.Point1.X, max))
                                        {
                                            if (!CyBasic.FloatEquals(clash.Point2.X, max))
                                            {
                                                if (!connectList.Contains(clash))
                                                    connectList.Add(clash);
                                            }
                                        }
                                    }
                                }
                            }
                            // This added later when we started caring more about vertical wires.
                            else if (ws.IsVertical)
                            {
                                if (!CyBasic.FloatEquals(clash.Point1.Y, min))
                                {
                                    if (!CyBasic.FloatEquals(clash.Point2.Y, min))
                                    {
                                        if (!CyBasic.FloatEquals(clash.Point1.Y, max))
                                        {
                                            if (!CyBasic.FloatEquals(clash.Point2.Y, max))
                                            {
                                                if (!connectList.Contains(clash))
                                                    connectList.Add(clash);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        CyTermShape term = conn as CyTermShape;
                        if (term != null)
                        {
                            if (!connectList.Contains(term))
                                connectList.Add(term);
                        }
                        else
                        {
                            CySheetConnShape sheetConn = conn as CySheetConnShape;
                            if (sheetConn != null)
                            {
                                if (!connectList.Contains(sheetConn))
                                    connectList.Add(sheetConn);
                            }
                        }
                    }
                }
            }

            return connectList;
        }

        /// <summary>
        /// Gives the span along the wire axis. The first wire seeds both bounds through the
        /// non-short-circuit OR, and an empty list yields 0 and 0. Example: wires 10–20 and 5–12
        /// give min 5 and max 20.
        /// </summary>
        private void FindWireExtents(List<CyWire> overlaps, out float min, out float max)
        {
            min = 0;
            max = 0;

            if (overlaps.Count > 0)
            {
                bool first = true;
                foreach (CyWire w in overlaps)
                {
                    CyWireShape ws = w.WireShape;
                    if (ws.IsHorizontal && (ws.Point1.X < min | first))
                        min = ws.Point1.X;
                    if (ws.IsHorizontal && (ws.Point2.X < min))
                        min = ws.Point2.X;
                    if (ws.IsVertical && (ws.Point1.Y < min | first))
                        min = ws.Point1.Y;
                    if (ws.IsVertical && (ws.Point2.Y < min))
                        min = ws.Point2.Y;

                    if (ws.IsHorizontal && (ws.Point1.X > max | first))
                        max = ws.Point1.X;
                    if (ws.IsHorizontal && (ws.Point2.X > max))
                        max = ws.Point2.X;
                    if (ws.IsVertical && (ws.Point1.Y > max | first))
                        max = ws.Point1.Y;
                    if (ws.IsVertical && (ws.Point2.Y > max))
                        max = ws.Point2.Y;
                    first = false;
                }
            }
        }

        /// <summary>
        /// The touchpoints are the extents plus each connection coordinate, sorted. Each pair of
        /// distinct neighbouring values becomes one new wire, copied from the first sorted wire
        /// with its user name cleared. Example: a span of 0–30 with a tap at 12 and a terminal at
        /// 20 gives 0–12, 12–20 and 20–30. Equal neighbouring values make no zero-length wire.
        /// </summary>
        private List<CyWire> MergeWires(List<CyWire> overlaps, IEnumerable<ICyConnectable> connected)
        {
            List<CyWire> merged = new List<CyWire>();

            if (overlaps.Count > 0)
            {
                CyWire refWire = overlaps[0];

                float min;
                float max;
                FindWireExtents(overlaps, out min, out max);

                List<float> touchpoints = new List<float>();
                touchpoints.Add(min);

                // Make our list of touch points.
                FindTouchpoints(connected, refWire, ref touchpoints);

                touchpoints.Add(max);
                touchpoints.Sort();

                for (int i = 0; i < touchpoints.Count - 1; ++i)
                {
                    if (!CyBasic.FloatEquals(touchpoints[i], touchpoints[i + 1]))
                    {
                        // Create the new, compressed wire segment.
                        PointF startPt;
                        PointF endPt;
                        if (refWire.WireShape.IsHorizontal)
                        {
                            startPt = new PointF(touchpoints[i], refWire.WireShape.Point1.Y);
                            endPt = new PointF(touchpoints[i + 1], refWire.WireShape.Point1.Y);
                        }
                        else
                        {
                            startPt = new PointF(refWire.WireShape.Point1.X, touchpoints[i]);
                            endPt = new PointF(refWire.WireShape.Point1.X, touchpoints[i + 1]);
                        }

                        CyWire newWire = new CyWire(refWire, 0);
						newWire.WireShape.SetUserName(String.Empty);
                        newWire.WireShape.SetPoints(startPt, endPt);
                        newWire.WireShape.Type = refWire.WireShape.Type;
                        
                        // Copy non-geometric attributes from the overlaps to newWire.
                        CopyAttributes(newWire, overlaps);
                        merged.Add(newWire);
                    }
                }
            }

            // Finally propagate user names as necessary.
            PropagateUserNames(overlaps, merged);

            List<CyWire> retList = ResetAnnotationLocation(merged);
            return retList;
        }

        /// <summary>
        /// A wire contributes the along-axis coordinate of whichever endpoint lies on the reference
        /// line. A terminal contributes its Point1 coordinate, and any other connectable
        /// contributes 0.
        /// </summary>
        private static void FindTouchpoints(IEnumerable<ICyConnectable> connected, CyWire refWire, ref List<float> touchpoints)
        {
            foreach (ICyConnectable conn in connected)
            {
                float val;
                if (conn is CyWireShape)
                {
                    CyWireShape connecting = (CyWireShape)conn;

                    if (refWire.WireShape.IsHorizontal)
                    {
                        if (CyBasic.FloatEquals(connecting.Point1.Y, refWire.WireShape.Point1.Y))
                        {
                            //point1.y should be same as reference wire.
                            val = connecting.Point1.X;
                        }
                        else
                        {
                            //should be point2.
                            val = connecting.Point2.X;
                        }
                    }
                    else
                    {
                        if(CyBasic.FloatEquals(connecting.Point1.X, refWire.WireShape.Point1.X))
                        {
                            //point1.x should be same as reference.
                            val = connecting.Point1.Y;
                        }
                        else
                        {
                            val = connecting.Point2.Y;
                        }
                    }
                }
                else if (conn.ConnType == CyConnType.TERMINAL)
                {
                    val = !refWire.WireShape.IsHorizontal ? conn.Point1.Y : conn.Point1.X;
                }
                else
                {
                    val = 0;
                }
                touchpoints.Add(val);
            }
        }

        /// <summary>
        /// Merges attributes from each source wire that overlaps the new wire. Any highlight makes
        /// it highlighted, the last non-empty sticky auto-name wins, the lowest z-order is kept,
        /// the first editor supporter is used, and keywords are combined. The annotation starts
        /// hidden, and PropagateUserNames may show it again.
        /// </summary>
        private static void CopyAttributes(CyWire newWire, IEnumerable<CyWire> overlaps)
        {
            bool  selected = newWire.WireShape.HasHighlight;
            string autoName = newWire.WireShape.StickyAutoName;
            int  zorder = newWire.WireShape.Zorder;
            IDrateZaupporter es = newWire.WireShape.EditorSupporter;
           
            //save the keywords
            List<string>  keywords = new List<string>(newWire.WireShape.Keywords);

            foreach (CyWire w in overlaps)
            {
                if (newWire.WireShape.Overlaps(w.WireShape))
                {
                    if (w.WireShape.HasHighlight)
                        selected = w.WireShape.HasHighlight;
                    if (w.WireShape.StickyAutoName != null  &&  !w.WireShape.StickyAutoName.Equals(""))
                        autoName = w.WireShape.StickyAutoName;
                    if (w.WireShape.Zorder < zorder)
                        zorder = w.WireShape.Zorder;
                    if (es == null  &&  w.WireShape.EditorSupporter != null)
                        es = w.WireShape.EditorSupporter;

                    //keep keywords
                    foreach (string keyWord in w.WireShape.Keywords)
                    {
                        if (!keywords.Contains(keyWord))
                            keywords.Add(keyWord);
                    }
                }
            }

            newWire.WireShape.HasHighlight = selected;
            newWire.WireShape.StickyAutoName = autoName;
            newWire.WireShape.pvt_SetZorder(zorder);
            newWire.WireShape.Annotation.Visible = false;
            newWire.WireShape.EditorSupporter = es;
            
            //add keywords if there are any
            if (keywords.Count > 0)
            {
                newWire.WireShape.ClearKeywords();
                newWire.WireShape.AddKeywords(keywords);
            }
        }

        /// <summary>
        /// Named source annotations are sorted by name specificity. Each is given to the merged
        /// wire nearest its position among those overlapping its source, if that wire is still
        /// unnamed, so an earlier annotation in the order wins a shared wire.
        /// </summary>
        private void PropagateUserNames(IEnumerable<CyWire> overlaps, List<CyWire> merged)
        {
            List<string> userGivenName;
            List<CyAttachedAnnotation> keep = CreateKeepList(overlaps, out userGivenName);

            keep.Sort(AnnotationComparer);
            for (int i = 0; i < keep.Count; i++)
            {
                CyAttachedAnnotation thisKeep = keep[i];
                CyWireShape thisKeepShape = (CyWireShape)thisKeep.Boss;

                List<CyWire> intersects = FindIntersects(merged, thisKeepShape);
                CyWire closest = FindClosest(intersects, thisKeep);
                if (closest != null)
                {
                    if (closest.WireShape.UserName.UserGivenName == null)
                    {
                        closest.WireShape.SetUserName(thisKeepShape.UserName.CanonicalName);
                        closest.WireShape.Annotation.JamDisplayText(thisKeepShape.UserName.CanonicalName);
                        closest.WireShape.Annotation.MoveTo(thisKeep.Location);
                        closest.WireShape.Annotation.Visible = true;
                    }
                }
            }
        }

        /// <summary>
        /// Unnamed wires get their annotation moved to the wire's midpoint. Every wire is returned,
        /// in input order.
        /// </summary>
        private static List<CyWire> ResetAnnotationLocation(IEnumerable<CyWire> merged)
        {
            List<CyWire> retMerged = new List<CyWire>();
            foreach (CyWire wire in merged)
            {
                if (wire.WireShape.UserName.UserGivenName == null)
                {
                    wire.WireShape.Annotation.MoveTo(wire.WireShape.GetWireMidPoint());
                    retMerged.Add(wire);
                }
                else
                {
                    retMerged.Add(wire);
                }
            }

            return retMerged;
        }

        /// <summary>
        /// Keeps the annotation of each source wire that has a canonical user name.
        /// </summary>
        private static List<CyAttachedAnnotation> CreateKeepList(IEnumerable<CyWire> overlaps, out List<string> userGivenName)
        {
            // Collect the annotations which need to have their names propagated.
            List<CyAttachedAnnotation> keep = new List<CyAttachedAnnotation>();
            userGivenName = new List<string>();

            foreach (CyWire w in overlaps)
            {
                if (w.WireShape.UserName.CanonicalName != null)
                {
                    keep.Add(w.WireShape.Annotation);
                    userGivenName.Add(w.WireShape.UserName.CanonicalName);
                }
            }

            return keep;
        }

        private int AnnotationComparer(CyAttachedAnnotation ann1, CyAttachedAnnotation ann2)
        {
            GarreTecName name1 = ((CyWireShape)ann1.Boss).UserName;
            GarreTecName name2 = ((CyWireShape)ann2.Boss).UserName;

            int specificity = name1.CompareSpecificity(name2);

            return specificity;
        }

        private static List<CyWire> FindIntersects(IEnumerable<CyWire> merged, CyWireShape wireshape)
        {
            List<CyWire> intersect = new List<CyWire>();
            foreach (CyWire w in merged)
            {
                if (w.WireShape.Overlaps(wireshape))
                    intersect.Add(w);
            }
            return intersect;
        }

        /// <summary>
        /// Collects distinct endpoint coordinates in the order met, then advances while they lie
        /// before the annotation. Example: merged wires 0–12 and 12–20 give 0, 12, 20. An
        /// annotation at x=15 passes 0 and 12, so the wire at index 1 is chosen. With an empty list
        /// the result is null.
        /// </summary>
        private CyWire FindClosest(List<CyWire> intersectList, CyAttachedAnnotation keep)
        {
            CyWire bestFit = null;
            if (intersectList.Count > 0)
            {
                bool isHorz = intersectList[0].WireShape.IsHorizontal;

                List<float> touchpoint = new List<float>();
                foreach (CyWire w in intersectList)
                {
                    var ws = w.WireShape;
                    float pt1 = !isHorz ? ws.Point1.Y : ws.Point1.X;
                    float pt2 = !isHorz ? ws.Point2.Y : ws.Point2.X;

                    if (!touchpoint.Contains(pt1))
                        touchpoint.Add(pt1);
                    if (!touchpoint.Contains(pt2))
                        touchpoint.Add(pt2);
                }

                bestFit = intersectList[0];

                int i;
                for (i = 0; i < intersectList.Count; i++)
                {
                    if (isHorz && touchpoint[i] < keep.Location.X)
                        bestFit = intersectList[i];
                    else if (!isHorz && touchpoint[i] < keep.Location.Y)
                        bestFit = intersectList[i];
                    else
                        break;
                }
            }
            return bestFit;
        }

#endregion

#region ICyDependent

		/// <summary>
		/// Compares instance component names using CyBasic.StringEqual, then falls back to the base
		/// model.
		/// </summary>
		public override bool IsUsingComponent(string compName)
        {
            foreach(CyInst inst in Insts)
            {
                if(CyBasic.StringEqual(inst.ComponentName, compName))
                    return true;
            }
            return base.IsUsingComponent(compName);
        }

        /// <summary>
        /// Stops ticket delivery to this schematic before the base disentangles it.
        /// </summary>
        public override void Disentangle()
        {
			UnregisterForRfrEvents();
			base.Disentangle();
        }
        #endregion
        #region DDA Flattening

        /// <summary>
        /// Loads an unshared copy of the source schematic and writes a flattened version to
        /// destFile. Each terminal's name goes onto its connected wires before the terminal is
        /// removed. Instances are worked through as a queue, and pasted sub-instances are appended
        /// to it, so nested schematics are flattened too.
        /// </summary>
        public static CyErr FlattenForArchViewer(string srcFile, string destFile, Dictionary<string, Dictionary<string, string>> attribs) {
            List<string> flatInstanceNames = new List<string>();

            var factory = GarreTecFactory.GetAppPlugin().SchematicFactory;
            CyRsltOrErr<CySchematic> srcSchematic = factory.AcquireUnsharedModel(srcFile);
            if (srcSchematic.IsNotOk)
                return srcSchematic.Error;
            CySchematic schematic = srcSchematic.Value;

            CyLibrary pcLib = schematic.Project.Library;

            //display terms on the symbol.
            List<CySchematicTerminal> terms = new List<CySchematicTerminal>(schematic.Terminals);
            foreach (CySchematicTerminal term in terms)
            {
				//store the term's name into the connecting wire's name
				var scrumEnum = term.TermShape.GetScrumEnumerator();
				while (scrumEnum.MoveNext())
				{
					CyWireShape ws = scrumEnum.Current as CyWireShape;
					if (ws != null)
						ws.SetUserName(term.UserGivenName);
				}

                schematic.RemoveTerminal(term);
            }

            List <CyInst> allInsts = new List<CyInst>(schematic.Insts);
            
			List <CyShape> shapesNet1 = new List<CyShape>();
			List <CyShape> shapesNet2 = new List<CyShape>();
            while (allInsts.Count > 0) {
                CyInst subInst = allInsts[0];
                string parentDigitalPeriphName = subInst.GetUserGivenName();
                allInsts.RemoveAt(0);

                // Example: an instance named "Pin_Bus_3" has its PIN_NAME set to "Bus[3]". The
                // next-to-last underscore part becomes the bus, and only the last character of the
                // last part becomes the index.
                if (subInst.ContainsParam("PIN_NAME"))
                {
                    string[] splitPinName = subInst.GetUserGivenName().Split('_');
                    int nBusIndex = splitPinName.Length - 2;
                    int pinIndex = splitPinName.Length - 1;
                    string pinName = splitPinName[nBusIndex] + "[" + splitPinName[pinIndex][splitPinName[pinIndex].Length - 1] + "]";
                    subInst.SetParamExpr("PIN_NAME", pinName);
                }

                // Extract the digital periperal's schematic.
                if (!subInst.ContainsParam("FLATTEN") ||
                    subInst.GetParamByName("FLATTEN").Value.GetValueAsBool())
                {
                    // Locate the digital peripheral's schematic
                    CyComponentMaster bar = pcLib.GetComponentMaster(subInst.ComponentName, schematic.ComponentSelector);
                    string archViewerFile = bar.GetFileName(CyComponentRepTypeEnums.SCHEMATIC);
                    CySchematic subPSchem = null;
                    if (!string.IsNullOrEmpty(archViewerFile))
                    {
                        CyRsltOrErr<CySchematic> subResult = factory.AcquireUnsharedModel(archViewerFile);
                        subPSchem = subResult.IsNotOk ? null : subResult.Value;
                    }

                    // Only flatten if there's a schematic to model the component with.
                    if (subPSchem != null) {
                        // Remove the original digital peripheral.
                        schematic.RemoveInst(subInst);

						// Determine the translation made by the user.
						PointF freakshow;
						PointF ptxlate = GetFlattenedTranslation(subInst, subPSchem, out freakshow);

						// Get the rotation made by the user
						Matrix mat = subInst.Shape.GetTransformCopy();
						// The angle comes from the transform's first element through acos, or from
						// the second through asin when the first is zero. Example: an identity
						// transform gives 0, and the 0, 1 elements of a quarter turn give 90.
						float angle = !CyBasic.FloatEquals(0, mat.Elements[0]) ?
							(float)(Math.Acos(mat.Elements[0]) * 180.0 / Math.PI) :
							(float)(Math.Asin(mat.Elements[1]) * 180.0 / Math.PI);

						// Flatten the digital peripheral.
						foreach (CyInst subSubInst in subPSchem.Insts)
						{
							// Instances of the "chain" component are not copied.
							if (subSubInst.ComponentName != "chain")
							{
								CyComponentMaster deladdo = pcLib.GetComponentMaster(subSubInst.ComponentName, schematic.ComponentSelector);
								string archeFile = deladdo.GetFileName(CyComponentRepTypeEnums.SCHEMATIC);

								bool addInstance = true;

								// only for complex blocks that are not chains
								if (string.IsNullOrEmpty(archeFile))
								{
									List<CyParam> paramsToRemove = new List<CyParam>();
									foreach (CyParam param in subSubInst.Params)
									{
										if (param.IsFormal && param.CanonicalName != "INSTANCE_NAME")
											paramsToRemove.Add(param);
									}
									foreach (CyParam param in paramsToRemove)
									{
										string newName = parentDigitalPeriphName.Replace('_', '.') + '.' + subSubInst.GetUserGivenName();
										Dictionary<string, string> instParams;

										if (attribs.TryGetValue(newName, out instParams))
										{
											string paramval;
											if (instParams.TryGetValue(param.CanonicalName, out paramval))
												subSubInst.SetParamExpr(param.CanonicalName, paramval);
											else
												param.SetStringValue(String.Empty);
										}
										else
										{
											addInstance = false;
											break;
										}
									}

									// Need to fix up parition id params where appropriate
									if (subSubInst.ContainsParam("PartitionId"))
										subSubInst.SetParamExpr("PartitionId", "0");
								}

								if (addInstance)
								{
									// Copy the instance.
									CyInst newSubInst = CySsModel.CopyForPaste(subSubInst);
									newSubInst.PasteIntoTarget(schematic, PointF.Empty, new CyNameChangeMap(), CyPasteType.Paste);

									// Transform to match the parent instance.
									newSubInst.Shape.MoveBy(ptxlate.X, ptxlate.Y);
									if (!CyBasic.DoubleEquals(angle, 0))
										newSubInst.Shape.RotateAt(angle, freakshow);

									flatInstanceNames.Add(newSubInst.GetUserGivenName());
									newSubInst.SetUserGivenName(subInst.GetUserGivenName() + "_" + newSubInst.GetUserGivenName());

									// Some instances shouldn't go in net2
									if (newSubInst.ComponentName.StartsWith("swh"))
										shapesNet1.Add(newSubInst.Shape);
									else
										shapesNet2.Add(newSubInst.Shape);

									allInsts.Add(newSubInst);
								}
							}
						}

                        // Fold in the subsubwires
                        foreach (CyWire subSubWire in subPSchem.Wires) {
                            // Wires drawn with a custom dash style are not folded in. The rest are
                            // moved, always rotated, and have their names prefixed with the parent
                            // instance's name.
                            if (subSubWire.WireShape.StyleNormal.Outline.DashStyle != DashStyle.Custom) {
                                CyWire newSubWire = CySsModel.CopyForPaste(subSubWire);
                                newSubWire.PasteIntoTarget(schematic, PointF.Empty, new CyNameChangeMap(), CyPasteType.Paste);
                                newSubWire.WireShape.MoveBy(ptxlate.X, ptxlate.Y);
                                newSubWire.WireShape.RotateAt(angle, freakshow);

								string wireName = newSubWire.WireShape.UserName.CanonicalName;
								if (wireName != null)
									newSubWire.WireShape.SetUserName(subInst.GetUserGivenName() + "_" + wireName);
                                shapesNet1.Add(newSubWire.WireShape);
                            }
                        }

                        // Fold in the subsubcons
                        foreach (CySheetConn subSubCon in subPSchem.SheetConns) {
                            CySheetConn newSubCon = CySsModel.CopyForPaste(subSubCon);
                            newSubCon.PasteIntoTarget(schematic, PointF.Empty, new CyNameChangeMap(), CyPasteType.Paste);
                            newSubCon.SheetConnShape.MoveBy(ptxlate.X, ptxlate.Y);
                        }
                        flatInstanceNames.Clear();
                        subPSchem.Disentangle();
                        subPSchem.Dispose();
                    }
                }
            }
			//establish correct layering
			int zorder = 0;
			// The second list is numbered first and the first list after it, so z-order rises from
			// 0 across all folded-in shapes.
			shapesNet2.AddRange(shapesNet1);
			foreach (CyShape tempShape in shapesNet2)
			{
				tempShape.pvt_SetZorder(zorder);
				zorder++;
			}

			// The arch properties are created if missing, then set to fixed viewer values below.
			SetupArchSpecificDocProps(schematic);

			//set some properties
			ICyDocProp doc = schematic.DocProps.Lookup("TerminalConnectColor");
			doc.Value = Color.Transparent;
			doc = schematic.DocProps.Lookup("OnlyShowSolderDotsOnWires");
			doc.Value = true;
			doc = schematic.DocProps.Lookup("WireDotSize");
			doc.Value = 3f;
			doc = schematic.DocProps.Lookup("WireBusSize");
			doc.Value = 1f;
			doc = schematic.DocProps.Lookup("WireSize");
			doc.Value = 1f;
			doc = schematic.DocProps.Lookup("CanvasBackColor");
			doc.Value = Color.White;
			doc = schematic.DocProps.Lookup("MajorGridColor");
			doc.Value = Color.White;
			doc = schematic.DocProps.Lookup("MinorGridColor");
			doc.Value = Color.White;
			doc = schematic.DocProps.Lookup("OwnerLineColor");
			doc.Value = Color.Transparent;
			doc = schematic.DocProps.Lookup("ShowGrid");
			doc.Value = false;
			doc = schematic.DocProps.Lookup("ShowGridAsLines");
			doc.Value = false;

            // Re-run the wire cleanup to take care of annotations left behind.
            schematic.WireCleanup(null);

			// Each named wire takes the shortest name among the other named wire shapes its shape
			// enumerates. Each step compares against the already shortened name. Example: a wire
			// named "U1_net" touching one named "net" becomes "net". Peons are hidden.
			foreach (var wire in schematic.Wires)
			{
				if (wire.WireShape.UserName.CanonicalName != null)
				{
					var scrumEnum = wire.WireShape.GetScrumEnumerator();
					while (scrumEnum.MoveNext())
					{
						if (scrumEnum.Current != wire.WireShape && scrumEnum.Current is CyWireShape && scrumEnum.Current.UserName.CanonicalName != null &&
							scrumEnum.Current.UserName.CanonicalName.Length < wire.WireShape.UserName.CanonicalName.Length)
							wire.WireShape.SetUserName(scrumEnum.Current.UserName.CanonicalName);
					}
				}

				if (wire.WireShape.Peon != null)
				{
					wire.WireShape.Peon.Visible = false;
				}
			}

            // Only the save error is returned. The loaded copy is released whether or not the save
            // worked.
            CyErr err;
            schematic.Save(destFile, true, out err);
            schematic.Disentangle();
            schematic.Dispose();
            return err;
        }

		#region test function

		/// <summary>
		/// Adds only the properties a model lacks, with defaults from the application settings.
		/// Properties already present keep their values.
		/// </summary>
		public static void SetupArchSpecificDocProps(CySsModel model)
		{
			GarreTecSettings settings = CyApp.AquireSettings<GarreTecSettings>();

			if (model.DocProps.Lookup("CanvasBackColor") == null)
				model.DocProps.Add(new CyColorDocProp("CanvasBackColor", 
						String.Empty, settings.CanvasBackColor, false, "Preferences"));
			if (model.DocProps.Lookup("MajorGridColor") == null)
				model.DocProps.Add(new CyColorDocProp("MajorGridColor", 
						String.Empty, settings.MajorGridColor, false, "Preferences"));
			if (model.DocProps.Lookup("MinorGridColor") == null)
				model.DocProps.Add(new CyColorDocProp("MinorGridColor", 
						String.Empty, settings.MinorGridColor, false, "Preferences"));
			if (model.DocProps.Lookup("ShowGrid") == null)
				model.DocProps.Add(new CyDocProp<bool>("ShowGrid", 
						String.Empty, settings.ShowGrid, false, "Preferences"));
			if (model.DocProps.Lookup("ShowGridAsLines") == null)
				model.DocProps.Add(new CyDocProp<bool>("ShowGridAsLines", 
						String.Empty, settings.ShowGridAsLines, false, "Preferences"));
			if (model.DocProps.Lookup("OnlyShowSolderDotsOnWires") == null)
				model.DocProps.Add(new CyDocProp<bool>("OnlyShowSolderDotsOnWires", 
						String.Empty, settings.OnlyShowSolderDotsOnWires, false, "Preferences"));
			if (model.DocProps.Lookup("OwnerLineColor") == null)
				model.DocProps.Add(new CyColorDocProp("OwnerLineColor", 
						String.Empty, settings.OwnerLineColor, false, "Preferences"));
			if (model.DocProps.Lookup("WireBusSize") == null)
            	model.DocProps.Add(new CyDocProp<float>("WireBusSize", 
						String.Empty, settings.WireBusSize, false, "Preferences"));
			if (model.DocProps.Lookup("WireDotSize") == null)
            	model.DocProps.Add(new CyDocProp<float>("WireDotSize", 
						String.Empty, settings.WireDotSize, false, "Preferences"));
			if (model.DocProps.Lookup("WireSize") == null)
				model.DocProps.Add(new CyDocProp<float>("WireSize", 
						String.Empty, settings.WireSize, false, "Preferences"));
			if (model.DocProps.Lookup("TerminalFont") == null)
            	model.DocProps.Add(new CyFontDocProp("TerminalFont", 
						String.Empty, settings.TerminalFont, false, "Preferences"));
			if (model.DocProps.Lookup("WireFont") == null)
				model.DocProps.Add(new CyFontDocProp("WireFont", 
						String.Empty, settings.WireFont, false, "Preferences"));
			if (model.DocProps.Lookup("WireFontColor") == null)
				model.DocProps.Add(new CyColorDocProp("WireFontColor", 
						String.Empty, settings.WireFontColor, false, "Preferences"));
			if (model.DocProps.Lookup("TerminalConnectColor") == null)
				model.DocProps.Add(new CyColorDocProp("TerminalConnectColor", 
						String.Empty, settings.TerminalConnectColor, false, "Preferences"));
		}

		/// <summary>
		/// Uses the first symbol terminal whose canonical name matches a child schematic terminal.
		/// The translation is the symbol position minus the schematic terminal position, and the
		/// anchor is the symbol position. Example: (100,50) and (20,10) give (80,40). With no
		/// match, the instance location is returned as both anchor and translation.
		/// </summary>
		private static PointF GetFlattenedTranslation(CyInst inst, CySchematic childSchematic, out PointF anchor)
        {
            PointF ptxlate;

			// Try to match terms on symbol with t1,t2,t3... to ones that CySchematic has.
			// Number 1 rule shall be to use the first match found
			foreach (CySymbolTerminal symTerm in inst.SharedMaster.Terminals)
			{
				foreach (var t in childSchematic.Terminals)
				{
					if (symTerm.CanonicalName == t.CanonicalName)
					{
						PointF p1 = symTerm.TermShape.Location, p2 = t.TermShape.Location;
						anchor = p1;  // same as the one that the symbol definition doc is anchored to        
						ptxlate = new PointF(p1.X - p2.X, p1.Y - p2.Y);
						return ptxlate;
					}
				}
			}
            // Default to doing nothing.
            anchor = inst.Shape.Location;
            return inst.Shape.Location;
        }

        #endregion Flattening For Arch Viewer
        #endregion Connection--General
        #region Consistency Checkers
        /// <summary>
        /// Implement forced consistency with the symbol's terminals, per DN.
        /// </summary>
        public virtual void CheckSymSchTermMatch()
        {
            NoticeSet.Purge(null, m_agent_TermMismatch);

            CyLibrary library =Project.Library;			CyComponentMaster compMaster = library.GetComponentMaster(this.CompName, ComponentSelector);
            if (compMaster == null || !compMaster.HasRepresentation(CyComponentRepTypeEnums.SYMBOL))
            {
                return;
            }

            string symbolFileName = compMaster.GetFileName(CyComponentRepTypeEnums.SYMBOL);
			var factory = GarreTecFactory.GetAppPlugin().SymbolFactory;
            CyRsltOrErr<CySymbol> symbolOrError = factory.AcquireSharedModel(symbolFileName);
            if (symbolOrError.IsNotOk)
            {
                return;
            }
            CySymbol symbol = symbolOrError.Value;

            CyDictionary<string, CyTerminal> symbolTerminals = new CyDictionary<string, CyTerminal>();
            foreach (var st in symbol.Terminals)
            {
                // A later terminal with the same base name replaces an earlier one, so only one of
                // them is compared.
                symbolTerminals[st.FullName.BaseName] = st;
            }
            CyDictionary<string, CyTerminal> schematicTerminals = new CyDictionary<string, CyTerminal>();
            foreach (var st in Terminals)
            {
                schematicTerminals[st.FullName.BaseName] = st;
            }

            List<string> stCommon = new List<string>();
            List<string> stError1 = new List<string>();
            List<string> stError2 = new List<string>();

            foreach (var key in symbolTerminals.Keys)
            {
                if (schematicTerminals.ContainsKey(key))
                {
                    stCommon.Add(key);
                }
                else
                {
                    stError2.Add(key);
                }
            }

            foreach (var key in schematicTerminals.Keys)
            {
                if (!symbolTerminals.ContainsKey(key))
                {
                    stError1.Add(key);
                }
            }

            if (stError1.Count > 0) 
            {
                foreach (string key in stError1)
                {
                    List<CyDocLoc> locations = new List<CyDocLoc>();
                    string shapeName = schematicTerminals[key].TermShape != null ? schematicTerminals[key].TermShape.ShapeName : String.Empty;
                    locations.Add(CreateDocLoc(shapeName, key));
                    sdb.SymbolSchTermExtra(NoticeSet, GetProjectId(this), m_agent_TermMismatch, locations, FileName, key);
                }
            }

            if (stError2.Count > 0) 
            {
                foreach (string key in stError2)
                {
                    List<CyDocLoc> locations = new List<CyDocLoc>();
                    string shapeName = symbolTerminals[key].TermShape != null ? symbolTerminals[key].TermShape.ShapeName : String.Empty;
                    locations.Add(symbol.CreateDocLoc(shapeName, key));
                    sdb.SymbolSchTermMissing(NoticeSet, GetProjectId(this), m_agent_TermMismatch, locations, FileName, key);
                }
            }

            foreach (string key in stCommon)
            {
                if (symbolTerminals[key].TermType != schematicTerminals[key].TermType
                    || symbolTerminals[key].Direction != schematicTerminals[key].Direction) 
                {
                    List<CyDocLoc> locations = new List<CyDocLoc>();
                    string shapeName = schematicTerminals[key].TermShape != null ? schematicTerminals[key].TermShape.ShapeName : String.Empty;
                    locations.Add(CreateDocLoc(shapeName, key));
                    sdb.SymbolSchTermMismatch(NoticeSet, GetProjectId(this), m_agent_TermMismatch, locations, FileName);
                }
            }
        }
        #endregion 
        #region RfR
        /// <summary>
        /// Only project-change tickets are subscribed to; unregistering removes every action for
        /// this client.
        /// </summary>
        private void RegisterForRfrEvents()
        {
            RfrMgr.RegisterAsReceivingClient(CyRfrMgrAction.PROJECT_CHANGED, this);
        }

        private void UnregisterForRfrEvents()
        {
            RfrMgr.UnRegisterAllActions(this);
        }

        /// <summary>
        /// Ignored during unit tests and when there is no project. Only the first ticket's action
        /// decides the branch, but reasons from all tickets are combined. Example: one ticket with
        /// SYMBOL_USERS and one with SOURCE refresh with both bits set.
        /// </summary>
        void ICyRfrReceivingClient.ProcessTkt(List<ICyRfrTkt> rfrInfos)
        {
            if (!CyApp.GetCurrentApp().IsUnitTest)
            {
                if (Project != null)
                {
                    ICyRfrTkt tkt = rfrInfos[0];
                    ICyProjectMarker topOfProject = Project.Project.GetAsMarker();
                    switch (tkt.RfrAction)
                    {
                        case CyRfrMgrAction.PROJECT_CHANGED:
                            // Since callbacks can be ordered in any way, we just must respond to the whole flock.
                            if (RfrMgr.RefreshRequired(rfrInfos, topOfProject, String.Empty))
                            {
                                CySsModelRefreshReasons reason = CySsModelRefreshReasons.NONE;
                                foreach (ICyRfrTkt currInfo in rfrInfos)
                                {
                                    CyRfrMgrPrjTkt prjTkt = CyRfrMgrPrjTkt.GetAsPrjTkt(currInfo);
                                    reason |= prjTkt.Reason;
                                }

                                pvt_Refresh(reason);
                            }
                            break;
                    }
                }
            }
        }
		#endregion

		/// <summary>
		/// Must run before the instance's own name changes, because the old key is removed using
		/// GetUserGivenName.
		/// </summary>
		void ICyInstHost.NotifyNameChange(CyInst inst, string newName)
		{
			m_insts.Remove(inst.GetUserGivenName());
			m_insts.Add(newName, inst);
		}

		ICyParamsDocument ICyInstHost.ParamEvaluationDocument
		{
			get { return this; }
		}

        CySsModel ICyParamsDocument.SsModel
        {
            get { return this; }
        }

        /// <summary>
        /// Prefers the schematic of an already open document. Otherwise it acquires the shared
        /// model, and returns null when the project is null or loading fails.
        /// </summary>
        public static CySchematic GetTopSchematic_READONLY(CyPrjMgmtProjectPrivoNoExe project)
        {
            CySchematic schematic = null;
            if (project != null)
            {
                string fileReadyForDDA = project.GetBestFitFileForTopComponent(CyComponentRepTypeEnums.SCHEMATIC);
                if (WellaTo.MainFramework != null)
                {
                    ICyDocument doc;
					CyDocumentManager docManager = WellaTo.MainFramework.DocumentManager;
					docManager.TryGetDocument(fileReadyForDDA, out doc);
	                ICySchematicDocument schDoc = doc as ICySchematicDocument;
	                if (schDoc != null)
                    {
                        schematic = schDoc.Schematic;
                    }
                    else
                    {
                        var factory = GarreTecFactory.GetAppPlugin().SchematicFactory;
                        CyRsltOrErr<CySchematic> schematicOrError = factory.AcquireSharedModel(fileReadyForDDA);
                        if (!schematicOrError.IsNotOk)
                        {
							schematic = schematicOrError.Value;
                        }
                    }
                }
                else
                {
                    var factory = GarreTecFactory.GetAppPlugin().SchematicFactory;
                    CyRsltOrErr<CySchematic> schematicOrError = factory.AcquireSharedModel(fileReadyForDDA);
                    if (!schematicOrError.IsNotOk)
                    {
					    schematic = schematicOrError.Value;
                    }
                }
            }
            return schematic;
        }

		ICyComponentManager ICyInstHost.ComponentManager
		{
			get { return Project; }
		}

		/// <summary>
		/// RemoveCommon runs first, then the item is parked. Nothing is recorded for undo, and a
		/// disabled instance is not keyed by name.
		/// </summary>
		public void DisableInst(CyInst inst)
		{
			RemoveCommon(inst);
			m_disabledInsts.Add(inst);
		}

		public void DisableWire(CyWire wire)
		{
			RemoveCommon(wire);
			m_disabledWires.Add(wire);	
		}

		public void DisableSheetConn(CySheetConn sheetConn)
		{
			RemoveCommon(sheetConn);
			m_disabledSheetConns.Add(sheetConn);
		}

		public void DisableSchematicTerm(CySchematicTerminal term)
		{
			RemoveCommon(term);
			m_disabledTerminals.Add(term);
		}

        /// <summary>
        /// This calls the base removal directly, bypassing this class's override, which would only
        /// search the disabled annotation list first.
        /// </summary>
        public void DisableCrate(CyCrate crate)
		{
            // NoticeSet: Remove the item upon disabling something (CyA-5533)
            var loc = base.CreateDocLoc(crate.ShapeName, crate.ShapeName);
            NoticeSet.Purge(new[] { loc }, null);

			base.RemoveCommon(crate);
			m_disabledAnnotations.Add(crate);
		}

		public void DeleteShape(IDrateZaupporter editor, CyShape shape)
		{
			CyCarton.DeleteShapeFromHost(editor, shape);
		}

		/// <summary>
		/// InsertCommon checks the sheet again, so an item enabled while its sheet is still
		/// disabled goes straight back to the disabled list.
		/// </summary>
		public void EnableInst(CyInst inst)
		{
			m_disabledInsts.Remove(inst);
			InsertCommon(inst);
		}

		/// <summary>
		/// The style refresh covers preference changes made while the wire was disabled, since
		/// SetPreferenceDrivenStyles skips disabled wires.
		/// </summary>
		public void EnableWire(CyWire wire)
		{
            wire.WireShape.UpdateFromPreferences();
			m_disabledWires.Remove(wire);
			InsertCommon(wire);
		}

		public void EnableSheetCon(CySheetConn conn)
		{
			conn.SheetConnShape.SetupStyles();
			m_disabledSheetConns.Remove(conn);
			InsertCommon(conn);	
		}

		public void EnableSchematicTerm(CySchematicTerminal term)
		{
			m_disabledTerminals.Remove(term);
			InsertCommon(term);
		}

        /// <summary>
        /// Goes straight to the base insertion, without the disabled-sheet test that the override
        /// applies.
        /// </summary>
        public void EnableCrate(CyCrate crate)		{			m_disabledAnnotations.Remove(crate);			base.InsertCommon(crate);		}

		/// <summary>
		/// Active items on the sheet, matched by sheet name. Annotations are included only when
		/// ShouldDisableCrate accepts them.
		/// </summary>
		public List<ICyDisableable> GetDisableableItems(CySheet sheet)
		{
			List<ICyDisableable> items = new List<ICyDisableable>();
			
			foreach (CyInst item in m_insts.Values )
			{
				if (item.Carton.Sheet.Name == sheet.Name)
				{
					items.Add(item);	
				}
			}
			
			foreach (CyWire item in m_wires)
			{
				if (item.Sheet.Name == sheet.Name)
				{
					items.Add(item);
				}	
			}
			
			foreach (CySheetConn item in m_sheetConns)
			{
				if (item.Sheet.Name == sheet.Name)
				{
					items.Add(item);
				}	
			}
			
			foreach (CySchematicTerminal item in m_terminals)
			{
				if (item.Carton.Sheet.Name == sheet.Name)
				{
					items.Add(item);
				}	
			}
			
			foreach (CyCrate item in Crates)
			{
				if (item.Sheet.Name == sheet.Name && ShouldDisableCrate(item, sheet))
				{
					items.Add(item);
				}	
			}

			return items;			
		}

        /// <summary>
        /// Only default-layer annotations that are not part of the sheet's disabled overlay can be
        /// disabled.
        /// </summary>
        private static bool ShouldDisableCrate(CyCrate crate, CySheet sheet)
        {
            return crate.Layer == GarreTecLayer.Default && sheet != null && !sheet.IsDisabledSheetOverlay(crate.GdeShape);
        }        

		/// <summary>
		/// Distinct component names of disabled instances, compared ignoring case.
		/// </summary>
		public IEnumerable<string> DisabledInstComponentNames
        {
            get
            {
                HashSet<string> sorted = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                foreach (CyInst curInst in m_disabledInsts)
                {
                    sorted.Add(curInst.ComponentName);
                }
                return sorted;
            }
        }

		/// <summary>
		/// Disabled items on the sheet, returned in rising z-order. Ties keep gathering order:
		/// instances, wires, connectors, terminals, annotations. Example: an instance at z=2, a
		/// wire at z=5 and another instance at z=5 come back as the z=2 instance, the z=5 instance,
		/// then the wire.
		/// </summary>
		public IEnumerable<ICyDisableable> GetEnableableItems(CySheet sheet)
		{
			List<ICyDisableable> items = new List<ICyDisableable>();
			SortedList<int, List<ICyDisableable>> zOrdered = new SortedList<int, List<ICyDisableable>>();
			
			foreach (CyInst item in m_disabledInsts)
			{
				if (item.Carton.Sheet.Name == sheet.Name)
				{
					AddToSortedList(zOrdered, item.Shape.Zorder, item);
				}	
			}
			
			foreach (CyWire item in m_disabledWires)
			{
				if (item.Sheet.Name == sheet.Name)
				{
					AddToSortedList(zOrdered, item.WireShape.Zorder, item);
				}	
			}
			
			foreach (CySheetConn item in m_disabledSheetConns)
			{
				if (item.Sheet.Name == sheet.Name)
				{
					AddToSortedList(zOrdered, item.SheetConnShape.Zorder, item);
				}	
			}
			
			foreach (CySchematicTerminal item in m_disabledTerminals)
			{
				if (item.Carton.Sheet.Name == sheet.Name)
				{
					AddToSortedList(zOrdered, item.TermShape.Zorder, item);	
				}	
			}
			
			foreach (CyCrate item in m_disabledAnnotations)
			{
				if (item.Sheet.Name == sheet.Name)
				{
					AddToSortedList(zOrdered, item.GdeShape.Shape.Zorder, item);
				}	
			}
			
			foreach (var pair in zOrdered)
			{
				foreach (var item in pair.Value)
				{
					items.Add(item);
				}
			}
			
			return items;
		}

		private void AddToSortedList(SortedList<int, List<ICyDisableable>> list, int zorder, ICyDisableable disableable)
		{
			if (!list.ContainsKey(zorder))
			{
				list[zorder] = new List<ICyDisableable>();
			}
			
			list[zorder].Add(disableable);
		}

		/// <summary>
		/// Reverses a sheet operation found by name: undoing a DISABLE enables the sheet, and
		/// undoing an enable disables it. UndoRemove reapplies the original operation.
		/// </summary>
		public CySheetUndoInfo UndoInsert(CySheetUndoInfo obj)
        {
			CySheet sheet = null;
			foreach (CySheet sht in SheetMgr.Sheets)
			{
				if (sht.Name == obj.SheetName)
				{
					sheet = sht;
					break;
				}
			}
		
			if (obj.Operation == CySheetUndoInfo.OperationType.DISABLE)
				sheet.EnableSheet();
			else
				sheet.DisableSheet();
			return obj;
        }

        public CySheetUndoInfo UndoRemove(CySheetUndoInfo obj)
        {
            CySheet sheet = null;
            foreach (CySheet sht in SheetMgr.Sheets)
			{
				if (sht.Name == obj.SheetName)
				{
					sheet = sht;
					break;
				}
			}
			if (obj.Operation == CySheetUndoInfo.OperationType.DISABLE)
				sheet.DisableSheet();
			else
				sheet.EnableSheet();
            return obj;
        }
        
		/// <summary>
		/// Sheet operations have no modify form, so null is returned.
		/// </summary>
		public CySheetUndoInfo UndoModify(CySheetUndoInfo obj)
        {
            return null;
        }

        #region ICyComponentUpdateDocument Members

        /// <summary>
        /// Each update is matched to the first active instance with the same user-given name, and
        /// unmatched updates are skipped. When anything changed, candidates are cleared, the file
        /// is saved, and any open document for it is reloaded. The save error is returned; with no
        /// change the result is Ok and nothing is saved.
        /// </summary>
        public CyErr UpdateComponentVersions(IEnumerable<KeyValuePair<ICyCutInst, CyCompName>> updates, WellaTo fwk)
        {
            bool updated = false;
			foreach (var pair in updates)
			{
				ICyCutInst cutInst = pair.Key;
				CyCompName compName = pair.Value;
				CyInst inst = null;

				foreach (CyInst i in Insts)
				{
					if (i.GetUserGivenName() == cutInst.GetUserGivenName())
					{
						inst = i;
						break;
					}
				}

				if (inst != null)
				{
					inst.UpdateComponentVersion(compName);
					updated = true;
				}
			}

            var err = CyErr.Ok;
            if (updated)
			{
				ClearMergeCandidates();

				// it's important to save first, 
				// this will cause WireCleanup to run correctly when the file is reloaded
				err = Save();

				ICyDocument updatingDocument;
				if (fwk != null && fwk.DocumentManager.TryGetDocument(FileName, out updatingDocument))
				{
					updatingDocument.ReloadFile();
				}
			}
            return err;
        }

        #endregion
    }
}
