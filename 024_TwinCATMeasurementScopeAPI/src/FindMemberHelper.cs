namespace TwinCAT.Measurement.Scope.API;

using System;
using System.Linq;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.API.Model;

/// <summary>
/// Class that contains some useful methods for find members in the measurement project.
/// </summary>
public static class FindMemberHelper
{
    /// <summary>
    /// Finds a marker by guid in the measurement project.
    /// </summary>
    /// <param name="scopeProject">specifies the scope project, where to search in.</param>
    /// <param name="guid">guid of the marker to find.</param>
    /// <param name="foundMarker">found marker if any.</param>
    /// <param name="fullSubTree">search whole subtree if set to '<see langword="true"/>'.</param>
    /// <returns>'<see langword="true"/>' if maker was found otherwise '<see langword="false"/>'.</returns>
    public static bool FindMarker(ScopeProject scopeProject, Guid guid, out Marker foundMarker, bool fullSubTree = false)
    {
        // Marker containers sitting directly under the project are searched before any chart. A
        // guid found there therefore wins over a duplicate deeper in the tree.
        if (findMarkerInSubContainer(scopeProject, guid, out foundMarker))
            return true;
        if (fullSubTree)
        {
            // The fullSubTree flag is passed on, so a chart search also descends into its axis
            // groups.
            var charts = scopeProject.GetSubMember<Chart>();
            foreach (var chart in charts)
                if (FindMarker(chart, guid, out foundMarker, fullSubTree))
                    return true;
        }
        return false;
    }

    /// <summary>
    /// Finds a marker by guid in the measurement project.
    /// </summary>
    /// <param name="chart">specifies the chart instance to search</param>
    /// <param name="guid">guid of the marker to find.</param>
    /// <param name="foundMarker">found marker if any.</param>
    /// <param name="fullSubTree">search whole subtree if set to '<see langword="true"/>'.</param>
    /// <returns>'<see langword="true"/>' if maker was found otherwise '<see langword="false"/>'.</returns>
    public static bool FindMarker(Chart chart, Guid guid, out Marker foundMarker, bool fullSubTree = false)
    {
        // Marker containers directly under the chart are checked before its axis groups.
        if (findMarkerInSubContainer(chart, guid, out foundMarker))
            return true;
        if (fullSubTree)
        {
            var axisGroups = chart.GetSubMember<AxisGroup>();
            foreach (var axisGroup in axisGroups)
                if (FindMarker(axisGroup, guid, out foundMarker))
                    return true;
        }
        return false;
    }

    /// <summary>
    /// Finds a marker by guid in the measurement project.
    /// </summary>
    /// <param name="axisGroup">specifies the <see cref="AxisGroup"/> instance to search</param>
    /// <param name="guid">guid of the marker to find.</param>
    /// <param name="foundMarker">found marker if any.</param>
    /// <returns>'<see langword="true"/>' if maker was found otherwise '<see langword="false"/>'.</returns>
    public static bool FindMarker(AxisGroup axisGroup, Guid guid, out Marker foundMarker)
    {
        return findMarkerInSubContainer(axisGroup, guid, out foundMarker);
    }

    /// <summary>
    /// Finds a marker by guid in the measurement project.
    /// </summary>
    /// <param name="markerContainer">specifies the <see cref="MarkerContainer"/> instance to search</param>
    /// <param name="guid">guid of the marker to find.</param>
    /// <param name="foundMarker">found marker if any.</param>
    /// <returns>'<see langword="true"/>' if maker was found otherwise '<see langword="false"/>'.</returns>
    public static bool FindMarker(MarkerContainer markerContainer, Guid guid, out Marker foundMarker)
    {
            // If a container holds duplicate guids, FirstOrDefault returns the first one in
            // container order. The result is null when nothing matches, and the return value
            // reflects that.
            foundMarker = markerContainer.GetSubMember<Marker>().FirstOrDefault(x => x.Guid == guid);
        return foundMarker != null;
    }

    /// <summary>
    /// Sets foundMarker to null first, so the out value is defined even when the member has no
    /// marker containers. The search stops at the first container that holds a match.
    /// </summary>
    static bool findMarkerInSubContainer(MeasurementMemberContainerBase member, Guid guid, out Marker foundMarker)
    {
            foundMarker = null;
            var markerContainers = member.GetSubMember<MarkerContainer>();

        foreach (var item in markerContainers)
            if (FindMarker(item, guid, out foundMarker))
                return true;

        return false;
    }

