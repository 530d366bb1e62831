using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Xml;

namespace NormeTra.UaBase
{
    /// <summary>
    /// The classes of data types that the generic run-time types describe.
    /// </summary>
    public enum GenericDataTypeClass
    {
        /// <summary>A built-in type.</summary>
        Simple,
        /// <summary>An enumeration.</summary>
        Enumerated,
        /// <summary>A structure whose fields are all present.</summary>
        Structured,
        /// <summary>A union: a switch and one of its fields.</summary>
        Union,
        /// <summary>A structure with an encoding mask and optional fields.</summary>
        OptionalField
    }

    /// <summary>
    /// The DataTypeDefinition attribute of a data type node (Part 3, 5.8.3): a structure or an
    /// enumeration definition.
    /// </summary>
    public abstract class DataTypeDefinitionSettings : EncodeableObject
    {
        /// <summary>
        /// Returns the definition as the value of the attribute: encoded in the binary or XML
        /// encoding that the request uses, with that encoding's id.
        /// </summary>
        public ExtensionObject ToExtensionObject(RequestEncoding encoding)
        {
            // Uses the current context, not one passed in, for the namespace table and limits.
            MessageContext context = MessageContextExtension.CurrentContext;

            if (encoding == RequestEncoding.Xml)
            {
                // The root element is named after the type's XML name.
                XmlEncoder encoder = new XmlEncoder(EncodeableFactory.GetXmlName(GetType()), context);
                Encode(encoder);
                XmlDocument document = new XmlDocument();
                // The encoder's text is parsed back so the body can be the root element itself.
                document.LoadXml(encoder.Close());
                return new ExtensionObject(XmlEncodingId, document.DocumentElement);
            }

            BinaryEncoder binary = new BinaryEncoder(context);
            Encode(binary);
            // The body is the encoded bytes, which WriteExtensionObject writes as body kind 1
            // under this id.
            return new ExtensionObject(BinaryEncodingId, binary.CloseAndReturnBuffer());
        }
    }

    /// <summary>
    /// The definition of a structure: its kind and its fields.
    /// </summary>
    [DataContract(Name = "StructureDefinition", Namespace = Namespaces.OpcUaXsd)]
    public class StructureDefinitionSettings : DataTypeDefinitionSettings
    {
        public StructureDefinitionSettings()
        {
            // These defaults are non-null because Encode calls Fields.ToArray(), so Fields must
            // not be set to null.
            DefaultEncodingId = NodeId.Null;
            BaseDataType = NodeId.Null;
            Fields = new StructureFieldDataTypeCollection();
        }

        public NodeId DefaultEncodingId { get; set; }
        public NodeId BaseDataType { get; set; }
        public StructureType Type { get; set; }
        public StructureFieldDataTypeCollection Fields { get; set; }

        /// <summary>
        /// These are ids in namespace 0. As NodeIds, 99 and 122 fit the two-byte form, while 14797
        /// needs the four-byte form.
        /// </summary>
        public override ExpandedNodeId TypeId { get { return new NodeId(99u); } }
        public override ExpandedNodeId BinaryEncodingId { get { return new NodeId(122u); } }
        public override ExpandedNodeId XmlEncodingId { get { return new NodeId(14797u); } }

        public override void Encode(IEncoder encoder)
        {
            // Decode must read the fields in the same order, because the binary encoding has no
            // names to match them by.
            encoder.PushNamespace(Namespaces.OpcUaXsd);
            encoder.WriteNodeId("DefaultEncodingId", DefaultEncodingId);
            encoder.WriteNodeId("BaseDataType", BaseDataType);
            encoder.WriteEnumerated("StructureType", Type);
            encoder.WriteEncodeableArray("Fields", Fields.ToArray(), typeof(StructureFieldDataType));
            encoder.PopNamespace();
        }

