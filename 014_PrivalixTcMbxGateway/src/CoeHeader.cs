/*
 * Models the two-byte CoE header that MbxGatewayAccess places after the mailbox header. Only the
 * service number in the top four bits is read or written, and RawData writes the whole 16-bit
 * value with BitConverter in host byte order.
 */
using System;

namespace Privalix.TcMbxGateway
{
    public class CoeHeader
    {
        public static readonly ushort HeaderLen = 2;

        private ushort field;
        private byte[] coeHeaderBytes;

        public CoeHeader() { }
        /// <summary>
        /// Parses the first two bytes of the array, and later Service reads come from that parsed
        /// value.
        /// </summary>
        public CoeHeader(byte[] coeHeaderBytes)
        {
            this.coeHeaderBytes = coeHeaderBytes;
            this.field = BitConverter.ToUInt16(coeHeaderBytes, 0);
        }

        public byte Service
        {
            get
            {
                return (byte)((this.field & 0xF000) >> 12);
            }
            set
            {
                if ((value & 0xF0) > 0) { throw new Exception($"The service value '{value}' is too large for a 4bit field"); }
                // Replaces the whole 16-bit value, so the lower 12 bits become zero; for example,
                // SDORequest (2) gives 0x2000.
                this.field = (ushort)(value << 12);
            }
        }

        public byte[] RawData { get { return BitConverter.GetBytes(this.field); } }

        public enum ServiceType
        {
            Unknown = 0,
            Emergency = 0x01,
            SDORequest = 0x02,
            SDOResponse = 0x03,
            TxPDO = 0x04,
            RxPDO = 0x05,
            TxPDORemoteRequest = 0x06,
            RxPDORemoteRequest = 0x07,
            SDOInfomation = 0x08,
        }
    }
}
