/*
 * Holds the file names of the 8051 and ARM GNU toolchain executables plus cyelftool, and builds
 * absolute paths to a few of them by joining the application's install location with fixed
 * relative folders. The const names are compile-time values. The readonly paths are computed once,
 * when the class is initialized, so CyApp.Current must be usable by then. Each full path is built
 * from a bin folder field declared above it.
 */
using System.IO;

namespace NorleNo.Common.Base
{
    public static class CyExternalExecutables
    {
        /// <summary>
        /// Backslash-separated relative folder; Path.Combine joins it under the install location to
        /// form PRIVONO3_BIN.
        /// </summary>
        public const string RELPATH_GNU_8051_BIN = @"import\gnu\c8051\1.0\bin";

        // Exe names
        public const string PRIVONO3_EXE_ADDR2LINE = @"c8051-elf-addr2line.exe";
        public const string PRIVONO3_EXE_AR = @"c8051-elf-ar.exe";
        public const string PRIVONO3_EXE_CPPFILT = @"c8051-elf-c++filt.exe";
        public const string PRIVONO3_EXE_GDB = @"c8051-elf-gdb.exe";
        public const string PRIVONO3_EXE_NM = @"c8051-elf-nm.exe";
        public const string PRIVONO3_EXE_OBJCOPY = @"c8051-elf-objcopy.exe";
        public const string PRIVONO3_EXE_OBJDUMP = @"c8051-elf-objdump.exe";
        public const string PRIVONO3_EXE_RANLIB = @"c8051-elf-ranlib.exe";
        public const string PRIVONO3_EXE_READELF = @"c8051-elf-readelf.exe";
        public const string PRIVONO3_EXE_RUN = @"c8051-elf-run.exe";
        public const string PRIVONO3_EXE_SIZE = @"c8051-elf-size.exe";
        public const string PRIVONO3_EXE_STRINGS = @"c8051-elf-strings.exe";
        public const string PRIVONO3_EXE_STRIP = @"c8051-elf-strip.exe";
        public const string PRIVONO3_EXE_OMF2ELF = @"c8051-elf-omf2elf.exe";
        /// <summary>
        /// The debugger stub has no c8051-elf prefix, unlike the toolchain names above.
        /// </summary>
        public const string PRIVONO3_EXE_STUB = @"cypsocdebugger.exe";

        // Exe full paths
        public static readonly string PRIVONO3_BIN = Path.Combine(CyApp.Current.InstallLocation, RELPATH_GNU_8051_BIN);
        /// <summary>
        /// Static initializers run in declaration order, so PRIVONO3_BIN is already set here;
        /// moving these fields above it would combine with null.
        /// </summary>
        public static readonly string PRIVONO3_EXEPATH_SIZE = Path.Combine(PRIVONO3_BIN, PRIVONO3_EXE_SIZE);
        public static readonly string PRIVONO3_EXEPATH_OMF2ELF = Path.Combine(PRIVONO3_BIN, PRIVONO3_EXE_OMF2ELF);
        public static readonly string PRIVONO3_EXEPATH_READELF = Path.Combine(PRIVONO3_BIN, PRIVONO3_EXE_READELF);

        public const string EXE_CYELFTOOL = @"cyelftool.exe";
        /// <summary>
        /// cyelftool is resolved from the install's own bin folder, not from a toolchain folder.
        /// </summary>
        public static readonly string EXEPATH_CYELFTOOL = Path.Combine(CyApp.Current.InstallLocation, "bin", EXE_CYELFTOOL);

        /// <summary>
        /// The trailing backslash is harmless: Path.Combine adds no second separator when the first
        /// part already ends in one.
        /// </summary>
        public const string RELPATH_GNU_ARM_BIN = @"import\gnu\arm\5.4.1\bin\";

        // Arm Exe names
        public const string ARM_EXE_ADDR2LINE = @"arm-none-eabi-addr2line.exe";
        public const string ARM_EXE_AR = @"arm-none-eabi-ar.exe";
        public const string ARM_EXE_CPPFILT = @"arm-none-eabi-c++filt.exe";
        public const string ARM_EXE_GDB = @"arm-none-eabi-gdb.exe";
        public const string ARM_EXE_NM = @"arm-none-eabi-nm.exe";
        public const string ARM_EXE_OBJCOPY = @"arm-none-eabi-objcopy.exe";
        public const string ARM_EXE_OBJDUMP = @"arm-none-eabi-objdump.exe";
        public const string ARM_EXE_RANLIB = @"arm-none-eabi-ranlib.exe";
        public const string ARM_EXE_READELF = @"arm-none-eabi-readelf.exe";
        public const string ARM_EXE_RUN = @"arm-none-eabi-run.exe";
        public const string ARM_EXE_SIZE = @"arm-none-eabi-size.exe";
        public const string ARM_EXE_STRINGS = @"arm-none-eabi-strings.exe";
        public const string ARM_EXE_STRIP = @"arm-none-eabi-strip.exe";

        // Arm Exe full paths
        public static readonly string ARM_BIN = Path.Combine(CyApp.Current.InstallLocation, RELPATH_GNU_ARM_BIN);
        /// <summary>
        /// Only nm gets a precomputed ARM path; other ARM names must be combined with ARM_BIN by
        /// the caller.
        /// </summary>
        public static readonly string ARM_GDB_EXEPATH_NM = Path.Combine(ARM_BIN, ARM_EXE_NM);
    }
}
