using System;
using System.Collections.Generic;
using System.Linq;

namespace TwinCAT.Measurement.ProjectBase
{
    public static class MeasurementMemberExtensions
    {
        /// <summary>
        /// The members of type T in all the containers.
        /// </summary>
        public static IEnumerable<T> GetSubMember<T>(this IEnumerable<MeasurementMemberContainerBase> containers, Func<T, bool> predicate = null)
        {
            var members = containers.SelectMany(x => x.GetSubMember<T>()).ToArray();
            return predicate == null ? members : members.Where(predicate);
        }

        /// <summary>
        /// The first member of type T of the list, or null.
        /// </summary>
        public static T FirstOrDefault<T>(this IEnumerable<MeasurementMemberBase> members) where T : MeasurementMemberBase
        {
            return members.OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// Whether a member with these settings is kept out of the solution tree.
        /// </summary>
        public static bool IsHideInUI(this HierarchyVisibility settings)
        {
            return settings != HierarchyVisibility.UNCHANGED && (settings & HierarchyVisibility.SolutionExplorer) == 0;
        }

        /// <summary>
        /// Runs the action on the object unless it is null.
        /// </summary>
        public static void IfNotNull<T>(this T obj, Action<T> action) where T : class
        {
            if (obj != null)
                action(obj);
        }
    }

    /// <summary>
    /// A member that cannot go into the container (itself, one above it, or a project).
    /// </summary>
    public class InvalidMemberException : InvalidOperationException
    {
        public InvalidMemberException(MeasurementMemberBase container, MeasurementMemberBase member)
            : base(string.Format("'{0}' cannot be added to '{1}'.", member?.Title, container?.Title))
        {
            Container = container;
            Member = member;
        }

        public InvalidMemberException(string message)
            : base(message)
        {
        }

        public MeasurementMemberBase Container { get; private set; }

        public MeasurementMemberBase Member { get; private set; }
    }

    /// <summary>
    /// Settings of a member for the host's hierarchy.
    /// </summary>
    public interface IEnvironmentSettings
    {
        HierarchyVisibility VSHierarchySettings { get; set; }

        bool ItemIsRemoveable { get; set; }
    }

    /// <summary>
    /// Properties object of a hierarchy node, showing the member of the node.
    /// </summary>
    public interface IBaseNodeProperties
    {
        IBaseNode Node { get; }
    }

    /// <summary>
    /// A node of the host's hierarchy standing for a member.
    /// </summary>
    public interface IBaseNode
    {
        MeasurementMemberBase Element { get; }
    }

    public static class MeasurementConstants
    {
        /// <summary>
        /// Colours given to new members in turn.
        /// </summary>
        public static readonly System.Drawing.Color[] ColorTable =
        {
            System.Drawing.Color.Blue, System.Drawing.Color.Red, System.Drawing.Color.Green, System.Drawing.Color.DarkOrange,
            System.Drawing.Color.Magenta, System.Drawing.Color.DarkCyan, System.Drawing.Color.Brown, System.Drawing.Color.Olive
        };
    }
}
