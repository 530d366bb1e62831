using System;
using System.Text;
using System.IO;
using System.Collections.Generic;

using TwinCAT;
using System.Xml.Serialization;
using System.Windows.Forms;




using TwinCAT.Ads;

namespace TwinCAT.Measurement.FilterDesigner
{
    /// <summary>
    /// CoE register access for one terminal over ADS; every call opens and disposes its own client
    /// connection.
    /// </summary>
    public class CoEClass
    {
        public string AmsNetID { get; set; }
        public int TerminalAmsPort { get; set; }

        public uint CoeFieldF008 = 0xF008;
        public uint CoeField1011 = 0x1011;
        public long lIndexGroup = 0xF302;

        public CoEClass(string amsNetID, int terminalAmsPort)
        {
            this.AmsNetID = amsNetID;
            this.TerminalAmsPort = terminalAmsPort;
        }

        /// <summary>
        /// Used to write values in CoE registers of a terminal. Writes only single values. 
        /// </summary>
        /// <param name="coeField">CoE field of parameter. Index of the register.</param>
        /// <param name="coeIndex">CoE force index of parameter.</param>
        /// <param name="value">value to be written - decimal eg. 2 or 100 etc. </param>
        public void fWriteCoeReg(long coeField, long coeIndex, object value)
        {

            TcAdsClient tcAdsClient = new TcAdsClient();
            AdsStream stream = null;
            StreamWriter writer = null;

            try
            {
                // The value type picks the byte layout; any other type leaves stream null and the
                // Write below then throws.
                switch (value.GetType().Name)
                {
                    case "UInt16":
                        stream = new AdsStream(BitConverter.GetBytes((UInt16)value));
                        break;
                    case "UInt32":
                        stream = new AdsStream(BitConverter.GetBytes((UInt32)value));
                        break;
                    case "Int32":
                        stream = new AdsStream(BitConverter.GetBytes((Int32)value));
                        break;
                    case "Int16":
                        stream = new AdsStream(BitConverter.GetBytes((Int16)value));
                        break;
                    case "Byte":
                        stream = new AdsStream(new byte[] { (byte)value });
                        break;
                    case "Byte[]":
                        stream = new AdsStream((byte[])value);
                        break;
                    case "String":
                        // The buffer is sized by character count, so this assumes one byte for
                        // each character in the writer encoding.
                        stream = new AdsStream(((String)value).Length);
                        writer = new StreamWriter(stream);
                        writer.Write((String)value);
                        writer.Flush();
                        break;

                }

                tcAdsClient.Connect(AmsNetID, TerminalAmsPort);

                long lSubIndex = 0;

                // The CoE index goes in the high 16 bits and the subindex in the low bits of the
                // ADS offset; 0x8000 and 0x16 give 0x80000016.
                lSubIndex = coeField << 16 | coeIndex;


                tcAdsClient.Write(0xF302, lSubIndex, stream, 0, (int)stream.Length);

            }
            finally
            {

                if (tcAdsClient != null)
                {

                    tcAdsClient.Dispose();

                }

                if (stream != null)
                {
                    stream.Close();
                    stream.Dispose();
                }

                if (writer != null)
                {
                    writer.Close();
                    writer.Dispose();
                }
            }

        }

        /// <summary>
        /// Used to write uint registers as group in CoE registers of a terminal. Nedeed for FIR coefficents. 
        /// </summary>
        /// <param name="coeField">CoE field of parameter. Index of the register.</param>
        /// <param name="coeIndex">CoE force index of parameter.</param>
        /// <param name="arr">array of uints - e.g. decimal int [] value = {3,6,7,4,5}</param>
        public void fWriteCoeRegGroup(long coeField, long coeIndex, int[] arr)
        {
            TcAdsClient tcAdsClient = new TcAdsClient();
            AdsStream stream = null;
            StreamWriter writer = null;

            try
            {
                // Four bytes for each int; BlockCopy keeps the machine byte order of the
                // coefficients.
                byte[] tmp = new byte[arr.Length * 4];
               
                Buffer.BlockCopy(arr, 0, tmp, 0, tmp.Length);

                stream = new AdsStream(tmp);

                tcAdsClient.Connect(AmsNetID, TerminalAmsPort);

                long lSubIndex = 0;

                // Bit 0x100 in the offset requests complete access, writing the subindices as one
                // block.
                lSubIndex = coeField << 16 | coeIndex | 0x100;

                tcAdsClient.Write(0xF302, lSubIndex, stream, 0, (int)stream.Length);



            }
            finally
            {

                if (tcAdsClient != null)
                {

                    tcAdsClient.Dispose();

                }

                if (stream != null)
                {
                    stream.Close();
                    stream.Dispose();
                }

                if (writer != null)
                {
                    writer.Close();
                    writer.Dispose();
                }
            }

        }

