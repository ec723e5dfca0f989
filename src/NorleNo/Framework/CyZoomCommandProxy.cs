/*
 * Links the framework's zoom commands to one ICyZoomTarget. Combobox text, preset button text and
 * zoom in/out steps all become a percent, which is clamped to 2–2038%, applied to the target as a
 * scale and shown in the zoom combobox as a rounded percent. "Zoom to page" and "zoom to
 * selection" texts are passed on to the target, after which the displayed value is synced to the
 * scale the target reports. Command validity comes from the target, and Dispose unregisters every
 * handler this proxy added.
 */
using System;

using NorleNo.Common.Base;

namespace NorleNo.Framework
{
	public class CyZoomCommandProxy : IDisposable, ICyCommandTarget
	{
		/// <summary>
		/// Number of decimals passed to Math.Round before the percent is formatted for display.
		/// </summary>
		const int PRECISION = 2;
		/// <summary>
		/// Each zoom in multiplies the scale by 1.1, and each zoom out divides it by 1.1.
		/// </summary>
		const float ZOOM_IN_OUT_FACTOR = 1.1f;
		const float MIN_ZOOM_PERCENT = 2.0f;
		const float MAX_ZOOM_PERCENT = 2038f;

		private WellaTo m_framework;
		private ICyZoomTarget m_target;
		private bool m_zoomedToPage;

		public CyZoomCommandProxy(WellaTo framework, ICyZoomTarget target)
		{
			m_framework = framework;
			m_target = target;

			// All preset commands share one handler, which takes the zoom from the command's
			// button text.
			m_framework.RegisterCommandHandler(CyCommandIDs.ViewZoom, this, ZoomClicked);
			m_framework.RegisterCommandHandler(CyCommandIDs.ViewZoomTo, this, ZoomToClicked);
			m_framework.RegisterCommandHandler(CyCommandIDs.ViewZoomIn, this, ZoomInClicked);
			m_framework.RegisterCommandHandler(CyCommandIDs.ViewZoomOut, this, ZoomOutClicked);
			m_framework.RegisterCommandHandler(WellaTo.ViewZoomTo400, this, ViewZoomToPecentClick);
			m_framework.RegisterCommandHandler(WellaTo.ViewZoomTo200, this, ViewZoomToPecentClick);
			m_framework.RegisterCommandHandler(WellaTo.ViewZoomTo150, this, ViewZoomToPecentClick);
			m_framework.RegisterCommandHandler(WellaTo.ViewZoomTo100, this, ViewZoomToPecentClick);
			m_framework.RegisterCommandHandler(WellaTo.ViewZoomTo75, this, ViewZoomToPecentClick);
			m_framework.RegisterCommandHandler(WellaTo.ViewZoomTo50, this, ViewZoomToPecentClick);
			m_framework.RegisterCommandHandler(WellaTo.ViewZoomToPage, this, ViewZoomToPecentClick);
			m_framework.RegisterCommandHandler(WellaTo.ViewZoomToSelection, this, ViewZoomToPecentClick);
		}

		#region IDisposable interface

		// the bulk of the clean-up code is implemented in Dispose(bool)
		protected virtual void Dispose(bool wasUser)
		{
			// Unregisters only on an explicit Dispose, because in the finalizer the framework
			// object may already be finalized.
			if (wasUser)
			{
				m_framework.UnregisterAllCommandHandlers(this);
			}
		}

		// DO NOT CHANGE this code.  Put cleanup code in Dispose(bool wasUser) above.
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		// This destructor will run only if the Dispose method
		// does not get called.
		// It gives your base class the opportunity to finalize.
		// DO NOT provide destructors in types derived from this class.
		~CyZoomCommandProxy()
		{
			Dispose(false);
		}      
		#endregion  //IDisposable interface

		#region Public Methods

		public float ZoomInOutFactor
		{
			get { return ZOOM_IN_OUT_FACTOR; }
		}

		public float MinZoomScale
		{
			// Scales are percent divided by 100, so the limits are 0.02 and 20.38.
			get { return MIN_ZOOM_PERCENT / 100f; }
		}

		public float MaxZoomScale
		{
			get { return MAX_ZOOM_PERCENT / 100f; }
		}

		public float MinZoomPercent
		{
			get { return MIN_ZOOM_PERCENT; }
		}
		public float MaxZoomPercent
		{
			get { return MAX_ZOOM_PERCENT; }
		}

        public static string ZoomToPageText
        {
            get { return Resource1.ZoomToPageText; }
        }
        public static string ZoomToSelectionText
        {
            get { return Resource1.ZoomToSelectionText; }
        }

		/// <summary>
		/// Setting true makes the target fit the page and then shows the scale it reports. Setting
		/// false only clears the flag and leaves the zoom unchanged.
		/// </summary>
		public bool ZoomedToPage
		{
			get
			{
				return m_zoomedToPage;
			}
			set
			{
				m_zoomedToPage = value;
				if (value == true)
				{
					m_target.ZoomToPage();
					float zoomScale = m_target.ZoomScale;
					SetDisplayedZoom(zoomScale);
				}
			}
		}

