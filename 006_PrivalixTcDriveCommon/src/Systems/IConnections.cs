/*
 * A contract for a connection list between system blocks. It answers whether a block's output or
 * input ports are connected, for any port, by index or by name. It also returns the blocks at the
 * other end, paired with their port numbers. An output returns a list, so it can reach several
 * blocks, while an input returns a single source. Connections are added by index or port name on
 * either side, and blocks are removed one at a time or all at once.
 */
using System;
using System.Collections.Generic;

namespace Privalix.TcDriveCommon.Systems
{
    [Obsolete("Not needed will be deleted end of August 2024")]
    public interface IConnections
    {
        bool IsOutportConnected(SystemBlock sys);
        bool IsOutportConnected(SystemBlock sys, uint idx);
        bool IsOutportConnected(SystemBlock sys, string name);
        List<Tuple<SystemBlock, uint>> GetOutportConnectedSystems(SystemBlock sys, uint portNr);
        List<Tuple<SystemBlock, uint>> GetOutportConnectedSystems(SystemBlock sys, string portName);

        bool IsInportConnected(SystemBlock sys);

        bool IsInportConnected(SystemBlock sys, uint portNr);

        bool IsInportConnected(SystemBlock sys, string portName);

        Tuple<SystemBlock, uint> GetInportConnectedSystem(SystemBlock sys, uint portNr);

        Tuple<SystemBlock, uint> GetInportConnectedSystem(SystemBlock sys, string portName);

        #region AddingConnections
        /// <summary>
        /// Both offsets default to 0, so the two-block form links the first ports.
        /// </summary>
        void AddConnection(SystemBlock source, SystemBlock sink, uint sourceOffset = 0, uint sinkOffset = 0);
        void AddConnection(SystemBlock source, SystemBlock sink, uint sourceOffset, string sinkPortName);
        void AddConnection(SystemBlock source, SystemBlock sink, string sourcePortName, uint sinkOffset);
        void AddConnection(SystemBlock source, SystemBlock sink, string sourcePortName, string sinkPortName);

        #endregion
        /// <summary>
        /// Removes a system from the list.
        /// </summary>
        /// <param name="sys">System to be removed.</param>
        void RemoveSystem(SystemBlock sys);

        /// <summary>
        /// Removes all systems from the connection list.
        /// </summary>
        void Clear();
    }

}
