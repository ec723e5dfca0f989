/*
 * Keeps a dictionary of clock records keyed by clock ID and answers most per-clock queries by
 * reading one field off the stored record, while derived classes supply device-specific answers
 * such as domain, direct connection and divider limits. Edits such as start-on-reset changes,
 * removals and imports from an editor copy update the records, then call SolveClocks. SolveClocks
 * purges notices, resets every clock's solution, orders the clocks with ComputeSchedule, and
 * solves and DRC-checks those with no recorded error. PublishDwrClockInfo then writes each clock's
 * config dictionary under a section chosen by its scope and hands the whole tree to the resource
 * manager. The SuspendUpdates flag makes both solving and publishing return at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using NorleNo.Common.Base;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.Library;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Extensions.Gde;
using NorleNo.Framework;

namespace NorleNo.Device.FitLib.DesignWideResources.Clocks
{
    /* Clock Solving
     * We solve the clocks by walking the clocks in a depth-first manner starting at leaf nodes.  We need to do this since
     * we cannot solve a given clock unless we know what frequencies we have available.  For example, say we've hooked the
     * SMP clk up to a master input clock that has a divider on it.  In this case, the SMP clk depends on the master input clk
     * and thus it cannot be solved until we've solved the master input clock first.  This would not the case if multiple
     * clocks were connected to the input since then all those clocks would need to be solved before we could solve the SMP clk.
     */
    #region ICyClockModel
    public abstract class CyClockModel<T> : CyResourceModel, ICyClockModel, IGarreTecClockQuery
        where T : CyClockInfo
    {
        #region Keys

        /// <summary>
        /// Section names under which PublishDwrClockInfo files each clock's config by scope. The
        /// design-wide name is also where _removeDesignWideClkAndPublishClockInfo deletes entries,
        /// so the strings must match the stored data exactly; data written under an old spelling
        /// would no longer be found by GoTo.
        /// </summary>
        protected const string KEY_SYSTEM_CLKS = "SystemClks";
        protected const string KEY_DESIGN_WIDE_CLKS = "DesigneWideClks";
        protected const string KEY_LOCAL_CLKS = "LocalClks";
        protected const string KEY_SOURCE_CLKS = "SourceClks";
        protected const string KEY_CLOCK_SOLVER = "ClockSolver";
        #endregion

        #region Member Vars

        /// <summary>
        /// All clock records known to the model, keyed by clock ID. Most query methods index it
        /// directly and so expect the ID to be present. IsKnownClockID, GetClockDisplayName,
        /// GetClockInfoQueryByID and GetClockInfo use lookups that tolerate unknown IDs.
        /// </summary>
        protected readonly CyDictionary<string, T> m_clocks;
        public readonly ICySelectedDeviceQuery DeviceQuery;
        protected readonly CyPrjMgmtProjectPrivoNoExe OwningPrj;
        #endregion

        #region Abstract

        /// <summary>
        /// Clock ID returned as the default for both existing and phase-align selections, and whose
        /// display name SynthWithMasterClkName reports.
        /// </summary>
        public abstract string DividerSourceClockId { get; }
        /// <summary>
        /// ID that IsScBoostPumpClk compares against. That clock cannot have its start-on-reset set
        /// by the user, is not removable, and has StartOnReset forced to VddaPumpClkStartOnReset.
        /// </summary>
        protected abstract string BoostClockId { get; }
        public abstract bool GetClockSyncWithMasterClk( string clkID );
        public abstract bool ReservedForClockUse( CyPad pad, out string clkName );
        public abstract bool IsPreservedClockName( string clkname );
        /// <summary>
        /// Returns a flag set. IsClockDigital, IsClockAnalog and IsClockFF each test a single bit
        /// of it, so one clock may answer true to more than one of them.
        /// </summary>
        public abstract CyClockDomains GetClockDomain( string clkID );
        public abstract string GetWarningMsg( string clkID );
        /// <summary>
        /// Consulted by GetStartedOnReset, GetCanSetStartOnReset and GetStartOnResetToolTip. A
        /// direct-connect clock takes its start-on-reset state from its source instead of its own
        /// setting.
        /// </summary>
        public abstract bool GetClockIsDirectConnect( string clkID );
        public abstract int GetMaxDividersByDomain( CyClockDomains domain );
        public abstract int GetCurrentDividerCountByDomain( CyClockDomains domain );
        public abstract CyClockModel<T> CloneForEditor();

        /// <summary>
        /// Model-wide design rule check. SolveClocks runs it after every error-free clock's own
        /// DRC, passing the same elaboration info object.
        /// </summary>
        protected abstract void CheckDRCs( CyElabInfo info );
        protected abstract void LogClocks();
        #endregion

        #region Construction/Destruction

        /// <summary>
        /// Primary constructor. The device query is the base class's DWRMgr, and the owning project
        /// is looked up once here.
        /// </summary>
        protected CyClockModel( ICyResourceModelMgr dwrMgr, WellaTo framework )
            : base( dwrMgr, framework )
        {
            m_clocks = new CyDictionary<string, T>();
            DeviceQuery = DWRMgr;

            OwningPrj = dwrMgr.GetOwningProject<CyPrjMgmtProjectPrivoNoExe>();
        }

        /// <summary>
        /// Copy constructor. The clock dictionary starts empty rather than holding the source's
        /// records, so any clocks must be added by the derived class. The device query reference is
        /// shared with src.
        /// </summary>
        protected CyClockModel( CyClockModel<T> src )
            : base( src )
        {
            m_clocks = new CyDictionary<string, T>();
            DeviceQuery = src.DeviceQuery;
            OwningPrj = src.DWRMgr.GetOwningProject<CyPrjMgmtProjectPrivoNoExe>();
        }

        protected override void Dispose( bool wasUser )
        {
            base.Dispose( wasUser );
        }
        #endregion

        #region Properties

        /// <summary>
        /// Value forced onto the boost pump clock's StartOnReset in GetStartedOnReset and
        /// SetStartOnReset. It is false unless a derived class overrides it.
        /// </summary>
        protected virtual bool VddaPumpClkStartOnReset { get { return false; } }
        #endregion

        #region Implementation of ICyResourceModel

        public override CyResourceType ResourceType { get { return CyResourceType.Clock; } }

        public override string ResourceLocalizedName { get { return ralrilor.Clocks; } }

        /// <summary>
        /// A reload is requested only when the changed resources include Device. Changes to any
        /// other resource type leave the clock model as it is.
        /// </summary>
        protected override bool DoRequireReload( List<CyResourceType> resources )
        {
            return resources.Contains( CyResourceType.Device );
        }
        #endregion

        #region ICyClockModel members and helpers

        /// <summary>
        /// Looks the clock up by ID, then builds its navigation locations. For local clocks the
        /// result includes the clock-editor location as well as the instance location.
        /// </summary>
        public IEnumerable<CyDocLoc> CreateDocLoc( string clkID )
        {
            ICyClockInfoQuery clk = GetClockInfoQueryByID( clkID );
            return CreateDocLoc( clk, true );
        }
        public IEnumerable<string> ClockIDs
        {
            get
            {
                // Returns a copy of the keys rather than a live view. Callers can therefore
                // iterate it while m_clocks changes, as ConfigurableClockIDs does.
                return new List<string>( m_clocks.Keys );
            }
        }
        public bool IsKnownClockID( string clkID )
        {
            // A null ID is rejected before the dictionary lookup.
            if( null == clkID ) return false;
            return m_clocks.ContainsKey( clkID );
        }

        /// <summary>
        /// From here on, the simple getters index m_clocks with the given ID and return one field
        /// of the record.
        /// </summary>
        public bool GetClockEnabled( string clkID )
        {
            var clk = m_clocks[ clkID ];
            return clk.Enabled;
        }

        public virtual bool IsValidNewLocalReference( string clkID )
        {
            var clk = m_clocks[ clkID ];
            return clk.IsValidNewDividedLocalClkSrc;
        }

        public bool IsValidExistingLocalReference( string clkID )
        {
            var clk = m_clocks[ clkID ];
            return clk.IsValidExistingLocalClkSrc;
        }

        public bool IsValidPhaseAlignReference( string clkID )
        {
            var clk = m_clocks[ clkID ];
            return clk.IsValidPhaseAlignClkSrc;
        }

        public string GetClockDisplayName( string clkID )
        {
            T result;
            // An unknown ID falls back to the ID string itself, so callers always get some text to
            // show.
            if( m_clocks.TryGetValue( clkID, out result ) )
            {
                return result.DisplayName;
            }
            else return clkID;
        }

        public CyClockScope GetClockScope( string clkID )
        {
            var clk = m_clocks[ clkID ];
            return clk.Scope;
        }

        public CyClockDeriveType GetClockDeriveType( string clkID )
        {
            var clk = m_clocks[ clkID ];
            return clk.DeriveType;
        }
        public bool IsClockDigital( string clkID )
        {
            var clockDomain = GetClockDomain( clkID );
            // Masks out just the Digital bit. For example, a domain of Digital|FF gives true here
            // and in IsClockFF, and false in IsClockAnalog.
            return ( CyClockDomains.Digital == ( clockDomain & CyClockDomains.Digital ) );
        }
        public bool IsClockAnalog( string clkID )
        {
            var clockDomain = GetClockDomain( clkID );
            return ( CyClockDomains.Analog == ( clockDomain & CyClockDomains.Analog ) );
        }
        public bool IsClockFF( string clkID )
        {
            var clockDomain = GetClockDomain( clkID );
            return ( CyClockDomains.FF == ( clockDomain & CyClockDomains.FF ) );
        }
        public double GetClockActualPeriod( string clkID )
        {
            var clk = m_clocks[ clkID ];
            return clk.ActualPeriod;
        }

        public string GetClockAPIName( string clkID )
        {
            var clk = m_clocks[ clkID ];
            return clk.CreateAPIPrefixWithInstanceName();
        }

        public string GetDefaultExistingClkID()
        {
            return DividerSourceClockId;
        }
        public string GetDefaultPhaseAlignClkID()
        {
            return DividerSourceClockId;
        }

        public CyFrequency GetClockActualFreq( string clkID )
        {
            var period = GetClockActualPeriod( clkID );

            // Converts the solved period into a frequency value.
            var freq = CyFrequency.PeriodToFreq( period );
            return freq;
        }
        /// <summary>
        /// Splits the frequency into its value and unit and returns false when CyFrequency reports
        /// it as undefined. The out values are filled either way.
        /// </summary>
        public bool GetClockActualFreq( string clkID, out double freq, out byte unit )
        {
            var k = GetClockActualFreq( clkID );

            freq = k.FreqValue;
            unit = k.Unit;

            return ( !k.Undefined );
        }
        public uint GetClockDivider( string clkID )
        {
            var clk = m_clocks[ clkID ];
            return clk.Divider;
        }
        public double GetClockPlusAccuracyPercent( string clkID )
        {
            var clk = m_clocks[ clkID ];
            return clk.PlusAccuracyPercent;
        }
        public double GetClockMinusAccuracyPercent( string clkID )
        {
            var clk = m_clocks[ clkID ];
            return clk.MinusAccuracyPercent;
        }
        public double GetClockDesiredPeriod( string clkID )
        {
            var clk = m_clocks[ clkID ];
            return clk.DesiredPeriod;
        }

        /// <summary>
        /// The desired period is turned into a frequency in the same way as the actual one.
        /// </summary>
        public CyFrequency GetClockDesiredFreq( string clkID )
        {
            var period = GetClockDesiredPeriod( clkID );

            var freq = CyFrequency.PeriodToFreq( period );

            return freq;
        }

        public virtual CyClockPlacement GetDesiredClockPlacement( string clkID )
        {
            return CyClockPlacement.Auto;
        }

        /// <summary>
        /// System clocks follow their enabled flag. A direct-connect clock with a known source asks
        /// that source recursively, so a chain such as A to B to a system clock resolves to the
        /// system clock's enabled state. Otherwise the record's own StartOnReset is returned.
        /// </summary>
        public bool GetStartedOnReset( string clkID )
        {
            var scope = GetClockScope( clkID );

            if( scope == CyClockScope.System )
            {
                return GetClockEnabled( clkID );
            }

            var directConnect = GetClockIsDirectConnect( clkID );
            if( directConnect )
            {
                var srcClkID = GetSourceClockId( clkID );
                if( IsKnownClockID( srcClkID ) )
                {
                    return GetStartedOnReset( srcClkID );
                }
            }

            // For the boost pump clock, the stored flag is overwritten with
            // VddaPumpClkStartOnReset before it is read, so this query also rewrites the record.
            if( IsScBoostPumpClk( clkID ) )
            {
                var info = m_clocks[ clkID ];
                info.StartOnReset = VddaPumpClkStartOnReset;
            }

            var clk = m_clocks[ clkID ];
            return clk.StartOnReset;
        }

        public CyErr GetClockError( string clkID )
        {
            // A null or empty message from GetErrorMsg counts as no error and yields CyErr.Ok.
            var errMsg = GetErrorMsg( clkID );
            if( false == String.IsNullOrEmpty( errMsg ) )
            {
                return new CyErr( errMsg );
            }

            return CyErr.Ok;
        }

        public string SynthWithMasterClkName
        {
            get
            {
                var clk = GetClockInfo<T>( DividerSourceClockId );
                return clk.DisplayName;
            }
        }
        public bool HasSourceClockID( string clkID )
        {
            var clk = m_clocks[ clkID ];
            return clk.HasSrcClk;
        }
        public string GetSourceClockId( string clkID )
        {
            var clk = m_clocks[ clkID ];
            return clk.SrcClkID;
        }

        /// <summary>
        /// The base behaviour reports the feature as unsupported. It still sets the out value to
        /// HighPerformance, and it returns an error; derived classes may override it.
        /// </summary>
        public virtual CyErr GetPumpClockMode( out CyPumpClockMode_v1 clockMode )
        {
            clockMode = CyPumpClockMode_v1.HighPerformance;
            return new CyErr( "The selected device does not support pump clock mode selection" );
        }
        #endregion

        #region Helpers and internal

        /// <summary>
        /// Create a doc loc for navigating to the clock ID
        /// </summary>
        /// <param name="clk">Just a tad faster than calling CreateDocLoc( clkID )</param>
        /// <returns></returns>
        public IEnumerable<CyDocLoc> CreateDocLoc( ICyClockInfoQuery clk )
        {
            return CreateDocLoc( clk, true );
        }
        public virtual string GetDesignWideClockCompName()
        {
            // Picks the highest available version of the clock component, as known to the owning
            // project's component manager.
            return CySystemComponents.GetMaxComponentVersion( CySystemComponents.Set.CLOCK, DWRMgr.GetOwningProject<ICyComponentManager>() );
        }
        /// <summary>
        /// Reads the driver name and required version from the default parameters of the
        /// highest-version clock PDL symbol. Each stage runs only while err is still OK, so the
        /// first failure decides the message. Any failure is reported through fit, and the result
        /// becomes the pair "unknown" and 0.0.0.
        /// </summary>
        public Tuple<string, CyVersion> GetDesignWideClockPDLInfo()
        {
            var pathToPdlSymbol = CySystemComponents.GetComponentSymbolPathOfMaxVersion( CySystemComponents.Set.CLOCK_PDL,
                DWRMgr.GetOwningProject<ICyComponentManager>() );
            var cache = GarreTecFactory.GetAppPlugin().SymbolFactory;
            var symbol = cache.AcquireSharedModel( pathToPdlSymbol );

            CyErr err = symbol.Error;
            string pdl = string.Empty;
            CyVersion version = new CyVersion( 0, 0, 0 );
            CyParam pdlNameParam = null;
            CyParam pdlReqdVersion = null;

            // The name parameter must exist and carry no errors. If it has errors, they are
            // combined into one message.
            if ( err.IsOk )
            {
                // grab the built-in parameters and get the needed info from there
                if ( symbol.Value.DefaultParams.TryGetParam( "CY_PDL_DRIVER_NAME",
                    out pdlNameParam ) )
                {
                    if ( 0 < pdlNameParam.ErrorCount )
                    {
                        err = CreatePdlParamErrorMsgForDesignWideClocks( pdlNameParam );
                    }
                }
                else err = new CyErr( @"Internal error: unable to find built-in parameter CY_PDL_DRIVER_NAME" );
            }

            // The same check is repeated for the required-version parameter, and it runs only if
            // the name parameter passed.
            if ( err.IsOk )
            {
                // grab the built-in parameters and get the needed info from there
                if ( symbol.Value.DefaultParams.TryGetParam( "CY_PDL_DRIVER_REQ_VERSION",
                        out pdlReqdVersion ) )
                {
                    if ( 0 < pdlReqdVersion.ErrorCount )
                    {
                        err = CreatePdlParamErrorMsgForDesignWideClocks( pdlReqdVersion );
                    }
                }
                else err = new CyErr( @"Internal error: unable to find built-in parameter CY_PDL_DRIVER_REQ_VERSION" );
            }


            // Both parameters were found without errors. When either expression is empty, the name
            // is kept as read and the version stays 0.0.0 with no error. Otherwise the name must
            // be a valid identifier and the version text must parse.
            if ( err.IsOk )
            {
                pdl = pdlNameParam.Expression;
                if ( !String.IsNullOrEmpty( pdl ) &&
                    !String.IsNullOrEmpty( pdlReqdVersion.Expression ) )
                {
                    err = CyBasic.IsValidIdentifierName( pdl );
                    if ( err.IsOk )
                    {
                        version = CyVersion.Create( pdlReqdVersion.Expression );
                        if ( null == version )
                        {
                            err = new CyErr( @"Malformed version number in CY_PDL_DRIVER_REQ_VERSION parameter." );
                        }
                    }
                }
            }

            // Any failure replaces both values, so callers never get a half-filled pair.
            if ( err.IsNotOk )
            {
                fit.DesignWideClockApiGenError( CyApp.CurrentMsgMgr, pathToPdlSymbol, err.Message );
                pdl = "unknown";
                version = new CyVersion( 0, 0, 0 );
            }

            return new Tuple<string, CyVersion>( pdl, version );
        }

        /// <summary>
        /// Builds a header naming the parameter, followed by each error on its own line; for errors
        /// "a" and "b" the message is header, newline, "a", newline, "b". Callers invoke it only
        /// when ErrorCount is positive, because Aggregate has no seed and needs a non-empty Errors
        /// sequence.
        /// </summary>
        private static CyErr CreatePdlParamErrorMsgForDesignWideClocks( CyParam param )
        {
            var msg = "Errors in '" + param.DisplayName + "' parameter in clock component symbol. " +
                 Environment.NewLine + param.Errors.Aggregate( ( current, next ) => current + Environment.NewLine + next );
            return new CyErr( msg );
        }
        
        public bool IsSynchronous( string clkID )
        {
            return GetClockSyncWithMasterClk( clkID );
        }

        /// <summary>
        /// Returns null for unknown or null IDs instead of indexing, unlike most of the getters
        /// here.
        /// </summary>
        public ICyClockInfoQuery GetClockInfoQueryByID( string clkID )
        {
            return IsKnownClockID( clkID ) ? m_clocks[ clkID ] : null;
        }

        #region Start On Reset knowledge
        /// <summary>
        /// Start-on-reset is user-settable only for clocks that are not system scope, not the boost
        /// clock and not direct-connect. These are the cases where GetStartedOnReset reads the
        /// record's own flag without override.
        /// </summary>
        public bool GetCanSetStartOnReset( string clkID )
        {
            var scope = GetClockScope( clkID );
            if( scope == CyClockScope.System ) return false;
            if( clkID == BoostClockId ) return false;

            var directConnect = GetClockIsDirectConnect( clkID );
            return ( !directConnect );
        }

        /// <summary>
        /// The tooltip explains why the option is fixed. An empty string comes back for every clock
        /// that is neither system scope nor direct-connect, and that includes the boost clock.
        /// </summary>
        public string GetStartOnResetToolTip( string clkID )
        {
            var scope = GetClockScope( clkID );
            if( scope == CyClockScope.System )
            {
                return ralrilor.SystemClkStartOnResetToolTip;
            }

            var directConnect = GetClockIsDirectConnect( clkID );
            if( directConnect )
            {
                return ralrilor.ExistingClkStartOnResetToolTip;
            }

            return String.Empty;
        }
        #endregion

        public bool IsValidNewDesignWideReference( string clkID )
        {
            var clk = m_clocks[ clkID ];
            return clk.IsValidNewDividedDesignWideClkSrc;
        }

        public bool IsValidExistingDesignWideReference( string clkID )
        {
            var clk = m_clocks[ clkID ];
            return clk.IsValidExistingDesignWideClkSrc;
        }

        /// <summary>
        /// Scans every record and compares display names exactly. Display names are not the
        /// dictionary key, so no keyed lookup is possible.
        /// </summary>
        public bool IsKnownClockName( string clkname )
        {
            foreach( var clk in m_clocks.Values )
            {
                if( clk.DisplayName == clkname )
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Only design-wide clocks may be removed; other scopes return an error without changing
        /// anything. An ID that is not in the dictionary passes the scope check, the Remove finds
        /// nothing, and the remaining clocks are still re-solved and the stored entry is purged.
        /// </summary>
        public virtual CyErr RemoveClock( string clkID  )
        {
            T clk;
            if ( m_clocks.TryGetValue( clkID, out clk ) )
            {
                switch ( clk.Scope )
                {
                    case CyClockScope.DesignWide:
                        // allowed
                        break;
                    case CyClockScope.System:
                        return new CyErr( ralrilor.CannotRemoveSystemClock );
                    case CyClockScope.Local:
                        return new CyErr( ralrilor.CannotRemoveLocalClock );
                    case CyClockScope.Undefined:
                    default:
                        return new CyErr( ralrilor.CannotRemoveClock );
                }
            }

            // The tree is re-solved before the stored entry is purged. Any enabled clock that
            // named the removed clock as its source then gets a reference-not-found error from
            // ComputeSchedule.
            m_clocks.Remove( clkID );

            // solve all of the remaining ones
            SolveClocks();
            // purge the component state just for the clock being removed
            _removeDesignWideClkAndPublishClockInfo( clkID );

            return CyErr.Ok;
        }

        /// <summary>
        /// Deletes only the removed clock's entry from the design-wide section of the stored data,
        /// then writes the edited tree back instead of republishing every clock. If the section is
        /// missing, nothing is deleted, but the data is still written.
        /// </summary>
        private void _removeDesignWideClkAndPublishClockInfo( string clkID )
        {
            var storedData = GetStoredData( CyResourceDWRKey.Clock );
            var dataEditor = new CyDWRDataEdit( storedData );

            var navErr = dataEditor.GoTo( KEY_DESIGN_WIDE_CLKS );
            if( navErr.IsOk )
            {
                dataEditor.RemoveKey( clkID );
            }

            var allInstGuidsToHierNames = GetAllInstGuidsToHierNames();
            SetDataInDWRMgr( CyResourceDWRKey.Clock, dataEditor.Data, allInstGuidsToHierNames );
        }

        /// <summary>
        /// Lazily yields the IDs of clocks that are not Source scope and are marked ShowInDWR. It
        /// iterates the ClockIDs snapshot, so each query is made at the time that ID is yielded.
        /// </summary>
        public IEnumerable<string> ConfigurableClockIDs
        {
            get
            {
                foreach( var id in ClockIDs )
                {
                    var query = GetClockInfoQueryByID( id );
                    if( ( query.Scope != CyClockScope.Source ) &&
                        ( query.ShowInDWR ) )
                    {
                        yield return id;
                    }
                }
            }
        }

        /// <summary>
        /// One solver by default. ActiveClockSolver always reports 0 and ignores writes unless
        /// overridden.
        /// </summary>
        public virtual uint NumClockSolvers { get { return 1; } }

        public virtual int ActiveClockSolver
        {
            get { return 0; }
            set { /* no-op */ }
        }

        /// <summary>
        /// A clock is removable when it is design-wide and not the boost clock. Design-wide scope
        /// is the same rule that RemoveClock enforces.
        /// </summary>
        public virtual bool IsClockRemovable( string clkID ) { return ( ( clkID != BoostClockId ) && ( GetClockScope( clkID ) == CyClockScope.DesignWide ) ); }

        public bool GetClockCheckTolerance( string clkID )
        {
            T clk = m_clocks[clkID];
            return clk.CheckTolerance;
        }

        public virtual bool GetClockIsToleranceUsed( string clkID )
        {
            T clk = m_clocks[clkID];
            return clk.UseTolerance;
        }

        public double GetClockMinusTolerancePercent( string clkID )
        {
            T clk = m_clocks[clkID];
            return clk.MinusTolerancePercent;
        }

        public double GetClockPlusTolerancePercent( string clkID )
        {
            T clk = m_clocks[clkID];
            return clk.PlusTolerancePercent;
        }
        /// <summary>
        /// Returns the record's tooltip for a known clock, and an empty string for an unknown or
        /// null ID.
        /// </summary>
        public string GetInfoMsg( string clkID )
        {
            var clk = GetClockInfoQueryByID( clkID );
            if ( null != clk )
            {
                return clk.GetToolTip();
            }

            return String.Empty;
        }
        #endregion

        #region ICyClockModel members domain OR's on each solved clk info

        public string GetSourceDisplayName( string clkID )
        {
            T clk = m_clocks[clkID];
            // The record resolves its source's display name through this model.
            return clk.GetSrcDisplayName( this );
        }
        #endregion

        #region Modify members, factored by resource type

        public void SetStartOnReset( string clkID, bool startOnReset )
        {
            SetStartOnReset( new string[] { clkID }, startOnReset );
        }

        /// <summary>
        /// Each listed clock gets the requested flag, except the boost pump clock, which always
        /// receives VddaPumpClkStartOnReset. The tree is then solved once and published once for
        /// the whole batch. The single-ID overload wraps its ID in a one-element array.
        /// </summary>
        public void SetStartOnReset( IEnumerable<string> clkIDs, bool startOnReset )
        {
            foreach( var clkID in clkIDs )
            {
                var clk = m_clocks[ clkID ];
                clk.StartOnReset = IsScBoostPumpClk( clkID ) ? VddaPumpClkStartOnReset : startOnReset;
            }

            SolveClocks();
            PublishDwrClockInfo();
        }
        #endregion

        #region API Parameters

        /// <summary>
        /// Get API param/value pairs that are guaranteed to be valid.
        /// NOTE: since generated api parameters depand on the decisions made on the customizer, this call
        /// should be used with care.
        /// </summary>
        /// <param name="clkID">name of clk being queried</param>
        /// <returns>dictionary of stringified param/value pairs</returns>
        public Dictionary<string, string> GetAPIParamDict( string clkID )
        {
            var clk = m_clocks[ clkID ];
            // The record builds the parameter pairs itself and is given this model for lookups.
            return clk.GetAPIParamDict( this );
        }

        #endregion

        #region fractional divider helpers
        public bool GetFractDividerUsed( string clkID )
        {
            var clk = m_clocks[ clkID ];
            return clk.FractDividerInUse;
        }

        public uint GetFractDividerNumerator( string clkID )
        {
            var clk = m_clocks[ clkID ];
            return clk.FractDividerNumerator;
        }

        public uint GetFractDividerDenominator( string clkID )
        {
            var clk = m_clocks[ clkID ];
            return clk.FractDividerDenominator;
        }

        /// <summary>
        /// Reads both parts of the fractional divider from the same record with one lookup, instead
        /// of calling the two getters above.
        /// </summary>
        public void GetFractionalDivider( string clkID, out uint numerator, out uint denominator )
        {
            var clk = m_clocks[ clkID ];
            numerator = clk.FractDividerNumerator;
            denominator = clk.FractDividerDenominator;
        }
        #endregion

        #region Solving members, factored by resource type

        public bool IsScBoostPumpClk( string clkID )
        {
            return ( clkID == BoostClockId );
        }

        /// <summary>
        /// While true, SolveClocks and PublishDwrClockInfo return at once. A caller can set it,
        /// make several changes, clear it and then call both methods itself.
        /// </summary>
        internal protected bool SuspendUpdates { get; set; }

        /// <summary>
        /// A model without a resource manager is treated as the editor copy. This changes the
        /// project name used in logging and how doc locations are built.
        /// </summary>
        protected bool IsCloneForEditor {  get { return ( null == DWRMgr ); } }

        /// <summary>
        /// Merges an editor copy into this model. New or changed clocks are taken by reference from
        /// the editor and then removed from its dictionary, so afterwards the editor no longer
        /// holds them. Clocks here that are neither local nor design-wide and are absent from the
        /// editor are dropped. Solving and publishing happen only when something changed.
        /// </summary>
        public void ImportFromEditor( CyClockModel<T> editorModel )
        {
            bool needsResolve = false;

            // Find changed, or different clocks, from the editor
            var clksToChange = new List<T>( );
            foreach( var id in editorModel.m_clocks.Keys )
            {
                // default(T) is null because T is a class, and that null marks a clock that is new
                // to this model.
                var clk = m_clocks.ContainsKey( id ) ? m_clocks[ id ] : default( T );
                var editorChanges = editorModel.m_clocks[ id ];

                if( ( null == clk ) || clk.DidDWREditorChange( editorChanges ) )
                {
                    needsResolve = true;
                    clksToChange.Add( editorChanges );
                    m_clocks[ id ] = editorChanges;
                }
            }

            // Remove clocks that don't exist anymore
            var idsOfClksToRemove = new List<T>( );
            foreach( var clk in m_clocks.Values )
            {
                // Local and design-wide clocks are kept even when the editor lacks them; only
                // clocks of the other scopes are pruned.
                if( ( clk.Scope != CyClockScope.Local ) && ( clk.Scope != CyClockScope.DesignWide ) && ( false == editorModel.IsKnownClockID( clk.Id ) ) )
                {
                    needsResolve = true;
                    idsOfClksToRemove.Add( clk );
                }
            }

            // Remove the discovered changed clks from the next list to do this second so as not to corrupt 
            // the enumeration pattern
            foreach( var clk in clksToChange )
            {
                // After this step, the adopted record objects are held only by this model's
                // dictionary.
                editorModel.m_clocks.Remove( clk.Id );
            }

            // Remove the discovered deleted clks from the clock list to do this second so as not to corrupt 
            // the enumeration pattern
            foreach( var clk in idsOfClksToRemove )
            {
                m_clocks.Remove( clk.Id );
            }

            if( needsResolve )
            {
                SolveClocks();
                PublishDwrClockInfo();
            }
        }

        /// <summary>
        /// Solve the clock tree and save the results to the internal representation.
        /// </summary>
        public virtual void SolveClocks()
        {
            // A suspended model skips everything, including the notice purge, so notices from the
            // previous pass remain.
            if( SuspendUpdates ) return;

            // Clearing the earlier notices first means ContainsError below sees only errors raised
            // in this pass, such as those ComputeSchedule adds for missing references and cycles.
            NoticeSet.Purge();

            {
                foreach( var clk in m_clocks.Values )
                {
                    // Every solution is reset before any clock is solved. This way a clock solved
                    // early never reads a result its source kept from the previous pass.
                    clk.ResetSolution();
                }
            }

            // ComputeSchedule both orders the clocks and records errors. Clocks in a cycle, or
            // enabled clocks with a missing source, get an error and are skipped here and in the
            // DRC loop.
            List<T> sorted = ComputeSchedule( m_clocks.Values );
            foreach( var clk in sorted )
            {
                // only need to solve if clk is inside set, and not disabled
                if( clk.RequiresSolving && !ContainsError( clk.Id ) )
                {
                    clk.Solve( this );
                }
            }

            {
                // DRCs run in schedule order with one shared elaboration info object: each clock
                // first, then the model-wide check, then logging.
                CyElabInfo info = GetElabInfo( );
                foreach( var clk in sorted )
                {
                    if ( !ContainsError( clk.Id ) )
                    {
                        clk.CheckDRCs( this, info );
                    }
                }

                CheckDRCs( info );
                LogClocks( );
            }
        }

        /// <summary>
        /// Logging runs only when the application was started with the -clocklog argument, and it
        /// prints clocks sorted by netlist name. SortedList.Add needs each NetlistName to be unique
        /// and non-null.
        /// </summary>
        protected void LogClocks( CyStsMsgMgr msgMgr )
        {
            if( false == CyApp.GetCurrentApp().ContainsCommandLineArg( "-clocklog" ) ) return;

            var prjName = IsCloneForEditor ? "System Cfg Dialog" : DWRMgr.GetOwningProject<CyPrjMgmtProject>().DisplayName;

            msgMgr.Write( "" );
            msgMgr.Write( "===< Clocks for {0} >===", prjName );

            var clocks = new SortedList<string, T>( );
            foreach( var clk in m_clocks.Values )
            {
                clocks.Add( clk.NetlistName, clk );
            }

            foreach( var clk in clocks.Values ) msgMgr.Write( "{0}", clk.ToString() );
        }

        /// <summary>
        /// Order the clocks so that we can solve them from leaf nodes up the tree until we get to a clock with a
        /// direct connect.
        /// </summary>
        private List<T> ComputeSchedule( IEnumerable<T> clocks )
        {
            // guidToNodeMap maps each clock ID to its graph node ID. masterClocks starts with
            // every clock and loses each clock that another clock names as its source, so it ends
            // up holding only clocks that no other clock derives from.
            var guidToNodeMap = new Dictionary<string, int>();
            var masterClocks  = new Dictionary<string, T>();
            var nodeList      = new List<T>();

            // Create the graph.  The nodes of the graph are the driven side of the clock tree.  The edges
            // of the graph come from the source of the clock to the driven side.

            var graph = new CyGraph<T, string>(true);
            foreach (T clk in clocks)
            {
                CyGraphNode<T, string> node = graph.AddNode(clk);
                // Dictionary.Add rejects duplicate keys, so every clock ID passed in must be
                // unique.
                guidToNodeMap.Add(clk.Id, node.Id);
                masterClocks.Add(clk.Id, clk);
            }

            foreach (T clk in clocks)
            {
                if (clk.HasSrcClk)
                {
                    // Removing a source ID that is not a clock in this set has no effect.
                    masterClocks.Remove(clk.SrcClkID);

                    if (guidToNodeMap.ContainsKey(clk.SrcClkID))
                    {
                        // The edge runs from the source clock's node to the dependent clock's
                        // node.
                        graph.AddEdge(graph.GetNodeById(guidToNodeMap[clk.SrcClkID]),
                                      graph.GetNodeById(guidToNodeMap[clk.Id]));
                    }
                    else
                    {
                        // A source ID missing from the model is reported only for enabled clocks.
                        // Disabled clocks get neither an error nor an edge.
                        if( clk.Enabled ) AddClockLevelError( clk, String.Format( ralrilor.DWR_Error_ReferenceNotFound, clk.SrcClkName, clk.DisplayName ) );
                    }
                }
            }

            // Create the topological sort.  This ordering of clocks means that any children of a clock occur before
            // the clock itself.  In this manner, it is possible to discover clocks that end up with cycles (that
            // can't be solved).  These clocks will have an error put on them.  Since cycled clocks could lead to
            // cycled clocks, it is necessary to continue the topological sort until there are no remaining clocks.

            var topologicalSort = new CyGraphTopologicalSort<T, string>(graph);
            {
                List<List<CyGraphNode<T, string>>> cycles;
                // cycles receives the groups of nodes that could not be ordered, and clockList
                // holds the nodes in sorted order.
                LinkedList<CyGraphNode<T, string>> clockList = topologicalSort.TopologicalSort(out cycles);

                // For all the clocks that end up in cycles, we need to provide errors.

                foreach (List<CyGraphNode<T, string>> cycle in cycles)
                {
                    var strBld = new StringBuilder();
                    strBld.Append(ralrilor.DWR_Error_ClockDepCycle);

                    // This is an arbitrary clock from the cycle.  We need to do this since all of the rest of
                    // clocks end up referencing this one because of the cycle and we don't want infinite recursion in the
                    // error messages.  So, we pick one clock and then stop as soon as we get back to that clock.

                    CyGraphNode<T, string> arbitraryClock = null;

                    // For a cycle of clocks A and B, the text is the cycle-error prefix followed
                    // by " [A =>B =>A ]". The first node is repeated to close the loop.
                    strBld.Append(" [");
                    foreach (CyGraphNode<T, string> node in cycle)
                    {
                        if (arbitraryClock == null)
                        {
                            arbitraryClock = node;
                        }

                        strBld.Append(node.Data.DisplayName).Append(" =>");
                    }
                    strBld.Append(arbitraryClock.Data.DisplayName).Append(" ]");

                    var msg = strBld.ToString();
                    // Every clock in the cycle gets the same message. That message later stops
                    // SolveClocks from solving or DRC-checking any of them.
                    foreach (CyGraphNode<T, string> node in cycle)
                    {
                        AddClockLevelError(node.Data, msg);
                    }
                }

                // The SYSTEM and SOURCE clocks that don't end up in cycles are added first to the list of clocks
                // to be solved.  This is based of the topological sorting of the graph.

                foreach (CyGraphNode<T, string> node in clockList)
                {
                    // The first pass takes System and Source scope clocks in clockList order.
                    if ((node.Data.Scope == CyClockScope.System) ||
                        (node.Data.Scope == CyClockScope.Source))
                    {
                        nodeList.Add(node.Data);
                    }
                }

                // The remaining clocks follow in order, except the masters at the top of the tree that don't
                // have a source clock; those are solved last.

                var topLevelMasterClocks = new SortedList<T, T>();
                // The second pass takes the remaining clocks in order, but clocks that have no
                // source and feed no other clock go into a sorted list that is appended last. For
                // example, if A is the source of B and C has no source and no dependents, then A
                // and B follow the system and source clocks, and C comes at the end.
                foreach (CyGraphNode<T, string> node in clockList)
                {
                    if ((node.Data.Scope != CyClockScope.System) &&
                        (node.Data.Scope != CyClockScope.Source))
                    {
                        if ((false == node.Data.HasSrcClk) &&
                            masterClocks.ContainsKey(node.Data.Id))
                        {
                            // SortedList orders its keys by T's comparison, so T must be
                            // comparable. Add also rejects two clocks that compare as equal.
                            topLevelMasterClocks.Add(node.Data, node.Data);
                        }
                        else
                        {
                            nodeList.Add(node.Data);
                        }
                    }
                }

                foreach (T k in topLevelMasterClocks.Keys)
                {
                    nodeList.Add(k);
                }

                return nodeList;
            }
        }
        #endregion

        #region CyResourceModel
        public override void SaveAllDataInDWRMgr()
        {
            // Saving the resource is the same operation as publishing the current clock state.
            PublishDwrClockInfo();
        }

        /// <summary>
        /// Writes every clock's config under the section for its scope, skipping Undefined scope.
        /// For example, a design-wide clock with ID X becomes entry X under the design-wide
        /// section. The whole tree is handed over in one call. With a manager, the existing stored
        /// tree is edited, so entries that are not rewritten are kept; an editor copy without a
        /// manager starts from an empty tree.
        /// </summary>
        public virtual void PublishDwrClockInfo()
        {
            // Don't write changes, and do not reboot - when solving the clock tree, much state is disturbed, then set back
            // to original values again.  There is no reason to tell anybody about it; this method is for public consumption
            // after the state is really the way we want it
            if( SuspendUpdates ) return;

            CyDWRDataEdit configData;
            CyDictionary<string, CyResourceEntry> preexistingSaveData;
            if( null != DWRMgr )
            {
                preexistingSaveData = GetStoredData( CyResourceDWRKey.Clock );
                configData = new CyDWRDataEdit( preexistingSaveData ); // dictionary tree reference
            }
            else
            {
                configData = new CyDWRDataEdit(); // new tree
            }

            // Store save "root" until we're done modifying clocks, then flush whole dict w/ 1 call to SetStoredData
            foreach( var clk in m_clocks.Values )
            {
                var clkInfo = (CyClockInfo)clk;
                // Each record refreshes its last known names through this model before its config
                // is written.
                clkInfo.UpdateLastKnownNames( this );

                switch( clkInfo.Scope )
                {
                case CyClockScope.System:
                    // GoToOrCreate moves the editor to the scope's section, creating it if absent,
                    // and SetValue stores the entry there. The position changes on every
                    // iteration, so each clock is filed under its own section.
                    configData.GoToOrCreate( KEY_SYSTEM_CLKS );
                    configData.SetValue( clkInfo.Id, new CyResourceEntry( clk.CreateConfigDict() ) );
                    break;
                case CyClockScope.DesignWide:
                    configData.GoToOrCreate( KEY_DESIGN_WIDE_CLKS );
                    configData.SetValue( clkInfo.Id, new CyResourceEntry( clk.CreateConfigDict() ) );
                    break;
                case CyClockScope.Local:
                    configData.GoToOrCreate( KEY_LOCAL_CLKS );
                    configData.SetValue( clkInfo.Id, new CyResourceEntry( clk.CreateConfigDict() ) );
                    break;
                case CyClockScope.Source:
                    configData.GoToOrCreate( KEY_SOURCE_CLKS );
                    configData.SetValue( clkInfo.Id, new CyResourceEntry( clk.CreateConfigDict() ) );
                    break;
                case CyClockScope.Undefined:
                    break;
                }
            }

            var allInstGuidsToHierNames = GetAllInstGuidsToHierNames();
            SetDataInDWRMgr( CyResourceDWRKey.Clock, configData.Data, allInstGuidsToHierNames );
        }

        #endregion

        #region Maintain Clock Errors and Warnings
        protected override void UpdateErrors()
        {
            // Clock Errors ares served all in one lump, instead of periodically on user change. Clock model takes on
            // constraint solving, and DRC checks
        }

        /// <summary>
        /// Model-level errors are those whose agent is this model instance. Clock-level errors are
        /// looked up by ID through ContainsError instead.
        /// </summary>
        public bool ModelContainsError()
        {
            foreach( var msg in NoticeSet.Msgs )
            {
                if( ( msg.MsgType == CyStsMsgType.Error ) && ReferenceEquals( msg.Agent, this ) )
                {
                    return true;
                }
            }

            return false;
        }

        public bool ContainsError( string id )
        {
            // Scans every notice and compares each agent's string form with the ID. SolveClocks
            // calls this once per clock in each of its loops, so the cost grows with the number of
            // clocks times the number of notices.
            foreach( var msg in NoticeSet.Msgs )
            {
                if( ( msg.MsgType == CyStsMsgType.Error ) && ( msg.Agent.ToString() == id ) )
                {
                    return true;
                }
            }

            return false;
        }

        public bool ContainsWarning( string id )
        {
            // Same scan as ContainsError, but matching warnings instead of errors.
            foreach( var msg in NoticeSet.Msgs )
            {
                if( ( msg.MsgType == CyStsMsgType.Warning ) && ( msg.Agent.ToString() == id ) )
                {
                    return true;
                }
            }

            return false;
        }

        protected void AddModelLevelError( string msg, IEnumerable<CyDocLoc> docLocs )
        {
            // Model-level errors are raised with this model as the agent and with the caller's doc
            // locations.
            fit.ClockModelError( NoticeSet, GetProjectId( DWRMgr ), this, docLocs, msg );
        }

        public void AddClockLevelError( ICyClockInfoQuery clk, string msg, IEnumerable<CyDocLoc> docLocs )
        {
            fit.ClockError( NoticeSet, GetProjectId( DWRMgr ), clk.Id, docLocs, msg );
        }

        public void AddClockLevelError( ICyClockInfoQuery clk, string msg )
        {
            // This overload passes doc locations that include the DWR location for local clocks,
            // as the warning and info helpers below also do.
            AddClockLevelError( clk, msg, CreateDocLoc( clk, true ) );
        }

        public void AddClockLevelWarning( CyClockInfo clk, string msg )
        {
            var docLocs = CreateDocLoc( clk, true );
            fit.ClockWarning( NoticeSet, GetProjectId( DWRMgr ), clk.Id, docLocs, msg );
        }
        public void AddClockLevelInfo( CyClockInfo clk, string msg )
        {
            var docLocs = CreateDocLoc( clk, true );
            fit.ClockInfo( NoticeSet, GetProjectId( DWRMgr ), clk.Id, docLocs, msg );
        }

        internal void ClearNoticesFor( string clkID )
        {
            // Purges only the notices tied to this clock ID, leaving the rest of the notice set
            // intact.
            NoticeSet.Purge( null, clkID );
        }
        #endregion

        #region Other Helpers and internals

        internal IEnumerable<CyDocLoc> CreateDWRDocLoc()
        {
            // Returns the clock-editor location only when a manager with an owning project exists;
            // otherwise it returns an empty list.
            var list = new List<CyDocLoc>();
            if( null != DWRMgr && DWRMgr.GetOwningProject<CyPrjMgmtProjectPrivoNoExe>() != null )
            {
                var loc = DWRMgr.CreateDocLoc( ResourceLocalizedName, String.Empty, ralrilor.ClockEditor );
                list.Add( loc );
            }

            return list;
        }

        public U GetClockInfo<U>( string guid )
            where U : T
        {
            // Returns null when the ID is unknown, and also when the stored record is not of the
            // narrower type U, because as yields null on a type mismatch.
            T o;
            m_clocks.TryGetValue( guid, out o );
            return o as U;
        }


        /// <summary>
        /// Chooses locations by scope. System and design-wide clocks get their DWR entry. Local
        /// clocks get their instance location, plus the DWR entry when the flag is set and the
        /// instance location exists. Pin source clocks get a DWR location with an empty ID, other
        /// source clocks get one empty location, and Undefined scope gets none.
        /// </summary>
        protected IEnumerable<CyDocLoc> CreateDocLoc( ICyClockInfoQuery clk, bool includeDWRLocForLocalClk )
        {
            //for system and design-wide, add a loc pointing to the clocks' DWR tray
            if( ( clk.Scope == CyClockScope.System ) || ( clk.Scope == CyClockScope.DesignWide ) )
            {
                CyDocLoc dwrDocLoc = GetDWRDocLoc( clk, clk.Id );
                if( null != dwrDocLoc )
                {
                    return new CyDocLoc[] { dwrDocLoc };
                }
                else return new CyDocLoc[ 0 ];
            }

            //for local, also add a loc pointing to the clocks' DWR tray
            if( clk.Scope == CyClockScope.Local )
            {
                CyInst inst = GetInstance( clk.Id );
                CyDocLoc instDocLoc = inst.CreateDocLoc();
                CyDocLoc dwrDocLoc = GetDWRDocLoc( clk, clk.Id );
                if( null != instDocLoc )
                {
                    if( includeDWRLocForLocalClk )
                    {
                        return new CyDocLoc[] { instDocLoc, dwrDocLoc };
                    }
                }
                // Reached when the flag is off or the instance location is null. In the latter
                // case the array holds a single null element.
                return new CyDocLoc[] { instDocLoc };
            }

            //for a source clk, if it's a pin, there's a doc loc - if it's something else, no loc
            if( ( clk.Scope == CyClockScope.Source ) && ( clk.DeriveType == CyClockDeriveType.Pin ) )
            {
                CyDocLoc dwrDocLoc = GetDWRDocLoc( clk, string.Empty );
                if( null != dwrDocLoc )
                {
                    return new CyDocLoc[] { dwrDocLoc };
                }
                else return new CyDocLoc[ 0 ];
            }

            //for any other source clk, an empty loc is used
            if( clk.Scope == CyClockScope.Source )
            {
                return new CyDocLoc[] { new CyDocLoc() };
            }

            return new CyDocLoc[ 0 ];
        }

        protected CyDocLoc GetDWRDocLoc( ICyClockInfoQuery clk, string clkID )
        {
            // Without a manager or owning project, the location is built directly with an empty
            // leading field; otherwise DWRMgr builds it from the same values.
            return ( ( null == DWRMgr ) || 
                     ( null == DWRMgr.GetOwningProject<CyPrjMgmtProjectPrivoNoExe>() ) ) ?
                       new CyDocLoc( string.Empty, ResourceLocalizedName, clkID, clk.DisplayName ) //editor use only
                       :
                       DWRMgr.CreateDocLoc( ResourceLocalizedName, clkID, clk.DisplayName );
        }
        #endregion

        #region Utilities Used by Data Loading Facilities
        protected static CyDictionary<string, CyResourceEntry> GetSystemClkConfigDict( string clkID, string key, CyDWRDataEdit dataEdit )
        {
            // Returns the clock's nested dictionary from the section named by key. The result is
            // null when the section or the ID is absent.
            var err = dataEdit.GoTo( key );
            CyDictionary<string, CyResourceEntry> result = null;
            if( err.IsOk && dataEdit.ContainsKey( clkID ) )
            {
                CyResourceEntry entry;
                err = dataEdit.GetValue( clkID, out entry );
                result = entry.GetValueAs<CyDictionary<string, CyResourceEntry>>();
            }

            return result;
        }

        /// <summary>
        /// Renames an entry inside one section. The old key is always removed once found, but the
        /// value is re-added under the new key only if that key is free, so an existing entry at
        /// the new key wins. For example, if old key P1 is renamed to P2 and P2 already exists,
        /// only P2 remains, with its original value. Returns true whenever the old key was found.
        /// </summary>
        protected static bool _updateInstGuidKey( string oldInstGuidPath,
                                                  string newInstGuidPath,
                                                  CyDWRDataEdit dataEditor,
                                                  string navigationPath)
        {
            var err = dataEditor.GoTo( navigationPath );
            if( err.IsOk )
            {
                CyResourceEntry entry;
                err = dataEditor.GetValue( oldInstGuidPath, out entry );
                if( err.IsOk )
                {
                    dataEditor.RemoveKey( oldInstGuidPath );
                    if( false == dataEditor.ContainsKey( newInstGuidPath ) )
                    {
                        dataEditor.SetValue( newInstGuidPath, entry );
                    }

                    return true;
                }
            }

            return false;
        }
        #endregion
    }
    #endregion
}
