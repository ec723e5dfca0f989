/*
 * Value holders for clock, divider, DSI, interrupt and trigger descriptions in the device catalog,
 * with every field set once in a constructor. CyDSILocation alone defines value equality, over
 * Column, Side and Pin, so equal locations match as dictionary or set keys. The other classes here
 * compare by reference.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace NorleNo.Common.Db.DeviceDb.Catalog
{
    [DebuggerDisplay("{BlockType}{BlockIndex}.{SignalName} = {Register}")]
    public class CyPClkLocation
    {
        #region Data members
        public readonly string Register;
        public readonly string BlockType;
        public readonly byte BlockIndex;
        public readonly string SignalName;
        #endregion

        #region Property creation & Init
        public CyPClkLocation(string register, string blockType, byte blockIndex, string signalName)
        {
            Register = register;
            BlockType = blockType;
            BlockIndex = blockIndex;
            SignalName = signalName;
        }
        #endregion
    }

    public class CyPClkDivider
    {
        #region Data members
        public readonly string Register;
        public readonly uint Index;
        public readonly byte IntegerDividerBits;
        public readonly byte FractionalDividerBits;
        #endregion

        #region Property creation & Init

        public CyPClkDivider(string register, uint index, byte intSizeBits, byte fractSizeBits)
        {
            Index = index;
            Register = register;
            IntegerDividerBits = intSizeBits;
            FractionalDividerBits = fractSizeBits;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Two to the power of the bit width, computed as an int and widened to long; for example 8
        /// integer bits give 256 and 5 fractional bits give 32.
        /// </summary>
        public long MaxIntegerDividerValue { get { return 1 << IntegerDividerBits; } }
        public long MaxFractionalDividerValue { get { return 1 << FractionalDividerBits; } }
        #endregion
    }

    public class CyDSILocation : System.IEquatable<CyDSILocation>
    {
        #region Types

        public enum DSISide
        {
            TOP = 0,    
            BOTTOM =1
        };

        #endregion

        #region Data members
        public readonly byte Column;
        public readonly DSISide Side;
        public readonly byte Pin;
        #endregion

        #region Property creation & Init
        public CyDSILocation(byte column, DSISide side, byte pin)
        {
            Column = column;
            Pin = pin;
            Side = side;
        }
        #endregion

        #region Equality
        public override string ToString()
        {
            return "<" + Column + ", " + Side + ", " + Pin + ">";
        }

        public override bool Equals(object obj)
        {
            // An object that is null or not a CyDSILocation becomes null under as, and
            // Equals(null) returns false.
            var dsi = obj as CyDSILocation;
            return Equals(dsi);
        }

        public override int GetHashCode()
        {
            // Packs Pin into bits 16 and up, Column into bits 4 to 11 and Side into bit 0, so the
            // fields do not overlap; for example Column 3, BOTTOM, Pin 2 gives 131072 | 48 | 1 =
            // 131121.
            return (Pin << 16) | (Column << 4) | ((int)Side);
        }

        public bool Equals(CyDSILocation other)
        {
            return (other != null) && (Column == other.Column) && (Side== other.Side) && (Pin== other.Pin);
        }
        #endregion
    }


    public class CyIrqConnectionInfo
    {
        #region Data members
        public readonly string FFB;
        public readonly string FFBSig;
        public readonly string DMA;
        public readonly string DMASig;
        #endregion

        #region Property creation & Init
        public CyIrqConnectionInfo(string ffb, string ffbSig, string dma, string dmaSig)
        {
            FFB = ffb;
            FFBSig = ffbSig;
            DMA = dma;
            DMASig = dmaSig;
        }
        #endregion
    }

    public class CyTriggerGroup
    {
        #region Types

        public enum TriggerType
        {
            LEVEL = 0,
            EDGE = 1,
            BOTH = 2
        }

        #endregion

        #region Data members
        public readonly Tuple<CyFixedFunction, TriggerType>[] Inputs;
        public readonly IList<Tuple<CyFixedFunction, TriggerType>>[] Outputs;
        #endregion

        #region Property creation & Init
        public CyTriggerGroup(int inputs, int outputs)
        {
            Inputs = new Tuple<CyFixedFunction, TriggerType>[inputs];
            // Input slots start as null and are filled by index, while each output slot gets its
            // own empty list so connections can be appended to it.
            Outputs = new List<Tuple<CyFixedFunction, TriggerType>>[outputs];
            for (int i = 0; i < outputs; i++) { Outputs[i] = new List<Tuple<CyFixedFunction, TriggerType>>(); }
        }
        #endregion
    }
}
