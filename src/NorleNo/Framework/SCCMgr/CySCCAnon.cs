using System.Collections.Generic;
using System;
using System.IO;
using System.Threading;
using NorleNo.Common.Base;
using NorleNo.Extensions.Scc;
using NorleNo.Extensions.Common;
using System.Linq;
using NorleNo.Framework.SCCMgr;

namespace NorleNo.Framework.SCCMgr
{
    /// <summary>
    /// This SCC plugin is used when no other real SCC plugins are associated with an item. It is 
    /// the default sCC plugin. For more info on how this SCC plugin interact with others plugins 
    /// and application, refer to that ICySCC_v1 interface.
    /// </summary>
    public class CySCCAnon : ICySCC_v1
    {
        #region Ctors

        /// <summary>
        /// The properties dictionary starts empty so PropertySettings never returns null before it
        /// is set.
        /// </summary>
        public CySCCAnon()
        {
            m_properties = new Dictionary<string, string>();
        }

        #endregion

        #region ICySCC_v1 Members

        /// <summary>
        /// Gets a friendly name for this plugin to the user.
        /// </summary>
        public string Name 
        {
            get { return Resource1.AnonymousSCC; }
        }

        /// <summary>
        /// This method must return TRUE if this plugin should act on the item, FALSE otherwise.
        /// </summary>
        /// <param name="canItemPath"></param>
        /// <returns></returns>
        public bool OwnItem(string canItemPath)
        {
            // Every path is claimed, which is what makes this the fallback plugin. It should be
            // asked only after real plugins have had the chance to take the item.
            return true;
        }

