/*
 * Supplies the ARM-specific parts of a GDB backend: the ELF machine code, the location of the ARM
 * GNU tools and the debug stub, and reading or changing the core's interrupt mask through the
 * debug core register selector (0xE000EDF4) and data register (0xE000EDF8). Interrupt queries and
 * toggles are asynchronous chains. First a selector write, then a data read whose callback
 * inspects or edits the value; a toggle adds a data write and a selector write that commits it.
 * The caller's callback is run from a completion callback or on an error.
 */
using NorleNo.Common.Debugger.Extensions.Debugger;

namespace NorleNo.Common.Debugger.ARM
{
    public abstract class CyArmGdbBackend : GDB.CyGdbBackend
    {
        /// <summary>
        /// 40 is the ELF e_machine value for ARM.
        /// </summary>
        private const ushort ARM_ELF_MACHINE_CODE = 40;
        protected override ushort ElfMachineCode { get { return ARM_ELF_MACHINE_CODE; } }

        protected CyArmGdbBackend(ICyArmHardware hardware, string stubExe)
            : base(hardware)
        {
            StubExe = stubExe;
        }

        private string StubExe { get; set; }

        /// <summary>
        /// Selector value that makes the data register carry PRIMASK.
        /// </summary>
        private const byte PRIMASK = 0x14;

        /// <summary>
        /// On Unix the .exe is stripped from every tool name, and an enum value with no case
        /// returns null. For example, on Linux, GDB with neither folder holding arm-none-eabi-gdb
        /// resolves to the bare name arm-none-eabi-gdb.
        /// </summary>
        protected override string GetExePath(GDB.NorbeViaExe file)
        {
            var app = Base.CyApp.GetCurrentApp();
            // The built-in folder is written with Windows separators.
            string rootPath = Base.CyExternalExecutables.ARM_BIN.Replace('\\', System.IO.Path.DirectorySeparatorChar);
            CyProjectDebugData projData = GarneZaPlugin.GetAppPlugin().ProjectData;
            string toolchainBinPath = projData.ToolchainBinDirectory;

            if(string.IsNullOrEmpty(toolchainBinPath))
            {
                toolchainBinPath = rootPath;
            }
            
            var exe = string.Empty;
            switch (file)
            {
                case GDB.NorbeViaExe.ADDR_2_LINE: exe = "arm-none-eabi-addr2line.exe"; break;
                case GDB.NorbeViaExe.AR: exe = "arm-none-eabi-ar.exe"; break;
                case GDB.NorbeViaExe.CPP_FILT: exe = "arm-none-eabi-c++filt.exe"; break;
                case GDB.NorbeViaExe.GDB: exe = "arm-none-eabi-gdb.exe"; break;
                case GDB.NorbeViaExe.NM: exe = "arm-none-eabi-nm.exe"; break;
                case GDB.NorbeViaExe.OBJ_COPY: exe = "arm-none-eabi-objcopy.exe"; break;
                case GDB.NorbeViaExe.OBJ_DUMP: exe = "arm-none-eabi-objdump.exe"; break;
                case GDB.NorbeViaExe.RAN_LIB: exe = "arm-none-eabi-ranlib.exe"; break;
                case GDB.NorbeViaExe.READ_ELF: exe = "arm-none-eabi-readelf.exe"; break;
                case GDB.NorbeViaExe.RUN: exe = "arm-none-eabi-run.exe"; break;
                case GDB.NorbeViaExe.SIZE: exe = "arm-none-eabi-size.exe"; break;
                case GDB.NorbeViaExe.STRINGS: exe = "arm-none-eabi-strings.exe"; break;
                case GDB.NorbeViaExe.STRIP: exe = "arm-none-eabi-strip.exe"; break;
                // The stub path ignores the toolchain settings and returns before any existence
                // check.
                case GDB.NorbeViaExe.STUB:
                    {
                        var path = System.IO.Path.Combine(app.InstallLocation, "bin");
                        return System.IO.Path.Combine(path, System.Environment.OSVersion.Platform == System.PlatformID.Unix ? System.IO.Path.GetFileNameWithoutExtension(StubExe) : StubExe);
                    }
            }

            if (exe != string.Empty)
            {
                // The tools have no ".exe" outside Windows.
                bool unix = System.Environment.OSVersion.Platform == System.PlatformID.Unix;
                if (unix) exe = System.IO.Path.GetFileNameWithoutExtension(exe);
                toolchainBinPath = System.IO.Path.Combine(toolchainBinPath, exe);
                if (!System.IO.File.Exists(toolchainBinPath))
                {
                    // On Windows the fallback path is returned without checking that the file exists; outside
                    // Windows a tool the built-in folder lacks comes from PATH.
                    toolchainBinPath = System.IO.Path.Combine(rootPath, exe);
                    if (unix && !System.IO.File.Exists(toolchainBinPath)) toolchainBinPath = exe;
                }
            }
            else
            {
                toolchainBinPath = null;
            }
            return toolchainBinPath;
        }

