// Stand-in for the SandDock docking library (TD.SandDock.Rendering): the renderer that the manager
// draws its strips with; it keeps the colours it is given.
using System;
using System.Drawing;

namespace TD.SandDock.Rendering
{
    public enum BorderStyle
    {
        None,
        Flat,
        RaisedThin,
        RaisedThick,
        SunkenThin,
        SunkenThick
    }

    public abstract class RendererBase : IDisposable
    {
        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            IsDisposed = true;
        }
    }

    public class WhidbeyRenderer : RendererBase
    {
        public Color DocumentStripBackgroundColor1 { get; set; } = SystemColors.Control;

        public Color DocumentStripBackgroundColor2 { get; set; } = SystemColors.Control;
    }
}
