/*
 * Carries the scope member that became active, set once by the constructor and then read-only for
 * event handlers.
 */
using System;
using TwinCAT.Measurement.ProjectBase;

namespace TwinCAT.Measurement.Scope.Control
{
    public class ActiveScopeMemberChangedEventArgs : EventArgs
    {
        public ActiveScopeMemberChangedEventArgs(MeasurementMemberBase scopeMember)
        {
            ScopeMember = scopeMember;
        }

        public MeasurementMemberBase ScopeMember { get; }
    }
}
