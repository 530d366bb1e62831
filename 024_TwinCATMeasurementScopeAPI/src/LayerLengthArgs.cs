using System;

namespace TwinCAT.Measurement.Scope.API
{
    /// <summary>
    /// Provides the Layer duration to the outside World.
    /// </summary>
    /// 
    public class LayerLengthArgs : EventArgs
    {
        /// <summary>
        /// The initial constructor call
        /// </summary>

        public LayerLengthArgs()
        {
            // Defaults: the layer length is not used and is 0; handlers set both values to answer.
            UseLayerLength = false;
            LayerLength = (long)0;
        }

        /// <summary>
        /// Determins whether the Parent Duration must be used
        /// </summary>

        public bool UseLayerLength
        {
            get;
            set;
        }

        /// <summary>
        /// The Duration value
        /// </summary>

        public long LayerLength
        {
            get;
            set;
        }
    }
}
