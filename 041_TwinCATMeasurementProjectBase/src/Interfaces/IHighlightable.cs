namespace TwinCAT.Measurement.ProjectBase.Interfaces
{
    /// <summary>
    /// A member whose views can point it out to the user.
    /// </summary>
    public interface IHighlightable
    {
        void Highlight();
    }
}
