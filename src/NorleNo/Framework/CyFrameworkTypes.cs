using System;
using System.Collections.Generic;
using System.Windows.Forms;

using NorleNo.Common.Base;

namespace NorleNo.Framework
{
    /// <summary>
    /// A group of panels a part shows in the message area of the main status bar (see
    /// CyStatusBar): the newest updated section is shown.
    /// </summary>
    public interface ICyStatusBarSection : IDisposable
    {
        /// <summary>Raised when the section wants to be shown.</summary>
        event EventHandler Updated;

        IEnumerable<ActiproSoftware.UIStudio.Bar.StatusBarPanel> Panels { get; }

        /// <summary>Called once the panels are on the status bar.</summary>
        void Displayed();

        /// <summary>Called once the panels are off the status bar.</summary>
        void Hidden();
    }

    /// <summary>
    /// A page of Tools > Options (see CyOptionsTreeNode and CyOptionsDialog).
    /// </summary>
    public interface ICyOptionsControl
    {
        /// <summary>Raised when the user changes a value on the page.</summary>
        event EventHandler Dirty;

        /// <summary>The control shown for the page.</summary>
        Control Control { get; }

        /// <summary>Saves the values of the page (OK or Apply).</summary>
        void OnApplyOk();

        /// <summary>Puts the default values back on the page.</summary>
        void ResetToDefaults();
    }

    /// <summary>
    /// A page whose changes take effect as they are made; Cancel takes them back.
    /// </summary>
    public interface ICyLiveOptionsControl : ICyOptionsControl
    {
        /// <summary>Puts back the values the page had before the dialog opened.</summary>
        void OnApplyCancel();
    }

    /// <summary>
    /// Shows the document locations of one kind (see CyDocLoc.HandlerGuid and
    /// CyDocLocMgr.RegisterHandler).
    /// </summary>
    public interface ICyDocLocHandler
    {
        Guid Guid { get; }

        void HandleDocLocs(WellaTo fwk, List<CyDocLoc> locs, bool openIfClosed, bool focusFirstDoc, bool selectLocRange,
            CyDocLocMgr.HandleDocLocsByFileDelegate h);
    }

    /// <summary>The framework's mode (bar manager mode) changed.</summary>
    public class CyModeChangedEventArgs : EventArgs
    {
        public string OldMode { get; private set; }
        public string NewMode { get; private set; }

        public CyModeChangedEventArgs(string newMode, string oldMode)
        {
            OldMode = oldMode;
            NewMode = newMode;
        }
    }

    /// <summary>The selected document of the framework changed.</summary>
    public class CyDocumentChangedEventArgs : EventArgs
    {
        /// <summary>The newly selected document, or null.</summary>
        public ICyDocument Document { get; private set; }

        public CyDocumentChangedEventArgs(ICyDocument document)
        {
            Document = document;
        }
    }

    /// <summary>Events a part may report as achievements (see WellaTo.LogAchievement).</summary>
    public enum CyAchievement
    {
        OpenCreator,
        ReadExamples,
        CY_ACHIEVEMENT_CREATED_NEW_PROJECT,
        CY_ACHIEVEMENT_CREATED_NEW_PROJ_FROM_ARCHIVE,
        PROJ_BUILDSETTINGSCHANGED,
        ONE_BUILD,
        CompletedAnExport,
        InstPlaced,
        ViewDWRHardwareResource,
        ProgrammingDevice,
        StoppingDebugger
    }

    /// <summary>Receives the achievements (see WellaTo.SetAchievementSupporter).</summary>
    public interface ICyAchievementSupport
    {
    }
}

namespace NorleNo.Framework
{
    /// <summary>An editor the View > Zoom commands act on (see CyZoomCommandProxy).</summary>
    public interface ICyZoomTarget
    {
        /// <summary>Zoom factor; 1 is 100 %.</summary>
        float ZoomScale { get; set; }

        void ZoomToPage();

        void ZoomToSelection();

        bool IsZoomCommandValid(CyCommandID id);
    }
}

namespace NorleNo.Framework
{
    /// <summary>Gives the PDL documentation of the current project (see Help > Peripheral Driver Library).</summary>
    public interface ICyPdlDocumentationPathProvider
    {
        NorleNo.Common.Base.CyAbsPath CurrentPdlDocumentation { get; }
    }

    /// <summary>The help plugin (CyDocumentationPlugin) as other parts see it.</summary>
    public interface ICyDocumentationPlugin
    {
        ICyPdlDocumentationPathProvider PdlDocPathProvder { get; set; }
    }

    /// <summary>
    /// A document opened by the document manager without a window (CreatePrivateDocument);
    /// disposing it closes the document.
    /// </summary>
    public interface ICyPrivateDocProxy : System.IDisposable
    {
        NorleNo.Common.Base.ICyDocument Document { get; }
    }
}

namespace NorleNo.Framework
{
    /// <summary>A message display that answers messages for an automation client (CyAutoStsMsgDisp).</summary>
    public interface ICyStsMsgDispAutomation
    {
    }
}
