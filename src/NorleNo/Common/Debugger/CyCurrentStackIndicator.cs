/*
 * Keeps one margin indicator that marks the current stack line across all documents, held in a
 * static field and moved or replaced through SetCurrentLine. Each indicator takes its colors from
 * the indicator settings and rereads them whenever those settings are saved. It therefore
 * subscribes when created and must be unsubscribed before it is dropped, or the settings event
 * keeps it alive and keeps calling it. GoToIndicator navigates the document manager to the current
 * marker.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Framework;
using NorleNo.Framework.DocumentManager;
using NorleNo.Common.Debugger.Properties;
using NorleNo.Common.Debugger;


namespace NorleNo.Common.Debugger
{
    [System.Diagnostics.DebuggerDisplay("*CanonicalDocName={CanonicalDocName}, *LineNumber={LineNumber}")]
    public class CyCurrentStackIndicator : CyMarginIndicator, ICySpanIndicator
    {
        private Color m_back_color;
        private Color m_front_color;

        private static CyCurrentStackIndicator CurrentStackIndicator = null;
        /// <summary>
        /// Shared by all instances; each construction adds the current-stack image strip to it.
        /// </summary>
        private static ImageList m_images = new ImageList();

        private CyCurrentStackIndicator(string fullname, 
                                        int lineNumber)
            : base (lineNumber)
        {
            // The full path is split into the file name and its directory.
            PersistentName =  System.IO.Path.GetFileName(fullname);
            CanonicalAnchor = System.IO.Path.GetDirectoryName(fullname);
           

            m_images.Images.AddStrip(GarneZaImage.CurrentStack.ImageList);

            CyApp.AquireSettings<CyIndicatorSettings>().SettingsSaving += Default_SettingsSaving;
            // Calling the handler once loads the colors now, instead of waiting for the first
            // settings save.
            Default_SettingsSaving(this, new CancelEventArgs());
            
        }

        protected void Default_SettingsSaving(object sender, CancelEventArgs e)
        {
            CyIndicatorSettings defaultSettings = CyApp.AquireSettings<CyIndicatorSettings>();
            m_back_color = defaultSettings.CurrentStack.Background;
            m_front_color = defaultSettings.CurrentStack.Foreground;
        }

        #region ICySpanIndicator Members

        public CySpanIndicatorType Type
        {
            get 
            { 
                return CySpanIndicatorType.CurrentStack; 
            }
        }

        public Color ForeGround
        {
            get
            {
                return m_front_color;
            }
        }

        public Color BackGround
        {
            get
            {
                return m_back_color;
            }
        }

        #endregion
        
        public static void SetCurrentLine(CyDocumentManager mgr, string canonical_name, int lineno)
        {
            // An empty name clears the marker: it is removed from the manager, unsubscribed and
            // forgotten.
            if (canonical_name == string.Empty)
            {
                if (CurrentStackIndicator != null)
                    mgr.RemoveIndicator(CurrentStackIndicator);
                Unsubscribe(CurrentStackIndicator);
                CurrentStackIndicator = null;
            }
            else
            {
                // In the same document the existing marker is only moved to the new line. Any
                // other document gets a fresh indicator after the old one is removed and
                // unsubscribed.
                if (CurrentStackIndicator != null &&
                    CurrentStackIndicator.CanonicalDocName == canonical_name)
                {
                    mgr.MoveIndicator(CurrentStackIndicator, lineno);
                }
                else
                {
                    mgr.RemoveIndicator(CurrentStackIndicator);
                    Unsubscribe(CurrentStackIndicator);
                    CurrentStackIndicator = new CyCurrentStackIndicator(canonical_name, lineno);
                    mgr.AddIndicator(null, CurrentStackIndicator);
                }
            }
        }

        private static void Unsubscribe(CyCurrentStackIndicator indicator)
        {
            if (indicator != null)
                CyApp.AquireSettings<CyIndicatorSettings>().SettingsSaving -= indicator.Default_SettingsSaving;
        }

        public static void GoToIndicator(CyDocumentManager mgr)
        {
            if (CurrentStackIndicator != null)
            {
                mgr.GotoIndicator(CurrentStackIndicator);
            }
        }

        public override int Precedence
        {
            get { return Int32.MaxValue - 1; }
        }

        public override Image GetDisplayImage()
        {
            return m_images.Images[GarneZaImage.CurrentStack.Index];
        }
    }
}
