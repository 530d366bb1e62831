#region Using directives

using System;

#endregion

namespace TwinCAT.Scope2.View.ScopeViewControlLib
{
	#region ActiveChartChangedEventArgs Class

	/// <summary>
	/// Event argument for the ActiveChartChanged Event
	/// </summary>
	public class ActiveChartChangedEventArgs : EventArgs
	{
		/// <summary>
		/// Returns reference to the new chart that is active
		/// </summary>
		public ScopeViewControlChart Chart;
		/// <summary>
		/// Returns the chart index in the parent.
		/// </summary>
		public int IndexInParent = -1;
		/// <summary>
		/// Only code in this assembly can build these arguments, so handlers receive them and never
		/// construct their own. IndexInParent keeps -1 only if no constructor sets it, which never
		/// happens here.
		/// </summary>
		internal ActiveChartChangedEventArgs(int parentIdx,ScopeViewControlChart chart)
		{
			IndexInParent = parentIdx;
			Chart = chart;
		}

	}

	#endregion // ActiveChartChangedEventArgs Class

	#region ScopeViewControlStateChangedEventArgs Class

	/// <summary>
	/// Event argument for the ScopeViewControl state changed event.
	/// </summary>
	public class ScopeViewControlStateChangedEventArgs : EventArgs
	{
		#region Private members

		/// <summary>
		/// No equality check is made; old and new state may be the same value.
		/// </summary>
		private ScopeViewControlStates oldState;
		private ScopeViewControlStates newState;

		#endregion

		#region Public properties

		/// <summary>
		/// Gets the previous ScopeViewControlState
		/// </summary>
		public ScopeViewControlStates OldState
		{
			get{ return oldState; }
		}

		/// <summary>
		/// Gets the new ScopeViewControlState.
		/// </summary>
		public ScopeViewControlStates NewState
		{
			get{ return newState; }
		}

		#endregion

		#region Constructor

		/// <summary>
		/// Both states are fixed at construction and exposed read-only, so a handler cannot alter
		/// what later handlers see.
		/// </summary>
		internal ScopeViewControlStateChangedEventArgs(ScopeViewControlStates oldState, ScopeViewControlStates newState)
		{
			this.oldState = oldState;
			this.newState = newState;
		}

		#endregion
	}

	#endregion // ScopeViewControlStateChangedEventArgs Class
}
