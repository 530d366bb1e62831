/*
 * Builds a table, for one type, from event name to DynamicEvent. It covers the events declared on
 * the type and on every interface it implements. Each entry can be reached both through a string
 * indexer and as a dynamic member, as in connection.SomeEvent. The constructor gathers the events
 * before it fills the table and throws ApplicationException when it finds none. IsEmpty reports
 * whether no event has a subscribed source left, which lets an owner throw away connections nobody
 * uses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Dynamic;

namespace TwinCAT.Analytics.Engine
{
    public class EventSourceConnection : DynamicObject
    {
        Dictionary<string, DynamicEvent> eventTable;

        Type _sourceType;
        internal string Name { get { return _sourceType.Name; } }
        internal EventSourceConnection(Type type)
        {
            _sourceType = type;
            eventTable = new Dictionary<string, DynamicEvent>();
            List<EventInfo> eventInfos = new List<EventInfo>();
            // FindEvents has to finish before the table is filled, because the empty check and the
            // one-entry-per-name rule depend on the complete list.
            FindEvents(type, eventInfos);
            if (eventInfos.Count == 0)
            {
                throw new ApplicationException("The given object does not implement any event!");
            }
            foreach (EventInfo info in eventInfos)
            {
                DynamicEvent dyn = new DynamicEvent(info);
                eventTable.Add(info.Name, dyn);
            }
        }

        /// <summary>
        /// Recursive. GetInterfaces already returns inherited interfaces, so events whose name was
        /// already collected are skipped.
        /// </summary>
        private void FindEvents(Type type, List<EventInfo> eventInfos)
        {
            // Events are matched by name only, so the first event found with a given name wins and
            // later ones from interfaces are dropped. This also keeps eventTable.Add from throwing
            // on a duplicate key.
            eventInfos.AddRange(type.GetEvents().Where(e => !eventInfos.Any(x => x.Name == e.Name)).ToArray());
            Type[] interfaceTypes = type.GetInterfaces();
            foreach (Type interfaceType in interfaceTypes)
            {
                FindEvents(interfaceType, eventInfos);
            }
        }

        internal bool IsEmpty
        {
            get
            {
                // True when every DynamicEvent has no subscriptions. This includes a table with no
                // entries, although the constructor never allows one.
                return !eventTable.Values.Any(dyn => !dyn.IsEmpty);
            }
        }

        public DynamicEvent this[string key]
        {
            get
            {
                return eventTable[key];
            }
        }

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            if (!eventTable.ContainsKey(binder.Name))
                return base.TryGetMember(binder, out result);
            // A name that is not in the table falls through to the base binder, which fails the
            // dynamic member access.
            result = eventTable[binder.Name];
            return true;
        }
    }
}
