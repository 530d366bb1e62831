using System;

namespace TwinCAT.Measurement.Scope.Control
{
    /// <summary>
    /// Kinds of tracks that can be added
    /// </summary>
    [Flags]
    public enum AddableTracks
    {
        /// <summary>
        /// None 
        /// </summary>
        None = 0,

        /// <summary>
        /// Container
        /// </summary>
        Container = 1,

        /// <summary>
        /// Variables
        /// </summary>
        Single = 2,

        /// <summary>
        /// Array 
        /// </summary>
        Array = 4,

        /// <summary>
        /// All
        /// </summary>
        All = Container | Single | Array,
    }
}
