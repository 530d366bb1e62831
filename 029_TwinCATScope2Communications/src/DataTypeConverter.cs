/*
 * Translates the scope's own Scope2DataType to and from the other type descriptions used around
 * it: .NET Type and TypeCode, ADS data type ids, TwinCAT type names, type GUIDs and raw byte
 * sizes. It also offers helpers for byte size, default-value conversion, element selection from
 * typed arrays and XML type descriptions. String types are not single enum members: GetStringType
 * packs a maximum length into the value above STRING_VAR, and StringLength unpacks it. Size,
 * FromSize, GetTcTypeName, FromString, IsString and the GUID parsing all rely on that encoding, so
 * it must stay consistent across them. Every member is static and keeps no state, so calls can be
 * made in any order.
 */
using System;
using System.Text.RegularExpressions;

using TwinCAT.Ads;

namespace TwinCAT.Scope2.Communications {
    public static class DataTypeConverter {

        /// <summary>
        /// Converts the data type of a scope signal to the c# type
        /// </summary>
        public static System.Type Scope2ToType(Scope2DataType inType) {
            // The switch handles fixed values first. Packed string types have no case of their own
            // and are caught by the range test in the default branch.
            switch (inType) {
                case Scope2DataType.BIT:
                    return typeof(bool);
                case Scope2DataType.INT16:
                    return typeof(Int16);
                case Scope2DataType.INT32:
                    return typeof(Int32);
                case Scope2DataType.INT64:
                    return typeof(Int64);
                case Scope2DataType.INT8:
                    return typeof(Int16);
                case Scope2DataType.REAL32:
                    return typeof(Single);
                case Scope2DataType.REAL64:
                    return typeof(Double);
                case Scope2DataType.UINT16:
                    return typeof(UInt16);
                case Scope2DataType.UINT32:
                    return typeof(UInt32);
                case Scope2DataType.UINT64:
                    return typeof(UInt64);
                case Scope2DataType.UINT8:
                    return typeof(UInt16);
                case Scope2DataType.BIT_ARRAY_8:
                    return typeof(UInt16);
                default:
                    // Any value at or above STRING_VAR is a string type with its length packed
                    // into the upper bits, so one comparison covers every length; for example,
                    // GetStringType(80) lies above STRING_VAR and maps to String.
                    if ((UInt32)inType >= (UInt32)Scope2DataType.STRING_VAR) {
                        return typeof(String);
                    }
                    // Reached for VOID and for any other value below STRING_VAR that is not listed
                    // above; callers get null rather than a type.
                    return null;
            }
        }

        /// <summary>
        /// Each numeric scope type maps to the ADS id of the same width and signedness, and
        /// BIT_ARRAY_8 is carried as one unsigned byte. Strings, images and any unlisted value fall
        /// to ADST_VOID, so they cannot be recovered by AdsToScope2Datatype.
        /// </summary>
        public static AdsDatatypeId Scope2ToAdsDatatype(Scope2DataType inType) {
            switch (inType) {
                case Scope2DataType.VOID:
                    return AdsDatatypeId.ADST_VOID;
                case Scope2DataType.BIT:
                    return AdsDatatypeId.ADST_BIT;
                case Scope2DataType.INT16:
                    return AdsDatatypeId.ADST_INT16;
                case Scope2DataType.INT32:
                    return AdsDatatypeId.ADST_INT32;
                case Scope2DataType.INT64:
                    return AdsDatatypeId.ADST_INT64;
                case Scope2DataType.INT8:
                    return AdsDatatypeId.ADST_INT8;
                case Scope2DataType.REAL32:
                    return AdsDatatypeId.ADST_REAL32;
                case Scope2DataType.REAL64:
                    return AdsDatatypeId.ADST_REAL64;
                case Scope2DataType.UINT16:
                    return AdsDatatypeId.ADST_UINT16;
                case Scope2DataType.UINT32:
                    return AdsDatatypeId.ADST_UINT32;
                case Scope2DataType.UINT64:
                    return AdsDatatypeId.ADST_UINT64;
                case Scope2DataType.UINT8:
                    return AdsDatatypeId.ADST_UINT8;
                case Scope2DataType.BIT_ARRAY_8:
                    return AdsDatatypeId.ADST_UINT8;
                default:
                    return AdsDatatypeId.ADST_VOID;
            }
        }

