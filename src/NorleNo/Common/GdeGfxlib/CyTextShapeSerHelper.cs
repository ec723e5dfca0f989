/*
 * Holds copies of text formatting settings: CyStringFormat copies five StringFormat settings into
 * fields and builds a new StringFormat from them, and CyTextShapeSerHelper keeps a font family
 * name, a font style and a CyStringFormat together. Both types carry serialization attributes and
 * a protected constructor that takes a CyArchiver and ignores it.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;

namespace NorleNo.Common.GdeGfxlib
{
	[CyTypeMapper]
	[CySerializable(Version = 1)]
	[Guid("5AC41036-728F-48ef-AC17-25AD3C442101")]
	public class CyStringFormat
	{
		/// <summary>
		/// Copies only alignment, format flags, hotkey prefix, line alignment and trimming; other
		/// StringFormat settings, such as tab stops, are not kept.
		/// </summary>
		public CyStringFormat(StringFormat fmt)
		{
			m_alignment = fmt.Alignment;
			m_formatFlags = fmt.FormatFlags;
			m_hotkeyPrefix = fmt.HotkeyPrefix;
			m_lineAlignment = fmt.LineAlignment;
			m_trimming = fmt.Trimming;
		}

		protected CyStringFormat(CyArchiver ar)
		{
			ZalroVio.SuppressUnused (ar);
		}

		/// <summary>
		/// Builds a new StringFormat on each call, so the caller owns it and should dispose it.
		/// </summary>
		public StringFormat GetFormat ()
		{
			return new StringFormat()
			{
				 Alignment = m_alignment,
				 FormatFlags = m_formatFlags,
				 HotkeyPrefix = m_hotkeyPrefix,
				 LineAlignment = m_lineAlignment,
				 Trimming = m_trimming
			};
		}

		private StringAlignment m_alignment;
		private StringFormatFlags m_formatFlags;
		private System.Drawing.Text.HotkeyPrefix m_hotkeyPrefix;
		private StringAlignment m_lineAlignment;
		private StringTrimming m_trimming;
	}

    [CyTypeMapper]
	[CySerializable (Version =1)]
	[Guid ("D7C2C223-F608-4c94-BC62-C643B3A7AA28")]
    internal class CyTextShapeSerHelper
    {
        public CyTextShapeSerHelper(string fName, FontStyle style, StringFormat fmt)
        {
            m_familyName=fName;
            m_style=style;
            m_format=new CyStringFormat (fmt);
        }

		protected CyTextShapeSerHelper(CyArchiver ar)
		{
			ZalroVio.SuppressUnused (ar);
		}

		internal string m_familyName;
        internal FontStyle m_style;
        internal CyStringFormat m_format;
    }
}