    /// <summary>
    /// Find a <see cref="TriggerGroup"/> by given guid. If not found check if a <see cref="TriggerReleaseInfo"/> with the given Guid exists if checkTriggerReleaseInfo parameter is true.
    /// </summary>
    /// <param name="scopeProject">specifies the <see cref="ScopeProject"/></param>
    /// <param name="guid">guid to search</param>
    /// <param name="foundMember">result that holds the found <see cref="TriggerGroup"/> or <see cref="TriggerReleaseInfo"/></param>
    /// <param name="checkTriggerReleaseInfo">check for <see cref="TriggerReleaseInfo"/> too, if non of the existing <see cref="TriggerGroup"/> has the given guid</param>
    /// <returns>'<see langword="true"/>' if <see cref="TriggerGroup"/> or <see cref="TriggerReleaseInfo"/> with given guid was found</returns>
    public static bool FindTriggerGroup(ScopeProject scopeProject, Guid guid, out MeasurementMemberBase foundMember, bool checkTriggerReleaseInfo = false)
    {
            // Trigger modules are searched in order, and the first match ends the search. An empty
            // project returns false with foundMember left null.
            foundMember = null;
            var modules = scopeProject.GetSubMember<TriggerModule>();

        foreach (var module in modules)
            if (FindTriggerGroup(module, guid, out foundMember, checkTriggerReleaseInfo))
                return true;

        return false;
    }

    /// <summary>
    /// Find a <see cref="TriggerGroup"/> by given guid. If not found check if a <see cref="TriggerReleaseInfo"/> with the given Guid exists if checkTriggerReleaseInfo parameter is true.
    /// </summary>
    /// <param name="triggerModule">specifies the <see cref="TriggerModule"/></param>
    /// <param name="guid">guid to search</param>
    /// <param name="foundMember">result that holds the found <see cref="TriggerGroup"/> or <see cref="TriggerReleaseInfo"/></param>
    /// <param name="checkTriggerReleaseInfo">check for <see cref="TriggerReleaseInfo"/> too, if non of the existing <see cref="TriggerGroup"/> has the given guid</param>
    /// <returns>'<see langword="true"/>' if <see cref="TriggerGroup"/> or <see cref="TriggerReleaseInfo"/> with given guid was found</returns>
    public static bool FindTriggerGroup(TriggerModule triggerModule, Guid guid, out MeasurementMemberBase foundMember, bool checkTriggerReleaseInfo = false)
    {
            foundMember = null;
            var groups = triggerModule.GetSubMember<TriggerGroup>();

        foreach (var item in groups)
        {
            // Each group's own guid is checked before its release infos. So a group matching the
            // guid is preferred over a release info in that same group, but a release info in an
            // earlier group wins over a matching group that comes later.
            if (item.Guid == guid)
            {
                foundMember = item;
                return true;
            }

            if (checkTriggerReleaseInfo)
                if (FindTriggerRelInfo(item, guid, out TriggerReleaseInfo releaseInfo))
                {
                    foundMember = releaseInfo;
                    return true;
                }
        }

        return false;
    }

    /// <summary>
    /// Find a <see cref="TriggerReleaseInfo"/> by given guid.
    /// </summary>
    /// <param name="triggerGroup">specifies the <see cref="TriggerGroup"/></param>
    /// <param name="guid">guid to serach</param>
    /// <param name="foundReleaseInfo">result holding the found <see cref="TriggerReleaseInfo"/></param>
    /// <returns>'<see langword="true"/>' if <see cref="TriggerReleaseInfo"/> with given guid was found</returns>
    public static bool FindTriggerRelInfo(TriggerGroup triggerGroup, Guid guid, out TriggerReleaseInfo foundReleaseInfo)
    {
            // The release infos are fetched freshly on every call. Null is returned when no
            // release info has the guid.
            foundReleaseInfo = triggerGroup.GetTriggerReleaseInfos().FirstOrDefault(x => x.Guid == guid);
        return foundReleaseInfo != null;
    }

}
