/*
 * Builds and parses byte images of EtherCAT slave memory access datagrams. Each image is a
 * fixed-size ECHEADER, then a data block sized by the header's length field, then a two-byte
 * working counter. ECSlaveMemoryAccess handles this layout in both directions.
 * AXMP8ReadCrashDumpMemory reads its payload as a four-byte text length followed by the text; its
 * factory methods prepare zero-filled read requests, and its byte-array constructor interprets a
 * returned frame.
 */
namespace CalreTra.TcDriveManagerLib
{
    using CalreTra.TcBaseData;
    using CalreTra.TcDriveBase;
    using System;
    using System.Collections.Generic;
    using System.Text;

    internal class ECSlaveMemoryAccess
    {
        internal ECHEADER EcHeader = new ECHEADER();
        internal byte[] AccessData;
        internal ushort wkc;

        public ECSlaveMemoryAccess()
        {

        }

        public ECSlaveMemoryAccess(byte[] byteArr)
        {
            // A buffer shorter than the header leaves every field at its default and AccessData
            // null. Header integers are read with BitConverter, so in the machine's byte order.
            if (byteArr != null && byteArr.Length >= ECHEADER.ECHEADER_BYTELEN)
            {
                this.EcHeader.cmd = byteArr[0];
                this.EcHeader.idx = byteArr[1];
                this.EcHeader.adp = BitConverter.ToUInt16(byteArr, 2);
                this.EcHeader.ado = BitConverter.ToUInt16(byteArr, 4);
                this.EcHeader.length = BitConverter.ToUInt16(byteArr, 6);
                this.EcHeader.irq = BitConverter.ToUInt16(byteArr, 8);
                // Data and wkc are taken only when the buffer holds the header, length data bytes
                // and the 2-byte counter; with length 1028, wkc is read at ECHEADER_BYTELEN +
                // 1028.
                if (byteArr.Length >= this.EcHeader.length + ECHEADER.ECHEADER_BYTELEN + 2)
                {
                    int datalen = this.EcHeader.length;
                    this.AccessData = new byte[datalen];
                    Array.Copy(byteArr, ECHEADER.ECHEADER_BYTELEN, this.AccessData, 0, datalen);
                    this.wkc = BitConverter.ToUInt16(byteArr, ECHEADER.ECHEADER_BYTELEN + datalen);
                }
            }
        }

        /// <summary>
        /// Writes the same layout the byte-array constructor reads, omitting the data block when
        /// AccessData is null.
        /// </summary>
        internal byte[] GetBytes()
        {
            List<byte> objlist = new List<byte>();
            objlist.AddRange(this.EcHeader.GetBytes());
            if (this.AccessData != null)
                objlist.AddRange(this.AccessData);
            objlist.AddRange(BitConverter.GetBytes(this.wkc));
            return objlist.ToArray();
        }
    }

    internal class AXMP8ReadCrashDumpMemory : ECSlaveMemoryAccess
    {
        internal ulong TxtLen;
        internal string CrashDumpText;

        public AXMP8ReadCrashDumpMemory()
        {

        }

        public AXMP8ReadCrashDumpMemory(byte[] byteArr)
            : base(byteArr)
        {
            // The payload must be longer than the 4-byte prefix, so a bare prefix announcing empty
            // text leaves CrashDumpText null.
            if (this.AccessData != null && this.AccessData.Length > 4)
            {
                this.TxtLen = BitConverter.ToUInt32(this.AccessData, 0);
                // TxtLen is a ulong, so TxtLen + 4 cannot wrap. A length claiming more bytes than
                // were received skips decoding.
                if ((ulong)this.AccessData.Length >= this.TxtLen + 4)
                {
                    byte[] txtArr = new byte[this.TxtLen];
                    Array.Copy(this.AccessData, 4, txtArr, 0, (int)this.TxtLen);
                    this.CrashDumpText = Extra.ConvertByteArrayToString(txtArr, CoE.Encoding);
                }
            }
        }

        internal static AXMP8ReadCrashDumpMemory CreateReadCrashDumpCommandPerFPRD(ushort nSlavePort, ushort memoryAddresse)
        {
            AXMP8ReadCrashDumpMemory memCmd = new AXMP8ReadCrashDumpMemory();//read 1024byte+4byte  
            // Command code 4 is used for the FPRD variant, and adp carries the slave port. The
            // APRD variant below differs only in code 1 and an auto-increment address.
            memCmd.EcHeader.cmd = 4;
            memCmd.EcHeader.idx = 0;
            memCmd.EcHeader.adp = nSlavePort;
            memCmd.EcHeader.ado = memoryAddresse;
            memCmd.EcHeader.length = sizeof(uint) + 1024; // 1024 max lenght
            memCmd.EcHeader.irq = 0x00;
            // The zero-filled buffer matches the header length, so GetBytes emits the header, 1028
            // zero bytes and a zero wkc.
            memCmd.AccessData = new byte[sizeof(uint) + 1024];
            memCmd.wkc = 0;
            return memCmd;
        }

        internal static AXMP8ReadCrashDumpMemory CreateReadCrashDumpCommandPerAPRD(ushort nAutoIncAddr, ushort memoryAddresse)
        {
            AXMP8ReadCrashDumpMemory memCmd = new AXMP8ReadCrashDumpMemory();//read 1024byte+4byte  
            memCmd.EcHeader.cmd = 1;
            memCmd.EcHeader.idx = 0;
            memCmd.EcHeader.adp = nAutoIncAddr;
            memCmd.EcHeader.ado = memoryAddresse;
            memCmd.EcHeader.length = sizeof(uint) + 1024; // 1024 max lenght
            memCmd.EcHeader.irq = 0x00;
            memCmd.AccessData = new byte[sizeof(uint) + 1024];
            memCmd.wkc = 0;
            return memCmd;
        }
    }
}
