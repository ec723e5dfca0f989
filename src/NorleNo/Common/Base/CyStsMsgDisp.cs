/*
 * Base class for status-message displays. It declares the abstract operations subclasses must
 * supply (dialog display, notice updates, leveled writes and nested displays) and empty virtual
 * hooks for focus, auto-scroll and refresh. CyDialogResult wraps each auto-response value in one
 * fixed shared instance, with implicit conversions both ways, so results convert back to the same
 * object. A lazily created TextWriter sends any text written through it to the display's Write at
 * LEVEL_0 with no locations.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using NorleNo.JalneMex;
using System.Windows.Forms;

namespace NorleNo.Common.Base
{
	#region CyStsMsgDisp class

	public abstract class CyStsMsgDisp : ICyStsMsgDisp
	{
		#region Public members

		/// <summary>
		/// Bit flags, so ATTENDED and UNATTENDED can be combined, and NONE, being zero, means no
		/// mode bit is set.
		/// </summary>
		[Flags]
		public enum CyUserResponseModes
		{
			NONE          = 0x0000,
			ATTENDED      = 0x0002,
			UNATTENDED    = 0x0004,
		}

		public class CyDialogResult
		{
			public static readonly CyDialogResult OK           = new CyDialogResult(CyAutoStsMsgResponse.OK);
			public static readonly CyDialogResult CANCEL       = new CyDialogResult(CyAutoStsMsgResponse.CANCEL);
			public static readonly CyDialogResult YES          = new CyDialogResult(CyAutoStsMsgResponse.YES);
			public static readonly CyDialogResult NO           = new CyDialogResult(CyAutoStsMsgResponse.NO);
			public static readonly CyDialogResult NOT_DISPLAYED  = new CyDialogResult(CyAutoStsMsgResponse.NOT_DISPLAYED);
			public static readonly CyDialogResult USER_NOT_PROMPTED = new CyDialogResult(CyAutoStsMsgResponse.USER_NOT_PROMPTED);
			public static readonly CyDialogResult RETRY        = new CyDialogResult(CyAutoStsMsgResponse.RETRY);
			public static readonly CyDialogResult NONE         = new CyDialogResult(CyAutoStsMsgResponse.NONE);
			public static readonly CyDialogResult NOT_VALID    = new CyDialogResult(CyAutoStsMsgResponse.NOT_VALID);

			public CyAutoStsMsgResponse StsMsgResponse { get; private set; }

			private CyDialogResult(CyAutoStsMsgResponse msgResponse)
			{
				StsMsgResponse = msgResponse;
			}


			public static implicit operator CyAutoStsMsgResponse(CyDialogResult result)
			{
				return result.StsMsgResponse;
			}

			/// <summary>
			/// Maps each response to its single static instance. Any unrecognised value, like
			/// NOT_VALID itself, maps to NOT_VALID.
			/// </summary>
			public static implicit operator CyDialogResult(CyAutoStsMsgResponse response)
			{
				switch (response)
				{
					case CyAutoStsMsgResponse.OK :
						return CyDialogResult.OK;
					case CyAutoStsMsgResponse.CANCEL :
						return CyDialogResult.CANCEL;
					case CyAutoStsMsgResponse.YES :
						return CyDialogResult.YES;
					case CyAutoStsMsgResponse.NO :
						return CyDialogResult.NO;
					case CyAutoStsMsgResponse.NOT_DISPLAYED :
						return CyDialogResult.NOT_DISPLAYED;
					case CyAutoStsMsgResponse.USER_NOT_PROMPTED :
						return CyDialogResult.USER_NOT_PROMPTED;
					case CyAutoStsMsgResponse.RETRY :
						return CyDialogResult.RETRY;
					case CyAutoStsMsgResponse.NONE :
						return CyDialogResult.NONE;
					case CyAutoStsMsgResponse.NOT_VALID :
						return CyDialogResult.NOT_VALID;
					default:
						return CyDialogResult.NOT_VALID;
				}
			}
			
		}

		public CyUserResponseModes ResponseMode { get { return m_responseMode; } set { m_responseMode = value;  } }
		public CyStsMsgMgr Owner { get { return m_owner; } set { m_owner = value; } }

		public abstract CyDialogResult DisplayMsg(CyStsMsgMgr msgMgr, string module, CyStsMsg msg, string msgSummary, string msgDesc);
		public abstract void UpdateNotices(IEnumerable<CyStsMsg> add, IEnumerable<CyStsMsg> remove);
		/// <summary>
		/// These convenience overloads forward to the abstract three-argument Write with a null
		/// location list, using LEVEL_0 when no level is given.
		/// </summary>
		public void Write(string msg)
		{
			Write(msg, CyStsMsgLevel.LEVEL_0, null);
		}
		public void Write(string msg, CyStsMsgLevel level)
		{
			Write(msg, level, null);
		}
		public abstract void Write(string msg, CyStsMsgLevel level, IEnumerable<CyDocLoc> locs);
		public virtual void FocusDisplay()
		{
		}

		public virtual void StartAutoScroll()
		{
		}
		public abstract IEnumerable<ICyStsMsgDisp> Displays { get; }

		public virtual void RefreshDisplay()
		{
		}

		#endregion


		#region Protected members

		private CyUserResponseModes m_responseMode;
		private CyStsMsgMgr m_owner;

		protected CyStsMsgDisp()
		{
			// The writer is built on the first use of Writer, so a display that never uses it
			// never allocates one.
			m_textWriterWrapper = new Lazy<CyStsMsgDispWriter>(() => new CyStsMsgDispWriter(this));
		}

		public TextWriter Writer { get { return m_textWriterWrapper.Value; } }

		/// <summary>
		/// TextWriter adapter whose char, string and char-range overloads each turn their input
		/// into a string and pass it to the one-argument Write. So each write through them reaches
		/// the display at LEVEL_0 with no locations.
		/// </summary>
		private class CyStsMsgDispWriter : TextWriter
		{
			public CyStsMsgDispWriter(CyStsMsgDisp disp)
			{
				m_disp = disp;
			}

			public override Encoding Encoding
			{
				get
				{
					// Reports UTF-8, though text is passed on as strings and is never encoded
					// here.
					return Encoding.UTF8;
				}
			}

			public override void Write(char value)
			{
				m_disp.Write(value.ToString());
			}

			public override void Write(string value)
			{
				m_disp.Write(value);
			}

			public override void Write(char[] buffer, int index, int count)
			{
				m_disp.Write(new string(buffer, index, count));
			}

			private CyStsMsgDisp m_disp;
		}
		
		private Lazy<CyStsMsgDispWriter> m_textWriterWrapper;
		#endregion
	}
	
	#endregion
}
