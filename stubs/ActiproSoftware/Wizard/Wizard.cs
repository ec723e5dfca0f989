// A stand-in for the Actipro library's ActiproSoftware.Wizard namespace (Wizard, WizardPage, button
// settings, events), written from this program's callers. The wizard shows one page at a time with
// a header for interior pages and Help / Back / Next / Finish / Cancel buttons.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ActiproSoftware.Wizard
{
    public enum WizardButtonEnabledDefault { Default, True, False }

    /// <summary>Stack: Back returns to the page shown before; Dynamic: pages are chosen by the caller (Back still returns).</summary>
    public enum WizardPageSequenceType { Stack, Dynamic }

    public enum WizardAcceptButtonDefault { None, NextButton, FinishButton }

    public enum WizardCancelButtonDefault { None, Cancel }

    public class WizardPageCancelEventArgs : CancelEventArgs
    {
        public WizardPageCancelEventArgs(WizardPage page) { Page = page; }
        /// <summary>The page concerned (for SelectionChanging, the page about to be shown).</summary>
        public WizardPage Page { get; }
    }

    public delegate void WizardPageCancelEventHandler(object sender, WizardPageCancelEventArgs e);

    public class WizardPage : UserControl
    {
        public WizardPage()
        {
            IsInteriorPage = true;
            BackButtonVisible = NextButtonVisible = FinishButtonVisible = CancelButtonVisible = HelpButtonVisible = true;
            PageCaption = PageDescription = string.Empty;
        }

        private WizardButtonEnabledDefault m_next, m_back, m_finish, m_cancel;

        /// <summary>Interior pages get the caption header; exterior (first/last) pages don't.</summary>
        public bool IsInteriorPage { get; set; }
        public string PageCaption { get; set; }
        public string PageDescription { get; set; }
        public bool BackButtonVisible { get; set; }
        public bool NextButtonVisible { get; set; }
        public bool FinishButtonVisible { get; set; }
        public bool CancelButtonVisible { get; set; }
        public bool HelpButtonVisible { get; set; }
        public WizardButtonEnabledDefault NextButtonEnabled { get { return m_next; } set { m_next = value; Wizard?.UpdateButtons(); } }
        public WizardButtonEnabledDefault BackButtonEnabled { get { return m_back; } set { m_back = value; Wizard?.UpdateButtons(); } }
        public WizardButtonEnabledDefault FinishButtonEnabled { get { return m_finish; } set { m_finish = value; Wizard?.UpdateButtons(); } }
        public WizardButtonEnabledDefault CancelButtonEnabled { get { return m_cancel; } set { m_cancel = value; Wizard?.UpdateButtons(); } }

        public Wizard Wizard { get; internal set; }

        public event WizardPageCancelEventHandler NextButtonClick;
        public event WizardPageCancelEventHandler BackButtonClick;
        public event EventHandler FinishButtonClick;

        protected internal virtual void OnNextButtonClick(WizardPageCancelEventArgs e) { NextButtonClick?.Invoke(this, e); }
        protected internal virtual void OnBackButtonClick(WizardPageCancelEventArgs e) { BackButtonClick?.Invoke(this, e); }
        protected internal virtual void OnFinishButtonClick(EventArgs e) { FinishButtonClick?.Invoke(this, e); }
    }

    public class WizardPageCollection : IEnumerable
    {
        private readonly Wizard m_owner;
        private readonly List<WizardPage> m_list = new List<WizardPage>();
        internal WizardPageCollection(Wizard owner) { m_owner = owner; }
        public int Count { get { return m_list.Count; } }
        public WizardPage this[int index] { get { return m_list[index]; } }
        public int Add(WizardPage page) { m_list.Add(page); m_owner.OnPageAdded(page); return m_list.Count - 1; }
        public void AddRange(WizardPage[] pages) { foreach (var p in pages) Add(p); }
        public void Insert(int index, WizardPage page) { m_list.Insert(index, page); m_owner.OnPageAdded(page); }
        public void Remove(WizardPage page) { m_list.Remove(page); m_owner.OnPageRemoved(page); }
        public bool Contains(WizardPage page) { return m_list.Contains(page); }
        public int IndexOf(WizardPage page) { return m_list.IndexOf(page); }
        public IEnumerator GetEnumerator() { return m_list.GetEnumerator(); }
    }

    /// <summary>Draws the wizard (header band and button area).</summary>
    public class WizardRenderer { }

    public class WindowsClassicWizardRenderer : WizardRenderer { }

    public class Wizard : ContainerControl, ISupportInitialize
    {
        private const int HeaderHeight = 58;
        private readonly Panel m_header = new Panel { Dock = DockStyle.Top, Height = HeaderHeight, BackColor = SystemColors.Window };
        private readonly Label m_caption = new Label { AutoSize = false, Location = new Point(12, 8), Font = new Font(Control.DefaultFont, FontStyle.Bold) };
        private readonly Label m_description = new Label { AutoSize = false, Location = new Point(24, 28) };
        private readonly Panel m_buttons = new Panel { Dock = DockStyle.Bottom, Height = 44 };
        private readonly Panel m_pageArea = new Panel { Dock = DockStyle.Fill };
        private readonly Stack<WizardPage> m_history = new Stack<WizardPage>();
        private WizardPage m_selected;
        private int m_buttonHeight = 23;

        public Wizard()
        {
            Pages = new WizardPageCollection(this);
            BackButton = new Button { Text = "< &Back", Width = 75 };
            NextButton = new Button { Text = "&Next >", Width = 75 };
            FinishButton = new Button { Text = "&Finish", Width = 75 };
            CancelButton = new Button { Text = "Cancel", Width = 75 };
            HelpButton = new Button { Text = "&Help", Width = 75 };
            m_header.Controls.Add(m_caption);
            m_header.Controls.Add(m_description);
            m_header.Paint += (s, e) => e.Graphics.DrawLine(SystemPens.ControlDark, 0, m_header.Height - 1, m_header.Width, m_header.Height - 1);
            m_buttons.Controls.AddRange(new Control[] { HelpButton, BackButton, NextButton, FinishButton, CancelButton });
            m_buttons.Paint += (s, e) => e.Graphics.DrawLine(SystemPens.ControlDark, 0, 0, m_buttons.Width, 0);
            m_buttons.Resize += (s, e) => LayoutButtons();
            Controls.Add(m_pageArea);
            Controls.Add(m_header);
            Controls.Add(m_buttons);
            BackButton.Click += (s, e) => GoBack();
            NextButton.Click += (s, e) => GoNext();
            FinishButton.Click += (s, e) => Finish();
            CancelButton.Click += (s, e) => DoCancel();
            HelpButton.Click += (s, e) => OnHelpButtonClick(EventArgs.Empty);
            PageSequenceType = WizardPageSequenceType.Stack;
            Renderer = new WindowsClassicWizardRenderer();
        }

        public WizardPageCollection Pages { get; }
        public Button BackButton { get; }
        public Button NextButton { get; }
        public Button FinishButton { get; }
        public new Button CancelButton { get; }
        public Button HelpButton { get; }
        /// <summary>
        /// Renderer is stored but never read, and the renderer classes here are empty, so setting
        /// it leaves the look unchanged; in the Actipro library the renderer draws the wizard's
        /// header band and button area.
        /// </summary>
        public WizardRenderer Renderer { get; set; }
        public WizardPageSequenceType PageSequenceType { get; set; }
        public WizardAcceptButtonDefault FormAcceptButton { get; set; }
        public WizardCancelButtonDefault FormCancelButton { get; set; }

        public string BackButtonText { get { return BackButton.Text; } set { BackButton.Text = value; } }
        public string NextButtonText { get { return NextButton.Text; } set { NextButton.Text = value; } }
        public string FinishButtonText { get { return FinishButton.Text; } set { FinishButton.Text = value; } }
        public string CancelButtonText { get { return CancelButton.Text; } set { CancelButton.Text = value; } }
        public string HelpButtonText { get { return HelpButton.Text; } set { HelpButton.Text = value; } }
        public int BackButtonWidth { get { return BackButton.Width; } set { BackButton.Width = value; LayoutButtons(); } }
        public int NextButtonWidth { get { return NextButton.Width; } set { NextButton.Width = value; LayoutButtons(); } }
        public int FinishButtonWidth { get { return FinishButton.Width; } set { FinishButton.Width = value; LayoutButtons(); } }
        public int CancelButtonWidth { get { return CancelButton.Width; } set { CancelButton.Width = value; LayoutButtons(); } }
        public int HelpButtonWidth { get { return HelpButton.Width; } set { HelpButton.Width = value; LayoutButtons(); } }
        public int ButtonHeight { get { return m_buttonHeight; } set { m_buttonHeight = value; m_buttons.Height = value + 20; LayoutButtons(); } }

        public event WizardPageCancelEventHandler NextButtonClick;
        public event WizardPageCancelEventHandler BackButtonClick;
        public event WizardPageCancelEventHandler SelectionChanging;
        public event EventHandler SelectionChanged;
        public event EventHandler FinishButtonClick;
        public event CancelEventHandler CancelButtonClick;
        public event EventHandler HelpButtonClick;

        public WizardPage SelectedPage
        {
            get { return m_selected; }
            set { Select(value, true); }
        }

        public int SelectedIndex
        {
            get { return m_selected == null ? -1 : Pages.IndexOf(m_selected); }
            set { if (value >= 0 && value < Pages.Count) Select(Pages[value], true); }
        }

        internal void OnPageAdded(WizardPage page)
        {
            page.Wizard = this;
            page.Visible = false;
            page.Dock = DockStyle.Fill;
            m_pageArea.Controls.Add(page);
            if (m_selected == null) Select(page, false);
            UpdateButtons();
        }

        internal void OnPageRemoved(WizardPage page)
        {
            m_pageArea.Controls.Remove(page);
            page.Wizard = null;
            if (m_selected == page) { m_selected = null; if (Pages.Count > 0) Select(Pages[0], false); }
            UpdateButtons();
        }

        /// <summary>Shows a page (SelectionChanging may cancel); forward moves remember the page left for Back.</summary>
        private bool Select(WizardPage page, bool remember)
        {
            if (page == null || page == m_selected) return false;
            var args = new WizardPageCancelEventArgs(page);
            OnSelectionChanging(args);
            if (args.Cancel) return false;
            if (remember && m_selected != null) m_history.Push(m_selected);
            var old = m_selected;
            m_selected = page;
            page.Visible = true;
            if (old != null) old.Visible = false;
            UpdateButtons();
            OnSelectionChanged(EventArgs.Empty);
            return true;
        }

        internal void UpdateButtons()
        {
            var p = m_selected;
            bool last = p != null && Pages.IndexOf(p) == Pages.Count - 1;
            m_header.Visible = p != null && p.IsInteriorPage;
            m_caption.Text = p?.PageCaption;
            m_description.Text = p?.PageDescription;
            BackButton.Visible = p == null || p.BackButtonVisible;
            NextButton.Visible = p == null || p.NextButtonVisible;
            FinishButton.Visible = p == null || p.FinishButtonVisible;
            CancelButton.Visible = p == null || p.CancelButtonVisible;
            HelpButton.Visible = p == null || p.HelpButtonVisible;
            BackButton.Enabled = Resolve(p?.BackButtonEnabled, m_history.Count > 0 || (p != null && Pages.IndexOf(p) > 0));
            NextButton.Enabled = Resolve(p?.NextButtonEnabled, p != null && !last);
            FinishButton.Enabled = Resolve(p?.FinishButtonEnabled, last);
            CancelButton.Enabled = Resolve(p?.CancelButtonEnabled, true);
            LayoutButtons();
        }

        private static bool Resolve(WizardButtonEnabledDefault? v, bool dflt)
        {
            return v == WizardButtonEnabledDefault.True || (v != WizardButtonEnabledDefault.False && dflt);
        }

        private void LayoutButtons()
        {
            int y = (m_buttons.Height - m_buttonHeight) / 2 + 1;
            int x = m_buttons.Width - 10;
            foreach (var b in new[] { CancelButton, FinishButton, NextButton, BackButton })
            {
                b.Height = m_buttonHeight;
                if (!b.Visible) continue;
                x -= b.Width;
                b.Location = new Point(x, y);
                x -= b == NextButton ? 8 : (b == BackButton ? 0 : 8);
            }
            HelpButton.Height = m_buttonHeight;
            HelpButton.Location = new Point(10, y);
            m_caption.Width = m_description.Width = Math.Max(0, Width - 36);
        }

        /// <summary>Goes to the next page unless a NextButtonClick handler cancels.</summary>
        public void GoNext()
        {
            var p = m_selected;
            if (p == null) return;
            var args = new WizardPageCancelEventArgs(p);
            p.OnNextButtonClick(args);
            if (!args.Cancel) OnNextButtonClick(args);
            if (args.Cancel) return;
            int i = Pages.IndexOf(p);
            if (i + 1 < Pages.Count) Select(Pages[i + 1], true);
        }

        /// <summary>Goes back to the page shown before unless a BackButtonClick handler cancels.</summary>
        public void GoBack()
        {
            var p = m_selected;
            if (p == null) return;
            var args = new WizardPageCancelEventArgs(p);
            p.OnBackButtonClick(args);
            if (!args.Cancel) OnBackButtonClick(args);
            if (args.Cancel) return;
            bool fromHistory = m_history.Count > 0;
            WizardPage target = fromHistory ? m_history.Pop() : (Pages.IndexOf(p) > 0 ? Pages[Pages.IndexOf(p) - 1] : null);
            if (target != null && !Select(target, false) && fromHistory) m_history.Push(target);
        }

        private void Finish()
        {
            m_selected?.OnFinishButtonClick(EventArgs.Empty);
            OnFinishButtonClick(EventArgs.Empty);
            CloseForm(DialogResult.OK);
        }

        private void DoCancel()
        {
            var args = new CancelEventArgs();
            CancelButtonClick?.Invoke(this, args);
            if (!args.Cancel) CloseForm(DialogResult.Cancel);
        }

        private void CloseForm(DialogResult result)
        {
            var form = FindForm();
            if (form == null) return;
            form.DialogResult = result;
            if (!form.Modal) form.Close();
        }

        protected virtual void OnNextButtonClick(WizardPageCancelEventArgs e) { NextButtonClick?.Invoke(this, e); }
        protected virtual void OnBackButtonClick(WizardPageCancelEventArgs e) { BackButtonClick?.Invoke(this, e); }
        protected virtual void OnSelectionChanging(WizardPageCancelEventArgs e) { SelectionChanging?.Invoke(this, e); }
        protected virtual void OnSelectionChanged(EventArgs e) { SelectionChanged?.Invoke(this, e); }
        protected virtual void OnFinishButtonClick(EventArgs e) { FinishButtonClick?.Invoke(this, e); }
        protected virtual void OnHelpButtonClick(EventArgs e) { HelpButtonClick?.Invoke(this, e); }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            var form = FindForm();
            if (form == null) return;
            if (FormAcceptButton == WizardAcceptButtonDefault.NextButton) form.AcceptButton = NextButton;
            else if (FormAcceptButton == WizardAcceptButtonDefault.FinishButton) form.AcceptButton = FinishButton;
            if (FormCancelButton == WizardCancelButtonDefault.Cancel) form.CancelButton = CancelButton;
        }

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { UpdateButtons(); }
    }
}
