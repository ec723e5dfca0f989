/*
 * Wraps a docking tool window so each instance routes the five window-state commands (floating,
 * dockable, tabbed document, auto hide, hide) to its own handlers from construction until Dispose,
 * and IsValid reports which of them are enabled. Default placement is stored per perspective, with
 * a global fallback. ResetDock and InitializeDefaultGlobalDock read that info, apply its sizes and
 * state, and dock the window against its target, first preparing the target when it is another
 * tool window. CreateContextMenu builds a state menu whose checked item follows State, and
 * UserActivate moves activation onto the application's UI thread when needed.
 */
namespace NorleNo.Framework
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Drawing;
	using System.Windows.Forms;
	using NorleNo.Common.Base;
	using ActiproSoftware.UIStudio.Bar;
	using ActiproSoftware.UIStudio.Dock;

	public class CyToolWindow : ToolWindow, ICyCommandTarget
	{
		/// <summary>
		/// Check group name given to the floating, dockable, tabbed document and auto hide commands
		/// in CreateContextMenu.
		/// </summary>
		private const String m_stateCmdCheckGroup = "State";

		/// <summary>
		/// Lets UserActivate post itself back through BeginInvoke when called off the UI thread.
		/// </summary>
		private delegate void UserActivateDelegate(Boolean focus);

		private CyUniqueID m_id;
		private CyUniqueID m_imageID;
		/// <summary>
		/// Set by UserActivate and cleared in OnClosed.
		/// </summary>
		private Boolean m_userActivated = false;
		/// <summary>
		/// True only while the instance ResetDock is running.
		/// </summary>
		private bool m_resting = false;
		private CyApp.CyHelpProvider m_helpProvider;
		protected WellaTo Framework { get; private set; }
        /// <summary>
        /// Per-perspective defaults filled by AddDefaultDockInfo and checked first by
        /// GetDefaultDockInfo.
        /// </summary>
        private CyDictionary<String, CyDefaultDockInfo> m_defaultDockInfoByPerspective;
		/// <summary>
		/// Fallback for perspectives with no entry; the full constructor sets it to null.
		/// </summary>
		private CyDefaultDockInfo m_globalDefaultDockInfo;

		public virtual bool AlwaysShowOnStart { get { return false; } }
		public virtual bool FocusOnStart { get { return false; } }
		public virtual bool AlwaysCloseOnStart { get { return false; } }

		public CyDefaultDockInfo GlobalDefaultDockInfo
		{
			get { return m_globalDefaultDockInfo; }
			set
			{
				this.m_globalDefaultDockInfo = value;
			}
		}

		/// <summary>
		/// Adds or overwrites, so repeated calls for the same perspective keep only the last info.
		/// </summary>
		public void AddDefaultDockInfo(String perspective, CyDefaultDockInfo info)
		{
			if (this.m_defaultDockInfoByPerspective.ContainsKey(perspective))
			{
				this.m_defaultDockInfoByPerspective[perspective] = info;
			}
			else
			{
				this.m_defaultDockInfoByPerspective.Add(perspective, info);
			}
		}

		/// <summary>
		/// Looks in three places in order: the perspective's own entry, then GlobalDefaultDockInfo
		/// if it is non-null, then CyDefaultDockInfo.Default.
		/// </summary>
		public CyDefaultDockInfo GetDefaultDockInfo(String perspective)
		{
			if (this.m_defaultDockInfoByPerspective.ContainsKey(perspective))
			{
				return this.m_defaultDockInfoByPerspective[perspective];
			}
			else if (GlobalDefaultDockInfo != null)
			{
				return GlobalDefaultDockInfo;
			}
			else
			{
				return CyDefaultDockInfo.Default;
			}
		}

		/// <summary>
		/// Resets sizes and state from the perspective's info. Unless the operation type is None,
		/// it prepares a tool-window target, docks to it, and sets the docked size again after
		/// DockTo. AutoHide is entered only after docking.
		/// </summary>
		protected virtual void ResetDock(String perspective)
		{
			m_resting = true;
			CyDefaultDockInfo info = GetDefaultDockInfo(perspective);

			ResetDefaults(info);

			if (info.DockOperationType != DockOperationType.None)
			{
				// An inactive target tool window is first reset for the same perspective, which
				// recurses through its own target. An auto-hidden target is switched to Tabbed
				// before this window docks to it.
				if (info.DockObject.DockObjectType == DockObjectType.ToolWindow)
				{
					CyToolWindow toolWindow = info.DockObject as CyToolWindow;
					if (!toolWindow.Active)
					{
						toolWindow.ResetDock(perspective);
					}
					if (toolWindow.State == ToolWindowState.AutoHide)
					{
						toolWindow.State = ToolWindowState.Tabbed;
					}
				}

				this.DockTo(info.DockObject, info.DockOperationType);

				SetDockedSize(info);

				if (info.State == ToolWindowState.AutoHide)
				{
					this.State = ToolWindowState.AutoHide;
				}
			}
			m_resting = false;
		}

		/// <summary>
		/// Clears the stored docked, floating and auto-hide sizes and the floating location. It
		/// then applies the info's state, sizes and floating location, so any dimension the info
		/// leaves non-positive falls back to the freshly reset value.
		/// </summary>
		private void ResetDefaults(CyDefaultDockInfo info)
		{
			this.ResetDockedSize();
			this.ResetFloatingLocation();
			this.ResetFloatingSize();
			this.ResetAutoHideSize();

			this.State = info.State;

			SetDockedSize(info);
			SetFloatingSize(info);
			this.FloatingLocation = info.FloatingLocation;
		}

		/// <summary>
		/// A non-positive width or height in info keeps the current one. For example, info (0, 300)
		/// with a current size of (400, 200) gives (400, 300).
		/// </summary>
		private void SetFloatingSize(CyDefaultDockInfo info)
		{
			Int32 width = (info.FloatingSize.Width <= 0) ? this.FloatingSize.Width : info.FloatingSize.Width;
			Int32 height = (info.FloatingSize.Height <= 0) ? this.FloatingSize.Height : info.FloatingSize.Height;
			this.FloatingSize = new Size(width, height);
		}

		/// <summary>
		/// Same rule as SetFloatingSize, applied to DockedSize.
		/// </summary>
		private void SetDockedSize(CyDefaultDockInfo info)
		{
			Int32 width = (info.DockedSize.Width <= 0) ? this.DockedSize.Width : info.DockedSize.Width;
			Int32 height = (info.DockedSize.Height <= 0) ? this.DockedSize.Height : info.DockedSize.Height;

			this.DockedSize = new Size(width, height);
		}

		/// <summary>
		/// Uses only GlobalDefaultDockInfo, which must be non-null here. Unlike ResetDock, an
		/// inactive target tool window is activated without focus so this window can dock to it,
		/// then closed again, so the target ends up hidden as before.
		/// </summary>
		public void InitializeDefaultGlobalDock()
		{
			CyDefaultDockInfo info = GlobalDefaultDockInfo;

			ResetDefaults(info);
			if (info.DockOperationType != DockOperationType.None)
			{
				bool activatedOtherBecauseTheyWerentActive = false;
				CyToolWindow dockedTool = null;
				if (info.DockObject.DockObjectType == DockObjectType.ToolWindow)
				{
					dockedTool = info.DockObject as CyToolWindow;
					if (!dockedTool.Active)
					{
						dockedTool.Activate(/* focus */ false);
						activatedOtherBecauseTheyWerentActive = true;
					}
					if (dockedTool.State == ToolWindowState.AutoHide)
					{
						dockedTool.State = ToolWindowState.Tabbed;
					}
				}

				this.DockTo(info.DockObject, info.DockOperationType);

				if (activatedOtherBecauseTheyWerentActive)
				{
					dockedTool.Close();
				}
			}
		}

		public Boolean UserActivated { get { return m_userActivated; } }
		public CyUniqueID UniqueID { get { return m_id; } }
		public CyUniqueID ImageID { get { return m_imageID; } }
        /// <summary>
        /// The base returns null rather than an empty sequence; subclasses override this to supply
        /// panels.
        /// </summary>
        public virtual IEnumerable<ActiproSoftware.UIStudio.Bar.StatusBarPanel> StatusPanels { get { return null; } }

		public CyApp.CyHelpProvider HelpProvider
		{
			get { return m_helpProvider; }
			set { m_helpProvider = value; }
		}

		/// <summary>
		/// Leaves Framework, the ID and the perspective dictionary unassigned.
		/// </summary>
		protected CyToolWindow() { ; }
		/// <summary>
		/// Passes image index -1, which makes the full constructor skip the image-key assert and
		/// offset.
		/// </summary>
		public CyToolWindow(WellaTo framework, CyUniqueID key, String text)
			: this(framework, key, text, -1, CyUniqueID.Empty, /* childControl */ null)
		{; } 

        public CyToolWindow(WellaTo framework, CyUniqueID key, String text, Control childControl)
            : this(framework, key, text, -1, CyUniqueID.Empty, childControl) 
        { ; }

		/// <summary>
		/// For an image index other than -1, Trace.Assert checks that ImageID is registered, and
		/// the index is shifted by that key's offset. For example, index 2 with offset 40 becomes
		/// 42.
		/// </summary>
		public CyToolWindow(WellaTo framework, CyUniqueID key, String text, Int32 imageIndex, CyUniqueID imageID, Control childControl)
            : base(framework.pvt_CanCreateToolWindow(key), key.Id, text, imageIndex, childControl)
		{
			m_id = key;
			m_imageID = imageID;
			m_userActivated = false;
            m_defaultDockInfoByPerspective = new CyDictionary<string, CyDefaultDockInfo>();
			GlobalDefaultDockInfo = null;

			if (this.ImageIndex != -1)
			{
				System.Diagnostics.Trace.Assert(framework.pvt_ContainsImageKey(ImageID),
												"Image key " + ImageID + " has not been registered with an image in the framework.");
				this.ImageIndex += framework.pvt_GetOffset(ImageID);
			}

			this.Framework = framework;
			// Registers this instance as the target for the five state commands; Dispose removes
			// every handler registered for it.
			this.Framework.RegisterCommandHandler(CyCommandIDs.WindowFloating, this, FloatingClicked, true);
			this.Framework.RegisterCommandHandler(CyCommandIDs.WindowDockable, this, DockableClicked, true);
			this.Framework.RegisterCommandHandler(CyCommandIDs.WindowTabbedDocument, this, TabbedDocumentClicked, true);
			this.Framework.RegisterCommandHandler(CyCommandIDs.WindowAutoHide, this, WindowAutoHide, true);
			this.Framework.RegisterCommandHandler(CyCommandIDs.WindowHide, this, WindowHide, true);
		}

		protected void AddHelp(string helpTopic)
		{
			// STORE current help provider with form; when the form is disposed release both of them
			m_helpProvider = CyApp.CreateHelpProvider(this, helpTopic, new HelpEventHandler(this.HelpRequested_handler));
		}

		/// <summary>
		/// Activates with focus.
		/// </summary>
		public void UserActivate()
		{
			UserActivate(/* focus */ true);
		}

		/// <summary>
		/// Off the UI thread, the call is posted asynchronously and returns at once. On the UI
		/// thread, the window is flagged as user-activated and then activated: once if it is
		/// already active, twice otherwise.
		/// </summary>
		public void UserActivate(Boolean focus)
		{
			if (CyApp.GetCurrentApp().InvokeRequired)
			{
				CyApp.GetCurrentApp().BeginInvoke(new UserActivateDelegate(UserActivate), new object[] { focus });
			}
			else
			{
				this.m_userActivated = true;
				if (this.Active)
				{
					Activate(focus);
				}
				else
				{
					// I know this looks dumb, but if you 2 activations for some reason the thing does not act properly.
					Activate(focus);
					Activate(focus);
				}
			}
		}

		/// <summary>
		/// Escape closes the window with reason User only while it is floating. Other states, and
		/// every other key, go to the base.
		/// </summary>
		protected override bool ProcessDialogKey(Keys keyData)
		{
			switch (keyData)
			{
				case Keys.Escape:
					if (this.State == ToolWindowState.Floating)
					{
						this.Close(TabbedMdiWindowCloseReason.User);
						return true;
					}
					break;
			}

			return base.ProcessDialogKey(keyData);
		}

		protected override void OnClosed(TabbedMdiWindowEventArgs e)
		{
			m_userActivated = false;
			base.OnClosed(e);
		}

		/// <summary>
		/// Leaves an already-handled request as it is; otherwise the request is marked handled only
		/// if ShowHelp returns true.
		/// </summary>
		private void HelpRequested_handler(object sender, HelpEventArgs hevent)
		{
			Boolean retValue = hevent.Handled;

			if (!hevent.Handled && m_helpProvider != null)
			{
				retValue = m_helpProvider.ShowHelp();
			}

			hevent.Handled = retValue;
		}

		/// <summary>
		/// Hides the base parameterless Activate. The error-level Obsolete makes calls through a
		/// CyToolWindow reference fail to compile.
		/// </summary>
		[Obsolete("DO NOT USE. Use Activate(bool focus) or UserActivate", /* error  */ true)]
		new public void Activate()
		{
			base.Activate();
		}

		public override void Activate(Boolean focus)
		{
			base.Activate(focus);
		}

		/// <summary>
		/// Before the base activation runs, the floating rectangle is replaced with the result of
		/// GetPreferredBounds on it.
		/// </summary>
		protected override void OnActivated(TabbedMdiWindowEventArgs e)
		{
			this.EnsureFloatingBoundsLegal();
			base.OnActivated(e);
		}

		private void EnsureFloatingBoundsLegal()
		{
			Rectangle currentBounds = new Rectangle(this.FloatingLocation, this.FloatingSize);
			Rectangle preferredBounds = currentBounds.GetPreferredBounds();
			this.FloatingSize = preferredBounds.Size;
			this.FloatingLocation = preferredBounds.Location;
		}

		/// <summary>
		/// Only on explicit disposal are the command handlers unregistered and the current help
		/// provider disposed.
		/// </summary>
		protected override void Dispose(Boolean disposing)
		{
			if (disposing)
			{
				Framework.UnregisterAllCommandHandlers(this);
				if (m_helpProvider != null)
				{
					m_helpProvider.Dispose();
				}
			}

			base.Dispose(disposing);
		}

		#region ICyCommandTarget implementation

		/// <summary>
		/// Invokes the handler directly on the calling thread; subclasses can override this to wrap
		/// the call.
		/// </summary>
		public virtual void Execute(EventHandler<CyCommandClickedEventArgs> handler, Object sender, CyCommandClickedEventArgs e)
		{
			handler(sender, e);
		}

		/// <summary>
		/// Each of the four state commands is valid when its matching built-in context menu item is
		/// enabled. Hide is always valid, and any other ID is not.
		/// </summary>
		public virtual Boolean IsValid(CyCommandID commandId)
		{
			if (commandId == CyCommandIDs.WindowFloating)
			{
				return this.IsMenuItemEnabled(TabbedMdiWindowContextMenuItemType.Floating);
			}
			else if (commandId == CyCommandIDs.WindowDockable)
			{
				return this.IsMenuItemEnabled(TabbedMdiWindowContextMenuItemType.Dockable);
			}
			else if (commandId == CyCommandIDs.WindowTabbedDocument)
			{
				return this.IsMenuItemEnabled(TabbedMdiWindowContextMenuItemType.TabbedDocument);
			}
			else if (commandId == CyCommandIDs.WindowAutoHide)
			{
				return this.IsMenuItemEnabled(TabbedMdiWindowContextMenuItemType.AutoHide);
			}
			else if (commandId == CyCommandIDs.WindowHide)
			{
				return true;
			}

			return false;
		}

		#endregion

        /// <summary>
        /// Closes with reason None, unlike the User reason used by Escape and Hide. Every window is
        /// closed before any is redocked.
        /// </summary>
        public static void ResetDock(IEnumerable<CyToolWindow> windowsToReset, String perspective)
		{
            // Hide all windows before you move them around!
            foreach (CyToolWindow window in windowsToReset)
			{
                window.Close(TabbedMdiWindowCloseReason.None);
            }

            // Move all the windows around
            foreach (CyToolWindow window in windowsToReset)
			{
				window.ResetDock(perspective);
			}
		}

		/// <summary>
		/// Builds a new menu on each call. The state group is always present, and at most one of
		/// its items is checked from State: Tabbed and Attached both check Dockable, and an
		/// unmatched state checks none. Close items and tab-group items are added only in the
		/// TabbedDocument state.
		/// </summary>
		public virtual CyPopupMenu CreateContextMenu()
		{
			// Fetched with GetCommand and cast, rather than through Obtain like the other
			// commands.
			CyButtonCommand closeCmd = (CyButtonCommand)Framework.GetCommand(CyCommandIDs.FileClose);
			CyButtonCommand closeAllButThisCmd = CyButtonCommand.Obtain(Framework, CyCommandIDs.WindowCloseAllButThis, "Close &All But This");
			CyButtonCommand newHorTabGroupCmd = CyButtonCommand.Obtain(Framework, CyCommandIDs.WindowNewHorizontalTabGroup, "New Hori&zontal Tab Group");
			CyButtonCommand newVertTabGroupCmd = CyButtonCommand.Obtain(Framework, CyCommandIDs.WindowNewVerticalTabGroup, "New &Vertical Tab Group");
			CyButtonCommand moveToNextTabGroupCmd = CyButtonCommand.Obtain(Framework, CyCommandIDs.WindowMoveToNextTabGroup, "Move To Ne&xt Tab Group");
			CyButtonCommand moveToPrevTabGroupCmd = CyButtonCommand.Obtain(Framework, CyCommandIDs.WindowMoveToPreviousTabGroup, "Move To P&revious Tab Group");
			CyButtonCommand floatingCmd = CyButtonCommand.Obtain(Framework, CyCommandIDs.WindowFloating, "&Floating");
			floatingCmd.Checkable = true;
			floatingCmd.CheckGroupName = m_stateCmdCheckGroup;
			floatingCmd.Checked = (this.State == ToolWindowState.Floating);
			CyButtonCommand dockableCmd = CyButtonCommand.Obtain(Framework, CyCommandIDs.WindowDockable, "Doc&kable");
			dockableCmd.Checkable = true;
			dockableCmd.CheckGroupName = m_stateCmdCheckGroup;
			dockableCmd.Checked = (this.State == ToolWindowState.Tabbed) || (this.State == ToolWindowState.Attached);
			CyButtonCommand tabbedDocCmd = CyButtonCommand.Obtain(Framework, CyCommandIDs.WindowTabbedDocument, "&Tabbed Document");
			tabbedDocCmd.Checkable = true;
			tabbedDocCmd.CheckGroupName = m_stateCmdCheckGroup;
			tabbedDocCmd.Checked = (this.State == ToolWindowState.TabbedDocument);
			CyButtonCommand autoHideCmd = CyButtonCommand.Obtain(Framework, CyCommandIDs.WindowAutoHide, "&Auto Hide");
			autoHideCmd.Checkable = true;
			autoHideCmd.CheckGroupName = m_stateCmdCheckGroup;
			autoHideCmd.Checked = (this.State == ToolWindowState.AutoHide);
			CyButtonCommand hideCmd = CyButtonCommand.Obtain(Framework, CyCommandIDs.WindowHide, "&Hide");

			// Fixed ID, so every tool window's menu is created under the same identity.
			CyPopupMenu popupMenu = new CyPopupMenu(Framework, new CyUniqueID("CyToolWindow", new Guid("4DF34784-448D-41ec-83CC-F1C9C4DC1F20"), "Default Toolwindow Window Popup Menu"));

			if (this.State == ToolWindowState.TabbedDocument)
			{
				popupMenu.CommandLinks.AddRange(new BarCommandLink []{
							                        closeCmd.CreateCommandLink(),
							                        closeAllButThisCmd.CreateCommandLink(),
							                   });
			}

			popupMenu.CommandLinks.AddRange(new BarCommandLink []{
							                        floatingCmd.CreateCommandLink(/* beginGroup */ true),
							                        dockableCmd.CreateCommandLink(),
							                        tabbedDocCmd.CreateCommandLink(),
							                        autoHideCmd.CreateCommandLink(),
							                        hideCmd.CreateCommandLink()
							                   });
			if (this.State == ToolWindowState.TabbedDocument)
			{
				popupMenu.CommandLinks.AddRange(new BarCommandLink []{
							                        newHorTabGroupCmd.CreateCommandLink(/* beginGroup */ true),								
							                        newVertTabGroupCmd.CreateCommandLink(),
							                        moveToNextTabGroupCmd.CreateCommandLink(/* beginGroup */ true),								
													moveToPrevTabGroupCmd.CreateCommandLink()
							                   });
			}

			return popupMenu;
		}

		private void FloatingClicked(Object sender, CyCommandClickedEventArgs e)
		{
			this.State = ToolWindowState.Floating;
		}

		/// <summary>
		/// A floating or attached window becomes Attached; any other state becomes Tabbed. For
		/// example, AutoHide goes to Tabbed.
		/// </summary>
		private void DockableClicked(Object sender, CyCommandClickedEventArgs e)
		{
			if ((this.State == ToolWindowState.Floating) || (this.State == ToolWindowState.Attached))
			{
				this.State = ToolWindowState.Attached;
			}
			else
			{
				this.State = ToolWindowState.Tabbed;
			}
		}

		private void TabbedDocumentClicked(Object sender, CyCommandClickedEventArgs e)
		{
			this.State = ToolWindowState.TabbedDocument;
		}

		private void WindowAutoHide(Object sender, CyCommandClickedEventArgs e)
		{
			this.State = ToolWindowState.AutoHide;
		}

		/// <summary>
		/// Closes with reason User, the same as Escape on a floating window.
		/// </summary>
		private void WindowHide(Object sender, CyCommandClickedEventArgs e)
		{
			this.Close(TabbedMdiWindowCloseReason.User);
		}
	}
}
