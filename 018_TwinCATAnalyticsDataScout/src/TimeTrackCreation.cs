/*
 * Three-member enumeration; an unset field defaults to NoTracks, the zero value.
 */
using System.Numerics;

using TwinCAT.Scope2.Communications;


namespace TwinCAT.Analytics.DataScout
{        
    public enum TimeTrackCreation { NoTracks, InvisibleTracks, VisibleTracks }



}
