namespace TwinCAT.Measurement.Scope.API.Model
{
    using System.Collections.Generic;
    using System.Linq;
    using TwinCAT.Measurement.ProjectBase;

    /// <summary>
    /// The trigger groups of a project.
    /// </summary>
    public class TriggerModule : ScopeMemberContainerBase, IEnumerable<TriggerGroup>
    {
        public TriggerModule()
        {
            Name = "Trigger";
            Suffix = ".svtm";
        }

        public TriggerModule(TriggerModule org)
            : base(org)
        {
        }

        IEnumerator<TriggerGroup> IEnumerable<TriggerGroup>.GetEnumerator()
        {
            return SubMember.OfType<TriggerGroup>().GetEnumerator();
        }
    }
}