        /// <summary>
        /// Used to Read the register with try at specific CoE register of a terminal
        /// </summary>
        /// <param name="coeField">CoE field of parameter. Index of the register.</param>
        /// <param name="coeIndex">CoE force index of parameter.</param>
        /// <param name="readlength">How many numbers are read behind the post.</param>
        /// <returns>Return only the string or raw data of the post</returns>
        public byte[] fTryReadCoeReg(long coeField, long coeIndex, int readlength)
        {

            TcAdsClient tcAdsClient = new TcAdsClient();
            AdsStream stream = null;

            try
            {
                stream = new AdsStream(readlength);

                tcAdsClient.Connect(AmsNetID, TerminalAmsPort);

                long lSubIndex = 0;
                int errCode = 0;
                byte[] errRead = new byte[0];

                lSubIndex = coeField << 16 | coeIndex;

                // A missing object is reported as an empty array rather than by exception; other
                // error codes fall through and return the buffer.
                if (tcAdsClient.TryRead((uint)lIndexGroup, (uint)lSubIndex, stream, out errCode) == AdsErrorCode.DeviceInvalidOffset)
                {
                    return errRead;
                }

                // GetBuffer returns the whole underlying buffer, which can be longer than the
                // bytes actually read.
                return ((MemoryStream)stream).GetBuffer();

            }
            catch (Exception ex)
            {
                // Any failure gives an empty array, so callers that index into the result throw
                // there.
                Console.WriteLine("fReadCoeReg ERROR " + ex.Message);
                return new byte[0];
            }
            finally
            {

                if (tcAdsClient != null)
                {

                    tcAdsClient.Dispose();

                }

                if (stream != null)
                {
                    stream.Close();
                    stream.Dispose();
                }

            }

        }

        /// <summary>
        /// Used to Read the register with specific CoE register of a terminal
        /// </summary>
        /// <param name="coeField">CoE field of parameter. Index of the register.</param>
        /// <param name="coeIndex">CoE force index of parameter.</param>
        /// <param name="readlength">How many numbers are read behind the post.</param>
        /// <returns>Return only the string or raw data of the post</returns>
        public byte[] fReadCoeReg(long coeField, long coeIndex, int readlength)
        {

            TcAdsClient tcAdsClient = new TcAdsClient();
            AdsStream stream = null;

            try
            {
                stream = new AdsStream(readlength);

                tcAdsClient.Connect(AmsNetID, TerminalAmsPort);

                long lSubIndex = 0;

                lSubIndex = coeField << 16 | coeIndex;


                tcAdsClient.Read(lIndexGroup, lSubIndex, stream);

                return ((MemoryStream)stream).GetBuffer();

            }
            catch (Exception ex)
            {
                Console.WriteLine("fReadCoeReg ERROR " + ex.Message);
                return new byte[0];
            }
            finally
            {

                if (tcAdsClient != null)
                {

                    tcAdsClient.Dispose();

                }

                if (stream != null)
                {
                    stream.Close();
                    stream.Dispose();
                }

            }

        }


        /// <summary>
        /// Used to Read a uint array with specific CoE register of a terminal, 
        /// uint arrays are given by IO I/O etherCatMaster devices
        /// </summary>
        /// <param name="coeField">CoE field of parameter. Index of the register.</param>
        /// <param name="coeIndex">CoE force index of parameter.</param>
        /// <param name="readlength">How many numbers are read behind the post.</param>
        /// <returns>Return only the string or raw data of the post</returns>
        public byte[] fReadCoeRegGroup(long coeField, long coeIndex, int readlength)
        {

            TcAdsClient tcAdsClient = new TcAdsClient();
            AdsStream stream = null;

            try
            {
                stream = new AdsStream(readlength);

                tcAdsClient.Connect(AmsNetID, TerminalAmsPort);

                long lSubIndex = 0;

                lSubIndex = coeField << 16 | coeIndex | 0x100;


                tcAdsClient.Read(lIndexGroup, lSubIndex, stream);

                return ((MemoryStream)stream).GetBuffer();

            }
            catch (Exception ex)
            {
                Console.WriteLine("fReadCoeReg ERROR " + ex.Message);
                return new byte[0];
            }
            finally
            {

                if (tcAdsClient != null)
                {

                    tcAdsClient.Dispose();

                }

                if (stream != null)
                {
                    stream.Close();
                    stream.Dispose();
                }

            }

        }

