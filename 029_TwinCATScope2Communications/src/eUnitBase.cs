/*
 * Codes physical quantities as int values. The eight base quantities, Length to Angle, each own
 * one hex digit, 0x1 up to 0x10000000, with UnitOfOne as 0; derived quantities use several digits,
 * so members are values, not flags: OR-ing Length and Mass gives 0x11, which names no member.
 */
using System.Xml.Serialization;

namespace TwinCAT.Scope2.Communications
{
    public enum eUnitBase
    {
        UnitOfOne = 0x00000000,
        Length = 0x00000001,
        Mass = 0x00000010,
        Time = 0x00000100,
        Current = 0x00001000,
        Temperature = 0x00010000,
        AmountOfSubstance = 0x00100000,
        LuminousIntensity = 0x01000000,
        Angle = 0x10000000,
        Area = 0x00000002,
        Volume = 0x00000003,
        Force = 0x00000E11,
        Pressure = 0x00000E1F,
        Velocity = 0x00000F01,
        Acceleration = 0x00000E01,
        AngularVelocity = 0x10000F00,
        AngularAcceleration = 0x10000E00,
        Frequency = 0x00000F00,
        Power = 0x00000D12,
        Energy = 0x00000E12,
        Voltage = 0x0000FD12,
        Charge = 0x00001100,
        Capacity = 0x000024FE,
        Resistance = 0x0000ED12,
        Conductance = 0x000023FE,
        Inductance = 0x0000EE12,
        MagneticFlux = 0x0000FE12,
        MagneticFluxDensity = 0x0000FE10,
        SolidAngle = 0x20000000,
        LuminousFlux = 0x21000000,
        Illuminance = 0x0100000E,
        AbsorbedDose = 0x00000E02,
        CatalyticActivity = 0x0100F000
    }
}
