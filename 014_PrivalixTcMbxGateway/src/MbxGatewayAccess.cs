/*
 * Exchanges CoE (SDO) and SoE read and write requests with a mailbox gateway. Each method builds a
 * byte frame from the header classes, hands it to SyncCommunicate and parses the reply at fixed
 * offsets. A frame starts with the two-byte EAP mailbox header and the six-byte mailbox header,
 * followed by either the CoE and SDO headers or the SoE header, and then any data. Replies are
 * checked header by header, and a mismatch in type, service, index, subindex, IDN or drive number
 * throws. Each method returns null or false when the gateway is null or SyncCommunicate returns
 * null.
 */
using System;
using System.Collections.Generic;

namespace Privalix.TcMbxGateway
{
    public class MbxGatewayAccess
    {
        /// <summary>
        /// Can be null; every method then sends nothing and returns null or false.
        /// </summary>
        MbxGateway mbxGateway;
        /// <summary>
        /// Written into the address field of every outgoing mailbox header.
        /// </summary>
        ushort mbxAddress;

        /// <summary>
        /// Stores both references; nothing is sent until one of the four methods is called.
        /// </summary>
        public MbxGatewayAccess(MbxGateway mbxGateway, ushort mbxAddress)
        {
            this.mbxGateway = mbxGateway;
            this.mbxAddress = mbxAddress;
        }

