/*
 * Sends request frames over UDP to a gateway address and returns the reply received on the same
 * socket. A constructor binds a UDP socket to the local address at the fixed EtherCAT port. The
 * gateway endpoint is set then or later through SetGatewayIP, and SyncCommunicate needs it before
 * it can send. One receive buffer is reused by every call, so each accepted reply is copied out
 * before the buffer is cleared; Disconnect closes the socket and sets it to null.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace Privalix.TcMbxGateway
{
    public class MbxGateway
    {
        private Socket localSocket;
        byte[] rxBuffer;
        private const int EtherCATPort = 34980;
        private IPEndPoint gatewayEndPoint;

        /// <summary>
        /// If the string does not parse as an address, no socket is created and IsOpen stays false.
        /// </summary>
        public MbxGateway(string strlocalIP)
        {
            IPAddress localIP;
            if (IPAddress.TryParse(strlocalIP, out localIP))
            {
                Init(localIP, null);
            }
        }
        public MbxGateway(IPAddress localIP)
        {
            Init(localIP, null);
        }

        public MbxGateway(string strlocalIP, string strgatewayIP) : this(strlocalIP)
        {
            this.SetGatewayIP(strgatewayIP);
        }

        public MbxGateway(IPAddress localIP, IPAddress gatewayIP) : this(localIP)
        {
            this.SetGatewayIP(gatewayIP);
        }

        /// <summary>
        /// Replies are awaited for at most 500 ms. The SetGatewayIP(null) call leaves any endpoint
        /// unchanged.
        /// </summary>
        private void Init(IPAddress localIP, IPAddress gatewayIP)
        {
            localSocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            localSocket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastTimeToLive, 2);
            localSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, 1);
            localSocket.Bind(new IPEndPoint(localIP, EtherCATPort));
            localSocket.ReceiveTimeout = 500;
            SetGatewayIP(gatewayIP);
            rxBuffer = new byte[1514];
        }

        internal bool IsOpen { get { return localSocket != null && gatewayEndPoint != null; } }

        public void Disconnect()
        {
            if (localSocket == null)
            {
                return;
            }

            if (localSocket.Connected)
            {
                localSocket.Disconnect(true);
            }

            localSocket.Close();
            localSocket.Dispose();
            localSocket = null;
        }

        public bool SetGatewayIP(string gatewayIP)
        {
            IPAddress gatewayIPAddr;
            return IPAddress.TryParse(gatewayIP, out gatewayIPAddr) && SetGatewayIP(gatewayIPAddr);
        }
        public bool SetGatewayIP(IPAddress gatewayIP)
        {
            // IPAddress is compared here by reference, so a separately parsed equal address counts
            // as a change and returns true; only null or the same instance returns false.
            if (gatewayIP != null && (this.gatewayEndPoint == null || this.gatewayEndPoint.Address != gatewayIP))
            {
                // Gateway is equal to destination address
                this.gatewayEndPoint = new IPEndPoint(gatewayIP, EtherCATPort);
                return true;
            }
            return false;
        }

        public byte[] SyncCommunicate(byte[] RequestData)
        {
            return this.SyncCommunicate(RequestData, RequestData.Length);
        }

        /// <summary>
        /// Returns null without sending when the string does not parse as an address.
        /// </summary>
        public byte[] SyncCommunicate(byte[] RequestData, string gatewayIP)
        {
            if (this.SetGatewayIP(gatewayIP))
            {
                return SyncCommunicate(RequestData, RequestData.Length);
            }
            return null;
        }

        /// <summary>
        /// Returns null when no gateway is set. Receive blocks up to the socket's 500 ms timeout,
        /// and a timeout reaches the caller as an exception.
        /// </summary>
        private byte[] SyncCommunicate(byte[] RequestData, int Length)
        {
            try
            {
                if (this.gatewayEndPoint == null)
                {
                    return null;
                }
                this.localSocket.SendTo(RequestData, Length, SocketFlags.None, this.gatewayEndPoint);

                int rxLen = 0;
                try
                {
                    rxLen = localSocket.Receive(rxBuffer);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                // A reply is returned only when it is longer than two bytes and the upper four
                // bits of its second byte equal 0x5; any other datagram yields null.
                if (rxLen > 2 && ((rxBuffer[1] & 0xF0) == 0x50))
                {
                    byte[] rBuffer = new byte[rxLen];
                    Array.Copy(rxBuffer, rBuffer, rxLen);

                    Array.Clear(rxBuffer, 0, rxLen);
                    return rBuffer;
                }

                Array.Clear(rxBuffer, 0, Length);

            }
            catch (Exception ex)
            {
                throw ex;
            }
            return null;
        }
    }
}
