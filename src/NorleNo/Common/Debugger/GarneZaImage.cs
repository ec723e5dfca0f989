/*
 * Describes each debugger icon as a bitmap strip, the key that strip is registered under and a
 * zero-based slot, exposed as static readonly instances grouped by strip. AddImageStrips puts the
 * same five key and bitmap pairs into a directory, so an instance's Id and ImageList name an entry
 * that directory holds once registered. Static field initializers run in the order they are
 * written, so the key and bitmap fields must stay above the instances; moved below them, every
 * instance would be built with null values. Instances share their strip's bitmap object and never
 * change after construction.
 */
using System;
using NorleNo.Framework;

namespace NorleNo.Common.Debugger
{
    /// <summary>
    /// Names one icon by the image strip it lives in, the strip's directory key and the icon's
    /// position inside that strip, so menus and windows can pick a single image without cutting
    /// bitmaps themselves.
    /// </summary>
    public class GarneZaImage
    {
        /// <summary>
        /// Each strip is registered under its own key; the key and the bitmap passed with it must
        /// stay paired, since every instance below stores both and a mismatch would show icons from
        /// the wrong strip.
        /// </summary>
        private static readonly CyUniqueID DEBUGGER_WINDOWS_ID = new CyUniqueID("Debugger", new System.Guid("3B4851B7-B292-4d87-B091-6149E448ECFD"), "Debugger Windows");
        /// <summary>
        /// All 42 breakpoint-strip instances below carry this key together with breakpointImage.
        /// </summary>
        private static readonly CyUniqueID DEBUGGER_BREAKPOINTS_ID = new CyUniqueID("Debugger", new System.Guid("605230FB-F92C-44f0-9DA4-D039AC249F05"), "Debugger Breakpoints");
        /// <summary>
        /// Paired with steppingImage for the 14 stepping instances.
        /// </summary>
        private static readonly CyUniqueID DEBUGGER_STEPPING_ID = new CyUniqueID("Debugger", new System.Guid("72ECAC88-A1DF-47b5-ADE0-1962381C7F6C"), "Debugger Stepping");
        /// <summary>
        /// The only key not named after its bitmap: it is paired with genericImage, both in
        /// AddImageStrips and in the Generic region.
        /// </summary>
        private static readonly CyUniqueID DEBUGGER_MENUS_ID = new CyUniqueID("Debugger", new System.Guid("5DED5C93-16E5-4329-9633-CCF4E3B52951"), "Debugger Menus");
        /// <summary>
        /// Paired with variableImage for the five variable instances.
        /// </summary>
        private static readonly CyUniqueID DEBUGGER_VARIABLES_ID = new CyUniqueID("Debugger", new System.Guid("B0EE1B4B-7CCE-4362-A997-D61166527F9E"), "Debugger Variables");

        /// <summary>
        /// These are read from the resource class once, when the type is first touched, and every
        /// instance below shares the same bitmap objects.
        /// </summary>
        private static System.Drawing.Bitmap windowsImage = zalroviomsg.windows;
        /// <summary>
        /// These fields are not readonly, but assigning a new bitmap later would not reach existing
        /// instances, which hold the reference taken when they were built; AddImageStrips, by
        /// contrast, reads the field at each call.
        /// </summary>
        private static System.Drawing.Bitmap breakpointImage = zalroviomsg.breakpoints;
        private static System.Drawing.Bitmap steppingImage = zalroviomsg.stepping;
        private static System.Drawing.Bitmap genericImage = zalroviomsg.generic;
        private static System.Drawing.Bitmap variableImage = zalroviomsg.variables;

