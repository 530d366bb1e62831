using System.Collections.Generic;
using TwinCAT.Measurement.Scope.API.Model;

namespace TwinCAT.Measurement.Scope.API
{
    /// <summary>
    /// Provides set pf markers to client
    /// </summary>
    class MarkerCollectionEventArgs
    {
        /// <summary>
        /// Instance of MarkerCollecion
        /// </summary>
        internal MarkerCollectionEventArgs(List<Marker> markers)
        {
            // Unlike the other argument types here, this class does not derive from EventArgs. The
            // list is stored as passed.
            Markers = markers;
        }

        /// <summary>
        /// List of Markers
        /// </summary>
        internal List<Marker> Markers { get; private set; }
    }
}
