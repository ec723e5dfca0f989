/*
 * Status bar with three panel areas: a message area at the front that shows the panels of one
 * registered section at a time, a context-sensitive area in the middle, and a permanent area at
 * the end. Registering or raising Updated on a section brings that section into the message area
 * and hides the one shown before. Unregistering the shown section falls back to the last section
 * still in the list. The context area is always inserted before the permanent panels, using the
 * count of permanent panels to find the boundary. Calls from other threads go through Invoke or
 * BeginInvoke, and a custom renderer draws progress panels with visual styles when they are
 * supported and by hand when they are not.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using ActiproSoftware.Drawing;
using ActiproSoftware.UIStudio.Bar;
using NorleNo.Common.Base;

using StatusBar = ActiproSoftware.UIStudio.Bar.StatusBar;
using StatusBarPanel = ActiproSoftware.UIStudio.Bar.StatusBarPanel;

namespace NorleNo.Framework
{
    public class CyStatusBar : StatusBar
    {
        #region Members

        /// <summary>
        /// The section whose panels are in the message area now, or null when none is shown.
        /// </summary>
        private ICyStatusBarSection m_currentDispSection;
        private List<ICyStatusBarSection> m_sections;
        /// <summary>
        /// Stays null until the first call to ShowInContextSensitiveArea.
        /// </summary>
        private List<StatusBarPanel> m_contestSensitivePanels;
        /// <summary>
        /// Number of panels at the end of Panels that belong to the permanent area; context panels
        /// are inserted just before them.
        /// </summary>
        private int m_numPermanent;

        #endregion

        public CyStatusBar()
        {
            this.Renderer = new CyVisualStudio2005StatusBarRenderer();
            m_sections = new List<ICyStatusBarSection>();
            m_currentDispSection = null;
            m_numPermanent = 0;
        }

        #region methods

        public void RegisterStatusBarSection(ICyStatusBarSection section)
        {
            // Queued on the UI thread through the app's BeginInvoke, so it returns before the
            // section is added.
            _RegisterStatusBarSection(section);
        }

        private delegate void StatusBarSection(ICyStatusBarSection section);
        private void _RegisterStatusBarSection(ICyStatusBarSection section)
        {
            CyApp app = CyApp.GetCurrentApp();

            if (app.InvokeRequired)
            {
                app.BeginInvoke(new StatusBarSection(_RegisterStatusBarSection), new object[] { section });
                return;
            }

            m_sections.Add(section);
            // After this, any Updated event from the section brings it back to the message area.
            section.Updated +=new EventHandler(panel_Updated);

            // add the right away here because when the panel is updated it will do the same thing
            ShowInMsgArea(section);
        }

        public void UnregisterStatusBarSection(ICyStatusBarSection section)
        {
            _UnregisterStatusBarSection(section);
        }

        private void _UnregisterStatusBarSection(ICyStatusBarSection section)
        {
            CyApp app = CyApp.GetCurrentApp();

            if (app.InvokeRequired)
            {
                app.BeginInvoke(new StatusBarSection(_UnregisterStatusBarSection), new object[] { section });
                return;
            }

            section.Updated -= panel_Updated;
            
            m_sections.Remove(section);

            // A section that was not shown has no panels on the bar, so only the shown one needs a
            // replacement: the most recently registered section still in the list.
            if (Object.ReferenceEquals(section, m_currentDispSection))
            {
                // now show the next one on the list
                if (m_sections.Count > 0)
                {
                    ShowInMsgArea(m_sections[m_sections.Count - 1]);
                }
                else
                {
                    // no more sections
                    ShowInMsgArea(null);
                }
            }
        }

        private void panel_Updated(object sender, EventArgs e)
        {
            if(InvokeRequired)
            {
                // Uses the bar's synchronous Invoke, so the thread that raised Updated waits until
                // the section is shown.
                Invoke(new EventHandler(panel_Updated), new object[] { sender, e });
                return;
            }

            ShowInMsgArea((ICyStatusBarSection)sender);
        }

        /// <summary>
        /// Also runs when the section is already shown; its panels are then removed and inserted
        /// again, and Hidden is called before Displayed.
        /// </summary>
        private void ShowInMsgArea(ICyStatusBarSection section)
        {
            // remove the current section
            if (m_currentDispSection != null)
            {
                // remove only those that are on the panel, don't remove context menu ones
                foreach (StatusBarPanel panel in m_currentDispSection.Panels)
                {
                    // Only panels that are on the bar are removed; a section's other panels, such
                    // as context menu ones, stay where they are.
                    if (Panels.Contains(panel))
                    {
                        Panels.Remove(panel);
                    }
                }

                m_currentDispSection.Hidden();
                m_currentDispSection = null;
            }

            if (section != null)
            {
                // add in reverse order
                foreach (StatusBarPanel panel in section.Panels)
                {
                    // Each panel goes to index 0, so a section with panels A, B, C shows them at
                    // the front as C, B, A.
                    Panels.Insert(0, panel);
                }

                m_currentDispSection = section;

                section.Displayed();
            }

            Update();
        }

        private delegate void ConextSensitivePanles(IEnumerable<StatusBarPanel> panels); 
        /// <summary>
        /// Replaces the whole context area; null only removes the current panels.
        /// </summary>
        public void ShowInContextSensitiveArea(IEnumerable<StatusBarPanel> panels)
        {
            if (InvokeRequired)
            {
                object[] args = new object[] { panels };
                Invoke(new ConextSensitivePanles(ShowInContextSensitiveArea), args);
                return;
            }

            if (m_contestSensitivePanels != null)
            {
                foreach (StatusBarPanel pan in m_contestSensitivePanels)
                {
                    Panels.Remove(pan);
                }

                m_contestSensitivePanels.Clear();
            }

            if (panels != null)
            {
                foreach (StatusBarPanel pan in panels)
                {
                    // The index is recomputed for each panel, so the given order is kept: with [m,
                    // p1, p2] and two permanent panels, X goes to 1 and Y to 2, giving [m, X, Y,
                    // p1, p2].
                    int idx = Panels.Count - m_numPermanent;
                    Panels.Insert(idx, pan);
                }

                m_contestSensitivePanels = new List<StatusBarPanel>(panels);
            }

            Update();
        }

        private delegate void AddStatusBarPanel(StatusBarPanel panel);
        /// <summary>
        /// Appends at the very end and raises the permanent count, which moves the boundary for
        /// later context panels; null is ignored.
        /// </summary>
        public void ShowInPermanentArea(StatusBarPanel panel)
        {
            if (InvokeRequired)
            {
                object[] args = new object[] { panel };
                Invoke(new AddStatusBarPanel(ShowInPermanentArea), args);
                return;
            }

            if (panel != null)
            {
                Panels.Add(panel);
                m_numPermanent++;
                Update();
            }
        }

        #endregion
    }

    /// <summary>
    /// Status bar renderer that changes only how progress bar panels are drawn.
    /// </summary>
    public class CyVisualStudio2005StatusBarRenderer : VisualStudio2005StatusBarRenderer
    {
        public CyVisualStudio2005StatusBarRenderer()
        {

        }

        #region copied from vs 2005 status bar renderer
        public override void DrawStatusBarProgressBarPanel(PaintEventArgs e, Rectangle bounds, StatusBarProgressBarPanel panel)
        {
            using (StringFormat centerFormat = new StringFormat())
            {
                centerFormat.Alignment = StringAlignment.Center;
                centerFormat.LineAlignment = StringAlignment.Center;

                var progressBounds = GetProgressedBounds(panel, bounds);

                // With visual styles the system draws the track and chunks and the text goes on
                // top in one color.
                if(ProgressBarRenderer.IsSupported)
                {
                    ProgressBarRenderer.DrawHorizontalBar(e.Graphics, bounds);
                    ProgressBarRenderer.DrawHorizontalChunks(e.Graphics, progressBounds);

                    if (!String.IsNullOrEmpty(panel.Text))
                        e.Graphics.DrawString(panel.Text, this.StatusBarPanelDefaultFont, SystemBrushes.WindowText, bounds, centerFormat);
                }
                else
                {
                    // Fill background
                    e.Graphics.FillRectangle(SystemBrushes.Control, bounds);
                    // Draw border
                    if (panel.Border != null) panel.Border.Draw(e.Graphics, bounds);

                    if (!String.IsNullOrEmpty(panel.Text))
                        e.Graphics.DrawString(panel.Text, this.StatusBarPanelDefaultFont, SystemBrushes.ControlText, bounds, centerFormat);

                    // Fill filled region
                    e.Graphics.FillRectangle(SystemBrushes.Highlight, progressBounds);
                    // The text is drawn again clipped to the filled part in HighlightText, so it
                    // stays readable over the fill; the old clip is put back after.
                    if (!String.IsNullOrEmpty(panel.Text))
                    {
                        // Draw highlighted text
                        using (Region oldClip = e.Graphics.Clip)
                        {
                            e.Graphics.SetClip(progressBounds);
                            e.Graphics.DrawString(panel.Text, this.StatusBarPanelDefaultFont, SystemBrushes.HighlightText, bounds, centerFormat);
                            e.Graphics.Clip = oldClip;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Works on a copy of bounds shrunk by 2 pixels on each side; with minimum 0, maximum 100,
        /// value 25 and 100 usable pixels, a normal bar fills 25.
        /// </summary>
        private static Rectangle GetProgressedBounds(StatusBarProgressBarPanel panel, Rectangle bounds)
        {
            var localBounds = bounds;
            localBounds.Inflate(-2, -2);

            float fillPercent = (panel.Value - panel.Minimum) / (float)(panel.Maximum - panel.Minimum);

            var progressBounds = localBounds;

            if (panel.Style == StatusBarProgressBarPanelStyle.Marquee)
            {
                // Build nested scanning rectangle, shift horizontal left then clip to display bounds
                progressBounds = new Rectangle(localBounds.Left + (int)(fillPercent * localBounds.Width), localBounds.Top, (int)(0.4f * localBounds.Width), localBounds.Height);
                // Nest again to go from left edge
                progressBounds.X -= progressBounds.Width / 2;
                progressBounds = Rectangle.Intersect(progressBounds, localBounds);
            }
            else
            {
                progressBounds.Width = (int)(fillPercent * localBounds.Width);
            }
            return progressBounds;
        }
        #endregion
    }
}
