using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
#region ObjectNodeCollection Class
#if (!OPCUA_EXCLUDE_ObjectNode)
/// <summary>
/// A collection of ObjectNode objects.
/// </summary>
[CollectionDataContract(Name = "ListOfObjectNode", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "ObjectNode")]
public class ObjectNodeCollection : List<ObjectNode>, ICloneable
{
    #region Public Methods

    /// <summary>
    /// Initializes an instance with default values.
    /// </summary>
    public ObjectNodeCollection() {}

    /// <summary>
    /// Initializes the collection with the specified capacity.
    /// </summary>
    public ObjectNodeCollection(int capacity) : base(capacity) {}

    /// <summary>
    /// Initializes the collection with the specified collection.
    /// </summary>
    public ObjectNodeCollection(IEnumerable<ObjectNode> collection) : base(collection) {}

    /// <summary>
    /// Converts an array to a collection.
    /// </summary>
    public static implicit operator ObjectNodeCollection(ObjectNode[] values)
    {
        if (values != null)
        {
            return new ObjectNodeCollection(values);
        }
        
        return new ObjectNodeCollection();
    }
    
    /// <summary>
    /// Converts a collection to an array.
    /// </summary>
    public static explicit operator ObjectNode[](ObjectNodeCollection values)
    {
        if (values != null)
        {
            return values.ToArray();
        }
        
        return null;
    }
    #endregion
    
    #region ICloneable Members

    /// <summary>
    /// Creates a deep copy of the collection.
    /// </summary>
    public object Clone()
    {
        var clone = new ObjectNodeCollection(this.Count);
        
        for (int ii = 0; ii < this.Count; ii++)
        {
            clone.Add((ObjectNode)TypeUtils.Clone(this[ii]));
        }

        return clone;
    }
    #endregion
}
#endif
#endregion

