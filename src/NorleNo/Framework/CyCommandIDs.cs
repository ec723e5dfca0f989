/*
 * Holds the IDs of the framework's standard commands as static fields. Each ID is obtained from
 * CyCommandID.ObtainID with a category string and a command name. The fields are set in
 * declaration order when the class is first used. For example, CyDocumentWindow builds its tab
 * menu from FileClose, FileSave, WindowCloseAllButThis and the tab-group IDs here, and registers
 * handlers against the IDs.
 */
using System;

namespace NorleNo.Framework
{
    /// <summary>
    /// IDs of the framework's standard commands, shared by the framework (which creates the
    /// commands) and the plugins (which register handlers for them).
    /// </summary>
    public static class CyCommandIDs
    {
        /// <summary>
        /// Category strings passed as the first argument. Edit Advanced and Edit Outlining are
        /// separate categories, not command names inside Edit.
        /// </summary>
        private const string File = "File";
        private const string Edit = "Edit";
        private const string EditAdv = "Edit Advanced";
        private const string EditOut = "Edit Outlining";
        private const string View = "View";
        private const string Window = "Window";

        /// <summary>
        /// Only the two strings reach ObtainID. Renaming a field leaves the pair it asks for
        /// unchanged, while editing a string changes the pair requested.
        /// </summary>
        public static readonly CyCommandID FileNew = CyCommandID.ObtainID(File, "New");
        public static readonly CyCommandID FileOpen = CyCommandID.ObtainID(File, "Open");
        public static readonly CyCommandID FileClose = CyCommandID.ObtainID(File, "Close");
        public static readonly CyCommandID FileSave = CyCommandID.ObtainID(File, "Save");
        public static readonly CyCommandID FileSaveAs = CyCommandID.ObtainID(File, "Save As");
        public static readonly CyCommandID FileSaveAll = CyCommandID.ObtainID(File, "Save All");
        public static readonly CyCommandID FilePrint = CyCommandID.ObtainID(File, "Print");
        public static readonly CyCommandID FilePrintPreview = CyCommandID.ObtainID(File, "Print Preview");
        /// <summary>
        /// This page-setup ID is in the File category even though its field name begins with Print.
        /// </summary>
        public static readonly CyCommandID PrintPageSetup = CyCommandID.ObtainID(File, "Page Setup");
        public static readonly CyCommandID FileRecentFiles = CyCommandID.ObtainID(File, "Recent Files");
        public static readonly CyCommandID FileExit = CyCommandID.ObtainID(File, "Exit");

        /// <summary>
        /// Field names and command names differ in places. FindTypeID asks for "Find Type", and
        /// EditToggleBookmarkId asks for "Toggle Bookmark". When matching a command by its text, go
        /// by the string, not the field name.
        /// </summary>
        public static readonly CyCommandID EditUndo = CyCommandID.ObtainID(Edit, "Undo");
        public static readonly CyCommandID EditRedo = CyCommandID.ObtainID(Edit, "Redo");
        public static readonly CyCommandID EditCut = CyCommandID.ObtainID(Edit, "Cut");
        public static readonly CyCommandID EditCopy = CyCommandID.ObtainID(Edit, "Copy");
        public static readonly CyCommandID EditPaste = CyCommandID.ObtainID(Edit, "Paste");
        public static readonly CyCommandID EditDelete = CyCommandID.ObtainID(Edit, "Delete");
        public static readonly CyCommandID EditSelectAll = CyCommandID.ObtainID(Edit, "Select All");
        public static readonly CyCommandID EditGoTo = CyCommandID.ObtainID(Edit, "Go To");
        public static readonly CyCommandID EditFind = CyCommandID.ObtainID(Edit, "Find");
        public static readonly CyCommandID EditReplace = CyCommandID.ObtainID(Edit, "Replace");
        public static readonly CyCommandID EditFindInFiles = CyCommandID.ObtainID(Edit, "Find In Files");
        public static readonly CyCommandID EditReplaceInFiles = CyCommandID.ObtainID(Edit, "Replace In Files");
        public static readonly CyCommandID FindTypeID = CyCommandID.ObtainID(Edit, "Find Type");
        public static readonly CyCommandID EditToggleBookmarkId = CyCommandID.ObtainID(Edit, "Toggle Bookmark");

