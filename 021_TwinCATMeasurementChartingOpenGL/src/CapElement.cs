namespace TwinCAT.Measurement.Charting.Open_GL
{
    /// <summary>
    /// Marker drawn at the start or end of a graph. Its shape is chosen by Mode, and the shape
    /// element is attached as a child that shares this element's Material. It is placed at Position
    /// and scaled by CapSize.
    /// </summary>
    public class CapElement : SharpGL.SceneGraph.Core.SceneElement, SharpGL.SceneGraph.Core.IHasMaterial, SharpGL.SceneGraph.Core.IHasObjectSpace
    {
        /// <summary>
        /// Position is where the cap is placed, and Last is the neighbouring point used to aim a
        /// cylinder cap. Both stay default until SetVertex is called.
        /// </summary>
        SharpGL.SceneGraph.Vertex Position; SharpGL.SceneGraph.Vertex Last;

        public CapElement()
        {
            hasObjectSpaceHelper = new SharpGL.SceneGraph.Helpers.HasObjectSpaceHelper();

            //setup the material
            this.Material = new SharpGL.SceneGraph.Assets.Material
            {
                Emission = System.Drawing.Color.Plum
            };


            // _Mode already defaults to None, so this assignment passes the equality check and
            // creates no element. Element stays null until Mode changes.
            Mode = TwinCAT.Scope2.Charting.ChartingBase.Chart3D.CapMode.None;
            // This setter runs OnCapSizeChanged, so the initial scale is 50 on every axis.
            CapSize = 1;
        }

        private TwinCAT.Scope2.Charting.ChartingBase.Chart3D.CapMode _Mode;
        public TwinCAT.Scope2.Charting.ChartingBase.Chart3D.CapMode Mode
        {
            get { return _Mode; }
            set
            {
                if (_Mode != value)
                {
                    _Mode = value;
                    OnModeChanged();
                }
            }
        }

        /// <summary>
        /// Every mode change builds a fresh element, and the Element setter detaches the old one. A
        /// cylinder is built from the vertices set by the last SetVertex call.
        /// </summary>
        private void OnModeChanged()
        {
            switch (Mode)
            {
                case TwinCAT.Scope2.Charting.ChartingBase.Chart3D.CapMode.Triangle:
                    { Element = new CustomCylinder(Position, Last); break; }
                case TwinCAT.Scope2.Charting.ChartingBase.Chart3D.CapMode.Square:
                    { Element = new SharpGL.SceneGraph.Primitives.Cube(); break; }
                case TwinCAT.Scope2.Charting.ChartingBase.Chart3D.CapMode.Circle:
                    { Element = new SharpGL.SceneGraph.Quadrics.Sphere(); break; }
                case TwinCAT.Scope2.Charting.ChartingBase.Chart3D.CapMode.None:
                default:
                    { Element = null; break; }
            }
        }

        private float _CapSize;
        public float CapSize
        {
            get { return _CapSize; }
            set
            {
                // The equality check runs before the clamp. Setting 0 or a negative value while
                // the size is already 1 therefore changes nothing, and otherwise the size becomes
                // 1.
                if (value != _CapSize)
                {
                    if (value <= 0)
                        value = 1;

                    _CapSize = value;
                    OnCapSizeChanged();
                }
            }
        }
        private void OnCapSizeChanged()
        {
            // The primitives are drawn at unit size, so a CapSize of 2 gives a scale of 100 on
            // each axis.
            Transformation.ScaleX = CapSize * 50;
            Transformation.ScaleY = CapSize * 50;
            Transformation.ScaleZ = CapSize * 50;
        }

        private bool _ShowCap;
        public bool ShowCap
        {
            get
            {
                return _ShowCap;
            }
            set
            {
                if (value != _ShowCap)
                {
                    _ShowCap = value;
                    OnShowCapChanged();
                }
            }
        }
        private void OnShowCapChanged()
        {
            // Element may be null, for example when Mode is None. The stored ShowCap value is then
            // applied later, in OnElementChanged.
            if (Element != null)
            {
                Element.IsEnabled = this.ShowCap;
            }
        }

        private SharpGL.SceneGraph.Core.SceneElement _Element;
        public SharpGL.SceneGraph.Core.SceneElement Element
        {
            get
            {
                return _Element;
            }
            private set
            {
                if (value != _Element)
                {
                    if (_Element != null)
                    {
                        OnBeforeElementChanged();
                    }

                    _Element = value;
                    OnElementChanged();
                }
            }
        }
        /// <summary>
        /// The outgoing element is unlinked from the shared Material and removed as a child before
        /// it is replaced.
        /// </summary>
        private void OnBeforeElementChanged()
        {
            SharpGL.SceneGraph.Core.IHasMaterial material = Element as SharpGL.SceneGraph.Core.IHasMaterial;
            if (material != null)
            {
                material.Material = null;
            }

            RemoveChild(Element);
        }
        /// <summary>
        /// The new element takes the shared Material and the current ShowCap state, so it matches
        /// the cap's settings the moment it is attached.
        /// </summary>
        private void OnElementChanged()
        {
            if (Element != null)
            {
                SharpGL.SceneGraph.Core.IHasMaterial material = Element as SharpGL.SceneGraph.Core.IHasMaterial;
                if (material != null)
                {
                    material.Material = this.Material;
                }
                Element.IsEnabled = ShowCap;
                AddChild(Element);
            }
        }

        public SharpGL.SceneGraph.Assets.Material Material { get; set; }

        public SharpGL.SceneGraph.Transformations.LinearTransformation Transformation
        {
            get { return hasObjectSpaceHelper.Transformation; }
        }

        private readonly SharpGL.SceneGraph.Helpers.HasObjectSpaceHelper hasObjectSpaceHelper;

        #region IHasObjectSpace Members

        public void PushObjectSpace(SharpGL.OpenGL gl)
        {
            hasObjectSpaceHelper.PushObjectSpace(gl);
        }

        public void PopObjectSpace(SharpGL.OpenGL gl)
        {
            hasObjectSpaceHelper.PopObjectSpace(gl);
        }

        #endregion

        /// <summary>
        /// Only the translation follows Position. The scale is set separately through CapSize.
        /// </summary>
        private void CalculateTranslatation()
        {
            Transformation.TranslateX = Position.X;
            Transformation.TranslateY = Position.Y;
            Transformation.TranslateZ = Position.Z;
        }

        private void SetCylinderPoints()
        {
            CustomCylinder cylinder = Element as CustomCylinder;
            if (cylinder != null)
            {
                cylinder.SetDifference(Position, Last);
            }
        }

        /// <summary>
        /// Moves the cap to Position. If the current element is a cylinder, it is also re-aimed
        /// along the normalised direction from Last to Position.
        /// </summary>
        internal void SetVertex(SharpGL.SceneGraph.Vertex Position, SharpGL.SceneGraph.Vertex Last)
        {
            this.Position = Position;
            this.Last = Last;

            CalculateTranslatation();

            SetCylinderPoints();
        }
    }
}
