/*
 * Contracts for running tests and reporting on them. Suite and test records expose names, pass and
 * fail counts, status and failure details. ICyTestHarness holds the assertions a test calls, and
 * ICyTestListener gets start and finish notices for suites, fixtures and tests.
 */
using System;

namespace NorleNo.Common.Base
{
	public interface ICySuiteInfo
	{
		string SuiteName { get; }
		int TestsPassed { get; }
		int TestsFailed { get; }
		int TestsRan { get; }
	}

	public interface ICyTestInfo : ICyFixtureInfo, ICySuiteInfo
	{
		string TestName { get; }
		CyTestStatus Status { get; }
		int FailureLineNumber { get; }
		string FailureFileName { get; }
		string FailureStackTrace { get; }
		string FailureMessage { get; }
		Exception Exception { get; }
		int Timeout { get; }
	}

	public interface ICyTestHarness
	{
		/// <summary>
		/// The overloads are fixed to these types, so arguments bind by C# conversion rules. Two
		/// short values go to the int version. An int paired with a uint goes to the long version,
		/// because long is the closest type both convert to.
		/// </summary>
		void AreEqual( int first, int second );
		void AreEqual( uint first, uint second );
		void AreEqual( long first, long second );
		void AreEqual( ulong first, ulong second );
		void AreEqual( float first, float second );
		void AreEqual( double first, double second );
		void AreEqual( bool first, bool second );
		void AreEqual( string first, string second );
		void AreEqual( DateTime first, DateTime second );
		void AreEqual( TimeSpan first, TimeSpan second );
		void Check( bool condition );
		void Check( bool condition, string msg );
		void Check( bool condition, string fmt, params object[] args );
		void Check( CyErr err );
		void IsTrue( bool condition );
		void IsFalse( bool condition );
		void IsNull( object obj );
		void IsNotNull( object obj );
		void Fail( string msg );
		CyTestTypes TestType { get; }
	}

	public interface ICyTestListener
	{
		void SuiteStarted( ICySuiteInfo info );
		void SuiteFinished( ICySuiteInfo info );
		void FixtureStarted( ICyFixtureInfo info );
		void FixtureFinished( ICyFixtureInfo info );
		void TestStarted( ICyTestInfo info );
		bool TestFinished( ICyTestInfo info );
		bool Report( ICyTestInfo info );
		void Write( string fmt, params object[] args );
	}
}
