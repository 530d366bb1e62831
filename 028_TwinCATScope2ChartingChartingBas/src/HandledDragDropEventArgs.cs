/*
 * Wraps drag-and-drop data with a Handled flag, copying the original values into the base and
 * keeping the original for effect changes.
 */
namespace TwinCAT.Scope2.Charting.ChartingBase
{
	using System.Windows.Forms;


	public class HandledDragDropEventArgs : DragEventArgs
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

		DragEventArgs refArgs;
		/// <summary>
		/// Reads and writes the wrapped arguments, so an effect a handler picks reaches the
		/// original event; it hides the base property only through this type.
		/// </summary>
		public DragDropEffects Effect
		{
			get
			{
				return refArgs.Effect;
			}
			set
			{
				refArgs.Effect = value;
			}
		}

		public HandledDragDropEventArgs(DragEventArgs e, bool Handled = false)
			: base(e.Data, e.KeyState, e.X, e.Y, e.AllowedEffect, e.Effect)
		{
			this.Handled = Handled;
			this.refArgs = e;
		}
    }
}
