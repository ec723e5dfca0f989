using System;
using System.Collections.Generic;

namespace NorleNo.Common.Base {
    /// <summary><para>
    /// The encapsulation of the results of a test, such as a pass (or fail) of
    /// a failure to timeout.
    /// </para><para>
    /// The messages in the test log are very static and allow test scripts to
    /// scan the output and assertain if a given test succeeded or failed.
    /// As such, don't mess with the test log statements (unless you remember
    /// to update the scripts that scan the output!), otherwise, put any debug
    /// information on the Trace output (which can be heavily used for test
    /// debugging).
    /// </para></summary>
    /// <seealso cref="ICyTestListener"/>
    public class CyTestResults {
        private CyTestStatus m_status;
        private Exception m_exception;
        private int m_timeout;

        public CyTestResults(CyTestStatus sts, Exception e, int timeout) {
            m_status = sts;
            m_exception = e;
            m_timeout = timeout;
        }

        public CyTestStatus Status {
            get {
                return m_status;
            }
        }

        public Exception Exception {
            get {
                return m_exception;
            }
        }
        public int Timeout {
            get {
                return m_timeout;
            }
        }
    }

    /// <summary><para>
    /// A console listener that says nothing to console but keeps track of the
    /// tests that succeeded or failed.  A bit more useful when an actual unit
    /// test is debugging the machinery of the unit tests themselves.
    /// </para></summary>
    public class CyQuietListener : ICyTestListener {
        /// <summary>
        /// Breaks only when a debugger is attached; unlike the console listener there is no
        /// Trace.Fail fallback.
        /// </summary>
        private bool m_brkOnTestFail;
        private bool m_suiteStarted;
        private bool m_suiteFinished;
        /// <summary>
        /// Lists keep duplicates and call order, so a fixture or test seen twice appears twice.
        /// </summary>
        private List<string> m_fixturesStarted = new List<string>();
        private List<string> m_fixturesFinished = new List<string>();
        private List<string> m_testsStarted = new List<string>();
        /// <summary>
        /// Keyed by test name alone, so two tests with the same name in different fixtures collide
        /// in this map.
        /// </summary>
        private CyDictionary<string, CyTestResults> m_testsFinished = new CyDictionary<string, CyTestResults>();

        /// <summary><para>
        /// No-arg constructor simply squelches all logging info, even test
        /// traces.
        /// </para></summary>
        public CyQuietListener() : this(false) {
        }
        
        /// <summary><para>
        /// One-arg constructor will squelch all logging info, with option to break upon failures.
        /// </para></summary>
        /// <param name="brkOnTestFail">if true, then break into debugger upon a unit test failure</param>
        public CyQuietListener(bool brkOnTestFail) {
            m_brkOnTestFail = brkOnTestFail;
        }

        public void SuiteStarted(ICySuiteInfo info) {
            m_suiteStarted = true;
        }
        public void SuiteFinished(ICySuiteInfo info) {
            m_suiteFinished = true;
        }
        public void FixtureStarted(ICyFixtureInfo info) {
            m_fixturesStarted.Add(info.FixtureName);
        }
        public void FixtureFinished(ICyFixtureInfo info) {
            m_fixturesFinished.Add(info.FixtureName);
        }
        public void TestStarted(ICyTestInfo info) {
            m_testsStarted.Add(info.TestName);
        }

        public bool TestFinished(ICyTestInfo info) {
            m_testsFinished.Add(info.TestName, new CyTestResults(info.Status, info.Exception, info.Timeout));
            if (info.Status != CyTestStatus.PASS) {
                if (System.Diagnostics.Debugger.IsAttached && m_brkOnTestFail) {
                    System.Diagnostics.Debugger.Break();
                }
            }
            // Always false, so this listener never asks the harness to report micro timing.
            return false;
        }
        public bool Report(ICyTestInfo info) {
            // Always true, unlike the console listener, which returns true only when breaking on
            // failure.
            return true;
        }
        public void Write(string fmt, params object[] args) {
        }

        public bool DidSuiteStart {
            get { 
                return m_suiteStarted;
            }
        }
        public bool DidSuiteFinish {
            get { 
                return m_suiteFinished;
            }
        }
        public List<string> FixturesStarted {
            get {
                return m_fixturesStarted;
            }
        }
        public List<string> FixturesFinished {
            get {
                return m_fixturesFinished;
            }
        }
        public List<string> TestsStarted {
            get {
                return m_testsStarted;
            }
        }
        public CyDictionary<string, CyTestResults> TestsFinished {
            get {
                return m_testsFinished;
            }
        }
    }
}
