// Stand-in for SharpGL (SharpGL.dll): a vertex buffer object. It keeps the data set into it.
using System;

namespace SharpGL.VertexBuffers
{
    public class VertexBuffer
    {
        private bool created;
        private bool bound;

        public float[] Data { get; private set; } = new float[0];

        public void Create(OpenGL gl)
        {
            created = true;
        }

        public bool IsCreated()
        {
            return created;
        }

        public void Bind(OpenGL gl)
        {
            bound = true;
        }

        public void Unbind(OpenGL gl)
        {
            bound = false;
        }

        public void SetData(OpenGL gl, uint attributeIndex, float[] rawData, bool isNormalised, int stride)
        {
            if (!created || !bound)
                throw new InvalidOperationException("The vertex buffer is not created and bound.");
            // Only copies; SharpGL uploads it with glBufferData.
            Data = (float[])rawData.Clone();
        }
    }
}
