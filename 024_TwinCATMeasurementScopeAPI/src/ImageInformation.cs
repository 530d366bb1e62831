namespace TwinCAT.Measurement.Scope.API
{
    /// <summary>
    /// Class of Image Information
    /// </summary>
    public class ImageInformation
    {
        /// <summary>
        /// Empty constructor of Image information
        /// </summary>
        public ImageInformation()
        {
        }

        /// <summary>
        /// Constructor of Image information
        /// </summary>
        /// <param name="imageSize"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public ImageInformation(ulong imageSize, uint width, uint height)
        {
            // Goes through the setters, which store the value only when it differs; with plain
            // fields the result is the same.
            ImageSize = imageSize;
            Width = width;
            Height = height;
        }

        private ulong _ImageSize;

        /// <summary>
        /// gets or sets the Image size in bytes
        /// </summary>
        public ulong ImageSize
        {
            get { return _ImageSize; }
            set
            {
                // The check skips only same-value writes; no change notification is raised either
                // way.
                if (_ImageSize != value)
                    _ImageSize = value;
            }
        }

        private uint _Width;

        /// <summary>
        /// Gets or sets the width of the Image
        /// </summary>
        public uint Width
        {
            get { return _Width; }
            set
            {
                if (_Width != value)
                    _Width = value;
            }
        }

        private uint _Height;

        /// <summary>
        /// Gets or sets the hight of the Image
        /// </summary>
        public uint Height
        {
            get { return _Height; }
            set
            {
                if (_Height != value)
                    _Height = value;
            }
        }
    }
}
