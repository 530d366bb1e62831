/*
 * Keeps a charting graph in step with a scope shape model by subscribing to the shape's events and
 * its ShapeStyle sub-member, then copying series type, style, colour and points onto the graph.
 * Setting ModelShape first detaches the handlers from the old shape and then attaches them to the
 * new one and reapplies style and points. Setting Graph reapplies the same style and points to the
 * new graph. Most writes to the graph run under graphLock. Dispose detaches the model, then
 * disposes and drops the graph.
 */
using System;
using System.Linq;
using TwinCAT.Measurement.Scope.API;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Scope2.Charting.ChartingBase;
using GraphFillMode = TwinCAT.Scope2.Charting.ChartingBase.GraphFillMode;
using Linestate = TwinCAT.Scope2.Charting.ChartingBase.Linestate;

namespace TwinCAT.Measurement.Scope.Control.Presenter
{
    internal class ShapePresenter : BasePresenter
    {
        private ScopeShape modelShape;
        private IGraph graph;
        /// <summary>
        /// Guards the graph field and the writes made by the Graph setter, RefreshPoints,
        /// ResetStyle and Style_PropertyChanged; the highlight and display-colour handlers write to
        /// the graph without taking it.
        /// </summary>
        private readonly object graphLock = new object();

        public ShapePresenter(IGraph graph, ScopeShape modelShape)
        {
            this.Graph = graph;
            this.ModelShape = modelShape;
        }

        protected override TwinCAT.Measurement.ProjectBase.MeasurementMemberBase Model
        {
            get { throw new NotImplementedException(); }
        }

        public ScopeShape ModelShape
        {
            get { return modelShape; }
            set
            {
                // Assigning the shape that is already set does nothing, so handlers are never
                // subscribed twice to one shape.
                if (modelShape != value)
                {
                    // The field still holds the old shape here, so BeforeModelShapeChanged
                    // unsubscribes from that instance; it is skipped when there is none, because
                    // it dereferences modelShape.
                    if (this.modelShape != null)
                    {
                        this.BeforeModelShapeChanged();
                    }
                    modelShape = value;
                    this.OnModelShapeChanged();
                }
            }
        }

        protected internal virtual void BeforeModelShapeChanged()
        {
            this.modelShape.RefreshPoints -= ModelShape_RefreshPoints;
            this.modelShape.DisplayColorChanged -= ModelShape_DisplayColorChanged;
            this.modelShape.Hightlight -= ModelShape_Hightlight;
            this.modelShape.MemberContentChanged -= ModelShape_MemberContentChanged;

            // Mirrors the attach step, which subscribes only the first ShapeStyle found in
            // SubMember.
            var style = this.modelShape.SubMember.OfType<ShapeStyle>().FirstOrDefault();
            if (style != null)
            {
                style.PropertyChanged -= this.Style_PropertyChanged;
            }
        }

        public event EventHandler ModelShapeChanged;

        protected internal virtual void OnModelShapeChanged()
        {
            if (this.modelShape != null)
            {
                this.modelShape.RefreshPoints += ModelShape_RefreshPoints;
                this.modelShape.DisplayColorChanged += ModelShape_DisplayColorChanged;
                this.modelShape.Hightlight += ModelShape_Hightlight;
                this.modelShape.MemberContentChanged += ModelShape_MemberContentChanged;

                var style = this.modelShape.SubMember.OfType<ShapeStyle>().FirstOrDefault();
                if (style != null)
                {
                    style.PropertyChanged += this.Style_PropertyChanged;
                }

                // The style is applied once on attach, also without a ShapeStyle; later edits
                // arrive through Style_PropertyChanged.
                this.ResetStyle();

                this.RefreshPoints();
            }

            // Raised even when the new shape is null, so listeners also hear about a detach, as in
            // Dispose.
            var handler = ModelShapeChanged;
            handler?.Invoke(this, EventArgs.Empty);
        }

        private void ModelShape_Hightlight(object sender, EventArgs e)
        {
            if (this.Graph != null)
            {
                this.Graph.Highlighted = true;
            }
        }

        private void ModelShape_DisplayColorChanged(object sender, EventArgs e)
        {
            if (this.Graph != null)
            {
                this.Graph.Color = this.modelShape.DisplayColor;
            }
        }

        private void Style_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only a ShapeStyle sender is handled, and property names other than the four listed
            // leave the graph unchanged; for example, a FillMode change to FromFirst sets the
            // graph to FromSource.
            var shapeStyle = sender as ShapeStyle;

            if (shapeStyle != null)
            {
                if (this.graph != null)
                {
                    lock (this.graphLock)
                    {
                        switch (e.PropertyName)
                        {
                            case "LineWidth":
                                this.graph.LineWidth = (float)shapeStyle.LineWidth;
                                break;
                            case "FillColor":
                                this.graph.FillColor = shapeStyle.FillColor;
                                break;
                            case "FillMode":
                                this.graph.FillMode = ShapeFillModeToGraphFillMode(shapeStyle.FillMode);
                                break;
                            case "Visible":
                                this.graph.Visible = shapeStyle.Visible;
                                break;
                        }
                    }
                }
            }
        }