        /// <summary>
        /// Reverse of Scope2ToAdsDatatype for numeric ids. ADS ids with no scope counterpart here
        /// (REAL80, STRING, WSTRING, MAXTYPES) yield VOID, so an ADS string never becomes a scope
        /// string type through this path.
        /// </summary>
        public static Scope2DataType AdsToScope2Datatype(AdsDatatypeId inType) {
            switch (inType) {
                case AdsDatatypeId.ADST_BIT:
                    return Scope2DataType.BIT;
                case AdsDatatypeId.ADST_INT16:
                    return Scope2DataType.INT16;
                case AdsDatatypeId.ADST_INT32:
                    return Scope2DataType.INT32;
                case AdsDatatypeId.ADST_INT64:
                    return Scope2DataType.INT64;
                case AdsDatatypeId.ADST_INT8:
                    return Scope2DataType.INT8;
                case AdsDatatypeId.ADST_MAXTYPES:
                    return Scope2DataType.VOID;
                case AdsDatatypeId.ADST_REAL32:
                    return Scope2DataType.REAL32;
                case AdsDatatypeId.ADST_REAL64:
                    return Scope2DataType.REAL64;
                case AdsDatatypeId.ADST_REAL80:
                    return Scope2DataType.VOID;
                case AdsDatatypeId.ADST_STRING:
                    return Scope2DataType.VOID;
                case AdsDatatypeId.ADST_UINT16:
                    return Scope2DataType.UINT16;
                case AdsDatatypeId.ADST_UINT32:
                    return Scope2DataType.UINT32;
                case AdsDatatypeId.ADST_UINT64:
                    return Scope2DataType.UINT64;
                case AdsDatatypeId.ADST_UINT8:
                    return Scope2DataType.UINT8;
                case AdsDatatypeId.ADST_VOID:
                    return Scope2DataType.VOID;
                case AdsDatatypeId.ADST_WSTRING:
                    return Scope2DataType.VOID;
            }
            // Fallback for any ADS id not named in the switch.
            return Scope2DataType.VOID;
        }

        /// <summary>
        /// Uses exact type identity, so derived types, nullable wrappers such as int? and a null
        /// argument all fall through every test to VOID.
        /// </summary>
        public static Scope2DataType TypeToScope2Datatype(Type type) {
            if (type == typeof(Boolean)) {
                return Scope2DataType.BIT;
            }
            if (type == typeof(Int16)) {
                return Scope2DataType.INT16;
            }
            if (type == typeof(Int32)) {
                return Scope2DataType.INT32;
            }
            if (type == typeof(Int64)) {
                return Scope2DataType.INT64;
            }
            if (type == typeof(SByte)) {
                return Scope2DataType.INT8;
            }
            if (type == typeof(Single)) {
                return Scope2DataType.REAL32;
            }
            if (type == typeof(Double)) {
                return Scope2DataType.REAL64;
            }
            if (type == typeof(UInt16)) {
                return Scope2DataType.UINT16;
            }
            if (type == typeof(UInt32)) {
                return Scope2DataType.UINT32;
            }
            if (type == typeof(UInt64)) {
                return Scope2DataType.UINT64;
            }
            if (type == typeof(Byte)) {
                return Scope2DataType.UINT8;
            }
            // Any string maps to the bare STRING_VAR value, the same value GetStringType(0)
            // returns, because a Type carries no length.
            if (type == typeof(String)) {
                return Scope2DataType.STRING_VAR;
            }
            if (type == typeof(ByteImage)) {
                return Scope2DataType.IMAGE;
            }
            return Scope2DataType.VOID;
        }

