using System;
using TwinCAT.Measurement.Scope.API;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Scope2.Tools;

namespace TwinCAT.Measurement.Scope.Control.LayerControl
{
    /// <summary>
    /// Represents a Chart in the Chart Section of the Scope Control
    /// </summary>
    public class ChartSettingsVM : AnchorTimeBasedLayerVM
    {
        #region Constructors
        /// <summary>
        /// This Constructor will initialize a Chart ViewModel
        /// </summary>
        /// <param name="chart">Chart Model.</param>
        /// <param name="scopeProject">ScopeProject to use. Provides Extra Information for AcquisitionMetaData.</param>
        public ChartSettingsVM(Chart chart, ScopeProjectBase scopeProject) : base(chart, scopeProject)
        {
            //Add the ChartLayerData as a sub setting
            this.AddSubSetting(new ChartDataVM(chart, scopeProject));
        }
        #endregion

        #region properties
        /// <summary>
        /// Current Chart.
        /// </summary>
        public Chart CurrentChart
        {
            get
            {
                return this.RelatedMember as Chart;
            }
        }
        #endregion

        #region protected_methods
        /// <summary>
        /// called, before that the related Member is changed. (Model will be removed from VM)
        /// </summary>
        protected override void OnBeforeRelatedMemberChanged()
        {
            if (this.CurrentChart != null)
            {
                // Both chart events share one handler, so both must be detached together, before
                // the base class replaces RelatedMember.
                this.CurrentChart.LayerEndTimestampChanged -= this.CurrentChart_LayerEndValueChanged;
                this.CurrentChart.LayerEndTimeRefreshModeChanged -= this.CurrentChart_LayerEndValueChanged;
            }

            base.OnBeforeRelatedMemberChanged();
        }
        /// <summary>
        /// Called, when the Member is changed (Model is set to the VM).
        /// </summary>
        protected override void OnRelatedMemberChanged()
        {
            base.OnRelatedMemberChanged();
            // A chart is its own anchor source. This is null if the member is not an
            // AnchorTimeBase, and _RefreshShortInformation below assumes it is set whenever
            // CurrentChart is set.
            this.AnchorTimestampMember = this.RelatedMember as AnchorTimeBase;


            if (this.CurrentChart != null)
            {
                this.CurrentChart.LayerEndTimestampChanged += this.CurrentChart_LayerEndValueChanged;
                this.CurrentChart.LayerEndTimeRefreshModeChanged += this.CurrentChart_LayerEndValueChanged;
            }
        }

        private void CurrentChart_LayerEndValueChanged(object sender, System.EventArgs e)
        {
            this._RefreshShortInformation();
        }
        protected override void RefreshButtonVisibilities()
        {
            // Charts have no echo, eye or full-graph actions, so all three buttons stay hidden.
            this.Echo_BtnVisible = false;
            this.Eye_BtnVisible = false;
            this.FullGraph_BtnVisible = false;
        }
        protected override void _RefreshShortInformation()
        {
            // In ComputerTime mode the end timestamp is not shown, and the base summary is used
            // instead of a fixed "Timerange: start - end" range.
            if (this.CurrentChart != null && this.CurrentChart.LayerEndTimeRefreshMode != TimeRefreshMode.NoTime)
            {
                this.LayerShortInformation = string.Format("Timerange: {0} - {1}", TimeNDateConversions.DateToDMYHMSF(this.AnchorTimestampMember.AnchorTimestamp), TimeNDateConversions.DateToDMYHMSF(this.CurrentChart.LayerEndTimestamp));
            }
            else
            {
                base._RefreshShortInformation();
            }
        }
        #endregion
    }
}
