/*
 * Exposes the application's output tool window to automation callers. Display selection and
 * clearing go through the window itself. The read-only text members read, select and move the
 * caret in the RichTextBox pane of whichever output log is selected when each call runs. The
 * window is held only through a weak reference and resolved again on every call. Most members run
 * their work inside SafeCall or SafeCallCustom. Callers pass 1-based line numbers, which are
 * converted to the box's 0-based lines, while offsets within a line stay 0-based.
 */
using System;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Framework;
using NorleNo.Extensions.Common;
using NorleNo.Extensions.Gde;
using NorleNo.JalneMex;

namespace NorleNo.Framework
{
    public class CyAutoFwkOutputWindow : CyAutoFwkBase, ICyAutoFwkOutputWindow, ICyAutoFwkReadOnlyTextDoc
    {
        #region Constructor
        public CyAutoFwkOutputWindow(WellaTo fwk, CyOutputToolWindow outputWindow) 
            : base(fwk)
        {
            // Weak, so this automation wrapper does not by itself keep the tool window alive.
            m_outputWindow = new WeakReference(outputWindow);
        }
        #endregion

        private WeakReference m_outputWindow;

        private CyOutputToolWindow GetOutputWindow()
        {
            // Resolves the weak reference on each call; the text passed to Strong is the error
            // message for access after the application has been torn down.
            return Strong<CyOutputToolWindow>(m_outputWindow, "Internal Error -- accessing PrivoNo Creator internals after application tear down");
        }

        protected RichTextBox GetRichTextBox()
        {
            // Looked up per call, so changing the selected log redirects every text member below.
            return GetOutputWindow().GetSelectedOutputLog().Pane;
        }

        #region ICyAutoFwkOutputWindow Members

        public CyAutoFwkOutputDisplay ActiveDisplay
        {
            get
            {
                return SafeCallCustom(() =>
                {
                    CyOutputToolWindow window = GetOutputWindow();
                    return window.GetSelectedDisplay();
                });
            }
            set
            {
                SafeCall(() =>
                {
                    CyOutputToolWindow window = GetOutputWindow();
                    window.SetSelectedDisplay(value);
                    return CyAutoErr.OK;
                });
            }
        }

        public CyAutoErr ClearActiveDisplay()
        {
            return SafeCall(() =>
            {
                CyOutputToolWindow window = GetOutputWindow();
                window.ClearAll();
                return CyAutoErr.OK;
            });
        }
        #endregion

        #region ICyAutoFwkReadOnlyTextDoc Members

        public int LineCount
        {
            get
            {
                // Read directly rather than inside SafeCall, so a failure to resolve the window or
                // pane reaches the caller as an exception.
                RichTextBox m_richTextBox = GetRichTextBox();
                return m_richTextBox.Lines.Length;
            }
        }

        public CyAutoErr GetCharCount(int line, out int count)
        {
            // The caller gets -1 if the lambda never reaches its assignment; out parameters cannot
            // be captured by a lambda, hence the local copy.
            int _count = -1;
            CyAutoErr err = SafeCall(() =>
            {
                RichTextBox m_richTextBox = GetRichTextBox();
                _count = m_richTextBox.Lines[line - 1].Length;
                return CyAutoErr.OK;
            });

            count = _count;
            return err;
        }

        public CyAutoErr GetText(int line, out string text)
        {
            string _text = null;
            CyAutoErr err = SafeCall(() =>
            {
                RichTextBox m_richTextBox = GetRichTextBox();
                _text = m_richTextBox.Lines[line - 1];
                return CyAutoErr.OK;
            });

            text = _text;
            return err;
        }

        public CyAutoErr GetAllText(out string text)
        {
            string _text = null;
            CyAutoErr err = SafeCall(() =>
            {
                RichTextBox m_richTextBox = GetRichTextBox();
                _text = m_richTextBox.Text;
                return CyAutoErr.OK;
            });

            text = _text;
            return err;
        }

        private static int GetOffset(RichTextBox box, int line, int startOffset) 
        {
            // Line is already 0-based here and the offset is added unchanged, so line index 2
            // starting at character 40 with offset 4 gives 44.
            return box.GetFirstCharIndexFromLine(line) + startOffset;
        }

        public CyAutoErr SelectText(int startLine, int startOffset, int endLine, int endOffset)
        {
            return SafeCall(() =>
            {
                RichTextBox m_richTextBox = GetRichTextBox();
                int start = GetOffset(m_richTextBox, startLine-1, startOffset);
                int end = GetOffset(m_richTextBox, endLine-1, endOffset);
                // The length is the distance between the two absolute indexes, e.g. start 44 and
                // end 50 select 6 characters.
                m_richTextBox.Select(start, end - start);
                return CyAutoErr.OK;
            });
        }

        public string SelectedText
        {
            get
            {
                return SafeCallCustom(() =>
                {
                    RichTextBox m_richTextBox = GetRichTextBox();
                    // Each LF not already preceded by CR becomes CRLF, so "a\nb" turns into
                    // "a\r\nb" while "a\r\nb" stays as it is.
                    return System.Text.RegularExpressions.Regex.Replace(
                        m_richTextBox.SelectedText, "(?<!\r)\n", "\r\n");
                });
            }
        }

        public CyAutoErr CopySelectedTextToClipboard()
        {
            return SafeCall(() =>
            {
               RichTextBox m_richTextBox = GetRichTextBox();
               m_richTextBox.Copy();
               return CyAutoErr.OK;
            });
        }

        public CyAutoErr SetCursorPosition(int line, int offset) 
        {
            return SafeCall(() =>
            {
                RichTextBox m_richTextBox = GetRichTextBox();
                // Only moves the caret; uses the same 1-based line and 0-based offset convention
                // as SelectText.
                m_richTextBox.SelectionStart = GetOffset(m_richTextBox,line-1, offset);
                return CyAutoErr.OK;
            });
        }

        public CyAutoErr GetCursorPosition(out int line, out int offset)
        {
            int _line = -1;
            int _offset = -1;

            CyAutoErr err =  SafeCall(() =>
            {
                RichTextBox m_richTextBox = GetRichTextBox();
                _line = m_richTextBox.GetLineFromCharIndex(m_richTextBox.SelectionStart);
                // The offset is measured from the first character of the caret's line, e.g.
                // SelectionStart 12 on a line starting at 10 gives offset 2.
                _offset = m_richTextBox.SelectionStart - m_richTextBox.GetFirstCharIndexFromLine(_line); 
                return CyAutoErr.OK;
            });

            line = _line + 1;
            offset = _offset;
            return err;
        }
        #endregion
    }
}
