/*
 * Wraps one native TDMS channel and appends values to it. Boxed samples arrive through
 * addChannelValues(object[], int), which looks at the runtime type of the first element and
 * converts the batch into a typed array through one of two converters. When the channel's scale
 * factor, offset or bit mask differ from the defaults, the converters mask and scale each value.
 * The min/max variant also tracks the running range in the Min and Max fields. The typed batch
 * then goes to the generic addChannelValues, which picks the native append call from the channel's
 * declared data type. Timestamps follow a separate path: they are split into date and time
 * components before being appended.
 */
using System;
using System.Collections.Generic;

namespace TwinCAT.Scope2.Export.Diadem
{
    //-----------------------------------------------------------------------------
    // TDMS Channel for Values
    // Inherits from TDMS_Nodes
    //-----------------------------------------------------------------------------
    public class TDMS_Channel : TDMS_Node
    {
        //-----------------------------------------------------------------------------
        // Private members
        private CommonTdms.DDCDataType _eType;
        /// <summary>
        /// Running total of values passed to the append calls, exposed through nValueCount.
        /// </summary>
        private int _nValueCount = 0;

        /// <summary>
        /// Starts at the extreme opposite values so that the first tracked sample replaces both
        /// bounds. If nothing was tracked, SetMinMax writes these extremes as they are.
        /// </summary>
        private double Min = double.MaxValue;
        private double Max = -double.MaxValue;

        /// <summary>
        /// Selects the converter that also updates Min and Max. The bounds grow across every call,
        /// not per batch.
        /// </summary>
        private bool IncludeMinMax = false;

        //-----------------------------------------------------------------------------
        // Use scaling and offset
        double ScaleFactor = 1.0;
        /// <summary>
        /// Applied as value * ScaleFactor + Offset, after the bit mask, whenever ScaleValues is
        /// true.
        /// </summary>
        double Offset = 0;
        /// <summary>
        /// ANDed into integer samples before scaling. The default all-ones mask leaves every bit
        /// unchanged.
        /// </summary>
        ulong BitMask = 0xffffffffffffffff;
        /// <summary>
        /// Precomputed switch that lets the converters skip masking and arithmetic when all three
        /// settings keep their defaults.
        /// </summary>
        bool ScaleValues = false;

        //-----------------------------------------------------------------------------
        // Constructor
        public TDMS_Channel(String sName, CommonTdms.DDCDataType eType, IntPtr ChannelHandle, Double ScaleFactor = 1.0, Double Offset = 0.0, UInt64 BitMask = 0xffffffffffffffff, bool IncludeMinMax = false)
            : base(sName, ChannelHandle)
        {
            _eType = eType;
            nodeType = TDMS_NodeType.TDMS_ChannelNode;

            this.ScaleFactor = ScaleFactor;
            this.Offset = Offset;
            this.BitMask = BitMask;

            // True if any of the three settings differs from its default. For example, ScaleFactor
            // 0.5 with Offset 0 and the default mask still turns scaling on.
            this.ScaleValues = !((this.ScaleFactor == 1.0) && (this.Offset == 0.0) && (this.BitMask == 0xffffffffffffffff));

            this.IncludeMinMax = IncludeMinMax;
        }

        //-----------------------------------------------------------------------------
        //-----------------------------------------------------------------------------
        public void AddChannelTimeValue(List<long> TimeValue, int StartIdx)
        {
            // Timestamps come in as FILETIME ticks, which are 100 ns units. Only the entries from
            // StartIdx on are converted, so the output holds Count - StartIdx items.
            DateTime[] DTvalues = new DateTime[TimeValue.Count - StartIdx];

            for (int i = StartIdx; i < TimeValue.Count; i++)
            {
                // The tick is read as UTC and then shifted by TdmsWrapper.UTCTimeOffset hours. For
                // example, an offset of 1 moves 12:00 UTC to 13:00.
                DTvalues[i-StartIdx] = DateTime.FromFileTimeUtc(TimeValue[i]).AddHours(TdmsWrapper.UTCTimeOffset);
            }

            addChannelTimeValues(DTvalues);
        }

