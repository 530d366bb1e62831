using TwinCAT.Measurement.ControlBaseModels.CheckTree;
using TwinCAT.Measurement.Scope.API;

namespace TwinCAT.Measurement.Scope.Control.LayerControl
{
    /// <summary>
    /// Shows the start points of a layer by the chart's layer licence: with the full layer features
    /// every start point; otherwise only the fixed choices (custom time, offset, duration), not the
    /// charts, markers and trigger groups of the project that a layer could be anchored to.
    /// </summary>
    internal class LayerLicenseVisibleStateUpdater : IVisibleStateUpdater
    {
        public LayerLicenseVisibleStateUpdater(LayerLicenseState layerControlLicenseState)
        {
            this.LayerControlLicenseState = layerControlLicenseState;
        }

        public LayerLicenseState LayerControlLicenseState { get; set; }

        public bool IsVisible(ITreeElementItem item)
        {
            return this.LayerControlLicenseState == LayerLicenseState.Full || item is ChoiceTreeElementItem;
        }
    }
}
