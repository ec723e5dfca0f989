/*
 * Answers GDB qXfer read requests for two annexes, the target description and the memory map. It
 * builds an XML document from the target's hardware and device data and returns the requested
 * window of it. Execute splits the payload on colons, checks the object name and the hex
 * offset,length pair, then hands an annex name to TargetRead, which picks the XML builder and
 * slices the text. The sliced reply goes into m_result and the finish callback runs before Execute
 * returns. A malformed request stores the default error packet and returns an error instead of
 * calling back.
 */
namespace NorleNo.Common.Debugger.GDB.Stub.Private
{
    using System;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;
    using NorleNo.Common.Base;
    using NorleNo.Common.Db.DeviceDb.Catalog;
    using NorleNo.Common.Debugger.Extensions.Debugger;

    internal class CyQueryXferStubCmd : CyStubCmd
    {
        /// <summary>
        /// Matches qXfer packets whose object and annex are colon-free text (the annex may be
        /// empty), followed by a hex offset and a hex length separated by a comma, for example
        /// qXfer:features:read:target.xml:0,fff.
        /// </summary>
        public static readonly Regex RegEx = new Regex(@"^qXfer:[^:]+:read:[^:]*:[a-fA-F0-9]+,[a-fA-F0-9]+$", RegexOptions.Compiled | RegexOptions.Singleline);

        public CyQueryXferStubCmd(CyGdbRspPacket packet)
            : base(packet)
        {
        }

        #region Overrides of CyStubCmd

        public override CyErr Execute(CyGdbRspInterface gdbIf, CyTargetInterface target, CommandFinished cb)
        {
            // The expected parts are the literal qXfer, the object, the literal read, the annex
            // and the offset,length text; the memory-map branch expects its empty annex as an
            // empty fourth part.
            var parts = ZalroVioUtil.ParseColonDelimitedField(this.m_packet.Payload);
            var error = CyErr.Ok;

            this.m_cb = cb;

            // Any other field count, such as a packet with no offset,length part, gets the default
            // error packet and an error return, and the callback is not invoked.
            if (parts.Length != 5)
            {
                error = new CyErr("Wrong size");
                this.m_result = CyGdbRspPacket.DEFAULT_ERROR_PACKET;
            }
            else
            {
                int offset;
                int size;
                // A features request needs a nonempty annex, which TargetRead uses as a file name,
                // so only target.xml yields content and any other name ends in E01. Offset and
                // size are split at the first comma and each parsed as hex; 0,fff gives offset 0
                // and size 4095.
                if (parts[0] == "qXfer" && parts[1] == "features" && parts[2] == "read" && parts[3].Length > 0
                    && parts[4].Contains(",")
                    && ZalroVioUtil.ParseHexString(parts[4].Substring(0, parts[4].IndexOf(',')), out offset)
                    && ZalroVioUtil.ParseHexString(parts[4].Substring(parts[4].IndexOf(',') + 1), out size))
                {
                    // The reply text is ASCII: a one-letter marker followed by XML, or the E01
                    // code.
                    this.m_result = CyGdbRspPacket.CreateNewPacket(Encoding.ASCII.GetBytes(this.TargetRead(parts[3], offset, size, target)));
                }
                else if (parts[0] == "qXfer" && parts[1] == "memory-map" && parts[2] == "read" && parts[3].Length == 0
                         && parts[4].Contains(",")
                         && ZalroVioUtil.ParseHexString(parts[4].Substring(0, parts[4].IndexOf(',')), out offset)
                         && ZalroVioUtil.ParseHexString(parts[4].Substring(parts[4].IndexOf(',') + 1), out size))
                {
                    // A memory-map request must have an empty annex; the fixed name memory-map.xml
                    // selects the memory map builder in TargetRead.
                    this.m_result = CyGdbRspPacket.CreateNewPacket(Encoding.ASCII.GetBytes(this.TargetRead("memory-map.xml", offset, size, target)));
                }
                else
                {
                    // A wrong object name, an operation other than read, a missing comma or
                    // unparsable hex all land here.
                    error = new CyErr("bad");
                    this.m_result = CyGdbRspPacket.DEFAULT_ERROR_PACKET;
                }
            }

            // The callback runs only on success; on failure the caller must act on the returned
            // error, and m_result already holds the error packet.
            if (error.IsOk)
            {
                this.m_cb.Invoke(this, CyErr.Ok);
            }

            return error;
        }

