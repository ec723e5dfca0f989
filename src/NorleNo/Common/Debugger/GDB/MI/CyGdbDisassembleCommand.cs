using NorleNo.Common.Base;
using System;
using System.Collections;
using System.Collections.Generic;

namespace NorleNo.Common.Debugger.GDB.MI
{
    /// <summary>
    /// Class which performs a disassemble command. This command requests disassembly
    /// around a source line or a given range of addresses in the program being debugged.
    /// Upon completion this command provides lists of CyVector<QualaTecLine> and 
    /// CyVector<CyAsmInstr> to the callback function with which it was genereted.
    /// </summary>
    /// <typeparam name="Tclient">
    /// Client type which can optionally be given to be handed off to the callback function
    /// specified when the command was created.
    /// <typeparam />
    internal class CyGdbDisassembleCommand<Tclient> : CyGdbCommand<ReturnedDataReply<CyReturnedDisassembly, Tclient>, Tclient>
    {
        /// <summary>
        /// Create a command to lookup disassembly information for an address range.
        /// Additionally specify whether to include source lines in the output.
        /// </summary>
        /// <param name="start">
        /// First address of the address range to get disassembly for. This address is inclusive,
        /// i.e. any instruction starting at this address will be included.
        /// </param>
        /// <param name="end">
        /// Last address of the address range to get disassembly for. This address is exclusive,
        /// i.e. any instruction starting at this address will NOT be included.
        /// </param>
        /// <param name="source">
        /// Whether to include source lines in the returned information. This is equivalent to
        /// the /M option in GDB or map/nomap commands in MDB.
        /// </param>
        /// <param name="cb">
        /// Callback function to be called with the result of this command, i.e. the
        /// disassembled instructions and optinally source lines.
        /// </param>
        /// <param name="client">
        /// Client object which is handed to the callback function if it requires it.
        /// </param>
        public CyGdbDisassembleCommand(ulong start, ulong end, bool source,
            ReturnedDataReply<CyReturnedDisassembly, Tclient> cb, Tclient client)
            : base(string.Format("-data-disassemble -s {0} -e {1} -- {2}",
                start, end, (source ? "1" : "0")), cb, client)
        {
        }

        /// <summary>
        /// Create a command to lookup disassembly information for a (source) line.
        /// </summary>
        /// <param name="filename">
        /// The source code file for which to show disassembly information.
        /// </param>
        /// <param name="linenumber">
        /// The source code line for which to show disassembly information.
        /// </param>
        /// <param name="cb">
        /// Callback function to be called with the result of this command, i.e. the
        /// disassembled instructions and optinally source lines.
        /// </param>
        /// <param name="client">
        /// Client object which is handed to the callback function if it requires it.
        /// </param>
        public CyGdbDisassembleCommand(string filename, uint linenumber,
            ReturnedDataReply<CyReturnedDisassembly, Tclient> cb, Tclient client)
            : base(string.Format("-data-disassemble -f {0} -l {1} -n -1 -- 1",
                filename, linenumber), cb, client)
        {
        }


        /// <summary>
        /// The command's type.
        /// </summary>
        public override CyGdbCommandType CommandType
        {
            get
            {
                return CyGdbCommandType.DATA_READ;
            }
        }

