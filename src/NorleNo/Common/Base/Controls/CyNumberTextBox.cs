/*
 * A text box that accepts only a number, checked on validation and again when Return is pressed.
 * OnValidating parses the text as an integer or a double, then applies the positive rule and the
 * MinValue/MaxValue rule. Each failure is reported through bse with the current message manager,
 * and validation is cancelled. ProcessCmdKey runs the same validation for Return, so an entry can
 * be checked without leaving the box.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Globalization;

namespace NorleNo.Common.Base.Controls
{
    public class CyNumberTextBox : TextBox
    {
        /// <summary>
        /// Defaults place no limits: any double, integer or not, of any sign.
        /// </summary>
        public CyNumberTextBox()
        {
            RequireInteger = false;
            MinValue = double.MinValue;
            MaxValue = double.MaxValue;
            RequirePositive = false;
        }

        public bool RequireInteger { get; set; }
        public double MinValue { get; set; }
        public double MaxValue { get; set; }
        public bool RequirePositive { get; set; }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            switch (keyData)
            {
                // A failed check returns true, marking the key handled so it goes no further; a
                // passing one raises Validated and lets the base handle Return as usual.
                case Keys.Return:
                    {
                        CancelEventArgs args = new CancelEventArgs();
                        OnValidating(args);
                        if (args.Cancel)
                            return true;
                        
                        OnValidated(EventArgs.Empty);
                        break;
                    }
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        protected override void OnValidating(CancelEventArgs e)
        {
            double value;
            if (RequireInteger)
            {
                // For the integer formatter, a valid value can include negative, positive, or hex.
                long v;
                // Decimal parsing comes first and accepts a sign; only if it fails is the text
                // tried as hex after a lowercase 0x prefix, so 0x1F gives 31.
                if (!long.TryParse(Text, out v))
                {
                    if (!Text.StartsWith("0x") || !long.TryParse(Text.Substring(2),
                        NumberStyles.AllowHexSpecifier, null, out v))
                    {
                        bse.InvalidNumber(CyApp.CurrentMsgMgr, Text);
                        e.Cancel = true;
                        return;
                    }
                }
                value = v;
            }
            else
            {
                double d;
                if (!CyBasic.TryParseResonableDouble(Text, CultureInfo.InvariantCulture, out d))
                {
                    bse.InvalidNumber(CyApp.CurrentMsgMgr, Text);
                    e.Cancel = true;
                    return;
                }
                value = d;
            }

            // Zero fails here as well as negatives.
            if (RequirePositive && value <= 0)
            {
                bse.ParamValidationFailed(CyApp.CurrentMsgMgr, "Value must be greater than zero.");
                e.Cancel = true;
                return;
            }

            if(MinValue > value || value > MaxValue)
            {
                // Picks the message by which bound is unlimited: with MinValue at its default,
                // minus infinity or NaN, only the maximum can have been passed. For example,
                // MinValue 0 with MaxValue left at double.MaxValue reports -5 as below the
                // minimum.
                if(CyBasic.DoubleEquals(MinValue, double.MinValue) || double.IsNegativeInfinity(MinValue) || double.IsNaN(MinValue))
                {
                    bse.ValueAboveMaximum(CyApp.CurrentMsgMgr, 
                        value.ToString(CultureInfo.InvariantCulture), MaxValue.ToString(CultureInfo.InvariantCulture));
                }
                else if (CyBasic.DoubleEquals(MaxValue, double.MaxValue) || double.IsPositiveInfinity(MaxValue) || double.IsNaN(MaxValue))
                {
                    bse.ValueBelowMinimum(CyApp.CurrentMsgMgr,
                        value.ToString(CultureInfo.InvariantCulture), MinValue.ToString(CultureInfo.InvariantCulture));
                }
                else
                {
                    bse.OutOfRangePercent(CyApp.CurrentMsgMgr, value, MinValue, MaxValue);
                    
                }
                e.Cancel = true;
                return;
            }

            // Reached only by valid values, so Validating subscribers never see rejected text.
            base.OnValidating(e);
        }
    }
}
