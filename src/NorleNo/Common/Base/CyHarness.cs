using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using cyautomation;
using CyCompDevUtils;
/** @file CyHarness.cs */
namespace NorleNo.Common.Base
{
	public interface ICyTestInfo
	{
		String TestName { get; }
		CyTestStatus Status { get; }
		Int32 FailureLineNumber { get; }
		String FailureFileName { get; }
		String FailureStackTrace { get; }
		String FailureMessage { get; }
		System.Exception Exception { get; }
		Int32 Timeout { get; }
		CyUnitTestUtils Utils { get; }
	}

  /// <summary>
	/// Information about what tests are being run in a fixture.
	/// </summary>
	public interface ICyFixtureInfo
	{
    String FixtureName { get; }
  }

  /// <summary>
	/// Information about what tests are being run in a suite.
	/// </summary>
	public interface ICySuiteInfo
	{
    String SuiteName { get; }
    Int32 TestsPassed { get; }
    Int32 TestsFailed { get; }
    Int32 TestsRan { get; }
  }

	/// <summary>
	/// Given sets of fixtures (classes containing unit tests), and
	/// assemblies  (containers of classes containing fixtures), this
	/// class will find those tests and run them.
	/// </summary>
	public class CyHarness: ICyTestInfo, ICyFixtureInfo, ICySuiteInfo, ICyTestHarness
	{
		/// <summary>
		/// Flag on which to look in the command line.
		/// </summary>
		const String RUN_FLAG = "-Run";
    /// <summary>
    /// Flag on which to look in the command line.
    /// </summary>
    const String TEST_LIST_FLAG = "-Test";
		/// <summary>
		/// Flag on which to look in the command line.
		/// </summary>
		const String GATHER_MEMORY_USAGE = "-Memory";
		/// <summary>
		/// Flag on which to look in the command line.
		/// </summary>
		public const String REPETITIONS_FLAG = "-Reps";
    /// <summary>
    /// special dependency for test methods.  Specifies a single test
    /// method that we run first before all others.  Only one of
    /// these can be specified.
    /// </summary>
    public const String INITIALLY_DEPENDENCY = "__initially__";
		/// <summary>
		/// special dependency for test methods.  Specifies a single test
		/// method that we run last after all others.  Only one of
		/// these can be specified.
		/// </summary>
		public const String FINALLY_DEPENDENCY = "__finally__";
    /// <summary>
    /// Default timeout (in seconds) allowed for a single test.
    /// </summary>
    public const Int32 TIMEOUT_SEC = 600;

    private ICyTestListener m_listener;      // who is notified about what is going on
		private Boolean m_brkOnChkFail;
		private String m_suiteName;			  // if this is a suite of fixtures running, this is the name of the suite
		private Int32 m_suiteNumTests;  	// number of tests ran
		private Int32 m_suitePass; 			  // number of tests that passed
		private Int32 m_suiteFail; 			  // number of tests that failed
		private String m_fixtureName;     // the current fixture (which contains current test)
		private String m_testName; 				// the current test's name
		private CyTestStatus m_testStatus;    // test pass or fail
		private Boolean m_testDidFailChk;     // failed, soft
		private Boolean m_testDidTimeout;     // failed, hard
		private String m_testFailMsg; 		    // failure reason
		private Int32  m_testFailLineNum;     // failure point
		private String m_testFailFileName;    // failure point
		private Exception m_testFailException;// exception that killed the fixture
		private Int32 m_testTimeout;          // maximum time allowed before we throw a failure exception
    private String m_testFailStackTrace;
    private Boolean m_testExpectChkFail;
    private Type m_testExpectException;
    private Boolean m_testExpectTimeout;
    private List<String> m_filteredTestList;

    /// <summary>
    /// Is this type a initially dependency.
    /// </summary>
    /// <param name="deps"></param>
    /// <returns></returns>
    public static Boolean IsInitiallyDependency( String[] deps )
    {
      // This matches only when the sole dependency is the marker, compared case-sensitively. Extra
      // dependencies make it an ordinary test.
      return( deps != null && deps.Length == 1 && deps[0].Equals( INITIALLY_DEPENDENCY ) );
    }
		/// <summary>
		/// Is this type a finally dependency.
		/// </summary>
		/// <param name="deps"></param>
		/// <returns></returns>
		public static Boolean IsFinallyDependency(String[] deps)
		{
			return (deps != null && deps.Length == 1 && deps[0].Equals(FINALLY_DEPENDENCY));
		}