        /// <summary>
        /// Gets the status for an item.
        /// </summary>
        /// <param name="canItemPath">The full path to the file to get the status of.</param>
        /// <returns>Returns a <see cref="CySCCItemStatus"/> struct that details the status for the 
        /// specified item</returns>
        /// <exception cref="ArgumentException">Generated if any of the parameters are not valid.</exception>
        /// <exception cref="Exception">Generated if any other problem occurs</exception>
        public CySCCItemStatus GetItemStatus(string canItemPath, out CyCustErr err)
        {
            // The error is cleared first so the missing-file return below still leaves it set.
            err = CyCustErr.OK;

            // a missing file is reported with the same status as a writable one
            if (!File.Exists(canItemPath))
                return CySCCItemStatus.CHECKED_IN;

            // test if the file is read only
            CyErr error;
            // The file attributes are read through CyFile so that failures come back as CyErr
            // values rather than exceptions.
            FileAttributes fileAttributes = CyFile.GetAttributes(canItemPath, out error);
            if (error.IsNotOk)
            {
                err = CyCustHost.CreateCyCustErr(error);
                // When the attributes can't be read, the status is ERROR, and err carries the
                // converted reason.
                return CySCCItemStatus.ERROR;
            }

            err = CyCustErr.Ok;

            // if the file is read only, set the return status
            if ((fileAttributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                return CySCCItemStatus.CANT_WRITE;
            return CySCCItemStatus.CHECKED_IN;
        }


        /// <summary>
        /// The mechanism to get the read/write permissions for a file set.
        /// </summary>
        /// <param name="canFilePaths">An IEnumerable set of file paths.  They needn't be the entire set of files
        /// that the stubs below consider necessary to lift protection for, but callers should pass in the
        /// entire set of files that they belive belong together to make it easier for this stub to check them out.</param>
        /// <returns>an IEnumerable of items and outcomes.</returns>
        /// <exception cref="ArgumentException">Generated if any of the parameters are not valid.</exception>
        /// <exception cref="Exception">Generated if any other problem occurs</exception>
        public System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, CyCustErr>>
            Checkout(System.Collections.Generic.IEnumerable<string> canFilePaths)
        {
            // Results are keyed by path. A duplicate path in the input makes Dictionary.Add throw
            // an ArgumentException. Files that are already writable get no entry at all, so an
            // empty result means nothing needed changing.
            Dictionary<string, CyCustErr> ret = new Dictionary<string, CyCustErr>();
            CyErr error;
            FileAttributes fileAttributes;
            CyCustErr err;

            foreach (string itemPath in canFilePaths)
            {
                // Each file is handled on its own. A failure on one file is recorded and the loop
                // goes on to the next.
                fileAttributes = CyFile.GetAttributes(itemPath, out error);
                err = CyCustHost.CreateCyCustErr(error);
                if(err.IsNotOk)
                {
                    ret.Add(itemPath, err);
                }
                else if ((fileAttributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                {
                    // The XOR clears the bit, because this branch runs only when ReadOnly is known
                    // to be set. All other attributes are kept.
                    fileAttributes ^= FileAttributes.ReadOnly;
                    error = CyFile.SetAttributes(itemPath, fileAttributes);
                    err = CyCustHost.CreateCyCustErr(error);
                    // The entry records the outcome of setting the attributes, OK or the converted
                    // error.
                    ret.Add(itemPath, err);
                }
            }

            return ret;
        }

        /// <summary>
        /// The mechanism to undo a checkout of a set of items.
        /// <param name="canFilePaths">an IEnumerable of items that should not be checked in.</param>
        /// <returns>an IEnumerable of items and outcomes.</returns>
        /// <exception cref="ArgumentException">Generated if any of the parameters are not valid.</exception>
        /// <exception cref="Exception">Generated if any other problem occurs</exception>
        /// </summary>
        public System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, CyCustErr>>
            UndoCheckout(System.Collections.Generic.IEnumerable<string> canFilePaths)
        {
            // CanUndoCheckout is false, so callers that check it never reach here.
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Commits modifications to a set of items.
        /// <param name="canFilePaths">an IEnumerable of items to be committed.</param>
        /// <returns>an IEnumerable of items and outcomes.</returns>
        /// <exception cref="ArgumentException">Generated if any of the parameters are not valid.</exception>
        /// <exception cref="Exception">Generated if any other problem occurs</exception>
        /// </summary>
        public System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, CyCustErr>>
            Checkin(System.Collections.Generic.IEnumerable<string> canFilePaths)
        {
            // CanCheckin is false for this plugin.
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Adds items to source control, treating them as new items, and treating modifications as modifications.
        /// <param name="canFilePaths">an IEnumerable of items to be added to source control.</param>
        /// <returns>an IEnumerable of items and outcomes.</returns>
        /// <exception cref="ArgumentException">Generated if any of the parameters are not valid.</exception>
        /// <exception cref="Exception">Generated if any other problem occurs</exception>
        /// </summary>
        public System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, CyCustErr>>
            AddItems(System.Collections.Generic.IEnumerable<string> canFilePaths)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Deletes items from source control.
        /// <param name="canFilePaths">an IEnumerable of items to be deleted from source control.</param>
        /// <returns>an IEnumerable of items and outcomes.</returns>
        /// <exception cref="ArgumentException">Generated if any of the parameters are not valid.</exception>
        /// <exception cref="Exception">Generated if any other problem occurs</exception>
        /// </summary>
        public System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, CyCustErr>>
            DeleteItems(System.Collections.Generic.IEnumerable<string> canFilePaths)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Gets the properties of an item.
        /// </summary>
        /// <param name="canPath">The full path of the item.</param>
        /// <returns>The properties of the item.</returns>
        /// <exception cref="ArgumentException">Generated if any of the parameters are not valid.</exception>
        /// <exception cref="Exception">Generated if any other problem occurs</exception>
        public string GetProperties(string canPath)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// If the user chooses to overrule hijacked modifications to items, rather than checking them in,
        /// this is the command to use to do so.
        /// </summary>
        /// <param name="canFilePaths">an IEnumerable of items to be overruled.</param>
        /// <returns>an IEnumerable of items and outcomes.</returns>
        /// <exception cref="ArgumentException">Generated if any of the parameters are not valid.</exception>
        /// <exception cref="Exception">Generated if any other problem occurs</exception>
        public System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, CyCustErr>>
            HijackItems(System.Collections.Generic.IEnumerable<string> canFilePaths)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Renames a file in source control.
        /// </summary>
        /// <param name="curCanName">The current full path.</param>
        /// <param name="newCanName">The new full path post-rename.</param>
        /// <returns>The outcome of the rename.</returns>
        public CyCustErr RenameFile(string curCanName, string newCanName)
        {
            // A file rename is a plain move on disk. There is no source-control bookkeeping.
            CyErr err = CyFile.Move(curCanName, newCanName);
            if (err.IsOk)
                return CyCustErr.Ok;
            return CyCustHost.CreateCyCustErr(err);
        }

        /// <summary>
        /// This property must return TRUE if this SCC plugin supports checking out and must implement at least the
        /// Checkout method.
        /// </summary>
        public bool CanCheckout { get { return true; } }

        /// <summary>
        /// This property must return TRUE if this SCC plugin supports checking in and must implement at least the
        /// Checkin and UndoCheckout methods.
        /// </summary>
        public bool CanCheckin { get { return false; } }

        /// <summary>
        /// This property must return TRUE if this SCC plugin supports undoing a checkout operation.
        /// </summary>
        public bool CanUndoCheckout { get { return false; } }

        /// <summary>
        /// This property must return TRUE if this SCC plugin supports hijacking items and must implement the HijackItems method.
        /// </summary>
        public bool CanHijack { get { return false; } }

        /// <summary>
        /// This property must return TRUE if this SCC plugin supports adding items to source control and must implement the
        /// AddItems method.
        /// </summary>
        public bool CanAddItems { get { return false; } }

        /// <summary>
        /// This property must return TRUE if this SCC plugin supports removing items from source control and must implement the
        /// DeleteItems method.
        /// </summary>
        public bool CanDeleteItems { get { return false; } }

        /// <summary>
        /// This property must return TRUE if this SCC plugin supports getting the status of an item in source control and must 
        /// implement the GetItemStatus method.
        /// </summary>
        public bool CanGetItemStatus { get { return true; } }

        /// <summary>
        /// This property must return TRUE if this SCC plugin supports getting the properts of an item in source control and must 
        /// implement the GetProperties method.
        /// </summary>
        public bool CanGetProperties { get { return false; } }

        /// <summary>
        /// This property must return TRUE if this SCC plugin supports renaming files and must implement the RenameFile method.
        /// </summary>
        public bool CanRenameFile
        {
            get { return true; }
        }

        /// <summary>
        /// This property must return TRUE if this SCC plugin supports renaming directories and must implement the RenameDir 
        /// method.
        /// </summary>
        public bool CanRenameDir
        {
            get { return true; }
        }

        /// <summary>
        /// If this plugin or hook won't add a new main menu item, return 'string.empty'.  This is the help
        /// topic to use if the main-menu plug-in/hook wants a missing-plug-in error and there are no
        /// items selected.
        /// </summary>
        /// <value>The help topic to use.</value>
        public string HelpTopic
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Gets the string to display for the checkout action.
        /// </summary>
        public string CheckoutActionName { get { return Resource1.MakeWritable; } }

        /// <summary>
        /// Gets the string to display for the checkin action.
        /// </summary>
        public string CheckinActionName { get { return "Checkin"; } }

        /// <summary>
        /// Gets the string to display for the undo chheckout action.
        /// </summary>
        public string UndoCheckoutActionName { get { return "Undo Checkout"; } }

        /// <summary>
        /// Gets the string to display for the hijack action.
        /// </summary>
        public string HijackActionName { get { return "Hijack"; } }

        /// <summary>
        /// Gets the string to display for the add action.
        /// </summary>
        public string AddActionName { get { return "Add"; } }

        /// <summary>
        /// Gets the string to display for the remove action.
        /// </summary>
        public string DeleteActionName { get { return "Delete"; } }

        /// <summary>
        /// Gets the string to display for the get properties action.
        /// </summary>
        public string GetPropertiesActionName { get { return "Get Properties"; } }

        /// <summary>
        /// Gets the string to display for the get item status action.
        /// </summary>
        public string GetItemStatusActionName { get { return "Get Item Status"; } }

        /// <summary>
        /// Gets a reference to the main property page that the Preferences dialog keeps for config purposes.
        /// </summary>
        public ICyExtOptionControl_v1 PropertyPage { get { return null; } }

        /// <summary>
        /// Gets the GUID for the <see cref="PropertyPage"/>.
        /// </summary>
        public Guid PropertiesGuid { get { return m_guid; } }

        /// <summary>
        /// Initialize the plugin.
        /// </summary>
        /// <param name="mgr"></param>
        /// <returns></returns>
        public CyCustErr InitPlugin(ICySCCMgr mgr)
        {
            return CyCustErr.OK;
        }

        /// <summary>
        /// Gets and sets settings for the plugin.
        /// </summary>
        public System.Collections.Generic.IDictionary<string, string> PropertySettings
        {
            get { return m_properties; }
            // A copy is stored so that later changes to the caller's dictionary don't affect this
            // plugin. A null value makes the Dictionary constructor throw an
            // ArgumentNullException.
            set { m_properties = new Dictionary<string, string>(value); }
        }

        /// <summary>
        /// Renames a directory in source control.
        /// </summary>
        /// <param name="curCanName">The current full path.</param>
        /// <param name="newDirName">The new full path post-rename.</param>
        /// <returns>The outcome of the rename.</returns>
        public CyCustErr RenameDir(string curCanName, string newDirName)
        {
            int count = 0;
            // An exact, case-sensitive match is a no-op. A name that differs only in case still
            // goes on to the rename.
            if (curCanName == newDirName)
                return CyCustErr.Ok;

            // The first attempt is followed by up to 5 retries, so there are at most 6 attempts in
            // all. There is a pause of about 100 ms after each retry, so repeated failures cost
            // roughly 500 ms.
            CyErr err = TryRenameDir(curCanName, newDirName);
            while (err.IsNotOk && count < 5)
            {
                err = TryRenameDir(curCanName, newDirName);
                Thread.Sleep(100);
                count++;
            }

            if (err.IsOk)
                return CyCustErr.Ok;
            // After the retries run out, the last attempt's error is returned.
            return CyCustHost.CreateCyCustErr(err);
        }

        /// <summary>
        /// A helper method to work around a bug in the FileSystemWatcher.  We can't move
        /// a directory to itself to change the case of the directory name.  So workaround this
        /// by first moving to a random name and then moving back to intended name.
        /// </summary>
        /// <param name="oldName">Full path of directory to rename.</param>
        /// <param name="newName">New path of directory to rename.</param>
        /// <returns>CyErr indicating the status of the operation.</returns>
        private static CyErr TryRenameDir(string oldName, string newName)
        {
            // An exact match needs no work.
            if (oldName == newName)
                return CyErr.Ok;

            // For a case-only change, such as "Src" to "src", the directory is moved to a
            // temporary sibling name and then to the target. A direct move of a directory onto
            // itself can't change the letter case.
            if(oldName.Equals(newName, StringComparison.OrdinalIgnoreCase))
            {
                CyErr err;
                string dirName;
                // The temporary name must sit in the same parent directory so that both moves stay
                // within one folder.
                if ((err = CyBasicPath.GetDirectoryName(oldName, out dirName)).IsNotOk)
                    return err;

                string randomName;
                // Random names are retried until no file or directory with that name exists, so
                // the move never collides with an existing entry.
                do
                {
                    if ((err = CyBasicPath.Combine(dirName, Path.GetRandomFileName(), out randomName)).IsNotOk)
                        return err;
                } while (File.Exists(randomName) || Directory.Exists(randomName));

                // If the first move fails, the directory is still under its old name and nothing
                // needs undoing.
                if ((err = CyDirectory.Move(oldName, randomName)).IsNotOk)
                    return err;
                // If the second move fails, the directory is moved back to the old name so it
                // isn't left under the random name. The returned error is still the one from the
                // second move.
                if ((err = CyDirectory.Move(randomName, newName)).IsNotOk)
                    CyDirectory.Move(randomName, oldName);
                return err;
            }

            // Names that differ other than by case are moved directly.
            return CyDirectory.Move(oldName, newName);
        }

        #endregion

        #region Member variables

        /// <summary>
        /// This fixed GUID is what PropertiesGuid reports, so it must stay the same from run to
        /// run.
        /// </summary>
        private readonly Guid m_guid = new Guid("0FF6603C-550E-4cfa-BCE3-D5D691486FC0");
        private Dictionary<string, string> m_properties;

        #endregion
    }
}
