/*
 * Carries an array of charts, which is an empty array unless one is given.
 */
using TwinCAT.Measurement.Scope.API.Model;

namespace TwinCAT.Measurement.Scope.API
{
    class ProjectChartsArgs
    {
        public Chart[] Charts { get; set; } = new Chart[0];

        public ProjectChartsArgs()
        {
        }

        /// <summary>
        /// A null array passed here replaces the empty default.
        /// </summary>
        public ProjectChartsArgs(Chart[] charts)
        {
            Charts = charts;
        }
    }
}
