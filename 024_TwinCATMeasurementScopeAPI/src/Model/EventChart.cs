/*
 * Defines a chart with no buttons, no panel and chart type None that passes channel data on to an
 * observer. Each channel added gets a NewData subscription, and the last value of every non-empty
 * frame is forwarded through DataChangeHandler with the channel's Guid. Axis groups and channels
 * are validated in the network display mode. NetworkId is an undoable property with its own
 * validation event. The send time and display width follow the historic refresh time. Added
 * members have name checking disabled; axis groups, channels and acquisition interpreters take the
 * chart's hierarchy visibility, and all other members are hidden.
 */
namespace TwinCAT.Measurement.Scope.API.Model
{
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Xml;
    using TwinCAT.Measurement.ProjectBase;
    using TwinCAT.Scope2.ScopeClient;
    using TwinCAT.Scope2.Communications;

    public class EventChart : SingleValuesChart
    {
        /// <summary>
        /// This is the send time used whenever RefreshHistoricRefreshTimes receives a time that is
        /// zero or negative.
        /// </summary>
        protected const long Default_Live_SendTime = 3000000;
        private int _NetWorkId;

        public EventChart()
        {
            HasPanel = false;

            PreferredSendTime = Default_Live_SendTime;
            VSHierarchySettings = HierarchyVisibility.Invisible;
        }

        public EventChart(EventChart eventChart)
            : base(eventChart)
        {
        }

        protected override ButtonsEnabled MasterButtons => ButtonsEnabled.None;

        protected override ButtonsEnabled Buttons => ButtonsEnabled.None;
        [Browsable(false)]
        public override ChartType ChartType => ChartType.None;

        [RefreshProperties(RefreshProperties.All)]
        [ReadOnly(false)]
        [Browsable(true)]
        [ResourceDisplayName("EventChart.NetworkId")]
        [ResourceDescription("EventChart.NetworkId")]
        [ResourceCategory("Misc")]
        public int NetworkId
        {
            get
            {
                return _NetWorkId;
            }
            set
            {
                if (_NetWorkId != value)
                {
                    // The command is built before validation and simply discarded when a handler
                    // refuses the value.
                    var measurement = new MeasurementCommand(string.Format("{0}.NetworkId <{1}->{2}>", Title, value, _NetWorkId), Namespace);
                    if (OnNetworkIdValidating(value))
                    {
                        measurement.PreValue = _NetWorkId;
                        measurement.SetValue = value;
                        measurement.UndoAction = delegate (object preVal)
                        {
                            OnBeforeNetworkIdChanged();
                            _NetWorkId = (int)preVal;
                            OnNetworkIdChanged();
                        };
                        measurement.RedoAction = delegate (object setVal)
                        {
                            OnBeforeNetworkIdChanged();
                            _NetWorkId = (int)setVal;
                            OnNetworkIdChanged();
                        };

                        OnBeforeNetworkIdChanged();
                        _NetWorkId = value;
                        OnNetworkIdChanged();
                        UndoRedoManager.Instance.Append(measurement);
                    }
                }
            }
        }

        protected internal virtual bool OnNetworkIdValidating(int value)
        {
            // With no handler attached, Cancel stays at its initial value and the result decides
            // acceptance.
            var e = new ValidatingEventArgs(value);
            this.NetworkIdValidating?.Invoke(this, e);
            return !e.Cancel;
        }

        public event EventHandler<ValidatingEventArgs> NetworkIdValidating;

        protected internal virtual void OnBeforeNetworkIdChanged()
        {
            RaisePropertyChanging("NetworkId");
        }

        public event EventHandler NetworkIdChanged;

        protected internal virtual void OnNetworkIdChanged()
        {
            // The NetworkIdChanged event is raised before the general property-changed
            // notification.
            this.NetworkIdChanged?.Invoke(this, EventArgs.Empty);
            RaisePropertyChanged("NetworkId", true);
        }

