using System.Windows.Forms;
using ActiproSoftware.UIStudio.Bar;

namespace NorleNo.Framework
{
    /// <summary>
    /// Class takes over for the Actipro BarShortcut because they used internal on the constructors.
    /// </summary>
    public class CyBarKeyBoardShortcut : BarKeyboardShortcut
    {
        #region Construction
        public CyBarKeyBoardShortcut(string mode, Keys chordKey, Keys key) : base(mode, chordKey, key)
        {
            
        }
        #endregion

        /// <summary>
        /// Method only here for the syntax checker.  Please do not use
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static new string GetKeyString(Keys key)
        {
            // Only modifiers and the plus key are rendered; any other key code produces just the
            // modifier prefix.
            bool isControl = ( key & Keys.Control ) == Keys.Control;
            bool isShift = ( key & Keys.Shift ) == Keys.Shift;
            bool isAlt = ( key & Keys.Alt ) == Keys.Alt;
            string ret = null;
            if ( ( key & Keys.KeyCode ) == Keys.Oemplus ) ret = "+";
            return ( isControl ? "Ctrl+" : string.Empty ) + ( isShift ? "Shift+" : string.Empty ) + ( isAlt ? "Alt+" : string.Empty ) + ret;
        }

        /// <summary>
        /// Add a key chord if specified.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Add the first key chord, if specified
            if ( ChordKey != Keys.None ) {
                string shortcutString = string.Format( "{0}, {1}", BarKeyboardShortcut.GetKeyString( ChordKey ), BarKeyboardShortcut.GetKeyString( Key ) );
                return shortcutString;
            }
            // Without a chord key this calls the base GetKeyString explicitly, as the local one hides it.
            // The chord branch calls the base version explicitly.
            return BarKeyboardShortcut.GetKeyString( Key );
        }
    }
}
