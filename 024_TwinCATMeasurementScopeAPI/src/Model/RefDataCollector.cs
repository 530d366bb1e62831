namespace TwinCAT.Measurement.Scope.API.Model
{
    using System;
    using System.Linq;
    using TwinCAT.Measurement.ProjectBase;

    /// <summary>
    /// Holds the reference data of a chart layer: the acquisition interpreters of sequences whose
    /// data the layer shows beside the live data, over the length of the layer.
    /// </summary>
    public class RefDataCollector : ScopeMemberContainerBase
    {
        public RefDataCollector()
        {
            Name = "Reference Data Collector";
            Suffix = ".svrfdc";
        }

        public RefDataCollector(RefDataCollector org)
            : base(org)
        {
        }

        /// <summary>
        /// Asks the chart how long its layer is.
        /// </summary>
        public event EventHandler<LayerLengthArgs> GetLayerLength;

        /// <summary>
        /// Hands the data of the reference sequences to the views again.
        /// </summary>
        internal void RefreshDisplayData()
        {
            foreach (var sequence in SubMember.OfType<AcquisitionInterpreter>().Select(x => x.Acquisition).OfType<Sequence>().Distinct())
            {
                sequence.RefreshData();
            }
            RefreshData?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler RefreshData;

        /// <summary>
        /// The samples of the sequence that fit in the layer, when the chart gives the layer's length.
        /// </summary>
        public int SampleCount(Sequence sequence)
        {
            var args = new LayerLengthArgs();
            GetLayerLength?.Invoke(this, args);
            if (!args.UseLayerLength || sequence.SampleTime == 0)
                return sequence.SampleCount;
            return (int)Math.Min(sequence.SampleCount, args.LayerLength / sequence.SampleTime + 1);
        }
    }
}