        /// <summary>
        /// Sends an SDO upload request for index/subIndex and returns the data bytes of the reply.
        /// The request is 18 bytes: EAP header (2), mailbox header (6), CoE header (2), command
        /// byte, index (2), subindex and four zero bytes.
        /// </summary>
        public byte[] CoE_ReadVal(ushort index, byte subIndex, bool completeAccess)
        {
            try
            {
                if (mbxGateway != null)
                {
                    //Tx: Header, MBX-Header, CoE, SDO
                    EapMailboxHeader eapMbxHeader = new EapMailboxHeader { Length = 0x10 }; //Length = MBX-Header Length + CoE Length + SDO Length(10) (6+2+8 = 16 = 0x10)
                    // TypeCnt 3 puts protocol type 3 in the low nibble, and the reply's mailbox
                    // header must carry the same type.
                    MailboxHeader mbxHeader = new MailboxHeader { Address = mbxAddress, Length = 0x0A, TypeCnt = 3 }; //Length = CoE Length + SDO Length(10) (2+8 = 10 = 0x0A)
                    CoeHeader coeHeader = new CoeHeader { Service = (byte)CoeHeader.ServiceType.SDORequest };

                    List<byte> tgBytes = new List<byte>();
                    tgBytes.AddRange(eapMbxHeader.RawData);
                    tgBytes.AddRange(mbxHeader.RawData);
                    tgBytes.AddRange(coeHeader.RawData);

                    //SDO
                    byte commandSpecifier = 0x40; //SizeIndicator==0; TransferType==0; DataSetSize==0; CommandSpecifierType==2; => 0x40;
                    // Bit 4 of the command byte is the complete-access flag, so a complete-access
                    // request sends 0x50 instead of 0x40.
                    if (completeAccess)
                    {
                        commandSpecifier |= (1 << 4);
                    }
                    tgBytes.Add(commandSpecifier);

                    // Written with BitConverter, the same way SdoHeader reads it back, so the
                    // index comparison on the reply matches.
                    tgBytes.AddRange(BitConverter.GetBytes(index));
                    tgBytes.Add(subIndex);
                    // Fills the four-byte data field of the upload request with zeros.
                    uint unused = 0;
                    tgBytes.AddRange(BitConverter.GetBytes(unused));

                    // Blocks until the gateway returns the reply frame; a null reply makes the
                    // method return null.
                    byte[] rcvBytes = mbxGateway.SyncCommunicate(tgBytes.ToArray());
                    if (rcvBytes != null)
                    {
                        int rcvIndex = 0;
                        //Rx Ethercat-Header:
                        byte[] rcvEthercatHeaderBytes = new byte[EapMailboxHeader.HeaderLen];
                        // The reply uses the request's layout: EAP header at offset 0, mailbox
                        // header at 2, CoE header at 8, SDO header at 10 and data from 14.
                        // Array.Copy throws if the reply is too short to reach a header.
                        Array.Copy(rcvBytes, rcvIndex, rcvEthercatHeaderBytes, 0, EapMailboxHeader.HeaderLen);
                        EapMailboxHeader rcvEthercatHeader = new EapMailboxHeader(rcvEthercatHeaderBytes);

                        // The request side of this comparison is the preset type 5 of a new
                        // EapMailboxHeader.
                        if (rcvEthercatHeader.DataType != eapMbxHeader.DataType)
                        {
                            throw new Exception($"Response EtherCAT header has wrong datatype '0x{rcvEthercatHeader.DataType:X2}', but mailbox type ''0x{eapMbxHeader.DataType:X2}' is expected.");
                        }

                        //Rx MBX-Header:
                        rcvIndex = EapMailboxHeader.HeaderLen;
                        byte[] rcvMbxHeaderBytes = new byte[MailboxHeader.HeaderLen];
                        Array.Copy(rcvBytes, rcvIndex, rcvMbxHeaderBytes, 0, MailboxHeader.HeaderLen);
                        MailboxHeader rcvMbxHeader = new MailboxHeader(rcvMbxHeaderBytes);

                        if (rcvMbxHeader.MailboxProtocolType != mbxHeader.MailboxProtocolType)
                        {
                            throw new Exception($"Response mailbox header has wrong mailbox ProtocolType '0x{rcvMbxHeader.MailboxProtocolType:X2}', but coe type '0x{mbxHeader.MailboxProtocolType:X2}' is expected.");
                        }

                        //Rx CoE-Header:
                        rcvIndex += MailboxHeader.HeaderLen;
                        byte[] rcvCoeHeaderBytes = new byte[CoeHeader.HeaderLen];
                        Array.Copy(rcvBytes, rcvIndex, rcvCoeHeaderBytes, 0, CoeHeader.HeaderLen);
                        CoeHeader rcvCoeHeader = new CoeHeader(rcvCoeHeaderBytes);

                        // The reply must carry service 3 (SDOResponse); any other service, such as
                        // an emergency message, throws here.
                        if (rcvCoeHeader.Service != (byte)CoeHeader.ServiceType.SDOResponse)
                        {
                            throw new Exception($"Response CoE header has wrong service '0x{rcvCoeHeader.Service:X2}', but SDO response service type '0x{(byte)CoeHeader.ServiceType.SDOResponse:X2}' is expected.");
                        }

                        //Rx SDO-Header:
                        rcvIndex += CoeHeader.HeaderLen;
                        byte[] rcvSdoHeaderBytes = new byte[SdoHeader.HeaderLen];
                        Array.Copy(rcvBytes, rcvIndex, rcvSdoHeaderBytes, 0, SdoHeader.HeaderLen);
                        SdoHeader rcvSdoHeader = new SdoHeader(rcvSdoHeaderBytes);

                        if (rcvSdoHeader.Index != index)
                        {
                            throw new Exception($"Response SDO header has wrong Index '0x{rcvSdoHeader.Index:X4}', but '0x{index:X4}' is expected.");
                        }
                        if (rcvSdoHeader.SubIndex != subIndex)
                        {
                            throw new Exception($"Response SDO header has wrong SubIndex '0x{rcvSdoHeader.SubIndex:X2}', but '0x{subIndex:X2}' is expected.");
                        }
                        // The reply's complete-access bit must match the requested flag, otherwise
                        // the method throws before reading any data.
                        if (Convert.ToBoolean(rcvSdoHeader.CompleteAccess) != completeAccess)
                        {
                            throw new Exception($"Response SDO header has wrong CompleteAccess '{Convert.ToBoolean(rcvSdoHeader.CompleteAccess)}', but '{completeAccess}' is expected.");
                        }

                        // rcvIndex now points at offset 14, the first byte after the SDO header.
                        rcvIndex += SdoHeader.HeaderLen;

                        //Read response:
                        int respKeyLen = 4;
                        // respKeyLen starts at 4 and keeps that value for every case not matched
                        // below. This includes a reply whose command specifier is not an upload
                        // response, such as an abort, in which case the four bytes at offset 14
                        // are returned.
                        if (rcvSdoHeader.CommandSpecifier == SdoHeader.CommandSpecifier_UploadResponse)
                        {
                            // TransferType 0 is a normal, non-expedited reply. A four-byte
                            // complete length sits at offset 14 only when the size is indicated
                            // and DataSetSize is 0.
                            if (rcvSdoHeader.TransferType == 0)
                            {
                                //Literally Read up to MBX-Length
                                if (rcvSdoHeader.SizeIndicator == 1 && rcvSdoHeader.DataSetSize == 0)
                                {
                                    UInt32 length = BitConverter.ToUInt32(rcvBytes, rcvIndex);
                                    rcvIndex += 4; //add Complete-Length
                                    // Returns everything from offset 18 to the end of the received
                                    // frame, not the count held in length; for example, a 30-byte
                                    // reply yields 30 - 18 = 12 bytes.
                                    respKeyLen = rcvBytes.Length - rcvIndex; //Complete-Length > restlicher Frame! (Alternativ: length)
                                }
                            }
                            else //rcvSdoHeader.TransferType == 1
                            {
                                // In an expedited reply the data field is four bytes and
                                // DataSetSize counts the unused ones. Command byte 0x4F decodes to
                                // upload response 2, expedited, size indicated and DataSetSize 3,
                                // so one byte is returned. Without a size indication, all four
                                // bytes are returned.
                                if (rcvSdoHeader.SizeIndicator == 1)
                                {
                                    //DataSetsize > 0: 3 => 1 Byte; 2 => 2 Bytes; 1 => 3 Bytes;
                                    if (rcvSdoHeader.DataSetSize == 1)
                                    {
                                        respKeyLen = 3;
                                    }
                                    else if (rcvSdoHeader.DataSetSize == 2)
                                    {
                                        respKeyLen = 2;
                                    }
                                    else if (rcvSdoHeader.DataSetSize == 3)
                                    {
                                        respKeyLen = 1;
                                    }
                                }
                            }
                        }
                        // Copies respKeyLen bytes starting at rcvIndex into a new array for the
                        // caller.
                        byte[] respKeyBytes = new byte[respKeyLen];
                        Array.Copy(rcvBytes, rcvIndex, respKeyBytes, 0, respKeyLen);
                        return respKeyBytes;
                    }
                }
                // Reached only when the gateway is null or returned null.
                return null;
            }
            catch
            {
                // transmit as-is
                throw;
            }
        }

