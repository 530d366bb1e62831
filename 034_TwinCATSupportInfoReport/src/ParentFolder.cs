using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace TwinCAT.SupportInfoReport
{
    /// <summary>
    /// A node of the remote file dialog's tree: a drive or folder shown with its icon and name.
    /// Parent is the node it was added to, so that the dialog walks up to the root to build the
    /// folder's path.
    /// </summary>
    internal class ParentFolder : TreeViewItem
    {
        public ParentFolder(Icon icon, string name)
        {
            TextValue = name;
            var header = new StackPanel() { Orientation = Orientation.Horizontal };
            if (icon != null)
            {
                header.Children.Add(new System.Windows.Controls.Image()
                {
                    Width = 16,
                    Height = 16,
                    Margin = new Thickness(0, 0, 4, 0),
                    Source = Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions())
                });
            }
            header.Children.Add(new TextBlock() { Text = name });
            Header = header;
        }

        public string TextValue { get; private set; }

        public new ParentFolder Parent { get; private set; }

        public ObservableCollection<ParentFolder> ChildList { get; } = new ObservableCollection<ParentFolder>();

        public void AddChild(ParentFolder child)
        {
            child.Parent = this;
            ChildList.Add(child);
        }
    }
}