    /// <summary>
    /// Maximum number of waits.
    /// </summary>
    public static Int32 WaitForMaxCount
    {
      get { return (30); }
    }
    /// <summary>
    /// Length of a single wait.
    /// </summary>
    public static Int32 WaitForQuantum
    {
      get { return (100); }
    }

    /// <summary>
    /// Run the suite of tests (which are in an Assembly) using the given command line
    /// arguments.  Pass the suite Assembly and the command line arguments passed into
    /// the app to this method.
    /// </summary>
    /// <param name="suite">Assembly parameter that you pass from your main.  This will
    /// typically be 'typeof(my_class).Assembly'.  The class is then where your test suite
    /// lives.</param>
    /// <param name="suiteName">An informative name that will appear in the log file.  Something
    /// like: "Research Module Unit Tests Log"</param>
    /// <param name="args">Pass in the command line args that came into your global Main.</param>
    /// <returns>True if all tests pass, false if any test fail.</returns>
    public static Boolean RunSuite(Assembly suite, String suiteName, String[] args)
    {
      return (RunSuite(suite, suiteName, args, new CyTestConsoleListener(), false));
    }

		/// <summary>
		/// Run the suite of tests (which are in an Assembly) using the given command line
		/// arguments.  Pass the suite Assembly and the command line arguments passed into
		/// the app to this method.
		/// </summary>
		/// <param name="suite">Assembly parameter that you pass from your main.  This will
		/// typically be 'typeof(my_class).Assembly'.  The class is then where your test suite
		/// lives.</param>
		/// <param name="suiteName">An informative name that will appear in the log file.  Something
		/// like: "Research Module Unit Tests Log"</param>
		/// <param name="args">Pass in the command line args that came into your global Main.</param>
		/// <param name="listener">Who will be notified when a test starts, ends, fails, etc.
		/// Different listeners do different things.</param>
		/// <returns>True if all tests pass, false if any test fail.</returns>
		public static Boolean RunSuite(Assembly suite, String suiteName, String[] args, ICyTestListener listener)
		{
			return (RunSuite(suite, suiteName, args, listener, false));
		}

		/// <summary>
		/// Run the suite of tests (which are in an Assembly) using the given command line
		/// arguments.  Pass the suite Assembly and the command line arguments passed into
		/// the app to this method.
		/// </summary>
		/// <param name="suite">Assembly parameter that you pass from your main.  This will
		/// typically be 'typeof(my_class).Assembly'.  The class is then where your test suite
		/// lives.</param>
		/// <param name="suiteName">An informative name that will appear in the log file.  Something
		/// like: "Research Module Unit Tests Log"</param>
		/// <param name="args">Pass in the command line args that came into your global Main.</param>
		/// <param name="listener">Who will be notified when a test starts, ends, fails, etc.
		/// Different listeners do different things.</param>
		/// <param name="brkOnFail">When a test fails, should we break?</param>
		/// <returns>True if all tests pass, false if any test fail.</returns>
		public static Boolean RunSuite(Assembly suite, String suiteName, String[] args, ICyTestListener listener, Boolean brkOnFail)
		{
			CyHarness bedHost = new CyHarness(listener, brkOnFail);

			if (bedHost.ParseCmdLineArgs(listener, args) == false)
				return(false);

			// The work list is rebuilt for each repetition. With zero or negative repetitions
			// nothing runs and the result is true.
			Boolean allPassed = true;
			for (Int32 a = 0; a < bedHost.Repetitions; a++)
			{
				CyHarnessWorkList<Type, Int32> todo = bedHost.GetSuiteWorkList(suite);
				if (todo.Length > 0)
				{
					// Written only when at least one fixture matched.
					listener.Write("Found the following arguments: \"" + String.Join(" ", args) + "\"" + Environment.NewLine);
					bedHost.RunSuiteInternal(todo, suiteName);
					allPassed &= (bedHost.m_suiteFail == 0);
				}
			}
			return (allPassed);
		}

    /// <summary>
    /// Run all tests in a given fixture (which is a class)
    /// </summary>
    /// <param name="fixture">The fixture to run.  This must be the end tests fixture.
    /// For example: typeof( my_test_fixture ).</param>
    /// <param name="args">Pass in the command line args that came into your global Main.</param>
    /// <returns>True if all tests passed, false if any failed.</returns>
    public static Boolean RunFixture(Type fixture, String[] args)
    {
      return(RunFixture(fixture, args, new CyTestConsoleListener(), false));
    }