        public byte[] fReadCoeRegGeneral(long IndexGroup,long offSet, int readlength)
        {

            TcAdsClient tcAdsClient = new TcAdsClient();
            AdsStream stream = null;

            try
            {
                stream = new AdsStream(readlength);

                tcAdsClient.Connect(AmsNetID, TerminalAmsPort);


                tcAdsClient.Read(IndexGroup, offSet, stream);

                return ((MemoryStream)stream).GetBuffer();

            }
            catch (Exception ex)
            {
                Console.WriteLine("fReadCoeReg ERROR " + ex.Message);
                return new byte[0];
            }
            finally
            {

                if (tcAdsClient != null)
                {

                    tcAdsClient.Dispose();

                }

                if (stream != null)
                {
                    stream.Close();
                    stream.Dispose();
                }

            }

        }


        public byte[] fReadWriteGeneral(long IndexGroup, long offSet, int readlength)
        {

            TcAdsClient tcAdsClient = new TcAdsClient();
            // These bytes are sent as the write part of the ReadWrite request.
            byte[] readData = BitConverter.GetBytes(0x03000100);
            AdsStream stream = null;

            AdsStream readstream = new AdsStream(readData);

            try
            {
                stream = new AdsStream(readlength);

                tcAdsClient.Connect(AmsNetID, TerminalAmsPort);


                tcAdsClient.ReadWrite(IndexGroup, offSet, stream,readstream);

                return ((MemoryStream)stream).GetBuffer();

            }
            catch (Exception ex)
            {
                Console.WriteLine("fReadCoeReg ERROR " + ex.Message);
                return new byte[0];
            }
            finally
            {

                if (tcAdsClient != null)
                {

                    tcAdsClient.Dispose();

                }

                if (stream != null)
                {
                    stream.Close();
                    stream.Dispose();
                }

            }

        }



        public UInt32 getNbrEtherCatMaster(long IndexGroup, long offSet, int readlength)
        {
            // Throws if the read failed, because an empty array has no four bytes to convert.
            return BitConverter.ToUInt32(fReadWriteGeneral( IndexGroup,  offSet,  readlength),0);
        }

        public List<UInt32> EtherCatMasterObjectIds(long IndexGroup, long offSet, int readlength)
        {
            List<UInt32> returnVal = new List<uint>();

            byte[] resultVal = fReadWriteGeneral(IndexGroup, offSet, readlength);
            // Each master object id is a 4-byte value; trailing bytes that do not fill a full id
            // are ignored.
            int nbrEtherCatMasters = resultVal.Length / 4;


            for (int i = 0; i < nbrEtherCatMasters; i++)
            {

                UInt32 value = BitConverter.ToUInt32(resultVal, i*4);
                returnVal.Add(value);



            }
            return returnVal;

        }


        /// <summary>
        /// Used to set the Codeword to save the written register values in CoE Register of a terminal permamtently in EEPROM. 
        /// </summary>
        public void SetCodeWord(bool set)
        {
            if (set)
            {
                // Writing this code word into F008 makes the following CoE writes be stored in
                // EEPROM; zero clears it.
                fWriteCoeReg(CoeFieldF008, 0x0, 305419896);
            }
            else
            {
                fWriteCoeReg(CoeFieldF008, 0x0, 0);
            }
        }

        /// <summary>
        /// Read the current status of Register F008h of a terminal. 
        /// </summary>
        public UInt32 GetCurrentF008()
        {
            return BitConverter.ToUInt32(fReadCoeReg(this.CoeFieldF008, 0x0, 4), 0);
        }

        public void SetF008ToValue(UInt32 value) 
        {
            fWriteCoeReg(this.CoeFieldF008, 0x0, value);
        }


        /// <summary>
        /// Used to set the default CoE settings to default. 
        /// </summary>
        public void SetDefaultCoESettings()
        {
            MessageBox.Show("Set default CoE settings");
            // This value, read as bytes, is the command that restores the terminal's CoE defaults.
            fWriteCoeReg(CoeField1011, 0x1, 0x64616f6c);
        }

        /// <summary>
        /// Used to make settings if IIR filter 1 is enabled. 
        /// </summary>
        public void SetIIRFilter1(uint COEIndex)
        {

            try
            {
                // 0x21 enables filter 1 at subindex 0x16; writeCoefFromFilterbench uses the same
                // value.
                Int16 value = Convert.ToInt16("0X21", 16);
                fWriteCoeReg(COEIndex, 0x16, value);

            }
            catch (Exception ex)
            {
                MessageBox.Show("write CoEReg ERROR " + ex.Message);

            }

        }

