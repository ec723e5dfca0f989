using System.Drawing;
using System.Windows.Forms;
using NorleNo.Common.GdeGfxlib;

namespace NorleNo.Common.Db.GarreTec
{
    // ReSharper disable InconsistentNaming
    public interface ICyBossForwardToPeon
    {
        /// <summary>
        /// Members prefixed pvt_ are the boss's private path into its peon and are not meant as
        /// general shape API.
        /// </summary>
        RectangleF pvt_CalcMaxDisplayBounds();
        void pvt_OnStatusChanged(CyStatusChangedEventArgs e);
        void UpdateFromPreferences();
        void pvt_SingleMoveBy(float deltaX, float deltaY);
        void pvt_SingleFlipHorizontalAt(PointF pt);
        void pvt_SingleFlipVerticalAt(PointF pt);
        void pvt_SingleRotateAt(float degrees, PointF pt);
        /// <summary>
        /// EditStart opens an edit session that must end with exactly one EditCommit or EditCancel
        /// before another starts.
        /// </summary>
        void EditStart(bool drawOriginalAndEdited);
        void EditCancel();
        void EditCommit();
        void EditDraw(PaintEventArgs e);
        /// <summary>
        /// The At variants apply a delta about the given point, while the To variants set an
        /// absolute target.
        /// </summary>
        void EditScaleAt(float deltaX, float deltaY, PointF location);
        void EditScaleTo(float deltaX, float deltaY, PointF location);
        void EditMoveBy(float deltaX, float deltaY);
        void EditMoveTo(float deltaX, float deltaY);
        void EditRotateAt(float degrees, PointF center);
        /// <summary>
        /// When propogateToPeon is false, only the boss's own layer changes.
        /// </summary>
        void pvt_SetLayer(CyLayer layer, bool propogateToPeon);
        void pvt_InformClearZorder();
        void pvt_Draw(PaintEventArgs e, CyStyle style);
    }
    // ReSharper restore InconsistentNaming
}
