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
        }
    }
}
