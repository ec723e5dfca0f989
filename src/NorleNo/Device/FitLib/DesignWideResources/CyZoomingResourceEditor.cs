/*
 * Adds zoom handling to a resource editor, with subclasses supplying the actual scale and page-fit
 * through _zoomScale and _zoomToPage. A flag records whether the editor is in zoom-to-page mode.
 * Setting ZoomScale clears the flag, and ZoomToPage sets it. On Shown, and on ParentEnter for the
 * selected editor, it refits the page when the flag is set and then sends the scale to the zoom
 * proxy's display.
 */
using ActiproSoftware.UIStudio.Bar;
using NorleNo.Framework;
using NorleNo.Common.Db.DeviceDb.Catalog;

namespace NorleNo.Device.FitLib.DesignWideResources
{
	public abstract class CyZoomingResourceEditor<T> : CyResourceEditor<T>, ICyZoomTarget
        where T : class,ICyResourceModel
	{
		private WellaTo m_framework = null;
		private CyZoomCommandProxy m_zoomProxy = null;
		/// <summary>
		/// Starts true, so the first showing fits the page.
		/// </summary>
		private bool m_zoomToPageMode = true;

        /// <summary>
        /// When true, Shown and ParentEnter neither refit nor update the zoom display.
        /// </summary>
        protected bool IgnoreZoomUpdates { get; set; }
        protected WellaTo Framework { get { return m_framework; } }
        protected bool ZoomToPageMode { get { return m_zoomToPageMode; } }

        /// <summary>
        /// Read from the proxy, which exists from construction until disposal.
        /// </summary>
        protected float MinZoomPercent { get { return m_zoomProxy.MinZoomPercent; } }
        protected float MaxZoomPercent { get { return m_zoomProxy.MaxZoomPercent; } }

        protected abstract void _zoomToPage();
        protected abstract float _zoomScale { get; set; }

        protected CyZoomingResourceEditor(ICyResourceEditorMgr dwrMgr, CyResourceType type, WellaTo framework) : base(dwrMgr, type)
		{
			m_framework = framework;
			m_zoomProxy = new CyZoomCommandProxy(framework, this);
			IgnoreZoomUpdates = false;
		}

		protected override void Dispose(bool wasUser)
		{
			if (wasUser)
			{
				m_zoomProxy.Dispose();
			}
			base.Dispose(wasUser);
		}

		public override void Shown()
		{
			if (!IgnoreZoomUpdates)
			{
				if (m_zoomToPageMode)
				{
					// The refit runs before the display update, so the display shows the fitted
					// scale.
					ZoomToPage();
				}
				UpdateZoomDisplay();
			}

			base.Shown();
		}

		public override void ParentEnter()
		{
			// Only the selected editor reacts when its parent gains focus.
			if (IsSelectedEditor() && !IgnoreZoomUpdates)
			{
				if (m_zoomToPageMode)
				{
					ZoomToPage();
				}
				UpdateZoomDisplay();
			}

			base.ParentEnter();
		}

		protected void UpdateZoomDisplay()
		{
			m_zoomProxy.SetDisplayedZoom(ZoomScale);
		}

		#region ICyZoomTarget Members
		public virtual void ZoomToSelection()
		{
		}

		public float ZoomScale
		{
			get 
			{
				return _zoomScale;
			}
			set 
			{
				// Any explicit scale leaves page mode, so later Shown or ParentEnter calls keep
				// this scale instead of refitting.
				m_zoomToPageMode = false;
				_zoomScale = value;
			}
		}

		public void ZoomToPage()
		{
			// The flag is set before the subclass fits the page, so a fit that sets ZoomScale
			// clears page mode again.
			m_zoomToPageMode = true;
			_zoomToPage();
		}

		public virtual bool IsZoomCommandValid(CyCommandID id)
		{
			// Zoom-to-selection is always rejected here, and by default ZoomToSelection does
			// nothing.
			if (id == WellaTo.ViewZoomToSelection)
			{
				return false;
			}
			// Only the editor shown (not one behind another document) takes the zoom commands.
			return IsFocusedEditor();
		}
		#endregion
	}
}
