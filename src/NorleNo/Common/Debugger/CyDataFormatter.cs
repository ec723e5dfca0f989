/*
 * Converts between raw memory bytes and the text shown for them in a debugger memory view, in both
 * directions. Three settings decide the conversion: DataDisplay picks the width and type (1, 2, 4
 * or 8 byte integer, float or double), DataStyle picks the radix or signed rendering for integers,
 * and Endian picks the byte order handed to CyDataConverter. FormatData decodes bytes into a
 * string, and ParseData sends user text through per-width helpers back into bytes, using the same
 * Endian, so its output is laid out as FormatData reads it. Octal goes through two private helpers
 * because the numeric parsers and ToString offer no octal format.
 */
using System;
using System.Text;
using NorleNo.Common.Transport;
using NorleNo.JalneMex;
using NorleNo.Common.Base;
using NorleNo.Common.Debugger;

namespace NorleNo.Common.Debugger
{
	/// <summary>
	/// Decodes and formats binary data as values based on requested display information.
	/// </summary>
	class CyDataFormatter
	{
		/// <summary>
		/// Byte order passed to every CyDataConverter call for multi-byte views; the single-byte
		/// view ignores it.
		/// </summary>
		private CyDataEncoding m_fetchType;
		/// <summary>
		/// Selects the value width and type in both directions; a view matching no case leaves
		/// FormatData returning an empty string and ParseData returning null data.
		/// </summary>
		private CyAutoDbgMemoryDataView m_data_display;
		/// <summary>
		/// Selects the radix or sign treatment for integer views; float and double views ignore it.
		/// </summary>
		private CyAutoDbgMemoryDataStyle m_data_style;

		public CyDataFormatter(CyDataEncoding fetchType)
		{
			this.m_fetchType = fetchType;
		}

		public CyAutoDbgMemoryDataView DataDisplay
		{
			get { return m_data_display; }
			set { m_data_display = value; }
		}

		public CyAutoDbgMemoryDataStyle DataStyle
		{
			get { return m_data_style; }
			set { m_data_style = value; }
		}

		public CyDataEncoding Endian
		{
			get { return m_fetchType; }
			set { m_fetchType = value; }
		}

		/// <summary>
		/// Restore a value as binary data from its string representation
		/// </summary>
		public CyErr ParseData(string value, out byte[] data)
		{
			CyErr result = CyErr.Ok;

			data = null;
			// A view that matches no case falls through with result still Ok and data null, so
			// success alone does not mean data was set.
			switch (m_data_display)
			{
				case CyAutoDbgMemoryDataView.Byte:
					result = ParseInteger1(value, out data);
					break;
				case CyAutoDbgMemoryDataView.Short:
					result = ParseInteger2(value, out data);
					break;
				case CyAutoDbgMemoryDataView.Integer:
					result = ParseInteger4(value, out data);
					break;
				case CyAutoDbgMemoryDataView.Long:
					result = ParseInteger8(value, out data);
					break;
				case CyAutoDbgMemoryDataView.Float:
					{
						float f;

						// Single.TryParse without a format provider uses the current culture, so
						// the decimal separator follows the user's locale; the same holds for the
						// double case and for FormatData's float and double output.
						if (!Single.TryParse(value, out f))
						{
							result = new CyErr("invalid floating point value");
						}
						else
						{
							data = CyDataConverter.GetBytes(f, m_fetchType);
						}
						break;
					}
				case CyAutoDbgMemoryDataView.Double:
					{
						double d;

						if (!Double.TryParse(value, out d))
						{
							result = new CyErr("invalid floating point value");
						}
						else
						{
							data = CyDataConverter.GetBytes(d, m_fetchType);
						}
						break;
					}
			}

			return result;
		}