#region ObjectTypeNode Class
#if (!OPCUA_EXCLUDE_ObjectTypeNode)
/// <summary>
/// A node that describes an object type.
/// </summary>
[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
public class ObjectTypeNode : TypeNode
{
    #region Constructors

    /// <summary>
    /// Initializes the object with default values.
    /// </summary>
    public ObjectTypeNode()
    {
        Initialize();
    }
    #endregion

    #region Private Members

    private bool m_isAbstract;

    [OnDeserializing]
    private void Initialize(StreamingContext context)
    {
        Initialize();
    }

    private void Initialize()
    {
        m_isAbstract = true;
    }
    #endregion

    #region Public Properties

    /// <remarks />
	[DataMember(Name="IsAbstract", IsRequired=false, Order=1)]
    public bool IsAbstract { get { return m_isAbstract;  } set { m_isAbstract = value; } }
	#endregion

    #region IEncodeable Members

    /// <summary>
    /// Returns the data type id of the node.
    /// </summary>
    public override ExpandedNodeId TypeId
    {
        get { return DataTypeIds.ObjectTypeNode; }
    }

    /// <summary>
    /// Returns the id of the default binary encoding for the node.
    /// </summary>
    public override ExpandedNodeId BinaryEncodingId
    {
        get { return ObjectIds.ObjectTypeNode_Encoding_DefaultBinary; }
    }

    /// <summary>
    /// Returns the id of the default XML encoding for the node.
    /// </summary>
    public override ExpandedNodeId XmlEncodingId
    {
        get { return ObjectIds.ObjectTypeNode_Encoding_DefaultXml; }
    }

    /// <summary>
    /// Encodes the object (does not include the object type id).
    /// </summary>
    public override void Encode(IEncoder encoder)
    {
        base.Encode(encoder);

        encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

        encoder.WriteBoolean("IsAbstract", IsAbstract);

        encoder.PopNamespace();
    }

    /// <summary>
    /// Decodes the object (does not expect object type id to encoded).
    /// </summary>
    public override void Decode(IDecoder decoder)
    {
        base.Decode(decoder);

        decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

        IsAbstract = decoder.ReadBoolean("IsAbstract");

        decoder.PopNamespace();
    }

    /// <summary>
    /// Returns true if the objects have equivalent values.
    /// </summary>
    public override bool IsEqual(IEncodeable encodeable)
    {
        if (Object.ReferenceEquals(this, encodeable))
        {
            return true;
        }

        var value = encodeable as ObjectTypeNode;

        if (value == null)
        {
            return false;
        }

        if (!base.IsEqual(encodeable))
        {
            return false;
        }

        if (!TypeUtils.IsEqual(m_isAbstract, value.m_isAbstract)) { return false; }

        return true;
    }

    /// <summary>
    /// Creates a copy of the object (performs a deep copy).
    /// </summary>
    public override object Clone()
    {
        var clone = (ObjectTypeNode)base.Clone();

        clone.m_isAbstract = (Boolean)TypeUtils.Clone(m_isAbstract);

        return clone;
    }
    #endregion

    #region Protected Members

    /// <summary>
    /// Returns true if the node has the specified attribute.
    /// </summary>
    public override bool HasAttribute(uint attributeId)
    {
        switch (attributeId)
        {
            case Attributes.IsAbstract : { return true; }
        }
        
        return base.HasAttribute(attributeId);
    }

    /// <summary>
    /// Reads the attribute value.
    /// </summary>
    public override StatusCode Read(IList<string> locales, uint attributeId, RequestEncoding messageEncoding, out Variant value)
    {
        value = Variant.Null;

        switch (attributeId)
        {
            case Attributes.IsAbstract:
            {
                value = new Variant(IsAbstract, TypeInfo.Scalars.Boolean);
                break;
            }

            default:
            {
                return base.Read(locales, attributeId, messageEncoding, out value);
            }
        }

        return StatusCodes.Good;
    }

    /// <summary>
    /// Writes the attribute value.
    /// </summary>
    public override StatusCode Write(uint attributeId, object value)
    {
        switch (attributeId)
        {
            case Attributes.IsAbstract:
            {
                if (!typeof(bool).IsInstanceOfType(value))
                {
                    return StatusCodes.BadTypeMismatch;
                }

                IsAbstract = (bool)value;
                break;
            }
        }

        return base.Write(attributeId, value);
    }

    /// <summary>
    /// Creates the attributes object for the node.
    /// </summary>
    public override NodeAttributes GetAttributes()
    {
        var attributes = new ObjectTypeAttributes();

        GetNodeAttributes(attributes);
        attributes.IsAbstract = IsAbstract;
        attributes.SpecifiedAttributes |= (uint)NodeAttributesMask.IsAbstract;
        
        return attributes;
    }
    #endregion
}
#endif
#endregion

#region ObjectTypeNodeCollection Class
#if (!OPCUA_EXCLUDE_ObjectTypeNode)
/// <summary>
/// A collection of ObjectTypeNode objects.
/// </summary>
[CollectionDataContract(Name = "ListOfObjectTypeNode", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "ObjectTypeNode")]
public class ObjectTypeNodeCollection : List<ObjectTypeNode>, ICloneable
{
    #region Public Methods

    /// <summary>
    /// Initializes an instance with default values.
    /// </summary>
    public ObjectTypeNodeCollection() {}

    /// <summary>
    /// Initializes the collection with the specified capacity.
    /// </summary>
    public ObjectTypeNodeCollection(int capacity) : base(capacity) {}

    /// <summary>
    /// Initializes the collection with the specified collection.
    /// </summary>
    public ObjectTypeNodeCollection(IEnumerable<ObjectTypeNode> collection) : base(collection) {}

    /// <summary>
    /// Converts an array to a collection.
    /// </summary>
    public static implicit operator ObjectTypeNodeCollection(ObjectTypeNode[] values)
    {
        if (values != null)
        {
            return new ObjectTypeNodeCollection(values);
        }
        
        return new ObjectTypeNodeCollection();
    }
    
    /// <summary>
    /// Converts a collection to an array.
    /// </summary>
    public static explicit operator ObjectTypeNode[](ObjectTypeNodeCollection values)
    {
        if (values != null)
        {
            return values.ToArray();
        }
        
        return null;
    }
    #endregion
    
    #region ICloneable Members

    /// <summary>
    /// Creates a deep copy of the collection.
    /// </summary>
    public object Clone()
    {
        var clone = new ObjectTypeNodeCollection(this.Count);
        
        for (int ii = 0; ii < this.Count; ii++)
        {
            clone.Add((ObjectTypeNode)TypeUtils.Clone(this[ii]));
        }

        return clone;
    }
    #endregion
}
#endif
#endregion

#region VariableNodeCollection Class
#if (!OPCUA_EXCLUDE_VariableNode)
/// <summary>
/// A collection of VariableNode objects.
/// </summary>
[CollectionDataContract(Name = "ListOfVariableNode", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "VariableNode")]
public class VariableNodeCollection : List<VariableNode>, ICloneable
{
    #region Public Methods

    /// <summary>
    /// Initializes an instance with default values.
    /// </summary>
    public VariableNodeCollection() {}

    /// <summary>
    /// Initializes the collection with the specified capacity.
    /// </summary>
    public VariableNodeCollection(int capacity) : base(capacity) {}

    /// <summary>
    /// Initializes the collection with the specified collection.
    /// </summary>
    public VariableNodeCollection(IEnumerable<VariableNode> collection) : base(collection) {}

    /// <summary>
    /// Converts an array to a collection.
    /// </summary>
    public static implicit operator VariableNodeCollection(VariableNode[] values)
    {
        if (values != null)
        {
            return new VariableNodeCollection(values);
        }
        
        return new VariableNodeCollection();
    }
    
    /// <summary>
    /// Converts a collection to an array.
    /// </summary>
    public static explicit operator VariableNode[](VariableNodeCollection values)
    {
        if (values != null)
        {
            return values.ToArray();
        }
        
        return null;
    }
    #endregion
    
    #region ICloneable Members

    /// <summary>
    /// Creates a deep copy of the collection.
    /// </summary>
    public object Clone()
    {
        var clone = new VariableNodeCollection(this.Count);
        
        for (int ii = 0; ii < this.Count; ii++)
        {
            clone.Add((VariableNode)TypeUtils.Clone(this[ii]));
        }

        return clone;
    }
    #endregion
}
#endif
#endregion

#region VariableTypeNodeCollection Class
#if (!OPCUA_EXCLUDE_VariableTypeNode)
/// <summary>
/// A collection of VariableTypeNode objects.
/// </summary>
[CollectionDataContract(Name = "ListOfVariableTypeNode", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "VariableTypeNode")]
public class VariableTypeNodeCollection : List<VariableTypeNode>, ICloneable
{
    #region Public Methods

    /// <summary>
    /// Initializes an instance with default values.
    /// </summary>
    public VariableTypeNodeCollection() {}

    /// <summary>
    /// Initializes the collection with the specified capacity.
    /// </summary>
    public VariableTypeNodeCollection(int capacity) : base(capacity) {}

    /// <summary>
    /// Initializes the collection with the specified collection.
    /// </summary>
    public VariableTypeNodeCollection(IEnumerable<VariableTypeNode> collection) : base(collection) {}

    /// <summary>
    /// Converts an array to a collection.
    /// </summary>
    public static implicit operator VariableTypeNodeCollection(VariableTypeNode[] values)
    {
        if (values != null)
        {
            return new VariableTypeNodeCollection(values);
        }
        
        return new VariableTypeNodeCollection();
    }
    
    /// <summary>
    /// Converts a collection to an array.
    /// </summary>
    public static explicit operator VariableTypeNode[](VariableTypeNodeCollection values)
    {
        if (values != null)
        {
            return values.ToArray();
        }
        
        return null;
    }
    #endregion
    
    #region ICloneable Members

    /// <summary>
    /// Creates a deep copy of the collection.
    /// </summary>
    public object Clone()
    {
        var clone = new VariableTypeNodeCollection(this.Count);
        
        for (int ii = 0; ii < this.Count; ii++)
        {
            clone.Add((VariableTypeNode)TypeUtils.Clone(this[ii]));
        }

        return clone;
    }
    #endregion
}
#endif
#endregion
}