		/// <summary>
		/// Run all tests in a given fixture (which is a class)
		/// </summary>
		/// <param name="fixture">The fixture to run.  This must be the end tests fixture.
		/// For example: typeof( my_test_fixture ).</param>
		/// <param name="args">Pass in the command line args that came into your global Main.</param>
		/// <param name="listener">Who will be notified when a test starts, ends, fails, etc.
		/// Different listeners do different things.</param>
		/// <returns>True if all tests passed, false if any failed.</returns>
		public static Boolean RunFixture(Type fixture, String[] args, ICyTestListener listener)
		{
			return (RunFixture(fixture, args, listener, false));
		}

		/// <summary>
		/// Run all tests in a given fixture (which is a class)
		/// </summary>
		/// <param name="fixture">The fixture to run.  This must be the end tests fixture.
		/// For example: typeof( my_test_fixture ).</param>
		/// <param name="args">Pass in the command line args that came into your global Main.</param>
		/// <param name="listener">Who will be notified when a test starts, ends, fails, etc.
		/// Different listeners do different things.</param>
		/// <param name="brkOnFail">When a test fails, should we break?</param>
		/// <returns>True if all tests passed, false if any failed.</returns>
		public static Boolean RunFixture(Type fixture, String[] args, ICyTestListener listener, Boolean brkOnFail)
		{
			// make sure that the fixtures are marked
			CyTestFixtureAttribute[] atts = GetAttr<CyTestFixtureAttribute>(fixture);
			// The fixture must carry exactly one CyTestFixture attribute.
			Trace.Assert(atts.Length == 1, "Fixture must be flagged with CyTestFixture attribute");

			CyHarness bedHost = new CyHarness(listener, brkOnFail);

			if(bedHost.ParseCmdLineArgs(listener, args) == false)
				return(false);

			String blob = "no suite, running a fixture";
			if(bedHost.Repetitions != 1)
				blob += String.Format(" {0} times", bedHost.Repetitions);
			// InitSuite runs once, so the counts add up across all repetitions of the fixture.
			bedHost.InitSuite(blob);

			for(Int32 a = 0; a < bedHost.Repetitions; a++)
				bedHost.RunFixture(fixture, 0);
			return(bedHost.m_suiteFail == 0);
		}

    /// <summary>
    /// Gets the test types that we are allowed to run
    /// </summary>
    public CyTestTypes TestType
    {
      get;
      private set;
    }
    /// <summary>
    /// Returns the number of time the test will be repeated (run).
    /// </summary>
    public Int32 Repetitions
    {
      get;
      private set;
    }
    /// <summary>
    /// TRUE if we are only running a set of tests instead of all tests.
    /// </summary>
    public Boolean FilterTests
    {
      get;
      private set;
    }
    /// <summary>
    /// TRUE if we want to gather memory usage
    /// </summary>
    public Boolean GatherMemoryUsage
    {
      get;
      private set;
    }

		private CyHarness(ICyTestListener listener, Boolean brkOnChkFail) 
		{
      m_listener = listener;
			m_brkOnChkFail = brkOnChkFail;
      // Defaults to one run when there is no -Reps flag and to all tests when there is no -Test
      // flag.
      Repetitions = 1;
      FilterTests = false;
      GatherMemoryUsage = false;
		}

    private static TAttr[] GetAttr<TAttr>( Type t )
    {
      // Inherited attributes are ignored (inherit = false). The array returned is of the requested
      // type, so the cast does not yield null.
      return( t.GetCustomAttributes(typeof(TAttr), false) as TAttr[] );
    }
    private static TAttr[] GetAttr<TAttr>(MethodInfo mi)
    {
      return (mi.GetCustomAttributes(typeof(TAttr), false) as TAttr[]);
    }

    private void InitSuite(String suiteName)
    {
      m_suiteName = suiteName;
      m_suiteNumTests = 0;
      m_suitePass = 0;
      m_suiteFail = 0;
    }

    private void ValidTestSignature( MethodInfo mi )
    {
      String msg;

      if (mi.IsStatic == false)
      {
        msg = String.Format("{0}.{1} must be static", mi.DeclaringType.Name, mi.Name);
        Trace.Assert(false, msg);
      }
      ParameterInfo[] pis = mi.GetParameters();
      // The parameter must be exactly ICyTestHarness, not a derived or implementing type.
      if (pis.Length != 1 || pis[0].ParameterType != typeof(ICyTestHarness))
      {
        msg = String.Format("{0}.{1} must take a single ICyTestHarness parameter", mi.DeclaringType.Name, mi.Name);
        Trace.Assert(false, msg);
      }
    }

