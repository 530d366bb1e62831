namespace TwinCAT.Measurement.Extensibility.Interop.ProjectObserver
{
    using System;

    /// <summary>
    /// A method called on an element.
    /// </summary>
    public interface IMethodCallEventArgs
    {
        Guid ElementId { get; }

        string MethodName { get; }
    }
}