		/// <summary>
		/// Take a value and convert it to its representation based on binary data.
		/// </summary>
		public string FormatData(byte[] data)
		{
			string result = string.Empty;

			// Each integer view splits on Decimal2C, which reads the bytes as signed, against the
			// other styles, which read them unsigned; a style matched by neither leaves the empty
			// string.
			switch (m_data_display)
			{
				case CyAutoDbgMemoryDataView.Byte:
					{
						if (m_data_style == CyAutoDbgMemoryDataStyle.Decimal2C)
						{
							sbyte s = CyDataConverter.GetSignedByte(data);

							result = s.ToString();

							// Non-negative signed values get an explicit plus sign, e.g. 0x05
							// shows as +5 and 0xFB as -5; ToString never returns an empty string
							// here, so indexing [0] is in range.
							if (result[0] != '-')
							{
								result = "+" + result;
							}
						}
						else
						{
							byte b = CyDataConverter.GetUnsignedByte(data);

							switch (m_data_style)
							{
								case CyAutoDbgMemoryDataStyle.Hexadecimal:
									// Hex output is lower-case and zero-padded to two digits per
									// byte, so 10 shows as 0a; the wider views pad to 4, 8 and 16
									// digits.
									result = b.ToString("x2");
									break;
								case CyAutoDbgMemoryDataStyle.Octal:
									// The width 3 is the digit count of the largest byte, 255 =
									// 377 octal; the other views use 6, 11 and 22 for the same
									// reason (177777, 37777777777 and 1777777777777777777777).
									result = FormatOctal(b, 3);
									break;
								case CyAutoDbgMemoryDataStyle.DecimalUnsigned:
									result = b.ToString();
									break;
							}
						}

						break;
					}
				case CyAutoDbgMemoryDataView.Short:
					{
						if (m_data_style == CyAutoDbgMemoryDataStyle.Decimal2C)
						{
							short s = CyDataConverter.GetSignedShort(data, m_fetchType);

							result = s.ToString();

							if (result[0] != '-')
							{
								result = "+" + result;
							}
						}
						else
						{
							ushort us = CyDataConverter.GetUnsignedShort(data, m_fetchType);

							switch (m_data_style)
							{
								case CyAutoDbgMemoryDataStyle.Hexadecimal:
									result = us.ToString("x4");
									break;
								case CyAutoDbgMemoryDataStyle.Octal:
									result = FormatOctal(us, 6);
									break;
								case CyAutoDbgMemoryDataStyle.DecimalUnsigned:
									result = us.ToString();
									break;
							}
						}

						break;
					}
				case CyAutoDbgMemoryDataView.Integer:
					{
						if (m_data_style == CyAutoDbgMemoryDataStyle.Decimal2C)
						{
							int v = CyDataConverter.GetSignedInteger(data, m_fetchType);

							result = v.ToString();

							if (result[0] != '-')
							{
								result = "+" + result;
							}
						}
						else
						{
							uint value = CyDataConverter.GetUnsignedInteger(data, m_fetchType);

							switch (m_data_style)
							{
								case CyAutoDbgMemoryDataStyle.Hexadecimal:
									result = value.ToString("x8");
									break;
								case CyAutoDbgMemoryDataStyle.Octal:
									result = FormatOctal(value, 11);
									break;
								case CyAutoDbgMemoryDataStyle.DecimalUnsigned:
									result = value.ToString();
									break;
							}
						}

						break;
					}
				case CyAutoDbgMemoryDataView.Long:
					{
						if (m_data_style == CyAutoDbgMemoryDataStyle.Decimal2C)
						{
							long v = CyDataConverter.GetSignedLong(data, m_fetchType);

							result = v.ToString();

							if (result[0] != '-')
							{
								result = "+" + result;
							}
						}
						else
						{
							ulong value = CyDataConverter.GetUnsignedLong(data, m_fetchType);

							switch (m_data_style)
							{
								case CyAutoDbgMemoryDataStyle.Hexadecimal:
									result = value.ToString("x16");
									break;
								case CyAutoDbgMemoryDataStyle.Octal:
									result = FormatOctal(value, 22);
									break;
								case CyAutoDbgMemoryDataStyle.DecimalUnsigned:
									result = value.ToString();
									break;
							}
						}
						break;
					}
				case CyAutoDbgMemoryDataView.Float:
					{
						// Floats use default ToString formatting regardless of DataStyle.
						float value = CyDataConverter.GetFloat(data, m_fetchType);

						result = value.ToString();
						break;
					}
				case CyAutoDbgMemoryDataView.Double:
					{
						double value = CyDataConverter.GetDouble(data, m_fetchType);
						result = value.ToString();
						break;
					}
			}

			return result;
		}

		/// <summary>
		/// Builds digits from the low end: each pass takes the bottom three bits as one digit and
		/// prepends it. Example: 8 with length 3 gives "0", then 8&gt;&gt;3 = 1 gives "10", then
		/// padding gives "010". Zero skips the loop and becomes all zeros, and a number with more
		/// digits than length is not truncated.
		/// </summary>
		string FormatOctal(ulong value, int length)
		{
			StringBuilder sb = new StringBuilder();

			while (value != 0)
			{
				char c = (char)((value & 7) + '0');
				sb.Insert(0, c);
				value = value >> 3;
			}

			while (sb.Length < length)
			{
				sb.Insert(0, "0");
			}

			return sb.ToString();
		}

