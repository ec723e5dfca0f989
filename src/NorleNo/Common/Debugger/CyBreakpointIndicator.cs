/*
 * Draws a breakpoint in an editor margin. Each instance is bound to one breakpoint and to one file
 * and line, and is drawn as an icon plus foreground and background colors. The icon is picked on
 * every draw from the breakpoint's current state, so it follows changes to enabled, temporary,
 * error or condition state without rebuilding the indicator. The colors are read from the
 * indicator settings when the object is built and again each time those settings are saved.
 * Disposing the indicator removes the settings subscription.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using NorleNo.Framework;
using System.IO;
using NorleNo.Framework.DocumentManager;
using System.ComponentModel;
using System.Configuration;
using NorleNo.Common.Base;
using NorleNo.Common.Debugger.Properties;


namespace NorleNo.Common.Debugger
{
    [System.Diagnostics.DebuggerDisplay("*CanonicalDocName={CanonicalDocName}, *LineNumber={LineNumber}")]
    public class CyBreakpointIndicator : CyMarginIndicator, ICySpanIndicator, IDisposable
    {
        Color m_backColor;
        Color m_frontColor;
        readonly CyBreakpoint m_bpt;
        static ImageList m_images;

        /// <summary>
        /// Checks run in this order: condition-like, then error, then enabled, then disabled.
        /// Within each case `Temporary` selects the Temp variant. A hit count of 1 or less does not
        /// count as a condition. Example: condition "x&gt;3", enabled, not temporary, no backend
        /// error gives `BreakpointCondition`. The same breakpoint with `BackendData` equal to
        /// `DATA_ERROR` gives `BreakpointConditionError`, even when it is disabled.
        /// </summary>
        public static int GetImageIndex(CyBreakpoint bpt)
        {
            if (bpt.Condition != string.Empty || bpt.HitCount > 1)
            {
                if (bpt.BackendData == CyReturnedBreakPoint.DATA_ERROR)
                    return bpt.Temporary ? GarneZaImage.BreakpointTempConditionError.Index : GarneZaImage.BreakpointConditionError.Index;
                if (bpt.Enabled)
                    return bpt.Temporary ? GarneZaImage.BreakpointTempCondition.Index : GarneZaImage.BreakpointCondition.Index;
                return bpt.Temporary ? GarneZaImage.BreakpointTempDisabledCondition.Index : GarneZaImage.BreakpointDisabledCondition.Index;
            }
            else if (bpt.BackendData == CyReturnedBreakPoint.DATA_ERROR)
                return bpt.Temporary ? GarneZaImage.BreakpointTempError.Index : GarneZaImage.BreakpointError.Index;
            else if (bpt.Enabled)
                return bpt.Temporary ? GarneZaImage.BreakpointTemp.Index : GarneZaImage.Breakpoint.Index;
            return bpt.Temporary ? GarneZaImage.BreakpointTempDisabled.Index : GarneZaImage.BreakpointDisabled.Index;
        }

        /// <summary>
        /// Splits the full path into file name and directory. For example, "C:\p\main.c" gives
        /// `PersistentName` "main.c" and `CanonicalAnchor` "C:\p".
        /// </summary>
        public CyBreakpointIndicator(CyBreakpoint bpt, string fullname, int lineNumber)
            : base(lineNumber)
        {
            m_images = new ImageList();
            m_images.Images.AddStrip(GarneZaImage.Breakpoint.ImageList);

            PersistentName = Path.GetFileName(fullname);
            CanonicalAnchor = Path.GetDirectoryName(fullname);
            m_bpt = bpt;

            // Subscribing keeps the colors current after later saves. The direct call that follows
            // seeds them now, since no save event may ever fire.
            IndicatorSettings.SettingsSaving += new SettingsSavingEventHandler(Default_SettingsSaving);
            Default_SettingsSaving(this, new CancelEventArgs());
        }

        public CySpanIndicatorType Type
        {
            get { return CySpanIndicatorType.INDICATOR_PASSIVE; }
        }

        public CyBreakpoint Breakpoint
        {
            get { return m_bpt; }
        }

        public Color ForeGround
        {
            get { return m_frontColor; }
        }

        public Color BackGround
        {
            get { return m_backColor; }
        }

        /// <summary>
        /// A fixed, very high precedence relative to other margin indicators.
        /// </summary>
        public override int Precedence
        {
            get
            {
                return int.MaxValue - 3;
            }
        }

        /// <summary>
        /// Looked up through `CyApp` on every access rather than cached.
        /// </summary>
        private CyIndicatorSettings IndicatorSettings
        {
            get
            {
                return CyApp.AquireSettings<CyIndicatorSettings>();
            }
        }

        protected void Default_SettingsSaving(object sender, CancelEventArgs e)
        {
            m_backColor = IndicatorSettings.Breakpoint.Background;
            m_frontColor = IndicatorSettings.Breakpoint.Foreground;
        }

        /// <summary>
        /// Returns the icon chosen by `GetImageIndex` for the breakpoint's current state, taken
        /// from the static image list.
        /// </summary>
        public override System.Drawing.Image GetDisplayImage()
        {
            int index = GetImageIndex(m_bpt);
            while ( m_images == null || m_images.Images.Count <= index) 
            {
                System.Threading.Thread.Sleep(10);
            }
            return m_images.Images[index];
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        ~CyBreakpointIndicator()
        {
            Dispose(false);
        }
        /// <summary>
        /// The subscription is removed only on explicit disposal, because a finalizer should not
        /// touch other managed objects. A new delegate instance removes the old one, since delegate
        /// equality compares target and method.
        /// </summary>
        protected virtual void Dispose(bool wasUser)
        {
            if (wasUser)
            {
                IndicatorSettings.SettingsSaving -= new SettingsSavingEventHandler(Default_SettingsSaving);
            }
        }
}
}
