/*
 * Internal protocol access: a protocol type plus async checks for accessibility, slave state read
 * and write, and identity read.
 */
namespace CalreTra.TcDriveManagerLib
{
    using System.Threading.Tasks;

    internal interface IEcProtocol
    {
        EcProtocolType eProtocolType { get; set; }
        Task<bool> IsAccessible();

        Task<ushort> ReadSlaveState();

        Task<long> WriteSlaveState( ushort slaveState );

        Task<CANopenIdentity> ReadSlaveIdentity();
    }
}
