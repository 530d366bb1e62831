#region Using directives

using System;

#endregion

namespace TwinCAT.Scope2.View.ScopeViewControlLib
{
	#region ScopeErrorEventArgs Class

	/// <summary>
	/// Event argument for the Scope Error event
	/// </summary>
	public class ScopeErrorEventArgs : EventArgs
	{
		#region Private fields

		private bool handled;
		private ErrorType errorType;
		private Exception exception;
	
		#endregion

		#region Public properties

		/// <summary>
		/// Gets or sets a value whether this error is handled or not.
		/// </summary>
		public bool Handled
		{
			get{ return this.handled; }
			set 
			{ 
			
				// Unlike ErrorType, changing Handled raises no event; the raiser must read it back
				// after handlers run.
				if (this.handled != value)
				{		
					this.handled = value; 
				}
			}
		}

		/// <summary>
		/// Returns the specific error type
		/// </summary>		
		public ErrorType ErrorType
		{
			get{ return errorType; }
			set
			{
				// ErrorTypeChanged fires only on a real change; setting the same type again raises
				// nothing.
				if (this.errorType != value)
				{
					this.errorType = value;
					// The field is updated before the event, so listeners reading ErrorType see
					// the new value.
					OnErrorTypeChanged();
				}
			}
		}

		/// <summary>
		/// Event that occurs when the ErrorType property is changed.
		/// </summary>
		public event EventHandler ErrorTypeChanged;

		/// <summary>
		/// Raises the ErrorTypeChanged event.
		/// </summary>
		/// <remarks>
		/// In the derived classes this behavior can be changed, although
		/// it is not recommended to derive classes from this class first.
		/// </remarks>
		protected internal virtual void OnErrorTypeChanged()
		{
			// With no subscribers the event is null, and invoking it would throw.
			if (this.ErrorTypeChanged != null)
				this.ErrorTypeChanged(this,EventArgs.Empty);
		}

		/// <summary>
		/// Returns the exception that has been thrown in an event
		/// </summary>
		public Exception Exception
		{
			get{ return exception; }
		}		

		#endregion


		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="ScopeErrorEventArgs"/> class.
		/// </summary>
		/// <param name="ex">The exception that is thrown in an event</param>
		/// <param name="type">The type of the event throwing the exception</param>
		public ScopeErrorEventArgs(Exception ex, ErrorType type)
		{	
			this.exception = ex;
			// Errors start unhandled until a handler sets Handled to true.
			this.handled = false;
			// The field is set directly, so construction never raises ErrorTypeChanged.
			this.errorType = type;
		}

		#endregion	
	}
	#endregion
}
