using System;
using System.Windows.Forms;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.Base;

namespace NorleNo.Common.ProjMgmt.GUI
{
    /// <summary>
    /// Shows up in the project explorer
    /// </summary>
    public class CyTreeProjectNode : CyPrjMgmtTreeNode
    {
        #region Accessors / Mutators / Properties
        /// <summary>
        /// Return which image to use when displaying this icon.
        /// </summary>
        public override string CollapsedImageKey
        {
            get
            {
                // Only PrivoNo executable projects get the project icon; every other project type
                // gets the library icon.
                if (m_prjTypeProject == false)
                {
                    return "genLibrary";
                }
                return "genProject";
            }
        }

        /// <summary>
        /// Return which image to use when displaying this icon.
        /// </summary>
        public override string ExpandedImageKey
        {
            get { return CollapsedImageKey; }
        }

        /// <summary>
        /// This is a bit excessive, but with what we now have, it seems reasonable.
        /// </summary>
        internal override string DisplayName
        {
            get 
            {
                // Tag must be a project implementing ICyDocument, otherwise these casts throw.
                CyPrjMgmtItem pmItem = (CyPrjMgmtItem)Tag;
                string text = pmItem.DisplayName;

                string projText = CyPrjMgmtResource.Project + "  '" + text + "'";
                ICyDocument doc = (ICyDocument)pmItem;
                if (doc.IsModified)
                {
                    // A leading asterisk marks unsaved changes, so the text has to be rebuilt
                    // after every modify and save.
                    projText = "*" + projText;
                }
                return projText;
            }
        }
        #endregion

        #region Construction

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="item">
        /// We expect the item to be gross-typed individually</param>
        public CyTreeProjectNode(CyPrjMgmtItem item)
            : base(item)
        {
            // The type is checked once here, so the icon choice never changes for this node.
            m_prjTypeProject = (item is CyPrjMgmtProjectPrivoNoExe);

            // Listen for update of name.  
            CyPrjMgmtProject prj = (CyPrjMgmtProject)item;
            // These handlers stay attached until Dispose removes them.
            prj.Modified += new EventHandler(proj_Modified);
            prj.Saved += new EventHandler(proj_Saved);
        }


        #region Overrides

        #region Events
        internal override void HandleDoubleClick(NorleNo.Framework.WellaTo m_framework)
        {
            //do nothing
        }
        #endregion Events

        protected virtual void proj_Modified(object sender, EventArgs e)
        {
            _UpdateText();
        }

        private delegate void UpdateTextDel();

        private void _UpdateText()
        {
            CyApp app = CyApp.GetCurrentApp();
            // Project events may arrive on a worker thread; the update is queued to the UI thread
            // instead of touching the control directly.
            if (app.InvokeRequired)
            {
                app.BeginInvoke(new UpdateTextDel(_UpdateText));
                return;
            }

            try
            {
                // Pick up any name changes
                string text = this.DisplayName;  // DO NOT USE TEXT!  <<<<<<<<<<<<<<<<<<<<<<;
                // The text is set only when it differs, ignoring case, which avoids needless
                // redraws.
                if (String.Compare(text, this.Text, true/*ignore case*/) != 0)
                {
                    this.Text = text;
                }
            }
            catch
            {
                // Ignored; a failure here could otherwise pop up a dialog
            }
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                CyPrjMgmtProject prj = (CyPrjMgmtProject)Tag;
                // Unhooking uses new delegates that match by target and method, so the same
                // handlers are removed.
                prj.Modified -= new EventHandler(proj_Modified);
                prj.Saved -= new EventHandler(proj_Saved);
            }

            base.Dispose(isDisposing);
        }

        protected virtual  void proj_Saved(object sender, EventArgs e)
        {
            _UpdateText();
        }
        #endregion

        #endregion


        #region private members
        private bool m_prjTypeProject;
        #endregion
    }


    /// <summary>
    /// This is a project node which displays the device, and can know whether
    /// it needs to update.
    /// </summary>
    public class CyTreePrivonoExeProjectNode : CyTreeProjectNode
    {
        #region Private Members
        /// <summary>
        /// Holds the last device part number shown, so a change can be noticed.
        /// </summary>
        private string m_currentlyDisplayDevice = string.Empty;
        #endregion

        #region Constructors
        public CyTreePrivonoExeProjectNode(CyPrjMgmtItem item)
            : base(item)
        {
        }
        #endregion

        #region Accessors/Mutators/Properties

        /// <summary>
        /// Includes the device in the display name.  [PSoCPRJ_3], for example.
        /// </summary>
        internal override string DisplayName
        {
            get
            {
                CyPrjMgmtProjectPrivoNoExe privonoProject = (CyPrjMgmtProjectPrivoNoExe)Tag;
                string text = base.DisplayName;

                // Without a selected device the text is the base display name alone, for example
                // "Project 'X'" or "*Project 'X'".
                if ((privonoProject != null) &&
                    (privonoProject.SelectedDevice != null))
                {
                    // This getter also records the part number it shows.
                    m_currentlyDisplayDevice = privonoProject.SelectedDevice.PartNumber;

                    text = text + " [" + m_currentlyDisplayDevice + "]";
                }

                return text;
            }
        }
        #endregion Accessors/Mutators/Properties

        #region Overrides

        /// <summary>
        /// In addition to the normal item updating, we also want to refresh the
        /// item in its parent container if the device has changed, because this 
        /// item is a container.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void proj_Modified(object sender, EventArgs e)
        {
            // The base call rebuilds the text first, which also updates the recorded device.
            string previousDevice = m_currentlyDisplayDevice;
            base.proj_Modified(sender, e);

            if (ParentTree != null)
            {
                CyPrjMgmtProjectPrivoNoExe privonoProject = (CyPrjMgmtProjectPrivoNoExe)Tag;
                // The part number shown before this update is compared to the selected device's
                // part number.
                if ((privonoProject != null) && (!String.Equals(previousDevice,
                    (privonoProject.SelectedDevice != null) ? privonoProject.SelectedDevice.PartNumber : string.Empty)))
                {
                    // The parent view is refreshed as well, because this node is a container.
                    ParentTree.UpdateParentView();
                }
            }
        }
        #endregion Overrides
    }
}
