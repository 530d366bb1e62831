using System;
using System.ComponentModel;
using System.Text;

namespace NormeTra.UaBase
{
    /// <summary>
    /// What the host hands to a model mapper with each read or write (e.g. the session that
    /// asks); the mapper passes it on to the getter and setter callbacks of a mapping.
    /// </summary>
    public interface IMapperContext
    {
    }

    /// <summary>Reads the value of a mapping that has no property behind it.</summary>
    public delegate DataValue ModelMappingGetValueHandler(IMapperContext context);

    /// <summary>Writes the value of a mapping that has no property behind it.</summary>
    public delegate void ModelMappingSetValueHandler(IMapperContext context, DataValue value);

    /// <summary>
    /// The bits of the AccessLevel attribute of a variable (Part 3, 5.6.2).
    /// </summary>
    public static class AccessLevels
    {
        public const byte None = 0x00;
        public const byte CurrentRead = 0x01;
        public const byte CurrentWrite = 0x02;
        public const byte CurrentReadOrWrite = 0x03;
        public const byte HistoryRead = 0x04;
        public const byte HistoryWrite = 0x08;
        public const byte HistoryReadOrWrite = 0x0C;
        public const byte SemanticChange = 0x10;
        public const byte StatusWrite = 0x20;
        public const byte TimestampWrite = 0x40;
    }

    /// <summary>
    /// Formats browse paths as text: "/" before each name, names outside namespace 0 as
    /// "index:name".
    /// </summary>
    public static class AbsoluteName
    {
        public static string ToString(QualifiedName[] browsePath)
        {
            StringBuilder buffer = new StringBuilder();

            if (browsePath != null)
            {
                foreach (QualifiedName name in browsePath)
                {
                    buffer.Append('/');
                    if (name != null) name.Format(buffer);
                }
            }

            return buffer.ToString();
        }
    }

    /// <summary>
    /// Marks a class as the .NET side of a UA object type, so the model mapper follows its
    /// properties into the object's children.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = true)]
    public class UaTypeDefinitionAttribute : Attribute
    {
    }

    /// <summary>
    /// Marks a property as a child (or the value) of the UA object that its class maps to.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
    public class UaInstanceDeclarationAttribute : Attribute
    {
        /// <summary>The browse name of the child; the property's name if empty.</summary>
        public string BrowseName { get; set; }

        /// <summary>The namespace of the browse name; the UA namespace if empty.</summary>
        public string NamespaceUri { get; set; }

        /// <summary>True if the property is the value of its parent rather than a child.</summary>
        public bool IsValue { get; set; }

        /// <summary>The access level (AccessLevels bits); 0 means read and write.</summary>
        public byte AccessLevel { get; set; }

        /// <summary>The attribute the property maps to; 0 means the Value attribute.</summary>
        public uint AttributeId { get; set; }
    }

    /// <summary>
    /// The type descriptor that the model type description provider caches for a type.
    /// </summary>
    internal sealed class ModelTypeDescriptor : CustomTypeDescriptor
    {
        public ModelTypeDescriptor(ICustomTypeDescriptor parent) : base(parent)
        {
        }
    }
}
