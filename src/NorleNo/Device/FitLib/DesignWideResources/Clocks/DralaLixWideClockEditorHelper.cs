/*
 * Drives the add and edit dialogs for design-wide clocks. Each public entry point reads clock data
 * from the ICyClockModel passed to the constructor and builds the new-source, existing-source and
 * phase-align option lists. It then wires this class's validators into a DralaLixWideClockDialog
 * and, on OK, copies the dialog's values into a DralaLixWideClockEditorResultInfo, returning null
 * for any other dialog result. The add path makes a fresh clock ID and a free dwClock_N name,
 * while the edit path seeds the dialog from the existing clock. Both paths ask the chip resource
 * model about fractional-divider and phase-align support.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using NorleNo.Common.Base.Dialogs;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.Base;
using NorleNo.Common.Db.GarreTec;

namespace NorleNo.Device.FitLib.DesignWideResources.Clocks
{
    /// <summary>
    /// Holds no state besides the model, so one helper can serve several add and edit calls in
    /// turn.
    /// </summary>
    public class DralaLixWideClockEditorHelper
    {
        public DralaLixWideClockEditorHelper(ICyClockModel model)
        {
            ResModel = model;
        }

        /// <summary>
        /// Every lookup, name check and divider-width query in this class goes through this model;
        /// only the constructor sets it.
        /// </summary>
        ICyClockModel ResModel { get; set; }

        /// <summary>
        /// Opens the dialog for a new clock and returns its settings, or null if the user does not
        /// press OK; nothing is written to the model here.
        /// </summary>
        public DralaLixWideClockEditorResultInfo AddDesignWideClock(Predicate<CyInputClock> showAdvTabPredicate, string syncClockName, string syncClockDescriptionFormatString, bool canSetType, IEnumerable<CyPair<object, CyClockControl.CyGetClockDelegate>> additionalNewClkSrcs, IEnumerable<CyPair<object, CyClockControl.CyGetClockDelegate>> additionalExistingClkSrcs)
        {
            // The ID is made first because all three option lists are filtered by it, so the clock
            // being created cannot be offered as its own source.
            string newClkID = CyClockModel.GenerateNewClkID();
            // Loops until it finds a free name, e.g. dwClock_3 when dwClock_1 and dwClock_2 are
            // taken.
            string newClkName = GetAvailableDesignWideClkName();
            // Built eagerly into a list, so it holds the candidates as they stand now; the
            // existing-source list beside it is lazy and is only read when enumerated.
            IEnumerable<CyInputClock> newSrcOptions = GetDesignWideClkNewSrcOptions(newClkID);
            IEnumerable<CyInputClock> existingSrcOptions = GetDesignWideClkExistingSrcOptions(newClkID);
            // A new clock is always global, so its API prefix is made with CyClockScope.Global
            // whatever name the user types.
            DralaLixWideClockDialog.CyApiPrefixGeneratorDelegate apiPrefixGenerator = newClkName1 => CyClockInfo.CreateClockAPIPrefix(newClkName1, CyClockScope.Global);
            IGarreTecChipQuery chipQuery = ResModel.DWRMgr.GetResourceModel(CyResourceType.Chip) as IGarreTecChipQuery;

            CyInputClock phaseAlignClk = null;
            IEnumerable<CyInputClock> phaseAlignClkChoices = null;
            // Phase-align data is gathered only on chips that report support; otherwise both
            // phase-align arguments stay null when passed to the dialog.
            if (chipQuery.HasPhaseAlignClock)
            {
                phaseAlignClkChoices = GetDesignWideClkPhaseAlignClkChoices(newClkID);
                // This is a direct cast, unlike the 'as' in GetDesignWideClkPhaseAlignClkChoices.
                // It throws if the model does not implement IGarreTecClockQuery on a chip that has
                // phase-align clocks.
                IGarreTecClockQuery q = (IGarreTecClockQuery)ResModel;
                // A new clock starts aligned to the model's default phase-align clock, built with
                // that clock's live frequency, divider, accuracy and enabled state.
                string phaseAlignClkId = q.GetDefaultPhaseAlignClkID();
                string phaseAlignClkName = q.GetClockDisplayName(phaseAlignClkId);
                phaseAlignClk = new CyInputClock(phaseAlignClkName, phaseAlignClkId,
                    ResModel.GetClockActualFreq(phaseAlignClkId),
                    ResModel.GetClockDivider(phaseAlignClkId),
                    ResModel.GetClockPlusAccuracyPercent(phaseAlignClkId),
                    ResModel.GetClockMinusAccuracyPercent(phaseAlignClkId),
                    CyClockInfo.CreateClockAPIPrefix(phaseAlignClkName, ResModel.GetClockScope(phaseAlignClkId)),
                    ResModel.GetClockEnabled(phaseAlignClkId));
            }
            // Takes only the first option, or leaves null when the list is empty: with two or more
            // candidates this is the Auto entry, with exactly one it is that clock.
            CyInputClock defaultSrcClk = null;
            foreach (CyInputClock srcClk in newSrcOptions)
            {
                defaultSrcClk = srcClk;
                break;
            }

            // The numerator range passed to the dialog is 0 to denominator − 1, e.g. 0 to 31 for a
            // denominator of 32, with numerator 0 and fractional use off at first.
            bool hasFractDivs = chipQuery.ClkHasFractionalDividers;
            uint primaryDivisorDenominator = chipQuery.ClkFractDividerDenominator;
            // A new clock starts at CyFrequency(24, 6), divider 1, plus and minus tolerance 5 with
            // checking on, FREQUENCY type and sync-with-master true.
            using (DralaLixWideClockDialog dlg = new DralaLixWideClockDialog(newClkName, new CyFrequency(24, 6), 1, canSetType,
                newSrcOptions, existingSrcOptions, additionalNewClkSrcs, additionalExistingClkSrcs, defaultSrcClk,
                new CyClockControl.CyClockToleranceInfo(5, 5, true), 
                CyClockControl.CyClockType.FREQUENCY, apiPrefixGenerator,
                 true, showAdvTabPredicate, syncClockName, syncClockDescriptionFormatString, 
                 hasFractDivs, false, 0, primaryDivisorDenominator, 0, primaryDivisorDenominator - 1, phaseAlignClk, phaseAlignClkChoices,
                 "GDE/Global_Clock_Editor.htm"))
            {
                dlg.Text = ralrilor.AddDesignWideClock;
                // The same validator methods are attached here and in EditDesignWideClock, so a
                // rule change applies to both dialogs.
                dlg.ClockNameValidator = DesignWideClockNameValidator;
                dlg.InputClockIdValidator = DesignWideClockInputClockIdValidator;
                dlg.FreqValidator = DesignWideClockFreqValidator;
                dlg.FreqUnitValidator = DesignWideClockFreqUnitValidator;
                dlg.DividerValidator = DesignWideClockDividerValidator;
                dlg.PlusToleranceValidator = DesignWideClockToleranceValidator;
                dlg.MinusToleranceValidator = DesignWideClockToleranceValidator;
                
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    // SourceClk may be null on the add path (no candidates), so IsAuto falls back
                    // to false and the source ID and name to empty strings; StartOnReset is always
                    // true for a new clock.
                    var ret = new DralaLixWideClockEditorResultInfo(newClkID, dlg.ClockName, dlg.Frequency, dlg.ToleranceInfo.PlusTolerancePercent, dlg.ToleranceInfo.MinusTolerancePercent, 
                        dlg.ToleranceInfo.UseToleranceChecked, dlg.SourceClk == null ? false : dlg.SourceClk.IsAuto, dlg.SyncWithMasterClk, dlg.UseFrequency,
                        dlg.SourceClk == null ? string.Empty : dlg.SourceClk.Id, dlg.SourceClk == null ? string.Empty : dlg.SourceClk.Name, dlg.Divider,
                        dlg.UseFractDivider, dlg.FractDividerNumerator, dlg.FractDividerDenominator,
                        dlg.IsNewClock, dlg.PhaseAlignClkId, dlg.PhaseAlignClkName, true);

                    return ret;
                }
                // Cancel or close gives null, and callers must treat that as "no change".
                return null;
            }
        }

        /// <summary>
        /// Builds a dialog entry from the model's live values; the API prefix follows the clock's
        /// own scope, not the global scope used for new names.
        /// </summary>
        CyInputClock CreateInputClockFromId(string clkID)
        {
            var name = ResModel.GetClockDisplayName(clkID);
            var apiPrefix = CyClockInfo.CreateClockAPIPrefix(name, ResModel.GetClockScope(clkID));
            return new CyInputClock(name, clkID, ResModel.GetClockActualFreq(clkID), ResModel.GetClockDivider(clkID), 
                ResModel.GetClockPlusAccuracyPercent(clkID), ResModel.GetClockMinusAccuracyPercent(clkID), apiPrefix,
                ResModel.GetClockEnabled(clkID));
        }

        /// <summary>
        /// Collects every clock the model accepts as a source for a new design-wide clock, except
        /// clkID itself.
        /// </summary>
        IEnumerable<CyInputClock> GetDesignWideClkNewSrcOptions(string clkID)
        {
            List<CyInputClock> ret = new List<CyInputClock>();
            foreach (string id in ResModel.ClockIDs)
            {
                if (ResModel.IsValidNewDesignWideReference(id) && clkID != id)
                {
                    ret.Add(CreateInputClockFromId(id));
                }
            }

            // If there's more than one clkID there is an option that should be inserted
            // at the beginning for Automatic clock source.
            if (ret.Count > 1)
            {
                // E.g. two valid clocks give three entries with Auto first, while a single valid
                // clock gives one entry and no Auto choice.
                ret.Insert(0, CyInputClock.CreateAutoClock());
            }
            return ret;
        }

        /// <summary>
        /// An iterator: the model is queried again each time the dialog enumerates it, so it
        /// reflects the model at that moment rather than at call time.
        /// </summary>
        IEnumerable<CyInputClock> GetDesignWideClkExistingSrcOptions(string clkID)
        {                        
            foreach (string id in ResModel.ClockIDs)
            {
                if (ResModel.IsValidExistingDesignWideReference(id) && clkID != id)
                {
                    yield return CreateInputClockFromId(id);
                }
            }   
        }

        /// <summary>
        /// This is also lazy. If the model does not implement IGarreTecClockQuery, the sequence is
        /// empty and no error is raised.
        /// </summary>
        IEnumerable<CyInputClock> GetDesignWideClkPhaseAlignClkChoices(string clkID)
        {
            // A soft cast, so a model without phase-align queries yields an empty sequence instead
            // of failing.
            IGarreTecClockQuery q = ResModel as IGarreTecClockQuery;
            if (q == null)
            {
                yield break;
            }
            foreach (string id in ResModel.ClockIDs)
            {
                // Excludes clkID so a clock cannot be aligned to itself.
                if (q.IsValidPhaseAlignReference(id) && clkID != id )
                {
                    yield return CreateInputClockFromId(id);
                }
            }
        }

        /// <summary>
        /// Opens the dialog pre-filled from the existing clock clkID and returns the edited
        /// settings, or null if not confirmed; the result keeps the same clkID.
        /// </summary>
        public DralaLixWideClockEditorResultInfo EditDesignWideClock(string clkID, bool syncWithMaster, Predicate<CyInputClock> showAdvTabPredicate, string syncClockName, string syncClockDescriptionFormatString, bool canSetType, IEnumerable<CyPair<object, CyClockControl.CyGetClockDelegate>> additionalNewClkSrcs, IEnumerable<CyPair<object, CyClockControl.CyGetClockDelegate>> additionalExistingClkSrcs)
        {
            ICyClockInfoQuery clk = ResModel.GetClockInfoQueryByID(clkID);
            CyClockControl.CyClockType clockType;
            // Direct connection is checked first, so a directly connected clock shows as DIRECT
            // even when its derive type is DIVIDE; anything neither direct nor DIVIDE shows as
            // FREQUENCY.
            if (ResModel.GetClockIsDirectConnect(clkID))
            {
                clockType = CyClockControl.CyClockType.DIRECT;
            }
            else if (clk.DeriveType == CyClockDeriveType.DIVIDE)
            {
                clockType = CyClockControl.CyClockType.DIVIDER;
            }            
            else
            {
                clockType = CyClockControl.CyClockType.FREQUENCY;
            }

            string initialName = clk.DisplayName;
            // An AUTO derive type means the frequency drives the clock, and the source below
            // becomes the Auto entry.
            bool initialUseFreq = (clk.DeriveType == CyClockDeriveType.AUTO);
            uint initialDivider = clk.Divider; 
            // The desired frequency is shown, not the actual one, so the user edits what was
            // requested.
            CyFrequency initialClkFreq = ResModel.GetClockDesiredFreq(clkID);
            string initialSrcClkID = clk.SrcClkID;
            string initialSrcClkName = clk.SrcClkName;
            double initialPlusTol = clk.PlusTolerancePercent;
            double initialMinusTol = clk.MinusTolerancePercent;
            bool initialCheckTol = clk.CheckTolerance;

            IGarreTecChipQuery chipQuery = ResModel.DWRMgr.GetResourceModel(CyResourceType.Chip) as IGarreTecChipQuery;
            bool hasFractDivs = chipQuery.ClkHasFractionalDividers;
            bool initialUseFractDivider = ResModel.GetFractDividerUsed(clkID);
            uint initialFractDividerNumerator = ResModel.GetFractDividerNumerator(clkID);
            uint primaryDivisorDenominator = chipQuery.ClkFractDividerDenominator;

            CyInputClock initialClk;
            // Three cases: Auto source, a source the model still knows (live values), or a source
            // ID the model no longer knows.
            if (initialUseFreq)
            {
                initialClk = CyInputClock.CreateAutoClock();
            }
            else if (ResModel.IsKnownClockID(initialSrcClkID))
            {
                initialClk = new CyInputClock(initialSrcClkName, initialSrcClkID,
                    ResModel.GetClockActualFreq(initialSrcClkID),
                    ResModel.GetClockDivider(initialSrcClkID),
                    ResModel.GetClockPlusAccuracyPercent(initialSrcClkID),
                    ResModel.GetClockMinusAccuracyPercent(initialSrcClkID),
                    CyClockInfo.CreateClockAPIPrefix(initialSrcClkName, ResModel.GetClockScope(initialSrcClkID)),
                    ResModel.GetClockEnabled(initialSrcClkID));
            }
            else
            {
                // An unknown source keeps its stored name and ID but gets an undefined frequency,
                // zero divider and accuracy, an empty prefix and disabled state, so the dialog can
                // still show it.
                initialClk = new CyInputClock(initialSrcClkName, initialSrcClkID,
                    CyFrequency.UndefinedFreq, 0, 0, 0, String.Empty, false);
            }

            // Passing clkID removes the clock being edited from its own source lists.
            IEnumerable<CyInputClock> newSrcOptions = GetDesignWideClkNewSrcOptions(clkID);
            IEnumerable<CyInputClock> existingSrcOptions = GetDesignWideClkExistingSrcOptions(clkID);
            DralaLixWideClockDialog.CyApiPrefixGeneratorDelegate apiPrefixGenerator = newClkName => CyClockInfo.CreateClockAPIPrefix(newClkName, CyClockScope.Global);
            CyInputClock phaseAlignClk = null;
            IEnumerable<CyInputClock> phaseAlignClkChoices = null;
            if (chipQuery.HasPhaseAlignClock)
            {
                phaseAlignClkChoices = GetDesignWideClkPhaseAlignClkChoices(clkID);
                // The clock's own aligned clock is used only when its info object implements the
                // aligned-clock query and the ID is non-empty; otherwise the model's default is
                // used, as when adding.
                ICyAlignedClockInfoQuery aligned = clk as ICyAlignedClockInfoQuery;
                string phaseAlignClkId;
                string phaseAlignClkName;
                if (aligned == null || string.IsNullOrEmpty(aligned.AlignedClkID))
                {
                    IGarreTecClockQuery q = (IGarreTecClockQuery)ResModel;
                    phaseAlignClkId = q.GetDefaultPhaseAlignClkID();
                    phaseAlignClkName = q.GetClockDisplayName(phaseAlignClkId);
                }
                else
                {
                    phaseAlignClkId = aligned.AlignedClkID;
                    phaseAlignClkName = aligned.AlignedClkName;
                }
                // An aligned ID the model does not know gets the same placeholder values as an
                // unknown source clock.
                if (ResModel.IsKnownClockID(phaseAlignClkId))
                {
                    phaseAlignClk = new CyInputClock(phaseAlignClkName, phaseAlignClkId,
                        ResModel.GetClockActualFreq(phaseAlignClkId),
                        ResModel.GetClockDivider(phaseAlignClkId),
                        ResModel.GetClockPlusAccuracyPercent(phaseAlignClkId),
                        ResModel.GetClockMinusAccuracyPercent(phaseAlignClkId),
                        CyClockInfo.CreateClockAPIPrefix(phaseAlignClkName, ResModel.GetClockScope(phaseAlignClkId)),
                        ResModel.GetClockEnabled(phaseAlignClkId));
                }
                else
                {
                    phaseAlignClk = new CyInputClock(phaseAlignClkName, phaseAlignClkId,
                        CyFrequency.UndefinedFreq, 0, 0, 0, String.Empty, false);
                }
            }
            // Unlike the add path, the initial name, frequency, divider, tolerances, type, sync
            // flag and fractional-divider state all come from the stored clock.
            using (DralaLixWideClockDialog dlg = new DralaLixWideClockDialog(initialName, initialClkFreq, initialDivider, canSetType,
                                            newSrcOptions, existingSrcOptions, additionalNewClkSrcs, additionalExistingClkSrcs,
                                            initialClk, 
                                            new CyClockControl.CyClockToleranceInfo(initialPlusTol, initialMinusTol, initialCheckTol),
                                            clockType, apiPrefixGenerator, syncWithMaster, showAdvTabPredicate, syncClockName, syncClockDescriptionFormatString,
                                            hasFractDivs, initialUseFractDivider, initialFractDividerNumerator, primaryDivisorDenominator, 0, primaryDivisorDenominator - 1,
                                            phaseAlignClk, phaseAlignClkChoices, "GDE/Global_Clock_Editor.htm"))
            {
                dlg.Text = ralrilor.EditDesignWideClock;
                dlg.ClockNameValidator = DesignWideClockNameValidator;
                dlg.InputClockIdValidator = DesignWideClockInputClockIdValidator;
                dlg.FreqValidator = DesignWideClockFreqValidator;
                dlg.FreqUnitValidator = DesignWideClockFreqUnitValidator;
                dlg.DividerValidator = DesignWideClockDividerValidator;
                dlg.PlusToleranceValidator = DesignWideClockToleranceValidator;
                dlg.MinusToleranceValidator = DesignWideClockToleranceValidator;
                
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    // StartOnReset is copied from the stored clock, so editing never changes it.
                    var ret = new DralaLixWideClockEditorResultInfo(clkID, dlg.ClockName, dlg.Frequency, dlg.ToleranceInfo.PlusTolerancePercent, dlg.ToleranceInfo.MinusTolerancePercent,
                        dlg.ToleranceInfo.UseToleranceChecked, dlg.SourceClk.IsAuto, dlg.SyncWithMasterClk, dlg.UseFrequency, dlg.SourceClk.Id, dlg.SourceClk.Name, dlg.Divider,
                        dlg.UseFractDivider, dlg.FractDividerNumerator, dlg.FractDividerDenominator,
                        dlg.IsNewClock, dlg.PhaseAlignClkId, dlg.PhaseAlignClkName, clk.StartOnReset);
                    
                    return ret;
                }
                return null;
            }
        }

        /// <summary>
        /// A name is free only if no clock uses it and the model does not reserve it.
        /// </summary>
        bool IsAvailableClkName(string clkName)
        {
            return !ResModel.IsKnownClockName(clkName) && !ResModel.IsPreservedClockName(clkName);
        }

        public string GetAvailableDesignWideClkName()
        {
            string newName;
            int nameSuffix = 1;
            do
            {
                // Suffixes start at 1 and rise by one per try, so the first free name in
                // dwClock_1, dwClock_2, … wins.
                newName = string.Format("{0}_{1}", m_dwClkPrefix, nameSuffix);
                nameSuffix++;
            }
            while (!IsAvailableClkName(newName));

            return newName;
        }

        /// <summary>
        /// Keeping the original name passes the availability check even though the model already
        /// knows it; in that case and for free names, the result comes from CyInst.IsValidUserName.
        /// </summary>
        CyErr DesignWideClockNameValidator(string originalName, string newName)
        {
            if (originalName == newName || IsAvailableClkName(newName))
            {
                GarreTecName name;
                return CyInst.IsValidUserName(newName, out name);
            }
            // Reached only when a changed name is already in use or reserved.
            return new CyErr(string.Format("A clock with the name, \'{0}\', is reserved or already exists.", newName));
        }

        /// <summary>
        /// Null means nothing was chosen; an empty string returns Ok without a model lookup, and
        /// any other value must be a known clock ID.
        /// </summary>
        CyErr DesignWideClockInputClockIdValidator(string value)
        {
            if (value == null)
                return new CyErr("Clock source is not selected.");

            if (!string.IsNullOrEmpty(value) && !ResModel.IsKnownClockID(value))
            {
                return new CyErr(string.Format("Clock name \'{0}\' does not exist.", value));
            }

            return CyErr.Ok;
        }

        /// <summary>
        /// Parsing uses double.TryParse with the current culture's number format.
        /// </summary>
        CyErr DesignWideClockFreqValidator(string value)
        {
            double freq;
            if (!double.TryParse(value, out freq))
            {
                return new CyErr(string.Format("Invalid frequency. \'{0}\' is not a valid number.", value));
            }

            // Written as !(0 < freq) so NaN is rejected too: "NaN" parses, but 0 < NaN is false.
            // Zero and negative values fail the same way.
            if (!(0 < freq))
            {
                return new CyErr(string.Format("Invalid frequency. \'{0}\' must be greater than zero.", value));
            }

            return CyErr.Ok;
        }

        /// <summary>
        /// The unit must parse as a byte, 0 to 255, and then pass CyFrequency.IsValidUnit; e.g.
        /// "300" fails at the parse.
        /// </summary>
        CyErr DesignWideClockFreqUnitValidator(string value)
        {
            byte unit;
            if (byte.TryParse(value, out unit) && CyFrequency.IsValidUnit(unit))
                return CyErr.Ok;

            return new CyErr(string.Format("Invalid frequency unit \'{0}\'.", value));
        }

        CyErr DesignWideClockDividerValidator(string value)
        {
            uint divider;
            // uint parsing rejects negatives and fractions, e.g. "-1" and "2.5".
            if (!uint.TryParse(value, out divider))
            {
                return new CyErr(string.Format("Invalid divider. \'{0}\' is not a valid number.", value));
            }

            // check the range of the divider
            var dev = ResModel.DWRMgr.SelectedDevice;
            int bitSize;
            // The width is taken from the first matching device parameter group, checked in the
            // order 24, 16, 8 bits; if none is above zero, 16 bits is used.
            if ((dev.IpBlocks.GetIPBlockParamValue("m0s8peri", 0, "PCLK_DIV_24_5_NR") > 0) ||
                (dev.IpBlocks.GetIPBlockParamValue("mxperi", 0, "DIV_24_5_NR") > 0))
                bitSize = 24;
            else if ((dev.IpBlocks.GetIPBlockParamValue("m0s8peri", 0, "PCLK_DIV_16_5_NR") > 0) ||
                     (dev.IpBlocks.GetIPBlockParamValue("mxperi", 0, "DIV_16_5_NR") > 0) ||
                     (dev.IpBlocks.GetIPBlockParamValue("m0s8peri", 0, "PCLK_DIV_16_NR") > 0) ||
                     (dev.IpBlocks.GetIPBlockParamValue("mxperi", 0, "DIV_16_NR") > 0))
                bitSize = 16;
            else if ((dev.IpBlocks.GetIPBlockParamValue("m0s8peri", 0, "PCLK_DIV_8_NR") > 0) ||
                     (dev.IpBlocks.GetIPBlockParamValue("mxperi", 0, "DIV_8_NR") > 0))
                bitSize = 8;
            else
                bitSize = 16;

            // E.g. a 16-bit width gives 65536, so dividers 1 to 65536 pass; the error message
            // reports the same bounds.
            double divMax = Math.Pow(2, bitSize);    // 2 ^ divider width  
            if ((divider < 1) || (divider > divMax))
                return new CyErr("Divider out of range. The divider must fit in {0}-bits (1 to {1}).", bitSize, divMax);

            return CyErr.Ok;
        }

        /// <summary>
        /// Shared by the plus and minus fields; zero passes, and only unparsable or negative input
        /// is rejected.
        /// </summary>
        CyErr DesignWideClockToleranceValidator(string value)
        {
            double tol;
            if (!double.TryParse(value, out tol))
            {
                return new CyErr(string.Format("Invalid tolerance. \'{0}\' is not a valid number.", value));
            }

            if (tol < 0)
            {
                return new CyErr(string.Format("Invalid tolerance \'{0}\'. The tolerance must be a positive number.", value));
            }

            return CyErr.Ok;
        }

        /// <summary>
        /// Base of generated names; GetAvailableDesignWideClkName appends "_" and a counter.
        /// </summary>
        const string m_dwClkPrefix = "dwClock";        
    }

    /// <summary>
    /// Carries what the dialog returned; the properties have private setters, so a filled result
    /// cannot be changed by callers.
    /// </summary>
    public class DralaLixWideClockEditorResultInfo
    {
        /// <summary>
        /// Stores each argument unchanged; for a new clock, clkID is the ID generated before the
        /// dialog opened.
        /// </summary>
        public DralaLixWideClockEditorResultInfo(string clkID, string clkName, CyFrequency clkFreq, double plusTolerance,
                                            double minusTolerance, bool checkTolerance, bool isAuto, bool syncWithMaster, bool useFreq,
                                            string srcID, string srcName, uint divider, 
                                            bool useFractDivider, uint fractDividerNumerator, uint fractDividerDenominator,
                                            bool isNewClk, string phaseAlignClkId, string phaseAlignClkName, 
                                            bool startOnReset)
        {
            ClkID = clkID;
            ClkName = clkName;
            ClkFreq = clkFreq;
            PlusTolerance = plusTolerance;
            MinusTolerance = minusTolerance;
            CheckTolerance = checkTolerance;
            IsAuto = isAuto;
            SyncWithMaster = syncWithMaster;
            UseFreq = useFreq;
            SrcID = srcID;
            SrcName = srcName;
            Divider = divider;
            UseFractDivider = useFractDivider;
            FractDividerNumerator = fractDividerNumerator;
            FractDividerDenominator = fractDividerDenominator;
            IsNewClk = isNewClk;
            PhaseAlignClkID = phaseAlignClkId;
            PhaseAlignClkName = phaseAlignClkName;
            StartOnReset = startOnReset;
        }

        public string ClkID { get; private set; }

        public string ClkName { get; private set; }

        public CyFrequency ClkFreq { get; private set; }

        public double PlusTolerance { get; private set; }

        public double MinusTolerance { get; private set; }

        public bool CheckTolerance { get; private set; }

        public bool IsAuto { get; private set; }

        public bool SyncWithMaster { get; private set; }

        public bool UseFreq { get; private set; }

        public string SrcID { get; private set; }

        public string SrcName { get; private set; }

        public uint Divider { get; private set; }

        public bool UseFractDivider { get; private set; }

        public uint FractDividerNumerator { get; private set; }

        public uint FractDividerDenominator { get; private set; }

        public bool IsNewClk { get; private set; }

        public string PhaseAlignClkID { get; private set; }

        public string PhaseAlignClkName { get; private set; }

        public bool StartOnReset { get; private set; }
    }

    /// <summary>
    /// A read-only bundle of clock settings given as defaults.
    /// </summary>
    public class CyClockInfoDefaults
    {
        public readonly string Name;
        public readonly string NetlistName;
        public readonly bool Enabled;
        public readonly bool StartOnReset;
        public readonly CyClockScope Scope;
        public readonly CyClockDeriveType DeriveType;
        public readonly uint Divider;
        public readonly double DesiredFreq;
        public readonly byte DesiredUnit;
        public readonly string SrcClkID;
        public readonly string SrcClkName;
        public readonly double PlusTolerance;
        public readonly double MinusTolerance;
        public readonly bool CheckTolerance;
        /// <summary>
        /// No constructor parameter sets the waveform, so it is always UNKNOWN.
        /// </summary>
        public readonly CyClockWaveform Waveform = CyClockWaveform.UNKNOWN;
        
        public CyClockInfoDefaults(string name, string netlistName, bool enabled, CyClockScope scope, 
            CyClockDeriveType deriveType, uint divider, double desiredFreq, byte desiredUnit, string srcClkID, 
            string srcClkName, double plusTolerance, double minusTolerance, bool checkTolerance)
        {
            Name = name;
            NetlistName = netlistName;
            Enabled = enabled;
            Scope = scope;
            DeriveType = deriveType;
            Divider = divider;
            DesiredFreq = desiredFreq;
            DesiredUnit = desiredUnit;
            SrcClkID = srcClkID;
            SrcClkName = srcClkName;
            PlusTolerance = plusTolerance;
            MinusTolerance = minusTolerance;
            CheckTolerance = checkTolerance;
            // StartOnReset has no parameter of its own and always equals Enabled.
            StartOnReset = Enabled;
            Waveform = CyClockWaveform.UNKNOWN;
        }
    }
}
