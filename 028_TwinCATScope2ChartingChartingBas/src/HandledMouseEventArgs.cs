/*
 * Copies mouse event data into a new object with a Handled flag that starts false, so handlers can
 * mark the event consumed.
 */
namespace TwinCAT.Scope2.Charting.ChartingBase
{
	using System.Windows.Forms;

	public class HandledMouseEventArgs : MouseEventArgs
	{
		private bool handled;
		public bool Handled
		{
			get
			{
				return handled;
			}

			set
			{
				handled = value;
			}
		}

		internal HandledMouseEventArgs(System.Windows.Forms.MouseEventArgs e)
			: base(e.Button, e.Clicks, e.X, e.Y, e.Delta)
		{
			handled = false;
		}
    }
}
