namespace NorleNo.Common.Debugger.ARM
{
    /// <summary>
    /// GDB backend of the Cortex-M debugger. GDB reaches the core through the project's own
    /// remote stub (CyGdbStubProgram), which gdb starts from the install's bin folder.
    /// </summary>
    public class CyArmCortexMGdbBackend : CyArmGdbBackend
    {
        /// <summary>
        /// The stub program in the install's bin folder (a script under Linux).
        /// </summary>
        public const string STUB_EXE = "NorleNoGdbStub.exe";

        /// <summary>
        /// The vector table starts at address 0: the initial stack pointer, then the reset vector.
        /// </summary>
        private const ulong RESET_VECTOR_ADDR = 0x4;

        public CyArmCortexMGdbBackend()
            : base(new CyArmCortexMHardware(), STUB_EXE)
        {
        }

        protected override ulong ResetVectorAddr
        {
            get { return RESET_VECTOR_ADDR; }
        }
    }
}
