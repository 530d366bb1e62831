// Stand-in for Managed DirectX 1.1 (Microsoft.DirectX.Direct3DX.dll): the line, sprite and font
// helpers. They keep the settings that they are given; what they draw is not rasterised.
using System;
using System.Drawing;

namespace Microsoft.DirectX.Direct3D
{
    [Flags]
    public enum SpriteFlags { None = 0, AlphaBlend = 0x10 }

    public class Line : Resource
    {
        public Line(Device device) : base(device)
        {
            Width = 1f;
            Pattern = -1;
            PatternScale = 1f;
        }

        public float Width { get; set; }
        public bool Antialias { get; set; }
        public int Pattern { get; set; }
        public float PatternScale { get; set; }
        public bool GlLines { get; set; }

        public void DrawTransform(Vector3[] vertexList, Matrix transform, Color color)
        {
            if (Disposed)
                throw new InvalidOperationException("The line is disposed.");
        }
    }

    public class Sprite : Resource
    {
        public Sprite(Device device) : base(device)
        {
            Transform = Matrix.Identity;
        }

        public Matrix Transform { get; set; }

        public void Begin(SpriteFlags flags)
        {
        }

        public void Draw(Texture srcTexture, Rectangle srcRectangle, Vector3 center, Vector3 position, Color color)
        {
        }

        public void Draw2D(Texture srcTexture, Point rotationCenter, float rotationAngle, Point position, Color color)
        {
        }

        public void End()
        {
        }
    }

    public class Font : Resource
    {
        private readonly System.Drawing.Font font;

        public Font(Device device, System.Drawing.Font font) : base(device)
        {
            this.font = font;
        }

        /// <summary>Returns the height of the text, in pixels.</summary>
        public int DrawText(Sprite sprite, string text, int x, int y, Color color)
        {
            return string.IsNullOrEmpty(text) ? 0 : font.Height * text.Split('\n').Length;
        }
    }
}
