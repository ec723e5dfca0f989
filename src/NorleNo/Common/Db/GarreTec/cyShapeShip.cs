/*
 * Records a shape together with the sheet index and layer of the carton it came from. Sorting by
 * CompareTo orders these records by sheet, then layer, then shape Zorder. The layer is stored both
 * as a number and as a name. On deserialization the number is rebuilt from the name, and version 1
 * archives first derive that name from the legacy layer value.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using NorleNo.Common.GdeGfxlib;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.GarreTec
{
    [DebuggerDisplay("{GetDebugString()}")]
    [Guid("7FF9FDB2-D0D8-42e6-8CF2-61438383BF2E")]
    [CyTypeMapper(typeof(CyShapeShip))]
    [CySerializable(Version=2)]
    public class CyShapeShip : IComparable<CyShapeShip>
    {
        // Archive
        internal int m_sheet;
        /// <summary>
        /// Integer form of the carton layer. DeserializationFixup recomputes it from m_layerName.
        /// </summary>
        internal int m_layer;
        internal string m_layerName;
        internal CyShape m_shape;

        public CyShapeShip(CyCarton carton, CyShape shape)
        {
            m_sheet = carton.Sheet.SheetIndex;
            m_layer = (int)(carton.Layer);
            m_layerName = GarreTecLayerMapper.LayerToName(carton.Layer);
            m_shape = shape;
        }

        /// <summary>
        /// Sets no fields itself.
        /// </summary>
        protected CyShapeShip(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
        }

        protected CyShapeShip(CyShapeShip src, ICyCloneHelper helper)
        {
            // The source is mapped to this clone before the shape is cloned through the helper.
            helper.AddToMap(src, this);
            m_sheet = src.m_sheet;
            m_layer = src.m_layer;
            m_layerName = src.m_layerName;
            m_shape = (CyShape)helper.GetClonedItem(src.m_shape);
        }

        [CyClonerV2]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private CyShapeShip Cloner(ICyCloneHelper helper)
        {
            CyShapeShip retval = new CyShapeShip(this, helper);
            return retval;
        }

        [CyOnDeserializationFixup]
        protected void DeserializationFixup(CyInstanceDesc id, CyClassDesc cd)
        {
            ZalroVio.SuppressUnused(id);

            uint version = cd.Version;
            if (version == 1)
            {
                // Only version 1 archives need their name derived from the stored legacy layer
                // value.
                m_layerName = GarreTecLayerMapper.LegacyToName((GarreTecLayer)this.m_layer);
            }
            // This runs for every version, so after load the number always follows the name.
            this.m_layer = (int)GarreTecLayerMapper.NameToLayer(m_layerName);
        }

        /// <summary>
        /// A null argument sorts before any instance. For example, a record on sheet 0 and layer 2
        /// compared with one on sheet 1 and layer 0 returns -1, because the sheet decides before
        /// the layer is looked at.
        /// </summary>
        public int CompareTo(CyShapeShip other)
        {
            if (Object.ReferenceEquals(other, null))
            {
                return 1;
            }

            if (this.m_sheet < other.m_sheet)
            {
                return -1;
            }

            if (this.m_sheet > other.m_sheet)
            {
                return 1;
            }

            if (this.m_layer < other.m_layer)
            {
                return -1;
            }

            if (this.m_layer > other.m_layer)
            {
                return 1;
            }

            if (this.m_shape.Zorder < other.m_shape.Zorder)
            {
                return -1;
            }

            if (this.m_shape.Zorder > other.m_shape.Zorder)
            {
                return 1;
            }
            return 0;
        }
    }
}
