/*
 * Provides an abstract "..." button that opens a path picker when clicked and reports the chosen
 * path. A subclass implements HandleClick, which shows its dialog and stores the choice in
 * SelectedPath. OnClick then raises Selected with that path before the normal Click handlers run.
 * GetLongestExistingPath lets subclasses seed a dialog from a path that is only partly usable.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.IO;

namespace NorleNo.Common.Base.Controls
{
    [ToolboxBitmap(typeof(Button))]
    [ToolboxItem(true)]
    public abstract class CyEllipsisBrowseButton : CyButton
    {
        /// <summary>
        /// Selects which check GetLongestExistingPath applies while walking up a path.
        /// </summary>
        protected enum CyPathType
        {
            FILE,
            DIRECTORY
        }

        private static readonly Size EllipsisButtonSize = new Size(28, 28);

        /// <summary>
        /// Serializes changes to the Selected subscriptions so that concurrent add and remove calls
        /// cannot lose handlers.
        /// </summary>
        protected readonly object m_lock = new object();

        public event EventHandler<CySelectedEventArgs> Selected
        {
            add
            {
                lock (m_lock)
                {
                    m_SelectedEvent += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_SelectedEvent -= value;
                }
            }
        }

        protected CyEllipsisBrowseButton()
        {
            Size = EllipsisButtonSize;
            Text = "...";
        }

        private event EventHandler<CySelectedEventArgs> m_SelectedEvent;

        public string DefaultPath { get; set; }
        public string SelectedPath { get; set; }

        /// <summary>
        /// Hidden from the property grid so the designer does not offer to replace the "..."
        /// caption set in the constructor.
        /// </summary>
        [Browsable(false)]
        public override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                base.Text = value;
            }
        }

        protected abstract bool HandleClick();

        protected virtual void OnSelected(CySelectedEventArgs e)
        {
            CyBasic.RaiseEvent(m_SelectedEvent, this, e);
        }

        /// <summary>
        /// Selected fires only when HandleClick reports a confirmed choice, and it fires before the
        /// base Click handlers, which run in either case.
        /// </summary>
        protected override void OnClick(EventArgs e)
        {
            // Select path
            if (HandleClick())
            {
                OnSelected(new CySelectedEventArgs(SelectedPath));
            }

            // run base click logic
            base.OnClick(e);
        }

        /// <summary>
        /// Trims whitespace and trailing separators, then drops the last segment until the path
        /// passes the check for the given type. For example, with DIRECTORY and only C:\data
        /// passing, "C:\data\new\sub\" becomes "C:\data\new\sub", then "C:\data". A null input
        /// counts as empty, a path rejected by IsValidPath gives empty, and running out of segments
        /// gives empty or null.
        /// </summary>
        protected static string GetLongestExistingPath(string initPath, CyPathType type)
        {
            var path = (initPath ?? string.Empty).Trim();
            path = path.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);

            if (CyDirectory.IsValidPath(path).IsOk)
            {
                while (!string.IsNullOrEmpty(path))
                {
                    CyErr err;
                    if (type == CyPathType.FILE && !CyFile.Exists(path, out err))
                    {
                        path = Path.GetDirectoryName(path);
                    }
                    else if (type == CyPathType.DIRECTORY && !CyDirectory.Exists(path, out err))
                    {
                        path = Path.GetDirectoryName(path);
                    }
                    else
                    {
                        break;
                    }
                }
            }
            else
            {
                path = string.Empty;
            }
            return path;
        }
    }
}
