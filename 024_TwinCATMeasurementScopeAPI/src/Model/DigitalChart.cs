/*
 * Defines a chart that works in the digital display mode. The constructor fixes its name, help key
 * and default width. Validation of axis groups and channels is run against
 * ScopeDisplayModes.Digital. As members are added, each channel style gets a DigitalStyle and a
 * position style. Dynamic styles are limited to the line or the fill area, and axis groups have
 * their title turned off. When user settings are in use, default initialisation first copies the
 * user-settings digital chart and then runs the base defaults.
 */
namespace TwinCAT.Measurement.Scope.API.Model
{
    using System.ComponentModel;
    using System.Linq;
    using TwinCAT.Measurement.ProjectBase;
    using TwinCAT.Scope2.ScopeClient;
    using TwinCAT.Scope2.Communications;

    public class DigitalChart : SingleValuesChart
    {
        public DigitalChart()
        {
            // The default display width starts at the largest long value rather than at a finite
            // span.
            DefaultDisplayWidth = long.MaxValue;
            Name = Properties.Resource.DigitalChart_DigitalChart_Digital_Chart;
            IsFileBased = false;
            FilePath = string.Empty;
            HelpString = "ScopeView_DigitalChart";
        }

        /// <summary>
        /// The copy constructor adds nothing of its own, so all copied state comes from the base
        /// copy constructor.
        /// </summary>
        public DigitalChart(DigitalChart Chart)
            : base(Chart)
        {
        }

        protected override ButtonsEnabled MasterButtons => ButtonsEnabled.AllDigitalMaster;

        protected override ButtonsEnabled Buttons => ButtonsEnabled.AllDigital;

        protected override string ChannelHelpString => "ScopeView_DigitalChannel";

        protected override string AxisHelpString => "ScopeView_DigitalAxis";

        protected override bool CanContainsImageMarker => false;

        [Browsable(false)]
        public override ChartType ChartType => ChartType.Digital;

        protected override void CreateIcon()
        {
            Icon = Properties.Resource.ChartDigital;
        }

        public override void Validate()
        {
            base.Validate();
            // Base validation runs first, then each axis group is checked again against the
            // digital display mode.
            foreach (AxisGroup axis in this.SubMember.OfType<AxisGroup>())
            {
                axis.Validate(ScopeDisplayModes.Digital);
            }
        }

        protected internal override bool TryValidate(Channel ch)
        {
            return ch.TryValidate(ScopeDisplayModes.Digital);
        }

        protected override void OnSubMemberAdded(MeasurementMemberBase Added)
        {
            if (Added is ChannelStyle)
            {
                var style = Added as ChannelStyle;
                // A DigitalStyle is added only when the style has none, so a style that already
                // carries one is not given a second.
                if (!style.SubMember.Any(x => x is DigitalStyle))
                    style.AddMember(new DigitalStyle());

                AddPositionStyle(style);
            }
            else if (Added is DynamicStyle)
            {
                var dynStyle = Added as DynamicStyle;
                // Any ApplyTo value other than line or fill area is reset to the line.
                if (dynStyle.ApplyTo != Linestate.ApplyToLine && dynStyle.ApplyTo != Linestate.ApplyToFillArea)
                    dynStyle.ApplyTo = Linestate.ApplyToLine;
            }

            base.OnSubMemberAdded(Added);

            // This runs after the base handler, so the title flag is cleared only once the base
            // has processed the added axis group.
            var axisGroup = Added as AxisGroup;
            if (axisGroup != null)
                axisGroup.CanShowTitle = false;
        }

        internal override int PrioSampleTimeIndex_MaxAcquisitions()
        {
            // This returns a constant 1 whatever the chart holds.
            return 1;
        }

        private protected override void InitDefault()
        {
            // The user-settings template is copied in first. base.InitDefault runs in both cases
            // afterwards.
            if (ScopeProjectBase.UseUserSettings)
            {
                this._SetCopy(ScopeUserSettings.Instance.DigitalChart);
            }
            base.InitDefault();
        }
    }
}
