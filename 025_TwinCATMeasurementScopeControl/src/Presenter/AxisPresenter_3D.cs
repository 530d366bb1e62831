/*
 * Keeps a 3D chart axis view in step with a scope axis model and that model's axis style.
 * Assigning AxisModel subscribes to the model's content, property and title events and takes any
 * AxisStyle among its sub-members as Style. For a value axis it also hands the model a callback
 * that reads the view's display range. Model and style changes push their values onto the I3DAxis
 * view through SetAxisProperties and SetStyleProperties, and assigning a new view replays both.
 * Each setter unhooks the old object before hooking the new one, so handlers do not pile up.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.ControlBase;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Scope2.Charting.ChartingBase.Chart3D;
using TwinCAT.Scope2.Charting.ChartingBase;
using System.Collections;
using System.Windows.Media.Media3D;
using TwinCAT.Measurement.Scope.API;
using System.Windows.Controls;
using System.Windows.Ink;


namespace TwinCAT.Measurement.Scope.Control.Presenter
{
    public class AxisPresenter_3D : BasePresenter
    {
        #region AxisModel

        private TwinCAT.Measurement.Scope.API.Model.Axis _AxisModel;
        /// <summary>
        /// Assigning the same instance does nothing. The detach step runs only when a previous
        /// model exists, because it dereferences AxisModel.
        /// </summary>
        public TwinCAT.Measurement.Scope.API.Model.Axis AxisModel
        {
            get { return _AxisModel; }
            set
            {
                if (value != _AxisModel)
                {
                    if (_AxisModel != null)
                        this.OnBeforeAxisModelChanged();
                    _AxisModel = value;
                    OnAxisModelChanged();
                }
            }
        }

        private void OnBeforeAxisModelChanged()
        {
            // Removing the old sub-members clears Style when it belongs to the old model, which
            // also unsubscribes from that style.
            this.RemoveMember((IEnumerable<MeasurementMemberBase>)this.AxisModel.SubMember);
            AxisModel.MemberContentChanged -= this.AxisModel_MemberContentChanged;
            AxisModel.PropertyChanged -= this.AxisModel_PropertyChanged;
            AxisModel.ActualTitleChanged -= this.AxisModel_ActualTitleChanged;
            // Clearing the callback stops the old value axis from querying this presenter's view.
            if (AxisModel is ValueAxis axis)
                axis.GetDisplayRange = null;
        }

        private void OnAxisModelChanged()
        {
            if (AxisModel != null)
            {
                // Each AxisStyle found becomes Style in turn, so if there are several, the last
                // one wins.
                this.AddMember((IEnumerable<MeasurementMemberBase>)this.AxisModel.SubMember);
                this.AxisModel.MemberContentChanged += this.AxisModel_MemberContentChanged;
                AxisModel.PropertyChanged += this.AxisModel_PropertyChanged;
                AxisModel.ActualTitleChanged += this.AxisModel_ActualTitleChanged;
                if (AxisModel is ValueAxis axis)
                    axis.GetDisplayRange = this.GetDisplayRange;
            }
            // This also runs when the new model is null; SetAxisProperties then returns without
            // touching the view.
            SetAxisProperties();
        }

        private void AxisModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Every property change re-pushes all axis properties, whatever e.PropertyName names.
            SetAxisProperties();
        }

        private void AxisModel_ActualTitleChanged(object sender, EventArgs e)
        {
            SetAxisProperties();
        }

        private void AxisModel_MemberContentChanged(object sender, ContentChangedArgs<MeasurementMemberBase> e)
        {
            // Added is handled before Removed. If one event swaps style A for style B, B becomes
            // Style first, and then removing A leaves Style alone because Style is no longer A.
            this.AddMember((IEnumerable<MeasurementMemberBase>)e.Added);
            this.RemoveMember((IEnumerable<MeasurementMemberBase>)e.Removed);
        }
        #endregion

        #region Style

        private AxisStyle _Style;
        public AxisStyle Style
        {
            get { return _Style; }
            set
            {
                // This is the same swap pattern as AxisModel: unhook the old style only if there
                // is one, then hook the new one.
                if (_Style != value)
                {
                    if (_Style != null)
                        this.OnBeforeStyleChanged();
                    _Style = value;
                    OnStyleChanged();
                }
            }
        }

        protected internal virtual void OnBeforeStyleChanged()
        {
            // Removal matches by delegate equality (same target and method), so it undoes the
            // handler added in OnStyleChanged.
            Style.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(Style_PropertyChanged);
        }

        private void Style_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            this.SetStyleProperties();
        }

        /// <summary>
        /// Synchronizes the style properties of the axis with the axis view
        /// </summary>
        private void SetStyleProperties()
        {
            // Nothing is pushed until both a style and a view are present.
            if (Style != null && AxisView != null)
            {
                AxisView.LineWidth = (float)Style.LineWidth;
                AxisView.LineColor = Style.SelectedColor;
                AxisView.GridColor = Style.GridColor;
                AxisView.SubGridColor = Style.GridColor;
                AxisView.LabelPrecision = Style.Precision;
                // Scientific notation maps to label format 1; any other setting maps to 0.
                AxisView.LabelFormat = (Style.UseScientificNotation) ? 1 : 0;
                AxisView.Divisions = Style.GridDivisions;
                AxisView.SubDivisions = Style.SubGridDivisions;
                AxisView.ShowGrid = Style.Grid;
                AxisView.ShowSubGrid = Style.SubGrid;
                AxisView.TitleColor = Style.SelectedColor;
                // The title is shown for every ShowName value except UseTitleFrom.False.
                AxisView.ShowTitle = (Style.ShowName != API.UseTitleFrom.False);
                AxisView.Title = AxisModel.ActualTitle;
                AxisView.Visible = Style.Visible;
                AxisView.LabelColor = Style.SelectedColor;
            }
        }

        private void SetAxisProperties()
        {
            if (AxisModel != null && AxisView != null)
            {
                AxisView.Logarithmic = AxisModel.Logarithmic;
                AxisView.Inverted = AxisModel.Inverted;
                // A fresh ValueRange is built from the model's manual bounds on every sync.
                AxisView.ManualRange = new ValueRange(AxisModel.ManualMin, AxisModel.ManualMax);
                AxisView.AspectRationScaleFactor = AxisModel.AspectRatioScaleFactor;
                AxisView.Title = AxisModel.ActualTitle;
                // This translates the communications-layer scale mode into the charting enum by
                // name and stores it as int. Any value not listed falls back to AutoGrowNShrink.
                switch (AxisModel.ScalingMode)
                {
                    case TwinCAT.Scope2.Communications.ScaleModes.AutoGrowNShrink:
                        AxisView.ScaleMode = (int)TwinCAT.Scope2.Charting.ChartingBase.ScaleModes.AutoGrowNShrink; break;
                    case TwinCAT.Scope2.Communications.ScaleModes.ZeroAutoGrowNShrink:
                        AxisView.ScaleMode = (int)TwinCAT.Scope2.Charting.ChartingBase.ScaleModes.ZeroAutoGrowNShrink; break;
                    case TwinCAT.Scope2.Communications.ScaleModes.MinMax:
                        AxisView.ScaleMode = (int)TwinCAT.Scope2.Charting.ChartingBase.ScaleModes.MinMax; break;
                    case TwinCAT.Scope2.Communications.ScaleModes.SynchronizeXY:
                        AxisView.ScaleMode = (int)TwinCAT.Scope2.Charting.ChartingBase.ScaleModes.SynchronizeXY; break;
                    case TwinCAT.Scope2.Communications.ScaleModes.MinMaxAbs:
                        AxisView.ScaleMode = (int)TwinCAT.Scope2.Charting.ChartingBase.ScaleModes.MinMaxAbs; break;
                    default:
                        AxisView.ScaleMode = (int)TwinCAT.Scope2.Charting.ChartingBase.ScaleModes.AutoGrowNShrink; break;
                }
            }
        }

        protected internal virtual void OnStyleChanged()
        {
            // Values are pushed first. With a null style nothing is pushed and no handler is
            // attached.
            SetStyleProperties();
            if (Style != null)
            {
                Style.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(Style_PropertyChanged);
            }
        }
        #endregion

        #region AxisView

        private TwinCAT.Scope2.Charting.ChartingBase.Chart3D.I3DAxis _AxisView;
        public TwinCAT.Scope2.Charting.ChartingBase.Chart3D.I3DAxis AxisView
        {
            get { return _AxisView; }
            set
            {
                if (value != _AxisView)
                {
                    if (_AxisView != null)
                        this.OnBeforeAxisViewChanged();
                    _AxisView = value;
                    OnAxisViewChanged();
                }
            }
        }

        /// <summary>
        /// There are no view-side subscriptions, so there is nothing to undo here.
        /// </summary>
        private void OnBeforeAxisViewChanged()
        {
        }

        private void OnAxisViewChanged()
        {
            // Style values are applied before axis values; both set Title from the model's
            // ActualTitle.
            this.SetStyleProperties();
            SetAxisProperties();
        }
        #endregion

        #region Member

        /// <summary>
        /// Each item is dispatched by its runtime type through the single-member overloads.
        /// </summary>
        private void AddMember(IEnumerable<MeasurementMemberBase> Member)
        {
            foreach (MeasurementMemberBase Item in Member)
                this.AddMember(Item);
        }

        private void AddMember(MeasurementMemberBase Member)
        {
            // Members that are not an AxisStyle are ignored.
            if (Member is AxisStyle axisStyle)
                AddMember(axisStyle);
        }

        private void AddMember(AxisStyle Style)
        {
            this.Style = Style;
        }

        private void RemoveMember(IEnumerable<MeasurementMemberBase> Member)
        {
            foreach (MeasurementMemberBase Item in Member)
                RemoveMember(Item);
        }

        private void RemoveMember(MeasurementMemberBase Member)
        {
            if (Member is AxisStyle axisStyle)
                RemoveMember(axisStyle);
        }

        private void RemoveMember(AxisStyle Style)
        {
            // Style is cleared only when the removed style is the current one, so removing some
            // other style keeps the current Style in place.
            if (this.Style == Style)
                this.Style = null;
        }

        /// <summary>
        /// Gives the base presenter the axis model as its model.
        /// </summary>
        protected override MeasurementMemberBase Model => AxisModel;

        #endregion
        #region IDispose

        /// <summary>
        /// The base disposal is overridden with no action of its own.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
        }
        #endregion
        #region IAxisPresenter
        /// <summary>
        /// The model is set before the view. The model's first SetAxisProperties therefore finds no
        /// view and does nothing, and setting the view afterwards pushes both style and axis
        /// values.
        /// </summary>
        public AxisPresenter_3D(I3DAxis Axis, TwinCAT.Measurement.Scope.API.Model.Axis AxisModel)
        {
            this.AxisModel = AxisModel;
            this.AxisView = Axis;
        }

        /// <summary>
        /// Installed on a ValueAxis as its GetDisplayRange callback. It returns the view's current
        /// display range as doubles, or 0 and 0 when there is no view or the range is empty.
        /// </summary>
        private void GetDisplayRange(out double Min, out double Max)
        {
            if (AxisView != null && AxisView.DisplayRange.Empty == false)
            {
                Min = AxisView.DisplayRange.Min.ExplicitDouble;
                Max = AxisView.DisplayRange.Max.ExplicitDouble;
            }
            else
            {
                Min = 0;
                Max = 0;
            }

        }
        /// <summary>
        /// Forwards to the view's own rescale and does nothing while no view is set.
        /// </summary>
        public virtual void Rescale()
        {
            if(AxisView!=null)
               AxisView.Rescale();
        }
        #endregion
    }
}