        /// <summary>
        /// Registers the five debugger strips in the given directory, skipping any key already
        /// present, so calling this more than once leaves existing entries untouched and does not
        /// throw on duplicates.
        /// </summary>
        public static void AddImageStrips(CyImageStripDirectory direct)
        {
            // Each key is checked on its own, so a directory that already has some of the strips
            // still receives the missing ones.
            if (!direct.ContainsKey(DEBUGGER_WINDOWS_ID))
                direct.Add(DEBUGGER_WINDOWS_ID, windowsImage);

            if (!direct.ContainsKey(DEBUGGER_BREAKPOINTS_ID))
                direct.Add(DEBUGGER_BREAKPOINTS_ID, breakpointImage);

            if (!direct.ContainsKey(DEBUGGER_STEPPING_ID))
                direct.Add(DEBUGGER_STEPPING_ID, steppingImage);

            // The menus key is stored with the generic bitmap, the same pairing the Generic region
            // uses.
            if (!direct.ContainsKey(DEBUGGER_MENUS_ID))
                direct.Add(DEBUGGER_MENUS_ID, genericImage);

            // A key already present keeps whatever bitmap it was first added with, even if that is
            // not variableImage.
            if (!direct.ContainsKey(DEBUGGER_VARIABLES_ID))
                direct.Add(DEBUGGER_VARIABLES_ID, variableImage);
        }

        /// <summary>
        /// The strip that holds this icon; Index counts icon slots within it, starting at zero.
        /// </summary>
        public readonly System.Drawing.Bitmap ImageList;
        /// <summary>
        /// Must equal the key AddImageStrips registered ImageList under; the static instances keep
        /// this by passing a matching field pair.
        /// </summary>
        public readonly CyUniqueID Id;
        /// <summary>
        /// Zero-based slot in the strip; not range-checked, as the constructor shows.
        /// </summary>
        public readonly int Index;

        #region Windows

        /// <summary>
        /// The indexes in each region must match the order of the icons in the strip image;
        /// inserting a picture into the bitmap shifts every index after it, so these numbers have
        /// to be renumbered together with the art.
        /// </summary>
        public static readonly GarneZaImage WatchWindow = new GarneZaImage(windowsImage, DEBUGGER_WINDOWS_ID, 0);
        /// <summary>
        /// Windows strip: 12 slots, 0 through 11, with no gaps.
        /// </summary>
        public static readonly GarneZaImage MemoryWindow = new GarneZaImage(windowsImage, DEBUGGER_WINDOWS_ID, 1);
        public static readonly GarneZaImage RegisterWindow = new GarneZaImage(windowsImage, DEBUGGER_WINDOWS_ID, 2);
        public static readonly GarneZaImage BreakpointWindow = new GarneZaImage(windowsImage, DEBUGGER_WINDOWS_ID, 3);
        public static readonly GarneZaImage CallstackWindow = new GarneZaImage(windowsImage, DEBUGGER_WINDOWS_ID, 4);
        public static readonly GarneZaImage LocalWindow = new GarneZaImage(windowsImage, DEBUGGER_WINDOWS_ID, 5);
        public static readonly GarneZaImage OutputWindow = new GarneZaImage(windowsImage, DEBUGGER_WINDOWS_ID, 6);
        public static readonly GarneZaImage DisassemblyWindow = new GarneZaImage(windowsImage, DEBUGGER_WINDOWS_ID, 7);
        public static readonly GarneZaImage ComponentWindow = new GarneZaImage(windowsImage, DEBUGGER_WINDOWS_ID, 8);
        public static readonly GarneZaImage GlobalWindow = new GarneZaImage(windowsImage, DEBUGGER_WINDOWS_ID, 9);
        public static readonly GarneZaImage CommandConsoleWindow = new GarneZaImage(windowsImage, DEBUGGER_WINDOWS_ID, 10);
        /// <summary>
        /// The last windows slot; a new window icon appended to the art takes 12.
        /// </summary>
        public static readonly GarneZaImage SwvDataWindow = new GarneZaImage(windowsImage, DEBUGGER_WINDOWS_ID, 11);     

        #endregion

        #region Breakpoints