		/// <summary>
		/// Accepts only the characters 0 to 7, with no sign, prefix or whitespace, and accumulates
		/// three bits per digit: "17" gives 1, then (1&lt;&lt;3)|7 = 15. An empty string returns
		/// true with 0, and bits shifted past 64 are dropped.
		/// </summary>
		bool ParseOctal(string value, out ulong result)
		{
			result = 0;

			foreach (char c in value)
			{
				if ((c < '0') || (c > '7'))
				{
					return false;
				}

				byte b = (byte)(c - '0');

				result = (result << 3) | b;
			}

			return true;
		}

		CyErr ParseInteger1(string value, out byte[] data)
		{
			CyErr result = CyErr.Ok;

			data = null;

			// Decimal and hex styles parse straight into the exact width, so out-of-range input
			// fails TryParse and reports the invalid message. Octal is parsed as 64 bits first and
			// range-checked separately, reporting the too-big message. A style matching no case
			// returns Ok with null data.
			switch (m_data_style)
			{
				case CyAutoDbgMemoryDataStyle.Decimal2C:
					{
						sbyte v;

						// SByte.TryParse enforces -128 to 127, and the resulting bit pattern is
						// stored, so -1 becomes 0xFF.
						if (!SByte.TryParse(value, out v))
						{
							result = new CyErr(zalroviomsg.dataformatter_error_invalid1);
						}
						else
						{
							// One byte has no order, so m_fetchType is not used for this view.
							data = CyDataConverter.GetBytes(v);
						}

						break;
					}
				case CyAutoDbgMemoryDataStyle.DecimalUnsigned:
					{
						byte v;

						if (!Byte.TryParse(value, out v))
						{
							result = new CyErr(zalroviomsg.dataformatter_error_invalid1);
						}
						else
						{
							data = CyDataConverter.GetBytes(v);
						}

						break;
					}
				case CyAutoDbgMemoryDataStyle.Octal:
					{
						ulong v;

						if (!ParseOctal(value, out v))
						{
							result = new CyErr(zalroviomsg.dataformatter_error_invalid1);
						}
						else if (v > 255)
						{
							// Example: "377" parses to 255 and is accepted, while "400" parses to
							// 256 and is rejected here.
							result = new CyErr(zalroviomsg.dataformatter_error_big1);
						}
						else
						{
							data = CyDataConverter.GetBytes((byte)v);
						}

						break;
					}
				case CyAutoDbgMemoryDataStyle.Hexadecimal:
					{
						byte v;

						// HexNumber allows surrounding whitespace and hex digits in either case
						// but no 0x prefix, so "ff" is accepted and "0xff" is not.
						if (!Byte.TryParse(value, System.Globalization.NumberStyles.HexNumber, null, out v))
						{
							result = new CyErr(zalroviomsg.dataformatter_error_invalid1);
						}
						else
						{
							data = CyDataConverter.GetBytes(v);
						}

						break;
					}
			}

			return result;
		}

		CyErr ParseInteger2(string value, out byte[] data)
		{
			CyErr result = CyErr.Ok;

			data = null;

			switch (m_data_style)
			{
				case CyAutoDbgMemoryDataStyle.Decimal2C:
					{
						short v;

						if (!Int16.TryParse(value, out v))
						{
							result = new CyErr(zalroviomsg.dataformatter_error_invalid1);
						}
						else
						{
							// The parsed value is written in the configured byte order, matching
							// how FormatData reads it back with the same m_fetchType.
							data = CyDataConverter.GetBytes(v, m_fetchType);
						}

						break;
					}
				case CyAutoDbgMemoryDataStyle.DecimalUnsigned:
					{
						ushort v;

						if (!UInt16.TryParse(value, out v))
						{
							result = new CyErr(zalroviomsg.dataformatter_error_invalid1);
						}
						else
						{
							data = CyDataConverter.GetBytes(v, m_fetchType);
						}

						break;
					}
				case CyAutoDbgMemoryDataStyle.Octal:
					{
						ulong v;

						if (!ParseOctal(value, out v))
						{
							result = new CyErr(zalroviomsg.dataformatter_error_invalid1);
						}
						else if (v > 65535)
						{
							// 65535 is the ushort maximum: "177777" is accepted and "200000"
							// (65536) is rejected.
							result = new CyErr(zalroviomsg.dataformatter_error_big1);
						}
						else
						{
							data = CyDataConverter.GetBytes((ushort)v, m_fetchType);
						}

						break;
					}
				case CyAutoDbgMemoryDataStyle.Hexadecimal:
					{
						ushort v;

						if (!UInt16.TryParse(value, System.Globalization.NumberStyles.HexNumber, null, out v))
						{
							result = new CyErr(zalroviomsg.dataformatter_error_invalid1);
						}
						else
						{
							data = CyDataConverter.GetBytes(v, m_fetchType);
						}

						break;
					}
			}

			return result;
		}

