using System;
using System.CodeDom;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Scope2.Communications;

namespace TwinCAT.Analytics.DataScout
{
    /// <summary>
    /// Defines a charting object that can be used with a normal chart or an extended chart object
    /// </summary>
    public class ChartingComponent : MeasurementMemberBase, IDataScoutInput, IDisposable
    {
        #region Fields

        /// <summary>
        /// Parallel buffers: entry i of _times and entry i of _values belong to the same sample.
        /// After construction, they are touched only while holding _changeChartDataLock.
        /// </summary>
        List<long> _times;
        List<object> _values;

        private bool _refreshRequested;
        private bool _visible;
        /// <summary>
        /// Guards the sample buffers and DataType switches. The Flush and Clear events and every
        /// DataType setter callout are raised while this lock is held. Those handlers must not wait
        /// on another thread that needs the lock. Re-entry on the same thread is allowed, which
        /// lets CacheSample call FlushSamples.
        /// </summary>
        object _changeChartDataLock = new object();

        private Color _drawColor;
        private DataType _dataType;
        private bool _showMarks;

        private bool _disposed;
        #endregion

        #region Constructors

        /// <summary>
        /// Default constructor, required for WinForms/WPF
        /// </summary>
        public ChartingComponent()
        {
            // The main constructor chains here, so the buffers exist before any of its property
            // setters run.
            _times = new List<long>();
            _values = new List<object>();
        }

        /// <summary>
        /// Main constructor.  Makes sure that all variables are set for functionality
        /// </summary>
        /// <param name="type">Data Type of the variable from <see cref="DataType"/></param>
        /// <param name="visible">Is this object currently visible?</param>
        /// <param name="drawColor">Chart drawing color</param>
        /// <param name="name">Name of this item</param>
        public ChartingComponent(DataType type, bool visible, Color drawColor, string name) : this()
        {
            // These go through the undoable setters. Each value that differs from its default
            // appends its own command to the undo history. The DataType assignment also raises
            // RequestRefresh, but nothing can be subscribed yet.
            DrawColor = drawColor;//The initial color
            Visible = visible;//Is this chart visible?
            DataType = type;
            Name = name;
        }

        #endregion

        #region Events

        /// <summary>
        /// General Handler when a component goes away (Used for things like Stream Variables)
        /// </summary>
        public event EventHandler RequestRemove;

        /// <summary>
        /// Handler when request to refresh the view (data) is raised
        /// </summary>
        public event EventHandler RequestRefresh;

        /// <summary>
        /// Handler for new values to plot
        /// </summary>
        public event EventHandler<FlushEventArgs> Flush;

        /// <summary>
        /// Handler for clearing the view
        /// </summary>
        public event EventHandler Clear;
        #endregion

        #region Properties

