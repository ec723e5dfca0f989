/*
 * Keeps editable name/value pairs in a BindingList so bound controls see changes. ToString
 * serializes them into one string, joining pairs with ';' and putting ',' between a name and its
 * value.
 */
using System;

using System.ComponentModel;

namespace NorleNo.Common.ProjMgmt.Common
{
	public class CyNameValuePairProperty
	{
		private string m_name;
		private string m_value;

		public string Name
		{
			get { return m_name; } 
			set { m_name = value; }
		}

		public string Value
		{
			get { return m_value; }
			set { m_value = value; }
		}

		public CyNameValuePairProperty(string name, string value)
		{
			m_name = name;
			m_value = value;
		}
	}

	public class CyNameValueList : BindingList<CyNameValuePairProperty>
	{
		public const char PairSep = ';';
		public const char ValSep = ',';

		public CyNameValueList() : base() {}
		public CyNameValueList(CyNameValueList list) : base(list) {}

		public override String ToString()
		{
			string val = string.Empty;
			foreach (CyNameValuePairProperty pair in this)
			{
				val += pair.Name;
				// A pair whose value is empty writes only its name. For example, (a,1) and (b,"")
				// build "a,1;b;", and the trim then gives "a,1;b".
				if (!string.IsNullOrEmpty(pair.Value)) val += ValSep + pair.Value;
				val += PairSep;
			}

			// tack off the last separator since there doesn't need to be one
			val = val.TrimEnd(PairSep);

			return val;
		}
	}
}
