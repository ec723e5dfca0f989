using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Text;
using NorleNo.Common.Base;
using NorleNo.PrivoNo;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt;
using NorleNo.Common.ProjMgmt.DatasheetGen;
using NorleNo.Common.ProjMgmt.DWR;
using NorleNo.Common.ProjMgmt.Model;
using CyBuildType = NorleNo.Common.ProjMgmt.Model.CyBuildType;
using NorleNo.Device.FitLib.DesignWideResources.Systems;
using NorleNo.Device.FitLib.Models;

namespace NorleNo.Device.FitLib.Tools
{
    [SuppressMessage("Microsoft.Design", "CA1053:StaticHolderTypesShouldNotHaveConstructors")]
    public class EvreRen
    {
        /// <summary>
        /// Manages output destined for the fitter messages window.
        /// May be overriden with ThreadStaticAttribute when false fitting is run with the DupliSite tool UI.
        /// </summary>
        [ThreadStatic]
        static CyStsMsgMgr m_pinGuidanceMsgMgr;

        protected EvreRen()
        {
        }

        /// <summary>
        /// Manages output destined for the fitter messages window.
        /// May be overriden with ThreadStaticAttribute when false fitting is run with the DupliSite tool UI.
        /// </summary>
        public static CyStsMsgMgr DsFitMsgMgr
        {
            // Falls back to the app-wide message manager when this thread has no pin-guidance
            // manager installed.
            get { return m_pinGuidanceMsgMgr ?? CyApp.CurrentMsgMgr; }
        }

        private class CyStsMsgDispPinGuidanceLink : CyStsMsgDisp
        {
            private readonly CyStsMsgNoticeSet m_set;
            private readonly Guid? m_projectID;
            private readonly object m_agent;

            public CyStsMsgDispPinGuidanceLink(CyStsMsgNoticeSet set, Guid? projectID, object agent)
            {
                m_set = set;
                m_projectID = projectID;
                m_agent = agent;
            }

            /// <summary>
            /// Called to display the given message.
            /// </summary>
            /// <param name="msgMgr">The displayer's message manager.</param>
            /// <param name="module">The script name without the file path and extension.</param>
            /// <param name="msg">The original message being displayed.  This message may be
            /// modified by the displayer before returning.</param>
            /// <param name="msgSummary">The summary text of the message with all parameters
            /// subsituted.  This text should not include the script name.</param>
            /// <param name="msgDesc">The full description text of the message with all
            /// parameters substituted.  This text should not include the script name.</param>
            /// <returns>The result of the dialog or question, if any, that the user gives
            /// back in response to this message.</returns>
            public override CyDialogResult DisplayMsg(CyStsMsgMgr msgMgr, string module, CyStsMsg msg, string msgSummary, string msgDesc)
            {
                // Every error shown becomes a pin guidance link. Other message types only give
                // back their default result.
                if (msg.MsgType == CyStsMsgType.STS_MSG_TYPE_ERR)
                    // whenever we get an error, go ahead and put a link up
                    fit.GuidedPinBackendError(m_set, m_projectID, m_agent, msg.Locs, CyApp.Current.ExecutableName, msg.MsgSummary);
                return msg.DefaultResult;
            }

            /// <summary>
            /// Called when the notice set or error locations have changed.
            /// </summary>
            /// <param name="add">New added notices.</param>
            /// <param name="remove">New notices that no longer apply.</param>
            public override void UpdateNotices(IEnumerable<CyStsMsg> add, IEnumerable<CyStsMsg> remove)
            {
                // add one link that associates the key with a particular script run
                foreach (var msg in add)
                {
                    if (msg.MsgType == CyStsMsgType.STS_MSG_TYPE_ERR)
                        fit.GuidedPinBackendError(m_set, m_projectID, m_agent, msg.Locs, CyApp.Current.ExecutableName, msg.MsgSummary);
                }

                // remove all links that apply to this agent
                foreach (var msg in remove)
                {
                    // When an error no longer applies, its link is purged by key text. Non-error
                    // notices never created links, so nothing is purged for them.
                    if (msg.MsgType == CyStsMsgType.STS_MSG_TYPE_ERR)
                        m_set.Purge(msg.KeyText);
                }
            }

