// Stand-in for WPF's PresentationCore at run time under Mono, which has no WPF (the projects compile against
// the real one): the visibility, image and cursor types that the drive manager's view models (009) hold in
// fields or read. They keep what they are given; nothing is drawn and no cursor is shown.
namespace System.Windows
{
    public enum Visibility
    {
        Visible = 0,
        Hidden = 1,
        Collapsed = 2,
    }
}

namespace System.Windows.Media.Animation
{
    /// <summary>Not freezable here: Mono's WindowsBase cannot freeze (its Freeze throws).</summary>
    public abstract class Animatable : Freezable
    {
        protected override bool FreezeCore(bool isChecking) => false;
    }
}

namespace System.Windows.Media
{
    public abstract class ImageSource : Animation.Animatable { }
}