        /// <summary>
        /// Sends an SDO download request writing data to index/subIndex and returns true only if
        /// the reply's command specifier is 3 (download response); an abort or any other specifier
        /// gives false. Expedited transfer carries up to four bytes inside the fixed data field.
        /// Normal transfer adds a four-byte size followed by the data.
        /// </summary>
        public bool CoE_WriteVal(byte[] data, ushort index, byte subIndex, bool completeAccess, bool expedited)
        {
            try
            {
                if (mbxGateway != null)
                {
                    //Tx: Header, CoE, SDO
                    EapMailboxHeader eapMbxHeader = new EapMailboxHeader();
                    MailboxHeader mbxHeader = new MailboxHeader { Address = mbxAddress, TypeCnt = 3 }; //Length is Length of objectdata + 10
                    CoeHeader coeHeader = new CoeHeader { Service = (byte)CoeHeader.ServiceType.SDORequest };

                    // Null data counts as zero bytes.
                    uint dataLen = (uint)(data == null ? 0 : data.Length);
                    if (dataLen > 4) { expedited = false; } //Override expedited cause the Mailbox Size isn't large enough --> Normal Protocol will be used

                    // Normal transfer adds four bytes of size plus the data to the fixed lengths;
                    // writing 10 bytes gives 26 for the EAP header and 20 for the mailbox header.
                    if (!expedited)
                    {
                        eapMbxHeader.Length = (ushort)(16 + dataLen);
                        mbxHeader.Length = (ushort)(10 + dataLen);
                    }
                    else
                    {
                        eapMbxHeader.Length = 16; //MBX-Header Length + CoE Length + SDO Length(10) (6+2+8 = 16 = 0x10)
                        mbxHeader.Length = 10; //CoE Length + SDO Length(10) (2+8 = 10 = 0x0A)
                    }

                    List<byte> tgBytes = new List<byte>();
                    tgBytes.AddRange(eapMbxHeader.RawData);
                    tgBytes.AddRange(mbxHeader.RawData);
                    tgBytes.AddRange(coeHeader.RawData);

                    //SDO
                    byte commandSpecifier = 0x21; //SizeIndicator==1; CommandSpecifierType==1; => 0x21;
                    // Bits 2-3 hold how many of the four data bytes are unused, so with dataLen 2
                    // the command byte is 0x21 | 0x02 | 0x08 = 0x2B. Four bytes match no case and
                    // leave DataSetSize at 0.
                    if (expedited)
                    {
                        commandSpecifier = (byte)(commandSpecifier | 2); //TransferTyp: 0x2 = Expedited;
                        switch (dataLen)
                        {
                            case 1:
                                commandSpecifier = (byte)(commandSpecifier | 12);//DataSetSize: 3 => 1 Byte; 2 => 2 Bytes; 1 => 3 Bytes;
                                break;
                            case 2:
                                commandSpecifier = (byte)(commandSpecifier | 8);
                                break;
                            case 3:
                                commandSpecifier = (byte)(commandSpecifier | 4);
                                break;
                        }
                    }
                    // Sets the complete-access bit 4 for either transfer type; for example, 0x2B
                    // becomes 0x3B.
                    if (completeAccess)
                    {
                        commandSpecifier |= (1 << 4);
                    }
                    tgBytes.Add(commandSpecifier);

                    tgBytes.AddRange(BitConverter.GetBytes(index));
                    tgBytes.Add(subIndex);
                    // Only normal transfer carries the 32-bit data length after the subindex;
                    // expedited data follows the subindex directly.
                    if (!expedited)
                    {
                        tgBytes.AddRange(BitConverter.GetBytes(dataLen));
                    }

                    // A null array is sent as four zero bytes.
                    if (data == null)
                    {
                        tgBytes.AddRange(new byte[4]);
                    }
                    else
                    {
                        tgBytes.AddRange(data);
                    }

                    //fill bytes:
                    if (dataLen < 4 && expedited)
                    {
                        // Pads expedited data up to the four-byte field; for example, three data
                        // bytes get one zero byte.
                        tgBytes.AddRange(new byte[(4 - dataLen)]);
                    }

                    // Reply parsing follows the same offsets and checks as CoE_ReadVal, except
                    // that the complete-access bit is not compared and no data is read.
                    byte[] rcvBytes = mbxGateway.SyncCommunicate(tgBytes.ToArray());
                    if (rcvBytes != null)
                    {
                        int rcvIndex = 0;
                        //Rx Ethercat-Header:
                        byte[] rcvEthercatHeaderBytes = new byte[EapMailboxHeader.HeaderLen];
                        Array.Copy(rcvBytes, rcvIndex, rcvEthercatHeaderBytes, 0, EapMailboxHeader.HeaderLen);
                        EapMailboxHeader rcvEthercatHeader = new EapMailboxHeader(rcvEthercatHeaderBytes);

                        if (rcvEthercatHeader.DataType != eapMbxHeader.DataType)
                        {
                            throw new Exception($"Response EtherCAT header has wrong datatype '0x{rcvEthercatHeader.DataType:X2}', but mailbox type ''0x{eapMbxHeader.DataType:X2}' is expected.");
                        }

                        //Rx MBX-Header:
                        rcvIndex = EapMailboxHeader.HeaderLen;
                        byte[] rcvMbxHeaderBytes = new byte[MailboxHeader.HeaderLen];
                        Array.Copy(rcvBytes, rcvIndex, rcvMbxHeaderBytes, 0, MailboxHeader.HeaderLen);
                        MailboxHeader rcvMbxHeader = new MailboxHeader(rcvMbxHeaderBytes);

                        if (rcvMbxHeader.MailboxProtocolType != mbxHeader.MailboxProtocolType)
                        {
                            throw new Exception($"Response mailbox header has wrong mailbox ProtocolType '0x{rcvMbxHeader.MailboxProtocolType:X2}', but coe type '0x{mbxHeader.MailboxProtocolType:X2}' is expected.");
                        }

                        //Rx CoE-Header:
                        rcvIndex += MailboxHeader.HeaderLen;
                        byte[] rcvCoeHeaderBytes = new byte[CoeHeader.HeaderLen];
                        Array.Copy(rcvBytes, rcvIndex, rcvCoeHeaderBytes, 0, CoeHeader.HeaderLen);
                        CoeHeader rcvCoeHeader = new CoeHeader(rcvCoeHeaderBytes);

                        if (rcvCoeHeader.Service != (byte)CoeHeader.ServiceType.SDOResponse)
                        {
                            throw new Exception($"Response CoE header has wrong service '0x{rcvCoeHeader.Service:X2}', but SDO response service type '0x{(byte)CoeHeader.ServiceType.SDOResponse:X2}' is expected.");
                        }

                        //Rx SDO-Header:
                        rcvIndex += CoeHeader.HeaderLen;
                        byte[] rcvSdoHeaderBytes = new byte[SdoHeader.HeaderLen];
                        Array.Copy(rcvBytes, rcvIndex, rcvSdoHeaderBytes, 0, SdoHeader.HeaderLen);
                        SdoHeader rcvSdoHeader = new SdoHeader(rcvSdoHeaderBytes);

                        if (rcvSdoHeader.Index != index)
                        {
                            throw new Exception($"Response SDO header has wrong Index '0x{rcvSdoHeader.Index:X4}', but '0x{index:X4}' is expected.");
                        }
                        if (rcvSdoHeader.SubIndex != subIndex)
                        {
                            throw new Exception($"Response SDO header has wrong SubIndex '0x{rcvSdoHeader.SubIndex:X2}', but '0x{subIndex:X2}' is expected.");
                        }

                        // CommandSpecifier_DownloadResponse is 3, so this is the only accepted
                        // reply.
                        return rcvSdoHeader.CommandSpecifier == SdoHeader.CommandSpecifier_DownloadResponse ? true : false;
                    }
                }
                // Reached only when the gateway is null or returned null.
                return false;
            }
            catch
            {
                // transmit as-is
                throw;
            }
        }

