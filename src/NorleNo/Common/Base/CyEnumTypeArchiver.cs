using System;

namespace NorleNo.Common.Base {
	/// <summary>
	/// An enum archiver is an attribute intended to placed on
	/// enums for the purpose of list them when creating Client
	/// Archive Specific Plugins.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple=false, Inherited=false)]
	public class CyEnumTypeArchiver : Attribute {
		/// <summary>
		/// Your basic constructor.  No arguments need to be supplied.
		/// </summary>
		public CyEnumTypeArchiver() {}
	}
}