		private void CheckTestResults()
		{
			// first check for soft failures
			if (m_testDidFailChk && !m_testExpectChkFail)
				m_testStatus = CyTestStatus.FAIL_CHECK;
			if (m_testDidFailChk && m_testExpectChkFail)
				m_testStatus = CyTestStatus.FAIL_CHECK;

			// now items where subsequent items override earlier ones
			if (m_testFailException != null && m_testExpectException == null)
				m_testStatus = CyTestStatus.FAIL_EXCEPTION;
			if (m_testFailException == null && m_testExpectException != null)
				m_testStatus = CyTestStatus.FAIL_NO_EXCEPTION;
			if (m_testFailException != null && m_testExpectException != null && !IsExpectedExceptionType(m_testFailException.GetType(), m_testExpectException))
				m_testStatus = CyTestStatus.FAIL_WRONG_EXCEPTION;
			if (m_testDidTimeout && !m_testExpectTimeout)
				m_testStatus = CyTestStatus.FAIL_TIMEOUT;
			if (!m_testDidTimeout && m_testExpectTimeout)
				m_testStatus = CyTestStatus.FAIL_NO_TIMEOUT;
		}

    private Boolean IsExpectedExceptionType(Type actual, Type expected)
    {
      // An exception derived from the expected type also counts as expected.
      return ((actual == expected) || (actual.IsSubclassOf(expected)));
    }

    private Boolean ParseCmdLineArgs(ICyTestListener listener, String[] args)
		{
			// ShortTests is always included, and each -Run value is OR-ed into it. For example,
			// "-Run A,B" gives ShortTests | A | B.
			TestType = CyTestTypes.ShortTests;
			if(args.Length > 0)
			{
        for (Int32 a = 0; a < args.Length; a++)
        {
          if (String.Compare(args[a], RUN_FLAG, StringComparison.OrdinalIgnoreCase) == 0)
          {
            if (a + 1 >= args.Length)
            {
              listener.Write("{0} requires an argument{1}", args[a], Environment.NewLine);
              return (false);
            }

            String[] tests = args[a + 1].Split(',');
            foreach (String test in tests)
            {
              try
              {
                // Enum.Parse takes names or numbers and is case-sensitive here. An unknown name
                // stops parsing and the run fails.
                TestType |= (CyTestTypes)Enum.Parse(typeof(CyTestTypes), test);
              }
              catch
              {
                listener.Write("Unrecognized test type: {0}{1}", test, Environment.NewLine);
                return (false);
              }
            }
            a++;		// skip parameter
          }
          else if (String.Compare(args[a], TEST_LIST_FLAG, StringComparison.OrdinalIgnoreCase) == 0)
          {
            if (a + 1 >= args.Length)
            {
              listener.Write("{0} requires an argument{1}", args[a], Environment.NewLine);
              return (false);
            }
            // Entries are split on commas and spaces. Each entry has the form "Fixture.Method",
            // "Namespace.Fixture.Method", "Fixture.*" or "*.Method". A later -Test replaces the
            // earlier list.
            String[] list = args[a + 1].Split( new char[]{',', ' '} );
            FilterTests = true;
            m_filteredTestList = new List<String>(list);

            a++;		// skip parameter
          }
          else if (args[a] == GATHER_MEMORY_USAGE)
          {
            GatherMemoryUsage = true;
          }
          else if (String.Compare(args[a], REPETITIONS_FLAG, StringComparison.OrdinalIgnoreCase) == 0)
          {
            if (a + 1 >= args.Length)
            {
              listener.Write("{0} requires an argument{1}", args[a], Environment.NewLine);
              return (false);
            }
            // A value that is not a number is reported and parsing fails. The last -Reps given wins.
            Int32 reps;
            if (!Int32.TryParse(args[a + 1], out reps))
            {
              listener.Write("Invalid {0} value: {1}{2}", args[a], args[a + 1], Environment.NewLine);
              return (false);
            }
            Repetitions = reps;

            a++;		// skip parameter
          }
        }
			}
			return(true);
		}

