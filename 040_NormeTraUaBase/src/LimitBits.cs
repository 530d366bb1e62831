namespace NormeTra.UaBase
{
 	using System;

	/// <summary>
	/// Stores flags that indicate wether an object contains high or low limits.
	/// </summary>
	[Flags]
	public enum LimitBits
	{
		/// <summary>
		/// No limit information defined.
		/// </summary>
		None = 0,

		/// <summary>
		/// Is a low limit specified.
		/// </summary>
		Low = 0x0100,

		/// <summary>
		/// Is a high limit specified.
		/// </summary>
		High = 0x0200,

		/// <summary>
		/// The low and high limit are the same.
		/// </summary>
		Constant = 0x0300
	}
}