        //-----------------------------------------------------------------------------
        // Method for adding timestamps
        //
        public void addChannelTimeValues(DateTime[] DTValues)
        {
            // Only a channel declared as DDC_Timestamp accepts these values. For any other type
            // the call appends nothing and leaves the count unchanged.
            if (_eType == CommonTdms.DDCDataType.DDC_Timestamp)
            {
                Int32 iCount = DTValues.Length;
                UInt32[] year = new UInt32[iCount];
                UInt32[] month = new UInt32[iCount];
                UInt32[] day = new UInt32[iCount];
                UInt32[] hour = new UInt32[iCount];
                UInt32[] minute = new UInt32[iCount];
                UInt32[] second = new UInt32[iCount];
                // The native call takes parallel component arrays, one entry per timestamp.
                // Milliseconds are a double so that sub-millisecond precision is kept.
                double[] millisecond = new double[iCount];

                for (int i = 0; i < DTValues.Length; i++)
                {
                    year[i] = (UInt32)DTValues[i].Year;
                    month[i] = (UInt32)DTValues[i].Month;
                    day[i] = (UInt32)DTValues[i].Day;
                    hour[i] = (UInt32)DTValues[i].Hour;
                    minute[i] = (UInt32)DTValues[i].Minute;
                    second[i] = (UInt32)DTValues[i].Second;

                    // Subtracting the same time truncated to whole seconds leaves only the
                    // fractional second.
                    TimeSpan ts = DTValues[i].Subtract(new DateTime(DTValues[i].Year, DTValues[i].Month, DTValues[i].Day, DTValues[i].Hour, DTValues[i].Minute, DTValues[i].Second));
                    // Ticks are 100 ns, so 10,000 ticks make one millisecond. For example, a
                    // fraction of 1,234,567 ticks gives 123.4567 ms.
                    millisecond[i] = (ts.Ticks % 10000000) / 10000.0;
                }

                // All components go to the native layer in one call for the whole batch.
                var ret = CommonTdms.DDC_AppendDataValuesTimestampComponents( Handle, year, month, day, hour, minute, second, millisecond, iCount);

                if (ret < 0)
                {
                    throw new TDMSException(ret, "DDC_AppendDataValuesTimestampComponents", "Error on adding data to time channel");
                }
                _nValueCount += iCount;
            }
        }

        //-----------------------------------------------------------------------------
        // Add Time or Channel Values     
        //
        public void addChannelValues<T_Data>(T_Data[] values)
        {
            // Appends an already typed batch. T_Data must match the channel's declared type: for
            // example, a DDC_Double channel needs Double[], or the cast below throws
            // InvalidCastException.
            Int32 ret = 0;
            Int32 iCount = values.Length;

            // Only Float, Double, Int16, Int32, UInt8 and String have a native append call here. A
            // channel of any other declared type sends nothing and ret stays 0.
            switch (_eType)
            {
                case CommonTdms.DDCDataType.DDC_Float:
                    ret = CommonTdms.DDC_AppendDataValuesFloat(Handle, (System.Single[])(Object)values, iCount);
                    break;
                case CommonTdms.DDCDataType.DDC_Double:
                    ret = CommonTdms.DDC_AppendDataValuesDouble(Handle, (System.Double[])(Object)values, iCount);
                    break;
                case CommonTdms.DDCDataType.DDC_Int16:
                    ret = CommonTdms.DDC_AppendDataValuesInt16(Handle, (System.Int16[])(Object)values, iCount);
                    break;
                case CommonTdms.DDCDataType.DDC_Int32:
                    ret = CommonTdms.DDC_AppendDataValuesInt32(Handle, (System.Int32[])(Object)values, iCount);
                    break;
                case CommonTdms.DDCDataType.DDC_UInt8:
                    ret = CommonTdms.DDC_AppendDataValuesUInt8(Handle, (System.Byte[])(Object)values, iCount);
                    break;
                case CommonTdms.DDCDataType.DDC_String:
                    ret = CommonTdms.DDC_AppendDataValuesString(Handle, (System.String[])(Object)values, iCount);
                    break;
            }
            // The count is raised by the batch length before the result is checked.
            _nValueCount += iCount;

            if (ret < 0)
            {
                throw new TDMSException(ret, "DDC_AppendDataValues", "Error on adding data to value channel.");
            }
 
        }