        public static Scope2DataType GUIDToScope2DataType(Guid typeGUID) {
            // When the GUID's text form starts with the fixed prefix below, the last byte of the
            // byte array selects the numeric type. Codes not listed, such as 15, fall out of the
            // switch to VOID.
            byte[] guidVal = typeGUID.ToByteArray();
            if (typeGUID.ToString().StartsWith("18071995-0000-0000-0000-0000")) {
                switch (guidVal[guidVal.Length - 1]) {
                    case 1:
                        return Scope2DataType.UINT8;
                    case 2:
                        return Scope2DataType.UINT8;
                    case 3:
                        return Scope2DataType.INT16;
                    case 4:
                        return Scope2DataType.UINT16;
                    case 5:
                        return Scope2DataType.UINT32;
                    case 6:
                        return Scope2DataType.INT16;
                    case 7:
                        return Scope2DataType.UINT32;
                    case 8:
                        return Scope2DataType.UINT16;
                    case 9:
                        return Scope2DataType.INT32;
                    case 10:
                        return Scope2DataType.UINT64;
                    case 11:
                        return Scope2DataType.UINT64;
                    case 12:
                        return Scope2DataType.INT64;
                    case 13:
                        return Scope2DataType.REAL32;
                    case 14:
                        return Scope2DataType.REAL64;
                    case 16:
                        return Scope2DataType.BIT;
                    case 48:
                        return Scope2DataType.BIT;
                }
            } else {
                // Any other GUID is tried as a string-type GUID. StringLengthFromTypeGuid gives -1
                // unless the GUID carries its own prefix, and a length of 0 is accepted here,
                // unlike in FromString.
                int stringSize = StringLengthFromTypeGuid(typeGUID);
                if (stringSize >= 0) {
                    return GetStringType(stringSize);
                }
            }
            return Scope2DataType.VOID;
        }

        /// <summary>
        /// Matches exact, case-sensitive TwinCAT type names, and several aliases share one scope
        /// type: BYTE and USINT both become UINT8, and LTIME becomes INT64. STRUCT and WSTRING(80)
        /// are mapped to VOID by their own cases before the string-length fallback runs.
        /// </summary>
        public static Scope2DataType FromString(string typename) {
            switch (typename) {
                case "VOID":
                    return Scope2DataType.VOID;
                case "SINT":
                    return Scope2DataType.INT8;
                case "BYTE":
                case "USINT":
                    return Scope2DataType.UINT8;
                case "INT":
                case "Tc3_Analytics.E_ALY_Classification_3Cls":
                    return Scope2DataType.INT16;
                case "UINT":
                case "WORD":
                    return Scope2DataType.UINT16;
                case "DINT":
                    return Scope2DataType.INT32;
                case "DWORD":
                case "UDINT":
                    return Scope2DataType.UINT32;
                case "LINT":
                case "LTIME":
                    return Scope2DataType.INT64;
                case "LWORD":
                case "ULINT":
                    return Scope2DataType.UINT64;
                case "REAL":
                    return Scope2DataType.REAL32;
                case "LREAL":
                    return Scope2DataType.REAL64;
                case "STRUCT":
                    return Scope2DataType.VOID;
                case "WSTRING(80)":
                    return Scope2DataType.VOID;
                case "BOOL":
                    return Scope2DataType.BIT;
                default:
                    // Only names not matched above reach the regex. For example, "STRING(80)"
                    // yields length 80 and GetStringType(80), while "STRING(0)" or an unparsable
                    // name gives VOID because the length must be positive.
                    if (typename != null) {
                        int stringSize = StringLengthFromTypeName(typename);
                        if (stringSize > 0) {
                            return GetStringType(stringSize);
                        }
                    }
                    return Scope2DataType.VOID;
            }
        }