        /// <summary>
        /// Breakpoint strip: 42 slots, 0 through 41, grouped as toolbar actions, then plain
        /// breakpoints, software breakpoints and watchpoints in blocks that repeat the same state
        /// order.
        /// </summary>
        public static readonly GarneZaImage BreakpointEnableAll = new GarneZaImage(breakpointImage, DEBUGGER_BREAKPOINTS_ID, 0);
        public static readonly GarneZaImage BreakpointDisableAll = new GarneZaImage(breakpointImage, DEBUGGER_BREAKPOINTS_ID, 1);
        public static readonly GarneZaImage BreakpointDeleteAll = new GarneZaImage(breakpointImage, DEBUGGER_BREAKPOINTS_ID, 2);
        public static readonly GarneZaImage BreakpointToggle = new GarneZaImage(breakpointImage, DEBUGGER_BREAKPOINTS_ID, 3);
        public static readonly GarneZaImage BreakpointDelete = new GarneZaImage(breakpointImage, DEBUGGER_BREAKPOINTS_ID, 4);
        public static readonly GarneZaImage BreakpointFunction = new GarneZaImage(breakpointImage, DEBUGGER_BREAKPOINTS_ID, 5);
        public static readonly GarneZaImage BreakpointAddress = new GarneZaImage(breakpointImage, DEBUGGER_BREAKPOINTS_ID, 6);
        public static readonly GarneZaImage BreakpointFile = new GarneZaImage(breakpointImage, DEBUGGER_BREAKPOINTS_ID, 7);
        public static readonly GarneZaImage BreakpointWatch = new GarneZaImage(breakpointImage, DEBUGGER_BREAKPOINTS_ID, 8);
        /// <summary>
        /// Slots 9 and 10 close the leading group, so the plain breakpoint block starts at 11.
        /// </summary>
        public static readonly GarneZaImage CurrentLine = new GarneZaImage(breakpointImage, DEBUGGER_BREAKPOINTS_ID, 9);
        public static readonly GarneZaImage CurrentStack = new GarneZaImage(breakpointImage, DEBUGGER_BREAKPOINTS_ID, 10);

        // Breakpoints
        public static readonly GarneZaImage Breakpoint = new GarneZaImage(breakpointImage, DEBUGGER_BREAKPOINTS_ID, 11);
        /// <summary>
        /// From 11 the states run disabled, condition, disabled condition, error, condition error,
        /// then the same six again for the temporary kind; software breakpoints at 23 repeat this
        /// pattern shifted by 12.
        /// </summary>
        public static readonly GarneZaImage BreakpointDisabled = new GarneZaImage(breakpointImage, DEBUGGER_BREAKPOINTS_ID, 12);
        public static readonly GarneZaImage BreakpointCondition = new GarneZaImage(breakpointImage, DEBUGGER_BREAKPOINTS_ID, 13);
        public static readonly GarneZaImage BreakpointDisabledCondition = new GarneZaImage(breakpointImage, DEBUGGER_BREAKPOINTS_ID, 14);
        public static readonly GarneZaImage BreakpointError = new GarneZaImage(breakpointImage, DEBUGGER_BREAKPOINTS_ID, 15);
        public static readonly GarneZaImage BreakpointConditionError = new GarneZaImage(breakpointImage, DEBUGGER_BREAKPOINTS_ID, 16);
        /// <summary>
        /// The temporary block starts at 17, which is 11 plus the six states of the plain block.
        /// </summary>
        public static readonly GarneZaImage BreakpointTemp = new GarneZaImage(breakpointImage, DEBUGGER_BREAKPOINTS_ID, 17);
        public static readonly GarneZaImage BreakpointTempDisabled = new GarneZaImage(breakpointImage, DEBUGGER_BREAKPOINTS_ID, 18);
        public static readonly GarneZaImage BreakpointTempCondition = new GarneZaImage(breakpointImage, DEBUGGER_BREAKPOINTS_ID, 19);
        public static readonly GarneZaImage BreakpointTempDisabledCondition = new GarneZaImage(breakpointImage, DEBUGGER_BREAKPOINTS_ID, 20);
        public static readonly GarneZaImage BreakpointTempError = new GarneZaImage(breakpointImage, DEBUGGER_BREAKPOINTS_ID, 21);
        public static readonly GarneZaImage BreakpointTempConditionError = new GarneZaImage(breakpointImage, DEBUGGER_BREAKPOINTS_ID, 22);