            /// <summary>
            /// Called to write the given message only (i.e. without a message number or
            /// prefix).
            /// </summary>
            /// <param name="msg">The message to write.</param>
            /// <param name="level">The level of the message being written.  This is used
            /// with the 'Level' property to display messages according to their priority.</param>
            /// <param name="locs">The document locations relevant to the error or warning.</param>
            public override void Write(string msg, CyStsMsgLevel level, IEnumerable<CyDocLoc> locs)
            {
                // no plain writes for the pin guidance links
            }

            /// <summary>
            /// Called to report the displayers this object controls.
            /// </summary>
            public override IEnumerable<ICyStsMsgDisp> Displays
            {
                // This displayer controls no child displayers.
                get { return new ICyStsMsgDisp[0]; }
            }

            /// <summary>
            /// Turns on auto-scroll in whatever sink is the final destination for these
            /// messages.
            /// </summary>
            public override void StartAutoScroll()
            {
            }
        }

        /// <summary>
        /// Creates a message manager that turns errors into pin guidance links.
        /// Provided for use By the DupliSite tool UI.
        /// </summary>
        /// <returns>A new message manager that must be disposed when no longer needed.
        /// </returns>
        protected static IDisposable CreatePinGuidanceMessageManager(CyStsMsgNoticeSet noticeSet, Guid projectID, object agent)
        {
            // Accepts note, info, requirement, warning and error messages at level 5. The final
            // true allows conversion.
            var guidance = new CyStsMsgMgr(
                CyStsMsgLevel.STS_MSG_LEVEL_5,
                CyStsMsgType.STS_MSG_TYPE_NOTE |
                CyStsMsgType.STS_MSG_TYPE_INFO |
                CyStsMsgType.STS_MSG_TYPE_REQ |
                CyStsMsgType.STS_MSG_TYPE_WARN |
                CyStsMsgType.STS_MSG_TYPE_ERR,
                true); // allow in conversion

            guidance.AddUnattenedDisplay(new[] { new CyStsMsgDispPinGuidanceLink(noticeSet, projectID, agent) });
            // Installs the manager for the calling thread only. DisposeMsgMgr clears it from
            // whichever thread disposes the handle, so disposal should happen on the thread that
            // created it.
            m_pinGuidanceMsgMgr = guidance;
            return new CyDispose<object>(DisposeMsgMgr);
        }

        private static void DisposeMsgMgr(object data)
        {
            m_pinGuidanceMsgMgr.Dispose();
            m_pinGuidanceMsgMgr = null;
        }

        /// <summary>
        /// Writes the build items, reference items and elaboration dependencies files.
        /// </summary>
        protected static CyErr InvokeDepGen(EvreRenOptions options, IEnumerable<string> elabDependencies, CyPathDictionary<CyBuildItem> buildItems, CyReferencePathDict referenceItems)
        {
            // C sources get their build type rewritten before the build items file is written, so
            // the file shows the corrected types.
            CorrectBuildTypes(options.SelectedDevice, buildItems);

            // The outer catch reports a file that could not be opened. The inner catch reports a
            // failure while writing. The three files are written in order, and the first failure
            // stops the rest, so later files are left unwritten.
            try
            {
                using (StreamWriter writer = new StreamWriter(options.BuildItemsFile, false, Encoding.ASCII))
                {
                    try
                    {
                        buildItems.GenerateXml(writer);
                    }
                    catch (Exception e)
                    {
                        bse.InternalError(DsFitMsgMgr, CyApp.Current.ExecutableName, e.Message);
                        DsFitMsgMgr.WriteLine(e.ToString());
                        return new CyErr(e);
                    }
                }
            }
            catch (Exception e)
            {
                bse.UnableToOpenFileForWrite(DsFitMsgMgr, options.BuildItemsFile, e.Message);
                return new CyErr(e);
            }

            try
            {
                using (StreamWriter referenceWriter = new StreamWriter(options.ReferenceItemFiles, false, Encoding.ASCII))
                {
                    try
                    {
                        CyErr err = referenceItems.GenerateXml(referenceWriter);
                        // An error the reference dictionary reports itself is only written to the
                        // message window. It is not raised as an internal error.
                        if (err.IsNotOk)
                        {
                            DsFitMsgMgr.WriteLine(err.Message);
                            return err;
                        }
                    }
                    catch (Exception e)
                    {
                        bse.InternalError(DsFitMsgMgr, CyApp.Current.ExecutableName, e.Message);
                        DsFitMsgMgr.WriteLine(e.ToString());
                        return new CyErr(e);
                    }
                }
            }
            catch (Exception e)
            {
                bse.UnableToOpenFileForWrite(DsFitMsgMgr, options.ReferenceItemFiles, e.Message);
                return new CyErr(e);
            }

            try
            {
                using (StreamWriter depWriter = new StreamWriter(options.ElabDepsFile, false, Encoding.ASCII))
                {
                    try
                    {
                        foreach (string dep in elabDependencies)
                        {
                            depWriter.WriteLine(dep);
                        }
                    }
                    catch (Exception e)
                    {
                        bse.InternalError(DsFitMsgMgr, CyApp.Current.ExecutableName, e.Message);
                        DsFitMsgMgr.WriteLine(e.ToString());
                        return new CyErr(e);
                    }
                }
            }
            catch (Exception e)
            {
                bse.UnableToOpenFileForWrite(DsFitMsgMgr, options.ElabDepsFile, e.Message);
                return new CyErr(e);
            }
            return CyErr.Ok;
        }

