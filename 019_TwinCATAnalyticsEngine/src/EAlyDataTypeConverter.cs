using System;
using System.Collections.Generic;

namespace TwinCAT.Analytics.Engine
{
    /// <summary>
    /// The analytics data type of a TwinCAT or .NET type name; NotInitialized for any other name.
    /// </summary>
    public static class EAlyDataTypeConverter
    {
        private static readonly Dictionary<string, EAlyDataType> _dotNetTypes = new Dictionary<string, EAlyDataType>(StringComparer.OrdinalIgnoreCase)
        {
            { "Boolean", EAlyDataType.BOOL_ },
            { "Byte", EAlyDataType.BYTE_ },
            { "SByte", EAlyDataType.SINT_ },
            { "Int16", EAlyDataType.INT_ },
            { "UInt16", EAlyDataType.UINT_ },
            { "Int32", EAlyDataType.DINT_ },
            { "UInt32", EAlyDataType.UDINT_ },
            { "Int64", EAlyDataType.LINT_ },
            { "UInt64", EAlyDataType.ULINT_ },
            { "Single", EAlyDataType.REAL_ },
            { "Double", EAlyDataType.LREAL_ },
        };

        /// <summary>
        /// BOOL, BYTE, WORD, ... LWORD, case-insensitive.
        /// </summary>
        public static EAlyDataType FromTcTypeName(string typeName)
        {
            EAlyDataType eDt;
            if (!string.IsNullOrWhiteSpace(typeName) && typeName.Trim().IndexOf('_') < 0
                && Enum.TryParse(typeName.Trim() + "_", true, out eDt))
            {
                return eDt;
            }
            return EAlyDataType.NotInitialized;
        }

        /// <summary>
        /// "System.Double" or "Double" and the other primitive number types and Boolean.
        /// </summary>
        public static EAlyDataType FromDotNetTypeName(string typeName)
        {
            EAlyDataType eDt;
            if (typeName != null && _dotNetTypes.TryGetValue(typeName.Trim().Replace("System.", ""), out eDt))
            {
                return eDt;
            }
            return EAlyDataType.NotInitialized;
        }
    }
}
