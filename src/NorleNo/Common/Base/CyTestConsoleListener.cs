/*
 * Writes a plain-text console log of a test run as the harness calls this listener in nesting
 * order: SuiteStarted, then for each fixture FixtureStarted, TestStarted and TestFinished per
 * test, FixtureFinished, and finally SuiteFinished. There is one stopwatch per level. Each Started
 * call resets its stopwatch and the matching Finished call reads it, so calls at the same level
 * must pair up and not overlap. Memory and garbage-collection counts sampled at start are passed
 * to CyBasic.MemoryStatsReport at finish. Each finished test's time is kept in a list and appended
 * to a CSV file when the suite ends, and failures are reported with file and line.
 */
using System;
using System.Diagnostics;

namespace NorleNo.Common.Base {
    /// <summary><para>
    /// Basic text output for test harness when being driven by a process that
    /// just watches stdout text and exit codes.
    /// </para></summary>
    public class CyTestConsoleListener : ICyTestListener {
        /// <summary>
        /// Set once by the constructor. When true, a non-passing test reaching Report breaks into
        /// an attached debugger, or calls Trace.Fail if none is attached; TestFinished also returns
        /// it for FAIL_CHECK.
        /// </summary>
        private readonly bool m_brkOnFailure;
        /// <summary>
        /// Baseline taken by CyBasic.MemoryStats at SuiteStarted, with the collection count it
        /// returns through its out parameter kept beside it; both are read back in SuiteFinished.
        /// </summary>
        private long m_memoryAtSuiteStart;
        /// <summary>
        /// Only sampled when the fixture's GatherMemoryUsage is true, and FixtureFinished checks
        /// the same flag before reporting it.
        /// </summary>
        private long m_memoryAtFixtureStart;
        private int m_numOfGCsAtSuiteStart;
        private int m_numOfGCsAtFixtureStart;

        /// <summary><para>
        /// No-arg constructor simply echoes all logging info including
        /// test traces that users insert via CyCorlibraryTestV2.Trace
        /// </para></summary>
        public CyTestConsoleListener() : this(false) {
        }

        /// <summary><para>
        /// One-arg constructor will echo all logging into, but if a unit test fails due to
        /// a failure check, the CyTestConsoleListener will break into the debugger if one
        /// is attached.
        /// </para></summary>
        /// <param name="brkOnFailure">if true, then break into debugger on a unit test failure</param>
        public CyTestConsoleListener(bool brkOnFailure) {
            m_brkOnFailure = brkOnFailure;
        }
        
        public void SuiteStarted(ICySuiteInfo info) {
            WriteLine("===========================================================================");
            WriteLine(string.Format("= Started Suite: {0} at {1}", info.SuiteName, System.DateTime.Now));
            WriteLine();
            // Memory is sampled before the stopwatch starts, so the sampling is not counted in the
            // suite's time.
            m_memoryAtSuiteStart = CyBasic.MemoryStats(out m_numOfGCsAtSuiteStart);
            m_suiteTime.Reset();
            m_suiteTime.Start();
        }

        public void SuiteFinished(ICySuiteInfo info) {
            // Stopping first keeps the memory report and the console writes out of the reported
            // suite time.
            m_suiteTime.Stop();
            TimeSpan sta = m_suiteTime.Elapsed;
            ReportSuiteMemoryStats(info.SuiteName, m_memoryAtSuiteStart, m_numOfGCsAtSuiteStart);
            WriteLine();
            // The n0 format rounds to whole milliseconds with group separators, e.g. 12345.6 ms
            // prints as 12,346 under a culture that groups with commas.
            WriteLine(string.Format("= Finished Suite: {0} ({1} pass, {2} fail) at {3} in {4} ms", info.SuiteName, info.TestsPassed, info.TestsFailed, System.DateTime.Now, sta.TotalMilliseconds.ToString("n0")));
            WriteLine("===========================================================================");

            // The CSV is written only when this environment variable is set. m_testTimes is not
            // emptied here; ClearTestTimes does that.
            string envOutputFile = System.Environment.GetEnvironmentVariable("CYHARNESS_TIME_LOG");
            if (envOutputFile != null) {
                DumpTestTimeCsv(envOutputFile);
            }
        }

        public void FixtureStarted(ICyFixtureInfo info) {
            WriteLine("    ======================================");
            WriteLine(string.Format("    = Started Fixture: {0}.{1} at {2}", info.SuiteName, info.FixtureName, System.DateTime.Now));
            WriteLine();
            // Only sampled when asked for, because CyBasic.MemoryStats is called only under this
            // flag.
            if (info.GatherMemoryUsage) {
                m_memoryAtFixtureStart = CyBasic.MemoryStats(out m_numOfGCsAtFixtureStart);
            }
            m_fixtureTime.Reset();
            m_fixtureTime.Start();
        }

