/*
 * Passes drag-and-drop events on BaseGrid to the DataTrackVM in DataContext, along with the
 * pointer position measured relative to BaseGrid. Nothing happens when DataContext is not a
 * DataTrackVM. Hovering over the grid shows ManualAddGrid, and leaving the grid hides it again.
 */
namespace TwinCAT.Measurement.Scope.Control
{
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;

	/// <summary>
	/// Interaction logic for TrackElementsContainerV.xaml
	/// </summary>
	public partial class TrackElementsContainerV : UserControl
	{
		public TrackElementsContainerV()
		{
			this.InitializeComponent();
		}

		private void BaseGrid_DragEnter(object sender, System.Windows.DragEventArgs e)
		{
			if (this.DataContext is DataTrackVM vm)
			{
				Point pos = e.GetPosition(this.BaseGrid);
				vm.DragEnterContainer(pos, e);
			}
		}

		private void BaseGrid_DragOver(object sender, System.Windows.DragEventArgs e)
		{
			if (this.DataContext is DataTrackVM vm)
			{
				Point pos = e.GetPosition(this.BaseGrid);
				vm.DragOverContainer(pos, e);
			}
		}

		private void BaseGrid_Drop(object sender, System.Windows.DragEventArgs e)
		{
			if (this.DataContext is DataTrackVM vm)
			{
				Point pos = e.GetPosition(this.BaseGrid);
				vm.DropContainer(pos, e);
			}
		}

		private void BaseGrid_DragLeave(object sender, System.Windows.DragEventArgs e)
		{
			if (this.DataContext is DataTrackVM vm)
			{
				// Leaving the grid needs no position, so only the view model is told.
				vm.DragLeaveContainer();
			}
		}

		private void BaseGrid_MouseEnter(object sender, MouseEventArgs e)
		{
			this.ManualAddGrid.Visibility = Visibility.Visible;
		}

		private void BaseGrid_MouseLeave(object sender, MouseEventArgs e)
		{
			// Hidden keeps the grid's layout space, unlike Collapsed, so the surrounding layout
			// does not shift on hover.
			this.ManualAddGrid.Visibility = Visibility.Hidden;
		}

	}
}
