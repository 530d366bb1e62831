using TwinCAT.TargetBrowser.Definition;

namespace TwinCAT.TargetBrowser.Utilities
{
    /// <summary>
    /// An attribute as name and value.
    /// </summary>
    public class Property : IProperty
    {
        public Property(string name, string value)
        {
            this.Name = name;
            this.Value = value;
        }

        public string Name { get; private set; }

        public string Value { get; private set; }
    }

    /// <summary>
    /// A value of an enum type and its name.
    /// </summary>
    public class EnumInfo : IEnumInfo
    {
        public EnumInfo(object value, string name)
        {
            this.Value = value;
            this.Name = name;
        }

        public string Name { get; private set; }

        public object Value { get; private set; }
    }

    /// <summary>
    /// One dimension of an array type.
    /// </summary>
    public class ArrayInfo : IArrayInfo
    {
        public ArrayInfo(int elementCount, int lowerBound)
        {
            this.ElementCount = elementCount;
            this.LowerBound = lowerBound;
        }

        public int ElementCount { get; private set; }

        public int LowerBound { get; private set; }
    }
}