    private CyHarnessWorkList<Type, Int32> GetSuiteWorkList(Assembly suite)
    {
      CyHarnessWorkList<Type, Int32> todo = new CyHarnessWorkList<Type, Int32>();

      // for every exposed cyass in the assembly, see if A) it has the CyTestFixture attribute
      // and B) has at least one of the tests we want to run.
      foreach (Type cyass in suite.GetExportedTypes())
      {
        if (cyass.IsClass)
        {
          CyTestFixtureAttribute[] atts = GetAttr<CyTestFixtureAttribute>(cyass);

          // is this a short cyass or one that we want?
          if( atts.Length != 1 ||
            (atts[0].TestType == CyTestTypes.ShortTests ||
              (atts[0].TestType & TestType) != 0 ) )
          {
            if( FilterTests )
            {
              Boolean skip = true;
              foreach(String str in m_filteredTestList)
              {
                // Any "*."-prefixed entry keeps every fixture at this stage.
                if( str.StartsWith( "*." ) )
                {
                  skip = false;
                  break;
                }
                if( str.StartsWith( cyass.Name + "." ) )
                {
                  skip = false;
                  break;
                }
                if( str.StartsWith( cyass.FullName + "." ) )
                {
                  skip = false;
                  break;
                }
              }
              if(skip)
                continue;
            }

            if (atts.Length > 0)
              todo.AddUnit(cyass.Name, cyass, atts[0].Dependencies, 0);
          }
        }
      }

      return (todo);
    }
		private void RunSuiteInternal(CyHarnessWorkList<Type, Int32> todo, String suiteName)
    {
      InitSuite(suiteName);

      m_listener.SuiteStarted(this);
      todo.RunUnits(RunFixture);
      m_listener.SuiteFinished(this);
		}

    private void RunFixture(Type fixture, Int32 na)
    {
      CyHarnessWorkList<MethodInfo, Int32> fixtureToDo = new CyHarnessWorkList<MethodInfo, Int32>();
			
			// if list of test filtered, filter down
			List<String> methodsToRun = null;
			Boolean limitTests = FilterTests;
			if ( limitTests )
			{
				methodsToRun = new List<String>();
				foreach( String str in m_filteredTestList )
				{
					// Strips the fixture prefix, so "MyFixture.TestA" adds "TestA" and
					// "MyFixture.*" adds "*".
					if( str.StartsWith( fixture.Name + "." ) )
						methodsToRun.Add( str.Substring( fixture.Name.Length + 1 ) );
					else if( str.StartsWith( fixture.FullName + "." ) )
						methodsToRun.Add( str.Substring( fixture.FullName.Length + 1 ) );
					else if( str.StartsWith( "*." ) )
						methodsToRun.Add( str.Substring( 2 ) );
				}
				// No entry names this fixture, so it gets no listener events and no environment
				// change.
				if(methodsToRun.Count == 0)	// skip this entire fixture
					return;
				// A "*" entry for this fixture turns off method filtering, so every matching
				// method in the fixture runs.
				limitTests &= (methodsToRun.Contains("*") == false );
			}

      m_fixtureName = fixture.Name;
			// Set only while this fixture runs and removed afterward, because setting a variable
			// to null deletes it.
			Environment.SetEnvironmentVariable("CYDATATOOL_DISABLE", "1");	// dial dataTool down a bit
			m_listener.FixtureStarted(this);

			Int32 todoFinally = 0;
			// Stores the index itself, so -1 means "none" and 0 is a valid index.
			Int32 todoInitially = -1;
      // run the tests
      foreach (MethodInfo mi in fixture.GetMethods())
      {
        CyTestAttribute[] atts = GetAttr<CyTestAttribute>(mi);
        if (atts.Length > 0 &&
					(atts[0].TestType == CyTestTypes.ShortTests ||	// short tests always run
          (atts[0].TestType & TestType) != 0))
        {
					// __initially__ and __finally__ methods are always kept, even when a -Test
					// list would exclude them.
					Boolean ok = (IsInitiallyDependency(atts[0].Dependencies) || IsFinallyDependency(atts[0].Dependencies));
					if (limitTests && !ok)	// configurations are always included
					{
						foreach (String str in methodsToRun)
						{
							if (str == mi.Name)
							{
								ok = true;
								break;
							}
						}
						if (!ok)
							continue;
					}
          ValidTestSignature(mi);
          fixtureToDo.AddUnit(mi.Name, mi, atts[0].Dependencies, atts[0].Timeout);
					if (IsInitiallyDependency(atts[0].Dependencies))
					{
						// Only one __initially__ method is allowed per fixture, which this
						// assertion checks.
						Trace.Assert(todoInitially == -1, "only a single __intially__ test is allowed");
						todoInitially = fixtureToDo.Length - 1;
					}
					if (IsFinallyDependency(atts[0].Dependencies))
					{
						// Only one __finally__ method is allowed per fixture, which this assertion
						// checks.
						Trace.Assert(todoFinally == 0, "only a single __finally__ test is allowed");
						todoFinally = fixtureToDo.Length;
					}
        }
      }
      if (todoInitially != -1)
        fixtureToDo.MakeInitially(todoInitially);
			if(todoFinally > 0)
				fixtureToDo.MakeFinally(todoFinally-1);

      fixtureToDo.RunUnits(RunTest);
      m_listener.FixtureFinished(this);
			Environment.SetEnvironmentVariable("CYDATATOOL_DISABLE", null);
		}