        // This is what should be uses everywhere
        public virtual void addChannelValues(object[] Values, int startIdx)
        {
            // The conversion target is chosen from the element at index 0, not startIdx. Every
            // element must therefore share that runtime type, and an empty array throws
            // IndexOutOfRangeException.
            string type = Values[0].GetType().Name;

            // Both branches map runtime types to the same storage types and differ only in whether
            // Min and Max are updated.
            switch (IncludeMinMax)
            {
                case true:
                    switch (type)
                {
                    case "Single":
                        addChannelValues(ConvertFromObjectArrayMinMax<Single>(Values, startIdx));
                        break;
                    case "Double":
                        addChannelValues(ConvertFromObjectArrayMinMax<Double>(Values, startIdx));
                        break;
                    // Signed bytes report the runtime type name "SByte" and are widened to Int16.
                    case "SByte":
                    case "Int16":
                        addChannelValues(ConvertFromObjectArrayMinMax<Int16>(Values, startIdx));
                        break;
                    case "Int32":
                        addChannelValues(ConvertFromObjectArrayMinMax<Int32>(Values, startIdx));
                        break;
                    // Booleans are stored as bytes, with 0 for false and 1 for true, unless
                    // scaling is on.
                    case "Byte":
                    case "Boolean":
                        addChannelValues(ConvertFromObjectArrayMinMax<Byte>(Values, startIdx));
                        break;
                    // These types have no matching native append call above, so they are widened
                    // to Double. The channel must then be declared as DDC_Double.
                    case "UInt16":
                    case "UInt32":
                    case "UInt64":
                    case "Int64":
                            addChannelValues(ConvertFromObjectArrayMinMax<Double>(Values, startIdx));
                            break;

                    }
                    break;
                case false:
                    switch (type)
                    {
                        case "Single":
                            addChannelValues(ConvertFromObjectArray<Single>(Values, startIdx));
                            break;
                        case "Double":
                            addChannelValues(ConvertFromObjectArray<Double>(Values, startIdx));
                            break;
                        case "SByte":
                        case "Int16":
                            addChannelValues(ConvertFromObjectArray<Int16>(Values, startIdx));
                            break;
                        case "Int32":
                            addChannelValues(ConvertFromObjectArray<Int32>(Values, startIdx));
                            break;
                        case "Byte":
                        case "Boolean":
                            addChannelValues(ConvertFromObjectArray<Byte>(Values, startIdx));
                            break;
                        case "UInt16":
                        case "UInt32":
                        case "UInt64":
                        case "Int64":
                            addChannelValues(ConvertFromObjectArray<Double>(Values, startIdx));
                            break;
                    }

                    break;
                    
            }


        }