        /// <summary>
        /// Returns the size of a scope2 data type in byte.
        /// </summary>
        /// <param name="dataType"></param>
        /// <returns></returns>
        public static Int32 Size(this Scope2DataType dataType) {
            // Returns byte sizes of the fixed types. Strings count one byte beyond their maximum
            // length, so a STRING(80) type has Size 81 and STRING_255 has 256; FromSize relies on
            // this to get from bytes back to a string type.
            switch (dataType) {
                case Scope2DataType.BIT:
                    return 1;
                case Scope2DataType.INT16:
                    return 2;
                case Scope2DataType.INT32:
                    return 4;
                case Scope2DataType.INT64:
                    return 8;
                case Scope2DataType.INT8:
                    return 1;
                case Scope2DataType.REAL32:
                    return 4;
                case Scope2DataType.REAL64:
                    return 8;
                case Scope2DataType.UINT16:
                    return 2;
                case Scope2DataType.UINT32:
                    return 4;
                case Scope2DataType.UINT64:
                    return 8;
                case Scope2DataType.UINT8:
                case Scope2DataType.BIT_ARRAY_8:
                    return 1;
                case Scope2DataType.STRING_255:
                    return 256;
                // VOID, IMAGE and any unlisted non-string value have size 0, which makes
                // GetTypeXml report a BitSize of 0 for them.
                case Scope2DataType.VOID:
                default:
                    if (dataType.IsString()) {
                        return dataType.StringLength() + 1;
                    }
                    return 0;
            }
        }

        /// <summary>
        /// Counterpart of TypeCodeToDataType. Only VOID becomes TypeCode.Empty; BIT_ARRAY_8, IMAGE
        /// and any other value that is neither numeric nor a string become TypeCode.Object.
        /// </summary>
        public static TypeCode ToTypeCode(this Scope2DataType DataType) {
            switch (DataType) {
                case Scope2DataType.VOID:
                    return TypeCode.Empty;
                case Scope2DataType.BIT:
                    return TypeCode.Boolean;
                case Scope2DataType.INT16:
                    return TypeCode.Int16;
                case Scope2DataType.INT32:
                    return TypeCode.Int32;
                case Scope2DataType.INT64:
                    return TypeCode.Int64;
                case Scope2DataType.INT8:
                    return TypeCode.SByte;
                case Scope2DataType.REAL32:
                    return TypeCode.Single;
                case Scope2DataType.REAL64:
                    return TypeCode.Double;
                case Scope2DataType.UINT16:
                    return TypeCode.UInt16;
                case Scope2DataType.UINT32:
                    return TypeCode.UInt32;
                case Scope2DataType.UINT64:
                    return TypeCode.UInt64;
                case Scope2DataType.UINT8:
                    return TypeCode.Byte;
                default:
                    if (DataType.IsString()) {
                        return TypeCode.String;
                    }
                    return TypeCode.Object;
            }
        }

        /// <summary>
        /// TypeCodes with no scope counterpart here, including String, Char, Decimal, DateTime,
        /// Object and Empty, map to VOID; String is handled by TypeToScope2Datatype but not by this
        /// method.
        /// </summary>
        public static Scope2DataType TypeCodeToDataType(TypeCode typeCode) {
            switch (typeCode) {
                case TypeCode.Boolean:
                    return Scope2DataType.BIT;
                case TypeCode.SByte:
                    return Scope2DataType.INT8;
                case TypeCode.Byte:
                    return Scope2DataType.UINT8;
                case TypeCode.Int16:
                    return Scope2DataType.INT16;
                case TypeCode.UInt16:
                    return Scope2DataType.UINT16;
                case TypeCode.Int32:
                    return Scope2DataType.INT32;
                case TypeCode.UInt32:
                    return Scope2DataType.UINT32;
                case TypeCode.Int64:
                    return Scope2DataType.INT64;
                case TypeCode.UInt64:
                    return Scope2DataType.UINT64;
                case TypeCode.Single:
                    return Scope2DataType.REAL32;
                case TypeCode.Double:
                    return Scope2DataType.REAL64;
                default:
                    return Scope2DataType.VOID;
            }
        }

        /// <summary>
        /// Checks if a scope2 data type is a primitive numeric data type.
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static Boolean IsNumericType(this Scope2DataType type) {
            // Pure test on the enum's numeric value: values 1 through 12 inclusive count as
            // numeric, and 0 or anything from 13 up does not. Inserting or renumbering enum
            // members inside that range changes the result.
            return type > 0 && (UInt32)type < 13;
        }