    private void RunTest(MethodInfo mi, Int32 timeoutSec)
    {
      // The test is counted as run before it starts, so TestsRan includes the test in progress.
      m_suiteNumTests++;
			CyTestExpectCheckFailureAttribute[] checks = GetAttr<CyTestExpectCheckFailureAttribute>(mi);
			CyTestExpectExceptionAttribute[] excepts = GetAttr<CyTestExpectExceptionAttribute>(mi);
			CyTestExpectTimeoutAttribute[] timeouts = GetAttr<CyTestExpectTimeoutAttribute>(mi);
			m_testName = mi.Name;
			m_testStatus = CyTestStatus.PASS;
			m_testDidFailChk = false;
			m_testDidTimeout = false;
			m_testFailFileName = null;
			m_testFailLineNum = 0;
			m_testFailException = null;
			m_testTimeout = timeoutSec;		// timeout
			m_testFailStackTrace = null;
			m_testExpectChkFail = false;
			m_testExpectException = null;
			m_testExpectTimeout = false;
      m_testExpectTimeout = false;
      if (checks.Length > 0)
        m_testExpectChkFail = true;
      if (excepts.Length > 0)
        m_testExpectException = excepts[0].ExceptionType;
      if (timeouts.Length > 0)
        m_testExpectTimeout = true;
      m_listener.TestStarted(this);

      CyTestInvokeInfo info = new CyTestInvokeInfo(mi, m_listener);
      Thread test = CyBasic.CreateThreadWithInvariantCulture(InvokeTest);
      test.Name = "UNITTEST: " + m_testName;
      // The test thread is STA so tests can use Windows Forms, which requires a single-threaded
      // apartment.
      test.SetApartmentState(ApartmentState.STA);
      test.Start(info);		// start test
			// Returns true when the test did not finish within timeoutSec.
			if (info.WaitForTest(test, timeoutSec))			// timeout waiting for test
      {
        // With a debugger attached, an unexpected hang breaks into it and then waits without limit
        // (-1) before aborting the thread.
        if (Debugger.IsAttached && !m_testExpectTimeout)
        {
          Debugger.Break();
          info.WaitForTest(test, -1);
        }

        // Only a successful abort counts as a timeout, so a thread that could not be aborted is
        // not reported as FAIL_TIMEOUT.
        m_testDidTimeout = info.Abort(test);		// whether or not the abort really worked
      }
      info.Dispose();
      CheckTestResults();

      // The listener decides whether a failing test ends the whole process, and Kill is used only
      // after a failure.
      Boolean killProcess = m_listener.TestFinished(this);
      if (m_testStatus != CyTestStatus.PASS)
      {
        m_suiteFail++;
        if ( m_brkOnChkFail && Debugger.IsAttached)
          Debugger.Break();
        if (killProcess)
        {
          // this will not leave the executable hanging!
          Process.GetCurrentProcess().Kill();
        }
      }
      else
      {
				m_suitePass++;

				// check to see if this test cleaned up after itself, directory has to be gone
				String temp = CyUnitTestUtils.GetTestTempPath(m_suiteName, m_fixtureName, m_testName, null);
				Trace.Assert(Directory.Exists(temp) == false, "Unit Test did not remove its temp directory [likely forgot to dispose its CyUnitTestUtils].");
      }
    }

