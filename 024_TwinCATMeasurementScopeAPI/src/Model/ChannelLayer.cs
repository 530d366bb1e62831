using System;
using System.Linq;
using TwinCAT.Measurement.ProjectBase;
using System.ComponentModel;
using TC = TwinCAT.Measurement;
using TwinCAT.Measurement.Scope.API.Properties;
using System.Xml.Serialization;
using System.Xml.XPath;
using System.Drawing.Design;

namespace TwinCAT.Measurement.Scope.API.Model
{
    /// <summary>
    /// Class <c>ChannelLayer</c> is a <c>ScopeMemberContainerBase</c>, representing a <c>Channel Layer</c> within the <c>Scope Project Hierarchy</c>.
    /// A <c>Channel Layer</c> acts as container of the channel data views of one certain measurement.
    /// It contains also exactly one <c>Channel Style</c> object, describing presentation parameters for all hosted channel data views.
    /// </summary>
    public class ChannelLayer
        : ScopeMemberContainerBase
    {
        #region Constructor

        /// <summary>
        /// Default constructor to be used for deserialization into object.
        /// </summary>
        public ChannelLayer()
        {
            // set environment setting
            ((IEnvironmentSettings)this).VSHierarchySettings = HierarchyVisibility.ShowOnlyHierarchyTree;

            // This goes through the property setter. Because a fresh Guid always differs from the
            // empty default, it records an undo command and raises change notifications even
            // during construction.
            RelatedChartLayer = Guid.NewGuid();

            // The suffix marks layer files and differs from the ".svstyle" suffix used by styles.
            this.Suffix = ".svclayer";
        }

        /// <summary>
        /// Default constructor which should be used
        /// whenever a new channel layer object is created.
        /// </summary>
        /// <param name="layerGuid"></param>
        public ChannelLayer(Guid layerGuid)
            : this()
        {
            // The chained constructor has already assigned a random Guid, so this assignment
            // usually differs from it. It records a second undo command with the same
            // notifications.
            this.RelatedChartLayer = layerGuid;
        }

        /// <summary>
        /// Copy constructor for the current instance.
        /// </summary>
        /// <param name="channelLayer">Source to be copied from.</param>
        public ChannelLayer(ChannelLayer channelLayer)
            : base(channelLayer)
        {
        }

        #endregion Constructor

        /// <summary>
        /// Event is raised when data has to be cleared from chart.
        /// </summary>
        public event EventHandler ClearData;
        /// <summary>
        /// Event is raised when data is added to this layer.
        /// </summary>
        public event EventHandler<AddDataEventArgs> NewData;
        /// <summary>
        /// Event is raised when Highlight should be executed.
        /// </summary>
        public event EventHandler HighlightEvent;
        /// <summary>
        /// Event is raised when data is removed from this layer.
        /// </summary>
        public event EventHandler<TrimDataEventArgs> TrimData;

        #region RelatedChartLayer

        private Guid _RelatedChartLayer;
        /// <summary>
        /// Represents the <c>RelatedChartLayerGUID</c> property for the <c>ChannelLayer</c>.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(false)]
        [DisplayName("RelatedChartLayer")]
        [Description("")]
        public Guid RelatedChartLayer
        {
            get { return _RelatedChartLayer; }
            set
            {
                if (_RelatedChartLayer != value)
                {
                    // The description is built before validation and lists the new value first,
                    // then the previous one. It is discarded if validation cancels.
                    MeasurementCommand ch = new MeasurementCommand(string.Format("{0}.RelatedChartLayer <{1}->{2}>", this.Title, value, _RelatedChartLayer), Namespace);
                    // A cancelled validation leaves the field untouched and records no command.
                    if (OnRelatedChartLayerValidating(value))
                    {
                        ch.PreValue = _RelatedChartLayer;
                        ch.SetValue = value;
                        // Undo and redo write the field directly rather than through this setter.
                        // They raise the same changing and changed notifications as an edit, but
                        // do not record another command.
                        ch.UndoAction = new Action<object>(preVal =>
                        {
                            OnBeforeRelatedChartLayerChanged();
                            _RelatedChartLayer = (Guid)preVal;
                            OnRelatedChartLayerChanged();
                        });
                        ch.RedoAction = new Action<object>(setVal =>
                        {
                            OnBeforeRelatedChartLayerChanged();
                            _RelatedChartLayer = (Guid)setVal;
                            OnRelatedChartLayerChanged();
                        });

                        // The value is applied before the command is appended, so the manager
                        // receives a command that is already in effect.
                        OnBeforeRelatedChartLayerChanged();
                        _RelatedChartLayer = value;
                        OnRelatedChartLayerChanged();

                        // The command is appended only after a successful change. Setting an equal
                        // value or having validation cancel leaves the undo history untouched.
                        UndoRedoManager.Instance.Append(ch);
                    }
                }
            }
        }

        /// <summary>
        /// Called to validate a new value for the <see cref="RelatedChartLayer"/> property.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        protected internal virtual bool OnRelatedChartLayerValidating(Guid value)
        {
            // The value under test travels in the event args; any handler can veto it by setting
            // Cancel.
            ValidatingEventArgs ev = new ValidatingEventArgs(value);
            RelatedChartLayerValidating?.Invoke(this, ev);
            // With no subscribers Cancel stays unset, so the value is accepted.
            return !ev.Cancel;
        }

        /// <summary>
        /// Raised when the <see cref="RelatedChartLayer"/> property is changing.
        /// </summary>
        public event EventHandler<ValidatingEventArgs> RelatedChartLayerValidating;

        /// <summary>
        /// Raises the property changing notification for <see cref="RelatedChartLayer"/>.
        /// </summary>
        protected internal virtual void OnBeforeRelatedChartLayerChanged()
        {
            // The changing notification always precedes the field write, both here and in undo and
            // redo.
            this.RaisePropertyChanging(nameof(RelatedChartLayer));
        }
        /// <summary>
        /// Raised when the <see cref="RelatedChartLayer"/> was already changed.
        /// </summary>
        public event EventHandler RelatedChartLayerChanged;

        /// <summary>
        /// Raises the <see cref="RelatedChartLayerChanged"/>-event.
        /// </summary>
        protected internal virtual void OnRelatedChartLayerChanged()
        {
            // The dedicated event fires before the general property-changed notification.
            RelatedChartLayerChanged?.Invoke(this, EventArgs.Empty);
            this.RaisePropertyChanged(nameof(RelatedChartLayer), true);
        }

        #endregion RelatedChartLayer

        /// <summary>
        /// Represents the <c>Channel Style</c> object associated with this channel layer.
        /// </summary>
        [XmlIgnore]
        public ChannelStyle Style
        {
            get
            {
                // This is the first ChannelStyle child, or null when the layer has none yet.
                // Callers must check for null.
                return this.FirstOrDefault<ChannelStyle>();
            }
        }

        /// <summary>
        /// Sets visibility of the whole layer
        /// </summary>
        [ReadOnly(false)]
        [Browsable(false)]
        [XmlIgnore]
        public bool IsFullLayerVisible
        {
            get { return _IsFullLayerVisible; }
            // The internal setter records no undo command, so visibility changes made through it
            // cannot be undone.
            internal set
            {
                if (_IsFullLayerVisible != value)
                {
                    OnBeforeIsFullLayerVisibleChanged();

                    _IsFullLayerVisible = value;

                    OnIsFullLayerVisibleChanged();
                }
            }
        }

        /// <summary>
        /// Raises the property changing notification for <see cref="IsFullLayerVisible"/>.
        /// </summary>
        protected internal virtual void OnBeforeIsFullLayerVisibleChanged()
        {
            this.RaisePropertyChanging(nameof(IsFullLayerVisible));
        }
        /// <summary>
        /// Raised when the <see cref="IsFullLayerVisible"/> was already changed.
        /// </summary>
        public event EventHandler IsFullLayerVisibleChanged;

        /// <summary>
        /// Raises the <see cref="IsFullLayerVisibleChanged"/>-event.
        /// </summary>
        protected internal virtual void OnIsFullLayerVisibleChanged()
        {
            this.RaisePropertyChanged(nameof(IsFullLayerVisible), IsFullLayerVisibleChanged, false);
        }

        /// <summary>
        /// Sets a timeOffset for this channel layer.
        /// </summary>
        [RefreshProperties(RefreshProperties.All)]
        [Browsable(false)]
        [XmlIgnore]
        public long TimeOffset
        {
            get { return _TimeOffset; }
            set
            {
                // Here validation is checked before the command is built, so a rejected value
                // creates no command object at all.
                if (_TimeOffset != value && OnTimeOffsetValidating(value))
                {
                    // As with the other properties, the description lists the new value before the
                    // old one.
                    MeasurementCommand ch = new MeasurementCommand(string.Format("{0}.TimeOffset <{1}->{2}>", this.Title, value, _TimeOffset), Namespace);
                    ch.PreValue = _TimeOffset;
                    ch.SetValue = value;
                    ch.UndoAction = new Action<object>(preVal =>
                    {
                        OnBeforeTimeOffsetChanged();
                        _TimeOffset = (long)preVal;
                        OnTimeOffsetChanged();
                    });
                    ch.RedoAction = new Action<object>(setVal =>
                    {
                        OnBeforeTimeOffsetChanged();
                        _TimeOffset = (long)setVal;
                        OnTimeOffsetChanged();
                    });

                    OnBeforeTimeOffsetChanged();
                    _TimeOffset = value;
                    OnTimeOffsetChanged();

                    // Undo and redo of the offset bypass this setter, so undoing does not record a
                    // new command.
                    UndoRedoManager.Instance.Append(ch);
                }
            }
        }

        /// <summary>
        /// Called to validate a new value for the <c>Layer TimeOffset</c> property.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        protected internal virtual bool OnTimeOffsetValidating(long value)
        {
            // The shared helper raises TimeOffsetValidating and reports whether the value may be
            // applied.
            return RaiseValidationEvent(this.TimeOffsetValidating, value);
        }
        /// <summary>
        /// Raised when the <c>Layer TimeOffset</c> is changing.
        /// </summary>
        public event EventHandler<ValidatingEventArgs> TimeOffsetValidating;

        /// <summary>
        /// Raises the property changing notification for <see cref="TimeOffset"/>.
        /// </summary>
        protected internal virtual void OnBeforeTimeOffsetChanged()
        {
            this.RaisePropertyChanging(nameof(TimeOffset));
        }
        /// <summary>
        /// Raised when the <c>Layer TimeOffset</c> was already changed.
        /// </summary>
        public event EventHandler TimeOffsetChanged;

        /// <summary>
        /// Raises the <see cref="TimeOffsetChanged"/>-event.
        /// </summary>
        protected internal virtual void OnTimeOffsetChanged()
        {
            this.RaisePropertyChanged(nameof(TimeOffset), TimeOffsetChanged, false);
        }

        /// <summary>
        /// Called when a <c>YT chart</c> based layer receives new data.
        /// Raises the <see cref="NewData"/>-event.
        /// </summary>
        /// <param name="data"></param>
        internal void AddYTData(AddDataYTEventArgs data)
        {
            // Clearing happens before NewData is raised, so subscribers receive the new values
            // after the old ones are gone.
            if (data.ClearDisplayBeforeAdd)
                ClearValues();
            NewData?.Invoke(this, data);
        }

        /// <summary>
        /// Called when a <c>XY chart</c> based layer receives new data.
        /// Raises the <see cref="NewData"/>-event.
        /// </summary>
        /// <param name="data"></param>
        internal void AddXYData(AddDataXYEventArgs data)
        {
            if (data.ClearDisplayBeforeAdd)
                ClearValues();
            NewData?.Invoke(this, data);
        }

        /// <summary>
        /// Called when an <c>Array/Fifo chart</c> based layer receives new data.
        /// Raises the <see cref="NewData"/>-event.
        /// </summary>
        /// <param name="data"></param>
        internal void AddArrayData(AddDataEventArgs data)
        {
            if (data.ClearDisplayBeforeAdd)
                ClearValues();
            NewData?.Invoke(this, data);
        }
        /// <summary>
        /// Called when a <c>Gauge chart</c> based layer receives new data.
        /// Raises the <see cref="NewData"/>-event.
        /// </summary>
        /// <param name="data"></param>
        internal void AddSingleData(AddDataEventArgs data)
        {
            if (data.ClearDisplayBeforeAdd)
                ClearValues();
            NewData?.Invoke(this, data);
        }

        /// <summary>
        /// Clears all the values in all the currently subscribed <c>ChannelDataView</c> objects.
        /// Raises the <see cref="ClearData"/>-event.
        /// </summary>
        internal void ClearValues()
        {
            // Nothing is removed here directly; removal depends entirely on the subscribers of
            // ClearData. With no subscribers this call has no effect.
            ClearData?.Invoke(this, EventArgs.Empty);
        }


        /// <summary>
        /// Trims chart objects to given timestamp range.
        /// </summary>
        /// <param name="startTimestamp"></param>
        /// <param name="endTimestamp"></param>
        internal void TrimYTData(long startTimestamp, long endTimestamp)
        { 
            // Both timestamps are passed through unchecked. Any ordering or range rule is left to
            // the TrimData subscribers.
            TrimData?.Invoke(this, new TrimDataEventArgs(startTimestamp, endTimestamp));
        }

        #region Members

        /// <summary>
        /// Assigns another instance of this class (<c>org</c>).
        /// </summary>
        /// <param name="org">Another instance to assign to this new instance.</param>
        protected override void _SetCopy(MeasurementMemberBase org)
        {
            base._SetCopy(org);

            // For a source that is not a ChannelLayer, only the state copied by the base class is
            // taken over.
            ChannelLayer org_ = org as ChannelLayer;
            if (org_ != null)
            {
                // This goes through the property setter, so copying records an undo command and
                // raises notifications when the Guid differs.
                this.RelatedChartLayer = org_.RelatedChartLayer;
            }
        }

        #endregion

        #region Update Property Attributes

        /// <summary>
        /// Overrides the <c>OnDisplayColorChanged</c> method.
        /// Passes the new display color on to the associated <c>Channel Style</c>.
        /// </summary>
        protected override void OnDisplayColorChanged()
        {
            base.OnDisplayColorChanged();

            // A layer may have no style child yet. The colour is then kept only on the layer.
            if (Style != null)
            {
                // This assignment makes the style's colour follow the layer's colour whenever the
                // layer colour changes.
                Style.DisplayColor = DisplayColor;
            }
        }

        #endregion

        private long _TimeOffset;

        private bool _IsFullLayerVisible;

        /// <summary>
        /// Highlights the charts of this channel
        /// </summary>
        public void Highlight()
        {
            // Highlighting is carried out entirely by the subscribers; with none, this call does
            // nothing.
            HighlightEvent?.Invoke(this, EventArgs.Empty);
        }
    }
}