        /// <summary>
        /// Builds the whole document for the named file on every call and returns only the slice
        /// asked for, so a document read in several pieces is regenerated for each piece.
        /// </summary>
        private string TargetRead(string file, int addr, int length, CyTargetInterface target)
        {
            var d = string.Empty;
            var text = string.Empty;

            // A name other than these two cases leaves text empty, which the checks below turn
            // into E01.
            switch (file)
            {
                case "target.xml":
                    text = this.BuildRegisterXML(target.TargetHardware);
                    break;
                case "memory-map.xml":
                    text = BuildMemoryXML(target.Target.Device);
                    break;
            }

            // More text remains after this window only when the text is strictly longer than
            // offset plus length. A 1000-character document read at 0,100 returns m and 256
            // characters, while a read at 0,fff fails this test (1000 > 4095 is false), so the
            // next branch returns l and all 1000 characters. A window ending exactly at the end of
            // the text also takes the l branch.
            if (text.Length > (addr + length))
            {
                d = "m" + text.Substring(addr, length);
            }
            else if (text.Length > addr)
            {
                d = "l" + text.Substring(addr);
            }
            else
            {
                // An offset at or past the end, which includes any read of an empty document,
                // yields E01.
                d = "E01";
            }

            return d;
        }

        /// <summary>
        /// Both branches emit one feature listing GeneralRegisters in enumeration order with name
        /// and bit width. The non-arm branch nests them in an 8051-sfr space, names the feature
        /// after the architecture string and adds each register's Address as its offset.
        /// </summary>
        private string BuildRegisterXML(ICyDeviceHardware hardware)
        {
            var sb = new StringBuilder();
            if (hardware.Architecture == "arm") // Same for PrivoNo5 and PrivoNo6
            {
                sb.Append("<?xml version=\"1.0\"?>\n" +
                          "<!DOCTYPE feature SYSTEM \"gdb-target.dtd\">\n" +
                          "<target version=\"1.0\">\n" +
                          "  <architecture>" + hardware.Architecture + "</architecture>\n" +
                          "  <feature name=\"org.gnu.gdb.arm.m-profile\">\n");

                foreach (var reg in hardware.GeneralRegisters)
                {
                    sb.Append(string.Format("    <reg name=\"{0}\" bitsize=\"{1}\"/>\n", reg.Name, reg.BitWidth));
                }

                sb.Append("  </feature>\n");
                sb.Append("</target>");
            }
            else // same for PrivoNo3 and privono4
            {
                sb.Append("<?xml version=\"1.0\"?>\n" +
                          "<!DOCTYPE feature SYSTEM \"gdb-target.dtd\">\n" +
                          "<target version=\"1.0\">\n" +
                          "  <architecture>" + hardware.Architecture + "</architecture>\n" +
                          "  <feature name=\"" + hardware.Architecture + "\">\n" +
                          "    <space name=\"8051-sfr\" annex=\"8051-sfr\">\n");

                foreach (var reg in hardware.GeneralRegisters)
                {
                    sb.Append(string.Format("      <reg name=\"{0}\" bitsize=\"{1}\" offset=\"{2}\"/>\n", reg.Name, reg.BitWidth, reg.Address));
                }

                sb.Append("    </space>\n");
                sb.Append("  </feature>\n");
                sb.Append("</target>");
            }

            return sb.ToString();
        }

