/*
 * Abstract base for providers that hand out a design context for a given file name and tell
 * listeners when the context changes. Subclasses implement the lookup; the base supplies the
 * dispose pattern and a helper that finds the project owning a file. That helper checks the
 * workspace's current project first and only then searches the whole workspace.
 */
using Galdenia.CE;
using System;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common;

namespace NorleNo.Common.Editors
{
    internal abstract class DralaLixContextProvider : IDralaLixContextProvider, IDisposable
    {
        #region Constructors

        protected DralaLixContextProvider()
        {
        }

        #endregion

        #region Destructors

        /// <summary>
        /// Runs only if Dispose() was never called, because Dispose() suppresses finalization.
        /// </summary>
        ~DralaLixContextProvider()
        {
            Dispose(false);
        }

        #endregion //Destructors

        #region Public methods

        #region IDralaLixContextProvider Members
        public abstract IDralaLixContext GetDesignContext(string filename);
        #endregion

        #region IDisposable Members
        /// <summary>
        /// wasUser is true from Dispose() and false from the finalizer; the base holds nothing to
        /// release.
        /// </summary>
        protected virtual void Dispose(bool wasUser)
        {
            //Intentionally nop
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
        #endregion //Public methods

        #region Public events

        #region IDralaLixContextProvider Members
        public event EventHandler ContextChanged;
        /// <summary>
        /// Subclasses call this to notify ContextChanged subscribers.
        /// </summary>
        protected virtual void OnContextChanged(EventArgs e)
        {
            CyBasic.RaiseEvent(ContextChanged, this, e);
        }
        #endregion
        #endregion //Public events
        #region Helpers

        /// <summary>
        /// Returns null when there is no current workspace or no project in it holds the file.
        /// </summary>
        protected static CyPrjMgmtProject GetProject(string filename)
        {
            CyPrjMgmtProject proj = null;
            CyPrjMgr prjMgr = CyPrjMgr.GetAppPlugin();
            CyPrjMgmtWrkspc wrkspc = prjMgr.CurrentWrkspc;
            if (wrkspc != null)
            {
                // The same cleaned path feeds both the current-project check and the
                // workspace-wide search below.
                string strippedFilename = CyPathUtil.RemoveRelatives(filename);

                // Check to see if it belongs to the current project
                if ((wrkspc.CurrentProject != null) && (wrkspc.CurrentProject.Contains(strippedFilename)))
                {
                    proj = wrkspc.CurrentProject;
                }

                // For the case where a user has an open file that we can't get to from here.
                if (proj == null)
                {
                    // Fallback for files outside the current project: looks the file up across the
                    // workspace by its absolute path.
                    CyPrjMgmtFile file = wrkspc.FindItemByCanonicalName<CyPrjMgmtFile>(CyAbsPath.Convert(strippedFilename).Value, false);
                    if (file!=null)
                    {
                        // Walks up from the file to the enclosing project.
                        proj = (CyPrjMgmtProject) file.FindParentOfType(typeof (CyPrjMgmtProject));
                    }
                }
            }
            return proj;
        }
        #endregion
    }
}
