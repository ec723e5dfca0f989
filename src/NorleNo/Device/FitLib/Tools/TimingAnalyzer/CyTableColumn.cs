/*
 * Describes one table column: its width, name, wrap and alignment settings, with the header text
 * defaulting to the name.
 */
namespace NorleNo.Device.FitLib.Tools.TimingAnalyzer
{
    public class CyTableColumn
    {
        private string m_header;

        public int Width { get; set; }
        public string Name { get; set; }
        public string Header {
            get {
                // The header shows Name until a header is set; setting it to null brings the
                // fallback back.
                return m_header ?? Name;
            }
            set {
                m_header = value;
            }
        }
        public CyTableTextWrapType WrapHeader { get; set; }
        public CyTableTextWrapType Wrap {get;set;}
        public CyTableTextAlignType Align { get; set; }
    }
}
