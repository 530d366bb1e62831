// Stand-in for Managed DirectX 1.1 (Microsoft.DirectX.Direct3D.dll): the device, its adapters,
// settings and render states. No GPU is used: the device keeps the states, transforms and
// material that it is given, and its back buffer is a bitmap that Clear fills; primitives are
// not rasterised.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Microsoft.DirectX
{
    public class DirectXException : ApplicationException
    {
        public DirectXException(string message) : base(message) { }
    }
}

namespace Microsoft.DirectX.Direct3D
{
    public class GraphicsException : DirectXException
    {
        public GraphicsException(string message) : base(message) { }
    }

    public class DeviceLostException : GraphicsException
    {
        public DeviceLostException() : base("The device is lost.") { }
    }

    public class NotAvailableException : GraphicsException
    {
        public NotAvailableException() : base("The requested feature is not available.") { }
    }

    public class OutOfVideoMemoryException : GraphicsException
    {
        public OutOfVideoMemoryException() : base("Out of video memory.") { }
    }

    public enum ResultCode
    {
        Success = 0,
        DeviceLost = unchecked((int)0x88760868),
        DeviceNotReset = unchecked((int)0x88760869),
    }

    public enum DeviceType { Hardware = 1, Reference = 2, Software = 3 }

    [Flags]
    public enum CreateFlags
    {
        FpuPreserve = 0x2,
        MultiThreaded = 0x4,
        SoftwareVertexProcessing = 0x20,
        HardwareVertexProcessing = 0x40,
    }

    public enum Format { Unknown = 0, A8R8G8B8 = 21, X8R8G8B8 = 22 }

    public enum SwapEffect { Discard = 1, Flip = 2, Copy = 3 }

    public enum BackBufferType { Mono = 0 }

    [Flags]
    public enum ClearFlags { Target = 1, ZBuffer = 2, Stencil = 4 }

    public enum Cull { None = 1, Clockwise = 2, CounterClockwise = 3 }

    public enum ShadeMode { Flat = 1, Gouraud = 2 }

    public enum Blend { Zero = 1, One = 2, SourceAlpha = 5, InvSourceAlpha = 6 }

    public enum ColorSource { Material = 0, Color1 = 1, Color2 = 2 }

    public enum PrimitiveType { PointList = 1, LineList = 2, LineStrip = 3, TriangleList = 4, TriangleStrip = 5, TriangleFan = 6 }

    [Flags]
    public enum VertexFormats { None = 0, Position = 0x2, Diffuse = 0x40 }

    public class PresentParameters
    {
        public bool Windowed;
        public SwapEffect SwapEffect;
        public int BackBufferWidth;
        public int BackBufferHeight;
        public Format BackBufferFormat;
    }

    public class DeviceCaps
    {
        public bool SupportsHardwareTransformAndLight { get { return true; } }
    }

    public class Caps
    {
        private readonly DeviceCaps deviceCaps = new DeviceCaps();
        public DeviceCaps DeviceCaps { get { return deviceCaps; } }
    }

    public class AdapterDetails
    {
        public string Description { get { return "Stand-in adapter"; } }
        public override string ToString() { return Description; }
    }

    public class AdapterInformation
    {
        private readonly AdapterDetails information = new AdapterDetails();
        public AdapterDetails Information { get { return information; } }
    }

    public class AdapterListCollection
    {
        private readonly AdapterInformation[] adapters = { new AdapterInformation() };
        public int Count { get { return adapters.Length; } }
        public AdapterInformation this[int index] { get { return adapters[index]; } }
    }

    /// <summary>One adapter, with hardware vertex processing, for any format.</summary>
    public static class Manager
    {
        private static readonly AdapterListCollection adapters = new AdapterListCollection();
        public static AdapterListCollection Adapters { get { return adapters; } }

        public static bool CheckDeviceType(int adapter, DeviceType checkType, Format displayFormat, Format backBufferFormat, bool windowed)
        {
            return adapter >= 0 && adapter < adapters.Count;
        }

        public static Caps GetDeviceCaps(int adapter, DeviceType deviceType)
        {
            return new Caps();
        }
    }

