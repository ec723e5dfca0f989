/*
 * These tests check what the Memory Usage and Resource Meter windows show. They run shell work on
 * the shell thread through m_shell.Run, feed the windows with real toolchain output or a written
 * fit file, and read back the windows' table rows. DeviceChangeClient runs inside a separately
 * started program and reports its observations as lines in a file, which the last test compares.
 * Each test builds its project with DevicesProject, and all of them share one ShellFixture through
 * the "Shell" collection.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.ProjMgmt.Toolchains;
using NorleNo.Device.FitLib.DesignWideResources.Resources;
using NorleNo.Device.FitLib.Models;
using NorleNo.Framework;
using NorleNo.JalneMex;
using NorleNo.Tests.Addins;
using NorleNo.Tests.Shell;
using Xunit;

namespace NorleNo.Tests.Devices
{
    /// <summary>
    /// In the program as started (where the background elaborator follows the workspace):
    /// opens the workspace named by WorkspaceSetting, waits for the meter to count its pin, changes
    /// the project's device and writes what the meter then shows and whether the elaborator did a
    /// pass again (each pass writes its "GetMaster (TopDesign)" time to the Output window).
    /// </summary>
    public class DeviceChangeClient : MarshalByRefObject, ICyAutoPlugin
    {
        /// <summary>
        /// This environment variable passes the workspace path from the test to the started
        /// program, where Execute reads it.
        /// </summary>
        public const string WorkspaceSetting = "NORLENO_TEST_WORKSPACE";

        public void Initialize(ICyAutoAppInit init) { }

        /// <summary>
        /// Polls both meter rows up to 100 times, 200 ms apart (about 20 seconds), stopping once IO
        /// reads 1 / 23. The last values read are returned either way, so a timeout shows up as
        /// whatever the meter last displayed.
        /// </summary>
        private static string Meter(ICyAutoApp app)
        {
            string io = null, irq = null;
            for (int i = 0; i < 100 && io != "1 / 23"; i++, Thread.Sleep(200))
            {
                app.ResourceMeter.GetDisplayValue(out io, "System", "Digital/Analog IO");
                app.ResourceMeter.GetDisplayValue(out irq, "System", "Interrupts");
            }
            return io + ", " + irq;
        }

        /// <summary>
        /// Counts Output window lines that contain the GetMaster (TopDesign) marker. Execute
        /// compares counts taken before and after the device change to tell whether a new pass ran.
        /// </summary>
        private static int Passes(ICyAutoApp app)
        {
            string text;
            app.OutputWindow.GetAllText(out text);
            return text.Split('\n').Count(l => l.Contains("GetMaster (TopDesign)"));
        }

        public void Execute(ICyAutoApp app)
        {
            var seen = new List<string>();
            try
            {
                ICyAutoPmWks wks;
                // The first report line is the open result followed by the meter, e.g. True: 1 /
                // 23, 1 / 32.
                seen.Add(app.ProjectManager.OpenWks(Environment.GetEnvironmentVariable(WorkspaceSetting), out wks).IsOk + ": " + Meter(app));
                int passes = Passes(app);
                // Single throws unless the workspace holds exactly one project, and the catch
                // turns that into a report line.
                ICyAutoPmDsnPrj project = (ICyAutoPmDsnPrj)wks.AllProjects.Single();
                seen.Add(project.SetPartNumber("NRL4014SXI-28").IsOk.ToString());
                // Waits up to 300 × 100 ms, about 30 seconds, for the count to grow past the
                // baseline taken before SetPartNumber.
                for (int i = 0; i < 300 && Passes(app) == passes; i++)
                    Thread.Sleep(100);
                seen.Add(project.PartNumber + " elaborated " + (Passes(app) > passes) + ": " + Meter(app));
                // The project changed with its device: saved, so that the program ends unasked.
                app.DocumentManager.SaveAll();
            }
            catch (Exception e)
            {
                // A failure is recorded as a report line rather than thrown, so the test sees it
                // in the output it compares.
                seen.Add(e.ToString());
            }
            finally
            {
                // The lines are written and the program exits in every case, so the test waiting
                // on this program always gets a result.
                File.WriteAllLines(Environment.GetEnvironmentVariable(DeviceSupportService.OutputSetting), seen);
                app.Exit();
            }
        }

        public void Cleanup() { }
    }

    // The resource windows show what a build leaves (the build itself stops at the expiry
    // check): View > Memory Usage the linker map of the project's output folder, View > Resource
    // Meter the placement of the project's fit result.
    [Collection("Shell")]
    public class ResourceWindowTests
    {
        private readonly ShellFixture m_shell;
        public ResourceWindowTests(ShellFixture shell) { m_shell = shell; }

        /// <summary>
        /// Runs a tool in the given folder and returns its standard output followed by standard
        /// error. A nonzero exit code fails the test, with the command and that text as the
        /// message.
        /// </summary>
        private static string Run(string dir, string tool, string args)
        {
            var info = new ProcessStartInfo(tool, args) { WorkingDirectory = dir, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            using (var process = Process.Start(info))
            {
                string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
                process.WaitForExit();
                Assert.True(process.ExitCode == 0, tool + " " + args + "\n" + output);
                return output;
            }
        }

        /// <summary>
        /// Raises the window's command, requires exactly one active tool window of type T, and
        /// returns the top-level rows of its single table view. These rows belong to the live
        /// window, so callers read their cells inside m_shell.Run as well.
        /// </summary>
        private List<CyTableViewRow> ShowWindow<T>(CyCommandID id) where T : CyResourceWindow
        {
            return m_shell.Run(() =>
            {
                WellaTo fwk = m_shell.Framework;
                Assert.True(fwk.RaiseCommand(id));
                T window = fwk.ToolWindows.OfType<T>().Single();
                Assert.True(window.Active);
                return window.Controls.OfType<CyTableViewBase>().Single().Rows.Cast<CyTableViewRow>().ToList();
            });
        }

        /// <summary>
        /// Returns the one child row whose first cell text equals name. Single throws if there is
        /// none or more than one.
        /// </summary>
        private static CyTableViewRow Child(CyTableViewRow parent, string name)
        {
            return parent.Rows.Cast<CyTableViewRow>().Single(r => r.Cells[0].Value.ToString() == name);
        }

        [Fact]
        public void MemoryUsageShowsTheLinkerMapOfTheOutputFolder()
        {
            CyPrjMgmtProjectPrivoNoExe project = DevicesProject.New(m_shell, "NRL4014SXI-28", "Memory");
            try
            {
                // The output folder is computed on the shell thread from the project's current
                // toolchain and its last build context.
                string outDir = m_shell.Run(() => CyToolchainMgr.GetAppPlugin().GetToolchain(project.GetCurrentToolchain().Guid)
                    .GetExpandedOutputDir(project, project.GetBuildContexts().Last(), string.Empty));
                Directory.CreateDirectory(outDir);
                File.WriteAllText(Path.Combine(outDir, "main.c"),
                    "const char table[100] = { 1, 2, 3 };\nint counter = 5;\nint buffer[16];\n" +
                    "int main(void) { buffer[counter] = table[counter]; return 0; }\n");
                Run(outDir, "arm-none-eabi-gcc", "-mcpu=cortex-m0 -mthumb -O1 -c main.c -o main.o");
                // -nostdlib keeps library sections out of the map, so only main.o's sections are
                // counted. -Wl,-emain sets the entry symbol without startup code, and -Map writes
                // Memory.map beside the ELF.
                Run(outDir, "arm-none-eabi-gcc", "-mcpu=cortex-m0 -mthumb -nostdlib -Wl,-emain -Wl,-Map=Memory.map -o Memory.elf main.o");
                // "section size addr" lines of the object: .text as this compiler made it.
                int text = Run(outDir, "arm-none-eabi-size", "-A main.o").Split('\n').Select(l => l.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                    .Where(f => f.Length == 3 && f[0] == ".text").Select(f => int.Parse(f[1])).Single();

                // The window reads the map when the project becomes the current one.
                DevicesProject.Reopen(m_shell);
                List<CyTableViewRow> rows = ShowWindow<CyResourceWindowMemory>(CyResourceWindowMemory.MemoryUsageId);
                m_shell.Run(() =>
                {
                    CyTableViewRow flash = rows.Single(r => r.Cells[0].Value.ToString().StartsWith("Flash "));
                    // Flash is .text plus the 100-byte const table in .rodata plus the 4-byte
                    // initialized counter in .data, whose start value is stored in flash. With a
                    // 60-byte .text, for example, the row reads Flash 164 of 16384 bytes.
                    Assert.StartsWith(string.Format("Flash {0} of 16384 bytes:", text + 100 + 4), flash.Cells[0].Value.ToString());
                    CyTableViewRow flashFile = Child(flash, "main.o");
                    Assert.Equal((text + 104) + " bytes total", flashFile.Cells[1].Value);
                    Assert.Equal("100", Child(flashFile, ".rodata").Cells[1].Value);
                    Assert.Equal("4", Child(flashFile, ".data").Cells[1].Value);

                    CyTableViewRow sram = rows.Single(r => r.Cells[0].Value.ToString().StartsWith("SRAM "));
                    // SRAM holds buffer, 16 four-byte ints in .bss (64 bytes), plus counter's 4
                    // bytes of .data, giving 68 of the device's 2048.
                    Assert.StartsWith("SRAM 68 of 2048 bytes:", sram.Cells[0].Value.ToString());
                    CyTableViewRow sramFile = Child(sram, "main.o");
                    Assert.Equal("68 bytes total", sramFile.Cells[1].Value);
                    Assert.Equal("64", Child(sramFile, ".bss").Cells[1].Value);
                    // The heap and stack of the project's system settings count as used SRAM.
                    Assert.Equal("128", Child(sram, "Heap").Cells[1].Value);
                    Assert.Equal("1024", Child(sram, "Stack").Cells[1].Value);
                });
            }
            finally
            {
                // Closing in finally means no later test in the shared shell sees this project,
                // even after a failed assertion.
                DevicesProject.Close(m_shell);
            }
        }

        // The meter counts the design's pins and interrupts as soon as the elaborator has
        // put them into the resource models (its ModelRefreshed is the meter's ResourceInfoReceived).
        private string Meter(string name)
        {
            // Flattens the second-level rows, joins each progress cell's text with its resource's
            // DisplayName as text|name, and returns the text of the single row ending in |name,
            // e.g. 1 / 23 for Digital/Analog IO.
            return m_shell.Run(() => m_shell.Framework.ToolWindows.OfType<CyResourceWindowHardware>().Single().Controls.OfType<CyTableViewBase>().Single()
                .Rows.Cast<CyTableViewRow>().SelectMany(r => r.Rows.Cast<CyTableViewRow>())
                .Select(r => ((CyTableViewProgressCell)r.Cells[1]).Text + "|" + ((CyUsedResourceData)r.Tag).DisplayName)
                .Single(t => t.EndsWith("|" + name)).Split('|')[0]);
        }

        [Fact]
        public void ResourceMeterCountsThePlacedPinsAndInterrupts()
        {
            CyPrjMgmtProjectPrivoNoExe project = DevicesProject.New(m_shell, "NRL4025SXI-28", "Placed");
            try
            {
                ShowWindow<CyResourceWindowHardware>(CyResourceWindowHardware.ResourceMeterId);
                // Before anything is placed, IO reads 0 of the device's 23.
                Assert.Equal("0 / 23", Meter("Digital/Analog IO"));
                DevicesProject.Place(m_shell, project, 0, "cy_pins", "cy_isr");
                Assert.Equal(new[] { "1 / 23", "1 / 32" }, new[] { Meter("Digital/Analog IO"), Meter("Interrupts") });
                // A second pin component raises IO to 2 / 23, while interrupts stay at 1 because
                // no interrupt component is added.
                DevicesProject.Place(m_shell, project, 2, "cy_pins");
                Assert.Equal(new[] { "2 / 23", "1 / 32" }, new[] { Meter("Digital/Analog IO"), Meter("Interrupts") });
            }
            finally
            {
                DevicesProject.Close(m_shell);
            }
        }

        [Fact]
        public void ResourceMeterShowsThePlacementOfTheFitResult()
        {
            CyPrjMgmtProjectPrivoNoExe project = DevicesProject.New(m_shell, "NRL4014SXI-28", "Meter");
            try
            {
                List<CyTableViewRow> rows = ShowWindow<CyResourceWindowHardware>(CyResourceWindowHardware.ResourceMeterId);
                // Before any fit result is written, the IO entry shows nothing used and no stale
                // marking.
                CyUsedResourceData io = m_shell.Run(() => rows.SelectMany(r => r.Rows.Cast<CyTableViewRow>()).Select(r => (CyUsedResourceData)r.Tag).Single(d => d.DisplayName == "Digital/Analog IO"));
                Assert.Equal(0, io.Used);
                Assert.Equal(CyStaleFactor.NONE, io.StaleFactor);

                // The fit result of a build: two components' pins on three pads (one shared) and
                // two interrupts on one vector.
                string fitFile = m_shell.Run(() => project.GetFitterDBCanonicalName());
                // Each pin of a component maps to a pair of ints: Led to (0,1) and (0,2), Button
                // to (2,4) and (0,2). Since (0,2) appears twice, three distinct pairs remain.
                var pins = new CyDictionary<string, CyDictionary<string, CyPair<int, int>>>();
                pins["\\Led\\"] = new CyDictionary<string, CyPair<int, int>> { { "0", new CyPair<int, int>(0, 1) }, { "1", new CyPair<int, int>(0, 2) } };
                pins["\\Button\\"] = new CyDictionary<string, CyPair<int, int>> { { "0", new CyPair<int, int>(2, 4) }, { "1", new CyPair<int, int>(0, 2) } };
                Assert.True(CyFitFile.WritePins(fitFile, pins).IsOk);
                // Both interrupts name vector 3, so one interrupt is expected as used.
                Assert.True(CyFitFile.WriteInterrupts(fitFile, new CyDictionary<string, int> { { "\\isr_1\\", 3 }, { "\\isr_2\\", 3 } }).IsOk);

                // After the reopen, the meter is shown again and rows is fetched anew, replacing
                // the rows read before the fit file existed.
                DevicesProject.Reopen(m_shell);
                rows = ShowWindow<CyResourceWindowHardware>(CyResourceWindowHardware.ResourceMeterId);
                m_shell.Run(() =>
                {
                    Dictionary<string, CyTableViewRow> meters = rows.SelectMany(r => r.Rows.Cast<CyTableViewRow>()).ToDictionary(r => ((CyUsedResourceData)r.Tag).DisplayName);
                    CyUsedResourceData mappedIo = (CyUsedResourceData)meters["Digital/Analog IO"].Tag;
                    // The three distinct pairs give Used 3 of Max 23, and the entry is marked as
                    // holding mapped data from the fit result.
                    Assert.Equal(new[] { 3, 23 }, new[] { mappedIo.Used, mappedIo.Max });
                    Assert.Equal(CyStaleFactor.HAS_MAPPED_DATA, mappedIo.StaleFactor);
                    Assert.Equal("3 / 23", ((CyTableViewProgressCell)meters["Digital/Analog IO"].Cells[1]).Text);
                    Assert.Equal(1, ((CyUsedResourceData)meters["Interrupts"].Tag).Used);
                });
            }
            finally
            {
                DevicesProject.Close(m_shell);
            }
        }

        // At the next start the reopened workspace's meter counts the pin and interrupt,
        // and a device change from the Device Selector has the elaborator run for the project again.
        [Fact]
        public void AReopenedProjectIsElaboratedAgainAfterADeviceChange()
        {
            CyPrjMgmtProjectPrivoNoExe project = DevicesProject.New(m_shell, "NRL4025SXI-28", "Device");
            DevicesProject.Place(m_shell, project, 0, "cy_pins", "cy_isr");
            // The workspace path goes into the environment variable that DeviceChangeClient reads
            // in the started program.
            Environment.SetEnvironmentVariable(DeviceChangeClient.WorkspaceSetting, m_shell.Run(() => CyPrjMgr.GetAppPlugin().CurrentWrkspc.CanonicalName));
            DevicesProject.Close(m_shell);
            // Expected report lines: the reopened workspace meters the placed pin and interrupt,
            // SetPartNumber succeeds, and after the switch to NRL4014SXI-28 a new pass was seen
            // with the same counts.
            Assert.Equal(new[] { "True: 1 / 23, 1 / 32", "True", "NRL4014SXI-28 elaborated True: 1 / 23, 1 / 32" },
                DeviceSupportService.StartProgram<DeviceChangeClient>(m_shell).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries));
        }
    }
}
