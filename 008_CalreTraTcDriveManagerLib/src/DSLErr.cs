/*
 * Decodes one raw error record into typed fields and a localized message. Callers append the
 * record's bytes to ByteList. Each property reads fixed big-endian offsets from ByteList and
 * returns null until the list holds enough bytes, so a partly filled record exposes only the
 * fields already present. GetErrMessage splits the ErrCode byte into a high-nibble group and a
 * low-nibble code, picks a base text from DSLErrorResources, and for several combinations refines
 * that text using AddErrCode. Nothing is cached: every read is recomputed from ByteList, so later
 * changes to the list show up immediately.
 */
using CalreTra.TcDriveManagerLib.Culture;
using System;
using System.Collections.Generic;

namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// Byte layout read by the properties: 0..3 time, 4..5 temperature, 6..7 LED current, 8..9
    /// supply voltage, 10..11 speed, 12..13 acceleration, 14 additional code, 15 error code. A
    /// complete record is therefore 16 bytes, and bytes beyond index 15 are never read.
    /// </summary>
    public class DSLErr
    {
        public DSLErr()
        {
            // The list starts empty rather than null, so every getter can test Count safely, and a
            // fresh instance returns null from all properties and an empty message.
            this.ByteList = new List<byte>();
        }

        /// <summary>
        /// The private setter stops callers from replacing the list, but they can still add, remove
        /// or change its bytes. Bytes must be appended in record order, because each property reads
        /// a fixed index.
        /// </summary>
        public List<byte> ByteList { get; private set; }

        public uint? ErrTime
        {
            get 
            { 
                // Count > 3 guarantees that indexes 0..3 exist, so the indexing below cannot
                // throw.
                if (this.ByteList.Count > 3 )
                {
                    // BitConverter follows the host's byte order, so the bytes are passed in
                    // reverse. On a little-endian machine this decodes byte 0 as the most
                    // significant byte. For example, 00 00 01 02 gives 258.
                    return BitConverter.ToUInt32(new byte[] { this.ByteList[3], this.ByteList[2], this.ByteList[1], this.ByteList[0] }, 0);
                }
                else
                {
                    return null;
                }
            }
        }

        public Int16? Temperature_0_1Celsius
        {
            get
            {
                // The value is read as signed, so a high first byte gives a negative result. For
                // example, bytes 4..5 = FF 38 give -200.
                if (this.ByteList.Count > 5)
                {
                    return BitConverter.ToInt16(new byte[] { this.ByteList[5], this.ByteList[4] }, 0);
                }
                else
                {
                    return null;
                }
            }
        }

        public UInt16? LEDCurrent_0_1mA
        {
            get
            {
                if (this.ByteList.Count > 7)
                {
                    // Bytes 6..7 are read big-endian in the same way. For example, 01 F4 gives
                    // 500.
                    return BitConverter.ToUInt16(new byte[] { this.ByteList[7], this.ByteList[6] }, 0);
                }
                else
                {
                    return null;
                }
            }
        }

        public UInt16? SupplyVoltage_mV
        {
            get
            {
                if (this.ByteList.Count > 9)
                {
                    // Bytes 8..9 are read big-endian. For example, 30 D4 gives 12500.
                    return BitConverter.ToUInt16(new byte[] { this.ByteList[9], this.ByteList[8] }, 0);
                }
                else
                {
                    return null;
                }
            }
        }

        public UInt16? Speed_Rpm
        {
            get
            {
                if (this.ByteList.Count > 11)
                {
                    // Bytes 10..11 are read as unsigned, so the range is 0..65535, and a value
                    // such as 80 00 gives 32768 rather than a negative number.
                    return BitConverter.ToUInt16(new byte[] { this.ByteList[11], this.ByteList[10] }, 0);
                }
                else
                {
                    return null;
                }
            }
        }


        /// <summary>
        /// Bytes 12..13, unsigned big-endian.
        /// </summary>
        public UInt16? Accel_1000RadPerS2
        {
            get
            {
                if (this.ByteList.Count > 13)
                {
                    return BitConverter.ToUInt16(new byte[] { this.ByteList[13], this.ByteList[12]}, 0);
                }
                else
                {
                    return null;
                }
            }
        }

        public byte? AddErrCode
        {
            get
            {
                if (this.ByteList.Count > 14)
                {
                    // The single byte at offset 14 is returned unchanged. GetErrMessage uses it
                    // only to pick a more specific text within certain group/code pairs.
                    return this.ByteList[14];
                }
                else
                {
                    return null;
                }
            }
        }

        public byte? ErrCode
        {
            get
            {
                if (this.ByteList.Count > 15)
                {
                    // This needs all 16 bytes. While the list is shorter, the property is null and
                    // GetErrMessage returns an empty string.
                    return this.ByteList[15];
                }
                else
                {
                    return null;
                }
            }
        }

        public string GetErrMessage()
        {
            // The empty string is the result whenever ErrCode is null or the group/code pair has
            // no entry. Examples are groups 5, 6 and 8..15, or group 0 with code 3 or 8..15.
            string strRetVal = string.Empty;
            if (this.ErrCode != null)
            {
                // Within this null check, the lifted operators on byte? produce a value, and the
                // casts take it out. For example, 0x25 gives group 2 and code 5, and 0x70 gives
                // group 7 and code 0.
                byte ucErrGroup = (byte)((this.ErrCode & 0xF0) >> 4);
                byte ucErrCode = (byte)(this.ErrCode & 0x0F);
                if (ucErrGroup == 0)
                {
                    if (ucErrCode == 0)
                        { strRetVal = DSLErrorResources.Protocol_reset_indication; }
                    else if (1 == ucErrCode)
                        { strRetVal = DSLErrorResources.Acceleration_overflow; }
                    else if (2 == ucErrCode)
                        { strRetVal = DSLErrorResources.Test_in_progress; }
                    else if (4 == ucErrCode)
                        { strRetVal = DSLErrorResources.Position_error_Tracking_filter; }
                    else if (5 == ucErrCode)
                        { strRetVal = DSLErrorResources.Position_error_Vector_length_e; }
                    else if (6 == ucErrCode)
                        { strRetVal = DSLErrorResources.Position_error_Counter_error; }
                    else if (7 == ucErrCode)
                        { strRetVal = DSLErrorResources.Position_error_Synchronization; }
                }
                else if (1 == ucErrGroup)
                {
                    if (ucErrCode == 0)
                    {
                        // The base text is set first and may be replaced below. Comparisons on a
                        // null byte? are false, so a missing AddErrCode leaves the base text.
                        // Ranges are inclusive, and the first matching branch wins.
                        strRetVal = DSLErrorResources.Singleturn_error;
                        //+add code
                        if (this.AddErrCode == 2 || this.AddErrCode == 3)
                        {
                            strRetVal = DSLErrorResources.Error_at_initialization_of_sin;
                        }
                        else if (this.AddErrCode >= 63 && this.AddErrCode <= 64)
                        {
                            // The range 63..64 covers exactly two values.
                            strRetVal = DSLErrorResources.Error_at_startup_position_comp;
                        }
                        else if (this.AddErrCode == 70)
                        {
                            strRetVal = DSLErrorResources.Error_at_LED_control_loop;
                        }
                        else if ((this.AddErrCode >= 110 && this.AddErrCode <= 116) || (this.AddErrCode >= 121 && this.AddErrCode <= 123))
                        {
                            // The two ranges leave a gap at 117..120, and the next two branches
                            // fill that gap with their own texts.
                            strRetVal = DSLErrorResources.Error_at_singleturn_position_r;
                        }
                        else if (this.AddErrCode >= 117 && this.AddErrCode <= 119)
                        {
                            strRetVal = DSLErrorResources.Error_at_singleturn_sensor_ini;
                        }
                        else if (this.AddErrCode == 120)
                        {
                            strRetVal = DSLErrorResources.Error_at_LED_control_loop_init;
                        }
                        //-add code
                    }
                    else if (1 == ucErrCode)
                    {
                        // Only AddErrCode 112 refines this code; every other value keeps the base
                        // multiturn text.
                        strRetVal = DSLErrorResources.Multiturn_error_1;
                        //+add code
                        if (this.AddErrCode == 112)
                        {
                            strRetVal = DSLErrorResources.Error_at_multiturn_position_read;
                        }
                        //-add code
                    }
                    else if (2 == ucErrCode)
                    {
                        strRetVal = DSLErrorResources.Multiturn_error_2;
                        //+add code
                        if (this.AddErrCode >= 110 && this.AddErrCode <= 113)
                        {
                            // The values 110..113 map to the same position-read text that codes 1
                            // and 3 use for their single values.
                            strRetVal = DSLErrorResources.Error_at_multiturn_position_read;
                        }
                        else if (this.AddErrCode == 114)
                        {
                            strRetVal = DSLErrorResources.Error_at_startup_position_comp;
                        }
                        //-add code
                    }
                    else if (3 == ucErrCode)
                    {
                        strRetVal = DSLErrorResources.Multiturn_error_3;
                        //+add code
                        if (this.AddErrCode == 110)
                        {
                            strRetVal = DSLErrorResources.Error_at_multiturn_position_read;
                        }
                        //-add code
                    }
                    else if (4 == ucErrCode)
                    {
                        //+add code
                        if (this.AddErrCode == 1 || (this.AddErrCode >= 6 && this.AddErrCode <= 7) || (this.AddErrCode >= 16 && this.AddErrCode <= 18))
                        {
                            // This code has no base text, so an AddErrCode outside the listed
                            // values, or a null one, leaves the result empty. The first matching
                            // branch wins, so the order of the checks matters where ranges are
                            // close together.
                            strRetVal = DSLErrorResources.Position_crosscheck_singleturn;
                        }
                        else if (this.AddErrCode >= 14 && this.AddErrCode <= 15)
                        {
                            strRetVal = DSLErrorResources.Position_crosscheck_singleturn_1;
                        }
                        else if (this.AddErrCode >= 19 && this.AddErrCode <= 31)
                        {
                            strRetVal = DSLErrorResources.Position_crosscheck_singleturn_2;
                        }
                        else if (this.AddErrCode == 32)
                        {
                            strRetVal = DSLErrorResources.Position_crosscheck_singleturn_3;
                        }
                        else if (this.AddErrCode == 33)
                        {
                            // The value 33 maps to the same text as 14..15, although it sits
                            // between separate branches.
                            strRetVal = DSLErrorResources.Position_crosscheck_singleturn_1;
                        }
                        else if (this.AddErrCode == 34)
                        {
                            strRetVal = DSLErrorResources.Position_crosscheck_singleturn_4;
                        }
                        else if (this.AddErrCode >= 35 && this.AddErrCode <= 37)
                        {
                            strRetVal = DSLErrorResources.Position_crosscheck_singleturn_5;
                        }
                        else if (this.AddErrCode == 65 || (this.AddErrCode >= 70 && this.AddErrCode <= 71) || (this.AddErrCode >= 80 && this.AddErrCode <= 82))
                        {
                            // The multiturn branches repeat the singleturn ones shifted by 64: 1
                            // becomes 65, 6..7 become 70..71, 14..15 become 78..79, 16..18 become
                            // 80..82, 19..31 become 83..95, and 32..37 become 96..101, each with
                            // the matching suffix.
                            strRetVal = DSLErrorResources.Position_crosscheck_multiturn_;
                        }
                        else if (this.AddErrCode >= 78 && this.AddErrCode <= 79)
                        {
                            strRetVal = DSLErrorResources.Position_crosscheck_multiturn__1;
                        }
                        else if (this.AddErrCode >= 83 && this.AddErrCode <= 95)
                        {
                            strRetVal = DSLErrorResources.Position_crosscheck_multiturn__2;
                        }
                        else if (this.AddErrCode == 96)
                        {
                            strRetVal = DSLErrorResources.Position_crosscheck_multiturn__3;
                        }
                        else if (this.AddErrCode == 97)
                        {
                            strRetVal = DSLErrorResources.Position_crosscheck_multiturn__1;
                        }
                        else if (this.AddErrCode == 98)
                        {
                            strRetVal = DSLErrorResources.Position_crosscheck_multiturn__4;
                        }
                        else if (this.AddErrCode >= 99 && this.AddErrCode <= 101)
                        {
                            strRetVal = DSLErrorResources.Position_crosscheck_multiturn__5;
                        }
                        //-add code
                    }
                }
                else if (2 == ucErrGroup)
                {
                    if (ucErrCode == 0)
                        { strRetVal = DSLErrorResources.Poweron_selftest; }
                    else if (1 == ucErrCode)
                        { strRetVal = DSLErrorResources.Safety_parameter_warning; }
                    else if (2 == ucErrCode)
                    {
                        // Any value in the long list below replaces this text with the
                        // corrupt-configuration text. The values 63 and 72 are outside that list
                        // and get their own texts.
                        strRetVal = DSLErrorResources.Safety_parameter_error;
                        //+add code
                        if (this.AddErrCode == 2 || (this.AddErrCode >= 8 && this.AddErrCode <= 9) || (this.AddErrCode >= 70 && this.AddErrCode <= 71) || this.AddErrCode == 76 || (this.AddErrCode >= 81 && this.AddErrCode <= 82) || this.AddErrCode == 91 || (this.AddErrCode >= 110 && this.AddErrCode <= 113) || this.AddErrCode == 136 || this.AddErrCode == 137 || this.AddErrCode == 141 || (this.AddErrCode >= 144 && this.AddErrCode <= 146) || (this.AddErrCode >= 150 && this.AddErrCode <= 151) || (this.AddErrCode >= 157 && this.AddErrCode <= 159) || (this.AddErrCode >= 161 && this.AddErrCode <= 165))
                        {
                            strRetVal = DSLErrorResources.Configuration_data_corrupt;
                        }
                        else if (this.AddErrCode == 63)
                        {
                            strRetVal = DSLErrorResources.Error_at_system_initialization;
                        }
                        else if (this.AddErrCode == 72)
                        {
                            strRetVal = DSLErrorResources.Mission_time_exceeded;
                        }
                        //-add code
                    }
                    else if (3 == ucErrCode)
                    {
                        // Inside the condition below, && binds tighter than ||, so the first term
                        // is the range 1..2. The ranges 70..71 and 72..88 together cover 70..88,
                        // and 136..159 and 160..167 together cover 136..167.
                        strRetVal = DSLErrorResources.Standard_parameter_error;
                        //+add code
                        if (this.AddErrCode >= 1 && this.AddErrCode <= 2 || (this.AddErrCode >= 8 && this.AddErrCode <= 25) || this.AddErrCode == 27 || (this.AddErrCode >= 70 && this.AddErrCode <= 71) || (this.AddErrCode >= 72 && this.AddErrCode <= 88) || this.AddErrCode == 91 || (this.AddErrCode >= 129 && this.AddErrCode <= 130) || (this.AddErrCode >= 136 && this.AddErrCode <= 159) || (this.AddErrCode >= 160 && this.AddErrCode <= 167))
                        {
                            strRetVal = DSLErrorResources.Configuration_data_corrupt;
                        }
                        //-add code
                    }
                    else if (4 == ucErrCode)
                    {
                        // Values in any of the listed ranges give the SPI-specific text; all other
                        // values keep this general text.
                        strRetVal = DSLErrorResources.Internal_communication_error_1;
                        //+add code
                        if ((this.AddErrCode >= 1 && this.AddErrCode <= 6) || (this.AddErrCode >= 30 && this.AddErrCode <= 36) || (this.AddErrCode >= 40 && this.AddErrCode <= 48) || (this.AddErrCode >= 63 && this.AddErrCode <= 67) || (this.AddErrCode >= 70 && this.AddErrCode <= 71) || (this.AddErrCode >= 81 && this.AddErrCode <= 86) || (this.AddErrCode >= 136 && this.AddErrCode <= 155) || (this.AddErrCode >= 231 && this.AddErrCode <= 232))
                        {
                            strRetVal = DSLErrorResources.Internal_SPI_communication_error;
                        }
                        //-add code
                    }
                    else if (5 == ucErrCode)
                    {
                        strRetVal = DSLErrorResources.Internal_communication_error_2;
                        //+add code
                        if (this.AddErrCode == 1)
                        {
                            // Values 1, 2 and 3 each select a different reset or opcode text. Any
                            // other value keeps the base text.
                            strRetVal = DSLErrorResources.Encoder_reset_due_to_electroma;
                        }
                        else if (this.AddErrCode == 2)
                        {
                            strRetVal = DSLErrorResources.Illegal_opcode_detected;
                        }
                        else if (this.AddErrCode == 3)
                        {
                            strRetVal = DSLErrorResources.Encoder_reset_due_to_internal_;
                        }
                        else if (this.AddErrCode == 30)
                        {
                            if (this.AddErrCode >= 2142 && this.AddErrCode <= 136)
                            {
                                strRetVal = DSLErrorResources.Internal_IC_communication_error;
                            }
                        }
                        //-add code
                    }
                    else if (6 == ucErrCode)
                    {
                        // The refinements below reuse texts from groups 1 and 2, so the same
                        // message can come from several group/code pairs.
                        strRetVal = DSLErrorResources.Internal_system_error;
                        //+add code
                        if (this.AddErrCode >= 1 && this.AddErrCode <= 5)
                        {
                            strRetVal = DSLErrorResources.Error_at_system_initialization;
                        }
                        else if (this.AddErrCode >= 30 && this.AddErrCode <= 34)
                        {
                            strRetVal = DSLErrorResources.Error_at_initialization_of_sin;
                        }
                        else if (this.AddErrCode == 63)
                        {
                            strRetVal = DSLErrorResources.Error_at_startup_position_comp;
                        }
                        else if (this.AddErrCode == 70)
                        {
                            strRetVal = DSLErrorResources.Program_memory_corrupt;
                        }
                        else if (this.AddErrCode == 71)
                        {
                            strRetVal = DSLErrorResources.Configuration_data_corrupt;
                        }
                        else if (this.AddErrCode == 97)
                        {
                            strRetVal = DSLErrorResources.DSL_communication_stopped;
                        }
                        //-add code
                    }
                }
                else if (3 == ucErrGroup)
                {
                    if (ucErrCode == 0)
                    {
                        // Group 3 covers critical readings. Here, only AddErrCode 71 selects the
                        // more specific operating-temperature text.
                        strRetVal = DSLErrorResources.Critical_temperature;
                        //+add code
                        if (this.AddErrCode == 71)
                        {
                            strRetVal = DSLErrorResources.Critical_operating_temperature;
                        }
                        //-add code
                    }
                    else if (1 == ucErrCode)
                    {
                        strRetVal = DSLErrorResources.Critical_LED_current;
                        //+add code
                        if (this.AddErrCode == 70)
                        {
                            strRetVal = DSLErrorResources.Critical_LED_current;
                        }
                        //-add code
                    }
                    else if (2 == ucErrCode)
                    {
                        strRetVal = DSLErrorResources.Critical_supply_voltage;
                        //+add code
                        if (this.AddErrCode == 70)
                        {
                            strRetVal = DSLErrorResources.Critical_supply_voltage;
                        }
                        //-add code
                    }
                    else if (3 == ucErrCode)
                    {
                        strRetVal = DSLErrorResources.Critical_speed;
                        //+add code
                        if (this.AddErrCode == 70)
                        {
                            strRetVal = DSLErrorResources.Critical_speed;
                        }
                        //-add code
                    }
                    else if (4 == ucErrCode)
                        { strRetVal = DSLErrorResources.Critical_acceleration; }
                    else if (5 == ucErrCode)
                    {
                        // Values 70..72 and the single value 133 select the internal-counter text.
                        strRetVal = DSLErrorResources.Counter_overflow;
                        //+add code
                        if ((this.AddErrCode >= 70 && this.AddErrCode <= 72) || this.AddErrCode == 133)
                        {
                            strRetVal = DSLErrorResources.Internal_counter_overflow_error;
                        }
                        //-add code
                    }
                    else if (6 == ucErrCode)
                    {
                        // Values 70..76 and 106 select the more specific monitoring text; others
                        // keep the general one.
                        strRetVal = DSLErrorResources.Internal_monitoring_error;
                        //+add code
                        if ((this.AddErrCode >= 70 && this.AddErrCode <= 76) || (this.AddErrCode >= 106 && this.AddErrCode <= 106))
                        {
                            strRetVal = DSLErrorResources.Error_in_internal_monitoring_t;
                        }
                        //-add code
                    }
                }
                else if (4 == ucErrGroup)
                {
                    // Group 4 defines only codes 0..3. Codes 4..15 leave the result empty, and
                    // AddErrCode is not consulted anywhere in this group.
                    if (ucErrCode == 0)
                        { strRetVal = DSLErrorResources.Invalid_resource_access_argument; }
                    else if (1 == ucErrCode)
                        { strRetVal = DSLErrorResources.Resource_access_denied; }
                    else if (2 == ucErrCode)
                        { strRetVal = DSLErrorResources.Internal_resource_access_error; }
                    else if (3 == ucErrCode)
                        { strRetVal = DSLErrorResources.File_access_error; }
                }
                else if (7 == ucErrGroup)
                {
                    // Group 7 ignores the low nibble, so every code from 0x70 to 0x7F gives this
                    // same text.
                    strRetVal = DSLErrorResources.Userdefined_warnings;
                }
            }
            // The result is taken from resource properties, so it follows whatever culture
            // DSLErrorResources resolves at the moment of the call.
            return strRetVal;
        }
    }
}
