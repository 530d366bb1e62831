namespace TwinCAT.TargetBrowser.Utilities.Units
{
    /// <summary>
    /// enum of the unit MULTIPLYING PREFIXES.
    /// Do not change the numbers. Each value is the decimal exponent of the prefix.
    /// SI represents ... 18(E) 15(P) 12(T) 9(G) 6(M) 3(k) 2(h) 1(D) 0(none) -1(d) -2(c) -3(m) -6(u) -9(n) -12(p) -15(f) -18(a) ...
    /// </summary>
    /// <remarks>Can be extended by other prefixes. Do not change the numbers!</remarks>
    public enum eUnitPrefix : int
    {
        /// <remarks>1E-24</remarks>
        yocto = -24, // y
        /// <remarks>1E-21</remarks>
        zepto = -21, // z
        /// <remarks>1E-18</remarks> 
        atto = -18, //a
        /// <remarks>1E-15</remarks> 
        femto = -15,  // f
        /// <remarks>1E-12</remarks> 
        pico = -12, // p
        /// <remarks>1E-9</remarks> 
        nano =  -9, // n
        /// <remarks>1E-6</remarks> 
        micro = -6, // micro
        /// <remarks>1E-3</remarks> 
        milli = -3, // m,
        /// <remarks>1E-2</remarks> 
        centi = -2, // c
        /// <remarks>1E-1</remarks> 
        deci = -1, // d
        /// <remarks>No Prefix, used for all Base Units</remarks> 
        none =  0,     
        /// <remarks>1E1</remarks> 
        deka =  1, // D
        /// <remarks>1E2</remarks> 
        hecto = 2, // h
        /// <remarks>1E3</remarks> 
        kilo =  3, //"k"
        /// <remarks>1E6</remarks>
        mega =  6, // M
        /// <remarks>1E9</remarks> 
        giga =  9, // G
        /// <remarks>1E12</remarks> 
        tera = 12, // T
        /// <remarks>1E15</remarks> 
        peta = 15, // P
        /// <remarks>1E18</remarks> 
        exa =  18, // E
        /// <remarks>1E21</remarks> 
        zetta = 21, // Z
        /// <remarks>1E24</remarks> 
        yotta = 24  // Y
      }


	/// <summary>
    /// enum of the unit BASE NAMES (only for provision of a default Unit).
    /// Do not change the numbers.
    /// <remarks>SI represents "seconds" as default time, 
    /// "hours" can be used by providing a corresponding Unit with "Time" as base unit and
    /// a scaling factor of 1/3600.</remarks>
    /// </summary>
    /// <remarks>
    /// The set of basic units can always be extended</remarks>
    public enum eUnitBase : int    
    {
        /// <summary>Unitless ratio or index, e.g gears / transmission ratios</summary>
        UnitOfOne      = 0, 
    /// <summary>Meter</summary>
        Length         = 1,
        /// <summary>Surface Area, i.e Meter Squared</summary>
        Area           = 2,
        /// <summary>Volume, i.e Meter Cubic</summary>
        Volume         = 3,
        /// <summary>Kilogram</summary>
        Mass           = 16,
        /// <summary>Second</summary>
        Time           = 256,
        /// <summary>Ampere</summary>
        Current        = 4096,        
        /// <summary>Kelvin</summary>
        Temperature    = 65536,
        /// <summary>Mole</summary>
        AmountOfSubstance = 1048576,
        /// <summary>Candela</summary>
        LuminousIntensity = 16777216,
        /// <summary>Radian</summary>
        Angle          = 268435456,
        /// <summary>Newton [m*kg/s²]</summary>
        Force          = 3601,
        /// <summary>Pascal [N/m²]</summary>
        Pressure       = 3615,
        /// <summary>Meter/second [m/s]</summary>
        Velocity       = 3841,
        /// <summary>Meter/Second² [m/s²]</summary>
        Acceleration   = 3585,
        /// <summary>Radians/second [rad/s]</summary>
        AngularVelocity = 268439296,
        /// <summary>Radians/second² [rad/s²]</summary>
        AngularAcceleration = 268439040,
       /// <summary>Hz [1/s]</summary>
        Frequency      = 3840,
        /// <summary>Watt [m²kg/s³]</summary>
        Power          = 3346,
        /// <summary>Joule [N*m]</summary>
        Energy         = 3602,
        /// <summary>Volt [m²kg/A/s³]</summary>
        Voltage        = 64786,
        /// <summary>Coulomb [A*s]</summary>
        Charge         = 4352,
        /// <summary>Farad [A2s4/kgm2]</summary>
        Capacity       = 9470,
        /// <summary>Ohm [m²kg/A²/s³]</summary>
        Resistance     = 60690,
        /// <summary>Siemens [A²s³/(kgm²)]</summary>
        Conductance    = 9214,
        /// <summary>Henry [m²kg/A²/s²]</summary>
        Inductance     = 60946,
        /// <summary>Weber [m²kg/A/s²]</summary>
        MagneticFlux    = 65042,
        /// <summary>Telsa [kg/As²]</summary>
        MagneticFluxDensity        =  65040,
        /// <summary>Steradian</summary>
        SolidAngle     = 536870912,
        /// <summary>Lumen</summary>
        LuminousFlux   = 553648128,
       /// <summary>Lux</summary>
        Illuminance    = 16777230,
        /// <summary>Gray</summary>
        AbsorbedDose   = 3586,
        /// <summary>Katal</summary>
        CatalyticActivity =  16838656
    }//end UnitBase


}//end namespace TwinCAT.TargetBrowser.Utilities.Units
