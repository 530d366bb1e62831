using System;
using System.Runtime.CompilerServices;

namespace NormeTra.UaBase
{
	/// <summary>
	/// TraceLevel
	/// </summary>
	/// <remarks>
	/// TraceLevel - i.e. The granularity of tracing and its representation in the trace output.
	/// </remarks>
	/// <exclude/>
	[Serializable]
	public enum TraceLevel
	{
		/// <summary>None</summary>
		None,
		/// <summary>Error</summary>
		Error,
		/// <summary>Warning</summary>
		Warning,
		/// <summary>System</summary>
		System,
		/// <summary>Info</summary>
		Info,
		/// <summary>InterfaceCall</summary>
		InterfaceCall,
		/// <summary>Constructor</summary>
		Constructor,
		/// <summary>ProgramFlow</summary>
		ProgramFlow,
		/// <summary>Data</summary>
		Data,
		/// <summary>Default</summary>
		Default = -1,
	};

}
