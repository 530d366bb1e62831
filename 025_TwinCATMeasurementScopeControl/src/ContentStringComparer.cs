namespace TwinCAT.Measurement.Scope.Control
{
    using System.Collections.Generic;
    using TwinCAT.Measurement.ProjectBase;

    /// <summary>
    /// Orders a container's members of one type as the container does, for the project panels.
    /// </summary>
    internal static class ContentStringComparer
    {
        public static IEnumerable<T> GetOrderedSubMember<T>(MeasurementMemberContainerBase container) where T : MeasurementMemberBase
        {
            return container.GetOrderedSubMember<T>();
        }
    }
}
