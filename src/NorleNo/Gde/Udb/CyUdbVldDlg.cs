/*
 * Validates the inputs of datapath and UDB editor dialogs and shows the results. Each Validate
 * method interpolates or inspects text or combo selections against the model, builds a CyErr and
 * passes it to UpdateErrorProvider. That method shows the result on a control through the dialog's
 * error or warning provider, or on a table cell through its ErrorText; a CyErr with id 10 counts
 * as a warning. SetupValidatingDialog hooks FormClosing so that, unless the dialog was cancelled,
 * closing is refused at the first error text found on a control or table cell. Warning-provider
 * messages on controls are not checked, so they never block closing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.Db.GarreTec.Udb;

namespace NorleNo.Gde.Udb
{
    internal static class CyUdbVldDlg
    {
        /// <summary>
        /// Input items that AssociatedFIFO maps to "F0"; F1Items below holds those mapped to "F1".
        /// </summary>
        private static readonly List<CyUdbDpInputItem> F0Items = new List<CyUdbDpInputItem>
        {
            CyUdbDpInputItem.F0SrcA0,
            CyUdbDpInputItem.F0SrcA1,
            CyUdbDpInputItem.F0SrcF0
        };

        private static readonly List<CyUdbDpInputItem> F1Items = new List<CyUdbDpInputItem>
        {
            CyUdbDpInputItem.F1SrcA0,
            CyUdbDpInputItem.F1SrcA1,
            CyUdbDpInputItem.F1SrcF1
        };
        /// <summary>
        /// The {0} slot receives "F0" or "F1".
        /// </summary>
        private const string FIFO_MODE_WARNING = "The FIFO {0} has a trigger which causes it to behave like an output, but is used as an input to the accumulator in one of the instructions. In most cases this will lead to unexpected behavior - please confirm that this  configuration is correct";
        /// <summary>
        /// A CyErr carrying this id is drawn by the warning provider instead of the error provider,
        /// which also keeps it from blocking FormClosing on plain controls.
        /// </summary>
        private const int WARNING_ERROR_ID = 10;

        public static void SetupValidatingDialog(ICyUdbValidatingDialog dialog)
        {
            // The lambda captures the dialog so the closing check can read its providers and
            // controls.
            dialog.FormClosing += (sender, eventArgs) => CheckErrorStatus(dialog, eventArgs);
            // Icons blink only when a control's message changes, not each time the same message is
            // set again.
            dialog.ErrorProvider.BlinkStyle = dialog.WarningProvider.BlinkStyle = ErrorBlinkStyle.BlinkIfDifferentError;
        }

        public static ErrorProvider CreateWarningProvider(ContainerControl container)
        {
            var toReturn = new ErrorProvider(container);
            var image = CyCmBaseResources.WarningImage;
            // GetHicon creates an unmanaged handle that Icon.FromHandle does not own, so the icon
            // is cloned before the finally block destroys that handle.
            var hIcon = image.GetHicon();
            try
            {
                var icon = (Icon)Icon.FromHandle(hIcon).Clone();
                toReturn.Icon = icon;
            }
            finally
            {
                CyPInvoke.DestroyIcon(hIcon);
            }
            return toReturn;
        }

        private static void CheckErrorStatus(ICyUdbValidatingDialog dialog, CancelEventArgs e)
        {
            // A Cancel result skips every check, so cancelling closes the dialog even when errors
            // are shown.
            if (dialog.DialogResult != DialogResult.Cancel)
            {
                string err;

                // Breadth-first walk: top-level controls are checked first, then their children
                // level by level, and the first non-empty error in that order is the one reported.
                var thingsWithErrorProviders = new Queue<Control>();
                foreach (Control control in dialog.Controls)
                {
                    thingsWithErrorProviders.Enqueue(control);
                }

                while (thingsWithErrorProviders.Count > 0)
                {
                    var attemptingToValidate = thingsWithErrorProviders.Dequeue();

                    err = dialog.ErrorProvider.GetError(attemptingToValidate);

                    if (CheckErrorText(err, e))
                    {
                        return;
                    }

                    if (attemptingToValidate.Controls.Count > 0)
                    {
                        foreach (Control child in attemptingToValidate.Controls)
                        {
                            thingsWithErrorProviders.Enqueue(child);
                        }
                    }
                }

                // Table cells are checked only after every control passes, and only when the
                // dialog implements ICyUdbTableDialog.
                var tableDialog = dialog as ICyUdbTableDialog;
                if (tableDialog != null)
                {
                    foreach (var cell in tableDialog.Table.GetAllCells())
                    {
                        err = cell.ErrorText;
                        if (CheckErrorText(err, e))
                        {
                            return;
                        }    
                    }
                }
            }
        }

        /// <summary>
        /// A null or empty message returns false and leaves e alone; anything else shows a note,
        /// cancels the close and returns true so the caller stops scanning.
        /// </summary>
        private static bool CheckErrorText(string errMsg, CancelEventArgs e)
        {
            if (!string.IsNullOrEmpty(errMsg))
            {
                bse.Note(CyApp.GetCurrentApp().MessageManager, CyApp.GetCurrentApp().ExecutableName, errMsg);
                e.Cancel = true;
                return true;
            }

            return false;
        }

        public static void ValidateVlogInt(ICyUdbValidatingDialog dialog, CyIntelliPromptEditor control,
                                           ToolTip toolTip, CyUdbModel model)
        {
            // Uses hex as the tooltip format.
            ValidateVlogInt(dialog, control, toolTip, CyVerilogInt.CyFormat.Hex, model);
        }

        public static void ValidateVlogInt(ICyUdbValidatingDialog dialog, CyIntelliPromptEditor control,
                                           ToolTip toolTip, CyVerilogInt.CyFormat fmt, CyUdbModel model)
        {
            // Model references in the text are substituted before parsing, so the literal is
            // checked with the model's values in place.
            var strValue = CyUdbExpr.Interpolate(control.Text, model);
            var vlint = CyVerilogInt.CreateFromVlogLiteral(strValue);
            UpdateErrorProvider(dialog, control, vlint.Error);

            // The tooltip is optional; when present it shows the parse error, or else the parsed
            // value formatted with fmt.
            if (toolTip != null)
            {
                string text;
                if (vlint.IsNotOk)
                {
                    text = vlint.Error.Message;
                }
                else
                {
                    text = vlint.Value.ToString(fmt);
                }
                toolTip.SetToolTip(control, text);
            }
        }

        /// <summary>
        /// Follows the same interpolate-then-parse path as ValidateVlogInt but returns only the
        /// value, reporting nothing to any provider.
        /// </summary>
        internal static ICyWidthRestrictedVerilogInt GetVerilogInt(string strValue, CyUdbModel model)
        {
            var strValueInterpolated = CyUdbExpr.Interpolate(strValue, model);
            var vlint = CyVerilogInt.CreateFromVlogLiteral(strValueInterpolated);
            return vlint.Value;
        }

        public static void ValidateVlogExpr(ICyUdbValidatingDialog dialog, CyIntelliPromptEditor control,
                                           CyUdbModel model)
        {
            var interpolated = CyUdbExpr.Interpolate(control.Text, model);
            var err = CyUdbModelErrorChecker.CheckVerilogExprSyntax(interpolated);
            UpdateErrorProvider(dialog, control, err);
        }

        public static void ValidateVlogExpr(ICyUdbValidatingDialog dialog, CyTableViewCell cell, string text,
                                           CyUdbModel model)
        {
            var interpolated = CyUdbExpr.Interpolate(text, model);
            var err = CyUdbModelErrorChecker.CheckVerilogExprSyntax(interpolated);
            UpdateErrorProvider(dialog, cell, err);
        }

        public static void ValidateName(ICyUdbValidatingDialog dialog, CySingleLineSyntaxEditor control)
        {
            // The availability check runs against the names supplied by a CyFilteredNameProvider
            // built from the model and this dialog.
            var err = dialog.UdbModel.IsAvailableHdlName(
                new CyFilteredNameProvider(dialog.UdbModel, dialog),
                control.Text);

            UpdateErrorProvider(dialog, control, err);
        }

        public static void ValidateNameSyntax(ICyUdbValidatingDialog dialog, CyTableViewCell cell, string editText)
        {
            // Checks only BASIC name syntax, not whether the name is already taken.
            var name = new GarreTecName(editText, GarreTecNameType.BASIC);
            UpdateErrorProvider(dialog, cell, name.Error);
        }

        public static void ValidateName(ICyUdbValidatingDialog dialog, CyTableViewCell cell, string editText)
        {
            var err = dialog.UdbModel.IsAvailableHdlName(
                new CyFilteredNameProvider(dialog.UdbModel, dialog), 
                editText);

            UpdateErrorProvider(dialog, cell, err);
        }

        /// <summary>
        /// Counts case-insensitive matches of the name in extraNames. A new name is rejected at one
        /// match; an existing name, whose own entry counts once, only at two. Example: extraNames
        /// ["foo", "Bar"] with name "Foo" gives 1 match, which is Ok when renaming an existing name
        /// and an error when adding a new one. Null extraNames gives 0 matches, so the result is
        /// Ok.
        /// </summary>
        internal static CyErr IsInUseHdlName(string canonicalBaseName, IEnumerable<string> extraNames, bool lookingForNewName)
        {
            // zero if new name, one if existing name
            int allowedMatches = lookingForNewName ? 1 : 2;

            int matches = 0;
            if (extraNames != null)
            {
                foreach (var extraName in extraNames)
                {
                    if (extraName.Equals(canonicalBaseName, StringComparison.OrdinalIgnoreCase))
                    {
                        matches++;
                    }
                }
            }

            if (matches >= allowedMatches)
            {
                return new CyErr("Name '{0}' is already in use.", canonicalBaseName);
            }

            return CyErr.Ok;
        }

        /// <summary>
        /// Each combo in allDpInputs needs a selected CyComboItem&lt;CyUdbDpInputItem&gt;,
        /// otherwise the casts below throw. A later conflict overwrites an earlier error, but the
        /// FIFO warning is set only while err is still Ok, so a warning never replaces an error.
        /// </summary>
        public static void ValidateDpInput(ICyUdbValidatingDialog dialog, ComboBox srcCmb,
                                           IEnumerable<ComboBox> allDpInputs, CyUdbDatapath dp)
        {
            // start off optimistic
            var err = CyErr.Ok;
            int srcCmbIdx = 0;

            foreach (var otherCmb in allDpInputs)
            {
                if (!ReferenceEquals(srcCmb, otherCmb))
                {
                    var srcItem = ((CyComboItem<CyUdbDpInputItem>)(srcCmb.SelectedItem)).Item;
                    var otherItem = ((CyComboItem<CyUdbDpInputItem>)(otherCmb.SelectedItem)).Item;

                    // An Unconstrained selection never conflicts with anything.
                    if (srcItem != CyUdbDpInputItem.Unconstrained)
                    {
                        if (srcItem == otherItem)
                        {
                            err = new CyErr("Datapath input selections must be unique. {0} conflicts with input {1}'s selection.", CyBasic.GetEnumDisplayName(srcItem), srcCmbIdx);
                        }
                        else
                        {
                            // Example: F0SrcA0 against F0SrcA1 both map to "F0", so the error
                            // reports register F0 as having two load sources.
                            var conflict = LoadConflict(srcItem, otherItem);
                            if (conflict != null)
                            {
                                err = new CyErr("Datapath register {0} may only have a single load source. Input {1} also provides a load source.", conflict, srcCmbIdx);
                            }
                            else
                            {
                                // Reached only when the two items share no FIFO. The warning
                                // depends on the datapath's F0/F1 usage, not on the other combo's
                                // selection.
                                var conflictMode = FIFOModeConflict(srcItem, dp);
                                if (conflictMode != null && err.IsOk)
                                {
                                    err = new CyErr(WARNING_ERROR_ID, FIFO_MODE_WARNING, conflictMode);
                                }
                            }
                        }
                    }
                }

                // The index counts every combo, srcCmb included, so the message reports the other
                // combo's zero-based position in allDpInputs.
                ++srcCmbIdx;
            }

            UpdateErrorProvider(dialog, srcCmb, err);
        }

        /// <summary>
        /// The combo holds either A0 or A1 write-source items; the as casts return null for the
        /// other type, so at most one of the checks below can match.
        /// </summary>
        public static void ValidateDpInstruction(ICyUdbValidatingDialog dialog, ComboBox combo, CyUdbDatapath dp)
        {
            string conflict = null;
            var a0Selection = combo.SelectedItem as CyComboItem<CyUdbA0WriteSource>;
            var a1Selection = combo.SelectedItem as CyComboItem<CyUdbA1WriteSource>;
            if (a0Selection != null && a0Selection.Item == CyUdbA0WriteSource.F0 && dp.F0UsedAsOutput)
            {
                conflict = "F0";
            }
            if (a1Selection != null && a1Selection.Item == CyUdbA1WriteSource.F1 && dp.F1UsedAsOutput)
            {
                conflict = "F1";
            }

            var err = conflict == null ? CyErr.Ok : new CyErr(WARNING_ERROR_ID, FIFO_MODE_WARNING, conflict);
            UpdateErrorProvider(dialog, combo, err);
        }

        private static string FIFOModeConflict(CyUdbDpInputItem srcItem, CyUdbDatapath dp)
        {
            var assoc = AssociatedFIFO(srcItem);

            bool isConflict;
            switch (assoc)
            {
                case "F0":
                    isConflict = dp.F0UsedAsInput;
                    break;
                case "F1":
                    isConflict = dp.F1UsedAsInput;
                    break;
                default:
                    isConflict = false;
                    break;
            }

            return isConflict ? assoc : null;
        }

        private static string LoadConflict(CyUdbDpInputItem srcItem, CyUdbDpInputItem otherItem)
        {
            var assoc1 = AssociatedFIFO(srcItem);
            var assoc2 = AssociatedFIFO(otherItem);

            // The null check stops two items that map to no FIFO from counting as a conflict.
            if (assoc1 != null && assoc1 == assoc2)
            {
                return assoc1;
            }

            return null;
        }

        private static string AssociatedFIFO(CyUdbDpInputItem srcItem)
        {
            if (F0Items.Contains(srcItem))
            {
                return "F0";
            }

            if (F1Items.Contains(srcItem))
            {
                return "F1";
            }

            return null;
        }

        public static void ClearValidationErrors(
            ICyUdbValidatingDialog dialog,
            CyTableViewCell cell)
        {
            UpdateErrorProvider(dialog, cell, CyErr.Ok);
        }

        /// <summary>
        /// Each branch clears the other provider, so a control never shows both an error and a
        /// warning icon; both icons sit at the control's middle left.
        /// </summary>
        internal static void UpdateErrorProvider(ICyUdbValidatingDialog dialog, Control control, CyErr err)
        {
            if (err.IsOk)
            {
                dialog.ErrorProvider.SetError(control, string.Empty);
                dialog.WarningProvider.SetError(control, string.Empty);
            }
            else if (err.ErrorId == WARNING_ERROR_ID)
            {
                dialog.ErrorProvider.SetError(control, string.Empty);
                dialog.WarningProvider.SetIconAlignment(control, ErrorIconAlignment.MiddleLeft);
                dialog.WarningProvider.SetError(control, err.Message);
            }
            else
            {
                dialog.WarningProvider.SetError(control, string.Empty);
                dialog.ErrorProvider.SetIconAlignment(control, ErrorIconAlignment.MiddleLeft);
                dialog.ErrorProvider.SetError(control, err.Message);
            }
        }

        /// <summary>
        /// Cells have only ErrorText, so warnings and errors look the same here, and unlike
        /// warnings on controls they do block closing. Cells in a placeholder row are always
        /// cleared so the empty new-row line shows no error.
        /// </summary>
        private static void UpdateErrorProvider(ICyUdbValidatingDialog dialog, CyTableViewCell cell, CyErr err)
        {
            ZalroVio.SuppressUnused(dialog);
            if (err.IsOk || cell.OwningRow.IsPlaceholder)
            {
                cell.ErrorText = "";
            }
            else
            {
                cell.ErrorText = err.Message;
            }
        }

        /// <summary>
        /// Disabling clears the control's error and removes the validator. Each call with enabled
        /// true adds the handler again, and each call with false removes one subscription.
        /// </summary>
        internal static void ToggleFieldAndValidator(bool enabled, CancelEventHandler validator,
                                                     Control control, ErrorProvider errorProvider)
        {
            control.Enabled = enabled;

            if (enabled)
            {
                control.Validating += validator;
            }
            else
            {
                errorProvider.SetError(control, string.Empty);
                control.Validating -= validator;
            }
        }

        /// <summary>
        /// Increments the dialog's PushCompleteCount by one per call.
        /// </summary>
        internal static void PushComplete(ICyUdbValidatingDialog dialog)
        {
            ++dialog.PushCompleteCount;
        }
    }
}