        // Convert a plain object array into a typed array that the TdmsWrapper can interpret
        // This can only convert towards specific types
        private T_Data[] ConvertFromObjectArrayMinMax<T_Data>(object[] objValues, int startIdx)
        {
            // The result holds only the items from startIdx on. Item i is written to slot i -
            // startIdx.
            T_Data[] values = new T_Data[objValues.Length-startIdx];

            // Assumes a uniform batch. Each element is unboxed with a cast to this type name, so a
            // mixed batch throws InvalidCastException.
            String type = objValues[0].GetType().Name;

            if (ScaleValues)
            {
                for (int i = startIdx; i < objValues.Length; i++)
                {
                    switch (type)
                    {
                        case "Single":
                            {
                                Single ret = (Single)objValues[i];
                                // Single is scaled in double precision and then narrowed back to
                                // Single.
                                ret = Convert.ToSingle(ret * this.ScaleFactor + this.Offset);

                                // The bounds are taken after scaling, so minimum and maximum
                                // describe the stored values.
                                if (ret < Min) Min = ret;
                                if (ret > Max) Max = ret;

                                values[i-startIdx] = (T_Data)(Object)ret;
                            }

                            break;
                        case "Double":
                            {
                                Double ret = (Double)objValues[i];
                                ret = ret * this.ScaleFactor + this.Offset;

                                if (ret < Min) Min = ret;
                                if (ret > Max) Max = ret;

                                values[i- startIdx] = (T_Data)(Object)ret;
                            }
                            break;
                        case "SByte":
                            {
                                // Widening to Int16 before masking sign-extends the value. For
                                // example, sbyte -1 becomes 0xFFFF, and a mask of 0xFF turns it
                                // into 255.
                                Int16 ret = Convert.ToInt16((sbyte)objValues[i]);
                                // The cast keeps the mask's low 16 bits. The default all-ones mask
                                // becomes -1 and leaves the value intact.
                                ret &= (Int16)BitMask;
                                ret = Convert.ToInt16(ret * this.ScaleFactor + this.Offset);
                                if (ret < Min) Min = ret;
                                if (ret > Max) Max = ret;

                                values[i- startIdx] = (T_Data)(Object)ret;
                            }
                            break;
                        case "Int16":
                            {
                                Int16 ret = (Int16)(objValues[i]);
                                ret &= (Int16)BitMask;
                                // Convert.ToInt16 rounds the scaled double to the nearest integer,
                                // with ties to even, and throws OverflowException outside the
                                // Int16 range. For example, 40 * 0.5 + 10 = 30.
                                ret = Convert.ToInt16(ret * this.ScaleFactor + this.Offset);
                                if (ret < Min) Min = ret;
                                if (ret > Max) Max = ret;

                                values[i- startIdx] = (T_Data)(Object)ret;
                            }
                            break;
                        case "Int32":
                            {
                                Int32 ret = (Int32)objValues[i];
                                ret &= (Int32)BitMask;
                                // The same rounding and overflow rules apply here, using the Int32
                                // range.
                                ret = Convert.ToInt32(ret * this.ScaleFactor + this.Offset);
                                if (ret < Min) Min = ret;
                                if (ret > Max) Max = ret;

                                values[i- startIdx] = (T_Data)(Object)ret;
                            }
                            break;
                        case "Boolean":
                            {
                                // With scaling on, true stores ScaleFactor rounded to a byte and
                                // false stores 0. Offset is not added, and a ScaleFactor outside 0
                                // to 255 throws OverflowException.
                                Byte ret = Convert.ToByte((bool)objValues[i] ? ScaleFactor : 0);
                                if (ret < Min) Min = ret;
                                if (ret > Max) Max = ret;

                                values[i- startIdx] = (T_Data)(Object)ret;
                            }
                            break;
                        case "Byte":
                            {
                                Byte ret = (Byte)objValues[i];
                                ret &= (Byte)BitMask;
                                // The result must round into 0 to 255, or Convert.ToByte throws.
                                ret = Convert.ToByte(ret * this.ScaleFactor + this.Offset);
                                if (ret < Min) Min = ret;
                                if (ret > Max) Max = ret;

                                values[i- startIdx] = (T_Data)(Object)ret;
                            }
                            break;
                        case "Int64":
                            {
                                // Int64 is masked as an integer, then scaled as a double, which
                                // also matches the Double storage type chosen by the caller.
                                Double ret = ((Int64)objValues[i] & (Int64)BitMask)  * this.ScaleFactor + this.Offset;
                                if (ret < Min) Min = ret;
                                if (ret > Max) Max = ret;

                                values[i- startIdx] = (T_Data)(Object)ret;
                            }
                            break;
                        case "UInt16":
                            {
                                // The value is masked in its own width before scaling. For
                                // example, UInt16 0x1234 with mask 0xFF gives 0x34 = 52, before
                                // ScaleFactor and Offset are applied.
                                Double ret = Convert.ToDouble(((UInt16)((UInt16)objValues[i] & (UInt16)BitMask) * this.ScaleFactor + this.Offset));
                                if (ret < Min) Min = ret;
                                if (ret > Max) Max = ret;

                                values[i- startIdx] = (T_Data)(Object)ret;
                            }
                            break;
                        case "UInt32":
                            {
                                Double ret = Convert.ToDouble(((UInt32)((UInt32)objValues[i] & (UInt32)BitMask) * this.ScaleFactor + this.Offset));
                                if (ret < Min) Min = ret;
                                if (ret > Max) Max = ret;

                                values[i- startIdx] = (T_Data)(Object)ret;
                            }
                            break;
                        case "UInt64":
                            {
                                // BitMask is already a ulong, so the UInt64 mask needs no cast.
                                Double ret = Convert.ToDouble(((UInt64)objValues[i] & BitMask) * this.ScaleFactor + this.Offset);
                                if (ret < Min) Min = ret;
                                if (ret > Max) Max = ret;

                                values[i- startIdx] = (T_Data)(Object)ret;
                            }
                            break;
                    }
                }
            }
            else
            {
                // Without scaling, each value is only widened to its storage type and compared
                // against the bounds.
                for (int i = startIdx; i < objValues.Length; i++)
                {
                    switch (type)
                    {
                        case "Single":
                            {
                                Single ret = (Single)objValues[i];
                                if (ret < Min) Min = ret;
                                if (ret > Max) Max = ret;

                                values[i- startIdx] = (T_Data)(Object)ret;
                            }
                            break;
                        case "Double":
                            {
                                Double ret = (Double)objValues[i];
                                if (ret < Min) Min = ret;
                                if (ret > Max) Max = ret;

                                values[i- startIdx] = (T_Data)(Object)ret;
                            }
                            break;
                        case "SByte":
                            {
                                // SByte is widened to Int16 to match the Int16 storage type chosen
                                // by the caller.
                                Int16 ret = Convert.ToInt16((sbyte)objValues[i]);
                                if (ret < Min) Min = ret;
                                if (ret > Max) Max = ret;

                                values[i- startIdx] = (T_Data)(Object)ret;
                            }
                            break;
                        case "Int16":
                            {
                                Int16 ret = (Int16)objValues[i];
                                if (ret < Min) Min = ret;
                                if (ret > Max) Max = ret;

                                values[i- startIdx] = (T_Data)(Object)ret;
                            }
                            break;
                        case "Int32":
                            {
                                Int32 ret = (Int32)objValues[i];
                                if (ret < Min) Min = ret;
                                if (ret > Max) Max = ret;

                                values[i- startIdx] = (T_Data)(Object)ret;
                            }
                            break;
                        case "Boolean":
                            {
                                // Convert.ToByte maps false to 0 and true to 1.
                                Byte ret = Convert.ToByte((bool)objValues[i]);
                                if (ret < Min) Min = ret;
                                if (ret > Max) Max = ret;

                                values[i- startIdx] = (T_Data)(Object)ret;
                            }
                            break;
                        case "Byte":
                            {
                                Byte ret = (Byte)objValues[i];
                                if (ret < Min) Min = ret;
                                if (ret > Max) Max = ret;

                                values[i- startIdx] = (T_Data)(Object)ret;
                            }
                            break;
                        case "Int64":
                            {
                                // Integers wider than a double's 53-bit mantissa can lose low
                                // digits in this conversion.
                                Double ret = Convert.ToDouble((Int64)objValues[i]);
                                if (ret < Min) Min = ret;
                                if (ret > Max) Max = ret;

                                values[i- startIdx] = (T_Data)(Object)ret;
                            }
                            break;
                        case "UInt16":
                            {
                                Double ret = Convert.ToDouble((UInt16)objValues[i]);
                                if (ret < Min) Min = ret;
                                if (ret > Max) Max = ret;

                                values[i- startIdx] = (T_Data)(Object)ret;
                            }
                            break;
                        case "UInt32":
                            {

                                Double ret = Convert.ToDouble((UInt32)objValues[i]);
                                if (ret < Min) Min = ret;
                                if (ret > Max) Max = ret;

                                values[i- startIdx] = (T_Data)(Object)ret;
                            }
                            break;
                        case "UInt64":
                            {
                                Double ret = Convert.ToDouble((UInt64)objValues[i]);
                                if (ret < Min) Min = ret;
                                if (ret > Max) Max = ret;

                                values[i- startIdx] = (T_Data)(Object)ret;
                            }
                            break;
                    }
                }
            }

            return values;
        }

