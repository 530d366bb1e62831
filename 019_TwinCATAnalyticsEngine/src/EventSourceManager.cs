/*
 * Keeps one shared registry of EventSourceConnection objects, keyed by the simple type name. Each
 * connection is reachable as a dynamic member, so callers can write
 * manager.TypeName.EventName.Subscribe(...). Register adds a connection once per name. ClearUnused
 * drops the connections whose events no longer have any subscriber.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Dynamic;

namespace TwinCAT.Analytics.Engine
{
    public class EventSourceManager : DynamicObject
    {
        private static EventSourceManager _instance;

        private Dictionary<string, EventSourceConnection> _connections;

        static EventSourceManager()
        {
        }

        private EventSourceManager()
        {
            _connections = new Dictionary<string, EventSourceConnection>();
        }

        /// <summary>
        /// Typed as object, so callers reach the members through dynamic binding. The instance is
        /// created on the first read.
        /// </summary>
        public static object Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new EventSourceManager();
                }
                return _instance;
            }
        }

        public void Register(Type type)
        {
            // Keys use Type.Name without the namespace. A later type with the same simple name is
            // ignored, and the existing connection is kept.
            if (_connections.ContainsKey(type.Name))
                return;
            // Throws ApplicationException for a type that has no events, and in that case nothing
            // is added.
            EventSourceConnection connection = new EventSourceConnection(type);
            _connections.Add(type.Name, connection);
        }

        private void Remove(EventSourceConnection con)
        {
            if (con != null && _connections.ContainsKey(con.Name))
            {
                _connections.Remove(con.Name);
            }
        }

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            if (!_connections.ContainsKey(binder.Name))
                return base.TryGetMember(binder, out result);
            result = _connections[binder.Name];
            return true;
        }

        public void ClearUnused()
        {
            EventSourceConnection empty = null;
            // Searches again after every removal, because removing from the dictionary while
            // Values is being enumerated would throw. The loop stops once no empty connection
            // remains.
            do
            {
                empty = _connections.Values.FirstOrDefault(c => c.IsEmpty);
                if (empty != null)
                {
                    Remove(empty);
                }
            } while (empty != null);
        }
    }
}
