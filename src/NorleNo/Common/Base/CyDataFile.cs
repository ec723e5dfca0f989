using System;
using System.IO;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Opens the program's data files (device data *.cydata, architecture and register-map XML,
    /// timing libraries). The files are kept in plain form, so a data file is read as it is.
    /// </summary>
    public static class CyDataFile
    {
        /// <summary>
        /// Returns a readable stream of the file, or null with the error when it can't be opened.
        /// </summary>
        public static Stream ReadFile(string path, out CyErr err)
        {
            try
            {
                var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
                err = CyErr.Ok;
                return stream;
            }
            catch (Exception ex)
            {
                err = new CyErr(ex, "\"{0}\": {1}", path, ex.Message);
                return null;
            }
        }
    }
}
