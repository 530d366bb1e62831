/*
 * Holds one menu entry with an optional image, text, a caller tag and a selection flag that
 * notifies on change. ImageAvailable is computed from Image on every read. Image and Text are
 * plain auto-properties, so setting them raises no notification.
 */
using System.Windows;
using System.Windows.Media;
using Privalix.TcDriveUICommon.ViewModels;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class ImageTextMenuVM : ObservableObject
    {
        private bool isSelected = false;
        
        public ImageSource Image { get; set; }

        public Visibility ImageAvailable
        {
            get
            {
                if (Image != null)
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }

        public string Text { get; set; }
        public object Tag { get; set; }

        public bool IsSeclected
        {
            get { return isSelected; }
            set
            {
                SetProperty(ref isSelected, value, "IsSeclected");
            }
        }
    }
}