    /// <summary>The render states that the device is given.</summary>
    public class RenderStateManager
    {
        public Cull CullMode = Cull.CounterClockwise;
        public ShadeMode ShadeMode = ShadeMode.Gouraud;
        public bool ZBufferEnable = true;
        public bool AlphaTestEnable;
        public bool DitherEnable;
        public bool PointSpriteEnable;
        public bool PointScaleEnable;
        public bool AlphaBlendEnable;
        public bool Lighting = true;
        public float PointSize = 1f;
        public Blend SourceBlend = Blend.One;
        public Blend DestinationBlend = Blend.Zero;
        public ColorSource AmbientMaterialSource = ColorSource.Material;
        public Color Ambient = Color.Black;
    }

    /// <summary>The world, view and projection matrices that the device is given.</summary>
    public class Transforms
    {
        public Matrix World = Matrix.Identity;
        public Matrix View = Matrix.Identity;
        public Matrix Projection = Matrix.Identity;
    }

    public struct Material
    {
        public Color Ambient;
        public Color Diffuse;
        public Color Emissive;
    }

    public class Device : IDisposable
    {
        private readonly Control renderWindow;
        private PresentParameters presentParameters;
        private Surface backBuffer;

        public Device(int adapter, DeviceType deviceType, Control renderWindow, CreateFlags behaviorFlags, params PresentParameters[] presentationParameters)
        {
            this.renderWindow = renderWindow;
            this.presentParameters = presentationParameters[0];
            this.backBuffer = new Surface(this, BackBufferSize());
            RenderState = new RenderStateManager();
            Transform = new Transforms();
            renderWindow.Resize += RenderWindow_Resize;
        }

        public event EventHandler DeviceLost;
        public event EventHandler DeviceReset;
        public event CancelEventHandler DeviceResizing;

        public bool Disposed { get; private set; }
        public RenderStateManager RenderState { get; private set; }
        public Transforms Transform { get; private set; }
        public Material Material { get; set; }
        public VertexFormats VertexFormat { get; set; }
        public Rectangle ScissorRectangle { get; set; }

        private Size BackBufferSize()
        {
            int width = presentParameters.BackBufferWidth > 0 ? presentParameters.BackBufferWidth : renderWindow.ClientSize.Width;
            int height = presentParameters.BackBufferHeight > 0 ? presentParameters.BackBufferHeight : renderWindow.ClientSize.Height;
            return new Size(Math.Max(1, width), Math.Max(1, height));
        }

        private void RenderWindow_Resize(object sender, EventArgs e)
        {
            if (Disposed)
                return;
            var args = new CancelEventArgs();
            DeviceResizing?.Invoke(this, args);
            if (!args.Cancel)
                Reset(presentParameters);
        }

        public bool CheckCooperativeLevel(out int result)
        {
            result = Disposed ? (int)ResultCode.DeviceLost : (int)ResultCode.Success;
            return result == (int)ResultCode.Success;
        }

        public void Reset(params PresentParameters[] presentationParameters)
        {
            ThrowIfDisposed();
            presentParameters = presentationParameters[0];
            backBuffer.Dispose();
            backBuffer = new Surface(this, BackBufferSize());
            ScissorRectangle = new Rectangle(Point.Empty, backBuffer.Size);
            DeviceReset?.Invoke(this, EventArgs.Empty);
        }

        public void Clear(ClearFlags flags, Color color, float zdepth, int stencil)
        {
            ThrowIfDisposed();
            if ((flags & ClearFlags.Target) == ClearFlags.Target)
                backBuffer.Fill(color);
        }

        public void BeginScene()
        {
            ThrowIfDisposed();
        }

        public void EndScene()
        {
        }

        public void Present()
        {
            ThrowIfDisposed();
        }

        public void SetStreamSource(int streamNumber, VertexBuffer streamData, int offsetInBytes)
        {
            ThrowIfDisposed();
        }

        public void DrawPrimitives(PrimitiveType primitiveType, int startVertex, int primitiveCount)
        {
            ThrowIfDisposed();
        }

        public Surface GetBackBuffer(int swapChain, int backBuffer, BackBufferType backBufferType)
        {
            ThrowIfDisposed();
            return this.backBuffer;
        }

        private void ThrowIfDisposed()
        {
            if (Disposed)
                throw new DeviceLostException();
        }

        public void Dispose()
        {
            if (Disposed)
                return;
            renderWindow.Resize -= RenderWindow_Resize;
            backBuffer.Dispose();
            Disposed = true;
        }
    }
}