		/// <summary>
		/// Formats scale × 100 as a whole percent, so 0.753 shows as "75%". The combobox selection
		/// moves only when that exact text is one of its items; otherwise only the text changes.
		/// </summary>
		public void SetDisplayedZoom(float zoomScale)
		{
			CyComboBoxCommand command = (CyComboBoxCommand)m_framework.GetCommand(CyCommandIDs.ViewZoom);
			command.ControlValue = GetDisplayZoomFromPercent(zoomScale * 100f);
			int newIndex = command.Items.IndexOf(command.ControlValue);
			if (newIndex != -1)
			{
				command.SelectedIndex = newIndex;
			}
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Registered for ViewZoomTo but does nothing.
		/// </summary>
		private void ZoomToClicked(object sender, CyCommandClickedEventArgs e)
		{
		}

		/// <summary>
		/// Takes whatever text the zoom combobox currently holds, typed or selected.
		/// </summary>
		private void ZoomClicked(object sender, CyCommandClickedEventArgs e)
		{
			CyComboBoxCommand command = (CyComboBoxCommand)m_framework.GetCommand(CyCommandIDs.ViewZoom);
			string zoomText = command.ControlValue;
			SetZoom(zoomText);
		}

		private void ViewZoomToPecentClick(object sender, CyCommandClickedEventArgs e)
		{
			// Button text such as "&150%" is parsed by SetZoom, which strips the ampersand and the
			// percent sign.
			CyButtonCommand command = (CyButtonCommand)m_framework.GetCommand(e.CommandID);
			string zoomText = command.Text;
			SetZoom(zoomText);
		}

		private void ZoomInClicked(object sender, CyCommandClickedEventArgs e)
		{
			// Starting from scale 1.0, zoom in gives 1.1 (110%); zoom out from 1.0 gives about
			// 0.909 (91%).
			float zoomScale = m_target.ZoomScale;
			zoomScale *= ZOOM_IN_OUT_FACTOR;
			SetZoom(zoomScale * 100f);
		}

		private void ZoomOutClicked(object sender, CyCommandClickedEventArgs e)
		{
			float zoomScale = m_target.ZoomScale;
			zoomScale /= ZOOM_IN_OUT_FACTOR;
			SetZoom(zoomScale * 100f);
		}

		/// <summary>
		/// Keeps the text before the first '%', trimmed and without '&amp;', then tries in order: a
		/// number, the page text, and the selection text if the target allows it. Any other text
		/// leaves the zoom unchanged and resets the display to the current scale.
		/// </summary>
		private void SetZoom(string zoomAsString)
		{
			string[] param = zoomAsString.Split(new char[] { '%' });
			string percent = param[0].Trim();
			percent = percent.Replace("&", string.Empty);
			float percentInFloat;
			if (CyBasic.TryParseResonableFloat(percent, out percentInFloat))
			{
				SetZoom(percentInFloat);
			}
			else if (percent.ToString() == ZoomToPageText)
			{
				ZoomedToPage = true;
			}
            else if (percent.ToString() == ZoomToSelectionText && m_target.IsZoomCommandValid(WellaTo.ViewZoomToSelection))
            {
                ZoomedToPage = false;
                m_target.ZoomToSelection();
                float zoomScale = m_target.ZoomScale;
                SetDisplayedZoom(zoomScale);
            }
			else
			{
				float zoomScale = m_target.ZoomScale;
				SetDisplayedZoom(zoomScale);
			}
		}

		private void SetZoom(float zoomPercent)
		{
			// Clears the page flag, which does not rezoom. Clamping makes 3000 become 2038 (scale
			// 20.38) and 1 become 2 (0.02). The display is updated before the target's scale is
			// set.
			ZoomedToPage = false;
			if (zoomPercent < MIN_ZOOM_PERCENT)
				zoomPercent = MIN_ZOOM_PERCENT;
			if (zoomPercent > MAX_ZOOM_PERCENT)
				zoomPercent = MAX_ZOOM_PERCENT;
			float zoomScale = zoomPercent / 100f;
			SetDisplayedZoom(zoomScale);
			m_target.ZoomScale = zoomScale;
		}

		private string GetDisplayZoomFromPercent(float zoomPercent)
		{
			// Rounds to PRECISION decimals, then formats with no decimals, so 75.3 becomes "75%".
			return (string.Format("{0:0}", Math.Round(zoomPercent, PRECISION)) + "%");
		}		

		#endregion

        #region ICyCommandTarget Members

        void ICyCommandTarget.Execute(EventHandler<CyCommandClickedEventArgs> handler, object sender, CyCommandClickedEventArgs e)
        {
            // Runs the handler at once, on the calling thread.
            handler(sender, e);
        }

        bool ICyCommandTarget.IsValid(CyCommandID commandId)
        {
            // The target decides whether each zoom command is enabled. CheckCommandValid in the
            // automation host uses this same check.
            return m_target.IsZoomCommandValid(commandId);
        }

        #endregion
    }
}
