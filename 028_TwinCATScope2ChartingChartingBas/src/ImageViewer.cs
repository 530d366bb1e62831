using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

namespace TwinCAT.Scope2.Charting.ChartingBase
{
    /// <summary>
    /// UI-element to display an image, which may be real-time updated.
    /// </summary>
    public class ImageViewer : ChartElement
    {
        #region c´tor + dtor

        /// <summary>
        /// Constructor for ImageViewer.
        /// </summary>
        public ImageViewer()
        {
            imagePath = string.Empty;
            PictureSize = 16;
            // All constructors set the same defaults. PictureSize goes through its setter, so Size
            // is set at construction.
            this.margin = new Padding(0);
        }

        /// <summary>
        /// Constructor for ImageViewer.
        /// </summary>
        /// <param name="parentElement">The parent element.</param>
        public ImageViewer(ChartElement parentElement)
            : base(parentElement)
        {
            imagePath = string.Empty;
            PictureSize = 16;
            this.margin = new Padding(0);
        }

        /// <summary>
        /// Constructor for ImageViewer.
        /// </summary>
        /// <param name="parentControl">The parent control.</param>
        public ImageViewer(ChartControl parentControl)
            : base(parentControl)
        {
            imagePath = string.Empty;
            PictureSize = 16;
            this.margin = new Padding(0);
        }

        #endregion

        #region public properties

        /// <summary>
        /// Property to set the path to the picture of this element.
        /// </summary>
        public string ImagePath
        {
            get
            {
                return imagePath;
            }
            set
            {
                if (imagePath != value)
                {
                    imagePath = value;
                    // Only a real change re-validates the path and raises events. The already
                    // loaded Image is not cleared, so a new path takes effect only after Image is
                    // set to null.
                    OnImagePathChanged();
                }
            }
        }

        #region Events

        /// <summary>
        /// Occures when the ImagePath property changes.
        /// </summary>
        public event EventHandler ImagePathChanged;

        /// <summary>
        /// Virtual method which occures when the ImagePath property changes.
        /// </summary>
        protected internal virtual void OnImagePathChanged()
        {
            // This check is cached, and OnPaint loads the file only while the cached value is
            // true.
            this.validImagePath = !string.IsNullOrEmpty(this.ImagePath) && System.IO.File.Exists(this.ImagePath);
            if (!this.validImagePath)
            {
                if (MissingImage != null)
                {
                    MissingImage(this, new PathEventArgs(ImagePath));
                }
            }
            if (ImagePathChanged != null) ImagePathChanged(this, EventArgs.Empty);
        }

        #endregion

        /// <summary>
        /// Property to set the image of this element.
        /// </summary>
        public Image Image
        {
            get
            {
                return _Image;
            }
            set
            {
                // The viewer owns the image. A replaced image is disposed, so callers must not
                // keep using the previous instance.
                if (_Image != value)
                {
                    if (_Image != null)
                        _Image.Dispose();
                    _Image = value;
                    OnImageChanged();
                }
            }
        }

        #region Events

        /// <summary>
        /// Occures when the Image property changes.
        /// </summary>
        public event EventHandler ImageChanged;

        /// <summary>
        /// Virtual method which occures when the Image property changes.
        /// </summary>
        protected internal virtual void OnImageChanged()
        {
            if (ImageChanged != null) ImageChanged(this, EventArgs.Empty);
        }

        #endregion

        /// <summary>
        /// Property which indicates the Picturesize. Adjusts the size of this element.
        /// </summary>
        public int PictureSize
        {
            get
            {
                return this.pictureSize;
            }
            set
            {
                if (pictureSize != value)
                {
                    pictureSize = value;
                    OnPictureSizeChanged();
                }
            }
        }

        #region Events

        /// <summary>
        /// Occures when the PictureSize property changes.
        /// </summary>
        public event EventHandler PictureSizeChanged;