        /// <summary>
        /// Checks if a scope2 data type can not be predetermined or has a dynamic size (array or string).
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static Boolean IsDynamicSizeType(this Scope2DataType type) {
            // Pure test on the enum's numeric value: values 14 and above. A packed length only
            // adds to STRING_VAR, so every type built by GetStringType is at least STRING_VAR.
            return (UInt32)type >= 14;
        }

        public static Boolean IsImage(this Scope2DataType type) {
            return type == Scope2DataType.IMAGE;
        }

        /// <summary>
        /// Checks if a scope2 data type is a string
        /// </summary>
        public static Boolean IsString(this Scope2DataType type) {
            // Two forms count as strings: the fixed STRING_255 value, and anything at or above
            // STRING_VAR, which covers every length packed by GetStringType.
            return (type >= Scope2DataType.STRING_VAR) || (type == Scope2DataType.STRING_255);
        }

        public static Scope2DataType GetStringType(int length) {
            if (length < 0) {
                return Scope2DataType.VOID;
            }
            // Packs the length into the bits from 8 upward on top of STRING_VAR; for example,
            // length 80 adds 80 << 8 = 20480. StringLength shifts right by 8, so it recovers 80
            // only while STRING_VAR's own value stays below 256.
            return Scope2DataType.STRING_VAR + (uint)((length) << 8);
        }
        /// <summary>
        /// If the data type is a string it returns the maximum string length. Otherwise -1.
        /// </summary>
        /// <param name="stringType"></param>
        /// <returns></returns>
        public static Int32 StringLength(this Scope2DataType stringType) {
            // STRING_255 is a separate fixed value rather than a packed length, so it is answered
            // before the range test.
            if (stringType == Scope2DataType.STRING_255) {
                return 255;
            } else if (stringType < Scope2DataType.STRING_VAR) {
                return -1;
            }
            // Drops the low eight bits, which hold STRING_VAR's base, and returns the packed
            // length; for example, STRING_VAR + 20480 gives 80.
            return ((Int32)stringType) >> 8;
        }

        public static int StringLengthFromTypeName(string typeName) {
            try {
                // The pattern is case-insensitive and unanchored, so the first "string(N)"
                // anywhere in the name counts; "STRING(80)" gives 80.
                var m = Regex.Match(typeName, @"string[(](\d{1,})[)]", RegexOptions.IgnoreCase);
                // The & operator evaluates both sides. This pattern has one capture group, so the
                // group count is 2 and the test comes down to Success.
                if (m.Success & m.Groups.Count == 2) {
                    return int.Parse(m.Groups[1].Value);
                }
            } catch {

            }
            // A null name (ArgumentNullException from Regex.Match) or digits too large for int
            // (OverflowException from int.Parse) are swallowed by the catch and end here as -1,
            // the same as no match.
            return -1;
        }

        public static int StringLengthFromTypeGuid(Guid guid) {
            int result = -1;
            string guidValue = guid.ToString();
            // Only GUIDs whose text form starts with this fixed 28-character prefix carry a string
            // length. Numeric type GUIDs use a different prefix and are decoded in
            // GUIDToScope2DataType.
            if (!guidValue.StartsWith("18071995-0000-0000-0000-0001")) {
                return result;
            }
            // The remaining 8 characters of the 36-character GUID text are read as hex, so a tail
            // of 00000050 gives 80. If parsing fails, result ends as 0, because TryParse sets its
            // out value to 0 on failure.
            guidValue = guidValue.Substring(28);
            int.TryParse(guidValue, System.Globalization.NumberStyles.HexNumber, null, out result);
            return result;
        }

