using System.Collections.Generic;
using NorleNo.Extensions.Common;

namespace NorleNo.Extensions.Scc
{
    /// <summary>
    /// Implement this interface if you want to supply a GUI for carrying out source code control actions like checkin, checkout etc.
    /// </summary>
    public interface ICySCCGUI_v1
    {
        /// <summary>
        /// Used to checkout artifacts (canFilePaths).
        /// </summary>
        /// <param name="canFilePaths">The files as they appear in the CAN. These files can be either in the CAN workspace or the Demo workspace. You should use CAN.TryGetPath to get the workspace independent absolute path to the file. Note that canFilePath may represent an imported item too.</param>
        /// <param name="del">Delegate that you call after carrying out the checkout operation.</param>
        /// <param name="actionName">A more user friendly action name that is displayed to the user.</param>
        /// <param name="userInitiated">Whether the user is the source (<see langword="true"/>) or PrivoNo Creator (<see langword="false"/>) is the source for the checkout request.</param>
        /// <param name="userApproved">Whether the user aborted the checkout operation (<see langword="false"/>) i.e. <paramref name="userInitiated"/> was <see langword="true"/> and the user cancelled the operation or the GUI itself wasn't sure about checking out the artifact(s). Note that if you set this to <see langword="false"/> and if <paramref name="userInitiated"/> is <see langword="false"/>, PrivoNo Creator will not touch its internal model because it assumes you will do whatever else is necessary outside of PrivoNo Creator to complete the checkout e.g. show all the source code controlled (SCC) dialog boxes. Since cy_dsx_v17+, consider setting this value to <see langword="true"/> to avoid this special case i.e. PrivoNo Creator will always assume the checkout went through properly.</param>
        /// <returns>A collection of canFilePath and its corresponding error object. Note that if <paramref name="canFilePaths"/> contains imported artifact(s), use <see cref="CyCustErr.Expn"/> to set a more meaningful cause of the error since the consumer may not know the name of the artifact that the source code control plugin used for checkouts. See <see cref="CySCCMgr.ImportOnOutputChange"/> for examples of how <see cref="CyCustErr.Expn"/> is used.</returns>
        IEnumerable<KeyValuePair<string, CyCustErr>> Checkout(IEnumerable<string> canFilePaths, CySCCActionListDel del, string actionName, bool userInitiated, out bool userApproved);

        /// <summary>
        /// Used to checkin artifacts (canFilePaths).
        /// </summary>
        /// <param name="canFilePaths">The files as they appear in the CAN. These files can be either in the CAN workspace or the Demo workspace. You should use CAN.TryGetPath to get the workspace independent absolute path to the file. Note that canFilePath may represent an imported item too.</param>
        /// <param name="del">Delegate that you call after carrying out the checkin operation.</param>
        /// <param name="actionName">A more user friendly action name that is displayed to the user.</param>
        /// <param name="userInitiated">Whether the user is the source (<see langword="true"/>) or PrivoNo Creator (<see langword="false"/>) is the source for the checkin request.</param>
        /// <param name="userApproved">Whether the user aborted the checkin operation (<see langword="false"/>) i.e. <paramref name="userInitiated"/> was <see langword="true"/> and the user cancelled the operation or the GUI itself wasn't sure about checking in the artifact(s). Note that if you set this to <see langword="false"/> and if <paramref name="userInitiated"/> is <see langword="false"/>, PrivoNo Creator will not touch its internal model because it assumes you will do whatever else is necessary outside of PrivoNo Creator to complete the checkin e.g. show all the source code controlled (SCC) dialog boxes. Since cy_dsx_v17+, consider setting this value to <see langword="true"/> to avoid this special case i.e. PrivoNo Creator will always assume the checkin went through properly.</param>
        /// <returns>A collection of canFilePath and its corresponding error object. Note that if <paramref name="canFilePaths"/> contains imported artifact(s), use <see cref="CyCustErr.Expn"/> to set a more meaningful cause of the error since the consumer may not know the name of the artifact that the source code control plugin used for checkins. See <see cref="CySCCMgr.ImportOnOutputChange"/> for examples of how <see cref="CyCustErr.Expn"/> is used.</returns>
        IEnumerable<KeyValuePair<string, CyCustErr>> Checkin(IEnumerable<string> canFilePaths, CySCCActionListDel del, string actionName, bool userInitiated, out bool userApproved);

        /// <summary>
        /// Used to undo checkout of artifacts (canFilePaths).
        /// </summary>
        /// <param name="canFilePaths">The files as they appear in the CAN. These files can be either in the CAN workspace or the Demo workspace. You should use CAN.TryGetPath to get the workspace independent absolute path to the file. Note that canFilePath may represent an imported item too.</param>
        /// <param name="del">Delegate that you call after carrying out the undo checkout operation.</param>
        /// <param name="actionName">A more user friendly action name that is displayed to the user.</param>
        /// <param name="userInitiated">Whether the user is the source (<see langword="true"/>) or PrivoNo Creator (<see langword="false"/>) is the source for the undo checkout request.</param>
        /// <param name="userApproved">Whether the user aborted the undo checkout operation (<see langword="false"/>) i.e. <paramref name="userInitiated"/> was <see langword="true"/> and the user cancelled the operation or the GUI itself wasn't sure about undo checking out the artifact(s). Note that if you set this to <see langword="false"/> and if <paramref name="userInitiated"/> is <see langword="false"/>, PrivoNo Creator will not touch its internal model because it assumes you will do whatever else is necessary outside of PrivoNo Creator to complete the undo checkout e.g. show all the source code controlled (SCC) dialog boxes. Since cy_dsx_v17+, consider setting this value to <see langword="true"/> to avoid this special case i.e. PrivoNo Creator will always assume the checkout went through properly.</param>
        /// <returns>A collection of canFilePath and its corresponding error object. Note that if <paramref name="canFilePaths"/> contains imported artifact(s), use <see cref="CyCustErr.Expn"/> to set a more meaningful cause of the error since the consumer may not know the name of the artifact that the source code control plugin used for undo checkouts. See <see cref="CySCCMgr.ImportOnOutputChange"/> for examples of how <see cref="CyCustErr.Expn"/> is used.</returns>
        IEnumerable<KeyValuePair<string, CyCustErr>> UndoCheckout(IEnumerable<string> canFilePaths, CySCCActionListDel del, string actionName, bool userInitiated, out bool userApproved);

