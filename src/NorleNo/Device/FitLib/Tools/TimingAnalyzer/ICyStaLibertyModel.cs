/*
 * Declares producing one timing-library cell per component and writing a template to a TextWriter.
 */
namespace NorleNo.Device.FitLib.Tools.TimingAnalyzer
{
    using System.IO;
    using NorleNo.Common.Base;
    
    
    public interface ICyStaLibertyModel
    {
        void GenerateCell(CyStaComp comp);
        void ProcessStaticTemplate(TextWriter output);
    }
}
