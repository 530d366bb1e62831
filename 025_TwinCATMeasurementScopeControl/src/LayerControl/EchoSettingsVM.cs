/*
 * Holds the echo amount for an echo layer collection and the chart it belongs to. Each property
 * raises a change notification, and a changed amount is written back into the collection.
 */
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Measurement.Scope.API.LayerControlModels;

namespace TwinCAT.Measurement.Scope.Control.LayerControl
{
    public class EchoSettingsVM : VSToolWindowModelBase
    {
        /// <summary>
        /// Assigning through the setters raises a notification for each non-null argument.
        /// </summary>
        public EchoSettingsVM(EchoChartLayerCollection echoChartLayerCollection, Chart chart)
        {
            EchoChartLayer = echoChartLayerCollection;
            ParentChart = chart;
        }
        public EchoChartLayerCollection EchoChartLayer
        {
            get
            {
                return _EchoChartLayer;
            }
            set
            {
                if (_EchoChartLayer != value)
                {
                    _EchoChartLayer = value;
                    OnEchoChartLayerChanged();
                }
            }
        }
        private EchoChartLayerCollection _EchoChartLayer;
        private void OnEchoChartLayerChanged()
        {
            this.RaisePropertyChanged("EchoChartLayer");
        }

        public Chart ParentChart
        {
            get
            {
                return _ParentChart;
            }
            set
            {
                if (_ParentChart != value)
                {
                    _ParentChart = value;
                    OnParentChartChanged();
                }
            }
        }
        private Chart _ParentChart;
        private void OnParentChartChanged()
        {
            this.RaisePropertyChanged("ParentChart");
        }

        /// <summary>
        /// Example: setting 5 when it is already 5 does nothing. Setting 5 from 3 notifies and sets
        /// the collection's EchoAmount to 5; with no collection, only the local value changes.
        /// </summary>
        public int EchoAmount
        {
            get {
                return _EchoAmount;
            }
            set
            {
                if (_EchoAmount != value)
                {
                    _EchoAmount = value;
                    OnEchoAmountChanged();
                }
            }
        }
        private int _EchoAmount;
        private void OnEchoAmountChanged()
        {
            this.RaisePropertyChanged("EchoAmount");
            if (EchoChartLayer != null)
            {
                EchoChartLayer.EchoAmount = EchoAmount;
            }
        }

        /// <summary>
        /// Clearing both references notifies for each one that was set; the stored EchoAmount is
        /// left as it is.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            ParentChart = null;
            EchoChartLayer = null;
        }
    }
}
