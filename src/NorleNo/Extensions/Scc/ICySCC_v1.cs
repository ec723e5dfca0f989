using System;
using System.Collections.Generic;
using NorleNo.Extensions.Common;

namespace NorleNo.Extensions.Scc
{
    /// <summary>
    /// Implement this interface to supply a source code control provider.
    /// </summary>
    public interface ICySCC_v1
    {
        /// <summary>
        /// Gets the name of the source code control provider.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Is the file owned by this source code control provider ?
        /// </summary>
        /// <param name="canItemPath">The artifact as it appears in the CAN. This file can be either in the CAN workspace or the Demo workspace. You should use CAN.TryGetPath to get the workspace independent absolute path to the artifact. Note that canFilePath might represent an imported item too.</param>
        /// <returns>Whether the file at <paramref name="canItemPath"/> is under source code control.</returns>
        bool OwnItem(string canItemPath);

        /// <param name="err">Should not be <see langword="null"/> if the operation was unsuccessful.</param>
        /// <returns>Status of the artifact</returns>
        CySCCItemStatus GetItemStatus(string canItemPath, out CyCustErr err);

        /// <param name="canFilePaths">The artifacts as they appear in the CAN. These files can be either in the CAN workspace or the Demo workspace. You should use CAN.TryGetPath to get the workspace independent absolute path to the artifact. Note that canFilePath might represent an imported item too.</param>
        /// <remarks>
        /// Check out files (these files might not be located inside the CAN directory).
        /// It is the plugin's responsibility to prompt the user, to deal with initiating
        /// actions from the user etc.
        /// </remarks>
        IEnumerable<KeyValuePair<string, CyCustErr>> Checkout(IEnumerable<string> canFilePaths);

        /// <summary>
        /// Undoes the checkout of the given CAN paths. Each returned pair holds a path and its
        /// error. This is only meaningful when CanUndoCheckout is true.
        /// </summary>
        IEnumerable<KeyValuePair<string, CyCustErr>> UndoCheckout(IEnumerable<string> canFilePaths);

        /// <summary>
        /// Checks in the given CAN paths and returns an error for each path that failed. This is
        /// only meaningful when CanCheckin is true.
        /// </summary>
        IEnumerable<KeyValuePair<string, CyCustErr>> Checkin(IEnumerable<string> canFilePaths);

        /// <summary>
        /// Adds the given CAN paths to the SCC database, which requires CanAddItems. The returned
        /// errors are reported per path, so one failure need not stop the rest of the paths.
        /// </summary>
        IEnumerable<KeyValuePair<string, CyCustErr>> AddItems(IEnumerable<string> canFilePaths);
        /// <summary>
        /// Deletes the given CAN paths from the SCC database, which requires CanDeleteItems. Errors
        /// are returned per path, as in AddItems.
        /// </summary>
        IEnumerable<KeyValuePair<string, CyCustErr>> DeleteItems(IEnumerable<string> canFilePaths);

        /// <summary>
        /// Returns the SCC properties of canPath as a string. Only call this when CanGetProperties
        /// is true.
        /// </summary>
        string GetProperties(string canPath);

        /// <summary>
        /// Hijacks the given CAN paths and returns an error for each path that failed. This
        /// requires CanHijack.
        /// </summary>
        IEnumerable<KeyValuePair<string, CyCustErr>> HijackItems(IEnumerable<string> canFilePaths);

        /// <summary>
        /// Renames the file curCanName to newCanName and returns the error when the rename fails.
        /// Only call this when CanRenameFile is true.
        /// </summary>
        CyCustErr RenameFile(string curCanName, string newCanName);
        /// <summary>
        /// Renames the directory curCanName to newDirName and returns the error when the rename
        /// fails. Only call this when CanRenameDir is true.
        /// </summary>
        CyCustErr RenameDir(string curCanName, string newDirName);

        /// <remarks>
        /// <para>
        /// This implies that <see cref="ICySCCGUI_v1.Checkout"/> will be a valid method to call.
        /// </para>
        /// <para>
        /// If your implementation is a GUI implementation i.e. <see cref="ICySCCGUI_v1"/> then you most likely want to
        /// show some dialog boxes that the user has to interact with in <see cref="ICySCCGUI_v1.Checkout"/> which the plugin
        /// will be responsible for, this property will return <see langword="true"/>.
        /// </para>
        /// </remarks>
        bool CanCheckout { get; }

        /// <summary>
        /// Whether the plugin supports checkins features.
        /// </summary>
        /// <remarks>
        /// <para>
        /// This implies that <see cref="ICySCCGUI_v1.Checkin"/> will be a valid method to call.
        /// </para>
        /// <para>
        /// If your implementation is a GUI implementation i.e. <see cref="ICySCCGUI_v1"/> then you most likely want to
        /// show some dialog boxes that the user has to interact with in <see cref="ICySCCGUI_v1.Checkin"/> which the plugin
        /// will be responsible for, this property will return <see langword="true"/>.
        /// </para>
        /// </remarks>
        bool CanCheckin { get; }

