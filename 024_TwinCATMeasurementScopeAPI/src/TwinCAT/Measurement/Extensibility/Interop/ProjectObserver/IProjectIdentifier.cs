namespace TwinCAT.Measurement.Extensibility.Interop.ProjectObserver
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Identifies an open project by name, id and file path. The Id is the key passed to the
    /// handler registration methods of IProjectObserver.
    /// </summary>
    [ComImport]
    [Guid("1B745313-6BF4-4F74-88DF-953866DBC219")]
    [TypeIdentifier]
    public interface IProjectIdentifier
    {
        /// <summary>
        /// Gets the project name.
        /// </summary>
        /// <value>
        /// The project name.
        /// </value>
        string Name { get; }

        /// <summary>
        /// Gets the project identifier.
        /// </summary>
        /// <value>
        /// The project identifier.
        /// </value>
        Guid Id { get; }

        /// <summary>
        /// Gets the file path of the project.
        /// </summary>
        /// <value>
        /// The project's file path.
        /// </value>
        string FilePath { get; }
    }
}
