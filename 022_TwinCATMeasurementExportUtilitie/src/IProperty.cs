using System.Collections.Generic;

namespace TwinCAT.Measurement.Export.Utilities
{
    /// <summary>
    /// Describes an Recorder Property
    /// </summary>
    public interface IProperty
    {
        /// <summary>
        /// Name of the property
        /// </summary>
        string Name { get; }
        /// <summary>
        /// Get the data as an list of objects (its type depends on the type of the underlying Channel)
        /// </summary>
        /// <returns></returns>
        IEnumerable<object> GetObjectValues();

        /// <summary>
        /// Get the data as string
        /// </summary>
        /// <returns></returns>
        IEnumerable<string> GetStringValues();

        /// <summary>
        /// Returns if present the first string value in the in the properties list
        /// </summary>
        /// <returns></returns>
        string GetStringValue();
    }
}
