/*
 * Wraps one reflected event so that handlers can be attached to many source objects and later
 * detached per source in one call. Subscribe attaches the handler through reflection and records
 * it under its source object. Unsubscribe uses that record to remove each handler of the source
 * from the real event, then forgets the source.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Dynamic;

namespace TwinCAT.Analytics.Engine
{
    public class DynamicEvent : DynamicObject
    {
        /// <summary>
        /// Handlers kept per source object, in the order they were added, so Unsubscribe can detach
        /// exactly what Subscribe attached. An empty table makes IsEmpty true.
        /// </summary>
        Dictionary<object, List<Delegate>> _subscribtions = new Dictionary<object, List<Delegate>>();

        private EventInfo _eventInfo;

        internal bool IsEmpty { get { return _subscribtions.Count == 0; } }

        internal DynamicEvent(EventInfo eInfo)
        {
            _eventInfo = eInfo;
        }

        public void Subscribe(object source, Delegate handler)
        {
            _eventInfo.AddEventHandler(source, handler);
            // The same handler added twice is attached and recorded twice, and Unsubscribe removes
            // it twice.
            if (!_subscribtions.ContainsKey(source))
            {
                _subscribtions.Add(source, new List<Delegate>());
            }
            _subscribtions[source].Add(handler);
        }

        public void Unsubscribe(object source)
        {

            // The source must have been subscribed before. Otherwise the dictionary indexer throws
            // KeyNotFoundException before anything is detached.
            while (_subscribtions[source].Count > 0)
            {
                _eventInfo.RemoveEventHandler(source, _subscribtions[source][0]);
                _subscribtions[source].RemoveAt(0);
            }
            _subscribtions.Remove(source);
        }
    }
}