        /// <summary>
        /// Reads the value element of an SoE parameter by sending a 12-byte frame: EAP header,
        /// mailbox header with protocol type 5, and the four-byte SoE header. It returns the bytes
        /// that follow the reply's SoE header. nErr is written only when the reply has the error
        /// bit set and more bytes follow the value; otherwise the caller's value stays unchanged.
        /// </summary>
        public byte[] SoE_ReadVal(ushort idn, byte driveNo, ref ushort nErr)
        {
            try
            {
                if (mbxGateway != null)
                {
                    //Tx: Mailbox-Frame
                    EapMailboxHeader eapMbxHeader = new EapMailboxHeader
                    {
                        Length = (ushort)(MailboxHeader.HeaderLen + SoeHeader.HeaderLen)
                    };
                    // No data follows the SoE header in a read request, so the mailbox length is 4
                    // and the EAP length is 6 + 4 = 10.
                    MailboxHeader mbxHeader = new MailboxHeader
                    {
                        Address = mbxAddress,
                        TypeCnt = 0x05,
                        Length = SoeHeader.HeaderLen,
                    };

                    SoeHeader soeHeader = new SoeHeader { IDN = idn, DriveNo = driveNo };
                    soeHeader.Opcode = (byte)SoeHeader.ServiceType.ReadReq;
                    // Requests only the value element (0x40); the reply must carry the same flags
                    // or the method throws.
                    soeHeader.ElementFlags = SoeHeader.ElementFlags_Value;

                    List<byte> tgBytes = new List<byte>();
                    tgBytes.AddRange(eapMbxHeader.RawData);
                    tgBytes.AddRange(mbxHeader.RawData);
                    tgBytes.AddRange(soeHeader.RawData);

                    // The reply holds the EAP header at offset 0, the mailbox header at 2, the SoE
                    // header at 8 and the value from 12.
                    byte[] rcvBytes = mbxGateway.SyncCommunicate(tgBytes.ToArray());
                    if (rcvBytes != null)
                    {
                        int rcvIndex = 0;
                        //Rx Ethercat-Header:
                        byte[] rcvEthercatHeaderBytes = new byte[EapMailboxHeader.HeaderLen];
                        Array.Copy(rcvBytes, rcvIndex, rcvEthercatHeaderBytes, 0, EapMailboxHeader.HeaderLen);
                        EapMailboxHeader rcvEthercatHeader = new EapMailboxHeader(rcvEthercatHeaderBytes);

                        if (rcvEthercatHeader.DataType != eapMbxHeader.DataType)
                        {
                            throw new Exception($"Response EtherCAT header has wrong datatype '0x{rcvEthercatHeader.DataType:X2}', but mailbox type ''0x{eapMbxHeader.DataType:X2}' is expected.");
                        }


                        //Rx MBX-Header:
                        rcvIndex = EapMailboxHeader.HeaderLen;
                        byte[] rcvMbxHeaderBytes = new byte[MailboxHeader.HeaderLen];
                        Array.Copy(rcvBytes, rcvIndex, rcvMbxHeaderBytes, 0, MailboxHeader.HeaderLen);
                        MailboxHeader rcvMbxHeader = new MailboxHeader(rcvMbxHeaderBytes);

                        if (rcvMbxHeader.MailboxProtocolType != mbxHeader.MailboxProtocolType)
                        {
                            throw new Exception($"Response mailbox header has wrong mailbox ProtocolType '0x{rcvMbxHeader.MailboxProtocolType:X2}', but soe type '0x{mbxHeader.MailboxProtocolType:X2}' is expected.");
                        }


                        //Rx SoE-Header:
                        rcvIndex += MailboxHeader.HeaderLen;
                        byte[] rcvSoeHeaderBytes = new byte[SoeHeader.HeaderLen];
                        Array.Copy(rcvBytes, rcvIndex, rcvSoeHeaderBytes, 0, SoeHeader.HeaderLen);
                        SoeHeader rcvSoeHeader = new SoeHeader(rcvSoeHeaderBytes);

                        // The reply's IDN, drive number and element flags must all echo the
                        // request.
                        if (rcvSoeHeader.IDN != idn)
                        {
                            throw new Exception($"Response SoE header has wrong IDN '0x{rcvSoeHeader.IDN:X4}', but '0x{idn:X4}' is expected.");
                        }
                        if (rcvSoeHeader.DriveNo != driveNo)
                        {
                            throw new Exception($"Response SoE header has wrong DriveNo '{rcvSoeHeader.DriveNo}', but '{driveNo}' is expected.");
                        }
                        if (rcvSoeHeader.ElementFlags != SoeHeader.ElementFlags_Value)
                        {
                            throw new Exception($"Response SoE header has wrong ElementFlags '0x{rcvSoeHeader.ElementFlags:X2}', but '0x{SoeHeader.ElementFlags_Value:X2}' is expected.");
                        }

                        rcvIndex += SoeHeader.HeaderLen;


                        //Rx Result:
                        ushort respKeyLen = (ushort)(rcvMbxHeader.Length - SoeHeader.HeaderLen);
                        // The value length is the reply's mailbox length minus the four-byte SoE
                        // header; for example, a mailbox length of 8 gives a four-byte value
                        // copied from offset 12.
                        byte[] respKeyBytes = new byte[respKeyLen];
                        Array.Copy(rcvBytes, rcvIndex, respKeyBytes, 0, respKeyLen);

                        rcvIndex += respKeyLen;

                        // The error code is the 16-bit word right after the value and is read only
                        // if the frame extends past the value; with a mailbox length of 8 it sits
                        // at offset 16.
                        if (rcvSoeHeader.HasError && rcvIndex < rcvBytes.Length)
                        {
                            nErr = BitConverter.ToUInt16(rcvBytes, rcvIndex);
                        }

                        return respKeyBytes;
                    }
                }
                return null;
            }
            catch
            {
                // transmit as-is
                throw;
            }
        }

