using System;
using System.IO;
using System.Linq;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.Debugger.ARM;
using NorleNo.Common.Debugger.Extensions.Debugger;
using NorleNo.Common.Transport;
using NorleNo.Common.Transport.PPDeviceIO;
using NorleNo.Framework;

namespace NorleNo.Common.Debugger.GDB.Stub
{
    /// <summary>
    /// The remote stub that GDB starts ("target remote | NorleNoGdbStub -t &lt;target&gt; ..."): it
    /// opens the target named by the debugger (IBrinoVexTarget.Serialize) through the transport and
    /// answers GDB's remote protocol on stdin/stdout until GDB kills or leaves the session.
    /// </summary>
    public static class CyGdbStubProgram
    {
        /// <summary>
        /// First argument of NorleNo.exe that starts the stub instead of the IDE.
        /// </summary>
        public const string ARG_STUB = "-.gdbstub";

        private const string ARG_TARGET = "-t";

        public static int StubMain(string[] args)
        {
            // stdout carries the remote protocol alone; everything written as text goes to stderr.
            Stream gdbOut = Console.OpenStandardOutput();
            Console.SetOut(Console.Error);

            new CyApp(args, false);
            CyDcPlugin.ManuallyLoadCatalog();
            var plugins = new ICyPlugin[] { new BrinoVexPlugin(), new SolmeRexPlugin(), new GarneZaPlugin(), new CyArmGarneZaPlugin() };
            CyPlugin.InitializePlugins(plugins);

            int index = Array.IndexOf(args, ARG_TARGET);
            string serial = (index >= 0 && index + 1 < args.Length) ? args[index + 1] : string.Empty;

            ICySupportedTarget target;
            CyErr err = OpenTarget(serial, out target);
            if (err.IsOk)
            {
                Run(Console.OpenStandardInput(), gdbOut, target);
                GarneZaPlugin.GetAppPlugin().HardwareManager.ReleaseTarget();
                target.Channel.UnacquireChannel();
            }
            CyGdbRspInterface.WriteError(err);
            CyPlugin.ClosePlugins(plugins);
            return err.IsOk ? 0 : 1;
        }

        /// <summary>
        /// Answers GDB on the two streams for the target until the session ends.
        /// </summary>
        public static void Run(Stream fromGdb, Stream toGdb, ICySupportedTarget target)
        {
            using (var targetInterface = new CyTargetInterface(target))
            using (var rsp = new CyGdbRspInterface(fromGdb, toGdb, targetInterface))
            {
                rsp.Start();
            }
        }

        /// <summary>
        /// Acquires the channel whose Serialize starts serial, enumerates its devices and selects
        /// the target at the position serial ends with (counted from 1).
        /// </summary>
        public static CyErr OpenTarget(string serial, out ICySupportedTarget target)
        {
            target = null;
            int colon = serial.LastIndexOf(':');
            int position;
            if (colon < 0 || !int.TryParse(serial.Substring(colon + 1), out position))
            {
                return new CyErr("No target given: {0} <channel>:<position>", ARG_TARGET);
            }

            string channelName = serial.Substring(0, colon);
            IBrinoVexChannel channel = BrinoVexPlugin.GetAppPlugin().TransportManager.ChannelManagers
                .SelectMany(mgr => mgr.Channels).FirstOrDefault(c => c.Serialize == channelName);
            if (channel == null)
            {
                return new CyErr("Channel {0} not found", channelName);
            }

            bool changed;
            CyErr err = channel.AcquireChannel();
            if (err.IsOk)
            {
                err = channel.ApplyAllProperties();
            }
            if (err.IsOk)
            {
                err = channel.EnumerateDevices(false, out changed);
            }
            if (err.IsOk)
            {
                target = channel.Targets.Skip(position - 1).FirstOrDefault() as ICySupportedTarget;
                err = target == null ? new CyErr("No debuggable target at {0}", serial) : GarneZaPlugin.GetAppPlugin().HardwareManager.SelectTarget(target);
            }
            return err;
        }
    }
}
