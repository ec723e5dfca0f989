/*
 * Adapts a notice control to the status-message display interface, where only notice updates,
 * focus and refresh do any work, while dialogs, plain writes and nested displays are stubbed out.
 * Update, focus and refresh each check whether the current app needs invoking and, if so, re-post
 * themselves with BeginInvoke, so the control and hooks are touched only on the UI thread.
 * Optional hooks given at construction let the owner react after notices change, when focus is
 * requested and when the display is refreshed.
 */
using System;
using System.Collections.Generic;
using NorleNo.Common.Base.Controls;
using System.Windows.Forms;

namespace NorleNo.Common.Base.Controls
{
	#region CyStsMsgDispNoticeAdapter classes

	public class CyStsMsgDispNoticeAdapter : CyStsMsgDisp
	{
		public CyStsMsgDispNoticeAdapter(CyNoticeControl ctl)
			: this(ctl, null, null, null)
		{
		}

		/// <summary>
		/// Any of the three hooks may be null, and each one is checked before it is invoked.
		/// </summary>
		public CyStsMsgDispNoticeAdapter(CyNoticeControl ctl, Action uh, Action fh, MethodInvoker rh)
		{
			m_ctl = ctl;
			m_updateHook = uh;
			m_focusHook = fh;
			m_refreshHook = rh;
		}

		public override IEnumerable<ICyStsMsgDisp> Displays
		{
			get { return new List<ICyStsMsgDisp>(); }
		}

		public override CyDialogResult DisplayMsg(CyStsMsgMgr msgMgr, string module, CyStsMsg msg, string msgSummary, string msgDesc)
		{
			// Returns NONE without showing anything to the user.
			return CyDialogResult.NONE;
		}

		public override void Write(string msg, CyStsMsgLevel level, IEnumerable<CyDocLoc> locs)
		{
		}

		public override void UpdateNotices(IEnumerable<CyStsMsg> add, IEnumerable<CyStsMsg> remove)
		{
			Update(add, remove);
		}

		/// <summary>
		/// A null control makes this a no-op. The re-posted call re-enters this same method with
		/// the same two sets. Removals are applied before additions, and the update hook runs last.
		/// </summary>
		private void Update(IEnumerable<CyStsMsg> add, IEnumerable<CyStsMsg> remove)
		{
			if( m_ctl == null ) return;

			CyApp app = CyApp.GetCurrentApp();

			if (app.InvokeRequired)
			{
				app.BeginInvoke(new Action<IEnumerable<CyStsMsg>, IEnumerable<CyStsMsg>>(Update), new object[] { add, remove });
				return;
			}

			foreach (CyStsMsg notice in remove)
				m_ctl.Remove(notice);

			m_ctl.AddRange(add);
			
			if(m_updateHook != null) m_updateHook.Invoke();
		}

		public override void FocusDisplay()
		{
			DoFocusDisplay();
		}

		private void DoFocusDisplay()
		{
			if (m_focusHook != null)
			{
				CyApp app = CyApp.GetCurrentApp();

				if (app.InvokeRequired)
				{
					app.BeginInvoke(new Action(DoFocusDisplay), new object[] { });
					return;
				}

				m_focusHook.Invoke();
			}
		}

		public override void RefreshDisplay()
		{
			DoRefresh();
			// The refresh hook may only be queued here when called off the UI thread, so it can
			// run after the base refresh.
			base.RefreshDisplay();
		}

		private void DoRefresh()
		{
			if (m_refreshHook != null)
			{
				CyApp app = CyApp.GetCurrentApp();

				if (app.InvokeRequired)
				{
					app.BeginInvoke(new MethodInvoker(DoRefresh), new object[] { });
					return;
				}

				m_refreshHook.Invoke();
			}
		}

		private CyNoticeControl m_ctl;
		private Action m_updateHook;
		private Action m_focusHook;
		private MethodInvoker m_refreshHook;

	}
	#endregion
}
