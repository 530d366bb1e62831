namespace TwinCAT.Measurement.Extensibility.Interop.ProjectObserver
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Describes a change in a parent's member list: new members as configuration strings and
    /// removed members by id.
    /// </summary>
    [ComImport]
    [Guid("2ABAAEF4-16C4-40F8-BDBA-2516CBFF3CBB")]
    [TypeIdentifier]
    public interface IMemberContentChangedEventArgs
    {
        /// <summary>
        /// Gets the parent element.
        /// </summary>
        Guid ParentElement { get; }

        /// <summary>
        /// Gets the new element configurations.
        /// </summary>
        IReadOnlyCollection<string> NewElementConfigurations { get; }

        /// <summary>
        /// Gets the removed elements.
        /// </summary>
        IReadOnlyCollection<Guid> RemovedElements { get; }
    }
}
