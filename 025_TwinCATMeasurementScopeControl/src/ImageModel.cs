namespace TwinCAT.Measurement.Scope.Control
{
    using System;
    using System.IO;
    using System.Windows.Input;
    using System.Windows.Media.Imaging;
    using TwinCAT.Measurement.ControlBaseModels;
    using TwinCAT.Scope2.Communications;

    /// <summary>
    /// One picture of the image strip of the video replay at its time stamp; a placeholder (no
    /// picture yet) until its picture arrives.
    /// </summary>
    public class ImageModel : ModelBase
    {
        private bool isSelected;

        /// <summary>A placeholder at the time stamp.</summary>
        public ImageModel(long timeStamp)
            : this(null, timeStamp)
        {
        }

        public ImageModel(ByteImage image, long timeStamp)
        {
            ImageBytes = image;
            TimeStamp = timeStamp;
            ClickCommand = new RelayCommand(x => IsClicked?.Invoke(this, EventArgs.Empty));
        }

        public long TimeStamp { get; private set; }

        /// <summary>The picture data (null for a placeholder).</summary>
        public ByteImage ImageBytes { get; private set; }

        /// <summary>The picture to show (null for a placeholder or unreadable data).</summary>
        public BitmapSource Image
        {
            get
            {
                if (ImageBytes == null || ImageBytes.ImageData.Length == 0)
                    return null;
                try
                {
                    var bitmap = new BitmapImage();
                    bitmap.BeginInit();
                    bitmap.CacheOption = BitmapCacheOption.OnLoad;
                    bitmap.StreamSource = new MemoryStream(ImageBytes.ImageData);
                    bitmap.EndInit();
                    bitmap.Freeze();
                    return bitmap;
                }
                catch (NotSupportedException)
                {
                    return null;
                }
            }
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                if (isSelected != value)
                {
                    isSelected = value;
                    RaisePropertyChanged(nameof(IsSelected));
                }
            }
        }

        /// <summary>Clicking the picture raises <see cref="IsClicked"/>.</summary>
        public ICommand ClickCommand { get; }

        public event EventHandler IsClicked;

        /// <summary>Fills a placeholder with its picture.</summary>
        public void UpdatePicture(ByteImage image, long timeStamp)
        {
            ImageBytes = image;
            TimeStamp = timeStamp;
            RaisePropertyChanged(nameof(ImageBytes));
            RaisePropertyChanged(nameof(Image));
            RaisePropertyChanged(nameof(TimeStamp));
        }
    }
}
