namespace TwinCAT.Measurement.Charting.Open_GL
{
    using SharpGL;
    using SharpGL.SceneGraph.Assets;

    public class DashedMaterial : Material
    {
        public DashedMaterial()
        {
            // Shifting 0xFFFF right by 8 gives 0x00FF: eight pixels drawn, then eight left blank,
            // along each line.
            Pattern = (ushort.MaxValue >> 8);
        }

        public ushort Pattern { get; set; }

        /// <summary>Pushes the specified graphics context onto a container stack.</summary>
        /// <param name="gl">The graphics context.</param>
        public override void Push(OpenGL gl)
        {
            base.Push(gl);
            // Stippling is switched on after the base push so that it applies only while this
            // material is pushed.
            gl.Enable(OpenGL.GL_LINE_STIPPLE);

            gl.LineStipple(1, Pattern);
        }

        /// <summary>Pops the topmost container off of the container stack.</summary>
        /// <param name="gl">The graphics context.</param>
        public override void Pop(OpenGL gl)
        {
            base.Pop(gl);
            gl.Disable(OpenGL.GL_LINE_STIPPLE);
            // After the pop the pattern is set back to all bits on, so lines drawn later are solid
            // even if stippling is switched on again.
            gl.LineStipple(1, ushort.MaxValue);
        }
    }
}
