using Privalix.TcDriveCommon.Exceptions;
using Privalix.TcDriveCommon.Unit;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Privalix.TcDriveCommon.Systems
{
    /// <summary>
    /// Wrores handling of systems and their connections
    /// </summary>
    public class Connections
    {
        /// <summary>
        /// Holds the connections. Key:Tuple for the sink, Value: Tuple for the source
        /// </summary>
        private Dictionary<Tuple<SystemBlock, uint>, Tuple<SystemBlock, uint>> connections;

        /// <summary>
        /// Constructor
        /// </summary>
        public Connections()
        {
            // Keyed by sink port, so each inport has at most one source, while one outport may
            // feed many sinks.
            connections = new Dictionary<Tuple<SystemBlock, uint>, Tuple<SystemBlock, uint>>();
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="otherConnection"></param>
        public Connections(Connections otherConnection)
        {
            // The copy owns its own dictionary but shares the SystemBlock instances. Removing
            // entries from the copy leaves this instance untouched, which TopologicalSort depends
            // on.
            connections = new Dictionary<Tuple<SystemBlock, uint>, Tuple<SystemBlock, uint>>(otherConnection.connections);
        }

        #region Outports
        /// <summary>
        /// Checks if an outport of a provided system is connected to an inport of another system
        /// </summary>
        /// <param name="sys">the connected system</param>
        /// <returns>true if the output of the system is connected, false otherwise</returns>
        public bool IsOutportConnected(SystemBlock sys)
        {
            // A block with zero outports always yields false.
            for (uint i = 0; i < sys.NrOfOutports; ++i)
            {
                if (IsOutportConnected(sys, i))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Checks if an specific outport of a provided system is connected to an inport of another system
        /// </summary>
        /// <param name="sys">the connected system</param>
        /// <param name="portNr">the port number</param>
        /// <returns>true if the output of the system is connected, false otherwise</returns>
        public bool IsOutportConnected(SystemBlock sys, uint portNr)
        {
            var tmpTuple = new Tuple<SystemBlock, uint>(sys, portNr);

            // Sources are stored as values, so this is a linear scan over all connections, not a
            // keyed lookup.
            foreach (var pair in connections)
            {
                // Tuple.Equals compares items by value. For SystemBlock this means whatever
                // equality SystemBlock defines.
                if (pair.Value.Equals(tmpTuple))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Checks if an specific outport of a provided system is connected to an inport of another system
        /// </summary>
        /// <param name="sys">the connected system</param>
        /// <param name="portName">the port name</param>
        /// <returns>true if the output of the system is connected, false otherwise</returns>
        public bool IsOutportConnected(SystemBlock sys, string portName)
        {
            // An unknown port name throws KeyNotFoundException from the dictionary rather than
            // returning false.
            return IsOutportConnected(sys, (uint)sys.outPortDict[portName]);
        }

        /// <summary>
        /// Get all the systems connected to the outport of a systems
        /// </summary>
        /// <param name="sys">the source system</param>
        /// <param name="portNr">the portNr</param>
        /// <returns>all connected systems or empty list if nothing ist connected</returns>
        public List<Tuple<SystemBlock, uint>> GetOutportConnectedSystems(SystemBlock sys, uint portNr)
        {
            // The list holds (sink block, sink port) pairs, one for each inport fed by this
            // outport.
            var list = new List<Tuple<SystemBlock, uint>>(); 

            var tmpTuple = new Tuple<SystemBlock, uint>(sys, portNr);

            foreach (var pair in connections)
            {
                if (pair.Value.Equals(tmpTuple))
                {
                    list.Add(pair.Key);
                }
            }

            return list;
        }

        /// <summary>
        /// Get all the systems connected to the outport of a systems
        /// </summary>
        /// <param name="sys">the source system</param>
        /// <param name="portName">the port name</param>
        /// <returns>all connected systems or empty list if nothing ist connected</returns>
        public List<Tuple<SystemBlock, uint>> GetOutportConnectedSystems(SystemBlock sys, string portName)
        {
            return GetOutportConnectedSystems(sys, (uint)sys.outPortDict[portName]);
        }
        #endregion
        #region Inport

        /// <summary>
        /// Checks if an inport of a provided system is connected with another system
        /// </summary>
        /// <param name="sys">the connected system</param>
        /// <returns>true if the input of the system is connected, false otherwise</returns>
        public bool IsInportConnected(SystemBlock sys)
        {
            for (uint i = 0; i < sys.NrOfInports; ++i)
            {
                if (IsInportConnected(sys, i))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Checks if an specific inport of a provided system is connected with another system
        /// </summary>
        /// <param name="sys">the connected system</param>
        /// <param name="portNr">the port number</param>
        /// <returns>true if the input of the system is connected, false otherwise</returns>
        public bool IsInportConnected(SystemBlock sys, uint portNr)
        {
            return connections.ContainsKey(new Tuple<SystemBlock, uint>(sys, portNr));
        }

        /// <summary>
        /// Checks if an specific inport of a provided system is connected with another system
        /// </summary>
        /// <param name="sys">the connected system</param>
        /// <param name="portName">the port name</param>
        /// <returns>true if the input of the system is connected, false otherwise</returns>
        public bool IsInportConnected(SystemBlock sys, string portName)
        {
            return IsInportConnected(sys, (uint)sys.inPortDict[portName]);
        }

        /// <summary>
        /// Get the system an inport of a system is connected to
        /// </summary>
        /// <param name="sys">the desination system of the connection</param>
        /// <param name="portNr">the sink port number</param>
        /// <returns>the source system</returns>
        public Tuple<SystemBlock, uint> GetInportConnectedSystem(SystemBlock sys, uint portNr)
        {
            // Checked first so that an unconnected port returns null instead of throwing
            // KeyNotFoundException from the indexer.
            if (IsInportConnected(sys, portNr))
            {
                return connections[new Tuple<SystemBlock, uint>(sys, portNr)];
            }

            return null;
        }

        /// <summary>
        /// Get the system an inport of a system is connected to
        /// </summary>
        /// <param name="sys">the desination system of the connection</param>
        /// <param name="portName">the sink port name</param>
        /// <returns>the source system</returns>
        public Tuple<SystemBlock, uint> GetInportConnectedSystem(SystemBlock sys, string portName)
        {
            return GetInportConnectedSystem(sys, (uint)sys.inPortDict[portName]);
        }
        #endregion
        #region Add

        /// <summary>
        /// Adds a connection. Using UnitTypes to safe coneection
        /// </summary>
        /// <param name="source">the source system block</param>
        /// <param name="sink">the sink system block</param>
        /// <param name="sourceOffset">the offset of the outport of the source</param>
        /// <param name="sinkOffset">the offset of the inport of the sink</param>
        public void AddConnection(SystemBlock source, SystemBlock sink, uint sourceOffset = 0, uint sinkOffset = 0)
        {
            //checks 
            if (sourceOffset >= source.NrOfOutports)
            {
                // The bounds are checked before the port lists are indexed. A block with zero
                // outports gets a message with maximal -1 when NrOfOutports is signed, or a
                // wrapped-around value when it is unsigned.
                throw new ConnectionException($"Can not connect block '{source.Name}' with block '{sink.Name}'. The offset of the source block can be maximal {source.NrOfOutports - 1} and not {sourceOffset}.", "TcDriveCommon");
            }

            if (sinkOffset >= sink.NrOfInports)
            {
                throw new ConnectionException($"Can not connect block '{source.Name}' with block '{sink.Name}'. The offset of the sink block can be maximal {sink.NrOfInports - 1} and not {sinkOffset}.", "TcDriveCommon");
            }

            var outPort = source.OutPorts[(int)sourceOffset];
            var inPort = sink.InPorts[(int)sinkOffset];

            // Widths must be equal before the per-signal loop, which indexes both units lists up
            // to outPort.portWidth.
            if (outPort.portWidth != inPort.portWidth)
            {
                throw new ConnectionException($"Can not connect block '{source.Name}' with block '{sink.Name}'. Outport '{outPort.name}' of block '{source.Name}' does have the size {outPort.portWidth}. The Inport '{inPort.name}' of block '{sink.Name}' does have a different size of {inPort.portWidth}.", "TcDriveCommon");
            }

            for (int i = 0; i < outPort.portWidth; ++i)
            {
                // INHERIT takes its unit from the other end, so one side may be INHERIT, but not
                // both, because then no unit can be resolved.
                if (outPort.units[i] == UnitType.INHERIT && inPort.units[i] == UnitType.INHERIT)
                {
                    throw new ConnectionException($"Can not connect block '{source.Name}' with block '{sink.Name}'. The unit of the {i} signal is in both cases INHERIT", "TcDriveCommon");
                }
                else if (outPort.units[i] != inPort.units[i] && outPort.units[i] != UnitType.INHERIT && inPort.units[i] != UnitType.INHERIT)
                {
                    throw new ConnectionException($"Can not connect block '{source.Name}' with block '{sink.Name}'. The unit of the {i} signal does not match {outPort.units[i]} is not equal {inPort.units[i]}.", "TcDriveCommon");
                }
            }

            // This rejects a second source for the same inport. Without it, Dictionary.Add would
            // throw ArgumentException instead of a ConnectionException.
            if (IsInportConnected(sink, sinkOffset))
            {
                throw new ConnectionException($"Can not connect block '{source.Name}' with block '{sink.Name}'. The sink '{sink.Name}' is already connected.", "TcDriveCommon");
            }

            // The key is the sink and the value is the source, matching the field's layout.
            connections.Add(new Tuple<SystemBlock, uint>(sink, sinkOffset), new Tuple<SystemBlock, uint>(source, sourceOffset));
        }

        /// <summary>
        /// Adds a connection. Using UnitTypes to safe coneection
        /// </summary>
        /// <param name="source">the source system block</param>
        /// <param name="sink">the sink system block</param>
        /// <param name="sourceOffset">the offset of the outport of the source</param>
        /// <param name="sinkPortName">the port name of the inport of the sink</param>
        public void AddConnection(SystemBlock source, SystemBlock sink, uint sourceOffset, string sinkPortName)
        {
            AddConnection(source, sink, sourceOffset, (uint)sink.inPortDict[sinkPortName]);
        }

        /// <summary>
        /// Adds a connection. Using UnitTypes to safe coneection
        /// </summary>
        /// <param name="source">the source system block</param>
        /// <param name="sink">the sink system block</param>
        /// <param name="sourcePortName">the port name of the outport of the source</param>
        /// <param name="sinkOffset">the offset of the inport of the sink</param>
        public void AddConnection(SystemBlock source, SystemBlock sink, string sourcePortName, uint sinkOffset)
        {
            AddConnection(source, sink, (uint)source.outPortDict[sourcePortName], sinkOffset);
        }

        /// <summary>
        /// Adds a connection. Using UnitTypes to safe coneection
        /// </summary>
        /// <param name="source">the source system block</param>
        /// <param name="sink">the sink system block</param>
        /// <param name="sourcePortName">the port name of the outport of the source</param>
        /// <param name="sinkPortName">the port name of the inport of the sink</param>
        public void AddConnection(SystemBlock source, SystemBlock sink, string sourcePortName, string sinkPortName)
        {
            AddConnection(source, sink, (uint)source.outPortDict[sourcePortName], (uint)sink.inPortDict[sinkPortName]);
        }
        #endregion
        #region Remove

        /// <summary>
        /// Remove the system and all connections with it. Can be used to remove defunct systems
        /// and to easy sort systems according its dependencies
        /// </summary>
        /// <param name="sys">a system</param>
        public void RemoveSystem(SystemBlock sys)
        {
            // First drop every connection in which sys is the sink, one key for each inport.
            for (uint i = 0; i < sys.NrOfInports; ++i)
            {
                var tmpTuple = new Tuple<SystemBlock, uint>(sys, i);
                connections.Remove(tmpTuple);
            }

            // Keys are collected first and removed afterwards, because removing entries while
            // enumerating the dictionary throws InvalidOperationException.
            var tmpList = new List<Tuple<SystemBlock, uint>>();
            foreach (var pair in connections)
            {
                if (pair.Value.Item1 == sys)
                {
                    tmpList.Add(pair.Key);
                }
            }

            foreach (var pair in tmpList)
            {
                connections.Remove(pair);
            }

        }

        /// <summary>
        ///  Remove all connections between the systems
        /// </summary>
        public void Clear()
        {
            connections.Clear();
        }
        #endregion
        #region Misc
        /// <summary>
        /// Sort a List of SystemBlock
        /// </summary>
        /// <param name="toBeSorted">the list which will be sorted (This list will be empty after sorting)</param>
        /// <returns>the list of systemB</returns>
        /// <exception cref="AlgebraicLoopException">If algebraic loop</exception>
        public List<SystemBlock> TopologicalSort(IList<SystemBlock> toBeSorted)
        {
            // For a null input this returns null rather than an empty list.
            if (toBeSorted == null)
            {
                return null;
            }

            // create safe copy, to be changed during sort
            var tmpConnections = new Connections(this);

            var sortedList = new List<SystemBlock>();

            // Kahn-style sort: each pass takes one block with no remaining incoming connections,
            // then removes its edges so that its sinks can become free.
            while (0 < toBeSorted.Count)
            {
                bool found = false;

                // Connections whose source block is not in toBeSorted still count as inputs. Such
                // a sink is never freed and ends in AlgebraicLoopException.
                foreach (var item in toBeSorted)
                {
                    // look for systems without inputs
                    if (!tmpConnections.IsInportConnected(item))
                    {
                        // add to sortedList
                        if (!sortedList.Contains(item))
                        {
                            // Duplicate entries in toBeSorted are emitted once, but each copy
                            // still costs a pass of the loop.
                            sortedList.Add(item);
                        }

                        // remove from toBeSorted
                        toBeSorted.Remove(item);
                        found = true;

                        // remove the system as source from the connections (the system can not be a sink because of the last if-block)
                        tmpConnections.RemoveSystem(item);
                        // The break is required because toBeSorted was modified, and continuing
                        // the foreach over a List would throw InvalidOperationException.
                        break;
                    }
                }

                // None of the remaining blocks is free, so they form a cycle or depend on one.
                if (!found)
                {
                    throw new AlgebraicLoopException("There is an algebraic loop in your system", "TcDriveCommon");
                }
            }

            return sortedList;
        }

        #endregion
    }
}
