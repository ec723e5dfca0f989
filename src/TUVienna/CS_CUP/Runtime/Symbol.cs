namespace TUVienna.CS_CUP.Runtime
{
	/// <summary>
	/// A terminal from the scanner or a symbol a parser returns: its number, its span in the input
	/// and its value (for the symbol parse returns, the tree built for the start symbol).
	/// </summary>
	public class Symbol
	{
		public int sym;
		public int left;
		public int right;
		public object value;

		public Symbol(int id, int l, int r, object o)
		{
			sym = id;
			left = l;
			right = r;
			value = o;
		}

		public Symbol(int id, object o) : this(id, -1, -1, o)
		{
		}
	}
}
