/*
 * Abstract base for sequence data sources: new instances get a fixed suffix, while copies defer
 * entirely to the base copy constructor.
 */
using TwinCAT.Measurement.ProjectBase;

namespace TwinCAT.Measurement.Scope.API.Model
{
    public abstract class SequenceDataSource : MeasurementMemberBase
    {
        public SequenceDataSource() : base()
        {
            // Runs after base(), so it replaces any suffix the base constructor set.
            Suffix = ".svoe";
        }

        public SequenceDataSource(SequenceDataSource org) : base(org)
        {
        }
    }
}