        /// <summary>
        /// Does this object require a refresh? 
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false), Browsable(true), DisplayName("RefreshRequested"), Description(""), Category("Misc")]
        public bool RefreshRequested
        {
            get { return _refreshRequested; }
            set
            {
                // Assigning the current value records no command and raises no events.
                if (_refreshRequested != value)
                {
                    // The description lists the new value first and the old one second, for
                    // example "Trace.RefreshRequested <True->False>".
                    var cmd = new MeasurementCommand($"{this.Title}.RefreshRequested <{value}->{_refreshRequested}>", Namespace);
                    // If any Validating handler sets Cancel, the field stays as it was and nothing
                    // is appended to the history.
                    if (OnRefreshRequestedValidating(value))
                    {
                        cmd.PreValue = _refreshRequested;
                        cmd.SetValue = value;
                        // Undo and redo write the field directly rather than through this setter.
                        // Replaying history therefore skips validation and never appends further
                        // commands.
                        cmd.UndoAction = (preVal) =>
                        {
                            this.OnBeforeRefreshRequestedChanged();
                            this._refreshRequested = (bool)preVal;
                            this.OnRefreshRequestedChanged();
                        };
                        cmd.RedoAction = (setVal) =>
                        {
                            this.OnBeforeRefreshRequestedChanged();
                            this._refreshRequested = (bool)setVal;
                            this.OnRefreshRequestedChanged();
                        };
                        // Order matters: changing, then assign, then changed, and only then
                        // record. If a changed handler throws, the value is already set but no
                        // command is appended.
                        this.OnBeforeRefreshRequestedChanged();
                        _refreshRequested = value;
                        this.OnRefreshRequestedChanged();
                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }

        /// <summary>
        /// Internal CallOut for Validating
        /// </summary>
        protected internal virtual bool OnRefreshRequestedValidating(bool value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            RefreshRequestedValidating?.Invoke(this, e);
            return !(e.Cancel);
        }

        /// <summary>
        /// Validating for the RefreshRequested Property
        /// </summary>
        public event EventHandler<ValidatingEventArgs> RefreshRequestedValidating;

        /// <summary>
        /// Internal callout for Before the value changes
        /// </summary>
        protected internal virtual void OnBeforeRefreshRequestedChanged()
        {
            RaisePropertyChanging("RefreshRequested");
        }

        /// <summary>
        /// After the value has changed
        /// </summary>
        public event EventHandler RefreshRequestedChanged;

        /// <summary>
        /// Internal Callout for After the Value has changed
        /// </summary>
        protected internal virtual void OnRefreshRequestedChanged()
        {
            RefreshRequestedChanged?.Invoke(this, EventArgs.Empty);
            RaisePropertyChanged("RefreshRequested", true);
            // Only a value of true asks the chart for data. Clearing the flag, including by undo,
            // does not.
            if (RefreshRequested)
            {
                RaiseRefreshData();
            }
        }

        /// <summary>
        /// Visible in a chart?
        /// </summary>
        [ReadOnly(false), Browsable(false)]
        public bool Visible
        {
            get { return _visible; }
            set
            {
                if (_visible != value)
                {
                    var cmd = new MeasurementCommand($"{this.Title}.Visible <{value}->{_visible}>", Namespace);
                    if (OnVisibleValidating(value))
                    {
                        cmd.PreValue = _visible;
                        cmd.SetValue = value;
                        cmd.UndoAction = (preVal) =>
                        {
                            this.OnBeforeVisibleChanged();
                            this._visible = (bool)preVal;
                            this.OnVisibleChanged();
                        };
                        cmd.RedoAction = (setVal) =>
                        {
                            this.OnBeforeVisibleChanged();
                            this._visible = (bool)setVal;
                            this.OnVisibleChanged();
                        };
                        this.OnBeforeVisibleChanged();
                        _visible = value;
                        this.OnVisibleChanged();
                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }

        /// <summary>
        /// Internal CallOut for Validating
        /// </summary>
        protected internal virtual bool OnVisibleValidating(bool value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            VisibleValidating?.Invoke(this, e);
            return !(e.Cancel);
        }

        /// <summary>
        /// Validating for the Visible Property
        /// </summary>
        public event EventHandler<ValidatingEventArgs> VisibleValidating;

        /// <summary>
        /// Internal callout for Before the value changes
        /// </summary>
        protected internal virtual void OnBeforeVisibleChanged()
        {
            RaisePropertyChanging("Visible");
        }

        /// <summary>
        /// After the value has changed
        /// </summary>
        public event EventHandler VisibleChanged;

        /// <summary>
        /// Internal Callout for After the Value has changed
        /// </summary>
        protected internal virtual void OnVisibleChanged()
        {
            VisibleChanged?.Invoke(this, EventArgs.Empty);
            RaisePropertyChanged("Visible", true);
        }

        /// <summary>
        /// What color to draw this component
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false), Browsable(true), DisplayName("DrawColor"), Description(""), Category("Misc")]
        public Color DrawColor
        {
            get { return _drawColor; }
            set
            {
                if (_drawColor != value)
                {
                    var cmd = new MeasurementCommand($"{this.Title}.DrawColor <{value}->{_drawColor}>", Namespace);
                    if (OnDrawColorValidating(value))
                    {
                        cmd.PreValue = _drawColor;
                        cmd.SetValue = value;
                        cmd.UndoAction = (preVal) =>
                        {
                            this.OnBeforeDrawColorChanged();
                            this._drawColor = (Color)preVal;
                            this.OnDrawColorChanged();
                        };
                        cmd.RedoAction = (setVal) =>
                        {
                            this.OnBeforeDrawColorChanged();
                            this._drawColor = (Color)setVal;
                            this.OnDrawColorChanged();
                        };
                        this.OnBeforeDrawColorChanged();
                        _drawColor = value;
                        this.OnDrawColorChanged();
                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }

        /// <summary>
        /// Internal CallOut for Validating
        /// </summary>
        protected internal virtual bool OnDrawColorValidating(Color value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            DrawColorValidating?.Invoke(this, e);
            return !(e.Cancel);
        }

        /// <summary>
        /// Validating for the DrawColor Property
        /// </summary>
        public event EventHandler<ValidatingEventArgs> DrawColorValidating;

        /// <summary>
        /// Internal callout for Before the value changes
        /// </summary>
        protected internal virtual void OnBeforeDrawColorChanged()
        {
            RaisePropertyChanging("DrawColor");
        }

        /// <summary>
        /// After the value has changed
        /// </summary>
        public event EventHandler DrawColorChanged;

        /// <summary>
        /// Internal Callout for After the Value has changed
        /// </summary>
        protected internal virtual void OnDrawColorChanged()
        {
            DrawColorChanged?.Invoke(this, EventArgs.Empty);
            RaisePropertyChanged("DrawColor", true);
        }

        /// <summary>
        /// Type of Data being collected and drawn
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false), Browsable(true), DisplayName("DataType"), Description(""), Category("Misc")]
        public DataType DataType
        {
            get { return _dataType; }
            set
            {
                // Compares references, so two distinct DataType instances always count as a
                // change, even if they describe the same type.
                if ((object)_dataType != (object)value)
                {
                    // Held through validation, the change events and the refresh request. A sample
                    // therefore cannot be cached, converted or flushed halfway through a type
                    // switch.
                    lock (_changeChartDataLock) //Can't allow for destroy caches and type switching while redrawing or appending
                    {
                        var cmd = new MeasurementCommand($"{this.Title}.DataType <{value}->{_dataType}>", Namespace);
                        if (OnDataTypeValidating(value))
                        {
                            cmd.PreValue = _dataType;
                            cmd.SetValue = value;
                            cmd.UndoAction = (preVal) =>
                            {
                                this.OnBeforeDataTypeChanged();
                                this._dataType = (DataType)preVal;
                                this.OnDataTypeChanged();
                            };
                            cmd.RedoAction = (setVal) =>
                            {
                                this.OnBeforeDataTypeChanged();
                                this._dataType = (DataType)setVal;
                                this.OnDataTypeChanged();
                            };
                            // The changing notification is skipped when there was no previous
                            // type, as on first assignment. The changed notification and refresh
                            // still fire.
                            if (_dataType != null)
                            {
                                this.OnBeforeDataTypeChanged();
                            }
                            _dataType = value;
                            this.OnDataTypeChanged();
                            UndoRedoManager.Instance.Append(cmd);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Internal CallOut for Validating
        /// </summary>
        protected internal virtual bool OnDataTypeValidating(DataType value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            DataTypeValidating?.Invoke(this, e);
            return !(e.Cancel);
        }

        /// <summary>
        /// Validating for the DataType Property
        /// </summary>
        public event EventHandler<ValidatingEventArgs> DataTypeValidating;

        /// <summary>
        /// Internal callout for Before the value changes
        /// </summary>
        protected internal virtual void OnBeforeDataTypeChanged()
        {
            RaisePropertyChanging("DataType");
        }

        /// <summary>
        /// After the value has changed
        /// </summary>
        public event EventHandler DataTypeChanged;

        /// <summary>
        /// Internal Callout for After the Value has changed
        /// </summary>
        protected internal virtual void OnDataTypeChanged()
        {
            DataTypeChanged?.Invoke(this, EventArgs.Empty);
            RaisePropertyChanged("DataType", true);
            // Every type switch asks the chart to reload, including switches made by undo and
            // redo.
            RaiseRefreshData();
        }

        /// <summary>
        /// With no DataType set, the chart interface reports the default Scope2DataType value.
        /// </summary>
        Scope2DataType IDataScoutInput.DataType { get { return DataType?.ScopeType ?? default(Scope2DataType); } }

        /// <summary>
        /// Should we display marks on the chart which lets you click on the chart for values
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false), Browsable(true), DisplayName("ShowMarks"), Description(""), Category("Misc")]
        public bool ShowMarks
        {
            get { return _showMarks; }
            set
            {
                if (_showMarks != value)
                {
                    var cmd = new MeasurementCommand($"{this.Title}.ShowMarks <{value}->{_showMarks}>", Namespace);
                    if (OnShowMarksValidating(value))
                    {
                        cmd.PreValue = _showMarks;
                        cmd.SetValue = value;
                        cmd.UndoAction = (preVal) =>
                        {
                            this.OnBeforeShowMarksChanged();
                            this._showMarks = (bool)preVal;
                            this.OnShowMarksChanged();
                        };
                        cmd.RedoAction = (setVal) =>
                        {
                            this.OnBeforeShowMarksChanged();
                            this._showMarks = (bool)setVal;
                            this.OnShowMarksChanged();
                        };
                        this.OnBeforeShowMarksChanged();
                        _showMarks = value;
                        this.OnShowMarksChanged();
                        UndoRedoManager.Instance.Append(cmd);
                    }
                }
            }
        }

        /// <summary>
        /// Internal CallOut for Validating
        /// </summary>
        protected internal virtual bool OnShowMarksValidating(bool value)
        {
            ValidatingEventArgs e = new ValidatingEventArgs(value);
            ShowMarksValidating?.Invoke(this, e);
            return !(e.Cancel);
        }

        /// <summary>
        /// Validating for the ShowMarks Property
        /// </summary>
        public event EventHandler<ValidatingEventArgs> ShowMarksValidating;

        /// <summary>
        /// Internal callout for Before the value changes
        /// </summary>
        protected internal virtual void OnBeforeShowMarksChanged()
        {
            RaisePropertyChanging("ShowMarks");
        }

        /// <summary>
        /// After the value has changed
        /// </summary>
        public event EventHandler ShowMarksChanged;

        /// <summary>
        /// Internal Callout for After the Value has changed
        /// </summary>
        protected internal virtual void OnShowMarksChanged()
        {
            ShowMarksChanged?.Invoke(this, EventArgs.Empty);
            RaisePropertyChanged("ShowMarks", true);
        }

        #endregion

        #region Methods

        private void RaiseRefreshData()
        {
            RequestRefresh?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raises the request to remove this component
        /// </summary>
        protected virtual void RaiseRequestRemove()
        {
            RequestRemove?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Should call this to cache requests prior to refreshing
        /// </summary>
        /// <param name="time">Time to cache</param>
        /// <param name="value">Value to cache</param>
        public void CacheSample(long time, object value)
        {
            lock (_changeChartDataLock)
            {
                _times.Add(time);
                _values.Add(value);
                // Every 500th buffered sample forces a flush, so the chart gets batches of 500
                // rather than one event per sample. While DataType is null nothing is cleared, so
                // the buffer keeps growing and a flush is tried again at 1000, 1500 and so on.
                if (_times.Count % 500 == 0) //Spam protection!
                    FlushSamples();
            }
        }

        /// <summary>
        /// Should call this to flush new samples and updated the chart
        /// </summary>
        public void FlushSamples()
        {
            // With no type there is nothing to convert to. Buffered samples are kept until a later
            // flush finds a type, or until ClearSamples drops them.
            lock (_changeChartDataLock)
            {
                var dataType = DataType;
                if (dataType == null) return;
                // Values are converted with the type current at flush time, not the one in force
                // when they were cached. Samples cached before a type switch come out in the new
                // type.
                List<object> castedValues = new List<object>();
                foreach (var v in _values)
                {
                    castedValues.Add(dataType.Cast(v));
                }
                // Raised even when the buffers are empty. The time buffer is passed as is and
                // cleared as soon as the handlers return. The converted values are a new list on
                // every flush.
                Flush?.Invoke(this, new FlushEventArgs(_times, castedValues));
                _times.Clear();
                _values.Clear();
            }
        }

        /// <summary>
        /// Should call this to clear the samples and prepare for new ones
        /// </summary>
        public void ClearSamples()
        {
            lock (_changeChartDataLock)
            {
                // Raised before emptying, under the lock. Samples that were cached but not yet
                // flushed are dropped without ever reaching the chart.
                Clear?.Invoke(this, EventArgs.Empty);
                _times.Clear();
                _values.Clear();
            }
        }

        /// <summary>
        /// Has this object been disposed?
        /// </summary>
        public bool Disposed { get { return _disposed; } }
        /// <summary>
        /// Clean up anything needed
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            // Only the first call does any work; later calls return at once.
            if (!Disposed)
            {
                if (disposing)
                {
                    // Goes through the undoable setter, so it records a command and raises the
                    // changing, changed and refresh notifications. Afterwards FlushSamples returns
                    // early.
                    DataType = null;
                }
                _disposed = true;
            }
        }

        /// <summary>
        /// Public means to call dispose
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