        /// <summary>
        /// Virtual method which occures when the PictureSize property changes.
        /// </summary>
        protected internal virtual void OnPictureSizeChanged()
        {
            // Size always stays square and follows PictureSize.
            this.Size = new Size(this.PictureSize, this.PictureSize);
            if (PictureSizeChanged != null)
            {
                PictureSizeChanged(this, EventArgs.Empty);
            }
            this.InvalidateLayout();
        }

        #endregion

        /// <summary>
        /// Property to set or get the rotation of the image in 90° steps.
        /// </summary>
        public byte Rotation
        {
            get { return _Rotation; }
            set
            {
                if (_Rotation != value)
                {
                    _Rotation = value;
                    this.OnRotationChanged();
                }
            }
        }


        private void OnRotationChanged()
        {
            this.InvalidateLayout();
        }

        #endregion

        #region overrided ChartElement methods

        /// <summary>
        /// Overrided OnPaint method.
        /// </summary>
        /// <param name="e">The paint event arguments.</param>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // The image loads lazily on first paint. If the file has vanished since validation,
            // MissingImage is raised and loading stops until the path changes.
            if (this.Image == null)
            {
                if (this.validImagePath)
                {
                    if (!string.IsNullOrEmpty(ImagePath) && System.IO.File.Exists(ImagePath))
                    {
                        // Image.FromFile keeps the file locked for as long as the image lives.
                        this.Image = Image.FromFile(ImagePath);
                    }
                    else
                    {
                        if (MissingImage != null)
                        {
                            MissingImage(this, new PathEventArgs(ImagePath));
                        }
                        this.validImagePath = false;
                    }
                }
            }
            if (this.Image != null)
            {
                SetPreferredSize();
                DrawImage(e.Graphics, this.Image);
            }
            // Clears any transform left by the rotated draw before later elements paint.
            e.Graphics.ResetTransform();
        }

        private void DrawImage(Graphics graphics, Image image)
        {
            if (Rotation == 0)
            {
                graphics.DrawImage(image, new Rectangle(this.Location, this.Size));
                return;
            }
            // Rotates around the element's location. The draw rectangle is then shifted into
            // negative coordinates, so the turned image lands back inside the element's bounds.
            // Width and height swap for quarter turns 1 and 3.
            graphics.TranslateTransform(this.Location.X, this.Location.Y);
            graphics.RotateTransform(this.Rotation * 90);
            int newWidth = this.Size.Width;
            int newHeigth = this.Size.Height;
            if (Rotation == 3 || Rotation == 1)
            {
                newWidth = this.Size.Height;
                newHeigth = this.Size.Width;
            }
            int newX = 0;
            if (Rotation == 3 || Rotation == 2)
            {
                newX -= newWidth;
            }
            int newY = 0;
            if (Rotation == 1 || Rotation == 2)
            {
                newY -= newHeigth;
            }
            graphics.DrawImage(image, new Rectangle(newX, newY, newWidth, newHeigth));
            // The reverse order from the setup, translate and then rotate, does not exactly undo
            // it, so OnPaint's ResetTransform is the step that restores the graphics state.
            graphics.TranslateTransform(-this.Location.X, -this.Location.Y);
            graphics.RotateTransform(this.Rotation * -1 * 90);
        }

        internal override void SetPreferredSize()
        {
            base.SetPreferredSize();
            this.PreferredSize = new System.Drawing.Size(this.PictureSize, this.PictureSize);
        }

        /// <summary>
        /// Overrided Dispose method.
        /// </summary>
        /// <param name="disposing">True to release managed resources.</param>
        protected override void Dispose(bool disposing)
        {
            // Returns early once disposed, so the image is not disposed twice.
            if (this.disposed)
            {
                return;
            }
            if (disposing)
            {
                if (this.Image != null)
                {
                    // Free other state (managed objects).
                    this.Image.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion

        #region events

        /// <summary>Event fired if the image path doesn't exist.
        /// </summary>
        public event EventHandler<PathEventArgs> MissingImage;

        #endregion

        #region private fields

        private bool validImagePath;
        private string imagePath;
        private Image _Image;
        private int pictureSize;
        private byte _Rotation;

        #endregion
    }
}
