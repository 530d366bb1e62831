/*
 * Holds nine report display settings (three bool flags and six System.Drawing colors) as undoable,
 * observable properties on a MeasurementMemberBase. Every setter follows one path: it ignores an
 * equal value, builds a MeasurementCommand and asks the property's validating hook. Only if the
 * value is not cancelled does it raise property-changing, write the field, raise the specific
 * changed event and then property-changed, and append the command to the shared
 * UndoRedoManager.Instance. The command's undo and redo delegates repeat the notify, write, notify
 * sequence with the captured old or new value, without revalidating or appending. The constructor
 * seeds defaults through these same setters.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using TwinCAT.Measurement.ProjectBase;

namespace TwinCAT.Measurement.Scope.API
{
    public class ReportOptionMember : MeasurementMemberBase
    {
        /// <summary>
        /// Backing fields for the properties below. They are written only inside the setters and
        /// inside the undo and redo delegates those setters create, so every write is bracketed by
        /// changing and changed notifications.
        /// </summary>
        private bool _ShowBars;
        private bool _UseCustomColor;
        private Color _BorderBackground;
        private Color _ChartBackground;
        private Color _XAxisColor;
        private Color _XGridColor;
        private Color _YAxisColor;
        private Color _YGridColor;
        private bool _ExportRawData;

        /// <summary>
        /// Seeds defaults through the public setters rather than the fields. A default that differs
        /// from the field's initial value (false for flags, Color.Empty for colors) runs the full
        /// setter path, unless validation cancels: notifications and one appended undo command. So
        /// ShowBars and the six colors each add a command here. UseCustomColor and ExportRawData
        /// are assigned false, which they already hold, so those two lines do nothing.
        /// </summary>
        public ReportOptionMember()
        {
            ShowBars = true;
            UseCustomColor = false;
            // Three-argument FromArgb gives an opaque color with alpha 255. It does not compare
            // equal to the named Color.White, because System.Drawing.Color equality also compares
            // known-color state, not just ARGB.
            BorderBackground = Color.FromArgb(255, 255, 255);
            ChartBackground = Color.FromArgb(255, 255, 255);
            XAxisColor = Color.FromArgb(0, 0, 0);
            XGridColor = Color.FromArgb(0, 0, 0);
            YAxisColor = Color.FromArgb(0, 0, 0);
            YGridColor = Color.FromArgb(0, 0, 0);
            ExportRawData = false;
            Suffix = ".svro";
        }

        /// <summary>
        /// RefreshProperties.All makes a property grid re-query all properties after this one is
        /// edited. The Resource attributes supply the display name, description and category by
        /// resource key.
        /// </summary>
        [ReadOnly(false), Browsable(true)]
        [RefreshProperties(RefreshProperties.All)]
        [ResourceDisplayName("ReportOptions.ShowBars")]
        [ResourceDescription("ReportOptions.ShowBars")]
        [ResourceCategory("Behaviour")]
        public bool ShowBars
        {
            get { return _ShowBars; }
            set
            {
                // Assigning the current value is a no-op: no command, no validation call and no
                // events.
                if (_ShowBars != value)
                {
                    // The description is built before validation from Title, then the new value,
                    // then the old value. Going from false to true it reads "<Title>.ShowBars
                    // <True->False>". The inherited Namespace is passed along.
                    MeasurementCommand cmd = new MeasurementCommand(string.Format("{0}.ShowBars <{1}->{2}>", this.Title, value, _ShowBars), Namespace);
                    // If a validating handler cancels, the command is dropped unused, and the
                    // field and all notifications are left untouched.
                    if (OnShowBarsValidating(value))
                    {
                        // Old and new values are captured before the field is written, so the
                        // command keeps the state as it was at this call.
                        cmd.PreValue = _ShowBars;
                        cmd.SetValue = value;
                        // Undo restores the captured old value through the same changing, write,
                        // changed sequence as an ordinary set, so listeners see undo as a normal
                        // change. It skips validation and the equality check and appends nothing,
                        // so undoing does not produce a new undo entry.
                        cmd.UndoAction = (preVal) =>
                        {
                            OnBeforeShowBarsChanged();
                            _ShowBars = (bool)preVal;
                            OnShowBarsChanged();
                        };
                        // Redo mirrors undo, reapplying the value that was set.
                        cmd.RedoAction = (setVal) =>
                        {
                            OnBeforeShowBarsChanged();
                            _ShowBars = (bool)setVal;
                            OnShowBarsChanged();
                        };
                        // PropertyChanging is raised while the field still holds the old value,
                        // and the changed notifications run after the write. Listeners can
                        // therefore read both the before and the after state.
                        OnBeforeShowBarsChanged();
                        _ShowBars = value;
                        OnShowBarsChanged();
                        // The command is appended last, after the changed handlers have run. If
                        // one of them throws, the field keeps the new value and no undo entry is
                        // recorded.
                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }
        /// <summary>
        /// Veto hook. It wraps the proposed value in ValidatingEventArgs and runs every
        /// ShowBarsValidating handler on that one args object, then returns true unless Cancel ends
        /// up set. A later handler sees, and can reset, an earlier handler's Cancel. An override
        /// that does not call the base skips the event entirely.
        /// </summary>
        protected internal virtual bool OnShowBarsValidating(bool value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            ShowBarsValidating?.Invoke(this, e);
            return !e.Cancel;
        }
        /// <summary>
        /// Raised before any change is applied; a handler sets Cancel on the args to reject the
        /// value.
        /// </summary>
        public event EventHandler<ValidatingEventArgs> ShowBarsValidating;
        /// <summary>
        /// The name passed must match the property name exactly, because listeners of the base
        /// class's changing notification match on that string.
        /// </summary>
        protected internal virtual void OnBeforeShowBarsChanged()
        {
            this.RaisePropertyChanging("ShowBars");
        }
        /// <summary>
        /// Raised after the field holds its new value, and also after undo and redo, since those
        /// delegates call the same notifier.
        /// </summary>
        public event EventHandler ShowBarsChanged;
        /// <summary>
        /// The specific event fires before the general property-changed notification, so its
        /// handlers run first.
        /// </summary>
        protected internal virtual void OnShowBarsChanged()
        {
            ShowBarsChanged?.Invoke(this, EventArgs.Empty);
            this.RaisePropertyChanged("ShowBars", true);
        }

        /// <summary>
        /// Same undoable setter pattern as ShowBars.
        /// </summary>
        [ReadOnly(false), Browsable(true)]
        [RefreshProperties(RefreshProperties.All)]
        [ResourceDisplayName("ReportOptions.UseCustomColor")]
        [ResourceDescription("ReportOptions.UseCustomColor")]
        [ResourceCategory("Behaviour")]
        public bool UseCustomColor
        {
            get { return _UseCustomColor; }
            set
            {
                if (_UseCustomColor != value)
                {
                    MeasurementCommand cmd = new MeasurementCommand(string.Format("{0}.UseCustomColor <{1}->{2}>", this.Title, value, _UseCustomColor), Namespace);
                    // As with every property here, a cancelled validation means this command
                    // object is simply discarded.
                    if (OnUseCustomColorValidating(value))
                    {
                        cmd.PreValue = _UseCustomColor;
                        cmd.SetValue = value;
                        // Restores the flag that was in effect before this set, raising the same
                        // notifications as a user edit.
                        cmd.UndoAction = (preVal) =>
                        {
                            OnBeforeUseCustomColorChanged();
                            _UseCustomColor = (bool)preVal;
                            OnUseCustomColorChanged();
                        };
                        cmd.RedoAction = (setVal) =>
                        {
                            OnBeforeUseCustomColorChanged();
                            _UseCustomColor = (bool)setVal;
                            OnUseCustomColorChanged();
                        };
                        OnBeforeUseCustomColorChanged();
                        _UseCustomColor = value;
                        OnUseCustomColorChanged();
                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }
        /// <summary>
        /// With no UseCustomColorValidating subscribers, the null-conditional call does nothing,
        /// and the result depends only on the args' initial Cancel state.
        /// </summary>
        protected internal virtual bool OnUseCustomColorValidating(bool value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            UseCustomColorValidating?.Invoke(this, e);
            return !e.Cancel;
        }
        public event EventHandler<ValidatingEventArgs> UseCustomColorValidating;
        protected internal virtual void OnBeforeUseCustomColorChanged()
        {
            this.RaisePropertyChanging("UseCustomColor");
        }
        /// <summary>
        /// Fires for direct sets and for undo and redo alike.
        /// </summary>
        public event EventHandler UseCustomColorChanged;
        protected internal virtual void OnUseCustomColorChanged()
        {
            UseCustomColorChanged?.Invoke(this, EventArgs.Empty);
            this.RaisePropertyChanged("UseCustomColor", true);
        }

        /// <summary>
        /// Color setter on the same pattern. The != check uses System.Drawing.Color equality, so
        /// two colors with the same ARGB but different known-color state count as different and
        /// create a command.
        /// </summary>
        [ReadOnly(false), Browsable(true)]
        [RefreshProperties(RefreshProperties.All)]
        [ResourceDisplayName("ReportOptions.BorderBackground")]
        [ResourceDescription("ReportOptions.BorderBackground")]
        [ResourceCategory("Color")]
        public Color BorderBackground
        {
            get { return _BorderBackground; }
            set
            {
                if (_BorderBackground != value)
                {
                    // Colors format through Color.ToString, so the default white gives the text
                    // "Color [A=255, R=255, G=255, B=255]" on each side of the arrow.
                    MeasurementCommand cmd = new MeasurementCommand(string.Format("{0}.BorderBackground <{1}->{2}>", this.Title, value, _BorderBackground), Namespace);
                    if (OnBorderBackgroundValidating(value))
                    {
                        cmd.PreValue = _BorderBackground;
                        cmd.SetValue = value;
                        cmd.UndoAction = (preVal) =>
                        {
                            OnBeforeBorderBackgroundChanged();
                            // The cast unboxes an object to Color; it throws InvalidCastException
                            // if the delegate receives anything other than a boxed Color.
                            _BorderBackground = (Color)preVal;
                            OnBorderBackgroundChanged();
                        };
                        cmd.RedoAction = (setVal) =>
                        {
                            OnBeforeBorderBackgroundChanged();
                            _BorderBackground = (Color)setVal;
                            OnBorderBackgroundChanged();
                        };
                        OnBeforeBorderBackgroundChanged();
                        _BorderBackground = value;
                        OnBorderBackgroundChanged();
                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }
        /// <summary>
        /// Veto hook for the border color; a handler that sets Cancel leaves the previous color and
        /// the undo history unchanged.
        /// </summary>
        protected internal virtual bool OnBorderBackgroundValidating(Color value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            BorderBackgroundValidating?.Invoke(this, e);
            return !e.Cancel;
        }
        public event EventHandler<ValidatingEventArgs> BorderBackgroundValidating;
        protected internal virtual void OnBeforeBorderBackgroundChanged()
        {
            this.RaisePropertyChanging("BorderBackground");
        }
        public event EventHandler BorderBackgroundChanged;
        protected internal virtual void OnBorderBackgroundChanged()
        {
            BorderBackgroundChanged?.Invoke(this, EventArgs.Empty);
            this.RaisePropertyChanged("BorderBackground", true);
        }

        /// <summary>
        /// Same undoable Color pattern; the constructor default is opaque white.
        /// </summary>
        [ReadOnly(false), Browsable(true)]
        [RefreshProperties(RefreshProperties.All)]
        [ResourceDisplayName("ReportOptions.ChartBackground")]
        [ResourceDescription("ReportOptions.ChartBackground")]
        [ResourceCategory("Color")]
        public Color ChartBackground
        {
            get { return _ChartBackground; }
            set
            {
                if (_ChartBackground != value)
                {
                    MeasurementCommand cmd = new MeasurementCommand(string.Format("{0}.ChartBackground <{1}->{2}>", this.Title, value, _ChartBackground), Namespace);
                    if (OnChartBackgroundValidating(value))
                    {
                        cmd.PreValue = _ChartBackground;
                        cmd.SetValue = value;
                        cmd.UndoAction = (preVal) =>
                        {
                            OnBeforeChartBackgroundChanged();
                            // Restores the previous chart background with the full changing and
                            // changed notification pair.
                            _ChartBackground = (Color)preVal;
                            OnChartBackgroundChanged();
                        };
                        cmd.RedoAction = (setVal) =>
                        {
                            OnBeforeChartBackgroundChanged();
                            _ChartBackground = (Color)setVal;
                            OnChartBackgroundChanged();
                        };
                        OnBeforeChartBackgroundChanged();
                        _ChartBackground = value;
                        OnChartBackgroundChanged();
                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }
        /// <summary>
        /// Every ChartBackgroundValidating handler receives the same args instance for this one
        /// proposed color.
        /// </summary>
        protected internal virtual bool OnChartBackgroundValidating(Color value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            ChartBackgroundValidating?.Invoke(this, e);
            return !e.Cancel;
        }
        public event EventHandler<ValidatingEventArgs> ChartBackgroundValidating;
        protected internal virtual void OnBeforeChartBackgroundChanged()
        {
            this.RaisePropertyChanging("ChartBackground");
        }
        public event EventHandler ChartBackgroundChanged;
        protected internal virtual void OnChartBackgroundChanged()
        {
            ChartBackgroundChanged?.Invoke(this, EventArgs.Empty);
            this.RaisePropertyChanged("ChartBackground", true);
        }

        /// <summary>
        /// Same undoable Color pattern. The setter records and notifies under the name XAxisColor,
        /// which is what undo descriptions and change listeners see.
        /// </summary>
        [ReadOnly(false), Browsable(true)]
        [RefreshProperties(RefreshProperties.All)]
        [ResourceDisplayName("ReportOptions.YAxisColor")]
        [ResourceDescription("ReportOptions.YAxisColor")]
        [ResourceCategory("Color")]
        public Color XAxisColor
        {
            get { return _XAxisColor; }
            set
            {
                if (_XAxisColor != value)
                {
                    // The description shows the new value before the old one, as in every setter
                    // here.
                    MeasurementCommand cmd = new MeasurementCommand(string.Format("{0}.XAxisColor <{1}->{2}>", this.Title, value, _XAxisColor), Namespace);
                    if (OnXAxisColorValidating(value))
                    {
                        cmd.PreValue = _XAxisColor;
                        cmd.SetValue = value;
                        cmd.UndoAction = (preVal) =>
                        {
                            OnBeforeXAxisColorChanged();
                            _XAxisColor = (Color)preVal;
                            OnXAxisColorChanged();
                        };
                        cmd.RedoAction = (setVal) =>
                        {
                            OnBeforeXAxisColorChanged();
                            _XAxisColor = (Color)setVal;
                            OnXAxisColorChanged();
                        };
                        OnBeforeXAxisColorChanged();
                        _XAxisColor = value;
                        OnXAxisColorChanged();
                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }
        protected internal virtual bool OnXAxisColorValidating(Color value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            XAxisColorValidating?.Invoke(this, e);
            return !e.Cancel;
        }
        public event EventHandler<ValidatingEventArgs> XAxisColorValidating;
        protected internal virtual void OnBeforeXAxisColorChanged()
        {
            this.RaisePropertyChanging("XAxisColor");
        }
        public event EventHandler XAxisColorChanged;
        /// <summary>
        /// Specific event first, then the general property-changed notification.
        /// </summary>
        protected internal virtual void OnXAxisColorChanged()
        {
            XAxisColorChanged?.Invoke(this, EventArgs.Empty);
            this.RaisePropertyChanged("XAxisColor", true);
        }

        /// <summary>
        /// Same undoable Color pattern; the constructor default is opaque black, built with
        /// FromArgb(0, 0, 0).
        /// </summary>
        [ReadOnly(false), Browsable(true)]
        [RefreshProperties(RefreshProperties.All)]
        [ResourceDisplayName("ReportOptions.XGridColor")]
        [ResourceDescription("ReportOptions.XGridColor")]
        [ResourceCategory("Color")]
        public Color XGridColor
        {
            get { return _XGridColor; }
            set
            {
                if (_XGridColor != value)
                {
                    MeasurementCommand cmd = new MeasurementCommand(string.Format("{0}.XGridColor <{1}->{2}>", this.Title, value, _XGridColor), Namespace);
                    if (OnXGridColorValidating(value))
                    {
                        cmd.PreValue = _XGridColor;
                        cmd.SetValue = value;
                        cmd.UndoAction = (preVal) =>
                        {
                            OnBeforeXGridColorChanged();
                            // Restores the old grid color without running XGridColorValidating
                            // again.
                            _XGridColor = (Color)preVal;
                            OnXGridColorChanged();
                        };
                        cmd.RedoAction = (setVal) =>
                        {
                            OnBeforeXGridColorChanged();
                            _XGridColor = (Color)setVal;
                            OnXGridColorChanged();
                        };
                        OnBeforeXGridColorChanged();
                        _XGridColor = value;
                        OnXGridColorChanged();
                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }
        protected internal virtual bool OnXGridColorValidating(Color value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            XGridColorValidating?.Invoke(this, e);
            return !e.Cancel;
        }
        public event EventHandler<ValidatingEventArgs> XGridColorValidating;
        protected internal virtual void OnBeforeXGridColorChanged()
        {
            this.RaisePropertyChanging("XGridColor");
        }
        public event EventHandler XGridColorChanged;
        protected internal virtual void OnXGridColorChanged()
        {
            XGridColorChanged?.Invoke(this, EventArgs.Empty);
            this.RaisePropertyChanged("XGridColor", true);
        }

        /// <summary>
        /// Same undoable Color pattern; the constructor default is opaque black.
        /// </summary>
        [ReadOnly(false), Browsable(true)]
        [RefreshProperties(RefreshProperties.All)]
        [ResourceDisplayName("ReportOptions.YAxisColor")]
        [ResourceDescription("ReportOptions.YAxisColor")]
        [ResourceCategory("Data")]
        public Color YAxisColor
        {
            get { return _YAxisColor; }
            set
            {
                if (_YAxisColor != value)
                {
                    MeasurementCommand cmd = new MeasurementCommand(string.Format("{0}.YAxisColor <{1}->{2}>", this.Title, value, _YAxisColor), Namespace);
                    if (OnYAxisColorValidating(value))
                    {
                        cmd.PreValue = _YAxisColor;
                        cmd.SetValue = value;
                        cmd.UndoAction = (preVal) =>
                        {
                            OnBeforeYAxisColorChanged();
                            _YAxisColor = (Color)preVal;
                            OnYAxisColorChanged();
                        };
                        cmd.RedoAction = (setVal) =>
                        {
                            OnBeforeYAxisColorChanged();
                            _YAxisColor = (Color)setVal;
                            OnYAxisColorChanged();
                        };
                        OnBeforeYAxisColorChanged();
                        _YAxisColor = value;
                        OnYAxisColorChanged();
                        // Recorded only after the change has been applied and announced.
                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }
        protected internal virtual bool OnYAxisColorValidating(Color value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            YAxisColorValidating?.Invoke(this, e);
            return !e.Cancel;
        }
        public event EventHandler<ValidatingEventArgs> YAxisColorValidating;
        protected internal virtual void OnBeforeYAxisColorChanged()
        {
            this.RaisePropertyChanging("YAxisColor");
        }
        public event EventHandler YAxisColorChanged;
        protected internal virtual void OnYAxisColorChanged()
        {
            YAxisColorChanged?.Invoke(this, EventArgs.Empty);
            this.RaisePropertyChanged("YAxisColor", true);
        }

        /// <summary>
        /// Same undoable Color pattern; the constructor default is opaque black.
        /// </summary>
        [ReadOnly(false), Browsable(true)]
        [RefreshProperties(RefreshProperties.All)]
        [ResourceDisplayName("ReportOptions.YGridColor")]
        [ResourceDescription("ReportOptions.YGridColor")]
        [ResourceCategory("Misc")]
        public Color YGridColor
        {
            get { return _YGridColor; }
            set
            {
                if (_YGridColor != value)
                {
                    MeasurementCommand cmd = new MeasurementCommand(string.Format("{0}.YGridColor <{1}->{2}>", this.Title, value, _YGridColor), Namespace);
                    if (OnYGridColorValidating(value))
                    {
                        cmd.PreValue = _YGridColor;
                        cmd.SetValue = value;
                        cmd.UndoAction = (preVal) =>
                        {
                            OnBeforeYGridColorChanged();
                            _YGridColor = (Color)preVal;
                            OnYGridColorChanged();
                        };
                        cmd.RedoAction = (setVal) =>
                        {
                            OnBeforeYGridColorChanged();
                            _YGridColor = (Color)setVal;
                            OnYGridColorChanged();
                        };
                        OnBeforeYGridColorChanged();
                        // Written between the changing and changed notifications, as in the undo
                        // and redo delegates above.
                        _YGridColor = value;
                        OnYGridColorChanged();
                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }
        protected internal virtual bool OnYGridColorValidating(Color value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            YGridColorValidating?.Invoke(this, e);
            return !e.Cancel;
        }
        public event EventHandler<ValidatingEventArgs> YGridColorValidating;
        protected internal virtual void OnBeforeYGridColorChanged()
        {
            this.RaisePropertyChanging("YGridColor");
        }
        public event EventHandler YGridColorChanged;
        protected internal virtual void OnYGridColorChanged()
        {
            YGridColorChanged?.Invoke(this, EventArgs.Empty);
            this.RaisePropertyChanged("YGridColor", true);
        }

        /// <summary>
        /// Same undoable flag pattern. Its default false equals the field's initial value, so the
        /// constructor's assignment records nothing.
        /// </summary>
        [ReadOnly(false), Browsable(true)]
        [RefreshProperties(RefreshProperties.All)]
        [ResourceDisplayName("ReportOptions.ExportRawData")]
        [ResourceDescription("ReportOptions.ExportRawData")]
        [ResourceCategory("Misc")]
        public bool ExportRawData
        {
            get { return _ExportRawData; }
            set
            {
                if (_ExportRawData != value)
                {
                    MeasurementCommand cmd = new MeasurementCommand(string.Format("{0}.ExportRawData <{1}->{2}>", this.Title, value, _ExportRawData), Namespace);
                    // Returns false when a handler cancels; the flag then keeps its current value.
                    if (OnExportRawDataValidating(value))
                    {
                        cmd.PreValue = _ExportRawData;
                        cmd.SetValue = value;
                        cmd.UndoAction = (preVal) =>
                        {
                            OnBeforeExportRawDataChanged();
                            _ExportRawData = (bool)preVal;
                            OnExportRawDataChanged();
                        };
                        cmd.RedoAction = (setVal) =>
                        {
                            OnBeforeExportRawDataChanged();
                            _ExportRawData = (bool)setVal;
                            OnExportRawDataChanged();
                        };
                        OnBeforeExportRawDataChanged();
                        _ExportRawData = value;
                        OnExportRawDataChanged();
                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }
        /// <summary>
        /// Veto hook for the flag; override it to reject values without subscribing to
        /// ExportRawDataValidating.
        /// </summary>
        protected internal virtual bool OnExportRawDataValidating(bool value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            ExportRawDataValidating?.Invoke(this, e);
            return !e.Cancel;
        }
        public event EventHandler<ValidatingEventArgs> ExportRawDataValidating;
        protected internal virtual void OnBeforeExportRawDataChanged()
        {
            this.RaisePropertyChanging("ExportRawData");
        }
        public event EventHandler ExportRawDataChanged;
        /// <summary>
        /// Named "ExportRawData" so that name-based listeners match this property.
        /// </summary>
        protected internal virtual void OnExportRawDataChanged()
        {
            ExportRawDataChanged?.Invoke(this, EventArgs.Empty);
            this.RaisePropertyChanged("ExportRawData", true);
        }

    }
}
