/*
 * Pairs an element Guid and a property name with a callback that takes a Guid and a T. Only the
 * constructor sets the properties.
 */
using System;

namespace TwinCAT.Measurement.Scope.API
{
    internal struct UpdatePropertyAction<T>
    {
        public UpdatePropertyAction(Guid elementGuid, string propertyName, Action<Guid, T> action)
            : this()
        {
            this.ElementGuid = elementGuid;
            this.PropertyName = propertyName;
            this.Action = action;
        }

        public Guid ElementGuid
        { get; private set; }

        public string PropertyName
        { get; private set; }

        public Action<Guid, T> Action
        { get; private set; }


    }
}
