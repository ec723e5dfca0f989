namespace NorleNo.Common.ProjMgmt {
    using System;
    using System.Collections.Generic;
    using NorleNo.Common.Base;
    using CyDialogResult = NorleNo.Common.Base.CyStsMsgDisp.CyDialogResult;
    
    /// <summary>
    ///  Contains messages from the ProjMgmt assembly.
    /// </summary>
    public static partial class prj
    {
        internal static CyDialogResult M0082(CyStsMsgMgr msgMgr, string msg)
        {
            string defaultText = "The build setting value you have provided is invalid: ({0}). You may enter a different value or accept the current value of the setting.";
            string DefaultSummary = "When an invalid build setting is provided, that value will be ignored and the property will have its original value restored.";
            string summary = msgMgr.GetLocalizedSummary("prj", "M0082", defaultText);
            string desc = msgMgr.GetLocalizedDesc("prj", "M0082", DefaultSummary);
            string text = string.Format(summary, msg);
            CyDocLoc docLoc;
            string output = msgMgr.CyFormatMsg(out docLoc, "prj", "M0082", CyStsMsgFormat.TEXT, text);
            return msgMgr.ShowMsg("prj", "M0082", output, text, desc, null, CyStsMsgLevel.EXPERT, CyStsMsgType.ERROR, CyStsMsgResult.OK, docLoc, null, null, null, null, null);
        }
        /// <summary>
        ///  
        /// <para>Invalid build property value.</para>
        /// </summary>
        /// <param name="msgMgr">Message manager.</param>
        /// <param name="msg">The invalid build setting message.</param>
        /// <returns>A dialog box result.</returns>
        internal static CyDialogResult InvalidPropValue(CyStsMsgMgr msgMgr, string msg)
        {
            return M0082(msgMgr, msg);
        }
        /// <summary>
        ///  The file cannot be modified due to the permissions on the file.
        ///  Files set as read-only or locked by the operating system are normal causes of this message.
        /// </summary>
        /// <param name="msgMgr">Message manager.</param>
        /// <param name="file">The file in question.</param>
        /// <param name="error">The error encountered while trying to modify the given file.</param>
        /// <returns>A dialog box result.</returns>
        public static CyDialogResult M0084(CyStsMsgMgr msgMgr, string file, string error)
        {
            string defaultText = "\"{0}\" cannot be modified because you don't have permission: ({1}). Change the permissions and retry this action.";
            string DefaultSummary = "When you do not have permission to modify files, the application will not be able to save their state.";
            string summary = msgMgr.GetLocalizedSummary("prj", "M0084", defaultText);
            string desc = msgMgr.GetLocalizedDesc("prj", "M0084", DefaultSummary);
            string text = string.Format(summary, file, error);
            CyDocLoc docLoc;
            string output = msgMgr.CyFormatMsg(out docLoc, "prj", "M0084", CyStsMsgFormat.TEXT, text);
            return msgMgr.ShowMsg("prj", "M0084", output, text, desc, null, CyStsMsgLevel.EXPERT, CyStsMsgType.QUESTION, CyStsMsgResult.OK, docLoc, null, null, null, null, null);
        }
        /// <summary>
        ///  
        /// <para>Permission denied modifying file.</para>
        /// </summary>
        /// <param name="msgMgr">Message manager.</param>
        /// <param name="file">The file in question.</param>
        /// <param name="error">The error encountered while trying to modify the given file.</param>
        /// <returns>A dialog box result.</returns>
        public static CyDialogResult PermissionDenied(CyStsMsgMgr msgMgr, string file, string error)
        {
            return M0084(msgMgr, file, error);
        }
        internal static CyDialogResult M0085(CyStsMsgMgr msgMgr, string item, string parent, string error)
        {
            string defaultText = "Cannot remove \"{0}\" from \"{1}\": ({2}). Address the error and try again.";
            string DefaultSummary = "If this application cannot remove an item, then the action is completely aborted.";
            string summary = msgMgr.GetLocalizedSummary("prj", "M0085", defaultText);
            string desc = msgMgr.GetLocalizedDesc("prj", "M0085", DefaultSummary);
            string text = string.Format(summary, item, parent, error);
            CyDocLoc docLoc;
            string output = msgMgr.CyFormatMsg(out docLoc, "prj", "M0085", CyStsMsgFormat.TEXT, text);
            return msgMgr.ShowMsg("prj", "M0085", output, text, desc, null, CyStsMsgLevel.EXPERT, CyStsMsgType.ERROR, CyStsMsgResult.OK, docLoc, null, null, null, null, null);
        }
        /// <summary>
        /// 
        /// <para>Failed removing item from parent.</para>
        /// </summary>
        /// <param name="msgMgr">Message manager.</param>
        /// <param name="item">The item.</param>
        /// <param name="parent">The parent.</param>
        /// <param name="error">The error.</param>
        /// <returns>A dialog box result.</returns>
        internal static CyDialogResult FailedRemovingItem(CyStsMsgMgr msgMgr, string item, string parent, string error)
        {
            return M0085(msgMgr, item, parent, error);
        }
        internal static CyDialogResult M0087(CyStsMsgMgr msgMgr, string project, string files)
        {
            string defaultText = "\n      The project \"{0}\" cannot be built because one or more of its output files are read-only. The following files are marked read-only:\n      {1}\n    ";
            string DefaultSummary = "Change the permissions of the output files to writable and build the project again.";
            string summary = msgMgr.GetLocalizedSummary("prj", "M0087", defaultText);
            string desc = msgMgr.GetLocalizedDesc("prj", "M0087", DefaultSummary);
            string text = string.Format(summary, project, files);
            CyDocLoc docLoc;
            string output = msgMgr.CyFormatMsg(out docLoc, "prj", "M0087", CyStsMsgFormat.TEXT, text);
            return msgMgr.ShowMsg("prj", "M0087", output, text, desc, null, CyStsMsgLevel.EXPERT, CyStsMsgType.ERROR, CyStsMsgResult.OK, docLoc, null, null, null, null, null);
        }
        /// <summary>
        ///  
        /// <para>Build products are or have become read-only.</para>
        /// </summary>
        /// <param name="msgMgr">Message manager.</param>
        /// <param name="project">The project.</param>
        /// <param name="files">The files.</param>
        /// <returns>A dialog box result.</returns>
        internal static CyDialogResult BuildProductsReadOnly(CyStsMsgMgr msgMgr, string project, string files)
        {
            return M0087(msgMgr, project, files);
        }
        internal static CyDialogResult M0088(CyStsMsgMgr msgMgr, string item, string ext)
        {
            string defaultText = "The component item \"{0}\" cannot have the restricted extension \"{1}\". This extension is reserved for internal uses.";
            string DefaultSummary = "Change the extension of the file you are trying to create.";
            string summary = msgMgr.GetLocalizedSummary("prj", "M0088", defaultText);
            string desc = msgMgr.GetLocalizedDesc("prj", "M0088", DefaultSummary);
            string text = string.Format(summary, item, ext);
            CyDocLoc docLoc;
            string output = msgMgr.CyFormatMsg(out docLoc, "prj", "M0088", CyStsMsgFormat.TEXT, text);
            return msgMgr.ShowMsg("prj", "M0088", output, text, desc, null, CyStsMsgLevel.EXPERT, CyStsMsgType.ERROR, CyStsMsgResult.OK, docLoc, null, null, null, null, null);
        }
        /// <summary>
        ///  
        /// <para>Component extension is restricted.</para>
        /// </summary>
        /// <param name="msgMgr">Message manager.</param>
        /// <param name="item">The item.</param>
        /// <param name="ext">The extension.</param>
        /// <returns>A dialog box result.</returns>
        internal static CyDialogResult ComponentExtensionRestricted(CyStsMsgMgr msgMgr, string item, string ext)
        {
            return M0088(msgMgr, item, ext);
        }
        internal static CyDialogResult M0093(CyStsMsgMgr msgMgr, string msgSrcFile, string file, string errMsg, string productName)
        {
            string defaultText = "{2} needed to change the name of the \"{0}\" file: ({1}).";
            string DefaultSummary = "\r\n      A file that is restricted to have the same name as its parent project failed to rename its associated\r\n      file on disk. Because of the rename failure, the rename has been aborted for this file and is now in an unexpected state.\r\n    ";
            string summary = msgMgr.GetLocalizedSummary("prj", "M0093", defaultText);
            string desc = msgMgr.GetLocalizedDesc("prj", "M0093", DefaultSummary);
            string text = string.Format(summary, file, errMsg, productName);
            CyDocLoc docLoc;
            string output = msgMgr.CyFormatMsg(out docLoc, "prj", "M0093", CyStsMsgFormat.TEXT_1_CLOC, text, msgSrcFile);
            return msgMgr.ShowMsg("prj", "M0093", output, text, desc, null, CyStsMsgLevel.EXPERT, CyStsMsgType.ERROR, CyStsMsgResult.OK, docLoc, null, null, null, null, null);
        }
        /// <summary>
        ///  
        /// <para>Failed to rename restricted file name on disk.</para>
        /// </summary>
        /// <param name="msgMgr">Message manager.</param>
        /// <param name="msgSrcFile">Message source file.</param>
        /// <param name="file">The file.</param>
        /// <param name="errMsg">The error message.</param>
        /// <param name="productName">Design entry product name.</param>
        /// <returns>A dialog box result.</returns>
        internal static CyDialogResult CannotRenameRestrictedFileOnDisk(CyStsMsgMgr msgMgr, string msgSrcFile, string file, string errMsg, string productName)
        {
            return M0093(msgMgr, msgSrcFile, file, errMsg, productName);
        }
        internal static CyDialogResult M0090(CyStsMsgMgr msgMgr, string itemName, string errMsg, string productName)
        {
            string defaultText = "{2} could not create \"{0}\": ({1}).";
            string DefaultSummary = "Address the error specified in this message and retry creating the item.";
            string summary = msgMgr.GetLocalizedSummary("prj", "M0090", defaultText);
            string desc = msgMgr.GetLocalizedDesc("prj", "M0090", DefaultSummary);
            string text = string.Format(summary, itemName, errMsg, productName);
            CyDocLoc docLoc;
            string output = msgMgr.CyFormatMsg(out docLoc, "prj", "M0090", CyStsMsgFormat.TEXT, text);
            return msgMgr.ShowMsg("prj", "M0090", output, text, desc, null, CyStsMsgLevel.EXPERT, CyStsMsgType.ERROR, CyStsMsgResult.OK, docLoc, null, null, null, null, null);
        }
        /// <summary>
        ///  
        /// <para>Item creation failed.</para>
        /// </summary>
        /// <param name="msgMgr">Message manager.</param>
        /// <param name="itemName"> Name of the item.</param>
        /// <param name="errMsg">The error message.</param>
        /// <param name="productName">Design entry product name.</param>
        /// <returns>A dialog box result.</returns>
        internal static CyDialogResult ItemCreationFailed(CyStsMsgMgr msgMgr, string itemName, string errMsg, string productName)
        {
            return M0090(msgMgr, itemName, errMsg, productName);
        }
        internal static CyDialogResult M0094(CyStsMsgMgr msgMgr, string msgSrcFile, string errMsg)
        {
            string defaultText = "The design wide resource file has unexpected errors: ({0}).";
            string DefaultSummary = "Information in the design wide resource file may have been lost. Contact Customer Support for help on this issue.";
            string summary = msgMgr.GetLocalizedSummary("prj", "M0094", defaultText);
            string desc = msgMgr.GetLocalizedDesc("prj", "M0094", DefaultSummary);
            string text = string.Format(summary, errMsg);
            CyDocLoc docLoc;
            string output = msgMgr.CyFormatMsg(out docLoc, "prj", "M0094", CyStsMsgFormat.TEXT_1_CLOC, text, msgSrcFile);
            return msgMgr.ShowMsg("prj", "M0094", output, text, desc, null, CyStsMsgLevel.EXPERT, CyStsMsgType.ERROR, CyStsMsgResult.OK, docLoc, null, null, null, null, null);
        }
        /// <summary>
        ///  
        /// <para>Design wide resource file contains semantic errors.</para>
        /// </summary>
        /// <param name="msgMgr">Message manager.</param>
        /// <param name="msgSrcFile">Message source file.</param>
        /// <param name="errMsg">The error message.</param>
        /// <returns>A dialog box result.</returns>
        internal static CyDialogResult DesignWideResourceFileHasErrors(CyStsMsgMgr msgMgr, string msgSrcFile, string errMsg)
        {
            return M0094(msgMgr, msgSrcFile, errMsg);
        }
        /// <summary>
        ///  
        /// <para>The given file already exists on disk.</para>
        /// </summary>
        /// <param name="msgMgr">Message manager.</param>
        /// <param name="filename">The file name.</param>
        /// <param name="filePath">The full file path.</param>
        /// <returns>A dialog box result.</returns>
        public static CyDialogResult M0110(CyStsMsgMgr msgMgr, string filename, string filePath)
        {
            string defaultText = "The file \"{0}\" already exists. Press OK to overwrite. Full path: \"{1}\".";
            string DefaultSummary = "The given file already exists on disk. Overwriting will replace existing file with new file.";
            string summary = msgMgr.GetLocalizedSummary("prj", "M0110", defaultText);
            string desc = msgMgr.GetLocalizedDesc("prj", "M0110", DefaultSummary);
            string text = string.Format(summary, filename, filePath);
            CyDocLoc docLoc;
            string output = msgMgr.CyFormatMsg(out docLoc, "prj", "M0110", CyStsMsgFormat.TEXT, text);
            return msgMgr.ShowMsg("prj", "M0110", output, text, desc, null, CyStsMsgLevel.EXPERT, CyStsMsgType.QUESTION, CyStsMsgResult.OK_CANCEL, docLoc, null, null, null, null, null);
        }
        /// <summary>
        /// 
        /// <para>The file already exists.</para>
        /// </summary>
        /// <param name="msgMgr">Message manager.</param>
        /// <param name="filename">The file name.</param>
        /// <param name="filePath">The full file path.</param>
        /// <returns>A dialog box result.</returns>
        public static CyDialogResult FileAlreadyExistsOverwrite(CyStsMsgMgr msgMgr, string filename, string filePath)
        {
            return M0110(msgMgr, filename, filePath);
        }
        internal static CyDialogResult M0095(CyStsMsgMgr msgMgr, string item, string msg)
        {
            string defaultText = "The copy of item \"{0}\" failed: ({1}).";
            string DefaultSummary = "Address the error in the message and then retry the copy operation.";
            string summary = msgMgr.GetLocalizedSummary("prj", "M0095", defaultText);
            string desc = msgMgr.GetLocalizedDesc("prj", "M0095", DefaultSummary);
            string text = string.Format(summary, item, msg);            
            CyDocLoc docLoc;
            string output = msgMgr.CyFormatMsg(out docLoc, "prj", "M0095", CyStsMsgFormat.TEXT, text);
            return msgMgr.ShowMsg("prj", "M0095", output, text, desc, null, CyStsMsgLevel.EXPERT, CyStsMsgType.ERROR, CyStsMsgResult.OK, docLoc, null, null, null, null, null);
        }
        /// <summary>
        /// 
        /// <para>Failed to copy one or more items.</para>
        /// </summary>
        /// <param name="msgMgr">Message manager.</param>
        /// <param name="item">The item name.</param>
        /// <param name="msg">The error message.</param>
        /// <returns>A dialog box result.</returns>
        internal static CyDialogResult CopyFailed(CyStsMsgMgr msgMgr, string item, string msg)
        {
            return M0095(msgMgr, item, msg);
        }
        internal static CyDialogResult M0096(CyStsMsgMgr msgMgr, string pasteItemName, string destItemName, string msg)
        {
            string defaultText = "Unable to paste \"{0}\" to \"{1}\": ({2}).";
            string DefaultSummary = "Address the paste error and retry the paste.";
            string summary = msgMgr.GetLocalizedSummary("prj", "M0096", defaultText);
            string desc = msgMgr.GetLocalizedDesc("prj", "M0096", DefaultSummary);
            string text = string.Format(summary, pasteItemName, destItemName, msg);            
            CyDocLoc docLoc;
            string output = msgMgr.CyFormatMsg(out docLoc, "prj", "M0096", CyStsMsgFormat.TEXT, text);
            return msgMgr.ShowMsg("prj", "M0096", output, text, desc, null, CyStsMsgLevel.EXPERT, CyStsMsgType.ERROR, CyStsMsgResult.OK, docLoc, null, null, null, null, null);
        }
        /// <summary>
        ///  
        /// <para>Paste failed.</para>
        /// </summary>
        /// <param name="msgMgr">Message manager.</param>
        /// <param name="pasteItemName">Paste item name.</param>
        /// <param name="destItemName">Destination item name.</param>
        /// <param name="msg">The error message.</param>
        /// <returns>A dialog box result.</returns>
        internal static CyDialogResult PasteFailed(CyStsMsgMgr msgMgr, string pasteItemName, string destItemName, string msg)
        {
            return M0096(msgMgr, pasteItemName, destItemName, msg);
        }
        internal static CyDialogResult M0097(CyStsMsgMgr msgMgr, string file)
        {
            string defaultText = "This project or workspace already contains a file named \"{0}\". Would you like to keep the current file?";
            string DefaultSummary = "Answering yes to this message will result in the currently existing file to be added to the project/workspace, answering no will cause the existing file to be overwritten with the pasted file and canceling will abort the paste.";
            string summary = msgMgr.GetLocalizedSummary("prj", "M0097", defaultText);
            string desc = msgMgr.GetLocalizedDesc("prj", "M0097", DefaultSummary);
            string text = string.Format(summary, file);
            CyDocLoc docLoc;
            string output = msgMgr.CyFormatMsg(out docLoc, "prj", "M0097", CyStsMsgFormat.TEXT, text);
            return msgMgr.ShowMsg("prj", "M0097", output, text, desc, null, CyStsMsgLevel.EXPERT, CyStsMsgType.QUESTION, CyStsMsgResult.YES_NO_CANCEL, docLoc, null, null, null, null, null);
        }
        /// <summary>
        ///  
        /// <para>File being pasted is a duplicate</para>
        /// </summary>
        /// <param name="msgMgr">Message manager.</param>
        /// <param name="file">The file.</param>
        /// <returns>A dialog box result.</returns>
        internal static CyDialogResult PasteDuplicateFile(CyStsMsgMgr msgMgr, string file)
        {
            return M0097(msgMgr, file);
        }
        internal static CyDialogResult M0100(CyStsMsgMgr msgMgr, string proj, string err)
        {
            string defaultText = "The project \"{0}\" cannot be used as a component import source: ({1}).";
            string DefaultSummary = "The selected source project has a problem. You should address this error and then retry the import operation.";
            string summary = msgMgr.GetLocalizedSummary("prj", "M0100", defaultText);
            string desc = msgMgr.GetLocalizedDesc("prj", "M0100", DefaultSummary);
            string text = string.Format(summary, proj, err);
            CyDocLoc docLoc;
            string output = msgMgr.CyFormatMsg(out docLoc, "prj", "M0100", CyStsMsgFormat.TEXT, text);
            return msgMgr.ShowMsg("prj", "M0100", output, text, desc, null, CyStsMsgLevel.EXPERT, CyStsMsgType.ERROR, CyStsMsgResult.OK, docLoc, null, null, null, null, null);
        }
        /// <summary>
        /// 
        /// <para>Source project is unavailable for import.</para>
        /// </summary>
        /// <param name="msgMgr">Message manager.</param>
        /// <param name="proj">The project.</param>
        /// <param name="err">The error.</param>
        /// <returns>A dialog box result.</returns>
        internal static CyDialogResult SourceProjUnavailable(CyStsMsgMgr msgMgr, string proj, string err)
        {
            return M0100(msgMgr, proj, err);
        }
        internal static CyDialogResult M0101(CyStsMsgMgr msgMgr, string folder)
        {
            string defaultText = "The folder \"{0}\" already exists on disk. Would you like to overwrite the existing folder?";
            string DefaultSummary = "If you answer yes to this message the existing folder will be removed and replaced with the new folder, if you answer no the operation will be canceled.";
            string summary = msgMgr.GetLocalizedSummary("prj", "M0101", defaultText);
            string desc = msgMgr.GetLocalizedDesc("prj", "M0101", DefaultSummary);
            string text = string.Format(summary, folder);
            CyDocLoc docLoc;
            string output = msgMgr.CyFormatMsg(out docLoc, "prj", "M0101", CyStsMsgFormat.TEXT, text);
            return msgMgr.ShowMsg("prj", "M0101", output, text, desc, null, CyStsMsgLevel.EXPERT, CyStsMsgType.ERROR, CyStsMsgResult.YES_NO, docLoc, null, null, null, null, null);
        }
        /// <summary>
        ///  
        /// <para>Folder exists on disk.</para>
        /// </summary>
        /// <param name="msgMgr">Message manager.</param>
        /// <param name="folder">The folder.</param>
        /// <returns>A dialog box result.</returns>
        internal static CyDialogResult FolderExistsOnDiskOverwrite(CyStsMsgMgr msgMgr, string folder)
        {
            return M0101(msgMgr, folder);
        }
        internal static CyDialogResult M0102(CyStsMsgMgr msgMgr, string comp, string err)
        {
            string defaultText = "The component import of \"{0}\" failed: ({1}).";
            string DefaultSummary = "Address the displayed error and retry the import operation.";
            string summary = msgMgr.GetLocalizedSummary("prj", "M0102", defaultText);
            string desc = msgMgr.GetLocalizedDesc("prj", "M0102", DefaultSummary);
            string text = string.Format(summary, comp, err);
            CyDocLoc docLoc;
            string output = msgMgr.CyFormatMsg(out docLoc, "prj", "M0102", CyStsMsgFormat.TEXT, text);
            return msgMgr.ShowMsg("prj", "M0102", output, text, desc, null, CyStsMsgLevel.EXPERT, CyStsMsgType.ERROR, CyStsMsgResult.OK, docLoc, null, null, null, null, null);
        }
        /// <summary>
        ///  
        /// <para>Component import failed.</para>
        /// </summary>
        /// <param name="msgMgr">Message manager.</param>
        /// <param name="comp">The component name.</param>
        /// <param name="err">The error message.</param>
        /// <returns>A dialog box result.</returns>
        internal static CyDialogResult ImportFailed(CyStsMsgMgr msgMgr, string comp, string err)
        {
            return M0102(msgMgr, comp, err);
        }
        internal static CyDialogResult M0112(CyStsMsgMgr msgMgr, string dep, string proj, string err)
        {
            string defaultText = "The load of the dependency \"{0}\" failed: ({2}). The project \"{1}\" will not be able to access Components from the dependency.";
            string DefaultSummary = "Address the error so that the dependency may be loaded or remove the dependency from the project's dependency list.";
            string summary = msgMgr.GetLocalizedSummary("prj", "M0112", defaultText);
            string desc = msgMgr.GetLocalizedDesc("prj", "M0112", DefaultSummary);
            string text = string.Format(summary, dep, proj, err);
            CyDocLoc docLoc;
            string output = msgMgr.CyFormatMsg(out docLoc, "prj", "M0112", CyStsMsgFormat.TEXT, text);
            return msgMgr.ShowMsg("prj", "M0112", output, text, desc, null, CyStsMsgLevel.EXPERT, CyStsMsgType.QUESTION, CyStsMsgResult.OK, docLoc, null, null, null, null, null);
        }
        /// <summary>
        ///  
        /// <para>Library dependency failed to load.</para>
        /// </summary>
        /// <param name="msgMgr">Message manager.</param>
        /// <param name="dep">The dependency.</param>
        /// <param name="proj">The project.</param>
        /// <param name="err">The error.</param>
        /// <returns>A dialog box result.</returns>
        internal static CyDialogResult LibraryDependencyLoadFailed(CyStsMsgMgr msgMgr, string dep, string proj, string err)
        {
            return M0112(msgMgr, dep, proj, err);
        }
        internal static CyDialogResult M0113(CyStsMsgMgr msgMgr, string item, string err)
        {
            string defaultText = "The cut of item \"{0}\" failed: ({1}).";
            string DefaultSummary = "Unable to cut the given item. Address the given error and retry the cut operation.";
            string summary = msgMgr.GetLocalizedSummary("prj", "M0113", defaultText);
            string desc = msgMgr.GetLocalizedDesc("prj", "M0113", DefaultSummary);
            string text = string.Format(summary, item, err);
            CyDocLoc docLoc;
            string output = msgMgr.CyFormatMsg(out docLoc, "prj", "M0113", CyStsMsgFormat.TEXT, text);
            return msgMgr.ShowMsg("prj", "M0113", output, text, desc, null, CyStsMsgLevel.EXPERT, CyStsMsgType.ERROR, CyStsMsgResult.OK, docLoc, null, null, null, null, null);
        }
        /// <summary>
        /// 
        /// <para>Failed to cut one or more items.</para>
        /// </summary>
        /// <param name="msgMgr">Message manager.</param>
        /// <param name="item">The item name.</param>
        /// <param name="err">The error.</param>
        /// <returns>A dialog box result.</returns>
        internal static CyDialogResult CutFailed(CyStsMsgMgr msgMgr, string item, string err)
        {
            return M0113(msgMgr, item, err);
        }
        internal static CyDialogResult M0114(CyStsMsgMgr msgMgr)
        {
            string defaultText = "The given name is empty; you need supply a valid name.";
            string DefaultSummary = "Files and folders cannot have empty names.";
            string summary = msgMgr.GetLocalizedSummary("prj", "M0114", defaultText);
            string desc = msgMgr.GetLocalizedDesc("prj", "M0114", DefaultSummary);
            string text = string.Format(summary);
            CyDocLoc docLoc;
            string output = msgMgr.CyFormatMsg(out docLoc, "prj", "M0114", CyStsMsgFormat.TEXT, text);
            return msgMgr.ShowMsg("prj", "M0114", output, text, desc, null, CyStsMsgLevel.EXPERT, CyStsMsgType.ERROR, CyStsMsgResult.OK, docLoc, null, null, null, null, null);
        }
        /// <summary>
        ///  
        /// The given name is empty; you need supply a valid name.
        /// </summary>
        /// <param name="msgMgr">Message manager.</param>
        /// <returns>A dialog box result.</returns>
        internal static CyDialogResult EmptyName(CyStsMsgMgr msgMgr)
        {
            return M0114(msgMgr);
        }
        internal static CyDialogResult M0115(CyStsMsgMgr msgMgr, string item)
        {
            string defaultText = "The file \"{0}\" cannot be opened. Would you like to remove it from recent project list?";
            string DefaultSummary = "If you answer yes, the given item will no longer be listed in the recently used list, if you answer no it will remain in the list.";
            string summary = msgMgr.GetLocalizedSummary("prj", "M0115", defaultText);
            string desc = msgMgr.GetLocalizedDesc("prj", "M0115", DefaultSummary);
            string text = string.Format(summary, item);
            CyDocLoc docLoc;
            string output = msgMgr.CyFormatMsg(out docLoc, "prj", "M0115", CyStsMsgFormat.TEXT, text);
            return msgMgr.ShowMsg("prj", "M0115", output, text, desc, null, CyStsMsgLevel.EXPERT, CyStsMsgType.ERROR, CyStsMsgResult.YES_NO, docLoc, null, null, null, null, null);
        }
        /// <summary>
        /// 
        /// <para>Remove from recently used list.</para>
        /// </summary>
        /// <param name="msgMgr">Message manager.</param>
        /// <param name="item">The item.</param>
        /// <returns>A dialog box result.</returns>
        internal static CyDialogResult RemoveFromRecentlyUsedList(CyStsMsgMgr msgMgr, string item)
        {
            return M0115(msgMgr, item);
        }
        internal static CyDialogResult M0116(CyStsMsgMgr msgMgr)
        {
            string defaultText = "Cannot add the selected project. A project with that name already exists in the workspace.";
            string DefaultSummary = "Workspaces are not allowed to contain more than one project with the same name. Choose a different name or rename the existing project.";
            string summary = msgMgr.GetLocalizedSummary("prj", "M0116", defaultText);
            string desc = msgMgr.GetLocalizedDesc("prj", "M0116", DefaultSummary);
            string text = string.Format(summary);
            CyDocLoc docLoc;
            string output = msgMgr.CyFormatMsg(out docLoc, "prj", "M0116", CyStsMsgFormat.TEXT, text);
            return msgMgr.ShowMsg("prj", "M0116", output, text, desc, null, CyStsMsgLevel.EXPERT, CyStsMsgType.ERROR, CyStsMsgResult.OK, docLoc, null, null, null, null, null);
        }
        /// <summary>
        ///  
        /// <para>Cannot add project name which is duplicate.</para>
        /// </summary>
        /// <param name="msgMgr">Message manager.</param>
        /// <returns>A dialog box result.</returns>
        internal static CyDialogResult CannotAddDupProject(CyStsMsgMgr msgMgr)
        {
            return M0116(msgMgr);
        }
        /// <summary>
        ///  
        /// <para>Build has produced one or more errors.</para>
        /// </summary>
        /// <param name="set">The message notice set.</param>
        /// <param name="projectID">The project ID.</param>
        /// <param name="agent">The message agent (just about anything could be sent here).</param>
        /// <param name="locs">Locations where this prompt occurred.</param>
        /// <param name="error">The display error text.</param>
        /// <returns>The CyStsMsg instance.</returns>
        public static CyStsMsg M0120(CyStsMsgNoticeSet set, Nullable<Guid> projectID, object agent, IEnumerable<CyDocLoc> locs, string error)
        {
            CyStsMsgMgr msgMgr = set.MsgMgr;
            string defaultText = "Build error: {0}";
            string DefaultSummary = "Address the error(s) specified in this message and rebuild the project.";
            string summary = msgMgr.GetLocalizedSummary("prj", "M0120", defaultText);
            string desc = msgMgr.GetLocalizedDesc("prj", "M0120", DefaultSummary);
            string text = string.Format(summary, error);
            CyDocLoc docLoc;
            string output = msgMgr.CyFormatMsg(out docLoc, "prj", "M0120", CyStsMsgFormat.TEXT, text);
            return msgMgr.ShowNotice(set, projectID, "prj", "M0120", text, desc, locs, agent, CyStsMsgLevel.EXPERT, CyStsMsgType.ERROR);
        }
        /// <summary>
        ///  
        /// <para>Build has produced one or more errors.</para>
        /// </summary>
        /// <param name="set">The message notice set.</param>
        /// <param name="projectID">The project ID.</param>
        /// <param name="agent">The message agent (just about anything could be sent here).</param>
        /// <param name="locs">Locations where this prompt occurred.</param>
        /// <param name="error">The display error text.</param>
        /// <returns>The CyStsMsg instance.</returns>
        public static CyStsMsg BuildError(this CyStsMsgNoticeSet set, Nullable<Guid> projectID, object agent, IEnumerable<CyDocLoc> locs, string error)
        {
            return M0120(set, projectID, agent, locs, error);
        }
        public static CyStsMsg M0121(CyStsMsgNoticeSet set, Nullable<Guid> projectID, object agent, IEnumerable<CyDocLoc> locs, string warning)
        {
            CyStsMsgMgr msgMgr = set.MsgMgr;
            string defaultText = "{0}";
            string DefaultSummary = "Address the error(s) specified in this message and attempt the action again.";
            string summary = msgMgr.GetLocalizedSummary("prj", "M0121", defaultText);
            string desc = msgMgr.GetLocalizedDesc("prj", "M0121", DefaultSummary);
            string text = string.Format(summary, warning);
            CyDocLoc docLoc;
            string output = msgMgr.CyFormatMsg(out docLoc, "prj", "M0121", CyStsMsgFormat.TEXT, text);
            return msgMgr.ShowNotice(set, projectID, "prj", "M0121", text, desc, locs, agent, CyStsMsgLevel.EXPERT, CyStsMsgType.WARNING);
        }   
        /// <summary>
        ///  
        /// <para>Build has produced one or more warnings.</para>
        /// </summary>
        /// <param name="set">The message notice set.</param>
        /// <param name="projectID">The project ID.</param>
        /// <param name="agent">The message agent (just about anything could be sent here).</param>
        /// <param name="locs">Locations where this prompt occurred.</param>
        /// <param name="warning">The warning.</param>
        /// <returns>The CyStsMsg instance.</returns>
        public static CyStsMsg BuildWarning(CyStsMsgNoticeSet set, Nullable<Guid> projectID, object agent, IEnumerable<CyDocLoc> locs, string warning)
        {
            return M0121(set, projectID, agent, locs, warning);
        }        
    }
}
