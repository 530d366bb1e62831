/*
 * Holds the six-byte mailbox header: a 16-bit length, a 16-bit address, a channel/priority byte
 * and a type/counter byte. They are parsed in that order from an array and written back in the
 * same order by RawData. Requests build the header through the setters, while responses are parsed
 * from bytes 2-7 of the received frame.
 */
using System;
using System.Collections.Generic;

namespace Privalix.TcMbxGateway
{
    public class MailboxHeader
    {
        public static readonly ushort HeaderLen = 6;

        private ushort length = 0;
        private ushort address = 0;
        /// <summary>
        /// Has no setter, so built headers send 0 here and only parsed headers carry a received
        /// value.
        /// </summary>
        private byte channelPrio = 0;
        /// <summary>
        /// Starts at 3, whose low nibble is the protocol type used by the CoE requests; the SoE
        /// requests set 5 instead.
        /// </summary>
        private byte typeCnt = 3;
        private byte[] mbxBytes;

        public MailboxHeader() { }
        public MailboxHeader(byte[] mbxBytes)
        {
            this.mbxBytes = mbxBytes;
            this.length = BitConverter.ToUInt16(mbxBytes, 0);
            this.address = BitConverter.ToUInt16(mbxBytes, 2);
            this.channelPrio = mbxBytes[4];
            this.typeCnt = mbxBytes[5];
        }

        public ushort Length
        {
            get
            {
                return this.length;
            }
            set
            {
                this.length = value;
            }
        }
        public ushort Address
        {
            get
            {
                return this.address;
            }
            set
            {
                this.address = value;
            }
        }
        public byte TypeCnt
        {
            get
            {
                return this.typeCnt;
            }
            set
            {
                this.typeCnt = value;
            }
        }

        public byte[] RawData
        {
            get
            {
                List<byte> data = new List<byte>();
                data.AddRange(BitConverter.GetBytes(this.length));
                data.AddRange(BitConverter.GetBytes(this.address));
                data.Add(this.channelPrio);
                data.Add(this.typeCnt);
                return data.ToArray();
            }
        }

        /// <summary>
        /// Only these low four bits are compared between request and response, so the upper nibble
        /// of TypeCnt plays no part in that check.
        /// </summary>
        public byte MailboxProtocolType { get { return (byte)(this.TypeCnt & 0x0F); } }
    }
}
