namespace CalreTra.TcDriveBase
{
    /// <summary>
    /// Configuration bits that key the per-configuration tables of a motor addendum (length, mass,
    /// electrical motor type, step file, bearing distances): bit 0 with a feedback device (encoder
    /// or resolver), bit 1 with a brake, bit 2 with two cable connections (stacking possible). The
    /// callers name the bits in several ways; those names share the value.
    /// </summary>
    [System.Flags]
    public enum MotorAddDataConfigEnum
    {
        none = 0,
        Unknown = none,
        Basic = none,
        PlainMotor = none,
        NotBrake = none,
        without_brake = none,
        NotResolver = none,
        WithoutEncoder = none,
        PMSMwithoutBrake = none,
        Feedback = 1,
        Resolver = Feedback,
        WithEncoder = Feedback,
        Brake = 2,
        BrakeIsSelected = Brake,
        WithBrake = Brake,
        with_brake = Brake,
        brake_optional = Brake,
        PMSMwithBrake = Brake,
        WithBrakeAndResolver = Brake | Resolver,
        CCN = 4,
        StackingIsPossible = CCN,
    }
}