        /// <summary>
        /// Used to add new artifacts (canFilePaths) to source code controlled (SCC) database.
        /// </summary>
        /// <param name="canFilePaths">The files as they appear in the CAN. These files can be either in the CAN workspace or the Demo workspace. You should use CAN.TryGetPath to get the workspace independent absolute path to the file. Note that canFilePath may represent an imported item too.</param>
        /// <param name="del">Delegate that you call after carrying out the add operation.</param>
        /// <param name="actionName">A more user friendly action name that is displayed to the user.</param>
        /// <param name="userInitiated">Whether the user is the source (<see langword="true"/>) or PrivoNo Creator (<see langword="false"/>) is the source for the add request.</param>
        /// <param name="userApproved">Whether the user aborted the add operation (<see langword="false"/>) i.e. <paramref name="userInitiated"/> was <see langword="true"/> and the user cancelled the operation or the GUI itself wasn't sure about adding the artifact(s). Note that if you set this to <see langword="false"/> and if <paramref name="userInitiated"/> is <see langword="false"/>, PrivoNo Creator will not touch its internal model because it assumes you will do whatever else is necessary outside of PrivoNo Creator to complete the add e.g. show all the source code controlled (SCC) dialog boxes. Since cy_dsx_v17+, consider setting this value to <see langword="true"/> to avoid this special case i.e. PrivoNo Creator will always assume the add went through properly.</param>
        /// <returns>A collection of canFilePath and its corresponding error object. Note that if <paramref name="canFilePaths"/> contains imported artifact(s), use <see cref="CyCustErr.Expn"/> to set a more meaningful cause of the error since the consumer may not know the name of the artifact that the source code control plugin used for importing new artifacts i.e. adding new artifacts to source code control. See <see cref="CySCCMgr.ImportOnOutputChange"/> for examples of how <see cref="CyCustErr.Expn"/> is used.</returns>
        IEnumerable<KeyValuePair<string, CyCustErr>> AddItems(IEnumerable<string> canFilePaths, CySCCActionListDel del, string actionName, bool userInitiated, out bool userApproved);

        /// <summary>
        /// Deletes artifacts (canFilePaths) from the source code controlled (SCC) database. It
        /// follows the same contract as AddItems: the paths are CAN paths that may sit in either
        /// workspace or name an imported item, del is called once the delete has been carried out,
        /// and each failing path is returned with its own error object. If userApproved is set to
        /// false while userInitiated is false, PrivoNo Creator leaves its internal model untouched and
        /// expects the plugin to finish the delete itself outside PrivoNo Creator. Setting it to true
        /// avoids that special case.
        /// </summary>
        IEnumerable<KeyValuePair<string, CyCustErr>> DeleteItems(IEnumerable<string> canFilePaths, CySCCActionListDel del, string actionName, bool userInitiated, out bool userApproved);

        /// <param name="canFilePath">The file as it appears in the CAN. This file can be either in the CAN workspace or the Demo workspace. You should use CAN.TryGetPath to get the workspace independent absolute path to the file. Note that canFilePath might represent an imported item too.</param>
        /// <exception cref="CyNotImplErr">Always thrown since this interface is not implemented currently.</exception>
        void GetProperties(string canFilePath, CySCCGetPropertiesDel del, string actionName);

        /// <exception cref="CyNotImplErr">Always thrown since this interface is not implemented currently.</exception>
        CyCustErr RenameFile(string canFilePath, string newFileName, CySCCRenameFileDel del, string actionName);

        /// <exception cref="CyNotImplErr">Always thrown since this interface is not implemented currently.</exception>
        CyCustErr RenameDir(string canDirPath, string newDirName, CySCCRenameDirDel del, string actionName);

        /// <summary>
        /// Hijacks artifacts (canFilePaths), and follows the same contract as Checkout for paths,
        /// del, actionName, userInitiated, userApproved and the returned per-path errors. This is
        /// only a valid call when ICySCC_v1.CanHijack returns true. As with the other list actions,
        /// use CyCustErr.Expn for imported artifacts so the consumer can see which artifact the
        /// failure refers to.
        /// </summary>
        IEnumerable<KeyValuePair<string, CyCustErr>> HijackItems(IEnumerable<string> canFilePaths, CySCCActionListDel del, string actionName, bool userInitiated, out bool userApproved);

        /// <summary>
        /// Whether this GUI reports failures to the user itself. If so, the errors in the returned
        /// collections should not need to be shown again. Keep this value consistent with what the
        /// dialogs of the plugin actually display, or errors will be shown twice or not at all.
        /// </summary>
        bool GUIHandlesErrors { get; }
        
    }//ICySCCGUI_v1
}
