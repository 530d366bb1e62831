// Stand-in for SharpGL's scene graph (SharpGL.SceneGraph.dll): vertices, materials, scene
// elements with their children, object spaces with their transformations, and the primitives
// used as caps. Materials and transformations are applied to the context's state; the primitives
// draw nothing.
using System;
using System.Collections.Generic;
using System.Drawing;
using SharpGL.SceneGraph.Assets;
using SharpGL.SceneGraph.Core;
using SharpGL.SceneGraph.Transformations;

namespace SharpGL.SceneGraph
{
    public struct Vertex
    {
        public Vertex(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public Vertex(Vertex vertex) : this(vertex.X, vertex.Y, vertex.Z) { }

        public float X { get; set; }
        public float Y { get; set; }
        public float Z { get; set; }

        public void Normalize()
        {
            float length = (float)Math.Sqrt(X * X + Y * Y + Z * Z);
            if (length == 0)
                return;
            X /= length;
            Y /= length;
            Z /= length;
        }

        public static Vertex operator -(Vertex lhs, Vertex rhs)
        {
            return new Vertex(lhs.X - rhs.X, lhs.Y - rhs.Y, lhs.Z - rhs.Z);
        }

        public static Vertex operator *(Vertex lhs, float rhs)
        {
            return new Vertex(lhs.X * rhs, lhs.Y * rhs, lhs.Z * rhs);
        }

        public static implicit operator float[](Vertex v)
        {
            return new[] { v.X, v.Y, v.Z };
        }
    }
}

namespace SharpGL.SceneGraph.Assets
{
    public class Material
    {
        public Color Emission { get; set; }

        /// <summary>Saves the attributes and makes the emission the current colour.</summary>
        public virtual void Push(OpenGL gl)
        {
            gl.PushAttrib(OpenGL.GL_LIGHTING_BIT | OpenGL.GL_CURRENT_BIT);
            // Only the emission is set, and as the current colour; SharpGL's Material also holds
            // ambient, diffuse, specular and shininess and sets them with glMaterial.
            gl.Color(Emission.R / 255f, Emission.G / 255f, Emission.B / 255f, Emission.A / 255f);
        }

        public virtual void Pop(OpenGL gl)
        {
            gl.PopAttrib();
        }
    }
}

namespace SharpGL.SceneGraph.Core
{
    public enum RenderMode
    {
        Design, Render, HitTest
    }

    public interface IRenderable
    {
        void Render(OpenGL gl, RenderMode renderMode);
    }

    public interface IHasMaterial
    {
        Material Material { get; set; }
    }

    public interface IHasObjectSpace
    {
        LinearTransformation Transformation { get; }
        void PushObjectSpace(OpenGL gl);
        void PopObjectSpace(OpenGL gl);
    }

    public class SceneElement
    {
        private readonly List<SceneElement> children = new List<SceneElement>();

        public string Name { get; set; }
        public bool IsEnabled { get; set; } = true;
        public SceneElement Parent { get; private set; }
        public IList<SceneElement> Children { get { return children.AsReadOnly(); } }

        public void AddChild(SceneElement child)
        {
            child.Parent = this;
            children.Add(child);
        }

        public void RemoveChild(SceneElement child)
        {
            if (children.Remove(child))
                child.Parent = null;
        }
    }
}

namespace SharpGL.SceneGraph.Transformations
{
    public class LinearTransformation
    {
        public float TranslateX { get; set; }
        public float TranslateY { get; set; }
        public float TranslateZ { get; set; }
        public float ScaleX { get; set; } = 1;
        public float ScaleY { get; set; } = 1;
        public float ScaleZ { get; set; } = 1;

        public void Transform(OpenGL gl)
        {
            gl.Translate(TranslateX, TranslateY, TranslateZ);
            gl.Scale(ScaleX, ScaleY, ScaleZ);
        }
    }
}

namespace SharpGL.SceneGraph.Helpers
{
    public class HasObjectSpaceHelper
    {
        public LinearTransformation Transformation { get; } = new LinearTransformation();

        public void PushObjectSpace(OpenGL gl)
        {
            gl.PushMatrix();
            Transformation.Transform(gl);
        }

        public void PopObjectSpace(OpenGL gl)
        {
            gl.PopMatrix();
        }
    }
}

namespace SharpGL.SceneGraph.Primitives
{
    /// <summary>
    /// SharpGL's Cube and Sphere render themselves; these implement no IRenderable and draw
    /// nothing.
    /// </summary>
    public class Cube : SceneElement, IHasMaterial
    {
        public Material Material { get; set; }
    }
}

namespace SharpGL.SceneGraph.Quadrics
{
    public class Sphere : SceneElement, IHasMaterial
    {
        public Material Material { get; set; }
    }
}
