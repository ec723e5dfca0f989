/*
 * Adds ComboBox helpers: a null-tolerant AddRange, and AutoSelectOff, which hooks the drop-down
 * list window of a combo box. AutoSelectOff reads the list's window handle with
 * CB_GETCOMBOBOXINFO, either at once or once the handle is created. It attaches a NativeWindow
 * subclass that turns the list's prefix-search message into the exact-match one. A static
 * dictionary keyed by combo box keeps each subclass alive until the combo's handle is destroyed;
 * the subclass is then released and removed.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace NorleNo.Common.Base
{
    public static class CyComboBoxExtensions
    {
        #region Excension Methods

        /// <summary>
        /// A null sequence adds nothing; otherwise items are added one at a time in enumeration
        /// order.
        /// </summary>
        public static void AddRange(this ComboBox.ObjectCollection collection, IEnumerable<object> items)
        {
            if (items != null)
            {
                foreach (var item in items)
                {
                    collection.Add(item);
                }
            }
        }
        
        #endregion

        #region Public Functions

        public static void AutoSelectOff(this ComboBox combo)
        {
            Action assign =
                () =>
                {
                    NativeMethods.COMBOBOXINFO boxInfo = new NativeMethods.COMBOBOXINFO();
                    // The structure size must be filled in before the message is sent, because
                    // Win32 uses it to check which layout the caller expects.
                    boxInfo.cbSize = Marshal.SizeOf(boxInfo);

                    NativeMethods.SendMessageCb(combo.Handle, NativeMethods.CB_GETCOMBOBOXINFO,
                        IntPtr.Zero, out boxInfo);

                    DICT[combo] = new CyNativeWindow(boxInfo.hwndList);
                };

            // Reading Handle on a control without one would force it to be created early, so the
            // hook waits for HandleCreated instead.
            if (! combo.IsHandleCreated)
            {
                combo.HandleCreated += (_, __) => assign();
            }
            else
            {
                assign();
            }

            // Releasing the handle detaches the subclass from the list window before the entry is
            // dropped from the dictionary.
            combo.HandleDestroyed += (_, __) =>
            {
                CyNativeWindow window;
                if (DICT.TryGetValue(combo, out window))
                {
                    window.ReleaseHandle();
                    DICT.Remove(combo);
                }
            };
        }

        #endregion

        #region Private Members
        private static Dictionary<ComboBox, CyNativeWindow> DICT = new Dictionary<ComboBox, CyNativeWindow>();

        class CyNativeWindow : NativeWindow
        {
            #region Constants

            private const int LB_FINDSTRING = 0x018F;
            private const int LB_FINDSTRINGEXACT = 0x01A2;

            #endregion

            #region Constructors

            public CyNativeWindow(IntPtr handle)
            {
                AssignHandle(handle);
            }

            #endregion

            #region Overriden Methods with Native Messages

            /// <summary>
            /// Only LB_FINDSTRING is rewritten; every other message passes unchanged to the list's
            /// original window procedure.
            /// </summary>
            protected override void WndProc(ref Message m)
            {
                if (m.Msg == LB_FINDSTRING)
                {
                    m.Msg = LB_FINDSTRINGEXACT;
                }

                base.WndProc(ref m);
            }

            #endregion
        }

        #endregion
    }
}
