using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using CalreTra.TcDriveManagerUI.ViewModels;

namespace CalreTra.TcDriveManagerUI.Views
{
    //! Block Velocity control diagram
    /*!
     *
     *  An Instance of the class BlockVelocityCtrlView refers to a graphical element visulizing the velocity controller.
     *
     */
    public partial class BlockVelocityCtrlView : UserControl
    {
        public BlockVelocityCtrlView()
        {
            // Builds the velocity controller diagram from XAML; all drawing elements are declared
            // there, not here.
            InitializeComponent();
        }
    }
}
