using System;
using System.Collections.Generic;

namespace TwinCAT.Measurement.Export.Utilities
{
    /// <summary>
    /// Describes an Recorder channel
    /// </summary>
    public interface IChannel
    {
        /// <summary>
        /// Type of the rough data type, (not exact types eg time, bits)
        /// </summary>
        TypeCode TypeCode { get; }

        /// <summary>
        /// 100ns
        /// </summary>
        ulong SampleTime { get; }
        /// <summary>
        /// Name of the channel
        /// </summary>
        string Name { get; }
        /// <summary>
        /// Fullname of the channel (that identifies the channel in the recording)
        /// </summary>
        string FullName { get; }
        /// <summary>
        /// Is it an structure
        /// </summary>
        bool IsStruct { get; }
        /// <summary>
        /// The structname of underlying structures (eg TIME -> DC_TIME or BITS -> BOOL when its structbit)
        /// </summary>
        string StructName { get; }
        /// <summary>
        /// Is it an array
        /// </summary>
        bool IsArray { get; }
        /// <summary>
        /// If it is an array: the length of the array.
        /// </summary>
        int ArrayLength { get; }

        /// <summary>
        /// Options for how string-typed channel values are handled; the type is defined elsewhere.
        /// </summary>
        StringOptions StringTypeOptions { get; }

        /// <summary>
        /// Returns all Properties of the Channel
        /// </summary>
        /// <returns></returns>
        List<IProperty> GetProperties();

        /// <summary>
        /// Returns one specified Property by name
        /// </summary>
        /// <returns></returns>
        bool GetProperty(string Name, out IProperty Property);
    }
}
