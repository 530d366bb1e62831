namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// Defines the input parameter of the DMAdvancedTuning module.
    /// </summary>
    public class DMAdvancedTuningInputModel
    {
        /// <summary>
        /// The current parameter setting of the position control loop proportional gain in s^-1.
        /// <para>Unit: [s^-1]</para>
        /// </summary>
        public double KpI;

        /// <summary>
        /// The current parameter setting of the velocity control loop integral time constant in s.
        /// <para>Unit: [s]</para>
        /// </summary>
        public double TnI;

        /// <summary>
        /// (optional) Motor inertia in kg cm^2.
        /// <para>Default value: 0.0</para>
        /// <para>Unit: [kg*cm^2]</para>
        /// </summary>
        public double MotorInertiaMass;
        /// <summary>
        /// (optional) Motor inductance in mH.
        /// <para>Default value: 0.0</para>
        /// <para>Unit: [mH]</para>
        /// </summary>
        public double MotorInductance;

        /// <summary>
        /// (optional) Motor resistance in Ohm.
        /// <para>Default value: 0.0</para>
        /// <para>Unit: [Ohm]</para>
        /// </summary>
        public double MotorResistance;

        /// <summary>
        /// (optional) Smith predictor of the position control loop enabled.
        /// <para>Default value: false</para>
        /// </summary>
        public bool EnableSmithPredictor;


        /// <summary>
        /// (optional) Improved observer behaviour at low speeds.
        /// <para>Default value: false</para>
        /// </summary>
        public bool ImprovedObserverBehaviour;
    }
}