        private static void CorrectBuildTypes(ICyDcDevice device, CyPathDictionary<CyBuildItem> buildItems)
        {
            foreach (KeyValuePair<string, CyBuildItem> kvp in buildItems)
            {
                kvp.Value.BuildType = FindCorrectBuildType(device, kvp.Value.BuildType);
            }
        }

        /// <summary>
        /// Turns SOURCE_C into HARD_C targeted at each distinct processor type the device can use,
        /// in the order first seen. Every other build type is returned unchanged.
        /// </summary>
        private static CyBuildType FindCorrectBuildType(ICyDcDevice device, CyBuildType build)
        {
            List<CyDcProcessorType> types = new List<CyDcProcessorType>();
            foreach (CyDcProcessor processor in device.UsableProcessors)
            {
                if (!types.Contains(processor.Type)) types.Add(processor.Type);
            }

            if (build == CyBuildType.SOURCE_C)
                return new CyBuildType(CyFileType.SOURCE_C, types);

            // make no changes
            return build;
        }

        protected static void PrintTime(CyReportFile rptFile, TimeSpan time, string phase)
        {
            long ms = (long)time.TotalMilliseconds;
            // Example: 12345 ms prints as "12s.345ms". The format is filled as seconds, then
            // milliseconds padded to three digits, then the phase.
            rptFile.ReportFileStream.WriteLine("{2} phase: Elapsed time ==> {0}s.{1:d3}ms", ms / 1000, ms % 1000, phase);
        }

        /// <summary>
        /// Columns are name left-aligned in 29 characters, then in-use, free and count at 4
        /// characters each, then percent at 7. Longer values widen their column and misalign the
        /// table.
        /// </summary>
        private const string FMT = "{0,-29} : {1,4} : {2,4} : {3,4} : {4,7}";

        public static void PrintTallies(TextWriter strm, CyPrintStyle style, IEnumerable<CyUsedResourceData> datas)
        {
            string hdr = string.Format(
                FMT,
                NordaVexGenRes.OverviewTableResourceName,
                NordaVexGenRes.OverviewTableResourceInUseColHeader,
                NordaVexGenRes.OverviewTableResourceFreeColHeader,
                NordaVexGenRes.OverviewTableResourceCountColHeader,
                NordaVexGenRes.OverviewTableResourceInUsePercentColHeader);

            strm.WriteLine(hdr);
            // The rule under the header is the same length as the header line.
            strm.WriteLine(new string('=', hdr.Length));

            foreach (CyUsedResourceData data in datas)
            {
                PrintTally(strm, style, 0, data);
            }
        }

        /// <summary>
        /// Prints one row, then its sub-rows, indenting each nesting level by two more spaces
        /// inside the name column.
        /// </summary>
        private static void PrintTally(TextWriter strm, CyPrintStyle style, int depth, CyUsedResourceData data)
        {
            CyPrintStyle.PrintIndent(strm, style);
            string buffer = new string(' ', depth * 2);

            string text = string.Format(FMT,
                buffer + data.DisplayName,
                data.LogTextUsed,
                data.LogTextFree,
                data.LogTextMax,
                data.LogTextPercentUsed);
            strm.WriteLine(text);
            foreach (CyUsedResourceData subData in data.SubData)
            {
                PrintTally(strm, style, depth + 1, subData);
            }
        }

