namespace NorleNo.Common.Base.Controls {
	/// <summary>Specifies the alignment of an error icon in a CyDataGrid control.</summary> 
	public enum CyErrorIconAlignment {
		/// <summary>The error icon is aligned on the left side of the upper border of a data grid cell with an error.</summary> 
		Left       = 0,
	
		/// <summary>The error icon is aligned on the right side of the upper border of a data grid cell with an error.</summary> 
		Right      = 1,
	}
}
