using SharpGL;
using SharpGL.SceneGraph.Core;
using SharpGL.SceneGraph.Helpers;
using SharpGL.SceneGraph.Transformations;

namespace TwinCAT.Measurement.Charting.Open_GL
{
    /// <summary>
    /// Scene element whose children are given in the value space of the graphs (0 to 10000 on each
    /// axis, as the graphs transform their values); its object space scales that onto the box of
    /// the axes (0 to 10).
    /// </summary>
    public class ValueScaleSceneElement : SceneElement, IHasObjectSpace
    {
        private readonly HasObjectSpaceHelper hasObjectSpaceHelper = new HasObjectSpaceHelper();

        public ValueScaleSceneElement()
        {
            float scale = (float)(OpenGLConstants.DataRangeMaxDouble / OpenGLConstants.ValueRange);
            Transformation.ScaleX = scale;
            Transformation.ScaleY = scale;
            Transformation.ScaleZ = scale;
        }

        public LinearTransformation Transformation
        {
            get { return hasObjectSpaceHelper.Transformation; }
        }

        public void PushObjectSpace(OpenGL gl)
        {
            hasObjectSpaceHelper.PushObjectSpace(gl);
        }

        public void PopObjectSpace(OpenGL gl)
        {
            hasObjectSpaceHelper.PopObjectSpace(gl);
        }
    }
}