        /// <summary>
        /// Writes exactly length bytes, eight per line. Positions past the end of data are written
        /// as 0x00u, so data shorter than length is padded. When section is given, the array is
        /// placed in that linker section for GCC/ARMCC and IAR, and any other compiler gets an
        /// #error.
        /// </summary>
        public static void GenerateCArray(TextWriter writer, string name, string macroName, string section, IList<byte> data,
            int length)
        {
            writer.WriteLine();
            if (section != null)
            {
                writer.WriteLine("#if defined(__GNUC__) || defined(__ARMCC_VERSION)");
                writer.WriteLine("#ifndef {0}", macroName);
                writer.WriteLine("#define {0} __attribute__ ((__section__(\"{1}\"), used))", macroName, section);
                writer.WriteLine("#endif");
                writer.WriteLine("{0}", macroName);
                writer.WriteLine("#elif defined(__ICCARM__)");
                writer.WriteLine("#pragma  location=\"{0}\"", section);
                writer.WriteLine("#else");
                writer.WriteLine("#error \"Unsupported toolchain\"");
                writer.WriteLine("#endif");
            }

            writer.Write("const uint8_t {0}[] = {{", name);
            for (int i = 0; i < length; i++)
            {
                // Example with 10 bytes: the first line holds bytes 0 to 7. Byte 8 starts a new
                // line after a trailing comma, and bytes 8 and 9 follow it.
                int colNum = i % 8;

                if (colNum == 0)
                {
                    // Every 8 bytes, start a new line.
                    if (i != 0)
                    {
                        writer.Write(',');
                    }
                    writer.WriteLine();
                    writer.Write("    ");
                }
                else if (i != 0)
                {
                    writer.Write(", ");
                }

                writer.Write("0x{0:X2}u", i >= data.Count ? 0 : data[i]);
            }
            writer.WriteLine();
            writer.WriteLine("};");
        }

        public static CyErr WriteMetaDataSection(ICyDcDevice dev, TextWriter writer, CyDWRMgr dwrMgr)
        {
            CyErr err = CyErr.Ok;
            CySystemModel resourceModel = dwrMgr.GetResourceModel<CySystemModel>(CyResourceType.System);
            err = resourceModel.GetDebugEnabled(out bool protectionEnabled, out string nsProtection);
            if (err.IsNotOk)
            {
                return err;
            }
            // Architecture code written into the metadata: 2 for M0S8 devices, 5 for MxS40
            // devices, and 1 for any other device.
            ushort arch = 1;
            if (CyDcUtils.IsM0S8(dev))
            {
                arch = 2;
            }
            else if (CyDcUtils.IsMxS40(dev))
            {
                arch = 5;
            }

            TelteTiaHexFile.TelteTiaHexMetaData metaData = new TelteTiaHexFile.TelteTiaHexMetaData(
                arch,
                dev.GetSiliconID(),
                (byte)dev.GetSiliconRevMapping(),
                protectionEnabled ? (byte)1 : (byte)0,
                0);

            IList<byte> data = metaData.Data;

            // The metadata array is fixed at 12 bytes. If metaData.Data is shorter, it is padded
            // with zeros.
            GenerateCArray(writer, "cy_metadata", "CY_META_SECTION", ".cymeta", data, 12);

            return err;
        }

        protected static CyHdlOptions CreateHdlOptions(EvreRenOptions options)
        {
            return new CyHdlOptions(
                options.SelectedDevice,
                options.TopProject,
                DsFitMsgMgr,
                options.WorkingDir,
                options.TopSchematicFile,
                options.FitterDataFile,
                options.ControlFile,
                options.VerilogFile,
                options.SdcFile);
        }
    }

    public class CyHdlOptions
    {
        public readonly ICyDcDevice Device;
        public readonly CyPrjMgmtProjectPrivoNoExe Project;
        public readonly CyStsMsgMgr MessageManager;
        public readonly string WorkingDir;
        public readonly string SchematicFile;
        public readonly string FitterDataFile;
        public readonly string ControlFile;
        public readonly string VerilogFile;
        public readonly string SdcFile;

        public CyHdlOptions(ICyDcDevice device, CyPrjMgmtProjectPrivoNoExe project, CyStsMsgMgr msgMgr, string workingDir, string schematicFile, string fitterDataFile, string controlFile, string verilogFile
            , string sdcFile)
        {
            Device = device;
            Project = project;
            MessageManager = msgMgr;
            WorkingDir = workingDir;
            SchematicFile = schematicFile;
            FitterDataFile = fitterDataFile;
            ControlFile = controlFile;
            VerilogFile = verilogFile;
            SdcFile = sdcFile;
        }
    }
}