        /// <summary>
        /// Check command output for correctness and parse it to generate 
        /// a CyVector of QualaTecLine objects and a CyVector of CyAsmInstr objects.
        /// If an error occurs, return false, otherwise return true.
        /// </summary>
        /// <param name="result">
        /// Command's output as reported by libgdb.
        /// </param>
        /// <param name="cliOutput">
        /// List of strings which shows all output libgdb has output to CLI.
        /// Used for backup parsing in case libgdb does not understand MI2
        /// commands and it provides output in the console.
        /// </param>
        /// <returns>
        /// true if command was executed successfully, false otherwise.
        /// </returns>
        public override bool ParseResult(string result, IList<string> cliOutput)
        {
            // The lines below are reused across iterations of the asm_insns loop, so their state
            // carries from one src_and_asm_line entry to the next.
            CyGdbResult r;
            CyGdbResult res = new CyGdbResult();
            CyErr err = res.Parse(result);
            CyVector<QualaTecLine> vSrcLines = new CyVector<QualaTecLine>();
            CyVector<CyAsmInstr> vAsm = new CyVector<CyAsmInstr>();
            // These two lists are kept in step, with one file name and one line number per entry,
            // for source lines that arrived before any instruction address was known for them.
            LinkedList<string> secondEmptyLines = new LinkedList<string>();
            LinkedList<int> secondEmptyLineNums = new LinkedList<int>();
            int srcLine;
            string file;
            // ulong.MaxValue means no instruction address is known yet. A source line with an
            // empty line_asm_insn list leaves it unchanged.
            ulong firstEmptyLineAddress = ulong.MaxValue;

            if (err.IsOk)
            {

                if (res.IsResultList("asm_insns"))
                {

                    IList<CyGdbResult> l = res["asm_insns"].ResultList;

                    foreach (CyGdbResult d in l)
                    {
                        if (d.IsResult("src_and_asm_line"))
                        {
                            r = d["src_and_asm_line"].Result;
                            srcLine = r["line"].Integer;
                            file = r["file"].String;

                            CyGdbValue val = r["line_asm_insn"];
                            if (val.IsValueList)
                            {
                                // This returns the smallest address in the group, or
                                // ulong.MaxValue when the list is empty.
                                firstEmptyLineAddress = ParseAssemblyInfo(val.ValueList, vAsm);
                            }
                            // Lines with no instructions are held back. They get the address of
                            // the next line that has instructions, so they sort just before that
                            // address.
                            if (firstEmptyLineAddress != ulong.MaxValue) {
                                /* 205473 - workaround for gdb disassemble bug 
                                 * Add blank lines arround non-variable lines, and replace blank lines with next-instruction address.
                                 * Otherwise lines with no effect are highlightable and debug info leads to surprising highlighting */
                                AddLine(vSrcLines, new QualaTecLine(file, srcLine, firstEmptyLineAddress));
                                // Pending lines drain from the back, but AddLine orders equal
                                // addresses by line number, so the drain order does not change the
                                // result.
                                while (secondEmptyLines.Count > 0) {
                                    AddLine(vSrcLines, new QualaTecLine(secondEmptyLines.Last.Value, secondEmptyLineNums.Last.Value, firstEmptyLineAddress));
                                    secondEmptyLineNums.RemoveLast();
                                    secondEmptyLines.RemoveLast();
                                }
                                // Reset so the next source line starts with no address of its own.
                                firstEmptyLineAddress = ulong.MaxValue;
                            }
                            else {                                    
                                // Accumulate lines after the first one, to be handled once we get dest address.
                                secondEmptyLines.AddLast(file);
                                // Any lines still pending when the loop ends are never added to
                                // vSrcLines.
                                secondEmptyLineNums.AddLast(srcLine);
                            }
                        }
                    }
                }
                else if (res.IsValueList("asm_insns"))
                {
                    //this list is the list of every instruction in the program
                    // that coorrelates to below
                    ParseAssemblyInfo(res["asm_insns"].ValueList, vAsm);
                }
            }

            // The callback always gets arrays, possibly empty, even when parsing failed.
            // ReportError passes null instead.
            Callback(err, Client, new CyReturnedDisassembly(vSrcLines.ToArray(), vAsm.ToArray()));

            return err.IsOk;
        }

        /// <summary>
        /// This appends each instruction in reply order and returns the lowest address seen, or
        /// ulong.MaxValue for an empty list.
        /// </summary>
        private ulong ParseAssemblyInfo(IList<CyGdbValue> list, CyVector<CyAsmInstr> asms)
        {
            CyGdbResult asm;
            string funcname, inst;
            UInt64 address;
            ulong firstEmptyLineAddress = ulong.MaxValue;
            int offset;

            foreach (CyGdbValue v in list)
            {
                asm = v.Result;
                address = asm["address"].HexUlong;

                inst = asm["inst"].String;
                // A missing func-name becomes "????" and a missing offset becomes -1, so entries
                // without symbol information still get added.
                funcname = asm.Contains("func-name") ? asm["func-name"].String : "????";
                offset = asm.Contains("offset") ? asm["offset"].Integer : -1;

                /* Find first (actually, smallest) instruction in the group of instructions associated with this line.
                 * This is where it looks like execution starts on this line, and where we'll want to halt once we're done with this line. */
                if (address < firstEmptyLineAddress) { firstEmptyLineAddress = address; }

                // The reply carries no opcode bytes, so an empty array is stored.
                asms.Add(new CyAsmInstr(address, funcname, offset, inst, new byte[0]));
            }

            return firstEmptyLineAddress;
        }

        /// <summary>
        /// This inserts an instruction before the first entry with an equal or higher address,
        /// which keeps the list sorted by address. Equal addresses go ahead of existing entries.
        /// </summary>
        private static void AddAssembly(CyVector<CyAsmInstr> asms, CyAsmInstr instr)
        {

            int index = 0;

            //move to starting address ordered slot
            while (index < asms.Count && asms[index].Address < instr.Address)
                index++;

            asms.Insert(index, instr);
        }

        /// <summary>
        /// Lines stay sorted by address, then by line number. For example, lines 12 and 10 both at
        /// 0x100 end up ordered 10, 12.
        /// </summary>
        private static void AddLine(CyVector<QualaTecLine> lines, QualaTecLine line)
        {
            int index = 0;

            //advance to first address of ours
            while (index < lines.Count && lines[index].Address < line.Address)
            {
                index++;
            }

            //advance past lines from earlier lines.  Debugging is 1 based
            while (index < lines.Count && lines[index].Address == line.Address
                && lines[index].Line < line.Line)
            {
                index++;
            }

            // A line whose address and number equal an existing entry goes before that entry, so
            // duplicates are kept rather than merged.
            lines.Insert(index, line);
        }

        /// <summary>
        /// Used to report errors to the client.
        /// </summary>
        /// <param name="error">Error to be reported.</param>
        public override void ReportError(CyErr error)
        {
            // A null disassembly tells the client the request failed before any reply was parsed.
            Callback(error, Client, null);
        }
    }
}
