using System.Collections.Generic;
using System.Linq;
using System;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.API.Model;

namespace TwinCAT.Measurement.Scope.API
{
    /// <summary>
    /// This class stands for helper methods for projects
    /// </summary>
    public static class ProjectHelper 
    {
        /// <summary>
        /// Method to start a specific Shaddow
        /// </summary>
        /// <param name="scopeProject">The Scope Project on which the Shaddow-Process should be executed.</param>
        /// <param name="shaddowID">The shaddowID, which must be unique in a specific project. Otherwiese the method fails</param>
        /// <returns>A value indicating whether the command could be accepted.</returns>
        public static bool StartShaddow(ScopeProject scopeProject, Guid shaddowID)
        {
            // Passes the call through to the project; the return value says only whether the
            // command was accepted.
            return scopeProject.StartShaddow(shaddowID);
        }

        /// <summary>
        /// Trys to find the Element in a cloned Project based on the old Element.-
        /// </summary>
        /// <typeparam name="T">Any Member</typeparam>
        /// <param name="guidDict">List of Guids in the new Cloned Project</param>
        /// <param name="oldElements">The members, which should be cloned</param>
        /// <returns>A list of cloned Members</returns>
        public static T[] FindElements<T>(this Dictionary<Guid, MeasurementMemberBase> guidDict, IEnumerable<T> oldElements) where T : MeasurementMemberBase
        {
            // Matches by Guid, so old elements with no entry in the clone are dropped and the
            // result can be shorter than the input. An entry whose value is not a T comes back as
            // null.
            return oldElements.Where(x => guidDict.ContainsKey(x.Guid)).Select(x => guidDict[x.Guid] as T).ToArray();
        }
    }
}
