namespace TwinCAT.Measurement.Scope.API.Model
{
    using TwinCAT.Measurement.ProjectBase;

    /// <summary>
    /// How a channel of a digital chart is drawn.
    /// </summary>
    public class DigitalStyle : ScopeMemberBase
    {
        public DigitalStyle()
        {
            Name = "Digital Style";
            Suffix = ".svds";
        }

        public DigitalStyle(DigitalStyle org)
            : base(org)
        {
        }
    }
}
