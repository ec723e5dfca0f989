namespace TUVienna.CS_CUP.Runtime
{
	/// <summary>
	/// Base of the parsers: holds the scanner that supplies the terminals; parse returns the start
	/// symbol, whose value is the tree, and report_error is where a parser puts its errors.
	/// </summary>
	public abstract class lr_parser
	{
		private Scanner m_scanner;

		public void setScanner(Scanner s)
		{
			m_scanner = s;
		}

		public Scanner getScanner()
		{
			return m_scanner;
		}

		/// <summary>
		/// The next terminal from the scanner.
		/// </summary>
		public virtual Symbol scan()
		{
			return m_scanner.next_token();
		}

		public abstract Symbol parse();

		public virtual void report_error(string message, object info)
		{
			System.Console.Error.WriteLine(message);
		}
	}
}