        public void SetIIRFilter2(uint COEIndex)
        {

            try
            {

                // 0x11 enables filter 2 at subindex 0x19.
                Int16 value = Convert.ToInt16("0X11", 16);
                fWriteCoeReg(COEIndex, 0x19, value);

            }
            catch (Exception ex)
            {
                MessageBox.Show("write CoEReg ERROR " + ex.Message);

            }

        }

        public void SetFilterToValue(long Idx, long SubIdx, ushort value)
        {
            fWriteCoeReg(Idx, SubIdx, value);
        }

        //write simple Registers to translate the None in correct Filter Register, no need to select this manually anymore
        public void SetNoneFilter1(long CoEIndex)
        {

            try
            {
                Int16 value = Convert.ToInt16("0X0", 16);
                fWriteCoeReg(CoEIndex, 0x16, value);

            }
            catch (Exception ex)
            {
                MessageBox.Show("write CoEReg ERROR " + ex.Message);

            }

        }




        //write simple Registers to translate the None in correct Filter Register, no need to select this manually anymore
        public void SetNoneFilter2(long CoEIndex)
        {

            try
            {
                Int16 value = Convert.ToInt16("0X0", 16);
                fWriteCoeReg(CoEIndex, 0x19, value);

            }
            catch (Exception ex)
            {
                MessageBox.Show("write CoEReg ERROR " + ex.Message);

            }

        }


        /// <summary>
        /// Write all filter coefficents. It saves also the settings used to enable filter, the selected design and displayes a description.
        /// It saves also the settings used to enable filter, the selected design and displayes a description.
        /// </summary>
        public bool writeCoefFromFilterbench(Filterbench bench, int[] coeff, string descriptionText, bool saveEEPROM)
        {
            //Store the current codeword
            uint PreviousCode = GetCurrentF008(); 

            // in case we want to save codeword we want to first reset it to prevent it !? Could potentially rewrite settings from non changed terminals
            if (saveEEPROM)
            {
                // With saving on, the code word is cleared before the writes.
                if (PreviousCode != 0)
                {
                    this.SetCodeWord(false);
                }
            } // in case we dont want to save previous settings need to be backed-up!
            else {
                // With saving off, the code word is set before the writes.
                if (PreviousCode != 305419896) 
                {
                SetF008ToValue(305419896);                    
                }
            }
            
            
            // The enable value depends on the filter number; benches with other numbers keep their
            // current setting.
            if (bench.FilterNo == 1)
            {
                SetFilterToValue(bench.IdxCoeSettingAdr, bench.SubIdxCoeSettingAdr, 0x21);
            }
            else if (bench.FilterNo == 2)
            {
                SetFilterToValue(bench.IdxCoeSettingAdr, bench.SubIdxCoeSettingAdr, 0x11);  
            }          

            fWriteCoeRegGroup(bench.IdxCoeCoeffAdr, bench.SubIdxCoeCoeffAdr, coeff);

            // A description longer than the bench's description size is replaced by a fixed text.
            if (descriptionText.Length <= bench.CoeDiscriptionSize)
            {
                fWriteCoeReg(bench.IdxCoeDiscriptionAdr, bench.SubIdxCoeDiscriptionAdr, descriptionText);
            }
            else
            {
                fWriteCoeReg(bench.IdxCoeDiscriptionAdr, bench.SubIdxCoeDiscriptionAdr, "no discription due to many characters");
            }

            // The code word read at the start is written back, so the terminal ends in its
            // previous state.
            if (GetCurrentF008() != PreviousCode)
            {
                SetF008ToValue(PreviousCode); 
            }            
            

            return true;
        }

        /// <summary>
        /// Write all filter coefficents to zero and disables the filter.
        /// </summary>
        public bool removeFilterFromFilterbench(Filterbench bench, bool saveEEPROM)
        {
            //Store the current codeword
                        uint PreviousCode = GetCurrentF008(); 

            // in case we want to save codeword we want to first reset it to prevent it !? Could potentially rewrite settings from non changed terminals
            if (saveEEPROM)
            {
                if (PreviousCode != 0)
                {
                    this.SetCodeWord(false);
                }
            } // in case we dont want to save previous settings need to be backed-up!
            else {
                if (PreviousCode != 305419896) 
                {
                SetF008ToValue(305419896);                    
                }
            }
            
            
            // A zero array of the bench's maximum FIR length overwrites every coefficient slot.
            int[] coeff =  new int[bench.FIRmaxCoeff];
            

            fWriteCoeRegGroup(bench.IdxCoeCoeffAdr, bench.SubIdxCoeCoeffAdr, coeff);
            // The filter is disabled only after its coefficients are cleared.
            SetFilterToValue(bench.IdxCoeSettingAdr, bench.SubIdxCoeSettingAdr, 0x0);
            

            if (GetCurrentF008() != PreviousCode)
            {
                SetF008ToValue(PreviousCode); 
            }            
            

            return true;
        }