        // Convert a plain object array into a typed array that the TdmsWrapper can interpret
        // This can only convert towards specific types
        private T_Data[] ConvertFromObjectArray<T_Data>(object[] objValues, int startIdx)
        {
            // Mirrors the min/max converter step for step, but leaves Min and Max untouched.
            T_Data[] values = new T_Data[objValues.Length-startIdx];


            String type = objValues[0].GetType().Name;

            // ScaleValues is fixed in the constructor, so the whole batch takes one branch.
            if (ScaleValues)
            {
                for (int i = startIdx; i < objValues.Length; i++)
                {
                    switch (type)
                    {
                        case "Single":
                            {
                                Single ret = (Single)objValues[i];
                                ret = Convert.ToSingle(ret * this.ScaleFactor + this.Offset);

                                values[i- startIdx] = (T_Data)(Object)ret;
                            }

                            break;
                        case "Double":
                            {
                                Double ret = (Double)objValues[i];
                                ret = ret * this.ScaleFactor + this.Offset;

                                values[i- startIdx] = (T_Data)(Object)ret;
                            }
                            break;
                        case "SByte":
                            {
                                Int16 ret = Convert.ToInt16((sbyte)objValues[i]);
                                ret &= (Int16)BitMask;
                                // Masking happens before scaling here too, so the same
                                // sign-extension and rounding rules apply.
                                ret = Convert.ToInt16(ret * this.ScaleFactor + this.Offset);

                                values[i- startIdx] = (T_Data)(Object)ret;
                            }
                            break;
                        case "Int16":
                            {
                                Int16 ret = (Int16)objValues[i];
                                ret &= (Int16)BitMask;
                                ret = Convert.ToInt16(ret * this.ScaleFactor + this.Offset);

                                values[i- startIdx] = (T_Data)(Object)ret;
                            }
                            break;
                        case "Int32":
                            {
                                Int32 ret = (Int32)objValues[i];
                                ret &= (Int32)BitMask;
                                ret = Convert.ToInt32(ret * this.ScaleFactor + this.Offset);

                                values[i- startIdx] = (T_Data)(Object)ret;
                            }
                            break;
                        case "Boolean":
                            {
                                // True becomes ScaleFactor as a byte and false becomes 0. Offset
                                // is not applied, which matches the min/max converter.
                                Byte ret = Convert.ToByte((bool)objValues[i] ? ScaleFactor : 0);

                                values[i- startIdx] = (T_Data)(Object)ret;
                            }
                            break;
                        case "Byte":
                            {
                                Byte ret = (Byte)objValues[i];
                                ret &= (Byte)BitMask;
                                ret = Convert.ToByte(ret * this.ScaleFactor + this.Offset);

                                values[i- startIdx] = (T_Data)(Object)ret;
                            }
                            break;
                        case "Int64":
                            {
                                Double ret = ((Int64)objValues[i] & (Int64)BitMask) * this.ScaleFactor + this.Offset;

                                values[i- startIdx] = (T_Data)(Object)ret;
                            }
                            break;
                        case "UInt16":
                            {
                                Double ret = Convert.ToDouble(((UInt16)((UInt16)objValues[i] & (UInt16)BitMask) * this.ScaleFactor + this.Offset));

                                values[i- startIdx] = (T_Data)(Object)ret;
                            }
                            break;
                        case "UInt32":
                            {
                                Double ret = Convert.ToDouble(((UInt32)((UInt32)objValues[i] & (UInt32)BitMask) * this.ScaleFactor + this.Offset));

                                values[i- startIdx] = (T_Data)(Object)ret;
                            }
                            break;
                        case "UInt64":
                            {
                                Double ret = Convert.ToDouble(((UInt64)objValues[i] & BitMask) * this.ScaleFactor + this.Offset);

                                values[i- startIdx] = (T_Data)(Object)ret;
                            }
                            break;
                    }
                }
            }
            else
            {
                // Plain unboxing and widening, with no masking or arithmetic.
                for (int i = startIdx; i < objValues.Length; i++)
                {
                    switch (type)
                    {
                        case "Single":
                            {
                                values[i- startIdx] = (T_Data)(Object)((Single)objValues[i]);
                            }
                            break;
                        case "Double":
                            {
                                values[i- startIdx] = (T_Data)(Object)((Double)objValues[i]);
                            }
                            break;
                        case "SByte":
                            {
                                // Unboxing needs the exact boxed type, so the value is read as
                                // sbyte and then widened.
                                values[i- startIdx] = (T_Data)(Object)Convert.ToInt16((sbyte)objValues[i]);
                            }
                            break;
                        case "Int16":
                            {
                                values[i- startIdx] = (T_Data)(Object)((Int16)objValues[i]);
                            }
                            break;
                        case "Int32":
                            {
                                values[i- startIdx] = (T_Data)(Object)((Int32)objValues[i]);
                            }
                            break;
                        case "Boolean":
                            {
                                // Convert.ToByte maps false to 0 and true to 1.
                                values[i- startIdx] = (T_Data)(Object)Convert.ToByte((bool)objValues[i]);
                            }
                            break;
                        case "Byte":
                            {
                                values[i- startIdx] = (T_Data)(Object)((Byte)objValues[i]);
                            }
                            break;
                        case "Int64":
                            {
                                // The caller routes Int64 and unsigned types to Double storage, so
                                // each is widened to double here.
                                values[i- startIdx] = (T_Data)(Object)Convert.ToDouble((Int64)objValues[i]);
                            }
                            break;
                        case "UInt16":
                            {
                                values[i- startIdx] = (T_Data)(Object)Convert.ToDouble((UInt16)objValues[i]);
                            }
                            break;
                        case "UInt32":
                            {

                                values[i- startIdx] = (T_Data)(Object)Convert.ToDouble((UInt32)objValues[i]);
                            }
                            break;
                        case "UInt64":
                            {
                                values[i- startIdx] = (T_Data)(Object)Convert.ToDouble((UInt64)objValues[i]);
                            }
                            break;
                    }
                }
            }

            return values;
        }


