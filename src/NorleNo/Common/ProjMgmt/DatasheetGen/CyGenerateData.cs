/*
 * Carries the settings for one generation request as settable properties with no logic: two file
 * paths, a renderer, a callback and an error status.
 */
using NorleNo.Common.Base;

namespace NorleNo.Common.ProjMgmt.DatasheetGen
{
    public class CyGenerateData
    {
        public string FitterFilePath { get; set; }
        public string OutputFilePath { get; set; }
        public IDocRenderer Renderer { get; set; }
        public GenerateCompletedDelegate Callback { get; set; }

        public CyErr ErrorStatus { get; set; }
    }
} // namespace NorleNo.Common.ProjMgmt.DatasheetGen