        /// <summary>
        /// The selector write has no callback, and the data register is read only if that write is
        /// accepted. The caller's callback and tag travel in a CyCallbackAssoc. An error from
        /// either call is returned directly, and the caller's callback is not run for it.
        /// </summary>
        public override Base.CyErr AreGlobalInterruptsEnabled<T>(CyCommandComplete<bool, T> cb, T tag)
        {
            var bytes = new byte[sizeof(uint)];
            bytes[0] = PRIMASK;
            var err = WriteMemory(null, tag, m_hardware.AddressSpaces[0], 0xE000EDF4, bytes);
            if (err.IsOk)
            {
                var cbassoc = new CyCallbackAssoc<bool, T>(cb, tag);
                err = ReadMemory<CyCallbackAssoc<bool, T>>(AreInterruptsEnabledCallback, cbassoc, m_hardware.AddressSpaces[0], 0xE000EDF8, sizeof(uint));
            }
            return err;
        }

        private static void AreInterruptsEnabledCallback<T>(CyCompletedCommandStatus<CyReturnedMemory, CyCallbackAssoc<bool, T>> status)
        {
            if (status.Tag.Callback != null)
            {
                // Interrupts count as enabled when the low byte read is zero. A failed read
                // reports false together with the error.
                var areEnabled = status.Error.IsOk ? status.Data.Data[0] == 0x00 : false;
                status.Tag.Callback(new CyCompletedCommandStatus<bool, T>(status.Tag.ClientData, status.Error, areEnabled));
            }
        }

        /// <summary>
        /// Uses the same read sequence as AreGlobalInterruptsEnabled, but the tag pairs the
        /// requested state with the caller's callback so the read callback can build the new value.
        /// </summary>
        public override Base.CyErr ToggleGlobalInterruptEnable<T>(bool enable, CyCommandComplete<T> cb, T tag)
        {
            var data = new Base.CyPair<bool, CyCallbackAssoc<T>>(enable, new CyCallbackAssoc<T>(cb, tag));
            var bytes = new byte[sizeof(uint)];
            bytes[0] = PRIMASK;
            var err = WriteMemory(null, tag, m_hardware.AddressSpaces[0], 0xE000EDF4, bytes);
            if(err.IsOk)
            {
                err = ReadMemory<Base.CyPair<bool, CyCallbackAssoc<T>>>(InterruptMemoryReadCallback,
                                                                 data,
                                                                 m_hardware.AddressSpaces[0],
                                                                 0xE000EDF8,
                                                                 sizeof(uint)
                                                                );
            }

            return err;
        }

        /// <summary>
        /// Keeps bytes 1-3 of the value read and sets byte 0 to 0 to enable or 1 to disable. It
        /// writes that to the data register with the caller's callback attached, then writes the
        /// selector again with its third byte set to 1, which commits the data register into
        /// PRIMASK. The data write must come first, because the commit copies whatever the data
        /// register holds. A failed read, or a write that fails at once, is sent to the caller's
        /// callback.
        /// </summary>
        private void InterruptMemoryReadCallback<T>(CyCompletedCommandStatus<CyReturnedMemory, Base.CyPair<bool, CyCallbackAssoc<T>>> status)
        {
            var err = status.Error;

            if (err.IsOk)
            {
                // Requires at least four bytes of returned data.
                var data = new byte[] { status.Data.Data[0], status.Data.Data[1], status.Data.Data[2], status.Data.Data[3] };
                data[0] = status.Tag.First ? (byte)0x0 : (byte)0x1;
                err = WriteMemory(InterruptMemoryWriteCallback, status.Tag.Second, m_hardware.AddressSpaces[0], 0xE000EDF8, data);
                if (err.IsOk)
                {
                    data = new byte[] { PRIMASK, 0x0, 0x1, 0x0 };
                    err = WriteMemory(null, status.Tag.Second, m_hardware.AddressSpaces[0], 0xE000EDF4, data);
                }
            }

            if (err.IsNotOk && status.Tag.Second.Callback != null)
            {
                status.Tag.Second.Callback(new CyCompletedCommandStatus<T>(status.Tag.Second.ClientData, err));
            }
        }

        /// <summary>
        /// Reports the data write's outcome to the caller. The commit write that follows it has no
        /// callback of its own.
        /// </summary>
        private void InterruptMemoryWriteCallback<T>(CyCompletedCommandStatus<CyReturnedMemory, CyCallbackAssoc<T>> status)
        {
            if (status.Tag.Callback != null)
            {
                status.Tag.Callback(new CyCompletedCommandStatus<T>(status.Tag.ClientData, status.Error));
            }
        }
    }
}
