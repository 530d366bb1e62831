/*
 * Converts between the raw byte image of an electronic nameplate and the NAMEPLATE model, and from
 * that model to a DSMotorType motor record. GetNamePlate walks the item stream after a fixed-size
 * header and splits each item into a name, one or more 4-byte definitions and their data bytes. It
 * then checks two CRCs and the recorded file size. GetBytes builds the reverse image: it pads the
 * items to a multiple of 8 bytes and writes both CRCs and the size into the header before
 * serialising it. GetDSMotorFromNameplate maps item names to DataNameType, fills in default units,
 * and turns values into strings or double arrays through GetValueString and GetDoubleValueArr,
 * while quickCRC16 is the checksum shared by both directions.
 */
using CalreTra.TcBaseData;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveBase.Models;
using Privalix.TcDriveCommon;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// Helper class to convert from/to binary data to/from <see cref="NAMEPLATE"/>.
    /// </summary>
    internal class ElectronicDataSheet
    {

        /// <summary>
        /// Gets a <see cref="NAMEPLATE"/> structure from bytearray and the used encoding
        /// </summary>
        /// <param name="byteArr">industrial data-memory that stores the ESI data</param>
        /// <param name="encoding">The used encoding by byteArr and to convert to string</param>
        /// <returns></returns>
        /// <exception cref="Exception">Any exception</exception>
        public static NAMEPLATE GetNamePlate(Byte[] byteArr, Encoding encoding )
        {
            // The header occupies the first nNamePlateHeaderLen bytes and items start right after
            // it, so every CRC range and size check below is measured from that offset.
            NAMEPLATE_HEADER header = new NAMEPLATE_HEADER(byteArr, encoding);
            List<NAMEPLATE_ITEM> items = new List<NAMEPLATE_ITEM>();
            int startPos = NAMEPLATE_HEADER.nNamePlateHeaderLen;

            // A buffer with nothing after the header is rejected up front. A buffer that ends
            // inside an item instead leaves the loop at the size check or fails with an
            // out-of-range index.
            if (startPos == byteArr.Length)
            {
                // error
                throw new Exception("No data is found.");
            }

            // Each pass parses one item at startPos: a 2-byte size, a 1-byte name length, the name
            // bytes, a 4-byte definition (data type, SI numerator, SI denominator, prefix), and
            // then either scalar data or a table. The loop ends when fewer than two bytes remain,
            // when a size of 0 is read (as in the zero padding GetBytes appends), or when startPos
            // passes the buffer end.
            do
            {// Start

                NAMEPLATE_ITEM item = new NAMEPLATE_ITEM(encoding);
                // nInOut is a read cursor that is pre-incremented before every byte read, so after
                // each step it points at the last byte consumed rather than the next one.
                int nInOut = startPos;

                //get item size
                if (nInOut == byteArr.Length || nInOut + 1 >= byteArr.Length) break;
                // BitConverter reads the size in the machine's byte order. The size counts the
                // whole item including these two bytes, because startPos advances by it once the
                // item is parsed.
                UInt16 nSize = BitConverter.ToUInt16(byteArr, nInOut);
                if (nSize == 0) break;
                item.size = nSize;

                //get name size
                nInOut += 2;
                item.nameSize = byteArr[nInOut];
                item.nameByteArr = new byte[item.nameSize];
                for (int i = 0; i < item.nameSize; i++)
                {
                    item.nameByteArr[i] = byteArr[++nInOut];
                }

                String name0 = Extra.ConvertByteArrayToString(item.nameByteArr, encoding);

                NAMEPLATE_ITEM_DEF itemDef = new NAMEPLATE_ITEM_DEF();
                // The first definition follows the name directly, and its dataType decides whether
                // the item is a scalar or a table.
                itemDef.dataType = byteArr[++nInOut];
                itemDef.unitSiNumerator = byteArr[++nInOut];
                itemDef.unitSiDenominator = byteArr[++nInOut];
                itemDef.unitPrefix = byteArr[++nInOut];

                item.itemDEFs.Add(itemDef);


                // Type codes 0 to 35 mark a single value. Its byte count is not stored but derived
                // from the item size minus the 2-byte size, the 1-byte name length, the 4-byte
                // definition and the name; for example, size 20 and nameSize 5 give 20 - 5 - 7 = 8
                // data bytes. A size smaller than nameSize + 7 gives a negative length, and the
                // array allocation throws.
                if (itemDef.dataType <= 35)
                {
                    //string
                    int stringLength = item.size - item.nameSize - (2 + 1 + 4);
                    NAMEPLATE_DATA data = new NAMEPLATE_DATA();
                    data.dataByteArr = new byte[stringLength];
                    for (int i = 0; i < stringLength; i++)
                    {
                        data.dataByteArr[i] = byteArr[++nInOut];
                    }

                    item.itemDATAs.Add(data);

                }
                else
                {
                    //table - header def
                    NAMEPLATE_ITEM_DEF itemDefx = new NAMEPLATE_ITEM_DEF();
                    itemDefx.dataType = byteArr[++nInOut];
                    itemDefx.unitSiNumerator = byteArr[++nInOut];
                    itemDefx.unitSiDenominator = byteArr[++nInOut];
                    itemDefx.unitPrefix = byteArr[++nInOut];
                    item.itemDEFs.Add(itemDefx);

                    // table - number of rows
                    item.dataRowNr = byteArr[++nInOut];
                    // Two rows are the minimum because the two definitions already read each
                    // describe one row.
                    if (item.dataRowNr < 2)
                    {
                        throw new Exception(string.Format("Invalid row number: Tabel row number (item starting at {0}) should not be less than 2.\r\n", startPos));
                    }
                    // table - numbers of column
                    item.dataColNr = byteArr[++nInOut];


                    // table - def
                    if (item.dataRowNr > 2)
                    {

                        // Example: dataRowNr 4 reads two more definitions here, giving four
                        // entries in itemDEFs.
                        for (int i = 2; i < item.dataRowNr; i++)
                        {
                            NAMEPLATE_ITEM_DEF itemDef1 = new NAMEPLATE_ITEM_DEF();
                            itemDef1.dataType = byteArr[++nInOut];
                            itemDef1.unitSiNumerator = byteArr[++nInOut];
                            itemDef1.unitSiDenominator = byteArr[++nInOut];
                            itemDef1.unitPrefix = byteArr[++nInOut];
                            item.itemDEFs.Add(itemDef1);
                        }
                    }

                    // table - data
                    for (int i = 0; i < item.itemDEFs.Count; i++)
                    {
                        // Each definition is one row of the table, and rows are stored back to
                        // back in definition order, starting with the definition read before the
                        // table header. GetDataByteSize(1) gives the width of one element, so a
                        // row takes width times columns bytes; a 4-byte type with 10 columns reads
                        // 40 bytes.
                        int dataCount = item.itemDEFs[i].GetDataByteSize(1);
                        if (dataCount > 0)
                        {
                            int byteWidth = dataCount * item.dataColNr;
                            NAMEPLATE_DATA dataOut = new NAMEPLATE_DATA();
                            dataOut.dataByteArr = new byte[byteWidth];

                            for (int j = 0; j < byteWidth; j++)
                            {
                                dataOut.dataByteArr[j] = byteArr[++nInOut];
                            }
                            // Rows are appended in definition order, so itemDATAs[i] belongs to
                            // itemDEFs[i], which GetDSMotorFromNameplate relies on when it pairs
                            // them by index.
                            item.itemDATAs.Add(dataOut);
                        }
                        else
                        {
                            // error
                            throw new Exception("data has no size or string.");
                        }
                    }


                }
                items.Add(item);

                // The next item starts item.size bytes after this one, whatever the number of
                // bytes the table parsing consumed. The stored size therefore has to match the
                // item's content for the following items to be found.
                startPos += item.size;
            }
            while (startPos <= byteArr.Length);


            //合计QuickCRC16校验
            UInt16 crc16 = quickCRC16(byteArr, NAMEPLATE_HEADER.nNamePlateHeaderLen, header.nQuickCRCLenInByte);
            if (header.nQuickCRC16CCITT != crc16)
            {
                throw new Exception(string.Format("Recorded QuickCRC16-CCITT length ({0}) is not the same as actual value ({1}).",header.nQuickCRC16CCITT,crc16));
            }

            // startPos now sits where the loop stopped, so this value is the sum of the parsed
            // item sizes. GetBytes pads that sum to a multiple of 8 before storing nFileSize, so
            // the stored size may exceed it by at most 7; items totalling 45 bytes are stored as
            // 48.
            UInt16 readFilelen = (UInt16)(startPos - NAMEPLATE_HEADER.nNamePlateHeaderLen);
            if ((readFilelen > header.nFileSize)
                || (header.nFileSize - readFilelen) > 7
                )
            {
                throw new Exception(string.Format("Recorded File length in the header ({0}) does not match the actual value ({1}).", header.nFileSize, readFilelen));
            }
            // The total CRC runs over nFileSize bytes, so it also includes the zero padding after
            // the last item.
            UInt16 readFileCRC16 = quickCRC16(byteArr, NAMEPLATE_HEADER.nNamePlateHeaderLen, header.nFileSize);
            if (header.nTotalCRC16CCITT != readFileCRC16)
            {
                throw new Exception(string.Format("Recorded CRC16-CCITT ({0}) is not the same as actual value ({1}).",header.nTotalCRC16CCITT,readFileCRC16));
            }
            NAMEPLATE ret = new NAMEPLATE();
            ret.Header = header;
            ret.Items = items;

            return ret;
        }

        /// <summary>
        /// Get DSMotorType structure to store this data if provided nameplate is correct
        /// </summary>
        /// <param name="nameplate">Complete <see cref="NAMEPLATE"/></param>
        /// <param name="encoding">The enconding used to convert the string values in case of DataType = 0x09 (string)</param>
        /// <returns></returns>
        public static DSMotorType GetDSMotorFromNameplate(NAMEPLATE nameplate, Encoding encoding )
        {
            
            // A null nameplate, a null item list, or a list in which no name maps to DataNameType
            // gives null instead of a motor.
            List<NAMEPLATE_ITEM> items = nameplate?.Items;
            if (items != null)
            {
                List<DSParameterType> ds_parameters = new List<DSParameterType>();

                foreach (NAMEPLATE_ITEM item in items)
                {// Start
                    //get name item
                    String itemName = Extra.ConvertByteArrayToString(item.nameByteArr, encoding);

                    // Items whose names map to no DataNameType are skipped without error.
                    if (TryGetDataNameType(itemName, out DataNameType checkName))
                    {

                        DSParameterType ds_parameter = new DSParameterType();
                        ds_parameter.Name = checkName;

                        // One definition means a scalar value, and two or more mean a table as
                        // built by GetNamePlate. An item with no definitions is still added, with
                        // neither Data nor DataTable set.
                        if (item.itemDEFs.Count == 1)
                        {
                            //Data-Type
                            NAMEPLATE_ITEM_DEF itemDef = item.itemDEFs[0];
                            NAMEPLATE_DATA data = item.itemDATAs[0];

                            // A unit field read as none falls back to the parameter's default unit
                            // when that default is not none. The Specified flag is set only for a
                            // non-zero unit, so a unit that is still none stays unspecified.
                            UnitFraction defaultUnit = SynchronAcMotorModel.GetDefaultParameterUnit(checkName);
                            ParameterTypeData w_ds_parameter_data = new ParameterTypeData();
                            //write unit 
                            w_ds_parameter_data.unitSiNumerator = (DataSheetDataUnitType)itemDef.unitSiNumerator;
                            if(w_ds_parameter_data!= null && w_ds_parameter_data.unitSiNumerator == DataSheetDataUnitType.none && defaultUnit.Numerator != DataSheetDataUnitType.none)
                            {
                                w_ds_parameter_data.unitSiNumerator = defaultUnit.Numerator;
                            }
                            w_ds_parameter_data.unitSiNumeratorSpecified = (uint)w_ds_parameter_data.unitSiNumerator != 0;



                            w_ds_parameter_data.unitSiDenominator = (DataSheetDataUnitType)itemDef.unitSiDenominator;
                            if (w_ds_parameter_data.unitSiDenominator == DataSheetDataUnitType.none && defaultUnit.Denominator != DataSheetDataUnitType.none)
                            {
                                w_ds_parameter_data.unitSiDenominator = defaultUnit.Denominator;
                            }
                            w_ds_parameter_data.unitSiDenominatorSpecified = (uint)w_ds_parameter_data.unitSiDenominator != 0;



                            // Code 0x09 is the string type; every other scalar code goes through
                            // GetValueString, which formats numbers in the invariant culture
                            // because no culture is passed.
                            if (itemDef.dataType == 0x09) //string
                            {
                                w_ds_parameter_data.type = DataTypeType.visibleString;
                                w_ds_parameter_data.Value = Extra.ConvertByteArrayToString( data.dataByteArr, encoding);
                            }
                            else
                            {
                                w_ds_parameter_data.type = DataTypeType.TwinCAT_Drive_7000;

                                string value = GetValueString(itemDef, data.dataByteArr, encoding: encoding);
                                // GetValueString has already scaled this value by 10^64, because
                                // prefix 64 is below 0xEE and so counts as a positive exponent.
                                // The CommonConverter option built here converts that string again
                                // before it is stored.
                                if (checkName == DataNameType.MotorbrakeBit && ((ushort)itemDef.unitPrefix == 64)) //normally this parameter doesn't exist in electronic nameplate
                                {
                                    var options = new[] {
                                  CommonConverter.CreateUnitConverterOption("TwinCAT_Drive_7000_Value", 1.0, 0, -1, 0)
                                };
                                    value = CommonConverter.CreateNewUnitValue(value, options);
                                }

                                w_ds_parameter_data.Value = value;
                            }


                            ds_parameter.Data = w_ds_parameter_data;

                        }
                        else if (item.itemDEFs.Count >= 2)
                        {
                            // The table gets one entry per definition. Row 0 takes the default X
                            // unit and every later row the default Y unit.
                            ds_parameter.DataTable = new ParameterTypeDataTable[item.itemDEFs.Count];
                            UnitFractionPair defaultUnits = SynchronAcMotorModel.GetDefaultParameterTableUnits(checkName);
                            for (int i = 0; i < item.itemDEFs.Count; i++)
                            {
                                UnitFraction defaultUnit = i == 0 ? defaultUnits?.X_Unit : defaultUnits?.Y_Unit;
                                NAMEPLATE_ITEM_DEF itemDef = item.itemDEFs[i];
                                NAMEPLATE_DATA data = item.itemDATAs[i];

                                ParameterTypeDataTable parameterDataTable = new ParameterTypeDataTable();

                                #region write Unit
                               
                                parameterDataTable.unitSiNumerator = (DataSheetDataUnitType)itemDef.unitSiNumerator;
                                if (parameterDataTable.unitSiNumerator == DataSheetDataUnitType.none && defaultUnit.Numerator != DataSheetDataUnitType.none)
                                {
                                    parameterDataTable.unitSiNumerator = defaultUnit.Numerator;
                                }
                                parameterDataTable.unitSiNumeratorSpecified = (uint)parameterDataTable.unitSiNumerator != 0;



                                parameterDataTable.unitSiDenominator = (DataSheetDataUnitType)itemDef.unitSiDenominator;
                                if (parameterDataTable.unitSiDenominator == DataSheetDataUnitType.none && defaultUnit.Denominator != DataSheetDataUnitType.none)
                                {
                                    parameterDataTable.unitSiDenominator = defaultUnit.Denominator;
                                }
                                parameterDataTable.unitSiDenominatorSpecified = (uint)parameterDataTable.unitSiDenominator != 0;

                                #endregion

                                // string type currently not supported
                                if (itemDef.dataType != 0x09)
                                {
                                    parameterDataTable.type = DataTypeType.real641;
                                    parameterDataTable.item = GetDoubleValueArr(itemDef, data.dataByteArr);
                                }

                                ds_parameter.DataTable[i] = parameterDataTable;
                            }
                        }


                        ds_parameters.Add(ds_parameter);
                    }
                }// End

                // A motor is built only when at least one parameter was recognised, and it is
                // always flagged as AC.
                if (ds_parameters.Count > 0)
                {
                    DSMotorType result = new DSMotorType();
                    result.Parameter = ds_parameters.ToArray();
                    result.IsAc = true;

                    result.ConstructType = (ConstrTypeType)MotorPool.GetIntFromParameterlist(ds_parameters.ToArray(), DataNameType.ConstrType);

                   

                    // The following lookups take the first parameter with each name and read its
                    // Data.Value, which only the scalar branch above sets.
                    DSParameterType ds_parameter_dataver = ds_parameters.FirstOrDefault(p => p.Name == DataNameType.Version);
                    if (ds_parameter_dataver != null)
                    {
                        result.DataVersion = ds_parameter_dataver.Data.Value;
                    }

                    DSParameterType ds_parameter_ordercode = ds_parameters.FirstOrDefault(p => p.Name == DataNameType.OrderCode);
                    if (ds_parameter_ordercode != null)
                    {
                        result.OrderCode = ds_parameter_ordercode.Data.Value;
                    }


                    // OrderCode must be assigned before this step, since the brake type is derived
                    // from it; order code ABC with a brake bit of 1 gives ABC-brake. int.Parse
                    // throws for a value that is not a plain integer in the invariant culture,
                    // such as a decimal or exponent string.
                    DSParameterType ds_parameter_brake_bit = ds_parameters.FirstOrDefault(p => p.Name == DataNameType.MotorbrakeBit);
                    if (ds_parameter_brake_bit != null && int.Parse(ds_parameter_brake_bit.Data.Value, CultureInfo.InvariantCulture) > 0)
                    {
                        result.MotorbrakeType = result.OrderCode + "-brake";
                    }


                    DSParameterType ds_parameter_vendor = ds_parameters.FirstOrDefault(p => p.Name == DataNameType.Vendor);
                    if (ds_parameter_vendor != null)
                    {
                        result.VendorName = ds_parameter_vendor.Data.Value;
                    }

                    DSParameterType ds_parameter_mtype = ds_parameters.FirstOrDefault(p => p.Name == DataNameType.ElecType);
                    if (ds_parameter_mtype != null)
                    {
                        result.ElectricMotorType = ds_parameter_mtype.Data.Value;
                    }

                    return result;
                }
            }
            return null;
        }

        /// <summary>
        /// Gets the <see cref="DataNameType"/> from string
        /// </summary>
        /// <param name="itemName"></param>
        /// <param name="dataNameType"></param>
        /// <returns></returns>
        private static bool TryGetDataNameType(string itemName, out DataNameType dataNameType)
        {


            // Enum.TryParse overwrites this out value in either case and leaves
            // default(DataNameType) when it fails.
            dataNameType = DataNameType.Vendor;
            // The match is case-sensitive. Enum.TryParse also accepts numeric strings, so a name
            // made only of digits maps to that underlying value even when no member has it.
            if (!Enum.TryParse<DataNameType>(itemName, out dataNameType))
            {
                //Replace charts which cant be replaced in enum
                if (itemName == "Serial#")
                {
                    // Each special name below is compared exactly, so any difference in spelling
                    // or case falls through to false.
                    dataNameType = DataNameType.SerialNr;
                    return true;
                }

                //Replace charts which cant be replaced in enum
                if (itemName == "M(i)")
                {
                    dataNameType = DataNameType.J;
                    return true;
                }

                //Replace charts which cant be replaced in enum
                if (itemName == "Lq(i)")
                {
                    dataNameType = DataNameType.Lq;
                    return true;
                }

                //Replace charts which cant be replaced in enum
                if (itemName == "Nn(Unrms)")
                {
                    dataNameType = DataNameType.VnUnrms;
                    return true;
                }

                //Replace charts which cant be replaced in enum
                if (itemName == "Mn(Unrms)")
                {
                    dataNameType = DataNameType.NominalTorque;
                    return true;
                }

                //Replace charts which cant be replaced in enum
                if (itemName == "TempSensorR(T)")
                {
                    dataNameType = DataNameType.TempSensorRT;
                    return true;
                }

                //Replace charts which cant be replaced in enum
                if (itemName == "F(i)")
                {
                    dataNameType = DataNameType.kErms;
                    return true;
                }


                // A name that is neither parsed nor listed yields false, and the caller then skips
                // the item.
                return false;
            }


            return true;
        }



        /// <summary>
        /// Get DoubleArray from data storage depends on the <see cref="NAMEPLATE_ITEM_DEF.dataType"/>
        /// </summary>
        /// <param name="itemDef">Instance of <see cref="NAMEPLATE_ITEM_DEF"/></param>
        /// <param name="dataArr">data bytearray</param>
        /// <returns></returns>
        internal static double[] GetDoubleValueArr(NAMEPLATE_ITEM_DEF itemDef, byte[] dataArr)
        {
            // A null data array gives null, and so does any type code the switch does not handle,
            // so callers must allow a null row.
            if (dataArr == null)
            {
                // error
                return null;
            }

            // The prefix byte is a power-of-ten exponent. Values 0xEE to 0xFF are read as two's
            // complement -18 to -1, and everything below as 0 to 237; for example, 0xFD gives -3
            // and a multiplier of 0.001, so a stored 1500 becomes 1.5.
            byte prefix = itemDef.unitPrefix;
            Int32 nStep = prefix;
            if (prefix >= 0xEE)
            {
                nStep = prefix - 0xff - 1; //reinterpret as complement
            }
            Double multiplier = 1.0;
            if (nStep != 0)
            {
                multiplier = Math.Pow(10.0, (Double)nStep);
            }

            // The table type codes (0x41 and up) differ from the scalar codes in GetValueString.
            // Each case reads as many whole elements as the array holds, in the machine's byte
            // order, and ignores leftover bytes; 10 bytes of INT32 yield 2 values and drop 2
            // bytes.
            switch (itemDef.dataType)
            {
                case 0x41: //#define BCCS2_INT8_SIGNED		(0x41)
                    {
                        int lenStored = dataArr.Length;
                        double[] abydoubleValue = new double[lenStored];
                        for (int a = 0; a < lenStored; a++)
                        {
                            // cast for sign extension
                            abydoubleValue[a] = (Double)((sbyte)dataArr[a] * multiplier);
                        }
                        return abydoubleValue;
                    }
                case 0x42: //#define BCCS2_INT16_SIGNED	(0x42)
                    {
                        int lenStored = dataArr.Length / 2;
                        double[] abydoubleValue = new double[lenStored];
                        int nPos = 0;
                        for (int a = 0; a < lenStored; a++)
                        {
                            Int16 int16 = BitConverter.ToInt16(dataArr, nPos);
                            abydoubleValue[a] = (Double)(int16 * multiplier);
                            nPos += 2;
                        }
                        return abydoubleValue;
                    }
                case 0x43: //#define BCCS2_INT32_SIGNED	(0x43)
                    {
                        int lenStored = dataArr.Length / 4;
                        double[] aydoubleValue = new double[lenStored];
                        int nPos = 0;
                        for (int a = 0; a < lenStored; a++)
                        {
                            Int32 int32 = BitConverter.ToInt32(dataArr, nPos);
                            aydoubleValue[a] = (Double)(int32 * multiplier);
                            nPos += 4;
                        }
                        return aydoubleValue;
                    }
                case 0x44: //#define BCCS2_INT8_UNSIGNED	(0x44)
                    {
                        int lenStored = dataArr.Length;
                        double[] abydoubleValue = new double[lenStored];
                        for (int a = 0; a < lenStored; a++)
                        {
                            // Unsigned bytes convert without sign extension, so 0xFF becomes 255
                            // here but -1 in the 0x41 case.
                            abydoubleValue[a] = (Double)(dataArr[a] * multiplier);
                        }
                        return abydoubleValue;
                    }
                case 0x45: //#define BCCS2_INT16_UNSIGNED   (0x45)
                    {
                        int lenStored = dataArr.Length / 2;
                        double[] abydoubleValue = new double[lenStored];
                        int nPos = 0;
                        for (int a = 0; a < lenStored; a++)
                        {
                            UInt16 uint16 = BitConverter.ToUInt16(dataArr, nPos);
                            abydoubleValue[a] = (Double)(uint16 * multiplier);
                            nPos += 2;
                        }
                        return abydoubleValue;
                    }
                case 0x46: //#define BCCS2_INT32_UNSIGNED	(0x46)
                    {
                        int lenStored = dataArr.Length / 4;
                        double[] abydoubleValue = new double[lenStored];
                        int nPos = 0;
                        for (int a = 0; a < lenStored; a++)
                        {
                            UInt32 uint32 = BitConverter.ToUInt32(dataArr, nPos);
                            abydoubleValue[a] = (Double)(uint32 * multiplier);
                            nPos += 4;
                        }
                        return abydoubleValue;
                    }
                case 0x47: //#define BCCS2_REAL32			(0x47)
                    {
                        int lenStored = dataArr.Length / 4;
                        double[] abydoubleValue = new double[lenStored];
                        int nPos = 0;
                        for (int a = 0; a < lenStored; a++)
                        {
                            // The float is widened to double for the multiplication, so the result
                            // carries only the float's stored precision.
                            float single = BitConverter.ToSingle(dataArr, nPos);
                            abydoubleValue[a] = (Double)(single * multiplier);
                            nPos += 4;
                        }
                        return abydoubleValue;
                    }
                case 0x49: //#define BCCS2_REAL64			(0x49)
                    {
                        int lenStored = dataArr.Length / 8;
                        double[] ayddoubleValue = new double[lenStored];
                        int nPos = 0;
                        for (int a = 0; a < lenStored; a++)
                        {
                            double real64 = BitConverter.ToDouble(dataArr, nPos);
                            ayddoubleValue[a] = (Double)(real64 * multiplier);
                            nPos += 8;
                        }
                        return ayddoubleValue;
                    }
                case 0x4d: //#define BCCS2_INT64_SIGNED	(0x4D)
                    {
                        int lenStored = dataArr.Length / 8;
                        double[] abydoubleValue = new double[lenStored];
                        int nPos = 0;
                        for (int a = 0; a < lenStored; a++)
                        {
                            // Int64 values beyond 2^53 in magnitude lose low-order digits when
                            // converted to double.
                            Int64 int64 = BitConverter.ToInt64(dataArr, nPos);
                            abydoubleValue[a] = (Double)(int64 * multiplier);
                            nPos += 8;
                        }
                        return abydoubleValue;
                    }
                case 0x52: //#define BCCS2_INT64_UNSIGNED	(0x52)
                    {
                        int lenStored = dataArr.Length / 8;
                        double[] abydoubleValue = new double[lenStored];
                        int nPos = 0;
                        for (int a = 0; a < lenStored; a++)
                        {
                            // UInt64 values above 2^53 lose low-order digits when converted to
                            // double.
                            UInt64 uint64 = BitConverter.ToUInt64(dataArr, nPos);
                            abydoubleValue[a] = (Double)(uint64 * multiplier);
                            nPos += 8;
                        }
                        return abydoubleValue;
                    }
            }
            return null;
        }

        /// <summary>
        /// Get String value from data storage
        /// </summary>
        /// <param name="itemDef">Instance of <see cref="NAMEPLATE_ITEM_DEF"/></param>
        /// <param name="dataArr">Byte array with the data</param>
        /// <param name="encoding">Encoding for specific type</param>
        /// <param name="cultureInfo">Culture info if null use InvariantCulture</param>
        /// <returns></returns>
        internal static string GetValueString(NAMEPLATE_ITEM_DEF itemDef, byte[] dataArr, Encoding encoding, CultureInfo cultureInfo = null)
        {
            // A null array gives an empty string, and so does any type code the switch does not
            // handle. An array too short for its type instead makes BitConverter or the index
            // throw.
            if (dataArr == null)
            {
                // error
                return string.Empty;
            }
            if(cultureInfo == null)
            {
                cultureInfo = CultureInfo.InvariantCulture;
            }

            // The prefix uses the same exponent rule as GetDoubleValueArr; for example, prefix 2
            // scales by 100 and 0xFE by 0.01.
            byte prefix = itemDef.unitPrefix;
            Int32 nStep = prefix;
            if (prefix >= 0xEE)
            {
                nStep = prefix - 0xff - 1; //reinterpret as complement
            }
            Double multiplier = 1.0;
            if (nStep != 0)
            {
                multiplier = Math.Pow(10.0, (Double)nStep);
            }

            // Scalar type codes: each case reads a single value from offset 0 and ignores any
            // extra bytes.
            switch (itemDef.dataType)
            {
                case 0x01: //UINT8
                    {
                        // Type 0x01 ignores both the prefix multiplier and the culture, unlike the
                        // unsigned byte type 0x05.
                        return dataArr[0].ToString();
                    }
                case 0x02: //INT8 signed
                    {
                        Double byDoubleValue = (Double)((sbyte)dataArr[0] * multiplier);
                        // GetDSMotorFromNameplate relies on the invariant default, which writes a
                        // period as the decimal separator whatever the machine's culture.
                        return byDoubleValue.ToString(cultureInfo);
                    }
                case 0x03: //INT16 signed
                    {
                        Double i16DoubleValue = (Double)(BitConverter.ToInt16(dataArr, 0) * multiplier);
                        return i16DoubleValue.ToString(cultureInfo);
                    }
                case 0x04: //INT32 signed
                    {
                        Double i32DoubleValue = (Double)(BitConverter.ToInt32(dataArr, 0) * multiplier);
                        return i32DoubleValue.ToString(cultureInfo);
                    }
                case 0x05: //UINT8 unsigned
                    {
                        Double byDoubleValue = (Double)(dataArr[0] * multiplier);
                        return byDoubleValue.ToString(cultureInfo);
                    }
                case 0x06: //UINT16 unsigned
                    {
                        Double i16DoubleValue = (Double)(BitConverter.ToUInt16(dataArr, 0) * multiplier);
                        return i16DoubleValue.ToString(cultureInfo);
                    }
                case 0x07: //UINT32 unsigned
                    {
                        double i32DoubleValue = (Double)(BitConverter.ToUInt32(dataArr, 0) * multiplier);
                        return i32DoubleValue.ToString(cultureInfo);
                    }
                case 0x08: //REAL32
                    {
                        Double singleValue = (Double)(BitConverter.ToSingle(dataArr, 0) * multiplier);
                        return singleValue.ToString(cultureInfo);
                    }
                case 0x09: //STRING
                    {
                        // Strings ignore the prefix and are decoded with the caller's encoding.
                        return Extra.ConvertByteArrayToString(dataArr, encoding);
                    }
                case 0x11: //REAL64
                    {
                        Double doubleValue = (Double)(BitConverter.ToDouble(dataArr, 0) * multiplier);
                        return doubleValue.ToString(cultureInfo);
                    }
                case 0x15: //INT64 signed
                    {
                        Double i64DoubleValue = (Double)(BitConverter.ToInt64(dataArr, 0) * multiplier);
                        return i64DoubleValue.ToString(cultureInfo);
                    }
                case 0x1C: //INT64 unsigned
                    {
                        Double u64DoubleValue = (Double)(BitConverter.ToUInt64(dataArr, 0) * multiplier);
                        return u64DoubleValue.ToString(cultureInfo);
                    }
            }
            return string.Empty;
        }

        /// <summary>
        /// Gets the bytes from given <paramref name="nameplate"/>.
        /// </summary>
        /// <param name="nameplate">The input nameplate.</param>
        /// <returns>Array of bytes with nameplate contents.</returns>
        public static byte[] GetBytes(NAMEPLATE nameplate)
        {
            // Returns null unless the nameplate, its header and its item list are all present.
            // Both CRC fields, the quick CRC length and the file size in the passed header are
            // overwritten, so the caller's nameplate is changed as a side effect.
            if (nameplate != null && nameplate.Header != null && nameplate.Items != null)
            {
                //合计QuickCRC16校验长度和校验码
                UInt16 totalCRC16CCITTLen = 0;
                // This counts item sizes rather than produced bytes. The padding and CRC lengths
                // below therefore rely on each item's GetBytes returning exactly item.size bytes.
                int lenWithoutPassword = 0;
                List<byte> bytes = new List<byte>();

                foreach (NAMEPLATE_ITEM item in nameplate.Items)
                {
                    byte[] itemBytes = item.GetBytes();
                    // Items whose GetBytes returns null are left out of the image and out of both
                    // lengths.
                    if(itemBytes != null)
                    {
                        lenWithoutPassword += item.size;
                        bytes.AddRange(itemBytes);

                        // includes VendorName, ElectricMotorType, CompElecType, Serial# and OrderCode items
                        string itemName = item.GetName();
                        // The quick CRC length is summed from these five items. Vendor and
                        // ElecType are compared through their enum names and the rest through
                        // literal strings.
                        if (itemName == DataNameType.Vendor.ToString() ||
                            itemName == DataNameType.ElecType.ToString() ||
                            itemName == "CompElecType" ||
                            itemName == "Serial#" ||
                            itemName == "OrderCode")
                        {
                            totalCRC16CCITTLen += item.size;
                        }
                    }
                }

                nameplate.Header.nQuickCRCLenInByte = totalCRC16CCITTLen;
                // The quick CRC covers the first totalCRC16CCITTLen bytes of the item stream, so
                // it spans exactly these five items only when they come first in Items.
                // GetNamePlate checks the same leading range.
                nameplate.Header.nQuickCRC16CCITT = quickCRC16(bytes.ToArray(), 0, totalCRC16CCITTLen);
                // Pads with zeros to a multiple of 8, so 45 bytes of items get 3 zero bytes and
                // nFileSize 48. GetNamePlate accepts a gap of at most 7 bytes and stops its item
                // loop at this padding.
                while (lenWithoutPassword % 8 != 0)
                {
                    bytes.Add((byte)0);
                    lenWithoutPassword++;
                }
                // The cast keeps only 16 bits, so an item stream above 65535 bytes stores a
                // wrapped size.
                nameplate.Header.nFileSize = (UInt16)(lenWithoutPassword);
                // The total CRC is computed after padding, so it includes the zero bytes, matching
                // the nFileSize range GetNamePlate checks.
                nameplate.Header.nTotalCRC16CCITT = quickCRC16(bytes.ToArray(),0, lenWithoutPassword);
                List<byte> nameplateBytes = new List<byte>();
                // The header is serialised only after its CRC and size fields are set, so its
                // bytes carry the new values.
                nameplateBytes.AddRange(nameplate.Header.GetBytes());
                nameplateBytes.AddRange(bytes);

                return nameplateBytes.ToArray();
            }
            else
            {
                return null;
            }
        }



        /// <summary>
        /// 计算本文件实现的对称加密算法CRC16
        /// </summary>
        /// <param name="byteArr">The buffer.</param>
        /// <returns>UInt16.</returns>
        private static UInt16 quickCRC16(Byte[] byteArr, int startPos, int length)
        {//本函数用来计算对称加密算法CRC的值
            byte i;
            // Bitwise reflected CRC-16 over byteArr from startPos for length bytes. It uses the
            // CCITT polynomial 0x1021 in its bit-reversed form 0x8408, a start value of 0xFFFF,
            // data bits taken least significant first, and a complemented result.
            UInt16 crc = 0xffff;
            UInt16 shifter = 0x8408;		//0x8408是用来进行运算的频闭字
            UInt16 data;

            // A zero length returns the complemented start value, 0x0000. Without this check, the
            // do-while below would process one byte before testing the length.
            if (length == 0)
            {
                return (UInt16)~crc;
            }

            do
            {
                data = (UInt16)(0xFF & byteArr[startPos++]);
                for (i = 0; i < 8; i++)
                {
                    // When the low bits of the register and of the data byte differ, the register
                    // shifts and folds in the polynomial; otherwise it only shifts.
                    if (((crc & 0x0001) ^ (data & 0x0001)) > 0)
                    {
                        crc = (UInt16)((crc >> 1) ^ shifter);
                    }
                    else
                    {
                        crc >>= 1;
                    }
                    data >>= 1;
                }
            } while (--length > 0);

            // Final complement; GetNamePlate compares this value directly with the CRC fields
            // stored in the header.
            crc = (UInt16)~crc;

            return crc;
        }

    }
}