        public static readonly CyCommandID EditAdvCommentSelection = CyCommandID.ObtainID(EditAdv, "Comment Selection");
        public static readonly CyCommandID EditAdvUncommentSelection = CyCommandID.ObtainID(EditAdv, "Uncomment Selection");
        public static readonly CyCommandID EditAdvIncreaseLineIndent = CyCommandID.ObtainID(EditAdv, "Increase Line Indent");
        public static readonly CyCommandID EditAdvDecreaseLineIndent = CyCommandID.ObtainID(EditAdv, "Decrease Line Indent");
        public static readonly CyCommandID EditAdvIncrementalSearch = CyCommandID.ObtainID(EditAdv, "Incremental Search");
        /// <summary>
        /// The fields spell LowerCase and UpperCase, but the command names are "Make Lowercase" and
        /// "Make Uppercase".
        /// </summary>
        public static readonly CyCommandID EditAdvMakeLowerCase = CyCommandID.ObtainID(EditAdv, "Make Lowercase");
        public static readonly CyCommandID EditAdvMakeUpperCase = CyCommandID.ObtainID(EditAdv, "Make Uppercase");
        public static readonly CyCommandID EditAdvTabifySelection = CyCommandID.ObtainID(EditAdv, "Tabify Selection");
        public static readonly CyCommandID EditAdvUnTabifySelection = CyCommandID.ObtainID(EditAdv, "Untabify Selection");
        public static readonly CyCommandID EditAdvViewWhiteSpace = CyCommandID.ObtainID(EditAdv, "View White Space");
        public static readonly CyCommandID EditAdvInsertSnippetID = CyCommandID.ObtainID(EditAdv, "Insert Snippet");
        public static readonly CyCommandID EditAdvSurroundSnippetID = CyCommandID.ObtainID(EditAdv, "Surround With Snippet");

        /// <summary>
        /// The start field asks for "Start Automatic Outlining", and EditOutStopOutling asks for
        /// "Stop Outlining". Both are in the Edit Outlining category.
        /// </summary>
        public static readonly CyCommandID EditOutStartOutlining = CyCommandID.ObtainID(EditOut, "Start Automatic Outlining");
        public static readonly CyCommandID EditOutStopOutling = CyCommandID.ObtainID(EditOut, "Stop Outlining");
        public static readonly CyCommandID EditOutToggleAllOutlining = CyCommandID.ObtainID(EditOut, "Toggle All Outlining");
        public static readonly CyCommandID EditOutToggleOutlining = CyCommandID.ObtainID(EditOut, "Toggle Outlining Expansion");

        /// <summary>
        /// ViewZoom and ViewZoomTo are separate IDs, with the names "Zoom" and "Zoom To".
        /// </summary>
        public static readonly CyCommandID ViewZoom = CyCommandID.ObtainID(View, "Zoom");
        public static readonly CyCommandID ViewZoomIn = CyCommandID.ObtainID(View, "Zoom In");
        public static readonly CyCommandID ViewZoomOut = CyCommandID.ObtainID(View, "Zoom Out");
        public static readonly CyCommandID ViewZoomTo = CyCommandID.ObtainID(View, "Zoom To");

        /// <summary>
        /// This is the only ID whose category is written inline as "Tools" instead of through one
        /// of the constants above.
        /// </summary>
        public static readonly CyCommandID ToolsOptions = CyCommandID.ObtainID("Tools", "Options");

        /// <summary>
        /// The first four Window IDs and WindowCloseAllButThis are the ones CyDocumentWindow puts
        /// on its tab context menu. There the true argument to CreateCommandLink places them in
        /// their own groups.
        /// </summary>
        public static readonly CyCommandID WindowNewHorizontalTabGroup = CyCommandID.ObtainID(Window, "New Horizontal Tab Group");
        public static readonly CyCommandID WindowNewVerticalTabGroup = CyCommandID.ObtainID(Window, "New Vertical Tab Group");
        public static readonly CyCommandID WindowMoveToNextTabGroup = CyCommandID.ObtainID(Window, "Move To Next Tab Group");
        public static readonly CyCommandID WindowMoveToPreviousTabGroup = CyCommandID.ObtainID(Window, "Move To Previous Tab Group");
        public static readonly CyCommandID WindowAutoHideAll = CyCommandID.ObtainID(Window, "Auto Hide All");
        public static readonly CyCommandID WindowCloseAllDocuments = CyCommandID.ObtainID(Window, "Close All Documents");
        public static readonly CyCommandID WindowCloseAllButThis = CyCommandID.ObtainID(Window, "Close All But This");
        /// <summary>
        /// The last five Window IDs ask for Auto Hide, Dockable, Floating, Hide and Tabbed
        /// Document. They share the Window category with the tab-group and close commands.
        /// </summary>
        public static readonly CyCommandID WindowAutoHide = CyCommandID.ObtainID(Window, "Auto Hide");
        public static readonly CyCommandID WindowDockable = CyCommandID.ObtainID(Window, "Dockable");
        public static readonly CyCommandID WindowFloating = CyCommandID.ObtainID(Window, "Floating");
        public static readonly CyCommandID WindowHide = CyCommandID.ObtainID(Window, "Hide");
        public static readonly CyCommandID WindowTabbedDocument = CyCommandID.ObtainID(Window, "Tabbed Document");
    }
}
