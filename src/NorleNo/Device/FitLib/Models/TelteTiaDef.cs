namespace NorleNo.Device.FitLib.Models
{
    /// <summary>File extensions of the files the fitter reads and writes.</summary>
    internal static class TelteTiaDef
    {
        /// <summary>Extension of a project file.</summary>
        public const string PrivonoProjectFileExtension = ".cyprj";

        /// <summary>Extension of the fitter's report file.</summary>
        public const string RptFileExtension = ".rpt";
    }
}
