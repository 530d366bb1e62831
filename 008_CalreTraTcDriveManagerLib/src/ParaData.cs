/*
 * Models one node in a tree of drive parameters. Each node has a name, localized display names and
 * comments, enum entries, a CLR value type and a bit size and offset relative to its parent. The
 * instance members do three jobs: walk the tree through Parent and Items to build root-first
 * display paths, copy whole subtrees, and format values as grouped decimal and/or hex text. The
 * static helpers convert values to and from byte arrays, pull a bit field out of raw bytes by
 * shifting and masking, and build the inverse masks used to clear a field before it is written.
 * Every instance shares one static NumberFormatInfo, so a group-separator change made through any
 * node affects how all nodes format numbers.
 */
using CalreTra.TcBaseData;
using CalreTra.TcDriveManagerLib.Exceptions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// A node's Parent is fixed at construction, and its children live in Items; absolute bit
    /// positions come from summing BitOffs up this chain (see GetStartBit).
    /// </summary>
    public abstract class ParaData
    {
        /// <summary>
        /// Used to tell whether a requested field covers the whole value (no masking needed) and to
        /// size the masks built in GetMask.
        /// </summary>
        private const int BITS_PER_BYTE = 8;

        /// <summary>
        /// Returns a copy of this node whose Parent is the given node; CopyTo passes the new copy
        /// as parent when it clones each child, so the copied subtree points at new nodes rather
        /// than the source tree.
        /// </summary>
        public abstract ParaData Clone(ParaData parent);

        public ParaData(ParaData parent)
        {
            // Parent may be null, which makes this node a root: GetTopPara, GetDisplayPath and
            // GetStartBit all stop their upward walks at the first null Parent.
            Parent = parent;
            // Items starts empty and is never replaced, since its setter is private, so callers
            // add children to this same list.
            Items = new List<ParaData>();
        }

        public ParaData Parent { get; private set; }
        public List<ParaData> Items { get; private set; }

        /// <summary>
        /// Index, Name, BitSize, BitOffs and ValueType can only be set from inside this assembly,
        /// normally while the parameter description is being loaded.
        /// </summary>
        public int Index { get; internal set; }
        public string Name { get; internal set; }

        private List<NameType> displayNames = new List<NameType>();
        internal string DataTypeStringInFile;

        public List<NameType> DisplayNames
        {
            get { return displayNames; }
        }

        private List<NameType> comments = new List<NameType>();
        public List<NameType> Comments
        {
            get { return comments; }
        }

        /// <summary>
        /// BitSize is the width of the field in bits and BitOffs is its offset in bits from the
        /// parent's start; both are used to mask limits, size hex text and locate bytes.
        /// </summary>
        public int BitSize { get; internal set; }
        public int BitOffs { get; internal set; }

        private List<EnumInfoType> enumInfos = new List<EnumInfoType>();
        public List<EnumInfoType> EnumInfos
        {
            get { return enumInfos; }
        }

        /// <summary>
        /// ValueType decides every type switch below; null makes the limit and default helpers
        /// return null.
        /// </summary>
        public Type ValueType { get; internal set; }
        public bool CanShowValueInHex
        {
            get
            {
                // Only the eight integer types qualify; float, double, bool, string and byte[] all
                // return false, matching the types the hex branch of GetTextNumberGroup can format
                // with an "X" specifier.
                return ValueType != null && (
                    ValueType == typeof(byte) || ValueType == typeof(SByte) ||
                    ValueType == typeof(ushort) || ValueType == typeof(short) || 
                    ValueType == typeof(UInt32) || ValueType == typeof(Int32) || 
                    ValueType == typeof(UInt64) || ValueType == typeof(Int64));
            }
        }

        /// <summary>
        /// Static, so it is one instance shared by every ParaData and subclass; assigning
        /// NumberGroupSeparator on any node changes the separator used by the "N0" formatting of
        /// all nodes.
        /// </summary>
        protected static NumberFormatInfo nfi = new NumberFormatInfo();
        /// <summary>
        /// When false, GetTextNumberGroup falls back to plain ToString(), which formats with the
        /// current culture rather than nfi.
        /// </summary>
        protected bool useGroupSeparator = true;
        /// <summary>
        /// A new NumberFormatInfo is culture-invariant, so the separator starts as ","; setting it
        /// writes straight to the shared static nfi.
        /// </summary>
        internal string NumberGroupSeparator    // default ","
        {
            get { return nfi.NumberGroupSeparator; }
            set { nfi.NumberGroupSeparator = value; }
        }

        /// <summary>
        /// Decides whether GetEnumText appends the raw enum value in parentheses;
        /// LookupEnumInfoType compares against that same text, so both depend on this flag
        /// together.
        /// </summary>
        private bool showEnumInText = true;

        // clone this object
        protected void CopyTo(ParaData target)
        {
            // Copies scalar fields directly and deep-copies every list by cloning each element, so
            // later edits to the copy's names, comments or enum entries do not reach the source.
            target.Index = this.Index;
            // Name must be non-null here, because String.Copy throws ArgumentNullException on
            // null.
            target.Name = String.Copy(this.Name);
            foreach (NameType n in this.DisplayNames)
            {
                target.DisplayNames.Add(n.Clone());
            }

            foreach (NameType n in this.Comments)
            {
                target.Comments.Add(n.Clone());
            }

            target.BitSize = this.BitSize;
            target.BitOffs = this.BitOffs;

            foreach (EnumInfoType n in this.EnumInfos)
            {
                target.EnumInfos.Add(n.Clone());
            }

            // Strings and Type objects are immutable, so sharing these references between source
            // and copy is enough.
            target.DataTypeStringInFile = this.DataTypeStringInFile;
            target.ValueType = this.ValueType;

            // Children are cloned last with target as their parent, so each node in the copied
            // subtree gets its Parent from the recursive Clone call and not from the source tree.
            foreach (ParaData n in this.Items)
            {
                target.Items.Add(n.Clone(target));
            }
        }

        /// <summary>
        /// Follows Parent links until one is null and returns that node; a node with no parent
        /// returns itself.
        /// </summary>
        public ParaData GetTopPara()
        {
            ParaData paraData = this;
            while (paraData.Parent != null)
            {
                paraData = paraData.Parent;
            }
            return paraData;
        }

        /// <summary>
        /// Returns the display name for the culture id when Extra.GetCultureNameType finds one,
        /// otherwise the plain Name; an empty DisplayNames list skips the lookup and also falls
        /// back to Name.
        /// </summary>
        public string GetCultureName(int cultureId)
        {
            string resultName = Name;
            if (this.DisplayNames != null && this.DisplayNames.Count > 0)
            {
                NameType nameType = Extra.GetCultureNameType(this.DisplayNames.ToArray(), cultureId);
                if (nameType != null)
                {
                    resultName = nameType.Value;
                }
            }
            return resultName;
        }

        /// <summary>
        /// Builds the path from the root down, using the culture's LCID at every level; for example
        /// Speed under Motor under Drive gives "Drive / Motor / Speed".
        /// </summary>
        public string GetDisplayPath(CultureInfo culture)
        {
            string path = GetCultureName(culture.LCID);

            ParaData parent = this.Parent;
            while (parent != null)
            {
                // Each ancestor is prepended, so the walk runs upward while the text still reads
                // root first.
                path = parent.GetCultureName(culture.LCID) + " / " + path;
                parent = parent.Parent;
            }

            return path;
        }

        /// <summary>
        /// Returns the smallest or largest value that fits in BitSize bits of the integer
        /// ValueType, as a boxed value of that type. Float and double return the full range of
        /// their type; string, bool and other types return null.
        /// </summary>
        protected object GetLimitValueDependsOnValueType(bool bIsMinValue)
        {
            if (ValueType == null)
            {
                return null;
            }

            object objPara = null;
            if (ValueType == typeof(byte))
            {
                // The mask keeps the low BitSize bits; for example BitSize 4 gives 0x0F, so the
                // max is 255 & 0x0F = 15 and the min is 0 & 0x0F = 0.
                byte mask = 0;  // bit mask to cut down the unnecessary high bits
                for (int nBitIdx = 0; nBitIdx < BitSize; nBitIdx++)
                {
                    mask |= (byte)((1) << nBitIdx);
                }

                objPara = bIsMinValue ? (byte)(byte.MinValue & mask) : (byte)(byte.MaxValue & mask);
            }
            else if (ValueType == typeof(sbyte))
            {
                sbyte mask = 0;  // bit mask to cut down the unnecessary high bits
                for (int nBitIdx = 0; nBitIdx < BitSize; nBitIdx++)
                {
                    mask |= (sbyte)((1) << (int)nBitIdx);
                }

                objPara = bIsMinValue ? (sbyte)(sbyte.MinValue & mask) : (sbyte)(sbyte.MaxValue & mask); ;
            }
            else if (ValueType == typeof(ushort))
            {
                ushort mask = 0;
                for (int nBitIdx = 0; nBitIdx < BitSize; nBitIdx++)
                {
                    mask |= (ushort)((1) << nBitIdx);
                }

                // Example for ushort with BitSize 12: the mask is 0x0FFF, so the max is 65535 &
                // 0x0FFF = 4095.
                objPara = bIsMinValue ? (ushort)(ushort.MinValue & mask) : (ushort)(ushort.MaxValue & mask);
            }
            else if (ValueType == typeof(short))
            {
                short mask = 0;
                for (int nBitIdx = 0; nBitIdx < BitSize; nBitIdx++)
                {
                    mask |= (short)((1) << nBitIdx);
                }

                objPara = bIsMinValue ? (short)(short.MinValue & mask) : (short)(short.MaxValue & mask);
            }
            else if (ValueType == typeof(uint))
            {
                uint mask = 0;
                for (int nBitIdx = 0; nBitIdx < BitSize; nBitIdx++)
                {
                    mask |= (uint)((1) << nBitIdx);
                }

                // When BitSize is 0 the loop does not run, the mask stays 0 and both limits come
                // out as 0.
                objPara = bIsMinValue ? (uint)(uint.MinValue & mask) : (uint)(uint.MaxValue & mask);
            }
            else if (ValueType == typeof(int))
            {
                int mask = 0;
                for (int nBitIdx = 0; nBitIdx < BitSize; nBitIdx++)
                {
                    mask |= ((1) << nBitIdx);
                }
               
                objPara = bIsMinValue ? (int)(int.MinValue & mask) : (int)(int.MaxValue & mask);
            }
            else if (ValueType == typeof(ulong))
            {
                ulong mask = 0;
                for (int nBitIdx = 0; nBitIdx < BitSize; nBitIdx++)
                {
                    // The 1 is cast to ulong before the shift; an int literal shifted by 32 or
                    // more would wrap around, because C# only uses the low five bits of the shift
                    // count for int.
                    ulong bit = (ulong)((ulong)1 << nBitIdx);
                    mask |= bit;
                }

                objPara = bIsMinValue ? (ulong)(ulong.MinValue & mask) : (ulong)(ulong.MaxValue & mask);
            }
            else if (ValueType == typeof(long))
            {
                long mask = 0;
                for (int nBitIdx = 0; nBitIdx < BitSize; nBitIdx++)
                {
                    // As in the ulong branch, shifting a long keeps bits 32 to 63 reachable.
                    long bit = (long)((long)1 << (int)nBitIdx);
                    mask |= bit;
                }

                objPara = bIsMinValue ? (long)(long.MinValue & mask) : (long)(long.MaxValue & mask);
            }
            else if (ValueType == typeof(float))
            {
                // Floating-point types ignore BitSize and use their full range.
                objPara = bIsMinValue ? (float)(float.MinValue) : (float)(float.MaxValue);
            }
            else if (ValueType == typeof(double))
            {
                objPara = bIsMinValue ? (double)(double.MinValue) : (double)(double.MaxValue);
            }

            return objPara;
        }

        /// <summary>
        /// Returns a boxed zero of ValueType, or an empty string for string; bool, byte[] and any
        /// other type give null, as does a null ValueType.
        /// </summary>
        protected object GetDefaultValueDependsOnValueType()
        {
            if (ValueType == null)
            {
                return null;
            }

            object objPara = null;
            if (ValueType == typeof(byte))
            {
                objPara = (byte)(0);
            }
            else if (ValueType == typeof(sbyte))
            {
                objPara = (sbyte)(0);
            }
            else if (ValueType == typeof(ushort))
            {
                objPara = (ushort)(0);
            }
            else if (ValueType == typeof(short))
            {
                objPara = (short)(0);
            }
            else if (ValueType == typeof(uint))
            {
                objPara = (uint)(0);
            }
            else if (ValueType == typeof(int))
            {
                objPara = (int)(0);
            }
            else if (ValueType == typeof(ulong))
            {
                objPara = (ulong)(0);
            }
            else if (ValueType == typeof(long))
            {
                objPara = (long)(0);
            }
            else if (ValueType == typeof(float))
            {
                objPara = (float)(0f);
            }
            else if (ValueType == typeof(double))
            {
                objPara = (double)(0d);
            }
            else if (ValueType == typeof(string))
            {
                objPara = (string)(string.Empty);
            }
            return objPara;
        }

        /// <summary>
        /// Formats an integer value as decimal text with the shared group separator, and can also
        /// add or substitute a zero-padded hex form sized from BitSize; non-integer values keep
        /// their ToString() text in decimal mode.
        /// </summary>
        internal virtual string GetTextNumberGroup(object valueObj, DisplayMode displayMode)
        {
            // This is the fallback text for types not matched below, such as float, double or
            // string, and for every type when grouping is off.
            string resultText = valueObj.ToString();
            if (useGroupSeparator)
            {
                // Each check tests the exact runtime type, so a value boxed as a different type
                // than ValueType is formatted by its own type; "N0" means group separators and no
                // decimals, e.g. 1234567 becomes "1,234,567".
                if (valueObj.GetType() == typeof(sbyte))
                {
                    resultText = ((sbyte)valueObj).ToString("N0", nfi);
                }
                if (valueObj.GetType() == typeof(short))
                {
                    resultText = ((short)valueObj).ToString("N0", nfi);
                }
                if (valueObj.GetType() == typeof(int))
                {
                    resultText = ((int)valueObj).ToString("N0", nfi);
                }
                if (valueObj.GetType() == typeof(long))
                {
                    resultText = ((long)valueObj).ToString("N0", nfi);
                }
                if (valueObj.GetType() == typeof(byte))
                {
                    resultText = ((byte)valueObj).ToString("N0", nfi);
                }
                if (valueObj.GetType() == typeof(ushort))
                {
                    resultText = ((ushort)valueObj).ToString("N0", nfi);
                }
                if (valueObj.GetType() == typeof(uint))
                {
                    resultText = ((uint)valueObj).ToString("N0", nfi);
                }
                if (valueObj.GetType() == typeof(ulong))
                {
                    resultText = ((ulong)valueObj).ToString("N0", nfi);
                }
            }
            if (displayMode == DisplayMode.Hex || displayMode == DisplayMode.DecAndHex)
            {
                // One hex digit covers 4 bits, so BitSize 12 gives width 3 and BitSize 10 also
                // gives 3, because 2.5 rounds up.
                int hexWidth = (int)Math.Ceiling(((double)BitSize / 4)); // hex text width = ceiling(bitsize/4)
                string hexFormat = String.Format("X{0}", hexWidth);
                // Builds a format such as "{0:X3}", so the value 0xABC with BitSize 12 prints as
                // "0xABC" and the value 5 prints as "0x005".
                string hexText = String.Format("0x{0:" + hexFormat + "}", valueObj);
                if (displayMode == DisplayMode.Hex)
                {
                    return hexText;
                }
                else if (displayMode == DisplayMode.DecAndHex)
                {
                    // DecAndHex joins the decimal and hex forms with no space, e.g. "2,748(0xABC)"
                    // for 2748 with BitSize 12.
                    return String.Format("{0}({1})", resultText, hexText);
                }
            }

            return resultText;
        }

        /// <summary>
        /// Gets the localized text for the entry, then appends the raw enum value in parentheses,
        /// e.g. "Off (0)", while showEnumInText is true.
        /// </summary>
        public string GetEnumText(EnumInfoType enuminfotype, int nCulture)
        {
            string enumText = Extra.GetCultureName(enuminfotype.Text, nCulture);
            if (!showEnumInText)
            {
                return enumText;
            }
            return String.Format("{1} ({0})", enuminfotype.Enum, enumText);
        }

        /// <summary>
        /// Matches the user-visible text produced by GetEnumText for the same culture, ignoring
        /// case, and returns the first matching entry, or null when nothing matches or the list is
        /// empty.
        /// </summary>
        public EnumInfoType LookupEnumInfoType(string text, int nCulture)
        {
            if (this.EnumInfos != null && this.EnumInfos.Count > 0)
            {
                foreach (EnumInfoType e in this.EnumInfos)
                {
                    // Because the comparison uses the full formatted text, input such as "off (0)"
                    // matches while plain "Off" does not as long as the enum value is shown.
                    if (String.Compare(GetEnumText(e, nCulture), text, true) == 0)
                    {
                        return e;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Integer division drops the bit remainder, so a start bit of 19 gives byte 2.
        /// </summary>
        public static int GetStartByte(ParaData para, ParaData relativePara)
        {
            return GetStartBit(para, relativePara) / 8; //bit/8=byte
        }

        /// <summary>
        /// Adds this node's BitOffs to those of each ancestor below relativePara, leaving out
        /// relativePara's own offset. Example: a node with BitOffs 3 under a parent with BitOffs
        /// 16, whose parent is relativePara, starts at bit 19. If relativePara is null or not an
        /// ancestor, the sum runs all the way to the root.
        /// </summary>
        public static int GetStartBit(ParaData para, ParaData relativePara)
        {
            int nStartBit = para.BitOffs;
            ParaData parentPara = para.Parent;
            while (parentPara != null && parentPara != relativePara)
            {
                nStartBit += parentPara.BitOffs;
                parentPara = parentPara.Parent;
            }
            return nStartBit;
        }

        /// <summary>
        /// Converts a boxed value of valueType into its raw bytes; a null value, a null type or an
        /// unsupported type returns null. The cast must match valueType exactly, or unboxing throws
        /// InvalidCastException, which is passed on to the caller.
        /// </summary>
        public static byte[] GetByteArrFromValue(object valueObj, Type valueType, Encoding encoding)
        {
            byte[] byteArr = null;
            try
            {
                if (valueObj != null && valueType != null)
                {
                    if (valueType == typeof(bool))
                    {
                        // BitConverter writes multi-byte values in the machine's byte order, which
                        // GetValueFromByteArr also uses when reading them back; a bool becomes one
                        // byte.
                        byteArr = BitConverter.GetBytes((bool)valueObj);
                    }
                    else if (valueType == typeof(byte))
                    {
                        byteArr = new byte[1];
                        byteArr[0] = (byte)valueObj;
                    }
                    else if (valueType == typeof(SByte))
                    {
                        byteArr = new byte[1];
                        // The cast keeps the bit pattern, so -1 is stored as 0xFF.
                        byteArr[0] = (byte)(SByte)valueObj;
                    }
                    else if (valueType == typeof(UInt16))
                    {
                        byteArr = BitConverter.GetBytes((UInt16)valueObj);
                    }
                    else if (valueType == typeof(short))
                    {
                        byteArr = BitConverter.GetBytes((Int16)valueObj);
                    }
                    else if (valueType == typeof(UInt32))
                    {
                        byteArr = BitConverter.GetBytes((UInt32)valueObj);
                    }
                    else if (valueType == typeof(Int32))
                    {
                        byteArr = BitConverter.GetBytes((Int32)valueObj);
                    }
                    else if (valueType == typeof(UInt64))
                    {
                        byteArr = BitConverter.GetBytes((UInt64)valueObj);
                    }
                    else if (valueType == typeof(Int64))
                    {
                        byteArr = BitConverter.GetBytes((Int64)valueObj);
                    }
                    else if (valueType == typeof(float))
                    {
                        byteArr = BitConverter.GetBytes((float)valueObj);
                    }
                    else if (valueType == typeof(double))
                    {
                        byteArr = BitConverter.GetBytes((double)valueObj);
                    }
                    else if (valueType == typeof(string))
                    {
                        // Strings are encoded with the caller's Encoding, so the array length
                        // depends on the text and the encoding.
                        byteArr = encoding.GetBytes((string)valueObj);
                    }
                    else if (valueType == typeof(byte[]))
                    {
                        // The caller's own array is returned, so changes to the result also change
                        // valueObj.
                        byteArr = (byte[])valueObj;
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }

            return byteArr;
        }

        /// <summary>
        /// Reads a value of valueType from raw bytes, keeping only nBitSize bits starting at bit
        /// nBitsOff for the integer types and bool. Input shorter than the type is zero-padded
        /// first. Input longer than the type, or any other exception, ends in the catch below and
        /// makes the method return null.
        /// </summary>
        public static object GetValueFromByteArr(byte[] byteArr, Type valueType, Encoding encoding, int nBitsOff, int nBitSize)
        {
            object valueObj = null;
            try
            {
                if (byteArr != null && valueType != null)
                {
                    if (valueType == typeof(bool) || valueType == typeof(byte))
                    {
                        const int SIZE = 1;
                        // Pads byteArr up to the type's size so BitConverter and byteArr[0] have
                        // enough bytes, and throws when the array is longer than the type.
                        CheckAndConcatByteArr(ref byteArr, SIZE, valueType);
                        byte filter = byteArr[0];
                        // Moves the field down to bit 0; e.g. 0xB4 shifted right by 2 is 0x2D.
                        byte value = nBitsOff > 0 ? (byte)(filter >> nBitsOff) : (byte)filter;
                        // The mask step is skipped only when the field is exactly as wide as the
                        // type; with nBitSize 3 the mask is 0b111, so 0x2D & 7 = 5.
                        if (nBitSize != (SIZE * BITS_PER_BYTE))
                        {
                            byte mask = 0;

                            for (int nBitIdx = 0; nBitIdx < nBitSize; nBitIdx++)
                            {
                                mask |= (byte)((1) << nBitIdx);
                            }

                            value &= mask;
                        }

                        if (valueType == typeof(bool))
                        {
                            // Any non-zero field value becomes true, so a multi-bit field reads as
                            // true when any of its bits is set.
                            valueObj = Convert.ToBoolean(value);
                        }
                        else
                        {
                            valueObj = value;
                        }
                    }
                    else if (valueType == typeof(UInt16))
                    {
                        const int SIZE = 2;
                        CheckAndConcatByteArr(ref byteArr, SIZE, valueType);
                        UInt16 filter = BitConverter.ToUInt16(byteArr, 0);
                        UInt16 value = nBitsOff > 0 ? (UInt16)(filter >> nBitsOff) : (UInt16)filter;
                        if (nBitSize != (SIZE * BITS_PER_BYTE))
                        {
                            UInt16 mask = 0;

                            for (int nBitIdx = 0; nBitIdx < nBitSize; nBitIdx++)
                            {
                                mask |= (UInt16)((1) << nBitIdx);
                            }

                            value &= mask;
                        }

                        valueObj = value;
                    }
                    else if (valueType == typeof(UInt32))
                    {
                        const int SIZE = 4;
                        CheckAndConcatByteArr(ref byteArr, SIZE, valueType);
                        UInt32 filter = BitConverter.ToUInt32(byteArr, 0);
                        UInt32 value = nBitsOff > 0 ? (UInt32)(filter >> nBitsOff) : (UInt32)filter;
                        if (nBitSize != (SIZE * BITS_PER_BYTE))
                        {
                            UInt32 mask = 0;

                            for (int nBitIdx = 0; nBitIdx < nBitSize; nBitIdx++)
                            {
                                mask |= (UInt32)((1) << nBitIdx);
                            }

                            value &= mask;
                        }

                        valueObj = value;
                    }
                    else if (valueType == typeof(UInt64))
                    {
                        const int SIZE = 8;
                        CheckAndConcatByteArr(ref byteArr, SIZE, valueType);
                        UInt64 filter = BitConverter.ToUInt64(byteArr, 0);
                        UInt64 value = nBitsOff > 0 ? (UInt64)(filter >> nBitsOff) : (UInt64)filter;
                        if (nBitSize != (SIZE * BITS_PER_BYTE))
                        {
                            UInt64 mask = 0;

                            for (int nBitIdx = 0; nBitIdx < nBitSize; nBitIdx++)
                            {
                                UInt64 bit = (UInt64)((UInt64)1 << nBitIdx);
                                mask |= bit;
                            }

                            value &= mask;
                        }

                        valueObj = value;
                    }
                    else if (valueType == typeof(SByte))
                    {
                        const int SIZE = 1;
                        CheckAndConcatByteArr(ref byteArr, SIZE, valueType);
                        SByte filter = (SByte)byteArr[0];
                        // For signed types the right shift copies the sign bit downward, and the
                        // later mask clears every bit above the field, so a partial field always
                        // comes back as a non-negative number.
                        SByte value = nBitsOff > 0 ? (SByte)(filter >> nBitsOff) : (SByte)filter;
                        if (nBitSize != (SIZE * BITS_PER_BYTE))
                        {
                            SByte mask = 0;

                            for (int nBitIdx = 0; nBitIdx < nBitSize; nBitIdx++)
                            {
                                mask |= (SByte)((1) << nBitIdx);
                            }

                            value &= mask;
                        }

                        valueObj = value;
                    }
                    else if (valueType == typeof(short))
                    {
                        const int SIZE = 2;
                        CheckAndConcatByteArr(ref byteArr, SIZE, valueType);
                        Int16 filter = BitConverter.ToInt16(byteArr, 0);
                        Int16 value = nBitsOff > 0 ? (Int16)(filter >> nBitsOff) : (Int16)filter;
                        if (nBitSize != (SIZE * BITS_PER_BYTE))
                        {
                            Int16 mask = 0;

                            for (int nBitIdx = 0; nBitIdx < nBitSize; nBitIdx++)
                            {
                                mask |= (Int16)((1) << nBitIdx);
                            }

                            value &= mask;
                        }

                        valueObj = value;
                    }
                    else if (valueType == typeof(Int32))
                    {
                        const int SIZE = 4;
                        CheckAndConcatByteArr(ref byteArr, SIZE, valueType);
                        Int32 filter = BitConverter.ToInt32(byteArr, 0);
                        Int32 value = nBitsOff > 0 ? (Int32)(filter >> nBitsOff) : (Int32)filter;
                        if (nBitSize != (SIZE * BITS_PER_BYTE))
                        {
                            Int32 mask = 0;

                            for (int nBitIdx = 0; nBitIdx < nBitSize; nBitIdx++)
                            {
                                mask |= ((1) << nBitIdx);
                            }

                            value &= mask;
                        }

                        valueObj = value;
                    }
                    else if (valueType == typeof(float))
                    {
                        const int SIZE = 4;
                        CheckAndConcatByteArr(ref byteArr, SIZE, valueType);
                        // Floating-point values are read whole from byte 0, and nBitsOff and
                        // nBitSize are ignored.
                        valueObj = BitConverter.ToSingle(byteArr, 0);
                    }
                    else if (valueType == typeof(Int64))
                    {
                        const int SIZE = 8;
                        CheckAndConcatByteArr(ref byteArr, SIZE, valueType);
                        Int64 filter = BitConverter.ToInt64(byteArr, 0);
                        Int64 value = nBitsOff > 0 ? (Int64)(filter >> nBitsOff) : (Int64)filter;
                        if (nBitSize != (SIZE * BITS_PER_BYTE))
                        {
                            Int64 mask = 0;

                            for (int nBitIdx = 0; nBitIdx < nBitSize; nBitIdx++)
                            {
                                Int64 bit = (Int64)((Int64)1 << nBitIdx);
                                mask |= bit;
                            }

                            value &= mask;
                        }

                        valueObj = value;
                    }
                    else if (valueType == typeof(double))
                    {
                        const int SIZE = 8;
                        CheckAndConcatByteArr(ref byteArr, SIZE, valueType);
                        valueObj = BitConverter.ToDouble(byteArr, 0);
                    }
                    else if (valueType == typeof(string))
                    {
                        // Strings and byte arrays take the whole input and ignore the bit
                        // arguments.
                        valueObj = Extra.ConvertByteArrayToString(byteArr, encoding);
                    }
                    else if (valueType == typeof(byte[]))
                    {
                        // The input array itself is returned, not a copy.
                        valueObj = byteArr;
                    }
                }
            }
            catch (Exception)
            {
            }
            // The catch above swallows every exception, including DMNotSupportedException from the
            // length check, so callers only see null and must treat null as a failed read.
            return valueObj;
        }

        /// <summary>
        /// fill the extra byte 1 by 1
        /// </summary>
        internal static void CheckAndConcatByteArr(ref byte[] byteArr, int tSize, Type valueType)
        {
            // Replaces the caller's array with one that is exactly tSize bytes long, padding the
            // end with zeros; e.g. [0x34, 0x12] for a UInt32 becomes [0x34, 0x12, 0x00, 0x00]. An
            // array longer than the type cannot be narrowed and throws instead.
            if (byteArr.Length > tSize)
            {
                throw new DMNotSupportedException(String.Format("ByteArr length should not be larger than {0}, because the value type is {1}.", tSize, valueType.ToString()));
            }

            // A new array is built even when no padding is needed, so the caller's variable always
            // refers to a fresh array after the call.
            List<byte> newByteArr = new List<byte>();
            newByteArr.AddRange(byteArr);
            for (int i = byteArr.Length; i < tSize; i++)
            {
                newByteArr.Add(0);
            }
            byteArr = newByteArr.ToArray();
        }

        /// <summary>
        /// Returns a mask of type T with zeros over bits nStartBit to nStartBit + nBitSize - 1 and
        /// ones everywhere else, for ANDing away a field before new bits are ORed in. Example: a
        /// byte with start 2 and size 3 clears bits 2 to 4, giving 0b11100011 = 0xE3.
        /// </summary>
        internal static T GetMask<T>(int nStartBit, int nBitSize) where T : struct
        {
            int bitsPerType = 0;
            // Bits at or above sumBit keep their value; when sumBit exceeds the type's width,
            // every bit from nStartBit upward is cleared.
            int sumBit = nStartBit + nBitSize;
            if (typeof(T) == typeof(byte))
            {
                byte mask = 0;
                bitsPerType = BITS_PER_BYTE;
                for (int i = 0; i < bitsPerType; i++)
                {
                    // AND with 0 and OR with 1 ==> 1= keep original data, 0= drop data
                    if (i >= nStartBit && i < sumBit)
                    {
                        // drop data
                        mask |= (byte)((0) << i);
                    }
                    else
                    {
                        // keep original data
                        mask |= (byte)((1) << i);
                    }
                }
                // T equals the type of mask here, so ChangeType only reboxes the value before the
                // cast back to T.
                return (T)Convert.ChangeType(mask, typeof(T));
            }
            else if (typeof(T) == typeof(UInt16))
            {
                UInt16 mask = 0;
                bitsPerType = BITS_PER_BYTE * 2;
                for (int i = 0; i < bitsPerType; i++)
                {
                    // AND with 0 and OR with 1 ==> 1= keep original data, 0= drop data
                    if (i >= nStartBit && i < sumBit)
                    {
                        // drop data
                        mask |= (UInt16)((0) << i);
                    }
                    else
                    {
                        // keep original data
                        mask |= (UInt16)((1) << i);
                    }
                }
                return (T)Convert.ChangeType(mask, typeof(T));
            }
            else if (typeof(T) == typeof(UInt32))
            {
                UInt32 mask = 0;
                bitsPerType = BITS_PER_BYTE * 4;
                for (int i = 0; i < bitsPerType; i++)
                {
                    // AND with 0 and OR with 1 ==> 1= keep original data, 0= drop data
                    if (i >= nStartBit && i < sumBit)
                    {
                        // drop data
                        mask |= (UInt32)((0) << i);
                    }
                    else
                    {
                        // keep original data
                        mask |= (UInt32)((1) << i);
                    }
                }
                return (T)Convert.ChangeType(mask, typeof(T));
            }
            else if (typeof(T) == typeof(UInt64))
            {
                UInt64 mask = 0;
                bitsPerType = BITS_PER_BYTE * 8;
                for (int i = 0; i < bitsPerType; i++)
                {
                    // AND with 0 and OR with 1 ==> 1= keep original data, 0= drop data
                    if (i >= nStartBit && i < sumBit)
                    {
                        // drop data
                        mask |= (UInt64)((UInt64)0 << i);
                    }
                    else
                    {
                        // keep original data
                        mask |= (UInt64)((UInt64)1 << i);
                    }
                }
                // The 1 is cast to UInt64 before shifting so bits 32 to 63 can be set; an int
                // shift would wrap at 32.
                return (T)Convert.ChangeType(mask, typeof(T));
            }
            else if (typeof(T) == typeof(sbyte))
            {
                sbyte mask = 0;
                bitsPerType = BITS_PER_BYTE;
                for (int i = 0; i < bitsPerType; i++)
                {
                    // AND with 0 and OR with 1 ==> 1= keep original data, 0= drop data
                    if (i >= nStartBit && i < sumBit)
                    {
                        // drop data
                        mask |= (sbyte)((0) << i);
                    }
                    else
                    {
                        // keep original data
                        mask |= (sbyte)((1) << i);
                    }
                }
                return (T)Convert.ChangeType(mask, typeof(T));
            }
            else if (typeof(T) == typeof(Int16))
            {
                Int16 mask = 0;
                bitsPerType = BITS_PER_BYTE * 2;
                for (int i = 0; i < bitsPerType; i++)
                {
                    // AND with 0 and OR with 1 ==> 1= keep original data, 0= drop data
                    if (i >= nStartBit && i < sumBit)
                    {
                        // drop data
                        mask |= (Int16)((0) << i);
                    }
                    else
                    {
                        // keep original data
                        mask |= (Int16)((1) << i);
                    }
                }
                return (T)Convert.ChangeType(mask, typeof(T));
            }
            else if (typeof(T) == typeof(Int32))
            {
                Int32 mask = 0;
                bitsPerType = BITS_PER_BYTE * 4;
                for (int i = 0; i < bitsPerType; i++)
                {
                    // AND with 0 and OR with 1 ==> 1= keep original data, 0= drop data
                    if (i >= nStartBit && i < sumBit)
                    {
                        // drop data
                        mask |= (Int32)((0) << i);
                    }
                    else
                    {
                        // keep original data
                        mask |= (Int32)((1) << i);
                    }
                }
                return (T)Convert.ChangeType(mask, typeof(T));
            }
            else if (typeof(T) == typeof(Int64))
            {
                Int64 mask = 0;
                bitsPerType = BITS_PER_BYTE * 8;
                for (int i = 0; i < bitsPerType; i++)
                {
                    // tmp holds the single bit for this position, either 0 for a cleared bit or 1
                    // << i, before it is ORed in.
                    Int64 tmp = 0;
                    // AND with 0 and OR with 1 ==> 1= keep original data, 0= drop data
                    if (i >= nStartBit && i < sumBit)
                    {
                        // drop data
                        tmp = (Int64)((Int64)0 << i);
                    }
                    else
                    {
                        // keep original data
                        tmp = (Int64)((Int64)1 << i);
                    }
                    mask |= tmp;
                }
                return (T)Convert.ChangeType(mask, typeof(T));
            }

            // Any T other than the eight integer types gets default(T), a mask of all zeros, which
            // would clear every bit it is ANDed with.
            return default(T);
        }
    }
}
