using System;

namespace TwinCAT.Scope2.Charting.ChartingBase {
	/// <summary>
	/// Interface for the grid system within the TwinCAT chart libraries
	/// </summary>
	public interface ISubGrid : IGrid, IDisposable {
		/// <summary>
		/// Logarithmic axis declare the number of the fixed divisions the logarithmic sub grid is applied over. No other sub grid is applied.
		/// </summary>
		int SubDivisions {get;set;}
		/// <summary>
		/// Non logarithmic axis declare the number of the sub grid divisions from the decremental resolution of the current division.
		/// </summary>
		int SubGridDivisions {get; set;}
	}
}
