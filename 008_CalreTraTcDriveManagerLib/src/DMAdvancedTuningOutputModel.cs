using CalreTra.TcDriveBase;

namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// Defines the output results of the DMAdvancedTuning module.
    /// </summary>
    public class DMAdvancedTuningOutputModel
    {
        /// <summary>
        /// The identified mechanical energy storage structure.
        /// </summary>
        public DMAdvancedTuning.MechanicStructure IdentifiedStructure;
        /// <summary>
        /// The computed total inertia mass.
        /// <para>Unit: [kg*m^2]</para>
        /// </summary>
        public double TotalInertiaMass;
        /// <summary>
        /// The suggested value of the position loop proportional gain in s^-1.
        /// <para>Unit: [s^-1]</para>
        /// </summary>
        public double SuggestedKp;
        /// <summary>
        /// The suggested value of the velocity loop integral time constant.
        /// <para>Unit: [s]</para>
        /// </summary>
        public double SuggestedTn;

        /// <summary>
        /// The suggested value of the velocity loop proportional gain.
        /// <para>Unit: [A/(rad/s)]</para>  
        /// </summary>
        public double SuggestedKv;

        /// <summary>
        /// An array of eight possible filter structures with SuggestedParameter1 being the first parameter and SuggestedParameter2 the second parameter and a boolean indicating that this filter setting should be applied.
        /// <para>Each filter is defined in the PIVAR parameter list of the drive.</para>
        /// </summary>
        public DMAdvancedTuning.CurCmdFilterResult[] CurCmdFilter = new DMAdvancedTuning.CurCmdFilterResult[8];
        /// <summary>
        /// The detected resonance properties.
        /// </summary>
        public DMAdvancedTuning.Resonances Resonances;
        /// <summary>
        /// The proposed observer settings.
        /// </summary>
        public DMAdvancedTuning.Observer Observer;
    }
}
