namespace TwinCAT.Measurement.Scope.Control
{
    using System.Drawing;
    using System.Drawing.Drawing2D;

    /// <summary>
    /// The tab renderer of the project panels: the document tabs and strip in the colours of the panel
    /// (see <see cref="ScopeProjectBasePanel.UpdateColor"/>).
    /// </summary>
    public class CustomRenderer : TD.SandDock.Rendering.WhidbeyRenderer
    {
        public Color DocumentHotTabInnerBorder { get; set; }
        public Color DocumentHotTabOuterBorder { get; set; }
        public ColorBlend DocumentHotTabBackground { get; set; }
        public Color DocumentNormalTabInnerBorder { get; set; }
        public Color DocumentNormalTabOuterBorder { get; set; }
        public ColorBlend DocumentNormalTabBackground { get; set; }
        public Color DocumentSelectedTabInnerBorder { get; set; }
        public Color DocumentSelectedTabOuterBorder { get; set; }
        public ColorBlend DocumentSelectedTabBackground { get; set; }
        public Color DocumentStripBorder { get; set; }
        public ColorBlend DocumentContainerBackground { get; set; }
        public Color TextColor { get; set; }
    }
}
