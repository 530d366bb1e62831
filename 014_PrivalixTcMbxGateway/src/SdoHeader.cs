/*
 * Decodes the four-byte SDO header of a CoE reply into public fields. The first byte is split into
 * size indicator (bit 0), transfer type (bit 1), data set size (bits 2-3), complete access (bit 4)
 * and command specifier (bits 5-7). A 16-bit index and the subindex follow.
 */
using System;

namespace Privalix.TcMbxGateway
{
    public class SdoHeader
    {
        /// <summary>
        /// Command specifier numbers depend on direction, so the same number appears more than
        /// once; for example, 1 is both a download request and a download segment response.
        /// </summary>
        public static readonly byte CommandSpecifier_DownloadSegmentRequest = 0;
        public static readonly byte CommandSpecifier_DownloadSegmentResponse = 1;

        public static readonly byte CommandSpecifier_DownloadRequest = 1;
        public static readonly byte CommandSpecifier_DownloadResponse = 3;

        public static readonly byte CommandSpecifier_UploadRequest = 2;
        public static readonly byte CommandSpecifier_UploadResponse = 2;

        public static readonly byte CommandSpecifier_UploadSegmentRequest = 3;
        public static readonly byte CommandSpecifier_UploadSegmentResponse = 0;

        public static readonly byte CommandSpecifier_AbortTransferRequest = 4;

        public static readonly int HeaderLen = 4;

        public byte SizeIndicator;
        public byte TransferType;
        public byte DataSetSize;
        public byte CompleteAccess;
        public byte CommandSpecifier;
        public UInt16 Index;
        public byte SubIndex;

        public SdoHeader(byte[] bytes)
        {
            // A null or shorter array leaves every field at zero, which reads as command specifier
            // 0.
            if (bytes != null && bytes.Length >= HeaderLen)
            {
                this.SizeIndicator = (byte)(bytes[0] & 0x01);
                this.TransferType = (byte)((bytes[0] & 0x02) >> 1);
                this.DataSetSize = (byte)((bytes[0] & 0x0C) >> 2);
                this.CompleteAccess = (byte)((bytes[0] & 0x10) >> 4);
                this.CommandSpecifier = (byte)((bytes[0] & 0xE0) >> 5);
                this.Index = BitConverter.ToUInt16(bytes, 1);
                this.SubIndex = bytes[3];
            }
        }
    }
}
