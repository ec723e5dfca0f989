/*
 * A margin indicator for one stack frame's source line. It draws no glyph and supplies foreground
 * and background colors taken from user indicator settings. It registers itself with the document
 * manager on construction and stays registered until RemoveIndicator is called. A settings-saving
 * handler keeps its colors current while it lives.
 */
using System;
using System.Drawing;
using NorleNo.Common.Base;
using NorleNo.Framework;
using System.IO;

namespace NorleNo.Common.Debugger
{
    public class CyStackElementIndicator : CyMarginIndicator, NorleNo.Framework.DocumentManager.ICySpanIndicator
    {       
        private CyDocumentManager m_docMgr;

        public CyStackElementIndicator(CyDocumentManager mgr, string fullName, int lineNumber)
            : base(lineNumber)
        {
            m_docMgr = mgr;
            // The full path is split into file name and directory, stored as the indicator's
            // persistent name and anchor.
            this.PersistentName = Path.GetFileName(fullName);
            this.CanonicalAnchor = Path.GetDirectoryName(fullName);
            CyApp.AquireSettings<Properties.CyIndicatorSettings>().SettingsSaving += new System.Configuration.SettingsSavingEventHandler(Default_SettingsSaving);
            // Called once by hand so the colors are loaded before the indicator is added, without
            // waiting for a save event.
            Default_SettingsSaving(this, new System.ComponentModel.CancelEventArgs());

            m_docMgr.AddIndicator(null, this);
        }

        public void RemoveIndicator()
        {
            m_docMgr.RemoveIndicator(this);
            // Unsubscribing with a new delegate works because delegates compare equal by target
            // and method.
            CyApp.AquireSettings<Properties.CyIndicatorSettings>().SettingsSaving -= new System.Configuration.SettingsSavingEventHandler(Default_SettingsSaving);
        }

        Color m_back_color;
        Color m_front_color;
        protected void Default_SettingsSaving(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Properties.CyIndicatorSettings settings = CyApp.AquireSettings<Properties.CyIndicatorSettings>();
            m_back_color = settings.StackElement.Background;
            m_front_color = settings.StackElement.Foreground;
        }

        #region ICyMarginIndicator Members

        /// <summary>
        /// Sits just below the top of the precedence range; how ties and ordering are resolved lies
        /// with the indicator host.
        /// </summary>
        public override int Precedence
        {
            get { return int.MaxValue - 2; }
        }

        /// <summary>
        /// No glyph, so GetDisplayImage returns null and only the span colors are shown.
        /// </summary>
        public override bool HasGlyph
        {
            get { return false; }
        }

        #endregion

        #region ICySpanIndicator Members

        public NorleNo.Framework.DocumentManager.CySpanIndicatorType Type
        {
            get { return NorleNo.Framework.DocumentManager.CySpanIndicatorType.StackElement; }
        }

        public Color ForeGround
        {
            get { return m_front_color; }
        }

        public Color BackGround
        {
            get { return m_back_color; }
        }
        #endregion

        #region ICyMarginIndicator Members

        public override Image GetDisplayImage()
        {
            return null;
        }

        #endregion
    }

    
    
}
