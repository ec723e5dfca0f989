/*
 * Models one fixed-function connection of a pad: a block name, an instance, a signal and an
 * optional wire, plus an alternate ID, a resource string and a display flag. Every constructor
 * ends in the private one, which stores an instance of -1 as 0 and records it in IsSingleInst.
 * ToString, GenerateDisplayString and Parse convert between objects and text of the form
 * FFB[Inst].signal[Wire]. CopyForSignal derives a sibling that keeps the single-instance and
 * single-wire markers.
 */
using System;
using System.Diagnostics;

// ReSharper disable once CheckNamespace
namespace NorleNo.Common.Db.DeviceDb.Catalog
{
    /// <summary>
    /// The debugger shows the same four fields that Equals compares.
    /// </summary>
    [DebuggerDisplay ("Block={FFB}, Inst={Inst}, Signal={Signal}, Wire={Wire}]")]
    public class CyFixedFunction
    {
        public readonly string FFB;
        public readonly int Inst;
        public readonly string Signal;
        public readonly int Wire;
        public readonly UInt32 AltID;
        public readonly string Resource;
        public readonly bool ShouldDisplay;
        // single-instanced FFBs have index -1 in the xml - this is translated to 0 here, but we need to track it for ToString etc.
        public readonly bool IsSingleInst;

        /// <summary>
        /// Marks "no index". An instance of -1 is stored as Inst 0 with IsSingleInst set. A wire of
        /// -1 is stored as is and means the display string gets no wire suffix.
        /// </summary>
        public const int SINGLE_ITEM = -1;

        public bool IsSingleWire
        {
            get { return SINGLE_ITEM == Wire; }
        }

        public CyFixedFunction(string ffb, int inst, string signal)
            : this(ffb, inst, signal, SINGLE_ITEM, 0, null, true)
        {
        }

        public CyFixedFunction(string ffb, int inst, string signal, int wire)
            : this(ffb, inst, signal, wire, 0, null, true)
        {
        }

        public CyFixedFunction(string ffb, int inst, string signal, int wire, UInt32 altId)
            : this(ffb, inst, signal, wire, altId, null, true)
        {
        }

        internal CyFixedFunction(string ffb, int inst, string signal, int wire, UInt32 altId, bool display)
            : this(ffb, inst, signal, wire, altId, null, display)
        {
        }

        private CyFixedFunction(string ffb, int inst, string signal, int wire, UInt32 altId, string resource, bool display)
        {
            // IsSingleInst has to be taken from the raw argument first, because Inst is then
            // stored as 0 for that case.
            IsSingleInst = (inst == SINGLE_ITEM);

            FFB = ffb;
            Inst = IsSingleInst ? 0 : inst;
            Signal = signal;
            Wire = wire;
            AltID = altId;
            Resource = resource;
            ShouldDisplay = display;
        }

        public CyFixedFunction CopyForSignal(string signalName, int wireIdx, string resource)
        {
            // Passing SINGLE_ITEM back lets the constructor rebuild IsSingleInst. A single-wire
            // source ignores wireIdx and its copy stays single-wire.
            return new CyFixedFunction(FFB, IsSingleInst ? SINGLE_ITEM : Inst, signalName, IsSingleWire ? SINGLE_ITEM : wireIdx, AltID, resource, ShouldDisplay);
        }

        public override string ToString()
        {
            return GenerateDisplayString(FFB, Signal, Wire, Inst, IsSingleInst);
        }

        /// <summary>
        /// An endInst of -1 means a range of one instance. Example: ("UDB", "out", 3, 0, false, 2)
        /// gives "UDB[0:2].out[3]". With singleInst true the bracketed instance is dropped, giving
        /// "UDB.out[3]".
        /// </summary>
        internal static string GenerateDisplayString(string ffb, string signal, int wire, int startInst, bool singleInst = false, int endInst = -1)
        {
            if (endInst == -1)
            {
                endInst = startInst;
            }

            string s;
            if (singleInst)
            {
                s = string.Format("{0}.{1}", ffb, signal);
            }
            else
            {
                string inst = startInst.ToString();
                if ( endInst != startInst)
                {
                    inst += ":" + endInst;
                }
                s = string.Format("{0}[{1}].{2}", ffb, inst, signal);
            }

            if (SINGLE_ITEM != wire)
            {
                s += "[" + wire + "]";
            }
            return s;
        }

        public static CyFixedFunction Parse(string func)
        {
            //format: FFB[Inst].signal[Wire]
            string[] parts = func.Split(new[] { '[', ']', '.' }, StringSplitOptions.RemoveEmptyEntries);

            // Splitting on brackets and dots with empty entries removed turns "UDB[2].out[3]" into
            // UDB, 2, out and 3. With no wire there are three parts, and the wire becomes
            // SINGLE_ITEM. Too few parts or a non-numeric index throws inside the try and returns
            // null. A null string, however, throws at Split, which runs before the try.
            try
            {
                string ffb = parts[0];
                int inst = int.Parse(parts[1]);
                string signal = parts[2];
                int wire = parts.Length > 3 ? int.Parse(parts[3]) : SINGLE_ITEM;
                return new CyFixedFunction(ffb, inst, signal, wire);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public override bool Equals(object obj)
        {
            var other = obj as CyFixedFunction;
            // AltID, Resource, ShouldDisplay and IsSingleInst are not compared, so a
            // single-instance function equals instance 0 of the same block and signal.
            return (other != null) && (FFB == other.FFB) && (Inst == other.Inst) && (Wire == other.Wire) && (Signal == other.Signal);
        }

        public bool EqualsIgnoringUnspecified(CyFixedFunction other)
        {
            // A -1 Inst or Wire, or a null or empty Signal, on either side acts as a wildcard. FFB
            // must always match.
            if (other != null
            && FFB == other.FFB
            && (Inst == other.Inst || Inst == SINGLE_ITEM || other.Inst == SINGLE_ITEM)
            && (Wire == other.Wire || Wire == SINGLE_ITEM || other.Wire == SINGLE_ITEM)
            && (Signal == other.Signal || string.IsNullOrEmpty(Signal) || string.IsNullOrEmpty(other.Signal)))
            {
                return true;
            }
            return false;
        }

        public override int GetHashCode()
        {
            // XORs the same four fields that Equals compares, so equal objects hash equally.
            return FFB.GetHashCode() ^ Inst.GetHashCode() ^ Wire.GetHashCode() ^ Signal.GetHashCode();
        }
    }
}