        // Software Breakpoints
        public static readonly GarneZaImage SoftwareBreakpoint = new GarneZaImage(breakpointImage, DEBUGGER_BREAKPOINTS_ID, 23);
        /// <summary>
        /// Each software slot is its plain counterpart plus 12: disabled is 12 in the plain block
        /// and 24 here.
        /// </summary>
        public static readonly GarneZaImage SoftwareBreakpointDisabled = new GarneZaImage(breakpointImage, DEBUGGER_BREAKPOINTS_ID, 24);
        public static readonly GarneZaImage SoftwareBreakpointCondition = new GarneZaImage(breakpointImage, DEBUGGER_BREAKPOINTS_ID, 25);
        public static readonly GarneZaImage SoftwareBreakpointDisabledCondition = new GarneZaImage(breakpointImage, DEBUGGER_BREAKPOINTS_ID, 26);
        public static readonly GarneZaImage SoftwareBreakpointError = new GarneZaImage(breakpointImage, DEBUGGER_BREAKPOINTS_ID, 27);
        public static readonly GarneZaImage SoftwareBreakpointConditionError = new GarneZaImage(breakpointImage, DEBUGGER_BREAKPOINTS_ID, 28);
        /// <summary>
        /// 29 is BreakpointTemp's 17 plus 12.
        /// </summary>
        public static readonly GarneZaImage SoftwareBreakpointTemp = new GarneZaImage(breakpointImage, DEBUGGER_BREAKPOINTS_ID, 29);
        public static readonly GarneZaImage SoftwareBreakpointTempDisabled = new GarneZaImage(breakpointImage, DEBUGGER_BREAKPOINTS_ID, 30);
        public static readonly GarneZaImage SoftwareBreakpointTempCondition = new GarneZaImage(breakpointImage, DEBUGGER_BREAKPOINTS_ID, 31);
        public static readonly GarneZaImage SoftwareBreakpointTempDisabledCondition = new GarneZaImage(breakpointImage, DEBUGGER_BREAKPOINTS_ID, 32);
        public static readonly GarneZaImage SoftwareBreakpointTempError = new GarneZaImage(breakpointImage, DEBUGGER_BREAKPOINTS_ID, 33);
        public static readonly GarneZaImage SoftwareBreakpointTempConditionError = new GarneZaImage(breakpointImage, DEBUGGER_BREAKPOINTS_ID, 34);

        // Watchpoints
        public static readonly GarneZaImage BreakpointWatchRead = new GarneZaImage(breakpointImage, DEBUGGER_BREAKPOINTS_ID, 35);
        /// <summary>
        /// Watchpoints follow the last software slot, 34, as read, write and access at 35 to 37.
        /// </summary>
        public static readonly GarneZaImage BreakpointWatchWrite = new GarneZaImage(breakpointImage, DEBUGGER_BREAKPOINTS_ID, 36);
        public static readonly GarneZaImage BreakpointWatchAccess = new GarneZaImage(breakpointImage, DEBUGGER_BREAKPOINTS_ID, 37);

        /// <summary>
        /// The memory watch group at 38 starts with a plain slot, then repeats read, write and
        /// access at 39 to 41.
        /// </summary>
        public static readonly GarneZaImage BreakpointWatchMem = new GarneZaImage(breakpointImage, DEBUGGER_BREAKPOINTS_ID, 38);
        public static readonly GarneZaImage BreakpointWatchMemRead = new GarneZaImage(breakpointImage, DEBUGGER_BREAKPOINTS_ID, 39);
        public static readonly GarneZaImage BreakpointWatchMemWrite = new GarneZaImage(breakpointImage, DEBUGGER_BREAKPOINTS_ID, 40);
        /// <summary>
        /// Slot 41 is the last one in the breakpoint strip.
        /// </summary>
        public static readonly GarneZaImage BreakpointWatchMemAccess = new GarneZaImage(breakpointImage, DEBUGGER_BREAKPOINTS_ID, 41);

