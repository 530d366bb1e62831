/*
 * Three-member enumeration; a freshly defaulted field reads Valid, its zero member.
 */
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.Tools;
using TwinCAT.Scope2.ScopeClient;

using TwinCAT.Measurement.ProjectBase;

namespace TwinCAT.Analytics.DataScout
{
    public enum TrackConfigState { Valid, TypeConflict, RestrictedFromParent }

}
