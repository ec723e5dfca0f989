using System.Collections.Generic;
using System.Linq;
using NorleNo.Common.Base;

namespace NorleNo.Common.ProjMgmt.Model
{
    /// <summary>
    /// Command spawner for the Keil 8051 tools. Their exit code 1 means warnings only, so only an
    /// exit code of 2 or more ends the run. The command "keil" runs the Keil program named by its
    /// first argument with the remaining arguments.
    /// </summary>
    public class CyKeilSpawner : CyCmdSpawner
    {
        private const string KEIL_COMMAND = "keil";

        public CyKeilSpawner(string cmdFile, string name)
            : base(cmdFile, name)
        {
        }

        protected override string CreateCommandLine(CySpawnCommand cmd)
        {
            if (cmd.Command == KEIL_COMMAND)
            {
                List<string> args = cmd.Arguments.ToList();
                return CreateProgramLine(args[0], args.Skip(1), cmd);
            }
            return base.CreateCommandLine(cmd);
        }

        protected override int GetFailureExitCode(CySpawnCommand cmd)
        {
            if (cmd.Command == "echo" || cmd.Command == "move" || cmd.Command == "pushd" || cmd.Command == "popd")
            {
                return base.GetFailureExitCode(cmd);
            }
            return 2;
        }
    }
}
