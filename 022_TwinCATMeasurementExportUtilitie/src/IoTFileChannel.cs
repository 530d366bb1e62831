using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using TwinCAT.IoT.Communication.Stream;

namespace TwinCAT.Measurement.Export.Utilities
{
    /// <summary>
    /// A symbol of an analytics file as channel: structs and arrays hold their members and
    /// elements as sub-channels, named by the symbol paths ("Axis.fPos", "aTemp[2]").
    /// </summary>
    public class IoTFileChannel : IHierarchyChannel
    {
        private readonly TcIoTSymbol _symbol;
        private readonly List<IoTFileChannel> _subChannels;

        public IoTFileChannel(TcIoTSymbol symbol, uint cycleTime)
        {
            _symbol = symbol;
            SampleTime = cycleTime;
            symbol.GetTypeInformation(out ArrayDimensions dims, out long length, out bool isStruct, out bool isString, out bool isWString, out TypeCode elementTypeCode);
            // An array of structs counts as an array, so IsStruct below is false for it and its
            // elements become the sub-channels.
            IsArray = dims.TotalElementCount > 0;
            ArrayLength = (int)dims.TotalElementCount;
            // Only a non-array struct reads its members into a dictionary; an array of structs
            // reads as an array of dictionaries.
            IsStruct = isStruct && !IsArray;
            StructName = IsStruct ? symbol.DataType : null;
            TypeCode = isString || isWString ? TypeCode.String : elementTypeCode;
            if (isString)
            {
                // One is added for the terminator, so a length of 80 gives 81.
                StringTypeOptions = new StringOptions(Encoding.UTF8, (uint)length + 1);
            }
            else if (isWString)
            {
                // The length is halved into characters before adding the terminator, so 160 gives
                // 81.
                StringTypeOptions = new StringOptions(Encoding.Unicode, (uint)length / 2 + 1);
            }
            // Members and elements are built recursively with the same cycle time, so a whole
            // symbol tree shares one sample time.
            _subChannels = symbol.SubSymbols.Select(x => new IoTFileChannel(x, cycleTime)).ToList();
        }

        public TypeCode TypeCode { get; }
        public ulong SampleTime { get; }
        public string Name => _symbol.ShortName;
        public string FullName => _symbol.Name;
        public bool IsStruct { get; }
        public string StructName { get; }
        public bool IsArray { get; }
        public int ArrayLength { get; }
        public StringOptions StringTypeOptions { get; }

        /// <summary>
        /// A new list is built on every read; changes to it never reach the channel.
        /// </summary>
        public ReadOnlyCollection<IHierarchyChannel> SubChannels => _subChannels.OfType<IHierarchyChannel>().ToList().AsReadOnly();

        /// <summary>
        /// The data type, and the comment, unit and properties the symbol has.
        /// </summary>
        public List<IProperty> GetProperties()
        {
            var properties = new List<IProperty> { new SingleProperty<string>("DataType", _symbol.DataType) };
            if (!string.IsNullOrEmpty(_symbol.Comment))
            {
                properties.Add(new SingleProperty<string>("Comment", _symbol.Comment));
            }
            if (!string.IsNullOrEmpty(_symbol.Unit))
            {
                properties.Add(new SingleProperty<string>("Unit", _symbol.Unit));
            }
            properties.AddRange(_symbol.Properties.Select(x => new SingleProperty<string>(x.Key, x.Value)));
            return properties;
        }

        public bool GetProperty(string Name, out IProperty Property)
        {
            // The properties are rebuilt on each call, and the first match wins. DataType comes
            // first, so a symbol property with that name is never returned.
            Property = GetProperties().FirstOrDefault(x => x.Name == Name);
            return Property != null;
        }

        /// <summary>
        /// The channel's value in the sample: a number, bool or string; for an array the array of
        /// its elements; for a struct its members by name.
        /// </summary>
        public object ReadValue(TcIoTBinaryStreamSample sample)
        {
            if (IsStruct)
            {
                // ToDictionary throws if two sub-channels share a short name.
                return _subChannels.ToDictionary(x => x.Name, x => x.ReadValue(sample));
            }
            if (IsArray)
            {
                object[] elements = _subChannels.Select(x => x.ReadValue(sample)).ToArray();
                // A typed array is built only when the first element is a primitive. An empty
                // array, a null first element, strings and structs all stay object[].
                Type elementType = elements.Length > 0 && elements[0] != null && elements[0].GetType().IsPrimitive ? elements[0].GetType() : null;
                if (elementType == null)
                {
                    return elements;
                }
                Array values = Array.CreateInstance(elementType, elements.Length);
                // Array.Copy unboxes each element into the typed array, so every element must have
                // the first element's type.
                Array.Copy(elements, values, elements.Length);
                return values;
            }
            // BitConverter reads the raw bytes in the machine's byte order.
            byte[] bytes = sample.GetValue(_symbol);
            switch (TypeCode)
            {
                case TypeCode.Boolean: return bytes[0] != 0;
                case TypeCode.Byte: return bytes[0];
                case TypeCode.SByte: return (sbyte)bytes[0];
                case TypeCode.Int16: return BitConverter.ToInt16(bytes, 0);
                case TypeCode.UInt16: return BitConverter.ToUInt16(bytes, 0);
                case TypeCode.Int32: return BitConverter.ToInt32(bytes, 0);
                case TypeCode.UInt32: return BitConverter.ToUInt32(bytes, 0);
                case TypeCode.Int64: return BitConverter.ToInt64(bytes, 0);
                case TypeCode.UInt64: return BitConverter.ToUInt64(bytes, 0);
                case TypeCode.Single: return BitConverter.ToSingle(bytes, 0);
                case TypeCode.Double: return BitConverter.ToDouble(bytes, 0);
                case TypeCode.String:
                    // The text ends at the terminator: a zero byte, or two for UTF-16.
                    int step = StringTypeOptions.Encoding == Encoding.Unicode ? 2 : 1;
                    int end = 0;
                    // For UTF-16 only even offsets are tested, so the zero high byte of a
                    // character does not end the text: "41 00 42 00 00 00" stops at 4 and gives
                    // "AB". Without a terminator the whole buffer is decoded, and an odd trailing
                    // byte is dropped.
                    while (end + step <= bytes.Length && (bytes[end] != 0 || (step == 2 && bytes[end + 1] != 0)))
                    {
                        end += step;
                    }
                    return StringTypeOptions.Encoding.GetString(bytes, 0, end);
                default:
                    // Type codes other than the ones above give null.
                    return null;
            }
        }
    }
}
