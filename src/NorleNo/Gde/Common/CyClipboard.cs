using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

namespace NorleNo.Gde.Common
{
    /// <summary>
    /// The clipboard as the design editors use it: their own formats are kept as memory streams,
    /// pictures as bitmaps or metafiles. Data set between <see cref="Open"/> and
    /// <see cref="Close"/> is put on the clipboard together when the clipboard is closed.
    /// </summary>
    public static class CyClipboard
    {
        [ThreadStatic]
        static DataObject s_pending;

        /// <summary>Gets whether the clipboard holds data in <paramref name="format"/>.</summary>
        public static bool ContainsData(string format)
        {
            // Mono, waiting for the clipboard's answer, reads the key events queued and marks the keys they
            // let go as up before it hands them on: Ctrl let go soon after s (the idle pass asking here
            // whether Paste can be between the two) had s handled without Ctrl, not saving. The keys' state
            // is put back, for each key to set as it is handed on.
            var down = s_keysDown?.GetValue(s_keyboard.GetValue(null)) as byte[];
            var was = (byte[])down?.Clone();
            try
            {
                return Clipboard.ContainsData(format);
            }
            catch (System.Runtime.InteropServices.ExternalException)
            {
                // Another program holds the clipboard.
                return false;
            }
            finally
            {
                if (was != null) Array.Copy(was, down, was.Length);
            }
        }

        /// <summary>Mono's keyboard and its state of each key (down or up), set as it reads the key's events.</summary>
        static readonly System.Reflection.FieldInfo s_keyboard = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUIX11")?.GetField("Keyboard", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
        static readonly System.Reflection.FieldInfo s_keysDown = s_keyboard?.FieldType.GetField("key_state_table", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);

        /// <summary>
        /// Gets the data in <paramref name="format"/> as a stream positioned at its start, or null
        /// when the clipboard holds none. <paramref name="owner"/> is the window asking.
        /// </summary>
        public static MemoryStream GetClipboardData(string format, IntPtr owner)
        {
            object data;
            try
            {
                data = Clipboard.GetData(format);
            }
            catch (System.Runtime.InteropServices.ExternalException)
            {
                return null;
            }
            MemoryStream ms = data as MemoryStream;
            if (ms != null)
            {
                ms.Position = 0;
                return ms;
            }
            Stream stream = data as Stream;
            if (stream != null)
            {
                ms = new MemoryStream();
                stream.CopyTo(ms);
                ms.Position = 0;
                return ms;
            }
            byte[] bytes = data as byte[];
            if (bytes != null) return new MemoryStream(bytes);
            string text = data as string;
            if (text != null) return new MemoryStream(System.Text.Encoding.UTF8.GetBytes(text));
            return null;
        }

        /// <summary>Starts collecting data to put on the clipboard. <paramref name="owner"/> is the window copying.</summary>
        public static void Open(IntPtr owner)
        {
            s_pending = new DataObject();
        }

        /// <summary>Adds <paramref name="data"/> in the format <paramref name="format"/>.</summary>
        public static void SetClipboardData(MemoryStream data, string format)
        {
            Pending.SetData(format, false, data);
        }

        /// <summary>Adds a metafile picture.</summary>
        public static void SetClipboardData(Metafile picture)
        {
            Pending.SetData(DataFormats.EnhancedMetafile, false, picture);
        }

        /// <summary>Adds a bitmap picture; false when it cannot be taken.</summary>
        public static bool SetClipboardData(Bitmap picture, IntPtr hdc)
        {
            if (picture == null) return false;
            Pending.SetData(DataFormats.Bitmap, true, picture);
            return true;
        }

        /// <summary>Puts the data collected since <see cref="Open"/> on the clipboard.</summary>
        public static void Close()
        {
            DataObject data = s_pending;
            s_pending = null;
            if (data != null) Clipboard.SetDataObject(data, true);
        }

        static DataObject Pending
        {
            get { return s_pending ?? (s_pending = new DataObject()); }
        }
    }
}
