/*
 * Represents the four-byte SoE header in both directions: the byte constructor parses a reply,
 * while the parameterless constructor plus setters builds a request that RawData serializes. Byte
 * 0 packs opcode (bits 0-2), incomplete (bit 3), error (bit 4) and drive number (bits 5-7). Byte 1
 * holds the element flags, and bytes 2-3 hold the IDN.
 */
using System;
using System.Collections.Generic;

namespace Privalix.TcMbxGateway
{
    public class SoeHeader
    {
        public enum ServiceType
        {
            Unknown = 0,
            ReadReq = 0x01,
            ReadRes = 0x02,
            WriteReq = 0x3,
            WriteRes = 0x4,
            Notification = 0x5,
            SlaveInfo = 0x6,
            Reserved = 0x7
        }

        /// <summary>
        /// One bit per element of a parameter; the gateway code requests and checks only
        /// ElementFlags_Value.
        /// </summary>
        public static readonly byte ElementFlags_DataState = 0x01;
        public static readonly byte ElementFlags_Name = 0x02;
        public static readonly byte ElementFlags_Attribute = 0x04;
        public static readonly byte ElementFlags_Unit = 0x08;
        public static readonly byte ElementFlags_Min = 0x10;
        public static readonly byte ElementFlags_Max = 0x20;
        public static readonly byte ElementFlags_Value = 0x40;
        public static readonly byte ElementFlags_DefaultValue = 0x80;

        public static readonly ushort HeaderLen = 4;

        public byte Opcode { get; set; }
        public bool InComplete { get; set; }
        public bool HasError { get; set; }
        public byte DriveNo { get; set; }
        public byte ElementFlags { get; set; }
        public ushort IDN { get; set; }

        private byte[] soeHeaderBytes;

        public SoeHeader(byte[] soeHeaderBytes)
        {
            this.soeHeaderBytes = soeHeaderBytes;
            // The array must hold at least four bytes; anything beyond the fourth byte is ignored.
            this.Opcode = (byte)(soeHeaderBytes[0] & 0x07);
            this.InComplete = Convert.ToBoolean((soeHeaderBytes[0] & 0x08) >> 3);
            this.HasError = Convert.ToBoolean((soeHeaderBytes[0] & 0x10) >> 4);
            this.DriveNo = (byte)((soeHeaderBytes[0] & 0xE0) >> 5);
            this.ElementFlags = soeHeaderBytes[1];
            this.IDN = BitConverter.ToUInt16(soeHeaderBytes, 2);
        }

        public SoeHeader() { }

        public byte[] RawData
        {
            get
            {
                List<byte> data = new List<byte>();
                // The fields are shifted but not masked, so Opcode and DriveNo must stay within
                // 0-7 to keep their bits apart; a read request for drive 2 gives 0x01 | 2 << 5 =
                // 0x41.
                byte op = (byte)(this.Opcode | (Convert.ToByte(this.InComplete) << 3) | (Convert.ToByte(this.HasError) << 4) | (this.DriveNo << 5));
                data.Add(op);
                data.Add(this.ElementFlags);
                data.AddRange(BitConverter.GetBytes(this.IDN));
                return data.ToArray();
            }
        }
    }
}
