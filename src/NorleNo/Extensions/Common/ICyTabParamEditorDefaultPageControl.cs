/*
 * A control hosted on a default parameter page, giving its row sizing and height, refreshed with
 * query arguments.
 */
namespace NorleNo.Extensions.Common
{
    using System.Windows.Forms;

    public interface ICyTabParamEditorDefaultPageControl
    {
        Control Control { get; }
        SizeType SizeType { get; }
        int Height { get; }

        void Refresh(CyQueryArgs args);
    }
}
