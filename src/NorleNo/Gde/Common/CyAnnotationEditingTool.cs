using System;
using System.Drawing;
using NorleNo.Common.GdeGfxlib;
using NorleNo.Common.Db.GarreTec;

namespace NorleNo.Gde.Common
{
    /// <summary>
    /// Edits the text of one annotation in place. The edit box itself belongs to the text shape
    /// (<see cref="CyTextShape"/>); this tool keeps track of which annotation is being edited and
    /// calls the editor back when the user presses Enter in a one-line edit.
    /// </summary>
    public class CyAnnotationEditingTool
    {
        static readonly CyAnnotationEditingTool s_instance = new CyAnnotationEditingTool();

        /// <summary>Gets the one tool that all editors share.</summary>
        public static CyAnnotationEditingTool Instance { get { return s_instance; } }

        CyAnnotation m_annotation;
        Action m_commit;
        bool m_customEdited;
        string m_customText;

        CyAnnotationEditingTool()
        {
        }

        /// <summary>Gets the annotation being edited, or null.</summary>
        public CyAnnotation Annotation { get { return m_annotation; } }

        /// <summary>Gets whether an annotation is being edited.</summary>
        public bool IsEditing { get { return m_annotation != null; } }

        /// <summary>
        /// Gets or sets whether the edit was started by a command of its own (such as naming a new
        /// terminal) rather than by the user clicking on the text. Cleared when the edit ends.
        /// </summary>
        public bool CustomEdited
        {
            get { return m_customEdited; }
            set { m_customEdited = value; }
        }

        /// <summary>Gets the text now in the edit box; the annotation's own text when not editing.</summary>
        public string NewAnnotationText
        {
            get
            {
                if (m_annotation == null) return string.Empty;
                if (m_customText != null) return m_customText;
                string text;
                if (m_annotation.TextShape.GetTextEditControlText(out text)) return text;
                return m_annotation.TextShape.DisplayText;
            }
        }

        /// <summary>
        /// Starts editing <paramref name="annotation"/>. <paramref name="commit"/> is called when
        /// the user ends a one-line edit with Enter, or at once when the annotation has an editor
        /// of its own (a wire's name dialog), which gives the new text.
        /// </summary>
        public void StartEdit(CyAnnotation annotation, Action commit)
        {
            if (annotation == null) throw new ArgumentNullException("annotation");
            if (m_annotation != null && !ReferenceEquals(m_annotation, annotation)) CancelEdit();

            m_annotation = annotation;
            m_commit = commit;
            CyTextShape text = annotation.TextShape;
            text.NotMultilineAndEnterPressed += TextShape_NotMultilineAndEnterPressed;
            text.StartTextEdit();
            if (annotation.CustomEditor != null)
            {
                string edited = annotation.CustomEditor.Edit(annotation);
                if (edited != null && edited != annotation.EditText) m_customText = edited;
                commit();
                return;
            }
            text.FocusEditBox();
        }

        /// <summary>Gets whether the text, font, alignment or colour differ from the annotation's.</summary>
        public bool HasBeenEdited()
        {
            return m_annotation != null && m_annotation.TextShape.IsEditingText &&
                (m_customText != null || m_annotation.TextShape.HasBeenEdited());
        }

        /// <summary>
        /// Ends the edit and writes the edit box into the annotation. Returns false, with
        /// <paramref name="color"/> empty, when no edit was under way.
        /// </summary>
        public bool EndEdit(out Color color)
        {
            color = Color.Empty;
            CyAnnotation annotation = Detach();
            if (annotation == null || !annotation.TextShape.IsEditingText) return false;
            color = annotation.TextShape.CommitTextEdit();
            return true;
        }

        /// <summary>Ends the edit and leaves the annotation as it was.</summary>
        public void CancelEdit()
        {
            CyAnnotation annotation = Detach();
            if (annotation != null) annotation.TextShape.CancelTextEdit();
        }

        public bool CanCutTextEdit { get { return IsEditing && m_annotation.TextShape.CanCutTextEdit; } }
        public bool CanCopyTextEdit { get { return IsEditing && m_annotation.TextShape.CanCopyTextEdit; } }
        public bool CanDeleteTextEdit { get { return IsEditing && m_annotation.TextShape.IsEditingText; } }
        public bool CanUndoEditText { get { return IsEditing && m_annotation.TextShape.CanUndoEditText; } }
        public bool CanRedoEditText { get { return IsEditing && m_annotation.TextShape.CanRedoEditText; } }

        public void CutEditText() { if (IsEditing) m_annotation.TextShape.CutEditText(); }
        public void CopyEditText() { if (IsEditing) m_annotation.TextShape.CopyEditText(); }
        public void PasteEditText() { if (IsEditing) m_annotation.TextShape.PasteEditText(); }
        public void DeleteEditText() { if (IsEditing) m_annotation.TextShape.DeleteEditText(); }
        public void UndoTextEdit() { if (IsEditing) m_annotation.TextShape.UndoTextEdit(); }
        public void RedoTextEdit() { if (IsEditing) m_annotation.TextShape.RedoTextEdit(); }

        /// <summary>
        /// Sets font, size, colour, style and alignment of <paramref name="annotation"/>. While
        /// the annotation is being edited, only the edit box changes (the change becomes part of
        /// the edit); otherwise the annotation itself changes.
        /// </summary>
        public static void UpdateText(CyAnnotation annotation, CyCanvas canvas, FontFamily family, float emSize,
            Color color, FontStyle style, StringAlignment alignment)
        {
            if (annotation == null) return;
            CyTextShape text = annotation.TextShape;
            if (text.IsEditingText)
            {
                text.UpdateTextEdit(family, emSize, style, color, alignment);
                return;
            }
            if (canvas != null) canvas.SuspendRendering();
            try
            {
                text.UpdateText(family, emSize, style, alignment);
                if (text.Color != color)
                {
                    ValleRixSheetEditor.SetupShape(text, null, new SolidBrush(color), true,
                        canvas != null ? canvas.ArtSupplies : text.Canvas.ArtSupplies);
                }
            }
            finally
            {
                if (canvas != null) canvas.ResumeRendering();
            }
        }

        CyAnnotation Detach()
        {
            CyAnnotation annotation = m_annotation;
            if (annotation != null)
            {
                annotation.TextShape.NotMultilineAndEnterPressed -= TextShape_NotMultilineAndEnterPressed;
            }
            m_annotation = null;
            m_commit = null;
            m_customEdited = false;
            m_customText = null;
            return annotation;
        }

        void TextShape_NotMultilineAndEnterPressed(object sender, CyHandlableEventArgs e)
        {
            Action commit = m_commit;
            if (commit == null) return;
            e.Handled = true;
            commit();
        }
    }
}
