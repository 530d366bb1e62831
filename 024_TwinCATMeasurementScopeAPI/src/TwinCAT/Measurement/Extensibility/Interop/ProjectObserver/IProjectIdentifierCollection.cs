namespace TwinCAT.Measurement.Extensibility.Interop.ProjectObserver
{
    using System.Collections.Generic;

    /// <summary>
    /// The projects that the observer knows.
    /// </summary>
    public interface IProjectIdentifierCollection : IReadOnlyList<IProjectIdentifier>
    {
    }
}
