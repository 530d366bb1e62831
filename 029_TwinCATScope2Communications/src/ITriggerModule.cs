/*
 * Holds the trigger groups of a scope view, reached through IScopeView.TriggerModule.
 */
using System.Collections.Generic;

namespace TwinCAT.Scope2.Communications
{
    public interface ITriggerModule
    {
        List<ITriggerGroup> TriggerGroups { get; set; }
    }
}
