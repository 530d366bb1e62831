using System.Collections.Generic;
using TwinCAT.Measurement.ProjectBase;

namespace TwinCAT.Analytics.DataScout
{
    /// <summary>
    ///     Track containing timestamps.
    /// </summary>
    public class TimeTrack : SingleTrack
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="TimeTrack" /> class.
        /// </summary>
        public TimeTrack()
            : this("Time Track")
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="TimeTrack" /> class.
        /// </summary>
        /// <param name="name">
        ///     The name of the track.
        /// </param>
        public TimeTrack(string name)
            : base(name)
        {
            // The long type is set after base construction; any other type would be refused by the
            // override below.
            DataType = TypeManager.Instance.GetLongType();
            InitVisibilities();
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="TimeTrack" /> class.
        /// </summary>
        /// <param name="org">
        ///     Initialization track instance.
        /// </param>
        public TimeTrack(TimeTrack org)
            : base(org)
        {
            // The copy takes its type from the original through the base copy constructor.
            InitVisibilities();
        }

        /// <summary>
        ///     Init the visibilities.
        /// </summary>
        private void InitVisibilities()
        {
            // The time track is hidden from charts, properties and deletion, both for new tracks
            // and for copies.
            IsVisibilityStateEnabled = false;
            ChartVisible = false;
            IsPropertyVisible = false;
            IsDeleteOptionVisible = false;
        }

        /// <summary>
        ///     Set the <see cref="SingleTrack.DataType" /> of the time track.
        /// </summary>
        /// <param name="value">
        ///     The datatype which should be set to the time track.
        /// </param>
        /// <returns>
        ///     <see langword="true" />If the operation is succeed, else <see langword="false" />.
        /// </returns>
        protected internal override bool OnDataTypeValidating(DataType value)
        {
            //Only long is allowed for Timestamp tracks
            return ReferenceEquals(value, TypeManager.Instance.GetLongType());
        }

        /// <summary>
        ///     Disable events because changes on timestamp tracks are not critical.
        /// </summary>
        protected override void RaiseDataChanged()
        {
        }

        /// <inheritdoc />
        public override bool Compatible(IEnumerable<Variable> variables) { return false; }
    
        /// <inheritdoc />
        public override bool Compatible(DataElement element) { return element.Variables.Count == 0; }

        /// <inheritdoc />
        public override bool Compatible(BaseTrack track) { return false; }

        /// <inheritdoc />
        protected override void UpdateElementMarker() {}

        /// <inheritdoc />
        internal override void FindTimeLines(ref List<IEnumerable<DataElement>> timeLines, ref List<TimeTrack> timeTracks)
        {
            // Only registers itself; it contributes no data elements to the time lines.
            timeTracks.Add(this);
        }
    }
}