        //-----------------------------------------------------------------------------
        // Set the Unit Property of this channel
        //
        public void SetUnit(String unit)
        {
            // Writes the property named "unit_string". A negative result is turned into a
            // TDMSException.
            var ret = CommonTdms.DDC_SetChannelProperty(Handle , "unit_string", unit);
            if (ret < 0)
            {
                throw new TDMSException(ret, "DDC_setChannelProperty", "Error on setting unit.");
            }
        }

        private void SetMaximum()
        {
            // Writes whatever Max holds at the time of the call. With no tracked values, that is
            // still -double.MaxValue.
            var ret = CommonTdms.DDC_SetChannelProperty(Handle, "maximum", Max);
            if (ret < 0)
            {
                throw new TDMSException(ret, "DDC_setChannelProperty", "Error on setting maximum.");
            }
        }

        private void SetMinimum()
        {
            var ret = CommonTdms.DDC_SetChannelProperty(Handle, "minimum", Min);
            if (ret < 0)
            {
                throw new TDMSException(ret, "DDC_setChannelProperty", "Error on setting minimum.");
            }
        }

        /// <summary>
        /// Meant to be called after the values are added, since both bounds are read only at this
        /// point. The minimum is written first, and a failure throws before the maximum is written.
        /// </summary>
        public virtual void SetMinMax()
        {
            SetMinimum();
            SetMaximum();
        }
        //-----------------------------------------------------------------------------
        // Properties of this Channel
        public Int32 nValueCount
        {
            // Counts values passed to the append calls, including batches from the string and
            // timestamp paths.
            get { return _nValueCount; }
        }

        //-----------------------------------------------------------------------------
        // Close this object and release all memory
        public override void Close()
        {
            // Adds nothing to the base Close.
            base.Close();
        }
    }

}