        /// <summary>
        /// Turns a double default into a value of the CLR type matching the scope type. Integer
        /// casts truncate toward zero (3.7 becomes 3, -3.7 becomes -3), BIT is true only above zero
        /// so 0 and negatives give false, and strings use the current culture's ToString.
        /// </summary>
        public static object ConvertDefault(this Scope2DataType dataType, double defaultValue) {
            switch (dataType) {
                case Scope2DataType.REAL64:
                    return defaultValue;
                case Scope2DataType.BIT:
                    return defaultValue > 0;
                case Scope2DataType.INT16:
                    return (Int16)defaultValue;
                case Scope2DataType.INT32:
                    return (Int32)defaultValue;
                case Scope2DataType.INT64:
                    return (Int64)defaultValue;
                case Scope2DataType.INT8:
                    return (SByte)defaultValue;
                case Scope2DataType.REAL32:
                    return (Single)defaultValue;
                case Scope2DataType.STRING_255:
                    return defaultValue.ToString();
                case Scope2DataType.UINT16:
                    return (UInt16)defaultValue;
                case Scope2DataType.UINT32:
                    return (UInt32)defaultValue;
                case Scope2DataType.UINT64:
                    return (UInt64)defaultValue;
                case Scope2DataType.UINT8:
                    return (Byte)defaultValue;
                // STRING_VAR shares the default branch, and packed string types also reach it
                // through IsString. Anything else, such as VOID, IMAGE or BIT_ARRAY_8, gets the
                // double back unchanged.
                case Scope2DataType.STRING_VAR:
                default:
                    if (dataType.IsString()) {
                        return defaultValue.ToString();
                    }
                    return defaultValue;
            }
        }

        /// <summary>
        /// Reads one element from a typed array chosen by the scope type. inArray must be an array
        /// of exactly that element type or the cast throws InvalidCastException; a null array
        /// passes the cast and then throws when Length is read.
        /// </summary>
        public static Object Select(this Scope2DataType dataType, Object inArray, Int32 idx) {
            switch (dataType) {
                case Scope2DataType.BIT: {
                        var arr = (Boolean[])inArray;
                        if ((arr.Length > idx) && (0 <= idx)) {
                            return arr[idx];
                        }
                        // An index that is negative or past the end returns 0 instead of throwing;
                        // every numeric case below follows the same rule.
                        return 0;
                    }
                case Scope2DataType.INT16: {
                        var arr = (Int16[])inArray;
                        if ((arr.Length > idx) && (0 <= idx)) {
                            return arr[idx];
                        }
                        return 0;
                    }
                case Scope2DataType.INT32: {
                        var arr = (Int32[])inArray;
                        if ((arr.Length > idx) && (0 <= idx)) {
                            return arr[idx];
                        }
                        return 0;
                    }
                case Scope2DataType.INT64: {
                        var arr = (Int64[])inArray;
                        if ((arr.Length > idx) && (0 <= idx)) {
                            return arr[idx];
                        }
                        return 0;
                    }
                case Scope2DataType.INT8: {
                        var arr = (SByte[])inArray;
                        if ((arr.Length > idx) && (0 <= idx)) {
                            return arr[idx];
                        }
                        return 0;
                    }
                case Scope2DataType.REAL32: {
                        var arr = (Single[])inArray;
                        if ((arr.Length > idx) && (0 <= idx)) {
                            return arr[idx];
                        }
                        return 0;
                    }
                case Scope2DataType.REAL64: {
                        var arr = (Double[])inArray;
                        if ((arr.Length > idx) && (0 <= idx)) {
                            return arr[idx];
                        }
                        return 0;
                    }
                case Scope2DataType.UINT16: {
                        var arr = (UInt16[])inArray;
                        if ((arr.Length > idx) && (0 <= idx)) {
                            return arr[idx];
                        }
                        return 0;
                    }
                case Scope2DataType.UINT32: {
                        var arr = (UInt32[])inArray;
                        if ((arr.Length > idx) && (0 <= idx)) {
                            return arr[idx];
                        }
                        return 0;
                    }
                case Scope2DataType.UINT64: {
                        var arr = (UInt64[])inArray;
                        if ((arr.Length > idx) && (0 <= idx)) {
                            return arr[idx];
                        }
                        return 0;
                    }
                case Scope2DataType.UINT8: {
                        var arr = (Byte[])inArray;
                        if ((arr.Length > idx) && (0 <= idx)) {
                            return arr[idx];
                        }
                        return 0;
                    }
                default:
                    if (dataType.IsString()) {
                        var arr = (String[])inArray;
                        if ((arr.Length > idx) && (0 <= idx)) {
                            return arr[idx];
                        }
                        // For string types, an out-of-range index returns the text "Empty".
                        return "Empty";
                    }
                    // Types that are neither numeric nor strings, such as VOID, IMAGE or
                    // BIT_ARRAY_8, return null without touching the array.
                    return null;
            }
        }