        /// <summary>
        /// Whether the plugin supports undo checkout features.
        /// </summary>
        /// <remarks>
        /// <para>
        /// This implies that <see cref="ICySCCGUI_v1.UndoCheckout"/> will be a valid method to call.
        /// </para>
        /// <para>
        /// If your implementation is a GUI implementation i.e. <see cref="ICySCCGUI_v1"/> then you most likely want to
        /// show some dialog boxes that the user has to interact with in <see cref="ICySCCGUI_v1.UndoCheckout"/> which the plugin
        /// will be responsible for, this property will return <see langword="true"/>.
        /// </para>
        /// </remarks>
        bool CanUndoCheckout { get; }

        /// <summary>
        /// Whether plugin support hijacking items.
        /// </summary>
        /// <remarks>
        /// <para>
        /// This implies that <see cref="ICySCCGUI_v1.HijackItems"/> will be a valid method to call.
        /// </para>
        /// <para>
        /// If your implementation is a GUI implementation i.e. <see cref="ICySCCGUI_v1"/> then you most likely want to
        /// show some dialog boxes that the user has to interact with in <see cref="ICySCCGUI_v1.HijackItems"/> which the plugin
        /// will be responsible for, this property will return <see langword="true"/>.
        /// </para>
        /// </remarks>
        bool CanHijack { get; }

        /// <summary>
        /// Whether the plugin supports adding items to source code control database.
        /// </summary>
        /// <remarks>
        /// <para>
        /// This implies that <see cref="ICySCCGUI_v1.AddItems"/> will be a valid method to call.
        /// </para>
        /// <para>
        /// If your implementation is a GUI implementation i.e. <see cref="ICySCCGUI_v1"/> then you most likely want to
        /// show some dialog boxes that the user has to interact with in <see cref="ICySCCGUI_v1.AddItems"/> which the plugin
        /// will be responsible for, this property will return <see langword="true"/>.
        /// </para>
        /// </remarks>
        bool CanAddItems { get; }

        /// <summary>
        /// Whether the plugin supports deleting items from source code control database.
        /// </summary>
        /// <remarks>
        /// <para>
        /// This implies that <see cref="ICySCCGUI_v1.DeleteItems"/> will be a valid method to call.
        /// </para>
        /// <para>
        /// If your implementation is a GUI implementation i.e. <see cref="ICySCCGUI_v1"/> then you most likely want to
        /// show some dialog boxes that the user has to interact with in <see cref="ICySCCGUI_v1.DeleteItems"/> which the plugin
        /// will be responsible for, this property will return <see langword="true"/>.
        /// </para>
        /// </remarks>
        bool CanDeleteItems { get; }

        /// <summary>
        /// Whether the plugin supports operations on <see cref="ICySCC_v1.GetItemStatus"/>.
        /// </summary>
        bool CanGetItemStatus { get; }

        /// <summary>
        /// Whether the plugin supports operations on <see cref="ICySCC_v1.GetProperties"/>.
        /// </summary>
        bool CanGetProperties { get; }

        /// <summary>
        /// Whether RenameFile and RenameDir may be called. A caller should check these flags first,
        /// because the GUI rename methods are documented as always throwing CyNotImplErr.
        /// </summary>
        bool CanRenameFile { get; }
        bool CanRenameDir { get; }

        /// <summary>
        /// User-facing names of each action. Each name is passed as actionName to the matching
        /// ICySCCGUI_v1 method and shown to the user, so it should read as a plain label.
        /// </summary>
        string CheckoutActionName { get; }
        string CheckinActionName { get; }
        string UndoCheckoutActionName { get; }
        string HijackActionName { get; }
        string AddActionName { get; }
        string DeleteActionName { get; }
        string GetPropertiesActionName { get; }
        string GetItemStatusActionName { get; }

        /// <summary>
        /// Settings page shown for this provider. PropertiesGuid is the key its settings are stored
        /// under in ICySCCMgr, so it must stay stable across runs, or saved settings will no longer
        /// be found.
        /// </summary>
        ICyExtOptionControl_v1 PropertyPage { get; }
        Guid PropertiesGuid { get; }

        /// <summary>
        /// Called with the settings manager before the plugin is used. Return a non-null error if
        /// the plugin cannot start.
        /// </summary>
        CyCustErr InitPlugin(ICySCCMgr mgr);

        /// <summary>
        /// Source control plugin settings
        /// </summary>
        IDictionary<string, string> PropertySettings { get; set; }

        /// <summary>
        /// Used to display help when help button is clicked on the first page (SCC Settings).
        /// </summary>
        string HelpTopic { get; }
    }//ICySCC_v1
}
