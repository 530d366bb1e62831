/*
 * Wraps a list of project identifiers as a read-only collection that also implements the
 * project-observer collection interface, viewing the given list without copying it.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections;
using TwinCAT.Measurement.Extensibility.Interop.ProjectObserver;

namespace TwinCAT.Measurement.Scope.API
{
    class ProjectIdentifierCollection : ReadOnlyCollection<IProjectIdentifier>, IProjectIdentifierCollection
    {
        public ProjectIdentifierCollection(IList<IProjectIdentifier> list) : base(list)
        {
        }
    }
}
