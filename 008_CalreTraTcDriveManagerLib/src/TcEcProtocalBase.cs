using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using TwinCAT.Ads;
using Privalix.TcMbxGateway;

namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// Base class for EtherCAT protocol communication
    /// </summary>
    public class TcEcProtocalBase : IEcProtocol, IDisposable
    {
        internal static readonly int ADS_TIMEOUT_FORCOMMAND = 2000000;
        internal static readonly int ADS_TIMEOUT_DEFAULT = 5000;
        internal static readonly int ADS_TIMEOUT_FOE = 20000;

        internal static readonly int Drive_Profile_DS402 = 402;
        internal static readonly int Drive_Profile_MDP5001 = 5001;

        internal static readonly int MDP5001_ChannelProfileNr_Drv = 742;
        internal static readonly int MDP5001_ChannelProfileNr_FB = 513;
        internal static readonly int MDP5001_ChannelProfileNr_STM = 703;
        internal static readonly int MDP5001_ChannelProfileNr_POW = 0;

        // Objects linked between drives (cross communication): DS402 target position and position
        // demand value, the same objects of the second axis (port D of the double-axis modules),
        // and the position objects of the MDP drive profile.
        internal static readonly int CoE_DS402_TargetPositionObject_Index = 0x607A;
        internal static readonly int CoE_DS402_TargetPositionObject_Port_D_Index = 0x687A;
        internal static readonly int CoE_DS402_PositionDemandObject_Index = 0x6062;
        internal static readonly int CoE_DS402_PositionDemandObject_Port_D_Index = 0x6862;
        internal static readonly int CoE_MDP_TargetPositionObject_Index = 0x7010;
        internal static readonly int CoE_MDP_ActualPositionObject_Index = 0x6000;
        internal static readonly int CoE_NC_RequestedObject_Index = 0x7010;

        public EcProtocolType eProtocolType { get; set; }
        private TcDM2Ads adsECMasterClient;
        private EcSlaveState ecSlaveState;
        protected TcDM2Ads adsClient;
        protected MbxGatewayAccess mbxGatewayAccess;

        /// <summary>
        /// Asynchronously determines whether the EtherCAT slave is currently in an accessible state.
        /// </summary>
        /// <returns>
        /// A task that represents the asynchronous operation. 
        /// The task result is <c>true</c> if the slave is connected and is in PREOP, SAFEOP, or OP state; 
        /// otherwise, <c>false</c>.
        /// </returns>
        public async Task<bool> IsAccessible()
        {
            // Over ADS the client is set through SetTcAdsClient; without it the slave is reached
            // over the mailbox gateway (ENI mode).
            if (adsClient?.IsConnected == true || (adsClient == null && mbxGatewayAccess != null))
            {
                var ret = await ReadSlaveState();
                // The fresh value is stored in State before Phase is tested, so the result
                // reflects this read.
                ecSlaveState.State = ret;
                return (ecSlaveState.Phase == EcAdsDef.EC_DEVICE_STATE_PREOP) ||
                        (ecSlaveState.Phase == EcAdsDef.EC_DEVICE_STATE_SAFEOP) ||
                        (ecSlaveState.Phase == EcAdsDef.EC_DEVICE_STATE_OP);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Gets the EtherCAT slave state.
        /// </summary>
        public EcSlaveState EcSlaveState
        {
            get
            {
                return ecSlaveState;
            }
        }

        /// <summary>
        /// Initializes or resets the EtherCAT master client for the address of the current ADS client.
        /// </summary>
        private void InitResetEcMasterClient()
        {
            try
            {
                // EcMaster client
                if (adsClient != null && adsClient.Address != null)
                {
                    // Created once and reused across later SetTcAdsClient calls.
                    if (adsECMasterClient == null)
                    {
                        adsECMasterClient = new TcDM2Ads();
                    }
                    // The master runs on the same NetId as the drive but on its own port. The
                    // drive's port is later used only as the index offset.
                    AmsAddress ecMasterAddress = new AmsAddress(adsClient.Address.NetId, (int)EcAdsDef.EC_AMSPORT_MASTER);
                    if (ecMasterAddress != null)
                    {
                        // Reconnect only when disconnected or bound to another address, so an
                        // existing, matching connection is kept.
                        if ((!adsECMasterClient.IsConnected) || (adsECMasterClient.Address != ecMasterAddress))
                        {
                            if (adsECMasterClient.IsConnected)
                            {
                                adsECMasterClient.Disconnect();
                            }
                            // Blocks for at most 5 seconds, and the result of Wait is ignored. The
                            // client may still be disconnected afterwards, so every read or write
                            // checks IsConnected first.
                            adsECMasterClient.Connect(ecMasterAddress).Wait(5000);
                        }
                    }
                    else
                    {
                        if (adsECMasterClient.IsConnected)
                        {
                            adsECMasterClient.Disconnect();
                        }
                    }

                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Sets the EtherCAT ADS client for communication.
        /// </summary>
        /// <param name="adsClient">The ADS client to use for EtherCAT communication</param>
        virtual internal void SetTcAdsClient(TcDM2Ads adsClient)
        {
            // If the new client or its address is null, the master client keeps its previous
            // connection.
            this.adsClient = adsClient;

            // Initialize/Reset the EtherCAT Master Client accordingly
            InitResetEcMasterClient();
        }

        /// <summary>
        /// Asynchronously reads the current state of the EtherCAT slave device.
        /// </summary>
        /// <returns>
        /// A task that represents the asynchronous operation. The task result contains the slave state as a <see cref="ushort"/> value,
        /// or 0 if the state could not be read.
        /// </returns>
        public async Task<ushort> ReadSlaveState()
        {
            ushort nStart = 0;
            try
            {
                if (adsECMasterClient != null)
                {
                    if (adsECMasterClient.IsConnected)
                    {
                        // The slave's own ADS port is the index offset, so the EtherCAT master
                        // knows which slave to query. 0 is returned if the master client is
                        // missing or disconnected, or if fewer than 2 bytes come back.
                        var ret = await adsECMasterClient.Read(EcAdsDef.EC_ADS_IGRP_SLAVE_STATEMACHINE, (uint)adsClient.Address.Port, 2);
                        if (ret != null && ret.Length >= 2)
                        {
                            nStart = BitConverter.ToUInt16(ret, 0);
                        }
                    }
                }
                else if (mbxGatewayAccess != null && !(await ReadSlaveIdentity()).IsEmpty())
                {
                    // The mailbox gateway carries no state machine access: a slave that answers
                    // its mailbox is at least in PREOP.
                    nStart = EcAdsDef.EC_DEVICE_STATE_PREOP;
                }
            }
            catch
            {
                throw;
            }
            return nStart;
        }

        /// <summary>
        /// Asynchronously reads the CAN Open Identity object from the EtherCAT slave device.
        /// </summary>
        /// <returns>
        /// A <see cref="Task{CANopenIdentity}" /> representing the asynchronous operation. 
        /// The task result contains the <see cref="CANopenIdentity"/> struct with obtained identity information, 
        /// or an empty structure if the read operation fails.
        /// </returns>
        public async Task<CANopenIdentity> ReadSlaveIdentity()
        {
            CANopenIdentity ret = new CANopenIdentity();
            try
            {
                if ((adsECMasterClient != null) && (adsECMasterClient.IsConnected) && (adsClient?.Address != null))
                {
                    // The read length equals the marshalled size of CANopenIdentity. At least that
                    // many bytes must arrive before any field is set.
                    var len = Marshal.SizeOf(typeof(CANopenIdentity));
                    var ids = await adsECMasterClient.Read(EcAdsDef.EC_ADS_IGRP_SLAVE_CANOPEN_IDENTITY, (uint)adsClient.Address.Port, (int)len);

                    if ((ids != null) && (ids.Length >= len))
                    {
                        // Four UInt32 values at offsets 0, 4, 8 and 12, decoded in host byte order
                        // by BitConverter.
                        ret.VendorId = BitConverter.ToUInt32(ids, 0);
                        ret.ProductCode = BitConverter.ToUInt32(ids, 4);
                        ret.RevisionNumber = BitConverter.ToUInt32(ids, 8);
                        ret.SerialNumber = BitConverter.ToUInt32(ids, 12);
                    }
                }
                else if (mbxGatewayAccess != null)
                {
                    // Over the mailbox gateway the identity is the slave's identity object 0x1018
                    // (subindex 1 to 4).
                    uint Identity(byte sub) => BitConverter.ToUInt32(mbxGatewayAccess.CoE_ReadVal(0x1018, sub, false) ?? new byte[4], 0);
                    ret.VendorId = Identity(1);
                    ret.ProductCode = Identity(2);
                    ret.RevisionNumber = Identity(3);
                    ret.SerialNumber = Identity(4);
                }
            }
            catch (AdsErrorException ex)
            {
                // ADS errors are swallowed, so the caller gets an all-zero identity, the same as
                // when the client is not connected.
                var errorcode = (uint)ex.ErrorCode;
                switch (errorcode)
                {
                    default:
                        break;
                }
            }
            catch
            {
                throw;
            }
            return ret;
        }

        /// <summary>
        /// Asynchronously writes the specified state value to the EtherCAT slave device.
        /// </summary>
        /// <param name="slaveState">The state value to be written to the slave device.</param>
        /// <returns>
        /// The result of the write operation. Returns 0 if the write was successful;
        /// otherwise, returns the ADS error code as a non-zero value.
        /// </returns>
        public async Task<long> WriteSlaveState(ushort slaveState)
        {
            long ret = 0;
            try
            {
                // With a missing or disconnected master client, nothing is written and 0 is still
                // returned.
                if ((adsECMasterClient != null) && (adsECMasterClient.IsConnected) && (adsClient.Address != null))
                {
                    // Two bytes in host byte order.
                    var writebytes = BitConverter.GetBytes(slaveState);
                    await adsECMasterClient.Write(EcAdsDef.EC_ADS_IGRP_SLAVE_STATEMACHINE, (uint)adsClient.Address.Port, writebytes);
                }
            }
            catch (AdsErrorException ex)
            {
                // Only ADS errors become the return value; other exceptions propagate to the
                // caller.
                ret = (long)ex.ErrorCode;
            }

            return ret;
        }

        /// <summary>
        /// Asynchronously reads the AXMP8 crash dump memory from the specified EtherCAT slave device and memory address.
        /// </summary>
        /// <param name="nAutoIncAddr">The auto-increment address of the EtherCAT slave device.</param>
        /// <param name="memAddr">The memory address within the crash dump to read.</param>
        /// <returns>
        /// A <see cref="Task{AXMP8ReadCrashDumpMemory}"/> representing the asynchronous operation. 
        /// The task result contains the <see cref="AXMP8ReadCrashDumpMemory"/> object if the read operation succeeds; 
        /// otherwise, <c>null</c>.
        /// </returns>
        internal async Task<AXMP8ReadCrashDumpMemory> ReadAXMP8ReadCrashDumpMemoryAPRD(ushort nAutoIncAddr, ReadCrashDumpAddress memAddr)
        {
            try
            {
                if ((adsECMasterClient != null) && (adsECMasterClient.IsConnected))
                {
                    var writebytes = AXMP8ReadCrashDumpMemory.CreateReadCrashDumpCommandPerAPRD(nAutoIncAddr, (ushort)memAddr).GetBytes();
                    int len = writebytes.Length;

                    // Index offset 0. The reply is requested with the same length as the command
                    // buffer, and shorter replies yield null.
                    var ret = await adsECMasterClient.ReadWrite(EcAdsDef.EC_ADS_IGRP_MASTER_SENDCMD, 0, (int)len, writebytes);

                    if ((ret != null) && (ret.Length >= len))
                    {
                        return new AXMP8ReadCrashDumpMemory(ret);
                    }
                }
            }
            catch (AdsErrorException ex)
            {
                // Every ADS error code is rethrown to the caller.
                var errorcode = (uint)ex.ErrorCode;
                switch (errorcode)
                {
                    default:
                        throw ex;
                }
            }

            // Reached when the master client is missing or disconnected, or the reply is too
            // short.
            return null;
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the master client created by this class is disposed. adsClient comes from
        /// SetTcAdsClient and is left to its owner.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    if (adsECMasterClient != null)
                    {
                        adsECMasterClient.Dispose();
                    }
                }
            }
            catch
            {
            }
        }
    }
}
