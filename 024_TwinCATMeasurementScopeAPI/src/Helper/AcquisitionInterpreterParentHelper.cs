using System.Collections.Generic;
using System.Linq;
using TwinCAT.Measurement.Scope.API.Model;

namespace TwinCAT.Measurement.Scope.API.Helper
{
    /// <summary>
    /// helper for handling acquisition interpreter parents
    /// </summary>
    internal static class AcquisitionInterpreterParentHelper
    {
        /// <summary>
        /// checks the unit of the interpreter and updates the usage if the unit is not registered already
        /// </summary>
        /// <param name="acquisitionInterpreter">interpreter to validate</param>
        /// <param name="siblingInterpreter">interpreter with the same parent</param>
        internal static void UpdateInterpreterDataUsage(AcquisitionInterpreter acquisitionInterpreter, IEnumerable<AcquisitionInterpreter> siblingInterpreter)
        {
            // An interpreter that arrives without a usage is treated as a request for the first
            // axis before conflicts are checked.
            if (acquisitionInterpreter.Usage == DataUsage.NONE)
            {
                acquisitionInterpreter.Usage = DataUsage.X;
            }

            bool firstConflict = true;
            // The loop runs until no other sibling holds the same usage; if the enum runs out of
            // sibling-free values, the increment keeps going past the last named member.
            while (siblingInterpreter.Any(x => x != acquisitionInterpreter && x.Usage == acquisitionInterpreter.Usage))
            {
                // On the first clash the search restarts from X so the lowest free usage is taken,
                // not the one after the clashing value.
                if (firstConflict)
                {
                    acquisitionInterpreter.Usage = DataUsage.X;
                    firstConflict = false;
                }
                else
                {
                    acquisitionInterpreter.Usage++;
                }
            }
        }

        /// <summary>
        /// Assigns consecutive usages in list order; with maxAmount 1 or less the single slot
        /// starts at Y instead of X.
        /// </summary>
        internal static void RebaseUsages(List<AcquisitionInterpreter> interpreters, int maxAmount)
        {
            var rebaseUsage = DataUsage.Y;
            if (maxAmount > 1)
            {
                rebaseUsage = DataUsage.X;
            }

            foreach (AcquisitionInterpreter interpreter in interpreters)
            {
                // Post-increment: the first interpreter gets the start value, the second the next
                // member, and so on.
                interpreter.Usage = rebaseUsage++;
            }
        }
    }
}
