/*
 * Carries a delegate for a handler to run. Invoked starts false, and a handler sets it to report
 * back that the method was run.
 */
using System;
using System.Windows.Forms;


namespace TwinCAT.Measurement.Scope.Control
{
    /// <summary>
    /// eventargs
    /// </summary>
    public class InvokeEventArgs : EventArgs
	{
		/// <summary>
        /// constructor
        /// </summary>
        public InvokeEventArgs(MethodInvoker method)
		{
			Method = method;

			Invoked = false;
		}

		public MethodInvoker Method { get; private set; }	// MethodInvoker

		public bool Invoked { get; set; }	// getter/setter
	}
}