        /// <summary>
        /// Produces the TwinCAT type name and mirrors FromString for the primary names; for
        /// example, UINT8 gives "USINT", which FromString maps back to UINT8. Packed strings print
        /// their length, such as STRING(80), which FromString parses back to the same type, and
        /// IMAGE gets a fixed interface name.
        /// </summary>
        public static string GetTcTypeName(this Scope2DataType dataType) {
            switch (dataType) {
                case Scope2DataType.VOID:
                    return "VOID";
                case Scope2DataType.INT8:
                    return "SINT";
                case Scope2DataType.INT16:
                    return "INT";
                case Scope2DataType.INT32:
                    return "DINT";
                case Scope2DataType.INT64:
                    return "LINT";
                case Scope2DataType.UINT8:
                    return "USINT";
                case Scope2DataType.UINT16:
                    return "UINT";
                case Scope2DataType.UINT32:
                    return "UDINT";
                case Scope2DataType.UINT64:
                    return "ULINT";
                case Scope2DataType.REAL32:
                    return "REAL";
                case Scope2DataType.REAL64:
                    return "LREAL";
                case Scope2DataType.BIT:
                    return "BOOL";
                case Scope2DataType.STRING_255:
                    return "STRING(255)";
                case Scope2DataType.IMAGE:
                    return "ITcVnDisplayableImage";
                default:
                    if (dataType.IsString()) {
                        return string.Format("STRING({0})", dataType.StringLength());
                    }
                    return "VOID";
            }
        }

        public static string GetTypeXml(this Scope2DataType dataType) {
            string typeName = dataType.GetTcTypeName();
            // Bit size is Size() times 8: REAL64 gives 64, STRING(80) gives 81 * 8 = 648, and
            // types whose Size is 0 give 0. The BaseType element always carries the same fixed
            // GUID.
            Int32 typeSize = dataType.Size() * 8;
            return $@"<DataType><Name>{typeName}</Name><BitSize>{typeSize}</BitSize><BaseType GUID=""FFFFFFFF-FFFF-FFFF-FFFF-FFFFFFFFFFFF"" /></DataType>";
        }

        public static string GetArrayTypeXml(this Scope2DataType dataType, int elements, int lower = 1) {
            string typeName = dataType.GetTcTypeName();
            // The total bit size covers all elements; for example, INT16 with 10 elements gives 2
            // * 8 * 10 = 160.
            Int32 typeSize = dataType.Size() * 8 * elements;
            // The upper bound is lower + elements - 1. For example, lower 1 with 10 elements
            // gives [1..10], lower 0 gives [0..9].
            return $@"<DataType><Name>ARRAY [{lower}..{lower+elements-1}] OF {typeName}</Name><BitSize>{typeSize}</BitSize><BaseType>{typeName}</BaseType><ArrayInfo><LBound>{lower}</LBound><Elements>{elements}</Elements></ArrayInfo></DataType>";
        }

        /// <summary>
        /// Only 1, 2, 4 and 8 map to unsigned integers, so a signed or floating value of that width
        /// comes back unsigned: 8 bytes gives UINT64, not REAL64. Other positive sizes are read as
        /// a string plus one extra byte, mirroring Size, so 81 bytes gives GetStringType(80) and 3
        /// bytes a length-2 string; 0 and negative sizes give VOID.
        /// </summary>
        public static Scope2DataType FromSize(long byteSize) {
            switch (byteSize) {
                case 1:
                    return Scope2DataType.UINT8;
                case 2:
                    return Scope2DataType.UINT16;
                case 4:
                    return Scope2DataType.UINT32;
                case 8:
                    return Scope2DataType.UINT64;
                default:
                    if (byteSize > 0) {
                        return GetStringType((int)(byteSize - 1));
                    }
                    return Scope2DataType.VOID;
            }
        }
    }
}
