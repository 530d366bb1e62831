/*
 * Packs a 16-bit header word whose bits 0-10 hold a byte count and bits 12-15 a data type. A new
 * instance starts as type 5 with length zero. MbxGatewayAccess writes it first in each request and
 * compares each response's type against it.
 */
using System;

namespace Privalix.TcMbxGateway
{
    #region class EapMailboxHeader

    public class EapMailboxHeader
    {
        public static readonly byte DataType_Mailbox = 5; //4bit
        public static readonly ushort HeaderLen = 2;

        private ushort data = 5 << 12;


        public EapMailboxHeader() { }
        public EapMailboxHeader(byte[] bytes)
        {
            this.data = BitConverter.ToUInt16(bytes, 0);
            this.Length = (ushort)(data & 0x07FF);
        }

        public ushort Length //11Bit
        {
            get
            {
                return (ushort)(data & 0x7FF);
            }
            set
            {
                if ((value & 0xF800) > 0) { throw new Exception($"The length value '{value}' is too large for a 11bit field"); }
                // Keeps the upper five bits, so the preset type survives; Length 0x10 turns 0x5000
                // into 0x5010.
                data = (ushort)((data & 0xF800) | value);
            }
        }
        public byte[] RawData { get { return BitConverter.GetBytes(data); } }
        public byte DataType { get { return (byte)((data >> 12) & 0x0F); } }
    }
    #endregion class EapMailboxHeader
}
