/*
 * Holds the drawing settings of a scope shape: line width, fill color with its transparency, fill
 * mode and visibility. Each stored property's setter skips equal values, builds a
 * MeasurementCommand, runs a validating hook whose subscribers can cancel, raises changing and
 * changed notifications around the write and appends the command to the UndoRedoManager.
 * FillTransparency stores nothing of its own and edits the alpha of FillColor. ScopeShape reads
 * the fill color and transparency, sets visibility from its menu and listens to VisibleChanged.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Xml.Serialization;
using TwinCAT.Measurement.Scope.API.Converter;

namespace TwinCAT.Measurement.Scope.API.Model
{
    public class ShapeStyle : ScopeMemberBase
    {
        public ShapeStyle() : base()
        {
            // Combines the two hierarchy flags with bitwise or, so the style is both Hidden and
            // UnCutable.
            VSHierarchySettings = Measurement.ProjectBase.HierarchyVisibility.Hidden
                | Measurement.ProjectBase.HierarchyVisibility.UnCutable;

            // These assignments go through the property setters, so they pass the same validation
            // and undo recording as later edits.
            LineWidth = 1;
            // Alpha 50 of 255 leaves the default fill mostly transparent; FillTransparency reads
            // back 50.
            FillColor = Color.FromArgb(50, 0xdd, 0xa0, 0xdd);
            Suffix = ".svstyle";
            Name = Measurement.Scope.API.Properties.Resource.ShapeStyle_ShapeStyle_Shape_Style;
            Visible = true;
        }

        /// <summary>
        /// Copy constructor that hands the whole copy to the base constructor.
        /// </summary>
        public ShapeStyle(ShapeStyle shapeStyle) : base(shapeStyle) { }

        #region Properties

        private int _lineWidth;
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [ResourceDisplayName("ShapeStyle.LineWidth")]
        [ResourceDescription("ShapeStyle.LineWidth")]
        [ResourceCategory("Style")]
        public int LineWidth
        {
            get => _lineWidth;
            set
            {
                // Equal values return at once, producing no command and no notification.
                if (_lineWidth != value)
                {
                    // The command text lists the new value first, e.g. setting a width of 1 to 3
                    // reads Title.LineWidth <3->1>.
                    var c = new ProjectBase.MeasurementCommand(String.Format("{0}.LineWidth <{1}->{2}>", Title, value, _lineWidth), Namespace);
                    if (OnLineWidthValidating(value))
                    {
                        // Undo and redo each take a value, cast it to int and repeat the same
                        // changing and changed notifications as a direct edit, so listeners cannot
                        // tell them apart.
                        c.PreValue = _lineWidth;
                        c.SetValue = value;

                        c.UndoAction = new Action<object>(preVal => {
                            OnBeforeLineWidthChanged();
                            _lineWidth = (int)preVal;
                            OnLineWidthChanged();
                        });
                        c.RedoAction = new Action<object>(setVal =>  {
                            OnBeforeLineWidthChanged();
                            _lineWidth = (int)setVal;
                            OnLineWidthChanged();
                        });

                        OnBeforeLineWidthChanged();
                        _lineWidth = value;
                        OnLineWidthChanged();

                        // Appended only after the new value is in place; a rejected validation
                        // appends nothing and leaves the field unchanged.
                        ProjectBase.UndoRedoManager.Instance.Append(c);
                    }
                }
            }
        }
        protected internal virtual bool OnLineWidthValidating(int value)
        {
            // Widths below 1 are coerced instead of stored: the nested set to 1 runs the full
            // setter with its own command, then false stops the outer set. E.g. setting 0 on a
            // width of 3 ends at 1 with one command from 3 to 1; at width 1 the nested set does
            // nothing.
            if (value < 1)
            {
                LineWidth = 1;
                return false;
            }
            // Any LineWidthValidating subscriber can set Cancel to veto; the result is true only
            // when none did.
            ProjectBase.ValidatingEventArgs e = new ProjectBase.ValidatingEventArgs(value);
            LineWidthValidating?.Invoke(this, e);
            return !e.Cancel;
        }
        public event EventHandler<ProjectBase.ValidatingEventArgs> LineWidthValidating;

        /// <summary>
        /// Every write path, including undo and redo, calls this before the field changes, so
        /// changing observers still see the old value.
        /// </summary>
        protected internal virtual void OnBeforeLineWidthChanged() { RaisePropertyChanging("LineWidth"); }

        public event EventHandler LineWidthChanged;
        protected internal virtual void OnLineWidthChanged()
        {
            this.LineWidthChanged?.Invoke(this, EventArgs.Empty);
            this.RaisePropertyChanged("LineWidth", true);
        }

        private Color _fillColor;
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [ResourceDisplayName("ShapeStyle.FillColor")]
        [ResourceDescription("ShapeStyle.FillColor")]
        [ResourceCategory("Style")]
        public Color FillColor
        {
            get => _fillColor;
            set
            {
                // System.Drawing.Color equality covers the alpha, so a change of transparency
                // alone still counts as a change.
                if (_fillColor != value)
                {
                    var c = new ProjectBase.MeasurementCommand(String.Format("{0}.FillColor <{1}->{2}>", Title, value, _fillColor), Namespace);
                    if (OnFillColorValidating(value))
                    {
                        var preVal = _fillColor;
                        var setVal = value;
                        c.PreValue = preVal;
                        c.SetValue = value;

                        // Undo and redo write the field directly and skip OnFillColorValidating,
                        // so subscribers cannot veto them.
                        c.UndoAction = new Action<object>(undoVal => {
                            OnBeforeFillColorChanged();
                            _fillColor = (Color)undoVal;
                            OnFillColorChanged();
                        });
                        c.RedoAction = new Action<object>(redoVal =>  {
                            OnBeforeFillColorChanged();
                            _fillColor = (Color)redoVal;
                            OnFillColorChanged();
                        });

                        OnBeforeFillColorChanged();
                        _fillColor = value;
                        OnFillColorChanged();
                        ProjectBase.UndoRedoManager.Instance.Append(c);
                    }
                }
            }
        }
        protected internal virtual bool OnFillColorValidating(Color value)
        {
            ProjectBase.ValidatingEventArgs e = new ProjectBase.ValidatingEventArgs(value);
            FillColorValidating?.Invoke(this, e);
            return !e.Cancel;
        }
        public event EventHandler<ProjectBase.ValidatingEventArgs> FillColorValidating;
        protected internal virtual void OnBeforeFillColorChanged() { RaisePropertyChanging("FillColor"); }
        public event EventHandler FillColorChanged;
        protected internal virtual void OnFillColorChanged()
        {
            this.FillColorChanged?.Invoke(this, EventArgs.Empty);
            this.RaisePropertyChanged("FillColor", true);
        }

        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [ResourceDisplayName("ShapeStyle.FillTransparency")]
        [ResourceDescription("ShapeStyle.FillTransparency")]
        [XmlIgnore]
        [ResourceCategory("Style")]
        public int FillTransparency
        {
            get 
            {
                // Marked XmlIgnore; the value lives only in the alpha of FillColor.
                return FillColor.A;
            }
            set
            {
                // Input is clamped to 0–255 before comparing, e.g. 300 becomes 255 and -5 becomes
                // 0.
                if (value > 255)
                {
                    value = 255;
                }
                if (value < 0)
                {
                    value = 0;
                }
                if (FillColor.A != value)
                {
                    // Writing through FillColor keeps the RGB, runs its validation and records an
                    // undo command, so transparency edits undo like color edits.
                    FillColor = Color.FromArgb(value, FillColor);
                }
            }
        }

        private ShapeFillMode _FillMode;
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [ResourceDisplayName("ShapeStyle.Fillmode")]
        [ResourceDescription("ShapeStyle.Fillmode")]
        [ResourceCategory("Style")]
        [TypeConverter(typeof(ShapeFillModeConverter))]
        public ShapeFillMode FillMode
        {
            get => _FillMode;
            set
            {
                // Follows the FillColor pattern with no range check; any ShapeFillMode value is
                // accepted unless a FillModeValidating subscriber cancels.
                if (_FillMode != value)
                {
                    var c = new ProjectBase.MeasurementCommand(String.Format("{0}.FillMode <{1}->{2}>", Title, value, _FillMode), Namespace);
                    if (OnFillModeValidating(value))
                    {
                        var preVal = _FillMode;
                        var setVal = value;
                        c.PreValue = preVal;
                        c.SetValue = value;

                        c.UndoAction = new Action<object>(undoVal => {
                            OnBeforeFillModeChanged();
                            _FillMode = (ShapeFillMode)undoVal;
                            OnFillModeChanged();
                        });
                        c.RedoAction = new Action<object>(redoVal =>  {
                            OnBeforeFillModeChanged();
                            _FillMode = (ShapeFillMode)redoVal;
                            OnFillModeChanged();
                        });

                        OnBeforeFillModeChanged();
                        _FillMode = value;
                        OnFillModeChanged();
                        ProjectBase.UndoRedoManager.Instance.Append(c);
                    }
                }
            }
        }
        protected internal virtual bool OnFillModeValidating(ShapeFillMode value)
        {
            ProjectBase.ValidatingEventArgs e = new ProjectBase.ValidatingEventArgs(value);
            FillModeValidating?.Invoke(this, e);
            return !e.Cancel;
        }
        public event EventHandler<ProjectBase.ValidatingEventArgs> FillModeValidating;
        protected internal virtual void OnBeforeFillModeChanged() { RaisePropertyChanging("FillMode"); }
        public event EventHandler FillModeChanged;
        protected internal virtual void OnFillModeChanged()
        {
            this.FillModeChanged?.Invoke(this, EventArgs.Empty);
            this.RaisePropertyChanged("FillMode", true);
        }

        private bool _Visible;
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [ResourceDisplayName("ShapeStyle.Visible")]
        [ResourceDescription("ShapeStyle.Visible")]
        [ResourceCategory("Style")]
        public bool Visible
        {
            get => _Visible;
            set
            {
                // Same pattern; ScopeShape sets this from its SwitchVisible command and refreshes
                // its icon on VisibleChanged.
                if (_Visible != value)
                {
                    var c = new ProjectBase.MeasurementCommand(String.Format("{0}.Visible <{1}->{2}>", Title, value, _Visible), Namespace);
                    if (OnVisibleValidating(value))
                    {
                        var preVal = _Visible;
                        var setVal = value;
                        c.PreValue = preVal;
                        c.SetValue = value;

                        c.UndoAction = new Action<object>(undoVal => {
                            OnBeforeVisibleChanged();
                            _Visible = (bool)undoVal;
                            OnVisibleChanged();
                        });
                        c.RedoAction = new Action<object>(redoVal =>  {
                            OnBeforeVisibleChanged();
                            _Visible = (bool)redoVal;
                            OnVisibleChanged();
                        });

                        OnBeforeVisibleChanged();
                        _Visible = value;
                        OnVisibleChanged();
                        ProjectBase.UndoRedoManager.Instance.Append(c);
                    }
                }
            }
        }
        protected internal virtual bool OnVisibleValidating(bool value)
        {
            ProjectBase.ValidatingEventArgs e = new ProjectBase.ValidatingEventArgs(value);
            VisibleValidating?.Invoke(this, e);
            return !e.Cancel;
        }
        public event EventHandler<ProjectBase.ValidatingEventArgs> VisibleValidating;
        protected internal virtual void OnBeforeVisibleChanged() { RaisePropertyChanging("Visible"); }
        public event EventHandler VisibleChanged;
        protected internal virtual void OnVisibleChanged()
        {
            // Raised on direct edits, undo and redo alike.
            this.VisibleChanged?.Invoke(this, EventArgs.Empty);
            this.RaisePropertyChanged("Visible", true);
        }
        #endregion

        /// <summary>
        /// Implements the setting of all properties
        /// </summary>
        /// <param name="org">Copy source</param>
        protected override void _SetCopy(ProjectBase.MeasurementMemberBase org)
        {
            // Copies through the public setters, so each value is validated and recorded as its
            // own undo command; FillTransparency needs no copy because it is part of FillColor.
            // Sources that are not a ShapeStyle only reach the base copy.
            if (org is ShapeStyle styleConfig)
            {
                LineWidth = styleConfig.LineWidth;
                FillColor = styleConfig.FillColor;
                Visible = styleConfig.Visible;
                FillMode = styleConfig.FillMode;
            }
            base._SetCopy(org);
        }

        /// <summary>
        /// Updates the attributes of the properties for all sub-members of this instance
        /// </summary>
        public override void UpdatePropertyAttributes()
        {
            base.UpdatePropertyAttributes();
            // Runs after the base update and hides the inherited DisplayColor, leaving FillColor
            // and FillTransparency as the style's color settings in the grid.
            SetBrowsable(false, "DisplayColor");
        }
    }
}
