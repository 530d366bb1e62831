namespace TwinCAT.Measurement.Scope.Control
{
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Shows the picture of an image or trigger marker in a window of its own; a later picture
    /// replaces the shown one.
    /// </summary>
    public class ImageViewerWindow : Form
    {
        private readonly PictureBox pictureBox;

        public ImageViewerWindow()
        {
            pictureBox = new PictureBox { Dock = DockStyle.Fill, SizeMode = PictureBoxSizeMode.Zoom };
            Controls.Add(pictureBox);
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
        }

        /// <summary>The picture shown (null when none).</summary>
        public Image Picture => pictureBox.Image;

        /// <summary>Shows the image; the window is sized to it. A null image leaves the window empty.</summary>
        public void UpdatePicture(Image image)
        {
            pictureBox.Image = image;
            if (image != null)
                ClientSize = image.Size;
        }
    }
}
