namespace CalreTra.TcDriveBase
{
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Xml.Serialization;

    /// <summary>
    /// Bremse
    /// </summary>
    public class DSBrakeType
    {
        /// <summary>
        /// Bremsentyp
        /// </summary>
        private BrakeTypeType brakeType;

        /// <summary>
        /// ctor
        /// </summary>
        public DSBrakeType()
        {
            // The list is created here so BrakeType can search it without a null check on a new
            // brake.
            Parameter = new List<DSParameterType>();
        }
        /// <summary>
        /// ctor mit zugehörigem Motor
        /// </summary>
        /// <param name="dSMotorType"></param>
        public DSBrakeType(DSMotorType dSMotorType): this()
        {
            MountedMotor = dSMotorType;
            // A brake may be built without a motor; then the motor link is null and both order
            // codes stay unset.
            if (dSMotorType != null)
            {
                MountedMotorOrderCode = dSMotorType.OrderCode;
                // The brake's own order code is the motor's MotorbrakeType entry, not a separate
                // article code.
                OrderCode = dSMotorType.MotorbrakeType;
            }
        }
        /// <summary>
        /// Verknüpfter Motor, aber ohne dass es im XML serialisiert werden sollte.
        /// </summary>
        [XmlIgnore]
        public DSMotorType MountedMotor { get; set; }

        /// <summary>
        /// Der Artikelcode des zugehörigen Motors
        /// </summary>
        public string MountedMotorOrderCode { get; set; }

        /// <summary>
        /// Artikelcode der Bremse
        /// </summary>
        public string OrderCode { get; set; }

        /// <summary>
        /// Liste der Parameter
        /// </summary>
        public List<DSParameterType> Parameter { get; set; }

        /// <summary>
        /// Bremsentyp
        /// </summary>
        public BrakeTypeType BrakeType
        {
            get
            {
                // A BrakeType parameter in the list takes precedence over the value set through
                // the setter.
                var paraBrake = Parameter.FirstOrDefault(p => p.Name == DataNameType.BrakeType);
                if (paraBrake != null && paraBrake.Data != null)
                {
                    double d = 0d;
                    // The parameter holds a number parsed with the invariant culture, so "2.0"
                    // reads as 2 whatever the machine locale; text that does not parse leaves the
                    // previous value.
                    if (double.TryParse(paraBrake.Data.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out d))
                    {
                        // The parsed number is truncated to an int before the cast, so 2.9 becomes
                        // enum value 2; no check limits it to a defined BrakeTypeType member.
                        brakeType = (BrakeTypeType)(int)(d);
                    }
                }
                return brakeType;
            }
            set
            {
                // A value set here is still replaced on the next read whenever a parseable
                // BrakeType parameter exists.
                if (brakeType != value)
                {
                    brakeType = value;
                }
            }
        }

        /// <summary>
        /// Sind fehlende Parameter ergänzt mit den Werten der Paremeterset ?
        /// </summary>
        [XmlIgnore]
        public bool IsOwnParametersFilled { get; set; }
    }
}