		CyErr ParseInteger4(string value, out byte[] data)
		{
			CyErr result = CyErr.Ok;

			data = null;

			switch (m_data_style)
			{
				case CyAutoDbgMemoryDataStyle.Decimal2C:
					{
						int v;

						if (!int.TryParse(value, out v))
						{
							result = new CyErr(zalroviomsg.dataformatter_error_invalid1);
						}
						else
						{
							data = CyDataConverter.GetBytes(v, m_fetchType);
						}

						break;
					}
				case CyAutoDbgMemoryDataStyle.DecimalUnsigned:
					{
						uint v;

						if (!UInt32.TryParse(value, out v))
						{
							result = new CyErr(zalroviomsg.dataformatter_error_invalid1);
						}
						else
						{
							data = CyDataConverter.GetBytes(v, m_fetchType);
						}

						break;
					}
				case CyAutoDbgMemoryDataStyle.Octal:
					{
						ulong v;

						if (!ParseOctal(value, out v))
						{
							result = new CyErr(zalroviomsg.dataformatter_error_invalid1);
						}
						else if (v > 4294967295)
						{
							// 4294967295 is the uint maximum, 37777777777 in octal.
							result = new CyErr(zalroviomsg.dataformatter_error_big1);
						}
						else
						{
							data = CyDataConverter.GetBytes((uint)v, m_fetchType);
						}

						break;
					}
				case CyAutoDbgMemoryDataStyle.Hexadecimal:
					{
						uint v;

						if (!UInt32.TryParse(value, System.Globalization.NumberStyles.HexNumber, null, out v))
						{
							result = new CyErr(zalroviomsg.dataformatter_error_invalid1);
						}
						else
						{
							data = CyDataConverter.GetBytes(v, m_fetchType);
						}

						break;
					}
			}

			return result;
		}

		CyErr ParseInteger8(string value, out byte[] data)
		{
			CyErr result = CyErr.Ok;

			data = null;

			switch (m_data_style)
			{
				case CyAutoDbgMemoryDataStyle.Decimal2C:
					{
						long v;

						if (!Int64.TryParse(value, out v))
						{
							result = new CyErr(zalroviomsg.dataformatter_error_invalid1);
						}
						else
						{
							data = CyDataConverter.GetBytes(v, m_fetchType);
						}

						break;
					}
				case CyAutoDbgMemoryDataStyle.DecimalUnsigned:
					{
						ulong v;

						if (!UInt64.TryParse(value, out v))
						{
							result = new CyErr(zalroviomsg.dataformatter_error_invalid1);
						}
						else
						{
							data = CyDataConverter.GetBytes(v, m_fetchType);
						}

						break;
					}
				case CyAutoDbgMemoryDataStyle.Octal:
					{
						ulong v;

						// ParseOctal wraps past 64 bits, so the digit count is checked instead:
						// without leading zeros, at most 22 digits with a first digit of 0 or 1.
						string digits = value.TrimStart('0');
						if (!ParseOctal(value, out v))
						{
							result = new CyErr(zalroviomsg.dataformatter_error_invalid1);
						}
						else if ((digits.Length > 22) || ((digits.Length == 22) && (digits[0] > '1')))
						{
							// Example: "1777777777777777777777" has 22 digits starting with 1 and
							// equals ulong.MaxValue, so it passes; "2000000000000000000000" equals
							// 2^64 and is rejected. An all-zero string trims to empty and is
							// accepted as 0.
							result = new CyErr(zalroviomsg.dataformatter_error_big1);
						}
						else
						{
							data = CyDataConverter.GetBytes(v, m_fetchType);
						}

						break;
					}
				case CyAutoDbgMemoryDataStyle.Hexadecimal:
					{
						ulong v;

						// UInt64.TryParse with HexNumber fails on a value above 16 significant hex
						// digits, so overflow shows up as the invalid message rather than the
						// too-big one.
						if (!UInt64.TryParse(value, System.Globalization.NumberStyles.HexNumber, null, out v))
						{
							result = new CyErr(zalroviomsg.dataformatter_error_invalid1);
						}
						else
						{
							data = CyDataConverter.GetBytes(v, m_fetchType);
						}

						break;
					}
			}

			return result;
		}
	}
}
