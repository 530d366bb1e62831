using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace TwinCAT.Measurement.Export.Utilities
{
    /// <summary>
    /// A property with one value.
    /// </summary>
    public class SingleProperty<T> : IProperty
    {
        public SingleProperty(string name, T value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }
        public T Value { get; }

        public IEnumerable<object> GetObjectValues()
        {
            yield return Value;
        }

        public IEnumerable<string> GetStringValues()
        {
            // Invariant culture makes 1.5 always "1.5", on any machine. A null value gives an
            // empty string.
            yield return Convert.ToString(Value, CultureInfo.InvariantCulture);
        }

        public string GetStringValue()
        {
            // There is always exactly one value, so this is never null.
            return GetStringValues().FirstOrDefault();
        }
    }
}
