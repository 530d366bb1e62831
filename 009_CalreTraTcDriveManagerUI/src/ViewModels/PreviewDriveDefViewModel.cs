/*
 * Tree view node model whose parent can only be of its own type; adds no members.
 */
using System.Windows;
using System.Windows.Controls;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class PreviewDriveDefViewModel : TreeViewItemViewModel
    {
        public PreviewDriveDefViewModel(PreviewDriveDefViewModel parent) : base(parent, false)
        {

        }
    }
}
