namespace CalreTra.TcDriveBase
{
    using Privalix.TcDriveCommon.Helper;

    /// <summary>
    /// Wellenarten
    /// </summary>
    public class PrivalixMotorShaft : EnumerationFlagTranslation<PrivalixMotorShaft>
    {

        /// <summary>
        /// Not used
        /// </summary>
        public static readonly PrivalixMotorShaft Unknown = new PrivalixMotorShaft(0, "Unknown");
        /// <summary>
        /// Glatte Welle
        /// </summary>
        public static readonly PrivalixMotorShaft SmoothShaft = new PrivalixMotorShaft(1, "SmoothShaft", "SmoothShaft");
        /// <summary>
        /// Welle mit Passfedernut
        /// </summary>
        public static readonly PrivalixMotorShaft FeatherKeyGroove = new PrivalixMotorShaft(2, "FeatherKeyGroove", "FeatherKey");
        /// <summary>
        /// Glatte Welle mit Simmeringring
        /// </summary>
        public static readonly PrivalixMotorShaft SealingRingSmoothShaft = new PrivalixMotorShaft(4, "SealingRingSmoothShaft", "SmoothShaftIP65");
        /// <summary>
        /// Welle mit Passfedernut und Simmeringring
        /// </summary>
        public static readonly PrivalixMotorShaft SealingRingFeatherKeyGroove = new PrivalixMotorShaft(8, "SealingRingFeatherKeyGroove", "FeatherKeyIP65");
        /// <summary>
        /// Glatte Welle mit Simmeringring und Druckluftanschluss
        /// </summary>
        public static readonly PrivalixMotorShaft SealingRingSmoothShaftSealingAir = new PrivalixMotorShaft(16, "SealingRingSmoothShaftSealingAir", "SmoothShaftIP65SealingAir");
        /// <summary>
        /// Welle mit Passfedernut und Simmeringring und Druckluftanschluss
        /// </summary>
        public static readonly PrivalixMotorShaft SealingRingFeatherKeySealingAir = new PrivalixMotorShaft(32, "SealingRingFeatherKeySealingAir", "FeatherKeyIP65SealingAir");

        /// <summary>
        /// Default constructor
        /// </summary>
        public PrivalixMotorShaft()
        {

        }
        /// <summary>
        /// Konstruktor hinter der Klasse für eine schnelle Initialisierung
        /// </summary>
        /// <param name="value"></param>
        /// <param name="dispName"></param>
        /// <param name="translKey"></param>
        public PrivalixMotorShaft(uint value, string dispName, string translKey = null) : base(value, dispName, translKey)
        {
        }
        /// <summary>
        /// Einstellung entsprechend der Klasse, die benutzt wird
        /// </summary>
        /// <param name="value"></param>
        /// <param name="dispName"></param>
        /// <returns></returns>
        public override EnumerationBaseFlag CreateEnumerationFlag(uint value, string dispName)
        {
            // Creates flags of this same class so combined or looked-up values keep the
            // PrivalixMotorShaft type; no translation key is passed on for them.
            return new PrivalixMotorShaft(value, dispName);
        }
    }
}
