/*
 * Code-behind of a WPF user control: the constructor loads the XAML-defined content, and the class
 * adds nothing beyond that.
 */
namespace CalreTra.TcDriveManagerUI.Views
{
    using CalreTra.TcDriveManagerUI.Helper;
    using CalreTra.TcDriveManagerUI.ViewModels;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for SelectMotorExView.xaml
    /// </summary>
    public partial class SelectMotorExView : UserControl
    {
        public SelectMotorExView()
        {
            this.InitializeComponent();
        }
    }
}
