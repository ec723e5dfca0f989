using System.Text.RegularExpressions;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Utilities that function on rtl names
    /// </summary>
    public static class CyRTLUtils
    {
        public static string[] SplitRTLName(string rtlName)
        {
            // Both ':' and '\' separate parts, and empty parts are dropped, so \a:b\ gives [a, b].
            string[] rtlParts = rtlName.Split(new[] { ':', '\\' }, System.StringSplitOptions.RemoveEmptyEntries);
            return rtlParts;
        }

        public static string CreatePartialRTLName(string[] rtlParts)
        {
            return string.Join(":", rtlParts);
        }

        public static string CreateRTLName(string[] rtlParts)
        {
            string rtl = CreatePartialRTLName(rtlParts);
            // Only joined names that contain ':' get backslash delimiters: [a, b] gives \a:b\,
            // while [a] stays a.
            if (rtl.Contains(":")) return "\\" + rtl + "\\";
            else return rtl;
        }
        
        /// <summary>
        /// Convert RTL name to hierarchy format.
        /// </summary>
        /// <param name="rtlName">RTL name to convert.</param>
        /// <returns>return - Hierarchy name</returns>
        public static string ConvertRTLNameToHierName(string rtlName)
        {
            string hierName = rtlName;

            // Change all ':' and '[' and ']' to "_"
            hierName = hierName.Replace(':', '_');
            hierName = hierName.Replace('[', '_');
            hierName = hierName.Replace(']', '_');

            // Remove delimiter at the begining and end of the string.
            if (hierName[0] == '\\')
            {
                // rtlName must be non-empty, because indexing the first character throws on an
                // empty string. This drops the first and last characters, so \a:b[0]\ becomes
                // \a_b_0_\ and then a_b_0_.
                hierName = hierName.Substring(1, hierName.Length - 2);
            }

            // Verify name.
            string dummy;
            if (!CyBasic.IsValidCCppIdentifierName(hierName, out dummy))
            {
                string originalName = hierName;

                // Every character other than a letter, digit or '_' becomes '_'. The error is
                // reported, but the converted name is still returned.
                Regex regex = new Regex("[^A-Z0-9_]", RegexOptions.IgnoreCase);
                hierName = regex.Replace(hierName, "_");
                bse.InternalError(CyApp.GetCurrentApp().MessageManager,
                    CyApp.GetCurrentApp().ExecutableName,
                    string.Format("RTL name uses unsupported characters '{0}' => '{1}'", originalName, hierName));
            }

            return hierName;
        }
     }
}