        internal event TwinCAT.Measurement.Extensibility.Interop.ProjectObserver.DataChangeHandler DataChangeHandler;

        internal override bool RefreshHistoricRefreshTimes(long time)
        {
            // For example, a time of 4000000 sets the send time to 1000000 and both display widths
            // to 4000000. A time of zero or less resets only the send time. The method returns
            // false in both cases.
            if (time > 0)
            {
                PreferredSendTime = time / 4;
                DisplayWidth = time;
                DefaultDisplayWidth = time;
            }
            else
            {
                PreferredSendTime = Default_Live_SendTime;
            }

            return false;
        }

        /// <summary>
        /// The override is empty, so forced oversampling requests are accepted without any check
        /// here.
        /// </summary>
        protected override void Acquisition_ValidateForceOversampling(object sender, ValidatingEventArgs e)
        {
            //ignore oversampling
        }

        protected override void OnSubMemberAdded(MeasurementMemberBase Added)
        {
            // Name checking is switched off before the base handler runs, so the base processing
            // already sees it disabled.
            if (Added is IScopeMemberInternal scopeMemberInternal)
                scopeMemberInternal.DisableNameCheck = true;

            base.OnSubMemberAdded(Added);

            if (Added is AxisGroup axisGroup)
            {
                // An axis group without a ValueAxis gets one, so each axis group ends up with at
                // least one.
                if (!axisGroup.SubMember.Any(x => x is ValueAxis))
                {
                    axisGroup.AddMember(new ValueAxis());
                }
                Added.VSHierarchySettings = VSHierarchySettings;
            }
            else if (Added is Channel channel)
            {
                Added.VSHierarchySettings = VSHierarchySettings;
                // Channel_NewData is detached again in OnSubMemberRemoved.
                channel.NewData += Channel_NewData;
            }
            else if (Added is AcquisitionInterpreter)
            {
                Added.VSHierarchySettings = VSHierarchySettings;
            }
            else
            {
                Added.VSHierarchySettings = HierarchyVisibility.Invisible;
            }
        }

        protected override void OnSubMemberRemoved(MeasurementMemberBase Removed)
        {
            base.OnSubMemberRemoved(Removed);

            if (Removed is Channel channel)
            {
                channel.NewData -= Channel_NewData;
            }
        }

        private void Channel_NewData(object sender, AddDataEventArgs e)
        {
            // Frames without values are skipped. Only the last value of a frame is passed on.
            if (sender is MeasurementMemberBase channle && e.Frame.Values.Count > 0)
            {
                DataChangeHandler?.Invoke(this, new ScopeProjectObserver.DataEventArgs(channle.Guid, e.Frame.Values.Last()));
            }
        }

        public override void WriteXml(XmlWriter writer)
        {
            base.WriteXml(writer, true);
        }

        public override void Validate()
        {
            base.Validate();
            foreach (AxisGroup axis in this.SubMember.OfType<AxisGroup>())
                axis.Validate(ScopeDisplayModes.Network);
        }

        protected internal override bool TryValidate(Channel ch)
        {
            return ch.TryValidate(ScopeDisplayModes.Network);
        }

        protected override void OnProjectStateChanged()
        {
            base.OnProjectStateChanged();

            // When the project enters the Reply state, the position is set to half of
            // long.MaxValue and the display is requested.
            if (ScopeState == ScopeViewState.Reply)
            {
                PositionAbsolute = long.MaxValue / 2;
                GetDisplay();
            }
        }

        internal override void _StartDisplay(bool startOverview)
        {
            // The overview is never started, whatever argument the caller passes.
            base._StartDisplay(false);
        }

        protected override void _SetCopy(MeasurementMemberBase org)
        {
            base._SetCopy(org);

            var echoOrg = org as EventChart;
            if (echoOrg != null)
            {
                // The field is copied directly, bypassing the setter, so copying raises no
                // validation, notifications or undo command.
                _NetWorkId = echoOrg.NetworkId;
            }
        }
    }
}
