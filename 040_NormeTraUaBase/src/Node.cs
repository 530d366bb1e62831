using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    #region Node Class
    /// <summary>
    /// A node of an address space with the attributes that every node class has and its
    /// references; the subclasses add the attributes of their node class.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class Node : IEncodeable, IFormattable
    {
        public Node()
        {
            // NodeId and BrowseName start as the shared null values rather than null. DisplayName
            // and Description stay null.
            NodeId = NodeId.Null;
            BrowseName = QualifiedName.Null;
            References = new ReferenceNodeCollection();
        }

        #region Public Properties
        [DataMember(Order = 1, IsRequired = false)] public NodeId NodeId { get; set; }
        [DataMember(Order = 2, IsRequired = false)] public NodeClass NodeClass { get; set; }
        [DataMember(Order = 3, IsRequired = false)] public QualifiedName BrowseName { get; set; }
        [DataMember(Order = 4, IsRequired = false)] public LocalizedText DisplayName { get; set; }
        [DataMember(Order = 5, IsRequired = false)] public LocalizedText Description { get; set; }
        [DataMember(Order = 6, IsRequired = false)] public uint WriteMask { get; set; }
        [DataMember(Order = 7, IsRequired = false)] public uint UserWriteMask { get; set; }

        [DataMember(Order = 8, IsRequired = false)]
        public ReferenceNodeCollection References
        {
            get { return m_references; }
            // A null collection is replaced with an empty one, so Encode and IsEqual can always
            // read References.
            set { m_references = value ?? new ReferenceNodeCollection(); }
        }
        #endregion

        #region IEncodeable Members
        /// <summary>
        /// Each subclass overrides all three ids together, so that each node class is encoded under
        /// its own type.
        /// </summary>
        public virtual ExpandedNodeId TypeId { get { return DataTypeIds.Node; } }

        public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.Node_Encoding_DefaultBinary; } }

        public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.Node_Encoding_DefaultXml; } }

        /// <summary>
        /// Fields are written in the same order that Decode reads them. A binary stream carries no
        /// field names, so any change to one order must be made in the other.
        /// </summary>
        public virtual void Encode(IEncoder encoder)
        {
            encoder.PushNamespace(Namespaces.OpcUaXsd);
            encoder.WriteNodeId("NodeId", NodeId);
            encoder.WriteEnumerated("NodeClass", NodeClass);
            encoder.WriteQualifiedName("BrowseName", BrowseName);
            encoder.WriteLocalizedText("DisplayName", DisplayName);
            encoder.WriteLocalizedText("Description", Description);
            encoder.WriteUInt32("WriteMask", WriteMask);
            encoder.WriteUInt32("UserWriteMask", UserWriteMask);
            // References is never null here because of its setter.
            encoder.WriteEncodeableArray("References", References.ToArray(), typeof(ReferenceNode));
            encoder.PopNamespace();
        }

        public virtual void Decode(IDecoder decoder)
        {
            decoder.PushNamespace(Namespaces.OpcUaXsd);
            NodeId = decoder.ReadNodeId("NodeId");
            NodeClass = (NodeClass)decoder.ReadEnumerated("NodeClass", typeof(NodeClass));
            BrowseName = decoder.ReadQualifiedName("BrowseName");
            DisplayName = decoder.ReadLocalizedText("DisplayName");
            Description = decoder.ReadLocalizedText("Description");
            WriteMask = decoder.ReadUInt32("WriteMask");
            UserWriteMask = decoder.ReadUInt32("UserWriteMask");
            // If the converted value is null, the setter stores an empty collection.
            References = (ReferenceNode[])decoder.ReadEncodeableArray("References", typeof(ReferenceNode));
            decoder.PopNamespace();
        }

        public virtual bool IsEqual(IEncodeable encodeable)
        {
            // The same instance is equal without any field being compared.
            if (Object.ReferenceEquals(this, encodeable)) return true;

            Node value = encodeable as Node;

            if (value == null) return false;

            // Only the attributes of this class and the references are compared. This method does
            // not compare the runtime type.
            return TypeUtils.IsEqual(NodeId, value.NodeId) && NodeClass == value.NodeClass && TypeUtils.IsEqual(BrowseName, value.BrowseName)
                && TypeUtils.IsEqual(DisplayName, value.DisplayName) && TypeUtils.IsEqual(Description, value.Description)
                && WriteMask == value.WriteMask && UserWriteMask == value.UserWriteMask && TypeUtils.IsEqual(References, value.References);
        }

        public virtual object Clone()
        {
            // MemberwiseClone copies NodeClass and the two masks. The reference-typed properties
            // are then replaced with copies from TypeUtils.Clone, so the clone does not hold the
            // source's instances.
            Node clone = (Node)MemberwiseClone();
            clone.NodeId = (NodeId)TypeUtils.Clone(NodeId);
            clone.BrowseName = (QualifiedName)TypeUtils.Clone(BrowseName);
            clone.DisplayName = (LocalizedText)TypeUtils.Clone(DisplayName);
            clone.Description = (LocalizedText)TypeUtils.Clone(Description);
            clone.References = (ReferenceNodeCollection)TypeUtils.Clone(References);
            return clone;
        }
        #endregion

        #region Attribute Access
        /// <summary>True if the node class has the attribute.</summary>
        public virtual bool HasAttribute(uint attributeId)
        {
            // Holds for every id from NodeId to UserWriteMask inclusive, which treats the ids in
            // that range as contiguous.
            return attributeId >= Attributes.NodeId && attributeId <= Attributes.UserWriteMask;
        }

        /// <summary>Reads an attribute of the node.</summary>
        public virtual StatusCode Read(IList<string> locales, uint attributeId, RequestEncoding messageEncoding, out Variant value)
        {
            // The out value is set before the switch, so it is Variant.Null when the id is not
            // handled.
            value = Variant.Null;

            switch (attributeId)
            {
                case Attributes.NodeId: value = new Variant(NodeId); break;
                // NodeClass is returned as its int value, not as the enum.
                case Attributes.NodeClass: value = new Variant((int)NodeClass); break;
                case Attributes.BrowseName: value = new Variant(BrowseName); break;
                case Attributes.DisplayName: value = new Variant(DisplayName); break;
                case Attributes.Description: value = new Variant(Description); break;
                case Attributes.WriteMask: value = new Variant(WriteMask); break;
                case Attributes.UserWriteMask: value = new Variant(UserWriteMask); break;
                default: return StatusCodes.BadAttributeIdInvalid;
            }

            return StatusCodes.Good;
        }

        /// <summary>Writes an attribute of the node; the value must have the attribute's type.</summary>
        public virtual StatusCode Write(uint attributeId, object value)
        {
            switch (attributeId)
            {
                // The identity and the class of a node cannot be changed through Write.
                case Attributes.NodeId:
                case Attributes.NodeClass:
                    return StatusCodes.BadNotWritable;
                case Attributes.BrowseName:
                    // The type is checked exactly, with no conversion. A null value, or an int
                    // given for a mask, gives BadTypeMismatch, so these attributes cannot be
                    // cleared through Write.
                    if (!(value is QualifiedName)) return StatusCodes.BadTypeMismatch;
                    BrowseName = (QualifiedName)value;
                    break;
                case Attributes.DisplayName:
                    if (!(value is LocalizedText)) return StatusCodes.BadTypeMismatch;
                    DisplayName = (LocalizedText)value;
                    break;
                case Attributes.Description:
                    if (!(value is LocalizedText)) return StatusCodes.BadTypeMismatch;
                    Description = (LocalizedText)value;
                    break;
                case Attributes.WriteMask:
                    if (!(value is uint)) return StatusCodes.BadTypeMismatch;
                    WriteMask = (uint)value;
                    break;
                case Attributes.UserWriteMask:
                    if (!(value is uint)) return StatusCodes.BadTypeMismatch;
                    UserWriteMask = (uint)value;
                    break;
                default:
                    // An id that the node class does not have gives BadAttributeIdInvalid.
                    if (!HasAttribute(attributeId)) return StatusCodes.BadAttributeIdInvalid;
                    break;
            }

            return StatusCodes.Good;
        }

        /// <summary>Returns the attributes of the node as used to add it to a server.</summary>
        public virtual NodeAttributes GetAttributes()
        {
            NodeAttributes attributes = new NodeAttributes();
            // The common attributes are filled by GetNodeAttributes, which subclasses can call on
            // their own NodeAttributes subclass.
            GetNodeAttributes(attributes);
            return attributes;
        }

        /// <summary>Copies the attributes that all node classes have.</summary>
        protected void GetNodeAttributes(NodeAttributes attributes)
        {
            attributes.DisplayName = DisplayName;
            attributes.Description = Description;
            attributes.WriteMask = WriteMask;
            attributes.UserWriteMask = UserWriteMask;
            // The bits are OR-ed in, so flags set before this call are kept. NodeId and BrowseName
            // are not part of NodeAttributes and are not copied.
            attributes.SpecifiedAttributes |= (uint)(NodeAttributesMask.DisplayName | NodeAttributesMask.Description | NodeAttributesMask.WriteMask | NodeAttributesMask.UserWriteMask);
        }
        #endregion

        #region IFormattable Members
        public override string ToString()
        {
            return ToString(null, null);
        }

        public virtual string ToString(string format, IFormatProvider formatProvider)
        {
            // Only the default format is accepted.
            if (!String.IsNullOrEmpty(format)) throw new FormatException();
            // Falls back from the DisplayName text to the BrowseName name to the NodeId text. It
            // gives an empty string only when NodeId is null.
            if (!LocalizedText.IsNullOrEmpty(DisplayName)) return DisplayName.Text;
            if (!QualifiedName.IsNull(BrowseName)) return BrowseName.Name;
            return NodeId != null ? NodeId.ToString() : String.Empty;
        }
        #endregion

        private ReferenceNodeCollection m_references;
    }
    #endregion

    #region Node Subclasses
    /// <summary>An object node (its EventNotifier attribute).</summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class ObjectNode : InstanceNode
    {
        /// <summary>
        /// All three ids are overridden together. If one were left out, that encoding would carry
        /// the base class's id.
        /// </summary>
        public override ExpandedNodeId TypeId { get { return DataTypeIds.ObjectNode; } }
        public override ExpandedNodeId BinaryEncodingId { get { return ObjectIds.ObjectNode_Encoding_DefaultBinary; } }
        public override ExpandedNodeId XmlEncodingId { get { return ObjectIds.ObjectNode_Encoding_DefaultXml; } }
    }

    /// <summary>A variable node.</summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class VariableNode : InstanceNode
    {
        public override ExpandedNodeId TypeId { get { return DataTypeIds.VariableNode; } }
        public override ExpandedNodeId BinaryEncodingId { get { return ObjectIds.VariableNode_Encoding_DefaultBinary; } }
        public override ExpandedNodeId XmlEncodingId { get { return ObjectIds.VariableNode_Encoding_DefaultXml; } }
    }

    /// <summary>A method node.</summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class MethodNode : InstanceNode
    {
        public override ExpandedNodeId TypeId { get { return DataTypeIds.MethodNode; } }
        public override ExpandedNodeId BinaryEncodingId { get { return ObjectIds.MethodNode_Encoding_DefaultBinary; } }
        public override ExpandedNodeId XmlEncodingId { get { return ObjectIds.MethodNode_Encoding_DefaultXml; } }
    }

    /// <summary>A view node.</summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class ViewNode : InstanceNode
    {
        public override ExpandedNodeId TypeId { get { return DataTypeIds.ViewNode; } }
        public override ExpandedNodeId BinaryEncodingId { get { return ObjectIds.ViewNode_Encoding_DefaultBinary; } }
        public override ExpandedNodeId XmlEncodingId { get { return ObjectIds.ViewNode_Encoding_DefaultXml; } }
    }

    /// <summary>A variable type node.</summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class VariableTypeNode : TypeNode
    {
        public override ExpandedNodeId TypeId { get { return DataTypeIds.VariableTypeNode; } }
        public override ExpandedNodeId BinaryEncodingId { get { return ObjectIds.VariableTypeNode_Encoding_DefaultBinary; } }
        public override ExpandedNodeId XmlEncodingId { get { return ObjectIds.VariableTypeNode_Encoding_DefaultXml; } }
    }

    /// <summary>A reference type node.</summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class ReferenceTypeNode : TypeNode
    {
        public override ExpandedNodeId TypeId { get { return DataTypeIds.ReferenceTypeNode; } }
        public override ExpandedNodeId BinaryEncodingId { get { return ObjectIds.ReferenceTypeNode_Encoding_DefaultBinary; } }
        public override ExpandedNodeId XmlEncodingId { get { return ObjectIds.ReferenceTypeNode_Encoding_DefaultXml; } }
    }

    /// <summary>
    /// A reference from a node: its type, its direction and its target.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class ReferenceNode : IEncodeable
    {
        public ReferenceNode()
        {
            // Both ids start as the shared null values rather than null.
            ReferenceTypeId = NodeId.Null;
            TargetId = ExpandedNodeId.Null;
        }

        [DataMember(Order = 1, IsRequired = false)] public NodeId ReferenceTypeId { get; set; }
        [DataMember(Order = 2, IsRequired = false)] public bool IsInverse { get; set; }
        [DataMember(Order = 3, IsRequired = false)] public ExpandedNodeId TargetId { get; set; }

        public virtual ExpandedNodeId TypeId { get { return DataTypeIds.ReferenceNode; } }
        public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.ReferenceNode_Encoding_DefaultBinary; } }
        public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.ReferenceNode_Encoding_DefaultXml; } }

        public virtual void Encode(IEncoder encoder)
        {
            // IsInverse sits between the two ids, and Decode reads the fields in this same order.
            encoder.PushNamespace(Namespaces.OpcUaXsd);
            encoder.WriteNodeId("ReferenceTypeId", ReferenceTypeId);
            encoder.WriteBoolean("IsInverse", IsInverse);
            encoder.WriteExpandedNodeId("TargetId", TargetId);
            encoder.PopNamespace();
        }

        public virtual void Decode(IDecoder decoder)
        {
            decoder.PushNamespace(Namespaces.OpcUaXsd);
            ReferenceTypeId = decoder.ReadNodeId("ReferenceTypeId");
            IsInverse = decoder.ReadBoolean("IsInverse");
            TargetId = decoder.ReadExpandedNodeId("TargetId");
            decoder.PopNamespace();
        }

        public virtual bool IsEqual(IEncodeable encodeable)
        {
            ReferenceNode value = encodeable as ReferenceNode;
            return value != null && TypeUtils.IsEqual(ReferenceTypeId, value.ReferenceTypeId) && IsInverse == value.IsInverse && TypeUtils.IsEqual(TargetId, value.TargetId);
        }

        public virtual object Clone()
        {
            // A new instance with copied ids, so the clone does not hold the source's id
            // instances.
            return new ReferenceNode() { ReferenceTypeId = (NodeId)TypeUtils.Clone(ReferenceTypeId), IsInverse = IsInverse, TargetId = (ExpandedNodeId)TypeUtils.Clone(TargetId) };
        }
    }

    /// <summary>
    /// The type hierarchy of a server, asked whether one type is a subtype of another.
    /// </summary>
    public interface ITypeTable
    {
        bool IsTypeOf(NodeId subTypeId, NodeId superTypeId);
    }
    #endregion

    #region NodeAttributes Classes
    /// <summary>
    /// The attributes given when a node is added; SpecifiedAttributes tells which are set.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class NodeAttributes : IEncodeable
    {
        /// <summary>
        /// A bit mask telling which of the attributes below apply. GetNodeAttributes sets the bits
        /// for the four common ones.
        /// </summary>
        [DataMember(Order = 1, IsRequired = false)] public uint SpecifiedAttributes { get; set; }
        [DataMember(Order = 2, IsRequired = false)] public LocalizedText DisplayName { get; set; }
        [DataMember(Order = 3, IsRequired = false)] public LocalizedText Description { get; set; }
        [DataMember(Order = 4, IsRequired = false)] public uint WriteMask { get; set; }
        [DataMember(Order = 5, IsRequired = false)] public uint UserWriteMask { get; set; }

        public virtual ExpandedNodeId TypeId { get { return DataTypeIds.NodeAttributes; } }
        public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.NodeAttributes_Encoding_DefaultBinary; } }
        public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.NodeAttributes_Encoding_DefaultXml; } }

        public virtual void Encode(IEncoder encoder)
        {
            encoder.PushNamespace(Namespaces.OpcUaXsd);
            encoder.WriteUInt32("SpecifiedAttributes", SpecifiedAttributes);
            encoder.WriteLocalizedText("DisplayName", DisplayName);
            encoder.WriteLocalizedText("Description", Description);
            encoder.WriteUInt32("WriteMask", WriteMask);
            encoder.WriteUInt32("UserWriteMask", UserWriteMask);
            encoder.PopNamespace();
        }

        public virtual void Decode(IDecoder decoder)
        {
            decoder.PushNamespace(Namespaces.OpcUaXsd);
            SpecifiedAttributes = decoder.ReadUInt32("SpecifiedAttributes");
            DisplayName = decoder.ReadLocalizedText("DisplayName");
            Description = decoder.ReadLocalizedText("Description");
            WriteMask = decoder.ReadUInt32("WriteMask");
            UserWriteMask = decoder.ReadUInt32("UserWriteMask");
            decoder.PopNamespace();
        }

        public virtual bool IsEqual(IEncodeable encodeable)
        {
            NodeAttributes value = encodeable as NodeAttributes;
            // Requires the same runtime type, so the subclasses' IsEqual can cast the argument
            // once the base has returned true.
            return value != null && value.GetType() == GetType() && SpecifiedAttributes == value.SpecifiedAttributes && TypeUtils.IsEqual(DisplayName, value.DisplayName)
                && TypeUtils.IsEqual(Description, value.Description) && WriteMask == value.WriteMask && UserWriteMask == value.UserWriteMask;
        }

        public virtual object Clone()
        {
            // A shallow copy: the clone shares DisplayName, Description and, in subclasses,
            // reference-typed properties such as DataTypeDefinition with the source.
            return MemberwiseClone();
        }
    }

    /// <summary>The attributes of a new data type node.</summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class DataTypeAttributes : NodeAttributes
    {
        [DataMember(Order = 6, IsRequired = false)] public bool IsAbstract { get; set; }
        [DataMember(Order = 7, IsRequired = false)] public ExtensionObject DataTypeDefinition { get; set; }

        public override ExpandedNodeId TypeId { get { return DataTypeIds.DataTypeAttributes; } }
        public override ExpandedNodeId BinaryEncodingId { get { return ObjectIds.DataTypeAttributes_Encoding_DefaultBinary; } }
        public override ExpandedNodeId XmlEncodingId { get { return ObjectIds.DataTypeAttributes_Encoding_DefaultXml; } }

        public override void Encode(IEncoder encoder)
        {
            // The base fields come first, each group inside its own namespace push. Decode must
            // read in this same order.
            base.Encode(encoder);
            encoder.PushNamespace(Namespaces.OpcUaXsd);
            encoder.WriteBoolean("IsAbstract", IsAbstract);
            encoder.WriteExtensionObject("DataTypeDefinition", DataTypeDefinition);
            encoder.PopNamespace();
        }

        public override void Decode(IDecoder decoder)
        {
            base.Decode(decoder);
            decoder.PushNamespace(Namespaces.OpcUaXsd);
            IsAbstract = decoder.ReadBoolean("IsAbstract");
            DataTypeDefinition = decoder.ReadExtensionObject("DataTypeDefinition");
            decoder.PopNamespace();
        }

        public override bool IsEqual(IEncodeable encodeable)
        {
            DataTypeAttributes value = encodeable as DataTypeAttributes;
            // value is not null whenever base.IsEqual is true, because the base already required
            // the same runtime type. Otherwise && stops before value is used.
            return base.IsEqual(encodeable) && IsAbstract == value.IsAbstract && TypeUtils.IsEqual(DataTypeDefinition, value.DataTypeDefinition);
        }
    }

    /// <summary>The attributes of a new object type node.</summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class ObjectTypeAttributes : NodeAttributes
    {
        [DataMember(Order = 6, IsRequired = false)] public bool IsAbstract { get; set; }

        public override ExpandedNodeId TypeId { get { return DataTypeIds.ObjectTypeAttributes; } }
        public override ExpandedNodeId BinaryEncodingId { get { return ObjectIds.ObjectTypeAttributes_Encoding_DefaultBinary; } }
        public override ExpandedNodeId XmlEncodingId { get { return ObjectIds.ObjectTypeAttributes_Encoding_DefaultXml; } }

        public override void Encode(IEncoder encoder)
        {
            base.Encode(encoder);
            encoder.PushNamespace(Namespaces.OpcUaXsd);
            encoder.WriteBoolean("IsAbstract", IsAbstract);
            encoder.PopNamespace();
        }

        public override void Decode(IDecoder decoder)
        {
            base.Decode(decoder);
            decoder.PushNamespace(Namespaces.OpcUaXsd);
            IsAbstract = decoder.ReadBoolean("IsAbstract");
            decoder.PopNamespace();
        }

        public override bool IsEqual(IEncodeable encodeable)
        {
            // The cast cannot fail once base.IsEqual is true, since the base requires the same
            // runtime type.
            return base.IsEqual(encodeable) && IsAbstract == ((ObjectTypeAttributes)encodeable).IsAbstract;
        }
    }

    /// <summary>The attributes of a new object node.</summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class ObjectAttributes : NodeAttributes
    {
        public override ExpandedNodeId TypeId { get { return DataTypeIds.ObjectAttributes; } }
        public override ExpandedNodeId BinaryEncodingId { get { return ObjectIds.ObjectAttributes_Encoding_DefaultBinary; } }
        public override ExpandedNodeId XmlEncodingId { get { return ObjectIds.ObjectAttributes_Encoding_DefaultXml; } }
    }

    /// <summary>The attributes of a new variable node.</summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class VariableAttributes : NodeAttributes
    {
        public override ExpandedNodeId TypeId { get { return DataTypeIds.VariableAttributes; } }
        public override ExpandedNodeId BinaryEncodingId { get { return ObjectIds.VariableAttributes_Encoding_DefaultBinary; } }
        public override ExpandedNodeId XmlEncodingId { get { return ObjectIds.VariableAttributes_Encoding_DefaultXml; } }
    }

    /// <summary>The attributes of a new method node.</summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class MethodAttributes : NodeAttributes
    {
        public override ExpandedNodeId TypeId { get { return DataTypeIds.MethodAttributes; } }
        public override ExpandedNodeId BinaryEncodingId { get { return ObjectIds.MethodAttributes_Encoding_DefaultBinary; } }
        public override ExpandedNodeId XmlEncodingId { get { return ObjectIds.MethodAttributes_Encoding_DefaultXml; } }
    }

    /// <summary>The attributes of a new variable type node.</summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class VariableTypeAttributes : NodeAttributes
    {
        public override ExpandedNodeId TypeId { get { return DataTypeIds.VariableTypeAttributes; } }
        public override ExpandedNodeId BinaryEncodingId { get { return ObjectIds.VariableTypeAttributes_Encoding_DefaultBinary; } }
        public override ExpandedNodeId XmlEncodingId { get { return ObjectIds.VariableTypeAttributes_Encoding_DefaultXml; } }
    }

    /// <summary>The attributes of a new reference type node.</summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class ReferenceTypeAttributes : NodeAttributes
    {
        public override ExpandedNodeId TypeId { get { return DataTypeIds.ReferenceTypeAttributes; } }
        public override ExpandedNodeId BinaryEncodingId { get { return ObjectIds.ReferenceTypeAttributes_Encoding_DefaultBinary; } }
        public override ExpandedNodeId XmlEncodingId { get { return ObjectIds.ReferenceTypeAttributes_Encoding_DefaultXml; } }
    }

    /// <summary>The attributes of a new view node.</summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class ViewAttributes : NodeAttributes
    {
        public override ExpandedNodeId TypeId { get { return DataTypeIds.ViewAttributes; } }
        public override ExpandedNodeId BinaryEncodingId { get { return ObjectIds.ViewAttributes_Encoding_DefaultBinary; } }
        public override ExpandedNodeId XmlEncodingId { get { return ObjectIds.ViewAttributes_Encoding_DefaultXml; } }
    }
    #endregion
}