    private void InvokeTest(Object o)
    {
      CyTestInvokeInfo info = o as CyTestInvokeInfo;
      if (info == null)
      {
        Trace.Assert(false, "Missing or invalid CyTestInvokeInfo");
      }

      // The harness itself is the ICyTestHarness argument, and test methods are invoked as static
      // with a null target.
      Object[] parms = new Object[] { this };
      try
      {
        using (Utils = new CyUnitTestUtils(this))
        {
          info.m_mi.Invoke(null, parms);
        }
      }
      catch (ThreadAbortException e)
      {
        // some developer failure inside unit test forced CyTestFailException
        m_testFailStackTrace = e.StackTrace;
      }
      catch (TargetInvocationException e)
      {
        // dig under the reflection exceptions that was raised inside the unit test
        // naturally, this will be the exception that the developer added
        m_testFailException = e.InnerException;
        m_testFailStackTrace = m_testFailException.StackTrace;
      }
			catch (System.Exception)
			{
				Trace.Assert(false, "Unexpected exception type");
			}
      finally
      {
        // Utils is valid only while the test method runs, and it is disposed by the using block
        // before it is cleared here.
        Utils = null;
        // Signals the waiting harness thread. It runs in finally so the harness is signalled
        // however the test ends.
        info.TestReportFinished();
        try
        {
          // Ends any Windows Forms message loop the test started on this thread.
          Application.ExitThread();
        }
        catch
        {
          // do nothing, seem to get this exception from time to time that we want to
          // eat and then let the thread end
        }
      }
    }

    /// <summary>
    /// Name of the currently running test.
    /// </summary>
    public String TestName
    {
      get { return (m_testName); }
    }
		/// <summary>
		/// Result of the currently running test.
		/// </summary>
		public CyTestStatus Status
    {
      get { return(m_testStatus); }
    }
		/// <summary>
		/// if not pass, line number where test failed.
		/// </summary>
		public Int32 FailureLineNumber
    {
      get { return(m_testFailLineNum); }
    }
		/// <summary>
		/// if not pass, file where test failed
		/// </summary>
		public String FailureFileName
    {
      get { return(m_testFailFileName); }
    }
		/// <summary>
		/// if not pass, stack trace when the exception occurred.
		/// </summary>
		public String FailureStackTrace
    {
      get { return(m_testFailStackTrace); }
    }
		/// <summary>
		/// The expect check failed message, if it failed.
		/// </summary>
		public String FailureMessage
    {
      get { return(m_testFailMsg); }
    }
		/// <summary>
		/// If not pass, the exception object.
		/// </summary>
		public Exception Exception
    {
      get { return(m_testFailException); }
    }
		/// <summary>
		/// How long, maximum, this unit test can run before we think it is hung.
		/// </summary>
		public Int32 Timeout
    {
      get { return(m_testTimeout); }
    }
		/// <summary>
		/// Name of the current fixture (a class containing test methods).
		/// </summary>
		public String FixtureName
    {
      get { return(m_fixtureName); }
    }
		/// <summary>
		/// The name of the suite, which is a collection of fixtures.
		/// </summary>
		public String SuiteName
    {
      get { return(m_suiteName); }
    }
		/// <summary>
		/// The number of passing tests.
		/// </summary>
		public Int32 TestsPassed
    {
      get { return(m_suitePass); }
    }
		/// <summary>
		/// The number of failing tests.
		/// </summary>
		public Int32 TestsFailed
    {
      get { return(m_suiteFail); }
    }
		/// <summary>
		/// The number of tests ran so far. 
		/// </summary>
		public Int32 TestsRan
    {
      get { return(m_suiteNumTests); }
    }

		/// <summary>
		/// The cyUnitTestUtils that we pass into each test.
		/// </summary>
		public CyUnitTestUtils Utils
		{
			get; private set;
		}

		/// <summary>
		/// Public check methods pass 2 and this adds 1, so pvt_Fail skips 3 frames (pvt_Fail,
		/// DoCheck, the public check) and frame 0 is the test's own call site. NoInlining on these
		/// methods keeps that frame count exact.
		/// </summary>
		[MethodImplAttribute( MethodImplOptions.NoInlining )]
		[DebuggerHidden()]
		private void DoCheck(Boolean condition, String msg, Int32 skipFrames)
    {
      Boolean status = condition;
      // A test marked to expect check failures has every check inverted, so a check that holds is
      // recorded as a failure and one that fails passes.
      if (m_testExpectChkFail)
        status = !condition;

      if (status == false)
      {
        pvt_Fail(skipFrames + 1, msg);
        if (Debugger.IsAttached && m_brkOnChkFail)
          Debugger.Break();
      }
    }

