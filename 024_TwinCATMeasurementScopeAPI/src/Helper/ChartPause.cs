using System;
using TwinCAT.Measurement.Scope.API.Model;

namespace TwinCAT.Measurement.Scope.API.Helper
{
    /// <summary>
    /// pauses the player and continues playing at dispose
    /// </summary>
    public class ChartPause : System.IDisposable
    {
        /// <summary>
        /// indicator if the <see cref="Chart"/> was live before it sets the <see cref="Chart"/> paused
        /// </summary>
        private readonly bool wasLive;

        /// <summary>
        /// chart that should pause
        /// </summary>
        private readonly Chart chart;

        /// <summary>
        /// pauses the player form the recording
        /// </summary>
        /// <param name="chart">player to pause</param>
        public ChartPause(Chart chart)
        {
            // The live state is read before stopping, so Dispose restores exactly the state found
            // at construction.
            wasLive = chart.Live;

            if (wasLive)
            {
                chart.StopDisplay();
            }

            this.chart = chart;
        }

        /// <summary>
        /// starts the player on <see cref="Dispose"/> if the <see cref="Chart"/> was live before 
        /// </summary>
        public void Dispose()
        {
            // Display restarts only if this instance stopped it; a chart that was already paused
            // is refreshed once instead.
            if (wasLive)
            {
                chart.StartDisplay();
            }
            else
            {
                chart.GetDisplay();
            }
        }
    }
}