        public override void Decode(IDecoder decoder)
        {
            decoder.PushNamespace(Namespaces.OpcUaXsd);
            DefaultEncodingId = decoder.ReadNodeId("DefaultEncodingId");
            BaseDataType = decoder.ReadNodeId("BaseDataType");
            Type = (StructureType)decoder.ReadEnumerated("StructureType", typeof(StructureType));
            // A null array (length -1) is read back as an empty collection.
            Fields = new StructureFieldDataTypeCollection((StructureFieldDataType[])decoder.ReadEncodeableArray("Fields", typeof(StructureFieldDataType)));
            decoder.PopNamespace();
        }

        public override bool IsEqual(IEncodeable encodeable)
        {
            StructureDefinitionSettings value = encodeable as StructureDefinitionSettings;
            // Compares every encoded field.
            return value != null && TypeUtils.IsEqual(DefaultEncodingId, value.DefaultEncodingId) && TypeUtils.IsEqual(BaseDataType, value.BaseDataType) && Type == value.Type && TypeUtils.IsEqual(Fields, value.Fields);
        }
    }

    /// <summary>
    /// A field of a structure definition.
    /// </summary>
    [DataContract(Name = "StructureField", Namespace = Namespaces.OpcUaXsd)]
    public class StructureFieldDataType : EncodeableObject
    {
        public StructureFieldDataType()
        {
            DataType = NodeId.Null;
            // -1 means a scalar. ArrayDimensions may stay null and is then written as length -1.
            ValueRank = ValueRanks.Scalar;
        }

        public string Name { get; set; }
        public LocalizedText Description { get; set; }
        public NodeId DataType { get; set; }
        public int ValueRank { get; set; }
        public uint[] ArrayDimensions { get; set; }
        public uint MaxStringLength { get; set; }
        public bool IsOptional { get; set; }

        public override ExpandedNodeId TypeId { get { return new NodeId(101u); } }
        public override ExpandedNodeId BinaryEncodingId { get { return new NodeId(14844u); } }
        public override ExpandedNodeId XmlEncodingId { get { return new NodeId(14796u); } }

        public override void Encode(IEncoder encoder)
        {
            encoder.PushNamespace(Namespaces.OpcUaXsd);
            encoder.WriteString("Name", Name);
            encoder.WriteLocalizedText("Description", Description);
            encoder.WriteNodeId("DataType", DataType);
            encoder.WriteInt32("ValueRank", ValueRank);
            encoder.WriteUInt32Array("ArrayDimensions", ArrayDimensions);
            encoder.WriteUInt32("MaxStringLength", MaxStringLength);
            encoder.WriteBoolean("IsOptional", IsOptional);
            encoder.PopNamespace();
        }

        public override void Decode(IDecoder decoder)
        {
            decoder.PushNamespace(Namespaces.OpcUaXsd);
            Name = decoder.ReadString("Name");
            Description = decoder.ReadLocalizedText("Description");
            DataType = decoder.ReadNodeId("DataType");
            ValueRank = decoder.ReadInt32("ValueRank");
            ArrayDimensions = decoder.ReadUInt32Array("ArrayDimensions");
            MaxStringLength = decoder.ReadUInt32("MaxStringLength");
            IsOptional = decoder.ReadBoolean("IsOptional");
            decoder.PopNamespace();
        }

        public override bool IsEqual(IEncodeable encodeable)
        {
            StructureFieldDataType value = encodeable as StructureFieldDataType;
            // Names are compared with ==, which is ordinal and case sensitive.
            return value != null && Name == value.Name && TypeUtils.IsEqual(Description, value.Description) && TypeUtils.IsEqual(DataType, value.DataType)
                && ValueRank == value.ValueRank && TypeUtils.IsEqual(ArrayDimensions, value.ArrayDimensions) && MaxStringLength == value.MaxStringLength && IsOptional == value.IsOptional;
        }
    }

