namespace TwinCAT.Measurement.Extensibility.Interop.ProjectObserver
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Carries a data change for one element. The value is passed as an out object so it can cross
    /// COM as a variant.
    /// </summary>
    [ComImport]
    [Guid("7891931E-F158-4836-AC42-BD6F71A671C1")]
    [TypeIdentifier]
    public interface IDataEventArgs
    {
        /// <summary>
        /// Gets the element identifier.
        /// </summary>
        /// <value>The element identifier.</value>
        Guid ElementId { get; }

        /// <summary>
        /// Gets the value.
        /// </summary>
        void GetValue(out object value);
    }
}
