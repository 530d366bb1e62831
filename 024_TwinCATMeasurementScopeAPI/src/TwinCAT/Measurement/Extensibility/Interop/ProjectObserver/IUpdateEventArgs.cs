namespace TwinCAT.Measurement.Extensibility.Interop.ProjectObserver
{
    using System;
    using System.Runtime.InteropServices;

    [ComImport]
    [Guid("7EE34418-C83D-4576-B7A6-99285079FD8E")]
    [TypeIdentifier]
    public interface IUpdateEventArgs
    {
        /// <summary>
        /// Gets the element identifier.
        /// </summary>
        /// <value>The element identifier.</value>
        Guid ElementId { get; }
    }
}