		// ICyTestHarness checks
		[MethodImplAttribute( MethodImplOptions.NoInlining )]
		[DebuggerHidden()]
		public void AreEqual(Int32 first, Int32 second)
		{
			DoCheck(first == second, null, 2);
		}
		[MethodImplAttribute( MethodImplOptions.NoInlining )]
		[DebuggerHidden()]
		public void AreEqual(UInt32 first, UInt32 second)
    {
			DoCheck(first == second, null, 2);
		}
		[MethodImplAttribute( MethodImplOptions.NoInlining )]
		[DebuggerHidden()]
		public void AreEqual(Int64 first, Int64 second)
    {
			DoCheck(first == second, null, 2);
		}
		[MethodImplAttribute( MethodImplOptions.NoInlining )]
		[DebuggerHidden()]
		public void AreEqual(UInt64 first, UInt64 second)
    {
			DoCheck(first == second, null, 2);
		}
		[MethodImplAttribute( MethodImplOptions.NoInlining )]
		[DebuggerHidden()]
		public void AreEqual(Single first, Single second)
    {
			DoCheck(first == second, null, 2);
		}
		[MethodImplAttribute( MethodImplOptions.NoInlining )]
		[DebuggerHidden()]
		public void AreEqual(Double first, Double second)
    {
			DoCheck(first == second, null, 2);
		}
		[MethodImplAttribute( MethodImplOptions.NoInlining )]
		[DebuggerHidden()]
		public void AreEqual(Boolean first, Boolean second)
    {
			DoCheck(first == second, null, 2);
		}
		[MethodImplAttribute( MethodImplOptions.NoInlining )]
		[DebuggerHidden()]
		public void AreEqual(String first, String second)
    {
			DoCheck(String.Equals(first, second), null, 2);
		}
		[MethodImplAttribute( MethodImplOptions.NoInlining )]
		[DebuggerHidden()]
		public void AreEqual(DateTime first, DateTime second)
    {
			DoCheck(first.Equals(second), null, 2);
		}
		[MethodImplAttribute( MethodImplOptions.NoInlining )]
		[DebuggerHidden()]
		public void AreEqual(TimeSpan first, TimeSpan second)
    {
			DoCheck(first.Equals(second), null, 2);
		}

    [MethodImplAttribute(MethodImplOptions.NoInlining)]
		[DebuggerHidden()]
		public void Check(Boolean condition)
    {
      DoCheck(condition, null, 2);
    }

		[MethodImplAttribute( MethodImplOptions.NoInlining )]
		[DebuggerHidden()]
		public void Check(Boolean condition, String msg)
    {
      DoCheck(condition, msg, 2);
    }

		[MethodImplAttribute( MethodImplOptions.NoInlining )]
		[DebuggerHidden()]
		public void Check(Boolean condition, String fmt, params object[] args)
    {
      DoCheck(condition, String.Format(fmt, args), 2);
    }

		[MethodImplAttribute( MethodImplOptions.NoInlining )]
		[DebuggerHidden()]
		public void Check(CyErr err)
		{
			DoCheck(err.IsOk, err.Message, 2);
		}

		[MethodImplAttribute( MethodImplOptions.NoInlining )]
		[DebuggerHidden()]
		public void IsTrue(Boolean condition)
    {
      DoCheck(condition, null, 2);
    }
		[MethodImplAttribute( MethodImplOptions.NoInlining )]
		[DebuggerHidden()]
		public void IsFalse(Boolean condition)
    {
      DoCheck(!condition, null, 2);
    }
		[MethodImplAttribute( MethodImplOptions.NoInlining )]
		[DebuggerHidden()]
		public void IsNull(Object obj)
    {
      DoCheck(obj == null, null, 2);
    }
		[MethodImplAttribute( MethodImplOptions.NoInlining )]
		[DebuggerHidden()]
		public void IsNotNull(Object obj)
    {
      DoCheck(obj != null, null, 2);
    }
		[MethodImplAttribute( MethodImplOptions.NoInlining )]
		[DebuggerHidden()]
		public void Fail(String msg)
    {
      DoCheck(false, msg, 2);
    }

		[MethodImplAttribute( MethodImplOptions.NoInlining )]
		[DebuggerHidden()]
		internal void pvt_Fail(Int32 skipFrames, String msg)
    {
      // Frame 0 is the caller of the public check method. File and line come from debug symbols;
      // without them the line is 0 and the file null.
      StackTrace st = new StackTrace(skipFrames, true);
      m_testFailLineNum = st.GetFrame(0).GetFileLineNumber();
      m_testFailFileName = st.GetFrame(0).GetFileName();
      m_testFailStackTrace = st.ToString();
      m_testDidFailChk = true;
      m_testFailMsg = msg;
      m_testStatus = CyTestStatus.FAIL_CHECK;

      // Called on every failing check, so a single test can report more than once before it
      // finishes.
      m_listener.Report(this);		// report failure
    }
  }
}
