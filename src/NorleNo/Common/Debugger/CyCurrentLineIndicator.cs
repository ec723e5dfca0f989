/*
 * Marks the executing source line in the editor margin. A single static indicator is replaced or
 * moved by SetCurrentLine, and the document manager draws it in the span colors from the indicator
 * settings. Each instance subscribes to settings saves to refresh its colors. DetachSettings drops
 * that subscription when SetCurrentLine removes the instance, so a replaced indicator is not
 * updated again.
 */
using System;
using System.Drawing;

using System.Windows.Forms;
using System.IO;
using NorleNo.Common.Base;
using NorleNo.Common.Debugger.Properties;
using NorleNo.Framework;

using NorleNo.Framework.DocumentManager;


namespace NorleNo.Common.Debugger
{
    [System.Diagnostics.DebuggerDisplay("*CanonicalDocName={CanonicalDocName}, *LineNumber={LineNumber}")]
    public class CyCurrentLineIndicator : CyMarginIndicator, NorleNo.Framework.DocumentManager.ICySpanIndicator
    {
        /// <summary>
        /// The one indicator currently shown, or null when no line is marked.
        /// </summary>
        private static CyCurrentLineIndicator CurrentLineIndicator = null;

        /// <summary>
        /// Static and shared by all instances; each constructor appends the current-line strip
        /// again, and GetDisplayImage reads by CurrentLine.Index, which points into the first strip
        /// added.
        /// </summary>
        private static ImageList m_images = new ImageList();

        Color m_back_color;
        Color m_front_color;

        /// <summary>
        /// Splits the full path into a file name and its directory, used as the persistent name and
        /// the anchor.
        /// </summary>
        CyCurrentLineIndicator(
            string fullname,
			int lineNumber) : base(lineNumber)
		{
            PersistentName = Path.GetFileName(fullname);
            CanonicalAnchor = Path.GetDirectoryName(fullname);

            m_images.Images.AddStrip(GarneZaImage.CurrentLine.ImageList);

            // This subscription is removed when the indicator is replaced or cleared.
            CyApp.AquireSettings<CyIndicatorSettings>().SettingsSaving += new System.Configuration.SettingsSavingEventHandler(Default_SettingsSaving);
            // Called once directly so the colors are loaded before the first save event.
            Default_SettingsSaving(this, new System.ComponentModel.CancelEventArgs());
        }

        protected void Default_SettingsSaving(object sender, System.ComponentModel.CancelEventArgs e)
        {
            CyIndicatorSettings settings = CyApp.AquireSettings<CyIndicatorSettings>();
            m_back_color = settings.CurrentLine.Background;
            m_front_color = settings.CurrentLine.Foreground;
        }

        private static void DetachSettings(CyCurrentLineIndicator indicator)
        {
            if (indicator != null)
            {
                CyApp.AquireSettings<CyIndicatorSettings>().SettingsSaving -= new System.Configuration.SettingsSavingEventHandler(indicator.Default_SettingsSaving);
            }
        }

        #region ICySpanIndicator Members

        public NorleNo.Framework.DocumentManager.CySpanIndicatorType Type
        {
            get
            {
                return NorleNo.Framework.DocumentManager.CySpanIndicatorType.Execution;
            }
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

        //############################################################################
        //### Static methods for indicator
        //############################################################################
        public static void SetCurrentLine(
            CyDocumentManager mgr,
            string canonical_name,
            int lineno)
        {
            // An empty name clears the marker and its settings subscription, and the static is
            // reset to null.
            if( canonical_name == string.Empty )
            {
                if( CurrentLineIndicator != null )
                {
                    DetachSettings(CurrentLineIndicator);
                    mgr.RemoveIndicator(CurrentLineIndicator);
                }

                CurrentLineIndicator = null;

                return;
            }
 
            // Within the same document the existing indicator is only moved to the new line.
            if( CurrentLineIndicator != null &&
                CurrentLineIndicator.CanonicalDocName == canonical_name )
            {
                mgr.MoveIndicator(CurrentLineIndicator, lineno);
            }
            else
            {
                // A different document gets a new indicator; the old one is detached from settings
                // and removed first.
                DetachSettings(CurrentLineIndicator);
                mgr.RemoveIndicator(CurrentLineIndicator);
                CurrentLineIndicator = new CyCurrentLineIndicator(canonical_name, lineno);
                mgr.AddIndicator(null, CurrentLineIndicator);
            }
        }

        /// <summary>
        /// Expects a current indicator; it reads the static directly without a null check.
        /// </summary>
        public static void GetCurrentLine(out string canonicalFileName, out int lineNum)
        {
            canonicalFileName = CurrentLineIndicator.CanonicalDocName;
            lineNum = CurrentLineIndicator.LineNumber;
        }
        
		public static void GoToIndicator(CyDocumentManager mgr)
        {
            if (CurrentLineIndicator != null) 
            {
                mgr.GotoIndicator(CurrentLineIndicator);
            }
        }

        /// <summary>
        /// Returns int.MaxValue, so no indicator can report a higher precedence.
        /// </summary>
        public override int Precedence
        {
            get { return int.MaxValue; }
        }

        public override System.Drawing.Image GetDisplayImage()
        {
            return m_images.Images[GarneZaImage.CurrentLine.Index];
        }
    }
}