        /// <summary>
        /// Reads general Header settings of the remote terminal.
        /// </summary>
        public FilterInfoHeader getFilterInfoHeader()
        {
            // Read Coe General Header of Filter Terminal 
            FilterInfoHeader header = new FilterInfoHeader();
            TcAdsClient tcAdsClient = new TcAdsClient();

            tcAdsClient.Connect(AmsNetID, TerminalAmsPort);

            StateInfo stateinfo;
            AdsErrorCode code = tcAdsClient.TryReadState(out stateinfo);

            // State error 11 is accepted like no error so that the header can still be read in
            // that case.
            if (code == (AdsErrorCode)11 || code == AdsErrorCode.NoError)
            {
                // Object F952 is probed first; terminals without it return a header with Version
                // 0, which callers skip.
                if ((fTryReadCoeReg(0xF952, 0x0, 0x8)).Length != 0)
                {
                    byte[] headerData = fReadCoeReg(0xF952, 0x1, 0x8);

                    header.Version = headerData[0];
                    header.DevType = headerData[1];
                    header.FilterNumbers = headerData[2];
                    header.ChannelNumbers = headerData[3];
                    header.CharacteristicFlags = headerData[4];               // Bit 0: Characterization available
                                                                              // Bit 1: Filter library available
                                                                              // Bit 2: Coefficients available
                                                                              // Bit 3: Interpolation available
                }

            }
            return header;
        }

        /// <summary>
        /// Reads general Settings of the the specified filter bench.
        /// </summary>
        public List<Filterbench> getFilterBenchInfos(FilterInfoHeader header)
        {
            List<Filterbench> Terminalfilterbanks = new List<Filterbench>();

            // One bench descriptor for each filter and channel, at subindices starting from 2.
            for (int i = 0; i < header.FilterNumbers * header.ChannelNumbers; i++)
            {
                byte[] curFilterbankData = fReadCoeReg(0xF952, 2 + i, 30);

                Filterbench curFilterBank = new Filterbench();

                curFilterBank.ChannelNo = curFilterbankData[0];
                curFilterBank.FilterNo = curFilterbankData[1];


                // The ^ characters split the path into tree levels in CreatePath.
                string FilterNo = string.Format(@"^Filter{0}", curFilterBank.FilterNo);
                string ChannelNo = string.Format(@"^Channel{0}", curFilterBank.ChannelNo);

                string tmpPath = header.TerminalPath + FilterNo + ChannelNo;
                curFilterBank.BenchPath = tmpPath;

                curFilterBank.AmsNetId = header.AmsNetId;
                curFilterBank.AmsPort = header.AmsPort;

                curFilterBank.AccessFlag = curFilterbankData[2];
                // Descriptor layout: 16-bit fields are little-endian at fixed offsets, and the
                // sampling rate is a float at byte 19.
                curFilterBank.IIRmaxCoeff = BitConverter.ToUInt16(curFilterbankData, 3);
                curFilterBank.FIRmaxCoeff = BitConverter.ToUInt16(curFilterbankData, 5);
                curFilterBank.CoeSettingSize = curFilterbankData[7];
                curFilterBank.SubIdxCoeSettingAdr = curFilterbankData[8];
                curFilterBank.IdxCoeSettingAdr = BitConverter.ToUInt16(curFilterbankData, 9);
                curFilterBank.CoeCoeffSize = curFilterbankData[11];
                curFilterBank.SubIdxCoeCoeffAdr = curFilterbankData[12];
                curFilterBank.IdxCoeCoeffAdr = BitConverter.ToUInt16(curFilterbankData, 13);
                curFilterBank.CoeDiscriptionSize = curFilterbankData[15];
                curFilterBank.SubIdxCoeDiscriptionAdr = curFilterbankData[16];
                curFilterBank.IdxCoeDiscriptionAdr = BitConverter.ToUInt16(curFilterbankData, 17);
                curFilterBank.SamplingRate = BitConverter.ToSingle(curFilterbankData, 19);
                curFilterBank.CharacteristicFlags = header.CharacteristicFlags;

                Terminalfilterbanks.Add(curFilterBank);
            }

            return Terminalfilterbanks;
        }

    }
}
