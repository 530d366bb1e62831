namespace Privalix.TcDriveCommon.Systems;

/// <summary>
/// Unit type numbers
/// </summary>
public enum UnitType
{
    /// <summary> UnitType of constant parameters is inherited from the parameter list </summary>
    INHERIT                     = 0x10,
    /// <summary> Special unit type for scalars </summary>
    SCALAR                      = 0x80,
    /// <summary> Special unit type for pure factors </summary>
    SCALE                       = 0x81,
    /// <summary> Position as y in [y] = m </summary>
    POSITION                    = 0x00,
    /// <summary> Velocity as y in [y] = m / s </summary>
    VELOCITY                    = 0x01,
    /// <summary> Acceleration as y in [y] = m / s^2 </summary>
    ACCELERATION                = 0x02,
    /// <summary> Jerk as y in [y] = m / s^3 </summary>
    JERK                        = 0x03,
    /// <summary> Force as y in [y] = N or [y] = kg * m / s^2 </summary>
    FORCE                       = 0x04,
    /// <summary> Mass as y in [y] = kg </summary>
    MASS                        = 0x05,
    /// <summary> Angle as y in [y] = 1 </summary>
    ANGLE                       = 0x08,
    /// <summary> Rotational velocity as y in [y] = 1 / s </summary>
    ROT_VELOCITY                = 0x09,
    /// <summary> Rotational acceleration as y in [y] = 1 / s^2 </summary>
    ROT_ACCELERATION            = 0x0a,
    /// <summary> Rotational jerk as y in [y] = 1 / s^3 </summary>
    ROT_JERK                    = 0x0b,
    /// <summary> Torque as y in [y] = N * m or [y] = kg * (m / s)^2 </summary>
    TORQUE                      = 0x0c,
    /// <summary> Inertia as y in [y] = kg * m^2 </summary>
    INERTIA                     = 0x0d,
    /// <summary> Power as y in [y] = kg * m^2 / s^3 or [y] = W </summary>
    POWER                       = 0x14,
    /// <summary> Energy as y in [y] = kg * m^2 / s^2 or [y] = W * s </summary>
    ENERGY                      = 0x15,
    /// <summary> Current as y in [y] = A </summary>
    CURRENT                     = 0x16,
    /// <summary> Voltage as y in [y] = V or [y] = W / A or [y] = kg * m^2 / s^3 / A </summary>
    VOLTAGE                     = 0x17,
    /// <summary> Resistance as y in [y] = Ohm or [y] = W / A^2 or [y] = kg * m^2 / s^3 / A^2</summary>
    RESISTANCE                  = 0x18,
    /// <summary> Capacitance as y in [y] = F or [y] = A^2 * s^4 / kg / m^2</summary>
    CAPACITANCE                 = 0x19,
    /// <summary> Inductance as y in [y] = H or [y] = kg * m^2 / A^2 / s^2</summary>
    INDUCTANCE                  = 0x1a,
    /// <summary> time as y in [y] = s</summary>
    TIME                        = 0x1b,
    /// <summary> density as y in [y] = kg/m^3</summary>
    DENSITY                     = 0x1c,
    /// <summary> N*m / A = kg * m^2 / s^2 / A = 0x1d</summary>
    TORQUE_DIVIDED_BY_CURRENT   = 0x1d,
    /// <summary> = N*m / A = kg * m^2 / s^2 / A = 0x1e</summary>
    VOLTAGE_MULTIPLIED_BY_TIME  = 0x1e,
    /// <summary> = kg * m^2 / s^3 / A / m * s = 0x1f</summary>
    VOLTAGE_DIVIDED_BY_VELOCITY = 0x1f,
    /// <summary> for [y] = m^3</summary>
    VOLUME                      = 0x20,
    /// <summary> for [y] = 1/s</summary>
    FREQUENCY                   = 0x21,
    /// <summary> for [y] = degC as well as special linear mapping (-273K...0K...)</summary>
    TEMPERATURE                 = 0x22,
    /// <summary> for [y] = m^2</summary>
    LINEAR_FEED_CONSTANT        = 0x23,
    /// <summary>POSITION[General] ([y]=m or rad, Depending on Move.Style)  = 0x30</summary>
    GENERAL_POSITION            = 0x30,
    /// <summary>VELOCITY[General] ([y]=m/s or rad/s, Depending on Move.Style)  = 0x31</summary>
    GENERAL_VELOCITY            = 0x31,
    /// <summary>ACCELERATION[General] ([y]=m/s^2 or rad/s^2, Depending on Move.Style)  = 0x32</summary>
    GENERAL_ACCELERATION        = 0x32,
    /// <summary> General jerk, Depending on movement style. For linear Movement style: [y] = m / s^3, for rotary
    /// movement style: [y] = rad / s^3.</summary>
    GENERAL_JERK = 0x33,
    /// <summary> General force, Depending on movement style. For linear Movement style: [y] = N, for rotary
    /// movement style: [y] = N * m.</summary>
    GENERAL_FORCE = 0x34,
    /// <summary> General mass, Depending on movement style. For linear Movement style: [y] = kg, for rotary
    /// movement style: [y] = kg * m.</summary>
    GENERAL_MASS = 0x35,
    /// <summary> Force as y in [y] = N / A = kg * m / s^2 / A </summary>
    FORCE_DIVIDED_BY_CURRENT    = 0x36,
}
