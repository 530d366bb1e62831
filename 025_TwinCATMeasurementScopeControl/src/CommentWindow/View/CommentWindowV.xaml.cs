using System.Windows;
using System.Windows.Controls;
using TwinCAT.Measurement.Scope.Control.CommentWindow.ViewModel;

namespace TwinCAT.Measurement.Scope.Control.CommentWindow.View
{
	// -----------------------------------------------------------------------
	/// <summary>
	/// CommentWindow view
	/// </summary>
	// -----------------------------------------------------------------------
	public partial class CommentWindowV : UserControl
	{
		// -------------------------------------------------------------------
		/// <summary>
		/// Initializes a new instance of the <see cref="CommentWindowV"/> class.
		/// </summary>
		// -------------------------------------------------------------------
		public CommentWindowV()
		{
			// Loads the XAML and creates the ToolBarV child. The toolBar field stays null until
			// this call returns, so use it only afterwards.
			this.InitializeComponent();
		}
	} // class CommentWindowV
} // namespace TwinCAT.Measurement.Scope.Control.CommentWindow.View