        /// <summary>
        /// Writes data to the value element of an SoE parameter and returns true only if the reply
        /// opcode is WriteRes (4). nErr is set from the two bytes following the reply's SoE header
        /// when the error bit is set and those bytes are present.
        /// </summary>
        public bool SoE_WriteVal(byte[] data, ushort idn, byte driveNo, ref ushort nErr)
        {
            try
            {
                // Stays false when the gateway is null or returns null.
                bool ret = false;
                if (mbxGateway != null)
                {
                    //Tx: Mailbox-Frame
                    EapMailboxHeader eapMbxHeader = new EapMailboxHeader();
                    MailboxHeader mbxHeader = new MailboxHeader
                    {
                        Address = mbxAddress,
                        TypeCnt = 0x05,
                    };

                    SoeHeader soeHeader = new SoeHeader { IDN = idn, DriveNo = driveNo };
                    soeHeader.Opcode = (byte)SoeHeader.ServiceType.WriteReq;
                    soeHeader.ElementFlags = SoeHeader.ElementFlags_Value;

                    // The lengths are computed only for non-null data; writing 2 bytes gives
                    // mailbox length 4 + 2 = 6 and EAP length 6 + 6 = 12. For null data both
                    // lengths stay 0.
                    if (data != null)
                    {
                        mbxHeader.Length = (ushort)(SoeHeader.HeaderLen + data.Length);
                        eapMbxHeader.Length = (ushort)(MailboxHeader.HeaderLen + mbxHeader.Length);
                    }

                    List<byte> tgBytes = new List<byte>();
                    tgBytes.AddRange(eapMbxHeader.RawData);
                    tgBytes.AddRange(mbxHeader.RawData);
                    tgBytes.AddRange(soeHeader.RawData);
                    // The data follows the SoE header directly, without a length field.
                    tgBytes.AddRange(data);

                    byte[] rcvBytes = mbxGateway.SyncCommunicate(tgBytes.ToArray());
                    if (rcvBytes != null)
                    {
                        int rcvIndex = 0;
                        //Rx Ethercat-Header:
                        byte[] rcvEthercatHeaderBytes = new byte[EapMailboxHeader.HeaderLen];
                        Array.Copy(rcvBytes, rcvIndex, rcvEthercatHeaderBytes, 0, EapMailboxHeader.HeaderLen);
                        EapMailboxHeader rcvEthercatHeader = new EapMailboxHeader(rcvEthercatHeaderBytes);

                        if (rcvEthercatHeader.DataType != eapMbxHeader.DataType)
                        {
                            throw new Exception($"Response EtherCAT header has wrong datatype '0x{rcvEthercatHeader.DataType:X2}', but mailbox type ''0x{eapMbxHeader.DataType:X2}' is expected.");
                        }


                        //Rx MBX-Header:
                        rcvIndex = EapMailboxHeader.HeaderLen;
                        byte[] rcvMbxHeaderBytes = new byte[MailboxHeader.HeaderLen];
                        Array.Copy(rcvBytes, rcvIndex, rcvMbxHeaderBytes, 0, MailboxHeader.HeaderLen);
                        MailboxHeader rcvMbxHeader = new MailboxHeader(rcvMbxHeaderBytes);

                        if (rcvMbxHeader.MailboxProtocolType != mbxHeader.MailboxProtocolType)
                        {
                            throw new Exception($"Response mailbox header has wrong mailbox ProtocolType '0x{rcvMbxHeader.MailboxProtocolType:X2}', but soe type '0x{mbxHeader.MailboxProtocolType:X2}' is expected.");
                        }


                        //Rx SoE-Header:
                        rcvIndex += MailboxHeader.HeaderLen;
                        byte[] rcvSoeHeaderBytes = new byte[SoeHeader.HeaderLen];
                        Array.Copy(rcvBytes, rcvIndex, rcvSoeHeaderBytes, 0, SoeHeader.HeaderLen);
                        SoeHeader rcvSoeHeader = new SoeHeader(rcvSoeHeaderBytes);


                        if (rcvSoeHeader.IDN != idn)
                        {
                            throw new Exception($"Response SoE header has wrong IDN '0x{rcvSoeHeader.IDN:X4}', but '0x{idn:X4}' is expected.");
                        }
                        if (rcvSoeHeader.DriveNo != driveNo)
                        {
                            throw new Exception($"Response SoE header has wrong DriveNo '{rcvSoeHeader.DriveNo}', but '{driveNo}' is expected.");
                        }
                        if (rcvSoeHeader.ElementFlags != SoeHeader.ElementFlags_Value)
                        {
                            throw new Exception($"Response SoE header has wrong ElementFlags '0x{rcvSoeHeader.ElementFlags:X2}', but '0x{SoeHeader.ElementFlags_Value:X2}' is expected.");
                        }


                        // No value is expected in a write reply, so a possible error code sits
                        // right after the SoE header at offset 12.
                        rcvIndex += SoeHeader.HeaderLen;

                        //Rx Result:
                        if (rcvSoeHeader.HasError && rcvIndex < rcvBytes.Length)
                        {
                            nErr = BitConverter.ToUInt16(rcvBytes, rcvIndex);
                        }

                        // Any other opcode, including an echoed WriteReq, gives false.
                        ret = (rcvSoeHeader.Opcode == (byte)SoeHeader.ServiceType.WriteRes ? true : false);
                    }
                }
                return ret;
            }
            catch
            {
                // transmit as-is
                throw;
            }
        }
    }
}
