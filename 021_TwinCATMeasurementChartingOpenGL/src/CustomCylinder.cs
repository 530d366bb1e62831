namespace TwinCAT.Measurement.Charting.Open_GL
{
    /// <summary>
    /// Cone-like shape built around a unit direction DiffVertex. A ring of 16 unit vectors
    /// perpendicular to that direction is fanned from the origin and from the tip at DiffVertex *
    /// 2.
    /// </summary>
    public class CustomCylinder : SharpGL.SceneGraph.Core.SceneElement, SharpGL.SceneGraph.Core.IRenderable, SharpGL.SceneGraph.Core.IHasMaterial
    {
        public CustomCylinder(SharpGL.SceneGraph.Vertex Position, SharpGL.SceneGraph.Vertex Last)
        {
            // The ring size is fixed at 16. CalculateVertices fills the first 8 entries and
            // mirrors them into the last 8.
            Vertices = new SharpGL.SceneGraph.Vertex[16];
            SetDifference(Position, Last);
        }

        private SharpGL.SceneGraph.Vertex[] Vertices;

        private SharpGL.SceneGraph.Vertex _DiffVertex;
        public SharpGL.SceneGraph.Vertex DiffVertex
        {
            get { return _DiffVertex; }
            set
            {
                // The ring is rebuilt only when the direction actually changes.
                if (!OpenGLExtension.EqualValue(DiffVertex, value))
                {
                    _DiffVertex = value;
                    OnDiffVertexChanged();
                }
            }
        }
        private void OnDiffVertexChanged()
        {
            CalculateVertices();
        }

        public SharpGL.SceneGraph.Assets.Material Material { get; set; }

        /// <summary>
        /// The perpendicular vectors come from solving D·v = 0 for the axis where |D| is largest,
        /// which keeps that division well away from zero.
        /// </summary>
        private void CalculateVertices()
        {
            SharpGL.SceneGraph.Vertex org = DiffVertex;
            OrthoVertex orthoProc = OrthoVertexX;

            float difX = System.Math.Abs(DiffVertex.X);
            float difY = System.Math.Abs(DiffVertex.Y);
            float difZ = System.Math.Abs(DiffVertex.Z);

            if ((difX >= difY) && (difX >= difZ))
            {
                // A zero direction, such as when Position equals Last, leaves org at (1,0,0).
                // OrthoVertexX still divides by DiffVertex.X, though, not by org.
                if(difX == 0)
                {
                    org = new SharpGL.SceneGraph.Vertex(1, 0, 0);
                }
                orthoProc = OrthoVertexX;
            }
            else if (difY >= difZ)
            {
                orthoProc = OrthoVertexY;
            }
            else
            {
                orthoProc = OrthoVertexZ;
            }
            // The eight fixed (a, b) pairs trace half of a square around the dominant axis, going
            // from (2,0) through (2,2) and (-2,2) to (-2,1). After normalisation they form half a
            // ring.
            Vertices[0] = orthoProc(org, +2f, +0f);
            Vertices[1] = orthoProc(org, +2f, +1f);
            Vertices[2] = orthoProc(org, +2f, +2f);
            Vertices[3] = orthoProc(org, +1f, +2f);
            Vertices[4] = orthoProc(org, +0f, +2f);
            Vertices[5] = orthoProc(org, -1f, +2f);
            Vertices[6] = orthoProc(org, -2f, +2f);
            Vertices[7] = orthoProc(org, -2f, +1f);

            // The second half is the first half negated. For example, Vertices[8] = -Vertices[0],
            // which closes the ring.
            for (int i = 0; i < Vertices.Length / 2; i++)
            {
                Vertices[i + (Vertices.Length / 2)] = new SharpGL.SceneGraph.Vertex(Vertices[i] * -1);
            }
        }

        private delegate SharpGL.SceneGraph.Vertex OrthoVertex(SharpGL.SceneGraph.Vertex org, float V1, float V2);

        private SharpGL.SceneGraph.Vertex OrthoVertexX(SharpGL.SceneGraph.Vertex org, float Y, float Z)
        {
            // The x value is chosen so that DiffVertex·(x, Y, Z) = 0. With D = (1,0,0), x is 0 and
            // the vector lies in the YZ plane.
            float x = ((-DiffVertex.Z * Z) / DiffVertex.X) + ((-DiffVertex.Y * Y) / DiffVertex.X);
            SharpGL.SceneGraph.Vertex vertex = new SharpGL.SceneGraph.Vertex(x, Y, Z);
            vertex.Normalize();
            return vertex;
        }
        private SharpGL.SceneGraph.Vertex OrthoVertexY(SharpGL.SceneGraph.Vertex org, float X, float Z)
        {
            float y = ((-DiffVertex.X * X) / DiffVertex.Y) + ((-DiffVertex.Z * Z) / DiffVertex.Y);
            SharpGL.SceneGraph.Vertex vertex = new SharpGL.SceneGraph.Vertex(X, y, Z);
            vertex.Normalize();
            return vertex;
        }
        private SharpGL.SceneGraph.Vertex OrthoVertexZ(SharpGL.SceneGraph.Vertex org, float X, float Y)
        {
            float z = ((-DiffVertex.X * X) / DiffVertex.Z) + ((-DiffVertex.Y * Y) / DiffVertex.Z);
            SharpGL.SceneGraph.Vertex vertex = new SharpGL.SceneGraph.Vertex(X, Y, z);
            vertex.Normalize();
            return vertex;
        }

        #region IRenderable Members

        public void Render(SharpGL.OpenGL gl, SharpGL.SceneGraph.Core.RenderMode renderMode)
        {
            // When the first ring vertex is all zeros, the ring is treated as empty and nothing is
            // drawn.
            if ((Vertices[0].X != 0) || (Vertices[0].Y != 0) || (Vertices[0].Z != 0))
            {
                gl.Begin(SharpGL.Enumerations.BeginMode.TriangleFan);

                gl.Vertex(new float[] { 0, 0, 0 });
                foreach (SharpGL.SceneGraph.Vertex vertex in Vertices)
                {
                    gl.Vertex(vertex);
                }
                // Repeating the first ring vertex closes the fan.
                gl.Vertex(Vertices[0]);

                gl.End();

                gl.Begin(SharpGL.Enumerations.BeginMode.TriangleFan);


                // This second fan has its apex on the direction axis, two unit lengths out.
                gl.Vertex(DiffVertex * 2);
                foreach (SharpGL.SceneGraph.Vertex vertex in Vertices)
                {
                    gl.Vertex(vertex);
                }
                gl.Vertex(Vertices[0]);

                gl.End();
            }
        }

        #endregion

        /// <summary>
        /// Only the normalised direction from Last to Position is kept. The distance between the
        /// two points does not affect the shape.
        /// </summary>
        public void SetDifference(SharpGL.SceneGraph.Vertex Position, SharpGL.SceneGraph.Vertex Last)
        {
            SharpGL.SceneGraph.Vertex difVertex = Position - Last;
            difVertex.Normalize();

            DiffVertex = difVertex;
        }
    }
}