        public void FixtureFinished(ICyFixtureInfo info) {
            m_fixtureTime.Stop();
            TimeSpan fta = m_fixtureTime.Elapsed;
            if (info.GatherMemoryUsage) {
                ReportFixtureMemoryStats(info.SuiteName, info.FixtureName, m_memoryAtFixtureStart, m_numOfGCsAtFixtureStart);
            }
            WriteLine();
            // There are places in the unit tests where it is looking for this output
            WriteLine(string.Format("    = Finished Fixture: {0}.{1} at {2} in {3} ms", info.SuiteName, info.FixtureName, System.DateTime.Now, fta.TotalMilliseconds.ToString("n0")));
            WriteLine("    ======================================");
        }
        public void TestStarted(ICyTestInfo info) {
            // Only the short time of day is printed, while the suite and fixture banners print the
            // full date and time.
            WriteLine(string.Format("    START : {0}.{1}.{2} at {3}", info.SuiteName, info.FixtureName, info.TestName, System.DateTime.Now.ToShortTimeString()));
            m_testTime.Reset();
            m_testTime.Start();
        }

        /// <summary>
        /// The return value starts true and ends true only when the test did not pass and
        /// m_brkOnFailure is set. A PASS clears it in the switch, and the else branch clears it in
        /// every other case. DebuggerHidden keeps the debugger from stepping into this method.
        /// </summary>
        [DebuggerHidden]
        public bool Report(ICyTestInfo info) {
            bool obReportMicroTime = true;
            bool bNewLine = false;
            // Passing tests print nothing here. A failing test starts a line with
            // Suite.Fixture.Test, and the case below completes it with its reason.
            if (info.Status != CyTestStatus.PASS) {
                Write("{0}.{1}.{2}", info.SuiteName, info.FixtureName, info.TestName);
            }
            switch (info.Status) {
                case CyTestStatus.PASS:
                    obReportMicroTime = false;
                    break;
                case CyTestStatus.FAIL_CHECK:
                    obReportMicroTime = true;
                    if (string.IsNullOrEmpty(info.FailureMessage)) {
                        WriteLine(" failed check");
                    } else {
                        // Tests can check the string put here in the output
                        WriteLine(" failed check: " + info.FailureMessage);

                    }
                    // Printed on its own lines after the message, before the file and line block.
                    WriteLine(info.FailureStackTrace);
                    bNewLine = true;
                    break;
                case CyTestStatus.FAIL_EXCEPTION:
                    WriteLine(" failed with exception");
                    // Walks the exception and all its inner exceptions.
                    DumpException(info);
                    bNewLine = true;
                    break;
                case CyTestStatus.FAIL_TIMEOUT:
                    WriteLine(" failed with timeout");
                    WriteLine(string.Format("        TIMEOUT (sec) : {0}", info.Timeout));
                    WriteLine(info.FailureStackTrace);
                    bNewLine = true;
                    break;
                case CyTestStatus.FAIL_NO_EXCEPTION:
                    WriteLine(" failed, expected an exception");
                    bNewLine = true;
                    break;
                case CyTestStatus.FAIL_NO_TIMEOUT:
                    WriteLine(" failed, expected to timeout");
                    bNewLine = true;
                    break;
                case CyTestStatus.FAIL_WRONG_EXCEPTION:
                    WriteLine(" failed, threw wrong exception");
                    bNewLine = true;
                    break;
                default:
                    // An unknown status is reported through Trace.Assert. bNewLine stays false, so
                    // no file and line are printed for it.
                    Trace.Assert(false, string.Format("Test in unexpected state: {0}", info.Status));
                    break;
            }
            // Every failure case except the default one sets bNewLine, so each reported failure
            // ends with its source file and line.
            if (bNewLine) {
                WriteLine("        at file={0}", info.FailureFileName);
                WriteLine("           line={0}", info.FailureLineNumber);
            }
            if (m_brkOnFailure && info.Status != CyTestStatus.PASS) {
                // With a debugger attached, execution stops there. Otherwise Trace.Fail raises the
                // failure through the trace listeners, with the details built below.
                bool brkInDebugger = System.Diagnostics.Debugger.IsAttached;
                if (brkInDebugger) {
                    System.Diagnostics.Debugger.Break();
                } else {
                    // The Message row is left out when FailureMessage is null or empty; the rows
                    // are joined with carriage return plus line feed.
                    string descripttext = "Suite    = " + info.SuiteName + "\r\n" +
                        "Fixture  = " + info.FixtureName + "\r\n" +
                        "Test     = " + info.TestName + "\r\n" +
                        (!string.IsNullOrEmpty(info.FailureMessage) ? "Message   = " + info.FailureMessage + "\r\n" : String.Empty) +
                        "\r\nat " + info.FailureFileName + ":" + info.FailureLineNumber + "\r\n" +
                        "Additional details available in console window and/or via the debugger.";
                    Trace.Fail(string.Format("Unit test failed: {0}.{1}.{2}", info.SuiteName, info.FixtureName, info.TestName), descripttext);
                }
            } else {
                obReportMicroTime = false;
            }
            return obReportMicroTime;
        }
        /// <summary>
        /// Records the test time, then prints FINISH without a line end. A PASS appends its time
        /// and then goes through Report, which prints nothing more and returns false. Other
        /// failures continue on the same line with Report's name and reason, and Report's result is
        /// returned.
        /// </summary>
        public bool TestFinished(ICyTestInfo info) {
            m_testTime.Stop();
            TimeSpan elapsedTime = m_testTime.Elapsed;
            // The key joins suite, fixture and test with commas, so DumpTestTimeCsv writes it as
            // three CSV columns ahead of the time.
            m_testTimes.Add(new System.Collections.Generic.KeyValuePair<string, System.TimeSpan>(
                string.Format("{0},{1},{2}", info.SuiteName, info.FixtureName, info.TestName),
                elapsedTime));
                
            DoWrite(string.Format("    FINISH: {0}.{1}.{2}", info.SuiteName, info.FixtureName, info.TestName));
            if (info.Status == CyTestStatus.PASS) {
                WriteLine(" pass {0} ms", elapsedTime.TotalMilliseconds.ToString("n0"));
            }
            // FAIL_CHECK returns here without calling Report. No stack trace, debugger break or
            // Trace.Fail happens on this path, and the caller gets m_brkOnFailure instead.
            if (info.Status == CyTestStatus.FAIL_CHECK) {
                WriteLine(" failed check");
                WriteLine("        at file={0}", info.FailureFileName);
                WriteLine("           line={0}", info.FailureLineNumber);
                return m_brkOnFailure;
            }
            return Report(info);
        }

