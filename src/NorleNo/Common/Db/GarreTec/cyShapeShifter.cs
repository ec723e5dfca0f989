/*
 * Collects shapes, each wrapped with its carton in a CyShapeShip that records sheet index, layer
 * and shape, and later places them onto sheet canvases. Callers add pairs with AddShape, call
 * DistillShapes to sort the list, then call ShipShapes with a sheet manager to put every shape on
 * its canvas. Cloning copies the list ship by ship through the clone helper, and enumeration
 * yields the stored shapes in the list's current order.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using NorleNo.Common.GdeGfxlib;
using NorleNo.Common.Base;
using NorleNo.Common.Db.GarreTec;

namespace NorleNo.Common.Db.GarreTec
{
    [Guid("5D522C10-DB43-438b-B489-69CB77FBEDE5")]
    [CyTypeMapper(typeof(CyShapeShifter))]
    [CySerializable(Version=1)]
    public class CyShapeShifter : ICyEnumerable<CyShape>
    {
        /// <summary>
        /// Starts out empty; the archive constructor leaves this initial vector in place.
        /// </summary>
        CyVector<CyShapeShip> m_ships = new CyVector<CyShapeShip>();

        public CyShapeShifter()
        {
            m_ships = new CyVector<CyShapeShip>();
        }

        protected CyShapeShifter(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
        }

        #region CyClone members

        /// <summary>
        /// The source is mapped to this clone before its ships are cloned, and each ship is taken
        /// from helper.GetClonedItem, so the clone holds whatever the helper maps each source ship
        /// to.
        /// </summary>
        protected CyShapeShifter(CyShapeShifter src, ICyCloneHelper helper)
        {
            helper.AddToMap(src, this);
            m_ships = new CyVector<CyShapeShip>(src.m_ships.Count);
            foreach (CyShapeShip source in src.m_ships)
            {
                m_ships.Add((CyShapeShip)helper.GetClonedItem(source));
            }
        }

        #endregion

        #region CyClone members

        [CyClonerV2]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private CyShapeShifter Cloner(ICyCloneHelper helper)
        {
            CyShapeShifter retval = new CyShapeShifter(this, helper);
            return retval;
        }
        #endregion

        /// <summary>
        /// Appends with no duplicate check, so a shape added twice is shipped to the canvas twice.
        /// </summary>
        public void AddShape(CyCarton carton, CyShape shape)
        {
            m_ships.Add(new CyShapeShip(carton, shape));
        }

        /// <summary>
        /// Returns the vector itself, not a copy, so it reflects later adds and clears.
        /// </summary>
        public IEnumerable<CyShapeShip> pvt_UnitTestShips
        {
            get { return m_ships; }
        }

        public int Count
        {
            get { return m_ships.Count; }
        }

        public void Clear()
        {
            m_ships.Clear();
        }

        private void SortShapes()
        {
            m_ships.Sort();
        }

        /// <summary>
        /// Must run before ShipShapes so that shapes are added in sheet, layer and Zorder order.
        /// </summary>
        internal void DistillShapes()
        {
            SortShapes();
        }

        public void ShipShapes(CySheetMgr sm)
        {
            // The count is read once, so the loop covers the ships present when shipping starts.
            int shipCount = m_ships.Count;

            {
                CySheet sheet; int layer; int zOrder; CyShape shape;

                for (int i = 0; i < shipCount; ++i)
                {
                    CyShapeShip ship = m_ships[i];
                    // Each ship's sheet index must exist in sm.
                    sheet = sm.GetSheetByIndex(ship.m_sheet);
                    layer = ship.m_layer;
                    shape = ship.m_shape;
                    zOrder = shape.Zorder;
                    // Each shape is placed at its own Zorder on its recorded layer.
                    sheet.Canvas.AddAt(shape, zOrder, sheet.Canvas.GetLayer(layer));
                }
            }
        }

        /// <summary>
        /// Yields shapes in the list's current order, which is the sorted order only after
        /// DistillShapes has run.
        /// </summary>
        public IEnumerator<CyShape> GetEnumerator()
        {
            foreach (CyShapeShip ship in m_ships)
			{
                yield return ship.m_shape;
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