        #endregion

        #region Stepping

        /// <summary>
        /// Stepping strip: 14 slots, 0 through 13.
        /// </summary>
        public static readonly GarneZaImage Continue = new GarneZaImage(steppingImage, DEBUGGER_STEPPING_ID, 0);
        /// <summary>
        /// Slots run without gaps; the blank lines group 0 to 3, 4 to 9 and 10 to 13 and do not
        /// affect numbering.
        /// </summary>
        public static readonly GarneZaImage Stop = new GarneZaImage(steppingImage, DEBUGGER_STEPPING_ID, 1);
        public static readonly GarneZaImage Break = new GarneZaImage(steppingImage, DEBUGGER_STEPPING_ID, 2);
        public static readonly GarneZaImage RebuildRun = new GarneZaImage(steppingImage, DEBUGGER_STEPPING_ID, 3);
        
        /// <summary>
        /// StepIn opens the second group at 4, right after RebuildRun at 3.
        /// </summary>
        public static readonly GarneZaImage StepIn = new GarneZaImage(steppingImage, DEBUGGER_STEPPING_ID, 4);
        public static readonly GarneZaImage StepOver = new GarneZaImage(steppingImage, DEBUGGER_STEPPING_ID, 5);
        public static readonly GarneZaImage StepOut = new GarneZaImage(steppingImage, DEBUGGER_STEPPING_ID, 6);
        public static readonly GarneZaImage StepInInstr = new GarneZaImage(steppingImage, DEBUGGER_STEPPING_ID, 7);
        public static readonly GarneZaImage StepOverInstr = new GarneZaImage(steppingImage, DEBUGGER_STEPPING_ID, 8);
        public static readonly GarneZaImage Restart = new GarneZaImage(steppingImage, DEBUGGER_STEPPING_ID, 9);
        
        public static readonly GarneZaImage Start = new GarneZaImage(steppingImage, DEBUGGER_STEPPING_ID, 10);
        public static readonly GarneZaImage StartNoProg = new GarneZaImage(steppingImage, DEBUGGER_STEPPING_ID, 11);
        public static readonly GarneZaImage InterruptEnable = new GarneZaImage(steppingImage, DEBUGGER_STEPPING_ID, 12);
        /// <summary>
        /// 13 is the last stepping slot.
        /// </summary>
        public static readonly GarneZaImage InterruptDisable = new GarneZaImage(steppingImage, DEBUGGER_STEPPING_ID, 13);
        

        #endregion

        #region Generic

        /// <summary>
        /// Menu strip, registered under DEBUGGER_MENUS_ID but drawn from the generic bitmap: 21
        /// slots, 0 through 20.
        /// </summary>
        public static readonly GarneZaImage Copy = new GarneZaImage(genericImage, DEBUGGER_MENUS_ID, 0);
        /// <summary>
        /// Slots run 0 through 20 without gaps; the blank lines only group related entries.
        /// </summary>
        public static readonly GarneZaImage Paste = new GarneZaImage(genericImage, DEBUGGER_MENUS_ID, 1);
        public static readonly GarneZaImage WatchAdd = new GarneZaImage(genericImage, DEBUGGER_MENUS_ID, 2);
        public static readonly GarneZaImage WatchDelete = new GarneZaImage(genericImage, DEBUGGER_MENUS_ID, 3);
        public static readonly GarneZaImage ClearItems = new GarneZaImage(genericImage, DEBUGGER_MENUS_ID, 4);
        public static readonly GarneZaImage ViewCode = new GarneZaImage(genericImage, DEBUGGER_MENUS_ID, 5);
        public static readonly GarneZaImage ViewDisassembly = new GarneZaImage(genericImage, DEBUGGER_MENUS_ID, 6);

