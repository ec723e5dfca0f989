/*
 * Works out how far pasted items move. On the first call after construction or Reset it picks a
 * starting point: the items' own location, moved one UserBaseUnit when the original location is
 * marked invalid, or a grid-snapped point near the top-left of the visible area when that location
 * is off-screen. Each later call adds one more UserBaseUnit in X and Y, so repeated pastes step
 * diagonally.
 */
using System;
using System.Drawing.Design;
using System.Xml.Serialization;
using System.Drawing;
using System.Windows.Forms;
using NorleNo.Common.GdeGfxlib;
using NorleNo.Extensions.Gde;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.GarreTec
{
    public class CyPasteHelper
    {
        private ICyPasteHelperController m_controller;
        private bool m_startingLocNeedsToBeCalculated;
        private PointF m_overallDelta;
        private bool m_originalLocValid;
        private CySheet m_sheet;

        public CyPasteHelper(ICyPasteHelperController controller, CySheet sheet)
        {
            m_controller = controller;
            m_sheet = sheet;
            m_startingLocNeedsToBeCalculated = true;
            m_originalLocValid = true;
        }

        public PointF PasteOffset
        {
            get
            { 
                return m_overallDelta; 
            }
        }

        public bool OriginalLocationValid
        {
            get
            {
                return m_originalLocValid;
            }
            set
            {
                m_originalLocValid = value;
            }
        }

        public void CalculateNextPasteLocation(PointF itemWorldLocation, PointF upperleftBoundsWorldLocation)
        {
            if (m_startingLocNeedsToBeCalculated)
            {
                m_startingLocNeedsToBeCalculated = false;

                PointF newWorldLoc = itemWorldLocation;

                // An invalid original location starts one unit down and right instead of on top of
                // the source.
                if (!OriginalLocationValid)
                {
                    newWorldLoc.X += CySsModel.UserBaseUnit;
                    newWorldLoc.Y += CySsModel.UserBaseUnit;
                }

                // Visibility is tested by converting the world point to client coordinates,
                // rounding, and checking it against the controller's client rectangle.
                Rectangle clientRect = m_controller.ClientRectangle;

                //If the original location is outside of the visible document area
                if (!clientRect.Contains(Point.Round(m_sheet.Canvas.WorldToClient(newWorldLoc))))
                {
                    //Then we will paste at the upper left corner.
                    newWorldLoc = m_sheet.Canvas.ClientToWorld(new PointF(m_controller.ClientRectangle.X + CySsModel.UserBaseUnit, m_controller.ClientRectangle.Y + CySsModel.UserBaseUnit));
                    // Adds the item's offset from the bounds' top-left, so the item keeps its
                    // place within the pasted group. Example: item (100,100) with bounds corner
                    // (80,90) adds (20,10) to the world point of the client corner plus one unit.
                    newWorldLoc.X += itemWorldLocation.X - upperleftBoundsWorldLocation.X;
                    newWorldLoc.Y += itemWorldLocation.Y - upperleftBoundsWorldLocation.Y;

                    //3. The new location is adjusted to the Grid.
                    newWorldLoc = m_controller.AdjustForGrid(newWorldLoc);
                }

                OriginalLocationValid = true;

                // The delta is measured from the item's own location, so PasteOffset moves it to
                // newWorldLoc.
                m_overallDelta = new PointF(newWorldLoc.X - itemWorldLocation.X, newWorldLoc.Y - itemWorldLocation.Y);
            }
            else
            {
                // Later pastes add one unit each: after the first delta D, the next calls give
                // D+(U,U), D+(2U,2U), where U is UserBaseUnit.
                m_overallDelta.X += CySsModel.UserBaseUnit;
                m_overallDelta.Y += CySsModel.UserBaseUnit;
            }
        }

        /// <summary>
        /// Makes the next CalculateNextPasteLocation compute a fresh starting delta.
        /// </summary>
        public void Reset()
        {
            m_startingLocNeedsToBeCalculated = true;
            OriginalLocationValid = true;
        }
    }
}