        /// <summary>
        /// Emits one memory element per register-map block for the listed processor types and a
        /// fixed table for M8C. Any other processor type gets a memory-map element with no memory
        /// entries.
        /// </summary>
        private static string BuildMemoryXML(ICyDcDevice dev)
        {
            var sb = new StringBuilder("<?xml version=\"1.0\"?>\n" +
                                       "<!DOCTYPE memory-map PUBLIC \"+//IDN gnu.org//DTD GDB Memory Map V1.0//EN\" \"http://sourceware.org/gdb/gdb-memory-map.dtd\">\n" +
                                       "<memory-map>\n");

            // A null RegisterMap is treated as an empty map, which falls through to the default
            // regions below.
            var map = dev.RegisterMap ?? new CyBlockRegMap();
            // Only the first processor of the hardware die decides the layout, so the die must
            // list at least one processor.
            var procType = dev.HardwareDie.AllProcessors[0].Type;
            switch (procType)
            {
                case CyDcProcessorType.DP8051:
                case CyDcProcessorType.CortexM0:
                case CyDcProcessorType.CortexM0p:
                case CyDcProcessorType.CortexM3:
                case CyDcProcessorType.CortexM4:
                    foreach (var memory in map.Blocks)
                    {
                        if (memory.Name == "FLASH")
                        {
                            // Flash length is capped at the catalog FLASH_KB size; a 262144-byte
                            // block on a 128 KB part is reported as 131072 bytes. The blocksize
                            // property carries the flash row size in bytes.
                            sb.AppendFormat("  <memory type=\"flash\" start=\"{0}\" length=\"{1}\"> <!-- {2} -->\n",
                                memory.Address, Math.Min(memory.Size, dev.GetResource(CyDevCatRsc.FLASH_KB).IntValue * 1024), memory.Name);
                            sb.AppendFormat("    <property name=\"blocksize\">{0}</property>\n", dev.DeviceParams.FlashRowSizeBytes);
                            sb.Append("  </memory>\n");
                        }
                        else if (memory.Name == "SRAM")
                        {
                            long address = memory.Address;
                            // SRAM is capped the same way, using the catalog SRAM_KB size.
                            long size = Math.Min(memory.Size, dev.GetResource(CyDevCatRsc.SRAM_KB).IntValue * 1024);

                            // On PrivoNo5 the RAM start is derived from the DATA sub-block minus half
                            // the capped size; for example, a 64 KiB size starts 32768 bytes below
                            // DATA.
                            if (CyDcUtils.IsPrivoNo5(dev))
                            {
                                // work around, actual SRAM address start 2k after the registered 
                                // one.
                                address = memory.GetMemoryByName("DATA").Address - (size / 2);
                            }

                            sb.AppendFormat("  <memory type=\"ram\" start=\"{0}\" length=\"{1}\"/> <!-- {2} -->\n",
                                address, size, memory.Name);
                        }
                        // work around. ROM or DMA in the register map are page0/1 rom data which are in the FLASH range already defined
                        else if (memory.Name == "ROM" || memory.Name == "DMA")
                        {
                            continue;
                        }
                        else if (memory.Name == "ROMTABLE" || memory.Name == "ROM_TABLE" || memory.Name == "XIP")
                        {
                            // Blocks with these names are reported as read-only at their full
                            // registered size, with no cap.
                            sb.AppendFormat("  <memory type=\"rom\" start=\"{0}\" length=\"{1}\"/> <!-- {2} -->\n",
                                memory.Address, memory.Size, memory.Name);
                        }
                        else
                        {
                            // Any other named block is reported as RAM at its registered address
                            // and size.
                            sb.AppendFormat("  <memory type=\"ram\" start=\"{0}\" length=\"{1}\"/> <!-- {2} -->\n",
                                memory.Address, memory.Size, memory.Name);
                        }
                    }

                    // The default layout is used only when the block list is empty: four
                    // 536870912-byte (512 MiB) regions, the first as rom and the other three as
                    // ram.
                    if (!map.Blocks.Any())
                    {
                        sb.AppendLine("  <memory type=\"rom\" start=\"0\" length=\"536870912\"/>")
                            .AppendLine("  <memory type=\"ram\" start=\"536870912\" length=\"536870912\"/>")
                            .AppendLine("  <memory type=\"ram\" start=\"1073741824\" length=\"536870912\"/>")
                            .AppendLine("  <memory type=\"ram\" start=\"3758096384\" length=\"536870912\"/>");
                    }
                    break;

                case CyDcProcessorType.M8C:
                    // M8C uses this fixed table and ignores the register map.
                    sb.Append("  <memory type=\"ram\" start=\"0\" length=\"256\"/>\n" +
                              "  <memory type=\"ram\" start=\"16646144\" length=\"256\"/>\n" +
                              "  <memory type=\"rom\" start=\"16711680\" length=\"65536\"/>\n" +
                              "  <memory type=\"ram\" start=\"16777216\" length=\"16\"/>\n" +
                              "  <memory type=\"ram\" start=\"33554432\" length=\"128\"/>\n" +
                              "  <memory type=\"ram\" start=\"33555456\" length=\"1024\"/>\n" +
                              "  <memory type=\"ram\" start=\"65536\" length=\"65536\"/>\n");
                    break;
            }

            sb.Append("</memory-map>");
            return sb.ToString();
        }

        #endregion
    }
}