        /// <summary>
        /// RunToLine stands alone at 7, between ViewDisassembly at 6 and Programmer at 8.
        /// </summary>
        public static readonly GarneZaImage RunToLine = new GarneZaImage(genericImage, DEBUGGER_MENUS_ID, 7);

        public static readonly GarneZaImage Programmer = new GarneZaImage(genericImage, DEBUGGER_MENUS_ID, 8);
        public static readonly GarneZaImage ProgrammerCancel = new GarneZaImage(genericImage, DEBUGGER_MENUS_ID, 9);
        
        public static readonly GarneZaImage SelectDebugTarget = new GarneZaImage(genericImage, DEBUGGER_MENUS_ID, 10);
        public static readonly GarneZaImage AttachDebugTarget = new GarneZaImage(genericImage, DEBUGGER_MENUS_ID, 11);
        public static readonly GarneZaImage SaveItem = new GarneZaImage(genericImage, DEBUGGER_MENUS_ID, 12);

        public static readonly GarneZaImage SyncData = new GarneZaImage(genericImage, DEBUGGER_MENUS_ID, 13);
        public static readonly GarneZaImage VerifyData = new GarneZaImage(genericImage, DEBUGGER_MENUS_ID, 14);
        public static readonly GarneZaImage EraseData = new GarneZaImage(genericImage, DEBUGGER_MENUS_ID, 15);
        public static readonly GarneZaImage Abort = new GarneZaImage(genericImage, DEBUGGER_MENUS_ID, 16);

        public static readonly GarneZaImage ExpandAll = new GarneZaImage(genericImage, DEBUGGER_MENUS_ID, 17);
        public static readonly GarneZaImage CollapseAll = new GarneZaImage(genericImage, DEBUGGER_MENUS_ID, 18);

        public static readonly GarneZaImage CheckAll = new GarneZaImage(genericImage, DEBUGGER_MENUS_ID, 19);
        /// <summary>
        /// 20 is the last slot of the generic strip.
        /// </summary>
        public static readonly GarneZaImage UncheckAll = new GarneZaImage(genericImage, DEBUGGER_MENUS_ID, 20);

        #endregion

        #region Variable

        /// <summary>
        /// Variable strip: 5 slots, 0 through 4.
        /// </summary>
        public static readonly GarneZaImage Variable = new GarneZaImage(variableImage, DEBUGGER_VARIABLES_ID, 0);
        /// <summary>
        /// Variable slots 0 through 4 run without gaps.
        /// </summary>
        public static readonly GarneZaImage VariableLocked = new GarneZaImage(variableImage, DEBUGGER_VARIABLES_ID, 1);
        public static readonly GarneZaImage VariableChild = new GarneZaImage(variableImage, DEBUGGER_VARIABLES_ID, 2);
        public static readonly GarneZaImage VariableError = new GarneZaImage(variableImage, DEBUGGER_VARIABLES_ID, 3);
        /// <summary>
        /// 4 is the last variable slot.
        /// </summary>
        public static readonly GarneZaImage VariableBlank = new GarneZaImage(variableImage, DEBUGGER_VARIABLES_ID, 4);

        #endregion

        #region Construction

        /// <summary>
        /// Stores the values as given; the index is not checked against the strip width, so a slot
        /// past the end only fails where the image is later cut out.
        /// </summary>
        public GarneZaImage(System.Drawing.Bitmap list, CyUniqueID id, int index)
        {
            // Only the reference is stored, so every instance built from the same field shares one
            // bitmap object with the directory entry AddImageStrips creates.
            ImageList = list;
            // Nothing checks that id is the key this bitmap was registered under; the caller keeps
            // the pair consistent.
            Id = id;
            // A negative value is accepted as well as one past the strip's end.
            Index = index;
        }

        #endregion

    }
}
