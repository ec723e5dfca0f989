using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace NorleNo.Common.Base.Controls
{
    /// <summary>Carries the path or text the user selected.</summary>
    public class CySelectedEventArgs : EventArgs
    {
        public CySelectedEventArgs(string selected)
        {
            Selected = selected;
        }

        public string Selected { get; private set; }
    }

    /// <summary>Keeps the items whose property has the given value.</summary>
    public class CyFilter
    {
        public CyFilter(string propertyName, string value)
        {
            PropertyName = propertyName;
            Value = value;
        }

        public string PropertyName { get; private set; }
        public string Value { get; private set; }
    }

    /// <summary>A tool tip that can be shown at a point of a control for a given time.</summary>
    public class CyToolTip : ToolTip
    {
        public CyToolTip()
        {
        }

        public CyToolTip(System.ComponentModel.IContainer container)
            : base(container)
        {
        }

        /// <param name="delay">the delay in milliseconds the other delays are worked out from</param>
        public CyToolTip(int delay)
        {
            AutomaticDelay = delay;
        }

        public void ShowToolTip(string text, IWin32Window window, int x, int y, int duration)
        {
            Show(text, window, x, y, duration);
        }
    }

    /// <summary>
    /// A page of a CyWizardForm. The form asks the page before leaving it; OnWizardNext and
    /// OnWizardBack return CyWizardForm.NextPage, CyWizardForm.NoPageChange or the Name of the
    /// page to show.
    /// </summary>
    public class CyWizardPage : UserControl
    {
        public virtual bool OnSetActive()
        {
            return true;
        }

        public virtual bool OnKillActive()
        {
            return true;
        }

        public virtual string OnWizardNext()
        {
            return CyWizardForm.NextPage;
        }

        public virtual string OnWizardBack()
        {
            return CyWizardForm.NextPage;
        }

        public virtual bool OnWizardFinish()
        {
            return true;
        }
    }

    /// <summary>
    /// A menu item showing a grid of colour swatches; clicking one raises the handler with its
    /// colour.
    /// </summary>
    public class JalvaLortripColorPicker : ToolStripControlHost
    {
        private const int SWATCH = 16;
        private const int GAP = 3;

        public static readonly ReadOnlyCollection<Color> DefaultColors = new ReadOnlyCollection<Color>(new[]
        {
            Color.Black, Color.Gray, Color.Maroon, Color.Olive, Color.Green, Color.Teal, Color.Navy, Color.Purple,
            Color.White, Color.Silver, Color.Red, Color.Yellow, Color.Lime, Color.Aqua, Color.Blue, Color.Fuchsia,
        });

        private readonly SwatchPanel m_panel;

        public JalvaLortripColorPicker(EventHandler<CyColorEventArgs> clicked, IList<Color> colors, int columnCount)
            : base(new SwatchPanel(colors, columnCount))
        {
            m_panel = (SwatchPanel)Control;
            m_panel.ColorClicked += (s, e) =>
            {
                clicked(this, e);
                if (Owner is ToolStripDropDown)
                {
                    ((ToolStripDropDown)Owner).Close();
                }
            };
        }

        /// <summary>Marks the swatch of color.</summary>
        public void Check(Color color)
        {
            m_panel.Checked = color;
            m_panel.Invalidate();
        }

        /// <summary>A small image filled with color, for menu items.</summary>
        public static Bitmap CreateColorImage(Color color)
        {
            Bitmap bitmap = new Bitmap(SWATCH, SWATCH);
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                using (Brush brush = new SolidBrush(color))
                    g.FillRectangle(brush, 0, 0, SWATCH - 1, SWATCH - 1);
                g.DrawRectangle(Pens.Gray, 0, 0, SWATCH - 1, SWATCH - 1);
            }
            return bitmap;
        }

        /// <summary>The colour's name when it has one, else its RGB values.</summary>
        public static string ColorToString(Color color)
        {
            if (color.IsNamedColor) return color.Name;
            Color known = Color.FromArgb(color.ToArgb());
            return string.Format("{0}, {1}, {2}", known.R, known.G, known.B);
        }

        private class SwatchPanel : Control
        {
            private readonly List<Color> m_colors;
            private readonly int m_columns;

            public SwatchPanel(IList<Color> colors, int columnCount)
            {
                m_colors = new List<Color>(colors ?? DefaultColors);
                m_columns = Math.Max(1, columnCount);
                int rows = (m_colors.Count + m_columns - 1) / m_columns;
                Size = new Size(GAP + m_columns * (SWATCH + GAP), GAP + rows * (SWATCH + GAP));
                SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
                Checked = Color.Empty;
            }

            public Color Checked { get; set; }

            public event EventHandler<CyColorEventArgs> ColorClicked;

            private Rectangle SwatchBounds(int index)
            {
                return new Rectangle(GAP + (index % m_columns) * (SWATCH + GAP), GAP + (index / m_columns) * (SWATCH + GAP), SWATCH, SWATCH);
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                base.OnPaint(e);
                for (int i = 0; i < m_colors.Count; i++)
                {
                    Rectangle r = SwatchBounds(i);
                    using (Brush brush = new SolidBrush(m_colors[i]))
                        e.Graphics.FillRectangle(brush, r);
                    e.Graphics.DrawRectangle(m_colors[i].ToArgb() == Checked.ToArgb() && Checked != Color.Empty ? Pens.Black : Pens.Gray, r);
                }
            }

            protected override void OnMouseClick(MouseEventArgs e)
            {
                base.OnMouseClick(e);
                for (int i = 0; i < m_colors.Count; i++)
                {
                    if (SwatchBounds(i).Contains(e.Location))
                    {
                        Checked = m_colors[i];
                        CyBasic.RaiseEvent(ColorClicked, this, new CyColorEventArgs(m_colors[i]));
                        return;
                    }
                }
            }
        }
    }

    /// <summary>The shell's folder picker, as CyFolderBrowserDialog calls it.</summary>
    internal static class NativeMethods
    {
        [ComImport, Guid("DC1C5A9C-E88A-4dde-A5A1-60F82A20AEF7")]
        internal class FileOpenDialog
        {
        }

        [Flags]
        internal enum FOS : uint
        {
            FOS_PICKFOLDERS = 0x20,
            FOS_FORCEFILESYSTEM = 0x40,
        }

        internal enum SIGDN : uint
        {
            SIGDN_FILESYSPATH = 0x80058000,
        }

        [ComImport, Guid("43826D1E-E718-42EE-BC55-A1E261C37BFE"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        internal interface IShellItem
        {
            void BindToHandler(IntPtr pbc, [MarshalAs(UnmanagedType.LPStruct)] Guid bhid, [MarshalAs(UnmanagedType.LPStruct)] Guid riid, out IntPtr ppv);
            void GetParent(out IShellItem ppsi);
            void GetDisplayName(SIGDN sigdnName, [MarshalAs(UnmanagedType.LPWStr)] out string ppszName);
            void GetAttributes(uint sfgaoMask, out uint psfgaoAttribs);
            void Compare(IShellItem psi, uint hint, out int piOrder);
        }

        [ComImport, Guid("d57c7288-d4ad-4768-be02-9d969532d960"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        internal interface IFileOpenDialog
        {
            [PreserveSig]
            uint Show(IntPtr parent);
            void SetFileTypes(uint cFileTypes, IntPtr rgFilterSpec);
            void SetFileTypeIndex(uint iFileType);
            void GetFileTypeIndex(out uint piFileType);
            void Advise(IntPtr pfde, out uint pdwCookie);
            void Unadvise(uint dwCookie);
            void SetOptions(FOS fos);
            void GetOptions(out FOS pfos);
            void SetDefaultFolder(IShellItem psi);
            void SetFolder(IShellItem psi);
            void GetFolder(out IShellItem ppsi);
            void GetCurrentSelection(out IShellItem ppsi);
            void SetFileName([MarshalAs(UnmanagedType.LPWStr)] string pszName);
            void GetFileName([MarshalAs(UnmanagedType.LPWStr)] out string pszName);
            void SetTitle([MarshalAs(UnmanagedType.LPWStr)] string pszTitle);
            void SetOkButtonLabel([MarshalAs(UnmanagedType.LPWStr)] string pszText);
            void SetFileNameLabel([MarshalAs(UnmanagedType.LPWStr)] string pszLabel);
            void GetResult(out IShellItem ppsi);
            void AddPlace(IShellItem psi, int fdap);
            void SetDefaultExtension([MarshalAs(UnmanagedType.LPWStr)] string pszDefaultExtension);
            void Close(int hr);
            void SetClientGuid([MarshalAs(UnmanagedType.LPStruct)] Guid guid);
            void ClearClientData();
            void SetFilter(IntPtr pFilter);
            void GetResults(out IntPtr ppenum);
            void GetSelectedItems(out IntPtr ppsai);
        }

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        internal static extern int SHILCreateFromPath([MarshalAs(UnmanagedType.LPWStr)] string pszPath, out IntPtr ppIdl, ref uint rgflnOut);

        [DllImport("shell32.dll")]
        internal static extern int SHCreateShellItem(IntPtr pidlParent, IntPtr psfParent, IntPtr pidl, out IShellItem ppsi);
    }
}
