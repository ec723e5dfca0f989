/*
 * Disassembles a memory range or a source line with -data-disassemble and returns source line
 * records and instructions in a CyReturnedDisassembly. In mixed replies each src_and_asm_line
 * entry adds its instructions through ParseAssemblyInfo, and its source line is tied to the lowest
 * address among them. Source lines that come with no instructions are held back and tied to the
 * address of the next line that has some. AddLine keeps the line list sorted by address, then by
 * line number.
 */
using System;
using System.Linq;
using NorleNo.Common.Base;

namespace NorleNo.Common.Debugger.GDB.MI.Private
{
    public class CyGdbDisassembleCommand<Tclient> : CyGdbCommand<ReturnedDataReply<CyReturnedDisassembly, Tclient>, Tclient>
    {
        #region Constructors
        /// <summary>
        /// start and end are written in decimal; the last argument is the mode, 1 for source mixed
        /// with disassembly and 0 for disassembly only.
        /// </summary>
        public CyGdbDisassembleCommand(ulong start, ulong end, bool source, ReturnedDataReply<CyReturnedDisassembly, Tclient> cb, Tclient client)
            : base(string.Format("-data-disassemble -s {0} -e {1} -- {2}", start, end, source ? "1" : "0"), cb, client)
        {
        }

        /// <summary>
        /// Always asks for mode 1, so the reply holds src_and_asm_line entries; -n -1 asks for the
        /// whole function.
        /// </summary>
        public CyGdbDisassembleCommand(string filename, uint linenumber, ReturnedDataReply<CyReturnedDisassembly, Tclient> cb, Tclient client)
            : base(string.Format("-data-disassemble -f {0} -l {1} -n -1 -- 1", filename, linenumber), cb, client)
        {
        }
        #endregion

        #region CyGdbCommand implementation

        public override CyGdbCommandType CommandType
        {
            get { return CyGdbCommandType.DATA_READ; }
        }

        public override bool ParseResult(string result)
        {
            CyGdbResult src = null;
            CyGdbResult resultVals = new CyGdbResult();
            System.Collections.Generic.IList<CyGdbResult> insns;
            CyGdbValue lineInsn;

            CyVector<QualaTecLine> lines = new CyVector<QualaTecLine>();
            var asms = new CyVector<CyAsmInstr>();
            var filelist = new CyLinkedList<string>();
            var linelist = new CyLinkedList<int>();

            int line;
            string file;
            ulong startSrc = ulong.MaxValue;

            CyErr error = resultVals.Parse(result);

            if (error.IsOk)
            {
                if (resultVals.IsResultList("asm_insns"))
                {
                    insns = resultVals["asm_insns"].ResultList;

                    foreach (var asm_insn in insns)
                    {
                        if (asm_insn.IsResult("src_and_asm_line"))
                        {
                            src = asm_insn["src_and_asm_line"].Result;
                            line = src["line"].Integer;
                            file = src["file"].String;

                            lineInsn = src["line_asm_insn"];

                            if (lineInsn.IsValueList)
                            {
                                startSrc = ParseAssemblyInfo(lineInsn.ValueList, asms);
                            }

                            if (startSrc != ulong.MaxValue)
                            {
                                AddLine(lines, new QualaTecLine(file, line, startSrc));
                                while (filelist.Count > 0)
                                {
                                    AddLine(lines, new QualaTecLine(filelist.Last.Value, linelist.Last.Value, startSrc));
                                    linelist.RemoveLast();
                                    filelist.RemoveLast();
                                }
                                // Reset so the next entry is held back unless its own instructions
                                // set a new start.
                                startSrc = ulong.MaxValue;
                            }
                            else
                            {
                                filelist.AddLast(file);
                                linelist.AddLast(line);
                            }
                        }
                    }
                }
                else if (resultVals.IsValueList("asm_insns"))
                {
                    // Without source lines the instructions are taken as they come and no line
                    // records are produced.
                    ParseAssemblyInfo(resultVals["asm_insns"].ValueList, asms);
                }
            }

            Callback(error, Client, new CyReturnedDisassembly(lines.ToArray(), asms.ToArray()));
            return error.IsOk;
        }

        /// <summary>
        /// Appends each instruction in reply order and returns the lowest address seen, or
        /// ulong.MaxValue for an empty list, which the caller treats as no instructions. A missing
        /// func-name becomes "????", a missing offset becomes -1, and no opcode bytes are recorded.
        /// </summary>
        private ulong ParseAssemblyInfo(System.Collections.Generic.IList<CyGdbValue> list, CyVector<CyAsmInstr> asms)
        {
            CyGdbResult insn;
            string funcName, instr;
            ulong address;
            ulong startAt = ulong.MaxValue;
            int offset;

            foreach (var val in list)
            {
                insn = val.Result;
                address = insn["address"].HexUlong;
                instr = insn["inst"].String;
                funcName = insn.Contains("func-name") ? insn["func-name"].String : "????";
                offset = insn.Contains("offset") ? insn["offset"].Integer : -1;

                if (address < startAt)
                {
                    startAt = address;
                }
                asms.Add(new CyAsmInstr(address, funcName, offset, instr, new byte[0]));
            }
            return startAt;
        }

        /// <summary>
        /// Inserts before the first instruction whose address is not lower, so an equal address
        /// goes ahead of existing ones.
        /// </summary>
        private static void AddAssembly(CyVector<CyAsmInstr> asms, CyAsmInstr instr)
        {
            int i = 0;
            while (i < asms.Count && asms[i].Address < instr.Address)
            {
                ++i;
            }
            asms.Insert(i, instr);
        }

        private static void AddLine(CyVector<QualaTecLine> lines, QualaTecLine line)
        {
            int i = 0;
            // Skips lower addresses, then equal addresses with lower line numbers, so ties on
            // address sort by line.
            while (i < lines.Count && lines[i].Address < line.Address) { ++i; }
            while (i < lines.Count && lines[i].Address == line.Address && lines[i].Line < line.Line) { ++i; }
            lines.Insert(i, line);
        }

        public override void ReportError(CyErr error)
        {
            Callback(error, Client, null);
        }
        #endregion
    }
}
