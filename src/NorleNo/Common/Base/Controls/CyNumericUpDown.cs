using System;
using System.Windows.Forms;

namespace NorleNo.Common.Base.Controls
{
	/// <summary>
	/// Numeric spinner whose user limits can be narrower than the control's limits, so code can set
	/// values outside what the user may type.
	/// </summary>
	public class CyNumericUpDown : NumericUpDown
	{
		private bool SettingInternally { get; set; }

		private decimal m_userMinimum;
		private decimal m_userMaximum;
		public decimal UserMaximum
		{
			get { return m_userMaximum; }
			set
			{
				m_userMaximum = value;
				// If user max is greater than the current max, raise the actual controls max so the user can set higher.
				Maximum = Math.Max(Maximum, value);
			}
		}
		public decimal UserMinimum
		{
			get { return m_userMinimum; }
			set
			{
				m_userMinimum = value;
				// If user min is less than the actual controls min, lower the actual controls min in order to be able to set it.
				Minimum = Math.Min(Minimum, value);
			}
		}

		/// <summary>
		/// User limits start equal to the control's default limits.
		/// </summary>
		public CyNumericUpDown()
		{
			SettingInternally = false;
			UserMaximum = Maximum;
			UserMinimum = Minimum;
		}

		public decimal GetRoundedValue()
		{
			return Math.Round(Value, DecimalPlaces, MidpointRounding.AwayFromZero);
		}

		/// <summary>
		/// Setting from code widens the limits to fit; e.g. with limits 0 to 10, SetValue(20)
		/// raises Maximum to 20.
		/// </summary>
		public void SetValue(decimal val)
		{
			SettingInternally = true;
			// If new value passes through our limit, extend them and set the new value. Else set the new value, and reset the limits.
			// This will allow the user the set any value via code.
			if (Minimum > val)
				Minimum = val;
			if (Maximum < val)
				Maximum = val;

			Value = val;
			SettingInternally = false;
		}

		protected override void UpdateEditText()
		{
			// At zero in hex mode the text is refreshed here; other values use the base behaviour.
			if (Hexadecimal && Value == 0)
			{
				if (this.UserEdit)
				{
					HexParseEditText();
				}
				if (!String.IsNullOrEmpty(Text))
				{
					// The cast to uint throws for negative values and for values above uint's
					// range.
					String val = String.Format("{0:X}", (((uint)Value)));

					if (Text != val)
					{
						// ChangingText keeps this change from being treated as user input.
						this.ChangingText = true;
						Text = val;
					}
				}
			}
			else
			{
				base.UpdateEditText();
			}
		}

		protected override void ValidateEditText()
		{
			if (Hexadecimal)
			{
				if (this.HexParseEditText())
				{
					UpdateEditText();
				}
			}
			else
			{
				base.ValidateEditText();
			}
		}

		private bool HexParseEditText()
		{
			bool success = false;

			// A leading "0x" or "0X" is accepted and removed.
			string s = this.Text.Trim().ToUpper();
			if (s.StartsWith("0X"))
				s = s.Substring(2);
			ulong result;
			if (ulong.TryParse(s, System.Globalization.NumberStyles.HexNumber, null, out result))
			{
				// Values outside the user limits are rejected and the value is left as it was.
				if (result <= m_userMaximum && result >= m_userMinimum)
				{
					this.Value = result;
					success = true;
				}
			}
			// The user-edit flag is cleared even when parsing fails.
			this.UserEdit = false;
			return success;
		}


		protected override void OnValueChanged(EventArgs e)
		{
			// On setting internally, we need to ignore the user values and allow the entire range; otherwise we end up constantly resetting the max.
			if (!SettingInternally)
			{
				// After a user change the control limits snap back to the user limits.
				Minimum = this.UserMinimum;
				Maximum = this.UserMaximum;
			}
			base.OnValueChanged(e);
		}

	}
}
