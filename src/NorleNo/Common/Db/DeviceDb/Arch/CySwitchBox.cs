/*
 * CySwitchBox is an abstract box whose connectivity is a CySwitchPattern supplied by a subclass,
 * and printing, marked-list access and marking all forward to that pattern. CyMuxBox is a concrete
 * kind with NumInputs input jacks and NumOutputs output jacks. By default every output may connect
 * to every input, and its value is the linear position of the last marked switch. CreateJacks
 * builds both the jacks and the pattern, so SwitchPattern is null before it runs.
 */
using System.Collections.Generic;
using System.IO;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Arch
{
    public abstract class CySwitchBox : CyBox
    {
		public abstract CySwitchPattern SwitchPattern { get; }

        protected CySwitchBox(CyHod owner, CyLocation loc, string boxName) : base(owner, loc, boxName)
        {
        }

        public override void Print(TextWriter dst, CyPrintStyle style)
        {
            style.PrintIndent(dst);
            dst.WriteLine("CySwitchBox {0} has the following switch matrix:", Name);
            // Indentation is raised for the pattern's lines and restored afterwards.
            style.IncrIndent();
            if (SwitchPattern!=null)
            {
                SwitchPattern.Print(dst, style);
            }
            else
            {
                style.PrintIndent(dst);
                dst.WriteLine("=== no connectivity specified ===");
            }
            style.DecrIndent();
        }

        /// <summary>
        /// Must always return a new vector of elements.
        /// Used for tracing
        /// </summary>
        internal CyVector<ulong> pvt_GetMarkedList()
        {
            // Needs a non-null SwitchPattern, as do pvt_SetMarkedList and Mark.
            return SwitchPattern.pvt_GetMarkedList();
        }

        /// <summary>
        /// markedList is the return list from pvt_GetMarkedList()
        /// </summary>
        internal void pvt_SetMarkedList(IList<ulong> markedList)
        {
            SwitchPattern.pvt_SetMarkedList(markedList);
        }

        public virtual void Mark(int nJackId, int mJackId)
        {
            SwitchPattern.Mark(nJackId, mJackId);
        }

        #region CyJackOwner Interface

        public override ICollection<CyJack> GetOwnedJacksForPort(CyPort port)
        {
            // A switch box reports no jacks for any port.
            return new List<CyJack>();
        }

        #endregion
    }

    public class CyMuxBox : CySwitchBox
    {
		private CySwitchPattern m_switchPattern;
        public readonly int NumInputs;
        public readonly int NumOutputs;

        public override CySwitchPattern SwitchPattern
        {
            get
            {
                return m_switchPattern;
            }
        }

        /// <param name="inputSide"> Number of jacks on consumer side </param>
        /// <param name="outputSide"> Number of jacks on source side </param>
        public CyMuxBox(CyHod owner, CyLocation loc, string boxName, int inputSide, int outputSide) : base(owner, loc, boxName)
        {
            NumOutputs = outputSide;
            NumInputs = inputSide;
        }

        protected override void CreateJacks()
        {
            int jackIdx = 0;
            // For output i, jackLinks[i] lists the local input indices 0 to NumInputs-1, not
            // global jack indices.
            int[][] jackLinks = new int[NumOutputs][]; // switchMatrix uses indices into the destination/source matrix, not global idx

            // create all input jacks
            for (int i = 0; i < NumInputs; i++)
            {
                // The CyJack constructor registers the jack with this box, so the result needs no
                // variable. Indices run through inputs then outputs: with 2 inputs and 3 outputs,
                // input_0 and input_1 get indices 0 and 1, and output_0 to output_2 get 2 to 4.
                new CyJack(this, CyDirection.IN, jackIdx, "input_" + jackIdx++);
            }
            // create all output jacks
            for (int i = 0; i < NumOutputs; i++)
            {
                new CyJack(this, CyDirection.OUT, jackIdx, "output_" + (jackIdx++ - NumInputs));
                jackLinks[i] = new int[NumInputs];
                // by default, everything is connected
                for (int j = 0; j < NumInputs; j++)
                {
                    jackLinks[i][j] = j;
                }
            }
            // The pattern takes the output count first and the input count second.
            m_switchPattern = new CySwitchPattern(NumOutputs, NumInputs, jackLinks);
        }

        /// <returns>-1 if not set, otherwise the idx of the switch set</returns>
        public int GetValue()
        {
            // Each switch (n, m) gets the position m × NumNJacks + n, and later marks overwrite
            // earlier ones; with NumNJacks 3, a mark at n = 1, m = 1 gives 4.
            int jackIdx = 0;
            int retVal = -1;
            for (int m = 0; m < SwitchPattern.NumMJacks; m++)
            {
                for (int n = 0; n < SwitchPattern.NumNJacks; n++)
                {
                    if (SwitchPattern.IsMarked(n, m))
                    {
                        retVal = jackIdx;
                    }
                    jackIdx++;
                }
            }
            return retVal;
        }

        public bool IsSet
        {
            get
            {
                return (GetValue() != -1);
            }
        }

        public void Mark(int idx)
        {
            // With a single input, idx selects n with m = 0; otherwise n is 0 and idx selects m.
            if (NumInputs == 1)
            {
                Mark(idx, 0);
            }
            else
            {
                Mark(0, idx);
            }
        }
    }   
}
