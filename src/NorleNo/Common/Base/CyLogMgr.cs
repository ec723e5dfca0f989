/*
 * Times named program actions with one reusable stopwatch per action, and can append the measured
 * times to CSV-style files. Each public action call goes through GrabTimer, which decides from the
 * action's level and its explicit enable flag whether the action is timed, and creates that
 * action's timer on first use. Finished also counts completions per action and passes the count to
 * the optional logging data. That data exists only after ProcessPerformanceLoggingData reads a
 * rule file, and it writes a time only when both the action and its completion count match a rule.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// CyLogMgr functions as a stopwatch that is nestable and pausible.  It runs tandem to other logs.
    /// Log levels:  0-always write, 1-normal stop/start for components of setup,config,config_modified,publish, etc, 2- pauses for sub-actions, 3-extreme/loop
    /// </summary>
    public class CyLogMgr
    {
        /// <summary>
        /// Display labels indexed by the action's integer value; an action never passed to InitMap
        /// keeps a null label here.
        /// </summary>
        string[] m_labelMap;
        /// <summary>
        /// Levels indexed by the action's integer value; an action never passed to InitMap keeps
        /// level 0, so it is timed even at the default ActiveLevel of 0.
        /// </summary>
        int[] m_levelMap;
        /// <summary>
        /// Array size is the largest enum value plus one, so every enum value cast to int is a
        /// valid index and any unused values in between leave empty slots.
        /// </summary>
        int m_actionLength = (int)Enum.GetValues(typeof(CyLogAction)).Cast<CyLogAction>().Max() + 1;
        /// <summary>
        /// Goes up on every call that gets a timer and is never reset, so it is a running total of
        /// timed calls.
        /// </summary>
        int m_activeUseCount;
        int m_activeLevel;
        bool[] m_isActiveMap;
        CyProfTimer[] m_timers;
        /// <summary>
        /// Completions per action, used to pick which occurrence of an action a logging rule
        /// applies to.
        /// </summary>
        Dictionary<CyLogAction, int> m_hitCounts;
        /// <summary>
        /// Stays null until a rule file loads, so Finished skips file logging.
        /// </summary>
        CyPerformanceLoggingData m_loggingData;

        public CyLogMgr()
        {
            // The maps must exist before any action call, because GrabTimer reads them without
            // checking.
            CreateMaps();
            m_isActiveMap = new bool[m_actionLength];
            m_timers = new CyProfTimer[m_actionLength];
            m_hitCounts = new Dictionary<CyLogAction, int>();
            // Adding a zero for every defined enum value lets Finished use ++ without a
            // missing-key check.
            foreach(CyLogAction action in Enum.GetValues(typeof(CyLogAction)))
            {
                m_hitCounts[action] = 0;
            }
        }
        void InitMap(CyLogAction action, string label, int level)
        {
            int i = (int)action;
            m_levelMap[i] = level;
            m_labelMap[i] = label;
        }
        void CreateMaps()
        {
            m_levelMap = new int[m_actionLength];
            m_labelMap = new string[m_actionLength];

            InitMap(CyLogAction.TestLogMgrLvl0, "TestLogMgrLvl0.", 0);
            InitMap(CyLogAction.TestLogMgrLvl3, "TestLogMgrLvl3.", 3);
            InitMap(CyLogAction.TestLogMgrLoop, "TestLogMgrLoop.", 3); 
            InitMap(CyLogAction.CreateProject, "CreateProject.", 3);
            InitMap(CyLogAction.WorkspaceLoad, "WorkspaceLoad.", 3);
            InitMap(CyLogAction.DataSheetGeneration, "Generate project datasheet", 3);
            InitMap(CyLogAction.GenerateApi, "Generate Application", 3);
            InitMap(CyLogAction.Build, "Build", 3);
            InitMap(CyLogAction.Rebuild, "Rebuild", 3);
            InitMap(CyLogAction.Clean, "Clean", 3);
            InitMap(CyLogAction.FullDebug, "FullDebug.", 3);
            InitMap(CyLogAction.DebugProgram, "DebugProgram.", 3);
            InitMap(CyLogAction.DebugPerspChange, "DebugPerspChange.", 3);
            InitMap(CyLogAction.PreviewMove, "PreviewMove.", 3);
            InitMap(CyLogAction.PreviewPaste, "PreviewPaste.", 3);
            InitMap(CyLogAction.CommitMove, "CommitMove.", 3);
            InitMap(CyLogAction.CommitPaste, "CommitPaste.", 3);
            InitMap(CyLogAction.GDECopy, "GDECopy.", 3);
            InitMap(CyLogAction.GDEPaste, "GDEPaste.", 3);
            InitMap(CyLogAction.PasteIntoTarget, "PasteIntoTarget.", 3);
            InitMap(CyLogAction.PushOntoUndo, "PushOntoUndo.", 3);
            InitMap(CyLogAction.DragEnterSymbol, "DragEnterSymbol.", 3);
            InitMap(CyLogAction.SetupDragDropShape, "SetupDragDropShape.", 3);
            InitMap(CyLogAction.CreateInstShape, "CreateInstShape.", 3);
            InitMap(CyLogAction.InsertInst, "InsertInst.", 3);
            InitMap(CyLogAction.DragDropSymbol, "DragDropSymbol.", 3);
            InitMap(CyLogAction.DoBindInst, "DoBindInst.", 3);
            InitMap(CyLogAction.CreateMaster, "CreateMaster.", 3);
            InitMap(CyLogAction.Undo, "Undo.", 3);
            InitMap(CyLogAction.UndoStopSession, "UndoStopSession.", 3);
            InitMap(CyLogAction.ConnMakeUpToDate, "ConnMakeUpToDate.", 3);
            InitMap(CyLogAction.ConnProcessScrum, "ConnProcessScrum.", 3);
            InitMap(CyLogAction.GetMergeCandidates, "GetMergeCandidates.", 3);
            InitMap(CyLogAction.StoppingSession, "StoppingSession.", 3);
            InitMap(CyLogAction.MakeAllUpToDate, "MakeAllUpToDate.", 3);
            InitMap(CyLogAction.WireCleanup, "WireCleanup.", 3);
            InitMap(CyLogAction.MergeWires, "MergeWires.", 3);
            InitMap(CyLogAction.ElabSchMgr, "ElabSchMgr.", 3);
            InitMap(CyLogAction.BGElab, "BGElab.", 3);
            InitMap(CyLogAction.AppLaunch, "AppLaunch.", 3);
            InitMap(CyLogAction.DependencyCrawl, "DependencyCrawl.", 3);
            InitMap(CyLogAction.DeviceSelectorOpen, "DeviceSelectorOpen.", 3);
        }
        #region activationMsgs
        public void EnableAction(CyLogAction action)
        {
            m_isActiveMap[(int)action] = true;
        }

        public void DisableAction(CyLogAction action)
        {
            m_isActiveMap[(int)action] = false;
        }

        /// <summary>
        /// Threshold for timing: an action is timed when its mapped level is at or below this
        /// value. Setting it to 3 turns on every action mapped above, while 0 leaves only level-0
        /// and unmapped actions.
        /// </summary>
        public int ActiveLevel
        {
            get { return m_activeLevel; }
            set { m_activeLevel = value; }
        }

        public int ActiveUseCount
        {
            get { return m_activeUseCount; }
        }
        #endregion

        #region action
        public void Starting(CyLogAction action)
        {
            CyProfTimer t = GrabTimer(action);
            if (t == null) return;
            t.Start();
        }
        public void Finished(CyLogAction action)
        {
            this.Finished(action, true);
        }
        /// <summary>
        /// The count goes up before logging, so the third completion of an action is logged as hit
        /// count 3 and can match a rule row whose count is 3.
        /// </summary>
        public void Finished(CyLogAction action, bool isPrintTimeSpan)
        {
            CyProfTimer t = GrabTimer(action);
            if (t == null) return;
            t.Stop(isPrintTimeSpan);
            m_hitCounts[action]++;

            if (m_loggingData != null)
            {
                // The timer's total is passed as a trimmed string, and that exact text becomes the
                // new column written to the output file.
                m_loggingData.Log(action, m_hitCounts[action], t.TotalTimeString(string.Empty).Trim());
            }
        }

        public void Latching(CyLogAction action, string tag)
        {
            CyProfTimer t = GrabTimer(action);
            if (t == null) return;
            t.Latch(tag);
        }
        public void Reset(CyLogAction action)
        {
            CyProfTimer t = GrabTimer(action);
            if (t == null) return;
            t.Reset();
        }
        public void Suspend(CyLogAction action)
        {
            CyProfTimer t = GrabTimer(action);
            if (t == null) return;
            t.Suspend(null);
        }
        public void Resume(CyLogAction action)
        {
            CyProfTimer t = GrabTimer(action);
            if (t == null) return;
            t.Resume();
        }
        /// <summary>
        /// These static forms do nothing when no manager exists, so callers do not need their own
        /// null checks.
        /// </summary>
        public static void Starting(CyLogMgr lm, CyLogAction action)
        {
            if (lm != null) lm.Starting(action);
        }
        public static void Finished(CyLogMgr lm, CyLogAction action)
        {
            if (lm != null) lm.Finished(action);
        }
        public static void Latching(CyLogMgr lm, CyLogAction action, string tag)
        {
            if (lm != null) lm.Latching(action, tag);
        }
        #endregion
        /// <summary>
        /// Either condition is enough to time an action. DisableAction therefore only clears the
        /// explicit flag and cannot stop an action whose level is within ActiveLevel.
        /// </summary>
        CyProfTimer GrabTimer(CyLogAction actionAsEnum)
        {
            int action = (int)actionAsEnum;
            int level = m_levelMap[action];
            bool isAdd = false;
            if (level <= m_activeLevel) isAdd = true;
            if (m_isActiveMap[action]) isAdd = true;
            if (!isAdd) return null;
            m_activeUseCount++;
            CyProfTimer t = m_timers[action];
            // Timers are created lazily and kept, so Starting, Latching, Suspend, Resume, Reset
            // and Finished on one action all work on the same timer.
            if (t == null) { 
                t = new CyProfTimer(m_labelMap[action]);
                m_timers[action] = t;
            }
            return t;
        }

        #region Diagnostics
        public void RunLoop(int n)
        {
            // The loop action is mapped at level 3, so it is enabled directly to make sure it is
            // timed at any ActiveLevel.
            EnableAction(CyLogAction.TestLogMgrLoop);
            this.Starting(CyLogAction.TestLogMgrLoop);
            for (int i = 0; i < n; i++)
            {
                this.Latching(CyLogAction.TestLogMgrLoop, "latching");
            }
            this.Finished(CyLogAction.TestLogMgrLoop);
        }
        #endregion

        /// <summary>
        /// Requests that performance data be logged according to the input data.  A path to the location that map between where the data
        /// should be outputted and the various profile actions should be provided. The file is a key-value map where the key is
        /// the output file path and the value is the log action that that result should be written in to. At the moment, the data is
        /// saved as a list of all possible values, sorted by when they are recorded. It is not possible to request a human-readable
        /// description due to the possible overhead in retrieving that description (e.g. invoking things like Run Custom Tool).
        /// </summary>
        public void ProcessPerformanceLoggingData(string ionputDataFile)
        {
            // A call replaces any earlier rules; if the file cannot be parsed, Create returns null
            // and file logging turns off.
            m_loggingData = CyPerformanceLoggingData.Create(ionputDataFile);
        }

        /// <summary>
        /// Simple class for writing performance data to a log file.
        /// </summary>
        private class CyPerformanceLoggingData
        {
            /// <summary>
            /// One entry per rule line: output file, action, the completion count to match, and the
            /// row label to write under.
            /// </summary>
            readonly List<Tuple<string /*OutputFile*/, CyLogAction /*Action*/, int /*HitCount*/, string /*LogLabel*/>> m_loggingActions;

            /// <summary>
            /// Create an instance of the class
            /// </summary>
            internal static CyPerformanceLoggingData Create(string inputDataFile)
            {
                try
                {
                    var data = System.IO.File.ReadAllLines(inputDataFile);
                    var actions = new List<Tuple<string, CyLogAction, int, string>>();
                    for (int i = 0; i < data.Length; i++)
                    {
                        // Empty fields are dropped, so doubled commas do not shift the field
                        // positions.
                        var pair = data[i].Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                        // This skips blank lines. A non-blank line with fewer than four fields
                        // makes the indexing below throw, which lands in the catch and rejects the
                        // whole file.
                        if (pair.Length > 0)
                        {
                            string outputFile = pair[0].Trim();
                            string action = pair[1].Trim();
                            string hitCount = pair[2].Trim();
                            string label = pair[3].Trim();
                            // Enum.Parse is case-sensitive here. A line like "out.csv, Build, 2,
                            // BuildTime" makes the second Build completion write under BuildTime
                            // in out.csv.
                            var actionEnum = (CyLogAction)Enum.Parse(typeof(CyLogAction), action);
                            var hitCountVal = int.Parse(hitCount);
                            actions.Add(Tuple.Create(outputFile, actionEnum, hitCountVal, label));
                        }
                    }

                    return new CyPerformanceLoggingData(actions);
                }
                catch (Exception)
                {
                    // The whole rule set is dropped, not just the bad line.
                    NorleNo.Common.Base.CyApp.CurrentMsgMgr.WriteLine("Invalid performance logging data provided.");
                    return null;
                }
            }

            /// <summary>
            /// constructor
            /// </summary>
            private CyPerformanceLoggingData(List<Tuple<string, CyLogAction, int, string>> actions)
            {
                m_loggingActions = actions;
            }

            /// <summary>
            /// Record the profile result if applicable
            /// </summary>
            internal void Log(CyLogAction action, int hitCount, string time)
            {
                // Each matching rule is handled, so one completion can be written to several files
                // or labels.
                foreach (var actionItem in m_loggingActions)
                {
                    string outFile = actionItem.Item1;
                    CyLogAction cyAction = actionItem.Item2;
                    int count = actionItem.Item3;
                    string label = actionItem.Item4;

                    if (cyAction == action && count == hitCount)
                    {
                        try
                        {
                            string[] results;
                            if (System.IO.File.Exists(outFile))
                            {
                                results = System.IO.File.ReadAllLines(outFile);
                                bool isProcessed = false;
                                for (int i = 0; i < results.Length; i++)
                                {
                                    // Splitting without removing empty entries keeps every column,
                                    // so joining the row again rebuilds it unchanged apart from
                                    // the added time.
                                    var resultRow = results[i].Split(new string[] { "," }, StringSplitOptions.None);
                                    // Only the first field is compared, so the label works as the
                                    // row key.
                                    if (resultRow[0] == label)
                                    {
                                        // This line exists, append the result
                                        var appendedRow = new List<string>(resultRow);
                                        // With an existing row "BuildTime,A", a new time B gives
                                        // "BuildTime,A,B". Each occurrence adds one column to the
                                        // right.
                                        appendedRow.Add(time);
                                        results[i] = string.Join(",", appendedRow);
                                        isProcessed = true;
                                        // Only the first row with this label is extended.
                                        break;
                                    }
                                }

                                if (!isProcessed)
                                {
                                    // When no row has this label, a new row is added at the end of
                                    // the file.
                                    results = new List<string>(results) { string.Join(",", label, time) }.ToArray();
                                }
                            }
                            else
                            {
                                results = new string[] { string.Join(",", label, time) };
                            }

                            // The whole file is rewritten on every logged time.
                            System.IO.File.WriteAllLines(outFile, results);
                        }
                        catch (Exception)
                        {
                            // A failure affects only this rule; the loop goes on to the other
                            // matching rules.
                            NorleNo.Common.Base.CyApp.CurrentMsgMgr.WriteLine("Failed to log performance data for {0}.", label);
                        }
                    }
                }
            }
        }
    }
}