        protected virtual void ModelShape_RefreshPoints(object sender, EventArgs e)
        {
            RefreshPoints();
        }

        protected virtual void RefreshPoints()
        {
            // Clearing and re-adding happen under one lock, so the other locked writers never act
            // on a partly filled graph.
            lock (this.graphLock)
            {
                if (this.graph != null && this.modelShape != null)
                {
                    this.graph.ClearValues();
                    // Each entry is read as x at index 0 and y at index 1, so {2.0, 5.5} becomes
                    // the point (2.0, 5.5); null entries are skipped, and each point gets an empty
                    // line-state array.
                    foreach (double[] pt in this.modelShape.ShapePoints)
                    {
                        if (pt != null)
                        {
                            this.graph.Add(pt[0], pt[1], new Linestate[] { });
                        }
                    }
                }
            }
        }

        public IGraph Graph
        {
            get { return this.graph; }
            set
            {
                // The whole swap runs under the lock, and because Monitor locks are reentrant,
                // OnGraphChanged can reach ResetStyle and RefreshPoints, which lock again, without
                // deadlocking.
                lock (this.graphLock)
                {
                    if (this.graph != value)
                    {
                        this.OnBeforeGraphChanged();
                        this.graph = value;
                        this.OnGraphChanged();
                    }
                }
            }
        }

        protected virtual void OnBeforeGraphChanged()
        {
        }

        /// <summary>
        /// Does nothing when the graph was cleared to null, so disposal only drops the reference.
        /// </summary>
        protected virtual void OnGraphChanged()
        {
            if (this.Graph != null)
            {
                this.ResetStyle();
                this.Graph.SendToBack();
                this.RefreshPoints();
            }
        }

        private GraphFillMode ShapeFillModeToGraphFillMode(ShapeFillMode shapeFillMode)
        {
            // Only FromFirst produces a filled mode; None and any other value give
            // GraphFillMode.None.
            switch (shapeFillMode)
            {
                case ShapeFillMode.None:
                    return GraphFillMode.None;
                case ShapeFillMode.FromFirst:
                    return GraphFillMode.FromSource;
                default:
                    return GraphFillMode.None;
            }
        }

        protected virtual void ResetStyle()
        {
            if (this.modelShape != null && this.graph != null)
            {
                lock (this.graphLock)
                {
                    // RoundShape models are drawn as a RoundShape series, and every other shape as
                    // a line series.
                    if (this.modelShape is RoundShape)
                    {
                        this.graph.SeriesType = SeriesTypes.RoundShape;
                    }
                    else
                    {
                        this.graph.SeriesType = SeriesTypes.Line;
                    }

                    // Without a ShapeStyle, the graph keeps its current width, fill and
                    // visibility, and only the series type and colour are set.
                    ShapeStyle style = this.modelShape.SubMember.OfType<ShapeStyle>().FirstOrDefault();
                    if (style != null)
                    {
                        this.graph.LineWidth = (float)style.LineWidth;
                        this.graph.FillColor = style.FillColor;
                        this.graph.FillMode = this.ShapeFillModeToGraphFillMode(style.FillMode);
                        this.graph.Visible = style.Visible;
                    }
                    // The colour always comes from the shape's DisplayColor and not from the
                    // style.
                    this.graph.Color = this.modelShape.DisplayColor;
                }
            }
        }

        void ModelShape_MemberContentChanged(object sender, Measurement.ProjectBase.ContentChangedArgs<Measurement.ProjectBase.MeasurementMemberBase> e)
        {
            if (e.Added != null)
            {
                // ResetStyle runs once for each added ShapeStyle and reads the first ShapeStyle in
                // SubMember, which need not be the one just added.
                foreach (ShapeStyle style in e.Added.OfType<ShapeStyle>())
                {
                    style.PropertyChanged += Style_PropertyChanged;

                    this.ResetStyle();
                }
            }
            if (e.Removed != null)
            {
                // Unsubscribing leaves the style values that were already applied on the graph in
                // place.
                foreach (ShapeStyle style in e.Removed.OfType<ShapeStyle>())
                {
                    style.PropertyChanged -= this.Style_PropertyChanged;
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The disposed flag makes repeated calls do nothing.
            if (!this.disposed)
            {
                // Going through the property unsubscribes from the shape and raises
                // ModelShapeChanged with a null shape.
                this.ModelShape = null;
                if (this.Graph != null)
                {
                    // The graph is disposed before the property is cleared, because the null
                    // assignment only drops the reference.
                    this.Graph.Dispose();
                    this.Graph = null;
                }

                this.disposed = true;
            }
        }
    }
}
