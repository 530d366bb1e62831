/*
 * Extension helpers for finding an acquisition interpreter by Guid: one searches a container's
 * sub-members, and the other turns a lookup into a bool with an out value.
 */
using System;
using TwinCAT.Measurement.ProjectBase;

namespace TwinCAT.Measurement.Scope.API.Model
{
    internal static class ScopeContainerHelper
    {
        internal static AcquisitionInterpreter _GetInterpeter(this IScopeContainerMemberInternal member, Guid guid)
        {

            // Members that are not containers have no sub-members to search, so they fall through
            // to null.
            if(member is MeasurementMemberContainerBase mmcb)
            {
                var members = mmcb.GetSubMember<IScopeContainerMemberInternal>();
                foreach (var scopeContainerMember in members)
                {
                    // The first sub-member that reports a match wins, and later ones are not
                    // asked.
                    if(scopeContainerMember.FindInterpreter(guid, out AcquisitionInterpreter interpreter))
                    {
                        return interpreter; 
                    }
                }
            }
            return null;
        }

        internal static bool _FindInterpreter(this IScopeContainerMemberInternal member, Guid guid, out AcquisitionInterpreter acquisitionInterpreter)
        {
            acquisitionInterpreter = member.GetInterpeter(guid);
            // A null lookup yields false with a null out value.
            return acquisitionInterpreter != null;
        }

        
    }
}
