namespace TwinCAT.Measurement.Scope.API.Model
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Drawing.Design;
    using System.Linq;
    using TwinCAT.Measurement.ProjectBase;
    using TwinCAT.Measurement.Scope.API.Converter;
    using TwinCAT.Measurement.Scope.API.Properties;

    /// <summary>
    /// A shape drawn through a list of points, open or closed. The points are scaled by a factor
    /// and moved by an offset per axis; offsets and factors can be driven by acquisitions through
    /// property updaters.
    /// </summary>
    public class AngularShape : ScopeShape
    {
        private List<double[]> _points = new List<double[]>();
        private bool _closedShape = true;
        private double _xOffset;
        private double _yOffset;
        /// <summary>
        /// Factors of 1 and offsets of 0 show the points as entered.
        /// </summary>
        private double _xScalefactor = 1.0;
        private double _yScalefactor = 1.0;

        public AngularShape()
        {
            this.Name = Resource.AngularShape_AngularShape_Angular_Shape;
        }

        public AngularShape(AngularShape angularShape)
            : base(angularShape)
        {
        }

        /// <summary>
        /// The points, each scaled and moved by the factors and offsets.
        /// </summary>
        public override ReadOnlyCollection<double[]> ShapePoints
        {
            get
            {
                // Points that are null or have fewer than two values are skipped, and values past
                // the second are ignored. [2, 3] with X factor 2 and X offset 1 becomes [5, 3].
                var points = this._points.Where(x => x != null && x.Length >= 2)
                    .Select(x => new double[] { x[0] * this._xScalefactor + this._xOffset, x[1] * this._yScalefactor + this._yOffset })
                    .ToList();
                // Only three or more points are closed; two points stay a single line. The closing
                // point is the same array as the first.
                if (this._closedShape && points.Count > 2)
                {
                    points.Add(points[0]);
                }
                // The points are computed from the current fields on every read; nothing is
                // cached.
                return new ReadOnlyCollection<double[]>(points);
            }
        }

        [RefreshProperties(RefreshProperties.All)]
        [ResourceDisplayName("AngularShape.Points", null)]
        [ResourceDescription("AngularShape.Points", null)]
        [ResourceCategory("ShapeDefinition", null)]
        [Editor(typeof(DoubleArrayCollectionEditor), typeof(UITypeEditor))]
        public List<double[]> Points
        {
            get { return this._points; }
            set
            {
                // Only a different list instance counts as a change; null is stored as an empty
                // list, so _points is never null.
                if (this._points != value)
                {
                    // The field is assigned inside Apply, between the changing and changed
                    // notifications.
                    this.Change(nameof(Points), this._points, value ?? new List<double[]>(), v => this.Apply(nameof(Points), () => this._points = v));
                }
            }
        }

        [RefreshProperties(RefreshProperties.All)]
        [ResourceDisplayName("AngularShape.ClosedShape", null)]
        [ResourceDescription("AngularShape.ClosedShape", null)]
        [ResourceCategory("ShapeDefinition", null)]
        public bool ClosedShape
        {
            get { return this._closedShape; }
            set { if (this._closedShape != value) this.Change(nameof(ClosedShape), this._closedShape, value, v => this.Apply(nameof(ClosedShape), () => this._closedShape = v)); }
        }

        [ResourceDisplayName("AngularShape.XOffset", null)]
        [ResourceDescription("AngularShape.XOffset", null)]
        [ResourceCategory("ShapeDefinition", null)]
        public double XOffset
        {
            get { return this._xOffset; }
            set { if (this._xOffset != value) this.Change(nameof(XOffset), this._xOffset, value, v => this.Apply(nameof(XOffset), () => this._xOffset = v)); }
        }

        [ResourceDisplayName("AngularShape.YOffset", null)]
        [ResourceDescription("AngularShape.YOffset", null)]
        [ResourceCategory("ShapeDefinition", null)]
        public double YOffset
        {
            get { return this._yOffset; }
            set { if (this._yOffset != value) this.Change(nameof(YOffset), this._yOffset, value, v => this.Apply(nameof(YOffset), () => this._yOffset = v)); }
        }

        [ResourceDisplayName("AngularShape.X-Scalefactor", null)]
        [ResourceDescription("AngularShape.X-Scalefactor", null)]
        [ResourceCategory("ShapeDefinition", null)]
        public double XScalefactor
        {
            get { return this._xScalefactor; }
            set { if (this._xScalefactor != value) this.Change(nameof(XScalefactor), this._xScalefactor, value, v => this.Apply(nameof(XScalefactor), () => this._xScalefactor = v)); }
        }

        [ResourceDisplayName("AngularShape.Y-Scalefactor", null)]
        [ResourceDescription("AngularShape.Y-Scalefactor", null)]
        [ResourceCategory("ShapeDefinition", null)]
        public double YScalefactor
        {
            get { return this._yScalefactor; }
            set { if (this._yScalefactor != value) this.Change(nameof(YScalefactor), this._yScalefactor, value, v => this.Apply(nameof(YScalefactor), () => this._yScalefactor = v)); }
        }

        private void Apply(string property, Action assign)
        {
            // Changing is raised before the field is assigned and changed after it, so handlers
            // see the old value first and then the new one.
            this.RaisePropertyChanging(property);
            assign();
            this.RaisePropertyChanged(property, true);
        }

        /// <summary>
        /// Refreshes which properties are driven by property updaters (those are read-only) and,
        /// with <paramref name="refreshValues"/>, tells the view that the points changed.
        /// </summary>
        internal void updateReferencedUpdaters(bool refreshValues)
        {
            this.UpdatePropertyAttributes();
            if (refreshValues)
            {
                // Only Points is raised; ShapePoints is computed from it.
                this.RaisePropertyChanged(nameof(Points), true);
            }
        }

        public override void UpdatePropertyAttributes()
        {
            base.UpdatePropertyAttributes();
            foreach (var name in new[] { nameof(XOffset), nameof(YOffset), nameof(XScalefactor), nameof(YScalefactor) })
            {
                // A property is read-only as long as any updater with a reference acquisition
                // interpreter targets it.
                this.SetReadOnly(this.Any((PropertyUpdater x) => x.ReferenceAcquisitionInterpreter != null && x.PropertyName == name), name);
            }
        }

        protected override void addedPropertyUpdater(PropertyUpdater propertyUpdater)
        {
            base.addedPropertyUpdater(propertyUpdater);
            if (propertyUpdater != null)
            {
                // Every added updater gets this category, including updaters for other properties.
                propertyUpdater.CategoryName = "ShapeDefinitionDynamic";
                switch (propertyUpdater.PropertyName)
                {
                    case nameof(XOffset):
                        // The value goes through its text and double.TryParse in the current
                        // culture. Text that does not parse is ignored and the last value stays.
                        // The setter goes through the property, so change handling applies.
                        propertyUpdater._PropertySetter = (u, v) => { if (double.TryParse(v.ToString(), out double d)) this.XOffset = d; };
                        break;
                    case nameof(YOffset):
                        propertyUpdater._PropertySetter = (u, v) => { if (double.TryParse(v.ToString(), out double d)) this.YOffset = d; };
                        break;
                    case nameof(XScalefactor):
                        propertyUpdater._PropertySetter = (u, v) => { if (double.TryParse(v.ToString(), out double d)) this.XScalefactor = d; };
                        break;
                    case nameof(YScalefactor):
                        propertyUpdater._PropertySetter = (u, v) => { if (double.TryParse(v.ToString(), out double d)) this.YScalefactor = d; };
                        break;
                }
            }
        }

        protected override void _SetCopy(MeasurementMemberBase org)
        {
            base._SetCopy(org);
            if (org is AngularShape source)
            {
                // Each point array is cloned, so editing the copy leaves the source's points
                // unchanged.
                this._points = source._points.Select(x => (double[])x.Clone()).ToList();
                this._closedShape = source._closedShape;
                this._xOffset = source._xOffset;
                this._yOffset = source._yOffset;
                this._xScalefactor = source._xScalefactor;
                this._yScalefactor = source._yScalefactor;
            }
        }
    }
}
