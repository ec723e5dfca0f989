/*
 * Shows the debugger's disassembly text in a read-only syntax editor and keeps it in step with the
 * backend wrapper's run state, breakpoints and stop location. When the backend reports an update
 * while stopped, DoUpdate fetches program data once, regenerates the text from the context-menu
 * toggles, clears the address-to-line map, then redraws the current-line and breakpoint indicators
 * and scrolls to the stop address. Lines starting with "0x" are instruction lines: the lexer
 * colours them apart from source lines, and BuildAddrLineMap lazily indexes them by their leading
 * hex address so addresses and line indexes convert both ways. Context-menu commands and margin
 * clicks turn a clicked line into an address for breakpoints and run-to, and backend and settings
 * events are re-posted to the UI thread before they touch the editor.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using ActiproSoftware.SyntaxEditor;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Debugger.Properties;
using NorleNo.JalneMex;
using NorleNo.Framework;
using NorleNo.Framework.DocumentManager;
using NorleNo.Framework.FindReplace;


#pragma warning disable 1591


namespace NorleNo.Common.Debugger
{
    public partial class CyDisassemblyView : CyUserControl, ICyFindReplaceDoc
    {
        /// <summary>
        /// Disassembly window settings
        /// </summary>
        CyDisassemblyWindowSettings DisassemblyWindowSettings => CyApp.AquireSettings<CyDisassemblyWindowSettings>();

        /// <summary>
        /// Gives other classes in the assembly access to the editor created in InitializeComponent.
        /// </summary>
        internal CyBasicSyntaxEditor Editor => m_editor;

        /// <summary>
        /// Radix passed to Convert.ToUInt64 when GetAddressFromLine parses the hex digits that
        /// follow "0x".
        /// </summary>
        private const int HEX = 16;
        /// <summary>
        /// Sentinel returned by AddressToLineNumber for an address with no instruction line.
        /// GoToAddress compares against it directly, while the indicator code only needs it to stay
        /// negative: 1 + Int32.MinValue is still negative, so no current-line mark is added.
        /// </summary>
        private const int INVALID_LINE = Int32.MinValue;
        /// <summary>
        /// Layer names registered in the constructor and used afterwards as lookup keys into
        /// SpanIndicatorLayers, so the strings used to add and to find a layer must be identical.
        /// </summary>
        private const string CURRENT_LINE = "currentLine";
        /// <summary>
        /// The breakpoint layer holds one span per breakpoint recorded in m_bpt_ind.
        /// </summary>
        private const string BREAKPOINT = "breakpoint";

        /// <summary>
        /// Instruction address to zero-based document line index. It is filled lazily by
        /// BuildAddrLineMap and emptied whenever the document text is replaced, so an empty map
        /// means it must be rebuilt on the next lookup.
        /// </summary>
        private Dictionary<ulong, int> m_addrToLine = new Dictionary<ulong, int>();
        /// <summary>
        /// Supplies run status, stop location, breakpoints, address space and program data, and
        /// raises the debug-state and breakpoint events this view listens to.
        /// </summary>
        private CyBackendWrapper m_backendWrapper;
        private TextAreaMenu m_menu;
        /// <summary>
        /// One current-line span reused on every refresh; its LineNumber is one-based, while editor
        /// line indexes are zero-based.
        /// </summary>
        private NorleNo.Framework.DocumentManager.CySpanIndicator m_curLineIndicator;
        /// <summary>
        /// Breakpoint to the span added for it in the breakpoint layer; used to skip duplicates in
        /// CreateBreakpointIndicator and to find the span to remove later.
        /// </summary>
        private CyDictionary<CyBreakpoint, CySpanIndicator> m_bpt_ind;
        /// <summary>
        /// Menu shown by a non-left click in the margin on a line that carries a breakpoint.
        /// </summary>
        private CyBreakpointMenu m_bptMenu;
        /// <summary>
        /// Cached program data: null until fetched while stopped, and reset to null when the
        /// debugger returns to disabled, ready or connected, so the next update fetches it again.
        /// </summary>
        private CyProgramCode m_programData;

        /// <summary>
        /// Matches a hex address at the very start of a line, for example "0x1A2b  mov" yields
        /// "0x1A2b". It ignores case, whereas the lexer and GetAddressFromLine test for a
        /// lower-case "0x" prefix.
        /// </summary>
        private static readonly Regex AddrPattern = new Regex("^0x[0-9a-f]+", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);
        /// <summary>
        /// Custom token for disassembly language.
        /// </summary>
        public class CyDisassemblyToken : NonMergableTokenBase
        {
            /// <summary>
            /// Only TOKEN_ASSEMBLY gets the assembly style in GetHighlightingStyle; invalid and
            /// document-end tokens fall through to the code style together with TOKEN_CODE.
            /// </summary>
            public const int TOKEN_INVALID = 0;
            public const int TOKEN_DOCUMENT_END = 1;
            public const int TOKEN_ASSEMBLY = 2;
            public const int TOKEN_CODE = 3;

            private int m_id;

            public CyDisassemblyToken(int id, int startOffset, int length)
                : base(startOffset, length)
            {
                m_id = id;
            }

            /// <summary>
            /// The clone keeps this token's ID and takes only the new offset and length.
            /// </summary>
            public override IToken Clone(int startOffset, int length)
            {
                return  new CyDisassemblyToken(m_id, startOffset, length);
            }

            public override int ID { get { return m_id; } }

            /// <summary>
            /// Indicates whether token equals another token.
            /// </summary>
            /// <param name="token">Another token.</param>
            /// <returns>Always false.</returns>
            public override bool ParseDataEquals(IToken token)
            {
                return false;
            }
        };

        #region Syntax highliting

        /// <summary>
        /// A very basic language for disassembly text.
        /// </summary>
        private class CyDisassemblySyntaxLanguage : SyntaxLanguage
        {
            /// <summary>
            /// Created once per language instance and returned by reference from
            /// GetHighlightingStyle, so HandleSettingsSaving can recolour them in place and every
            /// line of that kind changes with them.
            /// </summary>
            private HighlightingStyle m_highlightAsm;
            private HighlightingStyle m_highlightCode;

            public CyDisassemblySyntaxLanguage()
                : base("Disassembly")
            {
                // System colours are only the starting point; HandleSettingsSaving overwrites both
                // colour pairs from the saved settings.
                m_highlightAsm = new HighlightingStyle("Asm", "Asm", SystemColors.WindowText, SystemColors.Window);
                m_highlightCode = new HighlightingStyle("Code", "Code", SystemColors.GrayText, SystemColors.Window);
            }

            #region Methods

            /// <summary>
            /// Returns the document end token.
            /// </summary>
            /// <param name="startOffset">The starting offset.</param>
            /// <param name="lexicalState">The lexical state.</param>
            /// <returns>The token.</returns>
            public override IToken CreateDocumentEndToken(int startOffset, ILexicalState lexicalState)
            {
                return new CyDisassemblyToken(CyDisassemblyToken.TOKEN_DOCUMENT_END, startOffset, 0);
            }

            /// <summary>
            /// Returns a new invalid token.
            /// </summary>
            /// <param name="startOffset">The starting offset.</param>
            /// <param name="length">The token length.</param>
            /// <param name="lexicalState">The lexical state.</param>
            /// <returns>The token.</returns>
            public override IToken CreateInvalidToken(int startOffset, int length, ILexicalState lexicalState)
            {
                return new CyDisassemblyToken(CyDisassemblyToken.TOKEN_INVALID, startOffset, length);
            }

            /// <summary>
            /// Returns the highlighting style of the specified token.
            /// </summary>
            /// <param name="token">The token whose highlighting style should be returned.</param>
            /// <returns>The assembly style for assembly tokens; otherwise, the code style.</returns>
            public override HighlightingStyle GetHighlightingStyle(IToken token)
            {
                int id = token.ID;

                // A single comparison decides the style, so any ID other than TOKEN_ASSEMBLY, not
                // only TOKEN_CODE, is drawn in the code style.
                if (id == CyDisassemblyToken.TOKEN_ASSEMBLY)
                    return m_highlightAsm;
                else    // CyDisassemblyToken.TOKEN_CODE
                    return m_highlightCode;
            }

            /// <summary>
            /// Performs a lexical parse of the specified text range.
            /// </summary>
            /// <param name="document">The document whose text is in the specified text range.</param>
            /// <param name="parseTextRange">The text range to parse.</param>
            /// <param name="parseTarget">The target to which lexically parsed document tokens should be fed by calling its <see cref="ILexicalParseTarget.OnTokenParsed"/> method.</param>
            /// <returns>A text range that covers the whole document.</returns>
            public override TextRange PerformLexicalParse(Document document, TextRange parseTextRange, ILexicalParseTarget parseTarget)
            {
                // Notify the parse target that we're beginning a pre parse
                parseTarget.OnPreParse(parseTextRange.StartOffset);

                CyDisassemblyToken token;

                // Feed the lines of the document to the target as lexical tokens
                foreach (DocumentLine line in document.Lines)
                {
                    // Every document line becomes exactly one token, and the requested parse range
                    // is not consulted: the whole text is re-tokenised on each parse.
                    if (line.Text.StartsWith("0x"))
                        token = new CyDisassemblyToken(CyDisassemblyToken.TOKEN_ASSEMBLY, line.StartOffset, line.Length + 1);
                    else
                        token = new CyDisassemblyToken(CyDisassemblyToken.TOKEN_CODE, line.StartOffset, line.Length + 1);

                    // Length + 1 takes in the line terminator. The last line has none, so its
                    // token would run past the end and one is taken off; for a document "0x10 nop"
                    // of length 8, the token starts at 0 with length 9, 0 + 9 > 8, so it is
                    // trimmed to 8.
                    if (token.StartOffset + token.Length > document.Length)
                        token.Length -= 1;   // account for line terminator

                    // Tokens must be fed in document order, which the line-by-line loop gives.
                    parseTarget.OnTokenParsed(token, token.Length);
                }

                // Notify the parse target that we're ending a post parse
                parseTarget.OnPostParse();

                // Because every line was re-emitted, the returned range reports the full document
                // as parsed rather than parseTextRange.
                return new TextRange(0, document.Length);
            }

            public override IWordBreakFinder WordBreakFinder
            {
                // A new CyLineBreakFinder is created on each read of this property.
                get { return new CyLineBreakFinder(); }

            }
            #endregion
        };
        #endregion

        #region Indicators
        /// <summary>
        /// Implements the current line of the disassembly as an indicator for display
        /// in an editor document.
        /// </summary>
        private class CyDissasemblyIndicator : NorleNo.Framework.CyMarginIndicator, ICySpanIndicator
        {
            /// <summary>
            /// When overridden in a derived class, gets a value that indicates in what order the indicator should be
            /// drawn relative to all other indicators. 
            /// </summary>
            public override int Precedence
            {
                get
                {
                    // The largest possible precedence, so this marker is ordered above every other
                    // indicator.
                    return int.MaxValue;
                }
            }
            /// <summary>
            /// Type of indicator
            /// </summary>
            public CySpanIndicatorType Type
            {
                get { return CySpanIndicatorType.C_SPAN_INDICATOR_DEBUGGER; }
            }

            /// <summary>
            /// Text color of span
            /// </summary>
            public Color ForeGround
            {
                get { return m_front_color; }
            }

            /// <summary>
            /// Background color of span
            /// </summary>
            public Color BackGround
            {
                get { return m_back_color; }
            }

            /// <summary>
            /// Returns the image of the indicator.
            /// </summary>
            /// <returns>
            /// The image of the indicator.
            /// </returns>
            public override System.Drawing.Image GetDisplayImage()
            {
                // Looks up the current-line image by its index in the shared image list.
                return m_images.Images[GarneZaImage.CurrentLine.Index];
            }

            public CyDissasemblyIndicator() : base(0)
            {
                // m_images is static and shared by every indicator instance; GetDisplayImage reads
                // it by index.
                m_images.Images.AddStrip(GarneZaImage.CurrentLine.ImageList);
                // Colours are re-read each time indicator settings are saved, so the marker
                // follows the user's colour changes.
                IndicatorSettings.SettingsSaving += new System.Configuration.SettingsSavingEventHandler(Default_SettingsSaving);
                // Called once directly with a dummy argument so the colours are set before the
                // first save event ever fires.
                Default_SettingsSaving(this, new System.ComponentModel.CancelEventArgs());
            }

            void Default_SettingsSaving(object sender, System.ComponentModel.CancelEventArgs e)
            {
                // Both colours come from the current-line entry of the indicator settings.
                m_back_color = IndicatorSettings.CurrentLine.Background;
                m_front_color = IndicatorSettings.CurrentLine.Foreground;
            }

            /// <summary>
            /// Settings used to draw indicator
            /// </summary>
            private CyIndicatorSettings IndicatorSettings => CyApp.AquireSettings<CyIndicatorSettings>();
            /// <summary>
            /// Shared across instances; filled in the constructor.
            /// </summary>
            private static ImageList m_images = new ImageList();
            private Color m_back_color;
            private Color m_front_color;
        }
        #endregion

        #region TextAreaMenu class
        /// <summary>
        /// Context menu for the text area. It remembers the line last right-clicked and asks the
        /// owning view to turn that line into an address for breakpoint and run-to commands.
        /// </summary>
        private class TextAreaMenu : ContextMenuStrip
        {
            private CyDisassemblyView m_disassemblyView;
            private CyBackendWrapper m_backendWrapper;
            /// <summary>
            /// Zero-based line set before the menu is shown, or by RunToInstructionLine; every
            /// address-based command reads it.
            /// </summary>
            private int m_line;

            private ToolStripMenuItem m_addAddressBkpt;
            private ToolStripMenuItem m_addTempAddressBkpt;
            private ToolStripMenuItem m_runToInstr;
            private ToolStripMenuItem m_gotoPC;
            private ToolStripMenuItem m_gotoAddress;
            private ToolStripMenuItem m_showSource;
            private ToolStripMenuItem m_showLineNumbers;
            private ToolStripMenuItem m_hideBlankLines;
            private ToolStripMenuItem m_showBinary;
            private ToolStripMenuItem m_copy;

            public TextAreaMenu(CyDisassemblyView disassemblyView, CyBackendWrapper backendWrapper)
            {
                m_disassemblyView = disassemblyView;
                m_backendWrapper = backendWrapper;

                CreateMenuItems();
                LayoutMenuStrip();
            }

            /// <summary>
            /// Update the enabled state of the context menu items, then display the menu.
            /// </summary>
            public void UpdateAndShow(Point screenLocation)
            {
                // Commands that need a halted target are enabled only when the run status is
                // stopped; the two breakpoint items and Copy are left enabled in every state.
                bool control_enabled = (m_backendWrapper.RunStatus == CyAutoDbgRunState.C_STAT_STOPPED);

                m_runToInstr.Enabled = control_enabled;
                m_gotoPC.Enabled = control_enabled;
                m_gotoAddress.Enabled = control_enabled;

                m_showSource.Enabled = control_enabled;
                m_showBinary.Enabled = control_enabled;
                // Hiding blank lines and showing line numbers are only offered while source is
                // shown, since they change how source lines appear.
                m_hideBlankLines.Enabled = control_enabled && m_showSource.Checked;
                m_showLineNumbers.Enabled = control_enabled && m_showSource.Checked;

                Show(screenLocation);
            }

            /// <summary>
            /// // Cleanup generated resources
            /// </summary>
            /// <param name="disposing"></param>
            protected override void Dispose(bool disposing)
            {
                // Each item is taken out of Items before being disposed and cleared, and the view
                // and backend references are dropped with them.
                if (disposing)
                {
                    // If not cleaned up here, could be GC'd before the submenus.
                    Items.Remove(m_addAddressBkpt);
                    m_addAddressBkpt.Dispose();
                    m_addAddressBkpt = null;

                    Items.Remove(m_addTempAddressBkpt);
                    m_addTempAddressBkpt.Dispose();
                    m_addTempAddressBkpt = null;

                    Items.Remove(m_runToInstr);
                    m_runToInstr.Dispose();
                    m_runToInstr = null;

                    Items.Remove(m_gotoPC);
                    m_gotoPC.Dispose();
                    m_gotoPC = null;

                    Items.Remove(m_gotoAddress);
                    m_gotoAddress.Dispose();
                    m_gotoAddress = null;

                    Items.Remove(m_showSource);
                    m_showSource.Dispose();
                    m_showSource = null;

                    Items.Remove(m_showLineNumbers);
                    m_showLineNumbers.Dispose();
                    m_showLineNumbers = null;

                    Items.Remove(m_hideBlankLines);
                    m_hideBlankLines.Dispose();
                    m_hideBlankLines = null;

                    Items.Remove(m_showBinary);
                    m_showBinary.Dispose();
                    m_showBinary = null;

                    Items.Remove(m_copy);
                    m_copy.Dispose();
                    m_copy = null;

                    m_disassemblyView = null;
                    m_backendWrapper = null;
                }

                // The base ContextMenuStrip still runs its own disposal after the items are
                // released.
                base.Dispose(disposing);
            }

            /// <summary>
            /// Resolved through CyApp on each access rather than stored.
            /// </summary>
            private static CyDisassemblyWindowSettings DisassemblyWindowSettings => CyApp.AquireSettings<CyDisassemblyWindowSettings>();

            #region Properties

            /// <summary>
            /// Setting Checked from code does not raise Click, so these setters change the tick
            /// without saving settings or regenerating the text.
            /// </summary>
            public bool ShowSource
            {
                get { return m_showSource.Checked; }
                set { m_showSource.Checked = value; }
            }

            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
            public bool ShowLineNumbers
            {
                get { return m_showLineNumbers.Checked; }
                set { m_showLineNumbers.Checked = value; }
            }

            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
            public bool HideBlankLines
            {
                get { return m_hideBlankLines.Checked; }
                set { m_hideBlankLines.Checked = value; }
            }

            public bool ShowBinary
            {
                get { return m_showBinary.Checked; }
                set { m_showBinary.Checked = value; }
            }

            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
            public int Line
            {
                get { return m_line; }
                set { m_line = value; }
            }

            #endregion

            #region Menu configuration
            /// <summary>
            /// Insert items into the context menu.
            /// </summary>
            private void LayoutMenuStrip()
            {
                // This order is the on-screen order; each "-" entry becomes a separator between
                // the breakpoint, navigation, display and copy groups.
                Items.Add(m_addAddressBkpt);
                Items.Add(m_addTempAddressBkpt);
                Items.Add("-");
                Items.Add(m_runToInstr);
                Items.Add(m_gotoPC);
                Items.Add(m_gotoAddress);
                Items.Add("-");
                Items.Add(m_showSource);
                Items.Add(m_showLineNumbers);
                Items.Add(m_hideBlankLines);
                Items.Add(m_showBinary);
                Items.Add("-");
                Items.Add(m_copy);
            }

            /// <summary>
            /// Create the various menu items and events.
            /// </summary>
            private void CreateMenuItems()
            {
                // The temporary image list is disposed at the end of the block; images are taken
                // out of it and given to the menu items before then.
                using (var listForMenu = new ImageList())
                {
                    listForMenu.Images.AddStrip(GarneZaImage.Breakpoint.ImageList);
                    // The count after the first strip is the offset at which the run-to-line strip
                    // starts. If the breakpoint strip held 4 images, RunToLine.Index 0 would be
                    // found at position 4.
                    int breakpointImageCount = listForMenu.Images.Count;

                    listForMenu.Images.AddStrip(GarneZaImage.RunToLine.ImageList);

                    m_addAddressBkpt = new ToolStripMenuItem(
                        zalrovioviewmsg.disassembly_add_breakpoint,
                        listForMenu.Images[GarneZaImage.BreakpointAddress.Index],
                        AddBreakpoint_Clicked);
                    m_addTempAddressBkpt = new ToolStripMenuItem(
                        zalrovioviewmsg.disassembly_add_tempBreakpoint,
                        listForMenu.Images[GarneZaImage.BreakpointTemp.Index],
                        AddTempBreakpoint_Clicked);
                    m_runToInstr = new ToolStripMenuItem(
                        zalrovioviewmsg.disassembly_menu_runtoinstr,
                        listForMenu.Images[breakpointImageCount + GarneZaImage.RunToLine.Index],
                        RunToInstr_Clicked);
                    m_gotoPC = new ToolStripMenuItem(
                        zalrovioviewmsg.disassembly_menu_gotopc,
                        listForMenu.Images[GarneZaImage.CurrentLine.Index],
                        GoToPC_Clicked);
                    m_gotoAddress = new ToolStripMenuItem(
                        zalrovioviewmsg.disassembly_menu_goto,
                        null,
                        GoToAddress_Clicked);

                    m_showSource = new ToolStripMenuItem(
                        zalrovioviewmsg.disassembly_text_show,
                        null,
                        ShowSource_Clicked);
                    // CheckOnClick flips Checked before the Click handler runs, so each toggle
                    // handler reads the new state.
                    m_showSource.CheckOnClick = true;
                    m_showLineNumbers = new ToolStripMenuItem(
                        zalrovioviewmsg.disassembly_showLineNumbers,
                        null,
                        ShowLineNumbers_Clicked);
                    m_showLineNumbers.CheckOnClick = true;
                    m_hideBlankLines = new ToolStripMenuItem(
                        zalrovioviewmsg.disassembly_hide_blank_lines,
                        null,
                        HideBlank_Clicked);
                    m_hideBlankLines.CheckOnClick = true;
                    m_showBinary = new ToolStripMenuItem(
                        zalrovioviewmsg.disassembly_binary_show,
                        null,
                        ShowBinary_Clicked);
                    m_showBinary.CheckOnClick = true;

                    m_copy = new ToolStripMenuItem(
                            zalrovioviewmsg.generic_menu_copy,
                            null,
                            Copy_Clicked);
                }

                // Initial tick states come from the persisted window settings, so the first
                // DoUpdate uses the user's last choice.
                m_showSource.Checked = DisassemblyWindowSettings.ShowSource;
                m_showLineNumbers.Checked = DisassemblyWindowSettings.ShowLineNumbers;
                m_hideBlankLines.Checked = DisassemblyWindowSettings.HideBlankLines;
                m_showBinary.Checked = DisassemblyWindowSettings.ShowBinary;
            }
            #endregion

            /// <summary>
            /// Turns m_line into the address of the first instruction at or below it, then asks the
            /// backend to execute until that address; the backend's error is returned unchanged.
            /// </summary>
            internal CyErr RunToInstr()
            {
                return m_backendWrapper.ExecUntil(m_disassemblyView.GetAddressFromLine(m_line));
            }

            internal void GotoPC()
            {
                // Scrolls to the address where the backend is currently stopped.
                m_disassemblyView.GoToAddress(m_backendWrapper.StoppedLocation.Address);
            }

            /// <summary>
            /// Handler for add breakpoint menu item.
            /// </summary>
            /// <param name="sender"></param>
            /// <param name="args"></param>
            private void AddBreakpoint_Clicked(object sender, EventArgs args)
            {
                // Plain (non-temporary) address breakpoint at the instruction resolved from the
                // clicked line.
                ulong address = m_disassemblyView.GetAddressFromLine(m_line);
                m_backendWrapper.AddBreakpoint(new CyAddressBreakpoint(address, false, 0, string.Empty));
            }

            private void AddTempBreakpoint_Clicked(object sender, EventArgs args)
            {
                ulong address = m_disassemblyView.GetAddressFromLine(m_line);
                // Differs from AddBreakpoint_Clicked only in passing true as the second
                // constructor argument.
                m_backendWrapper.AddBreakpoint(new CyAddressBreakpoint(address, true, 0, string.Empty));
            }

            private void ShowSource_Clicked(object sender, EventArgs args)
            {
                // Each toggle handler persists its new state first and then regenerates the text,
                // because DoUpdate reads the menu's ticks, not the settings.
                DisassemblyWindowSettings.ShowSource = m_showSource.Checked;
                m_disassemblyView.DoUpdate(true);
            }

            private void ShowLineNumbers_Clicked(object sender, EventArgs args)
            {
                DisassemblyWindowSettings.ShowLineNumbers = m_showLineNumbers.Checked;
                m_disassemblyView.DoUpdate(true);
            }

            private void HideBlank_Clicked(object sender, EventArgs args)
            {
                DisassemblyWindowSettings.HideBlankLines = m_hideBlankLines.Checked;
                m_disassemblyView.DoUpdate(true);
            }

            private void ShowBinary_Clicked(object sender, EventArgs args)
            {
                DisassemblyWindowSettings.ShowBinary = m_showBinary.Checked;
                m_disassemblyView.DoUpdate(true);
            }

            private void RunToInstr_Clicked(object sender, EventArgs args)
            {
                RunToInstr();
            }

            private void GoToPC_Clicked(object sender, EventArgs args)
            {
                GotoPC();
            }

            /// <summary>
            /// Handle goto address click.
            /// </summary>
            /// <param name="sender"></param>
            /// <param name="args"></param>
            private void GoToAddress_Clicked(object sender, EventArgs args)
            {
                // The validator limits input to the start and end of the second part of the
                // disassembly address space.
                CyAddrRange range = m_backendWrapper.DisassemblyAddrSpace.Second;

                CyInputDialog dlg = new CyInputDialog(
                    zalrovioviewmsg.disassembly_dialog_goto,
                    zalrovioviewmsg.disassembly_dialog_gotodesc,
                    new CyNumericInputValidator(range.Start, range.End), 
                    "Debugger/Disassembly_Window.htm");
                DialogResult res = dlg.ShowDialog();
                if (res == DialogResult.OK)
                {
                    ulong tempAddress;
                    // Input goes through the radix converter; a cancelled dialog or text that
                    // fails to parse leaves the view unchanged.
                    bool success = CyRadixConverter.TryParseUnsignedInt(dlg.Input, out tempAddress);
                    if (success)
                    {
                        m_disassemblyView.GoToAddress(tempAddress);
                    }
                }
            }

            /// <summary>
            /// Handle Copy click.
            /// </summary>
            /// <param name="sender"></param>
            /// <param name="args"></param>
            private void Copy_Clicked(object sender, EventArgs args)
            {
                // Copies only the selected text of the active view, through the application's
                // clipboard helper.
                string text = m_disassemblyView.m_editor.SelectedView.SelectedText;

                CyInterfaceMgr.ClipboardSetText(text);
            }
        }
        #endregion

        #region Main methods
        /// <summary>
        /// Order matters: the designer controls exist first, then fields, menu and indicators are
        /// set, then the language and both layers are installed, then settings are applied and the
        /// first fill is attempted, and only then are events subscribed.
        /// </summary>
        public CyDisassemblyView(WellaTo fmk, CyBackendWrapper backendWrapper, CyBreakpointMenu menu)
        {
            // fmk is accepted but not kept.
            ZalroVio.SuppressUnused(fmk);
            InitializeComponent();
            // Creates the control's handle during construction.
            CreateControl();

            m_backendWrapper = backendWrapper;
            m_bptMenu = menu;
            m_programData = null;

            // disable default .Net popups
            m_editor.DefaultContextMenuEnabled = false;

            // The menu must exist before HandleSettingsSaving and DoUpdate run, because both read
            // and write its toggles.
            m_menu = new TextAreaMenu(this, m_backendWrapper);

            //initialize breakpoint indicator
            m_bpt_ind = new CyDictionary<CyBreakpoint, CySpanIndicator>();

            //initialize current line indicator
            m_curLineIndicator = new NorleNo.Framework.DocumentManager.CySpanIndicator(new CyDissasemblyIndicator());

            m_editor.SplitType = SyntaxEditorSplitType.None;
            // The designer turned lexical parsing off; it is turned back on here so the
            // disassembly language can colour the lines.
            m_editor.Document.LexicalParsingEnabled = true;
            m_editor.Document.Language = new CyDisassemblySyntaxLanguage();
            // Both layers must exist before any indicator refresh, since those refreshes index
            // SpanIndicatorLayers by name.
            m_editor.Document.SpanIndicatorLayers.Add(new SpanIndicatorLayer(CURRENT_LINE, 1));
            m_editor.Document.SpanIndicatorLayers.Add(new SpanIndicatorLayer(BREAKPOINT, 0));

            AddHelp("Debugger/Disassembly_Window.htm");

            // Overrides the vertical scroll bar set by the designer.
            m_editor.ScrollBarType = ScrollBarType.None;

            //
            // attach to settings changed
            //
            HandleSettingsSaving(null, null);
            // Called directly with null arguments to apply font, toggles and colours before the
            // first fill; the first DoUpdate does nothing unless the backend is already stopped.
            DoUpdate(true);
            // Later saves of the window settings reapply font, toggles and colours through the
            // same handler.
            DisassemblyWindowSettings.SettingsSaving += new System.Configuration.SettingsSavingEventHandler(HandleSettingsSaving);

            // Backend events may arrive off the UI thread; each handler re-posts itself when
            // needed.
            m_backendWrapper.OnDebugStateChanged += HandleDebugStateChanged;
            m_backendWrapper.OnBreakpointChanged += HandleBreakpointChanged;

            // attach to editor events
            m_editor.ViewMouseDown += new EditorViewMouseEventHandler(m_editor_ViewMouseDown);
            // Selection changes are forwarded as SelectionInfoChanged.
            m_editor.SelectionChanged += new SelectionEventHandler(m_editor_SelectionChanged);
        }

        /// <summary>
        /// Scroll to the row corresponding to the specified address, and select that row.
        /// </summary>
        /// <param name="address"></param>
        public void GoToAddress(ulong address)
        {
            // The lookup rebuilds the address map first if the text was replaced since the last
            // build.
            int addrLine = AddressToLineNumber(address);

            // Rejects the sentinel and any index that no longer fits the current document.
            if (addrLine != INVALID_LINE && m_editor.Document.Lines.Count > addrLine)
            {
                // Passing half the visible line count places the target line near the middle of
                // the view instead of at an edge.
                m_editor.SelectedView.GoToLine(addrLine, m_editor.SelectedView.VisibleDisplayLineCount / 2);
            }
        }

        /// <summary>
        /// Update this view with new information.
        /// </summary>
        private void DoUpdate(bool refreshTxt)
        {
            // Nothing is refreshed unless the backend is stopped; running or disconnected states
            // leave the display as it is.
            if (CyAutoDbgRunState.C_STAT_STOPPED == m_backendWrapper.RunStatus)
            {
                CyErr err = CyErr.Ok;

                // if the binary data is not available, fill program data object
                if (m_programData == null)
                {
                    // Program data is fetched only once and reused until a state change clears it.
                    err = m_backendWrapper.GetProgramData(out m_programData);
                }

                // Without program data there is nothing to show yet.
                if (m_programData == null)
                    return;

                // disassembled lines should be refreshed if disassembly is not empty
                // only empty disassembly instructions can be changed with user settings:
                // Address or Binary
                if (refreshTxt || String.IsNullOrEmpty(m_editor.Document.Text))
                {
                    // fill the control
                    m_editor.Document.Text =
                        m_programData.GetDisassemblyText(
                        m_menu.ShowSource,
                        m_menu.ShowBinary,
                        m_menu.ShowLineNumbers,
                        m_menu.HideBlankLines);
                    // Invalidate the map
                    InvalidateAddrLineMap();
                }                
                // These run even when the text was kept, so a new stop location or breakpoint set
                // is reflected on every update.
                RefreshCurrentLineIndicator();
                RefreshBreakpointIndicators();
                // Finally scrolls so the stop address is visible and centred.
                GoToAddress(m_backendWrapper.StoppedLocation.Address);
            }
        }

        /// <summary>
        /// Invalidates current map.
        /// </summary>
        private void InvalidateAddrLineMap()
        {
            // Clearing is enough to invalidate: BuildAddrLineMap treats an empty map as needing a
            // full scan.
            m_addrToLine.Clear();
        }

        /// <summary>
        /// Build map of addresses to lines.
        /// </summary>
        private void BuildAddrLineMap()
        {
            // A non-empty map is assumed to match the current text; only InvalidateAddrLineMap
            // resets it.
            if (m_addrToLine.Count > 0)
                return;

            foreach (DocumentLine line in m_editor.Document.Lines)
            {
                // Source and blank lines fail the match and are left out, so only instruction
                // lines enter the map.
                Match match = AddrPattern.Match(line.Text);
                if (match.Success)
                {
                    ulong tempAddress;
                    // A prefix that the strict parser rejects is skipped rather than stopping the
                    // scan.
                    if (CyBasic.ParseUnsignedLongStrict(match.Value, out tempAddress))
                    {
                        // If two lines carry the same address, the later line overwrites the
                        // earlier one.
                        m_addrToLine[tempAddress] = line.Index;
                    }
                }
            }
        }

        /// <summary>
        /// Return line number for instruction for a given address.
        /// </summary>
        /// <param name="address"></param>
        /// <returns></returns>
        private int AddressToLineNumber(ulong address)
        {
            BuildAddrLineMap();

            int result;
            // An address with no instruction line gives the sentinel rather than an exception.
            if (!m_addrToLine.TryGetValue(address, out result))
            {
                return INVALID_LINE;
            }

            return result;
        }

        /// <summary>
        /// Find the address corresponding to this line in the editor.
        /// </summary>
        /// <param name="line"></param>
        /// <returns></returns>
        private ulong GetAddressFromLine(int line)
        {
            // Scans downward from the given line until one starts with "0x", so a click on a
            // source line resolves to the next instruction below it.
            string text = string.Empty;
            do
            {
                // If no instruction line is found before the end, the size of the disassembly
                // address range is returned in place of an address.
                if (line >= m_editor.Document.Lines.Count)
                    return m_backendWrapper.DisassemblyAddrSpace.Second.Size;

                text = m_editor.Document.Lines[line].Text;
                ++line;
            } while (!text.StartsWith("0x"));

            // Takes the text between "0x" and the first space; for "0x00A4 mov" that is "00A4",
            // parsed as hex to 164.
            string addr = text.Substring(2, text.IndexOf(' ')-2);
            return Convert.ToUInt64(addr, HEX);
        }

        private void CreateBreakpointIndicator(CyBreakpoint bpt)
        {
            // Skips breakpoints already drawn, those without backend data, and those at address 0.
            if (!m_bpt_ind.ContainsKey(bpt) && bpt.BackendData != null && bpt.BackendData.Address > 0)
            {
                // The backend address is made relative by subtracting the debugger address of the
                // first part of the address space before the lookup; 0x10000100 minus 0x10000000
                // looks up 0x100.
                ulong relativeAddress = bpt.BackendData.Address - m_backendWrapper.DisassemblyAddrSpace.First.DebuggerAddress;
                int line = AddressToLineNumber(relativeAddress);

                // A negative result, including the sentinel, or a stale index leaves the
                // breakpoint without a marker.
                if (line >= 0 && line < m_editor.Document.Lines.Count)
                {
                    // The indicator takes a one-based line number, hence line + 1, and the same
                    // number selects the text range below.
                    CyBreakpointIndicator bpi = new CyBreakpointIndicator(bpt, "c:\\none", line + 1);
                    CySpanIndicator span_ind = new CySpanIndicator(bpi);
                    TextRange range = m_editor.GetTextRange(bpi.LineNumber);

                    m_editor.Document.SpanIndicatorLayers[BREAKPOINT].Add(span_ind, range, false);
                    // Recorded only after the span is added, so m_bpt_ind lists exactly the
                    // breakpoints that have a span.
                    m_bpt_ind.Add(bpt, span_ind);
                }
            }
        }

        private void RemoveBreakpointIndicator(CyBreakpoint bpt)
        {
            // Breakpoints without a recorded span are ignored, so removing twice is harmless.
            if (m_bpt_ind.ContainsKey(bpt))
            {
                m_editor.Document.SpanIndicatorLayers[BREAKPOINT].Remove(m_bpt_ind[bpt]);
                m_bpt_ind.Remove(bpt);
            }
        }

        /// <summary>
        /// Update location of current line indicator.
        /// </summary>
        private void RefreshCurrentLineIndicator()
        {
            // Editor line index plus one gives the indicator's one-based number; an address on
            // line index 5 gives 6, and the sentinel stays negative.
            m_curLineIndicator.SpanIndicator.LineNumber = 1 + AddressToLineNumber(m_backendWrapper.StoppedLocation.Address);

            // The layer is cleared first so at most one current-line mark exists at a time.
            m_editor.Document.SpanIndicatorLayers[CURRENT_LINE].Clear();
            // add current line indicator
            if (m_curLineIndicator.SpanIndicator.LineNumber > 0)
            {
                TextRange range = m_editor.GetTextRange(m_curLineIndicator.SpanIndicator.LineNumber);
                m_editor.Document.SpanIndicatorLayers[CURRENT_LINE].Add(m_curLineIndicator, range, false);
            }
        }

        private void RefreshBreakpointIndicators()
        {
            CyBreakpointList bpts = m_backendWrapper.Breakpoints;

            // remove all breakpoints
            foreach (CyBreakpoint cyBkp in bpts)
            {
                // Every span for a breakpoint in the current list is removed, then all are
                // recreated against the current text and address map.
                RemoveBreakpointIndicator(cyBkp);
            }

            // create breakpoint indicators
            foreach (CyBreakpoint cyBkp in bpts)
            {
                CreateBreakpointIndicator(cyBkp);
            }
        }
        #endregion

        #region Event handlers
        private void m_editor_ViewMouseDown(object sender, EditorViewMouseEventArgs e)
        {
            // Only margin clicks and right clicks on text are handled; other hit targets are
            // ignored.
            if (e.HitTestResult.Target == SyntaxEditorHitTestTarget.Margin)
            {
                // Breakpoint margin clicked

                ulong address = GetAddressFromLine(e.HitTestResult.EditPosition.Line);
                // Backend breakpoint addresses minus this offset are compared with line addresses,
                // in the same relative space CreateBreakpointIndicator uses.
                ulong offset = m_backendWrapper.DisassemblyAddrSpace.First.DebuggerAddress;

                // A left click toggles: every breakpoint at the line's address is removed, and a
                // plain address breakpoint is added only if none existed.
                if (e.Button == MouseButtons.Left)
                {
                    // Matches are collected first and removed after the loop, so the backend list
                    // is not changed while it is being enumerated.
                    List<CyBreakpoint> currentBreakpoints = new List<CyBreakpoint>();

                    // Remember if the user tried to remove a breakpoint from this line,
                    // because we might want to add one instead.
                    foreach (CyBreakpoint bkp in m_backendWrapper.Breakpoints)
                    {
                        if (bkp.BackendData != null && bkp.BackendData.Address - offset == address)
                        {
                            currentBreakpoints.Add(bkp);
                        }
                    }

                    foreach (CyBreakpoint bkp in currentBreakpoints)
                    {
                        m_backendWrapper.RemoveBreakpoint(bkp);
                    }

                    if (currentBreakpoints.Count == 0)
                    {
                        CyBreakpoint newBpt = new CyAddressBreakpoint(address, false, 0, string.Empty);
                        m_backendWrapper.AddBreakpoint(newBpt);
                    }
                }
                else
                {
                    // Any other button opens the breakpoint menu for the first breakpoint at this
                    // address; if none matches, nothing is shown.
                    foreach (CyBreakpoint bkp in m_backendWrapper.Breakpoints)
                    {
                        if (bkp.BackendData != null && bkp.BackendData.Address - offset == address)
                        {
                            m_bptMenu.Selected = new CyBreakpoint[] { bkp };
                            m_bptMenu.Show(System.Windows.Forms.Cursor.Position);
                            break;
                        }
                    }
                }
            }
            else if (e.HitTestResult.Target == SyntaxEditorHitTestTarget.Text)
            {
                // Text area clicked

                if (e.Button == MouseButtons.Right)
                {
                    // The zero-based line is stored before showing the menu, so its commands act
                    // on the line under the cursor.
                    m_menu.Line = e.HitTestResult.EditPosition.Line;
                    m_menu.UpdateAndShow(Cursor.Position);
                }
            }
        }

        /// <summary>
        /// Handler for panel settings save.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleSettingsSaving(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Settings saves may be raised on another thread; the call is re-posted asynchronously
            // to the UI thread with the same arguments.
            if (m_backendWrapper.ThreadManager.InvokeRequired)
            {
                m_backendWrapper.ThreadManager.AsyncInvoke(new EventHandler<System.ComponentModel.CancelEventArgs>(HandleSettingsSaving), sender, e);
            }
            else
            {
                // Apply font
                m_editor.Font = DisassemblyWindowSettings.DisassemblyInstr.FontType;

                // Only source and binary ticks are reapplied here; the text is not regenerated by
                // this handler.
                m_menu.ShowSource = DisassemblyWindowSettings.ShowSource;
                m_menu.ShowBinary = DisassemblyWindowSettings.ShowBinary;

                // Zero-length tokens serve only to fetch the language's two shared style objects;
                // changing their colours restyles every line of that kind.
                IToken asm_tok = new CyDisassemblyToken(CyDisassemblyToken.TOKEN_ASSEMBLY, 0, 0);
                IToken code_tok = new CyDisassemblyToken(CyDisassemblyToken.TOKEN_CODE, 0, 0);
                HighlightingStyle asm_set = m_editor.Document.Language.GetHighlightingStyle(asm_tok);
                HighlightingStyle code_set = m_editor.Document.Language.GetHighlightingStyle(code_tok);

                asm_set.BackColor = DisassemblyWindowSettings.DisassemblyInstr.Background;
                asm_set.ForeColor = DisassemblyWindowSettings.DisassemblyInstr.Foreground;
                code_set.BackColor = DisassemblyWindowSettings.SourceCode.Background;
                code_set.ForeColor = DisassemblyWindowSettings.SourceCode.Foreground;
            }
        }

        private void HandleDebugStateChanged(object sender, ZalroVioStateEventArgs args)
        {
            if (m_backendWrapper.ThreadManager.InvokeRequired)
            {
                m_backendWrapper.ThreadManager.AsyncInvoke(new EventHandler<ZalroVioStateEventArgs>(HandleDebugStateChanged), sender, args);
            }
            else
            {
                // Disabled, ready and connected states clear the text, address map and cached
                // program data so the next update fetches afresh; running removes only the
                // current-line mark; updated refreshes indicators and keeps the text; other states
                // are ignored.
                switch (args.State)
                {
                    case ZalroVioState.DISABLED:
                    case ZalroVioState.READY:
                    case ZalroVioState.CONNECTED:
                        // we really need to flush the display fields so that when new program code comes in, no stale data will stay
                        m_editor.Text = String.Empty;
                        InvalidateAddrLineMap();
                        m_programData = null;
                        break;
                    case ZalroVioState.RUNNING:
                        m_editor.Document.SpanIndicatorLayers[CURRENT_LINE].Clear();
                        break;
                    case ZalroVioState.UPDATED:
                        DoUpdate(false);
                        break;
                }
            }
        }

        private void HandleBreakpointChanged(object sender, CyBreakpointEventArgs e)
        {
            if (m_backendWrapper.ThreadManager.InvokeRequired)
            {
                m_backendWrapper.ThreadManager.AsyncInvoke(new EventHandler<CyBreakpointEventArgs>(HandleBreakpointChanged), sender, e);
            }
            else
            {
                switch (e.Change)
                {
                    case CyBreakpointChangeType.CREATED:
                        // A new breakpoint is drawn at once only while running or stopped;
                        // otherwise it is drawn by the next RefreshBreakpointIndicators.
                        if (m_backendWrapper.RunStatus == CyAutoDbgRunState.C_STAT_RUNNING ||
                            m_backendWrapper.RunStatus == CyAutoDbgRunState.C_STAT_STOPPED)
                        {
                            // create marker for this breakpoint
                            CreateBreakpointIndicator(e.Breakpoint);
                        }
                        break;
                    case CyBreakpointChangeType.MODIFIED:
                        // A modified breakpoint that already has a span only needs a repaint; one
                        // that has gained backend data but has no span yet gets one created.
                        if (e.Breakpoint.BackendData != null)
                        {
                            if (m_bpt_ind.ContainsKey(e.Breakpoint))
                            {
                                m_editor.Refresh();
                            }
                            else
                            {
                                CreateBreakpointIndicator(e.Breakpoint);
                            }
                        }
                        break;
                    // Removal is a no-op for breakpoints that were never drawn.
                    case CyBreakpointChangeType.REMOVED: RemoveBreakpointIndicator(e.Breakpoint);
                        break;
                }
            }
        }
        #endregion

        #region Dispose
        /// <summary>
        /// Unsubscribes every handler attached in the constructor; new delegate instances still
        /// detach the old ones because delegate removal matches by target and method.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // remove event handler
                m_editor.ViewMouseDown -= new EditorViewMouseEventHandler(m_editor_ViewMouseDown);

                m_editor.SelectionChanged -= new SelectionEventHandler(m_editor_SelectionChanged);

                m_backendWrapper.OnBreakpointChanged -= HandleBreakpointChanged;
                m_backendWrapper.OnDebugStateChanged -= HandleDebugStateChanged;

                DisassemblyWindowSettings.SettingsSaving -= new System.Configuration.SettingsSavingEventHandler(HandleSettingsSaving);

                m_backendWrapper = null;

                // Disposing the menu also disposes all of its items through its own Dispose
                // override.
                m_menu.Dispose();
                m_menu = null;
                m_bptMenu = null;
                m_bpt_ind = null;

                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion

        #region ICyFindReplaceDoc Members

        /// <summary>
        /// Since the debug flow does not have a filename, we user the Tab Title instead (current implementation).
        /// </summary>
        string ICyFindReplaceDoc.Name => base.Name;

        /// <summary>
        /// The disassembly is not backed by a file, so find results cannot be opened as one.
        /// </summary>
        bool ICyFindReplaceDoc.IsFile => false; // No

        bool ICyFindReplaceDoc.IsReplaceSupported => false;  // No

        bool ICyFindReplaceDoc.HasAreaSelected
        {
            // Selection and search blocks are delegated to the shared syntax-editor find helper.
            get { return CySyntaxEditorFindHelper.HasAreaSelected(m_editor); }
        }

        IEnumerable<CyFindReplaceBlock> ICyFindReplaceDoc.GetBlocksToSearch(bool includeHidden, bool reverse, bool justSelection)
        {
            return CySyntaxEditorFindHelper.GetBlocksToSearch(m_editor, includeHidden, reverse, justSelection);
        }

        CyErr ICyFindReplaceDoc.Replace(IDictionary<object, IList<CyFindReplaceLocation>> locations, string replacement)
        {
            // Replacement always returns an error, matching IsReplaceSupported being false.
            return new CyErr("Disassembly is read-only");
        }

        CyRsltOrErr<IList<CyDocLoc>> ICyFindReplaceDoc.GetDocLoc(CyFindReplaceBlock block, int startOffset, int len)
        {
            return CySyntaxEditorFindHelper.GetDocLoc(Name, block, startOffset, len);
        }

        Rectangle ICyFindReplaceDoc.DisplayResults(IList<CyDocLoc> docLocs)
        {
            // The first two locations are read as begin and end; a missing one is passed as null.
            CyFileLocation0 beginLoc = docLocs.Count > 0 ? CyDocLoc.ParseFileEditorDocLoc(docLocs[0]) : null;
            CyFileLocation0 endLoc = docLocs.Count > 1 ? CyDocLoc.ParseFileEditorDocLoc(docLocs[1]) : null;

            return CySyntaxEditorFindHelper.DisplayResults(m_editor, beginLoc, endLoc);
        }
        #endregion

        #region IModalDebug Members
        public event EventHandler SelectionInfoChanged;
        #endregion

        #region IModalDebug Methods
        /// <summary>
        /// Raises the <see cref="E:SelectionInfoChanged"/> event.
        /// </summary>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected virtual void OnSelectionInfoChanged(EventArgs e)
        {
            // Raised through the shared helper with this control as sender.
            CyBasic.RaiseEvent(SelectionInfoChanged, this, e);
        }
        #endregion

        #region Help
        /// <summary>
        /// Handles the SelectionChanged event of the Editor control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="ActiproSoftware.SyntaxEditor.SelectionEventArgs"/> instance containing the event data.</param>
        private void m_editor_SelectionChanged(object sender, SelectionEventArgs e)
        {
            OnSelectionInfoChanged(EventArgs.Empty);
        }
        #endregion

        /// <summary>
        /// Overwrites the line from the last right-click, then runs the same path as the menu's
        /// run-to command, returning the backend's result.
        /// </summary>
        internal CyErr RunToInstructionLine(int line)
        {
            m_menu.Line = line;
            return m_menu.RunToInstr();
        }

        internal void GotoPC()
        {
            // Delegates to the menu, which scrolls to the backend's stop address.
            m_menu.GotoPC();
        }
    }
}
#pragma warning restore 1591
