/*
 * Shows a GDI+ bitmap as a background image on a Direct3D device by copying its pixels into a
 * managed texture and drawing it with a sprite. Setting a picture disposes the previous bitmap and
 * uploads the new pixels. The sprite and texture are built from the parent canvas's device, are
 * rebuilt by Reset, and are built lazily by Render if the device was missing earlier. Picture
 * changes, Init and Render all take one lock, so an upload and a draw do not overlap. Render
 * scales the picture to fit the device's scissor rectangle and centres it there.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX;

namespace TwinCAT.Scope2.Charting.ChartControlLib_DX
{
    class PictureViewer : IDisposable
    {
        private Texture texture;
        private Sprite backgroundImage;
        private int _PictureWidth;
        private int _PictureHeight;
        private DxChartCanvas parentCanvas;
        /// <summary>
        /// Guards the picture, texture and sprite so that uploading and drawing never run at once;
        /// Init is called while the lock is already held, which works because the Monitor lock is
        /// re-entrant.
        /// </summary>
        private readonly object drawObjectLock = new object();
        private Bitmap _picture;

        public PictureViewer(DxChartCanvas canvas)
        {
            parentCanvas = canvas;
            Init();
        }

        public DxChartCanvas ParentCanvas { get { return parentCanvas; } }

        public Bitmap Picture
        {
            set
            {
                lock (drawObjectLock)
                {
                    if (_picture != value)
                    {
                        // The viewer owns each assigned bitmap: the one being replaced is disposed
                        // here, so callers must not keep using it.
                        if (_picture != null) _picture.Dispose();
                        _picture = value;
                        OnPictureChanged();
                    }
                }
            }
            get
            {
                return _picture;
            }
        }

        public event EventHandler PictureChanged;
        protected internal virtual void OnPictureChanged()
        {
            // The event is raised before the texture is updated, so handlers still see the old
            // texture contents.
            if (PictureChanged != null)
                PictureChanged.Invoke(this, EventArgs.Empty);

            if (backgroundImage != null && Picture != null)
            {
                // access picture properties here
                _PictureWidth = Picture.Width;
                _PictureHeight = Picture.Height;
                if (texture != null && !texture.Disposed)
                {
                    SurfaceDescription desc = texture.GetLevelDescription(0);
                    // An existing texture is kept only if its level 0 is at least as large as the
                    // new picture; a smaller one is disposed so that it is recreated below.
                    if (desc.Width < Picture.Width || desc.Height < Picture.Height)
                        texture.Dispose();
                }
                // Without a device no texture can be created, so a disposed texture stays disposed
                // and the copy below is skipped.
                if(backgroundImage.Device !=null)
                { 
                    if (texture == null || texture.Disposed)
                    {
                        // The texture is created from the picture and then reused while it is large
                        // enough. Later pictures are only copied into it.
                        texture = new Texture(backgroundImage.Device, Picture, Usage.None, Pool.Managed);
                    }
                }
                if (texture != null && !texture.Disposed)
                {
                    int pitch;
                    GraphicsStream stream = texture.LockRectangle(0, LockFlags.None, out pitch);
                    BitmapData data = Picture.LockBits(new Rectangle(0, 0, Picture.Width, Picture.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                    unsafe
                    {
                        // Pitch and Stride are in bytes, so dividing them by 4 turns a row offset
                        // into an index of 32-bit pixels; the texture rows may be wider than the
                        // bitmap rows.
                        uint* byte1 = (uint*)stream.InternalDataPointer;
                        uint* byte2 = (uint*)data.Scan0.ToPointer();
                        // Copies Width*Height 32-bit ARGB pixels row by row from the
                        // bitmap into texture level 0.
                        for (int y = 0; y < data.Height; y++)
                        {
                            for (int x = 0; x < data.Width; x++)
                                byte1[y * (pitch / 4) + x] = byte2[y * (data.Stride / 4) + x];
                        }
                    }
                    texture.UnlockRectangle(0);
                    Picture.UnlockBits(data);
                }
            }
            else
            {
                // With no sprite or no picture there is nothing to draw, so the texture is
                // released and Render returns early.
                if (texture != null)
                    texture.Dispose();
                texture = null;
            }
        }

        /// <summary>
        /// Disposes the sprite and texture and builds them again against the canvas's current
        /// device, uploading the current picture again.
        /// </summary>
        internal void Reset()
        {
            if (texture != null)
            {
                if (!texture.Disposed)
                    texture.Dispose();
                texture = null;
            }
            if (backgroundImage != null)
            {
                if (!backgroundImage.Disposed)
                    backgroundImage.Dispose();
                backgroundImage = null;
            }
            Init();
        }

        private void Init()
        {
            // With no device the sprite stays null; Render calls Init again on each frame until a
            // device exists.
            if (parentCanvas == null || parentCanvas.Device == null)
                return;
            backgroundImage = new Sprite(parentCanvas.Device);

            lock (drawObjectLock)
            {
                OnPictureChanged();
            }
        }

        internal void Render()
        {
            lock (drawObjectLock)
            {
                if (ParentCanvas.Device == null)
                    return;

                if (backgroundImage == null)
                {
                    Init();
                }

                if (backgroundImage == null)
                    return;

                if (texture == null)
                    return;

                backgroundImage.Begin(SpriteFlags.None);

                // rate to fit picture to target rect
                int deltaY = _PictureHeight - backgroundImage.Device.ScissorRectangle.Height;
                int deltaX = _PictureWidth - backgroundImage.Device.ScissorRectangle.Width;
                float rate = 0;
                // The picture is scaled by the axis that overflows the target the most. For
                // example, an 800x600 picture in a 400x400 scissor rectangle gives deltaY 200 and
                // deltaX 400, so rate = 400/800 = 0.5 and the picture is drawn at 400x300.
                if (deltaY >= deltaX)
                {
                    rate = (float)backgroundImage.Device.ScissorRectangle.Height / (float)_PictureHeight;
                }
                else
                {
                    rate = (float)backgroundImage.Device.ScissorRectangle.Width / (float)_PictureWidth;
                }

                // translation to move picture to center of target rect
                Vector3 translation = new Vector3(
                    (int)(backgroundImage.Device.ScissorRectangle.Width / 2 - _PictureWidth * rate / 2f) / rate,
                    (int)(backgroundImage.Device.ScissorRectangle.Height / 2 - _PictureHeight * rate / 2f) / rate,
                    0);

                // The sprite transform also scales the draw position, which is why the translation
                // above is divided by rate. In the example, the y offset is (200 - 150) / 0.5 =
                // 100, which is drawn at 50 pixels, centring the 300-pixel-high picture.
                Matrix newMat = Matrix.Scaling(rate, rate, 0);
                backgroundImage.Transform = newMat;

                backgroundImage.Draw(texture,
                    new Rectangle(0, 0, _PictureWidth, _PictureHeight),
                    new Vector3(0, 0, 0),
                    translation,
                    Color.White);
 
                backgroundImage.End();
            }
        }

        #region IDisposable implementation

        /// <summary>
        /// Set even when the call comes from the finalizer, and a second call does nothing.
        /// </summary>
        protected bool disposed;
        public bool Disposed
        {
            get { return this.disposed; }
        }
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    // Managed resources are released only on an explicit Dispose; the finalizer
                    // path skips them.
                    if (Picture != null)
                        Picture.Dispose();
                    if (texture != null)
                        texture.Dispose();
                    if (backgroundImage != null)
                        backgroundImage.Dispose();
                }
            }
            this.disposed = true;
        }

        ~PictureViewer()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion IDisposable implementation

    }
}
