using System;
using System.Collections.Generic;
using NorleNo.Common.Base;

namespace NorleNo.Common.ProjMgmt.Model
{
    /// <summary>
    /// The outside programs a build started. Programs still running when the application exits
    /// are ended with it, so no tool is left behind.
    /// </summary>
    public class CyProcessGroup
    {
        private static readonly List<CySpawner> s_running = new List<CySpawner>();

        static CyProcessGroup()
        {
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => KillAll();
        }

        public void AddProcess(CySpawner process)
        {
            lock (s_running)
            {
                s_running.RemoveAll(p => p.HasExited);
                s_running.Add(process);
            }
        }

        public static void KillAll()
        {
            lock (s_running)
            {
                foreach (CySpawner process in s_running)
                {
                    try
                    {
                        process.Kill();
                    }
                    catch (InvalidOperationException)
                    {
                        // it ended meanwhile
                    }
                }
                s_running.Clear();
            }
        }
    }
}