    /// <summary>
    /// The definition of an enumeration: its fields.
    /// </summary>
    [DataContract(Name = "EnumDefinition", Namespace = Namespaces.OpcUaXsd)]
    public class EnumDefinitionSettings : DataTypeDefinitionSettings
    {
        /// <summary>
        /// Fields starts empty and must not be set to null, because Encode calls Fields.ToArray().
        /// </summary>
        public EnumDefinitionSettings() { Fields = new EnumFieldCollection(); }

        public EnumFieldCollection Fields { get; set; }

        public override ExpandedNodeId TypeId { get { return new NodeId(100u); } }
        public override ExpandedNodeId BinaryEncodingId { get { return new NodeId(123u); } }
        public override ExpandedNodeId XmlEncodingId { get { return new NodeId(14798u); } }

        public override void Encode(IEncoder encoder)
        {
            encoder.PushNamespace(Namespaces.OpcUaXsd);
            encoder.WriteEncodeableArray("Fields", Fields.ToArray(), typeof(EnumField));
            encoder.PopNamespace();
        }

        public override void Decode(IDecoder decoder)
        {
            decoder.PushNamespace(Namespaces.OpcUaXsd);
            // A null array read back gives an empty collection.
            Fields = new EnumFieldCollection((EnumField[])decoder.ReadEncodeableArray("Fields", typeof(EnumField)));
            decoder.PopNamespace();
        }

        public override bool IsEqual(IEncodeable encodeable)
        {
            EnumDefinitionSettings value = encodeable as EnumDefinitionSettings;
            return value != null && TypeUtils.IsEqual(Fields, value.Fields);
        }
    }

    /// <summary>
    /// A value of an enumeration definition.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class EnumField : EncodeableObject
    {
        public long Value { get; set; }
        public LocalizedText DisplayName { get; set; }
        public LocalizedText Description { get; set; }
        public string Name { get; set; }

        public override ExpandedNodeId TypeId { get { return new NodeId(102u); } }
        public override ExpandedNodeId BinaryEncodingId { get { return new NodeId(14845u); } }
        public override ExpandedNodeId XmlEncodingId { get { return new NodeId(14799u); } }

        public override void Encode(IEncoder encoder)
        {
            encoder.PushNamespace(Namespaces.OpcUaXsd);
            // Written in the order Value, DisplayName, Description, Name, and Decode reads them
            // back in that order.
            encoder.WriteInt64("Value", Value);
            encoder.WriteLocalizedText("DisplayName", DisplayName);
            encoder.WriteLocalizedText("Description", Description);
            encoder.WriteString("Name", Name);
            encoder.PopNamespace();
        }

        public override void Decode(IDecoder decoder)
        {
            decoder.PushNamespace(Namespaces.OpcUaXsd);
            Value = decoder.ReadInt64("Value");
            DisplayName = decoder.ReadLocalizedText("DisplayName");
            Description = decoder.ReadLocalizedText("Description");
            Name = decoder.ReadString("Name");
            decoder.PopNamespace();
        }

        public override bool IsEqual(IEncodeable encodeable)
        {
            EnumField value = encodeable as EnumField;
            return value != null && Value == value.Value && Name == value.Name && TypeUtils.IsEqual(DisplayName, value.DisplayName) && TypeUtils.IsEqual(Description, value.Description);
        }
    }

    /// <summary>A collection of StructureFieldDataType objects.</summary>
    public class StructureFieldDataTypeCollection : List<StructureFieldDataType>
    {
        public StructureFieldDataTypeCollection() { }
        /// <summary>
        /// A null source gives an empty list instead of throwing.
        /// </summary>
        public StructureFieldDataTypeCollection(IEnumerable<StructureFieldDataType> collection) : base(collection ?? new StructureFieldDataType[0]) { }
    }

    /// <summary>A collection of EnumField objects.</summary>
    public class EnumFieldCollection : List<EnumField>
    {
        public EnumFieldCollection() { }
        /// <summary>
        /// A null source gives an empty list instead of throwing.
        /// </summary>
        public EnumFieldCollection(IEnumerable<EnumField> collection) : base(collection ?? new EnumField[0]) { }
    }
}