        public void Write(string fmt, params object[] args) {
            DoWrite(string.Format(fmt, args));
        }

        /// <summary>
        /// Appends one row per recorded test, e.g. "S,F,T,12.5" for a 12.5 ms test, because the
        /// StreamWriter is opened with append set to true. Any exception from opening or writing is
        /// returned as a CyErr and not thrown.
        /// </summary>
        public CyErr DumpTestTimeCsv(string fileName)
        {
            CyErr err = CyErr.Ok;
            try {
                using (System.IO.StreamWriter w = new System.IO.StreamWriter(fileName, true)) {
                    foreach (var kv in m_testTimes) {
                        w.Write(kv.Key);
                        w.Write(",");
                        w.WriteLine(kv.Value.TotalMilliseconds);
                    }
                }
            }
            catch (System.Exception x) {
                err = new CyErr(x);
            }
            return err;
        }

        /// <summary>
        /// Empties the recorded times, so a later CSV dump holds only tests finished after this
        /// call.
        /// </summary>
        public CyErr ClearTestTimes()
        {
            m_testTimes.Clear();
            return CyErr.Ok;
        }

        static private long ReportSuiteMemoryStats(string suiteName, long memoryAtStart, int numOfGCsAtStart) {
            return CyBasic.MemoryStatsReport("Suite", suiteName, memoryAtStart, numOfGCsAtStart);
        }
        private long ReportFixtureMemoryStats(string suiteName, string fixtureName, long memoryAtStart, int numOfGCsAtStart) {
            return CyBasic.MemoryStatsReport("Fixture", string.Format("{0}.{1}", suiteName, fixtureName), memoryAtStart, numOfGCsAtStart);
        }
        /// <summary>
        /// Prints the type, message and stack trace for the outermost exception first, then each
        /// inner one in turn. A null Exception prints nothing.
        /// </summary>
        private void DumpException(ICyTestInfo info) {
            Exception ex = info.Exception;
            while (ex != null) {
                WriteLine(string.Format("        EXCEPTION TYPE: {0}", ex.GetType()));
                WriteLine(string.Format("        EXCEPTION MSG : {0}", ex.Message));
                WriteLine("        EXCEPTION TRC :");
                WriteLine(ex.StackTrace);
                ex = ex.InnerException;
            }
        }
        /// <summary>
        /// Every line of this listener's output goes through here to standard output, where a
        /// watching process can read it.
        /// </summary>
        static private void DoWrite(string msg) {
            System.Console.Write(msg);
        }
        private void WriteLine() {
            DoWrite(System.Environment.NewLine);
        }
        static private void WriteLine(string msg) {
            DoWrite(msg);
            DoWrite(System.Environment.NewLine);
        }
        static private void WriteLine(string fmt, params object[] args) {
            DoWrite(string.Format(fmt, args));
            DoWrite(System.Environment.NewLine);
        }

        /// <summary>
        /// One stopwatch per nesting level, each reset by its Started method, so a level's time
        /// covers only its latest run.
        /// </summary>
        private readonly System.Diagnostics.Stopwatch m_testTime = new System.Diagnostics.Stopwatch();
        private readonly System.Diagnostics.Stopwatch m_fixtureTime = new System.Diagnostics.Stopwatch();
        private readonly System.Diagnostics.Stopwatch m_suiteTime = new System.Diagnostics.Stopwatch();
        /// <summary>
        /// A list, not a dictionary, so a test that runs twice gets two CSV rows, in finishing
        /// order.
        /// </summary>
        private System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, System.TimeSpan>> m_testTimes = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, System.TimeSpan>>();
    }
}
