/*
 * Keeps the vertical scroll of the two templated lists, VariablesList and ElementsList, in step:
 * each list's ScrollChanged handler finds the other's inner ScrollViewer named "ScrollControl" and
 * moves it to the same offset. While the view model refreshes its tracks, the elements offset is
 * saved, mirroring is suspended, and afterwards both lists are put back at the saved offset.
 */
namespace TwinCAT.Measurement.Scope.Control
{
	using System;
	using System.Windows.Controls;

	/// <summary>
	/// Interaction logic for TrackEditorView.xaml
	/// </summary>
	public partial class TrackEditorView : UserControl
    {

		/// <summary>
		/// Offset of the elements list taken when a refresh starts, and applied to both lists when
		/// it ends.
		/// </summary>
		double _offsetBeforeRefresh;
		/// <summary>
		/// True from RefreshTracksStarted until RefreshTracksEnded; while set, scroll events are
		/// marked handled instead of being mirrored to the other list.
		/// </summary>
		bool _resetOffset;

        public TrackEditorView()
        {
            this.InitializeComponent();
        }

		private void Elements_ScrollChanged(object sender, ScrollChangedEventArgs e)
		{
			// Changes that are only horizontal are ignored.
			if (e.VerticalChange != 0)
			{
				ScrollViewer v1 = VariablesList.Template.FindName("ScrollControl", VariablesList) as ScrollViewer;
				ScrollViewer v2 = ElementsList.Template.FindName("ScrollControl", ElementsList) as ScrollViewer;

				if (!this._resetOffset)
				{
					v1.ScrollToVerticalOffset(v2.VerticalOffset);
					
				}
				else
				{
					e.Handled = true;
				}

				// The elements offset is reported to the view model even while a refresh is
				// running.
				if (this.DataContext is TrackEditorVM vm)
				{
					vm.VerticalScrollOffset = v2.VerticalOffset;
				}
			}
		}

		private void Variables_ScrollChanged(object sender, ScrollChangedEventArgs e)
		{
			if (e.VerticalChange != 0)
			{
				ScrollViewer v1 = VariablesList.Template.FindName("ScrollControl", VariablesList) as ScrollViewer;
				ScrollViewer v2 = ElementsList.Template.FindName("ScrollControl", ElementsList) as ScrollViewer;

				if (!this._resetOffset)
				{
					v2.ScrollToVerticalOffset(v1.VerticalOffset);
				}
				else
				{
					e.Handled = true;
				}
			}
		}

		/// <summary>
		/// Handlers move from the old view model to the new one, so a replaced context no longer
		/// drives this view.
		/// </summary>
		private void UserControl_DataContextChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
		{
			TrackEditorVM oldVM = e.OldValue as TrackEditorVM;
			TrackEditorVM newContext = e.NewValue as TrackEditorVM;
			if (newContext != null)
			{
				newContext.RefreshTracksStarted += Vm_RefreshTracksStarted;
				newContext.RefreshTracksEnded += Vm_RefreshTracksEnded;
			}

			if (oldVM != null)
			{
				oldVM.RefreshTracksStarted -= Vm_RefreshTracksStarted;
				oldVM.RefreshTracksEnded -= Vm_RefreshTracksEnded;
			}
		}

		private void Vm_RefreshTracksEnded(object sender, EventArgs e)
		{
			ScrollViewer v1 = VariablesList.Template.FindName("ScrollControl", VariablesList) as ScrollViewer;
			ScrollViewer v2 = ElementsList.Template.FindName("ScrollControl", ElementsList) as ScrollViewer;

			// An empty call at Render priority first runs the queued work of Render and higher
			// priority, so the refreshed lists are laid out before the offsets are applied.
			this.Dispatcher.Invoke(() => { }, System.Windows.Threading.DispatcherPriority.Render);

			v2.ScrollToVerticalOffset(this._offsetBeforeRefresh);
			v1.ScrollToVerticalOffset(this._offsetBeforeRefresh);
			// Mirroring resumes only after both lists are back at the saved offset.
			this._resetOffset = false;
		}

		private void Vm_RefreshTracksStarted(object sender, EventArgs e)
		{
			ScrollViewer v2 = ElementsList.Template.FindName("ScrollControl", ElementsList) as ScrollViewer;
			this._offsetBeforeRefresh = v2.VerticalOffset;
			this._resetOffset = true;
		}
	}
}
