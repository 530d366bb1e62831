#region Using Directives
using System;
using System.Runtime.Serialization;
using System.Reflection;
using System.Collections.Generic;

using NormeTra.UaBase;
#endregion

#pragma warning disable 1591

namespace NormeTra.UaBase
{
    #region DataTypeNode Class
    #if (!OPCUA_EXCLUDE_DataTypeNode)
    /// <summary>
    /// A type that defines the format and semantics of a Variable value.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class DataTypeNode : TypeNode
    {
        #region Private Fields
        private bool m_isAbstract;
        private ExtensionObject m_dataTypeDefinition;
        #endregion

        #region Constructors
        /// <summary>
        /// The default constructor.
        /// </summary>
        public DataTypeNode()
        {
            Initialize();
        }

        [OnDeserializing]
        private void Initialize(StreamingContext context)
        {
            Initialize();
        }

        private void Initialize()
        {
           m_isAbstract = true;
           m_dataTypeDefinition = null;
        }
        #endregion
        
        #region Public Properties
        /// <summary>
        /// If TRUE no instances of the NodeClass can be created by the client.
        /// </summary>
        [DataMember(Name="IsAbstract", IsRequired=false, Order=1)]
        public bool IsAbstract
        {
            get { return m_isAbstract; }
            set { m_isAbstract = value; }
        }

        /// <summary>
        /// Describes an abstract DataType.
        /// </summary>
        [DataMember(Name="DataTypeDefinition", IsRequired=false, Order=2)]
        public ExtensionObject DataTypeDefinition
        {
            get { return m_dataTypeDefinition; }
            set { m_dataTypeDefinition = value; }
        }
        #endregion

        #region Overridden Methods
        /// <summary>
        /// Gets the TypeId.
        /// </summary>
        public override ExpandedNodeId TypeId
        {
            get 
            { 
                return DataTypeIds.DataTypeNode; 
            }
        }

        /// <summary>
        /// Gets the BinaryEncodingId.
        /// </summary>
        public override ExpandedNodeId BinaryEncodingId
        {
            get 
            { 
                return ObjectIds.DataTypeNode_Encoding_DefaultBinary; 
            }
        }

        /// <summary>
        /// Gets the XmlEncodingId.
        /// </summary>
        public override ExpandedNodeId XmlEncodingId
        {
            get 
            { 
                return ObjectIds.DataTypeNode_Encoding_DefaultXml; 
            }
        }
        #endregion
        
        #region IEncodeable Members
        /// <summary>
        /// Encodes this object using a binary encoder.
        /// </summary>
        public override void Encode(IEncoder encoder)
        {
            base.Encode(encoder);

            encoder.PushNamespace(Namespaces.OpcUaXsd);

            encoder.WriteBoolean("IsAbstract", IsAbstract);
        	
        	encoder.WriteExtensionObject("DataTypeDefinition", DataTypeDefinition);

            encoder.PopNamespace();
        }

        /// <summary>
        /// Decodes this object using a binary decoder.
        /// </summary>
        public override void Decode(IDecoder decoder)
        {
            base.Decode(decoder);

            decoder.PushNamespace(Namespaces.OpcUaXsd);

            IsAbstract = decoder.ReadBoolean("IsAbstract");
        	
        	DataTypeDefinition = decoder.ReadExtensionObject("DataTypeDefinition");

            decoder.PopNamespace();
        }

        /// <summary>
        /// Returns true if the objects are equal.
        /// </summary>
        public override bool IsEqual(IEncodeable encodeable)
        {
            if (Object.ReferenceEquals(this, encodeable))
            {
                return true;
            }

            DataTypeNode encodeableFieldInstance = encodeable as DataTypeNode;

            if (encodeableFieldInstance == null)
            {
                return false;
            }

            if (!base.IsEqual(encodeable))
            {
                return false;
            }

        	if (!TypeUtils.IsEqual(m_isAbstract, encodeableFieldInstance.m_isAbstract)) return false;
        	if (!TypeUtils.IsEqual(m_dataTypeDefinition, encodeableFieldInstance.m_dataTypeDefinition)) return false;

            return true;
        }

        /// <summary>
        /// Makes a deep copy of the object.
        /// </summary>
        public override object Clone()
        {
            DataTypeNode clone = (DataTypeNode)base.Clone();

            clone.m_isAbstract = (bool)TypeUtils.Clone(m_isAbstract);
            clone.m_dataTypeDefinition = (ExtensionObject)TypeUtils.Clone(m_dataTypeDefinition);
            return clone;
        }
        #endregion
        
        #region Public Properties
        /// <summary>
        /// An object that describes the DataTypeDefinition attribute of the node.
        /// </summary>
        /// <remarks>
        /// The value of this property reflects the value of the DataTypeDefinition attribute and can also be accessed 
        /// by calling the Read()/Write() methods with attributeId = Attributes.DataTypeDefinition.
        /// </remarks>
        public DataTypeDefinitionSettings DataTypeDefinitionSettings { get; set; }
        #endregion

        #region Overridden Methods
        /// <summary>
        /// Returns true if the specified attribute is defined for the node.
        /// </summary>
        public override bool HasAttribute(uint attributeId)
        {
            switch (attributeId)
            {
                case Attributes.IsAbstract: { return true; }

                case Attributes.DataTypeDefinition:
                { 
                	return true;
                }
            }

            return base.HasAttribute(attributeId);
        }

        /// <summary>
        /// Reads the value for the specified attribute.
        /// </summary>
        /// <param name="locales">The locales.</param>
        /// <param name="attributeId">The attribute id.</param>
        /// <param name="messageEncoding">The message encoding.</param>
        /// <param name="value">The value.</param>
        public override StatusCode Read(IList<string> locales, uint attributeId, RequestEncoding messageEncoding, out Variant value)
        {
            value = Variant.Null;
            
            switch (attributeId)
            {
                case Attributes.IsAbstract:
                {
                    value = new Variant(IsAbstract, TypeInfo.Scalars.Boolean);
                    return StatusCode.Good;
                }

                case Attributes.DataTypeDefinition:
                {
                    if (DataTypeDefinitionSettings == null) return StatusCodes.BadAttributeIdInvalid;
                    value = new Variant(DataTypeDefinitionSettings.ToExtensionObject(messageEncoding));
                    return StatusCode.Good;
                }

                default:
                {
                    return base.Read(locales, attributeId, messageEncoding, out value);
                }
            }
        }

        /// <summary>
        /// Writes the value for the specified attribute.
        /// </summary>
        /// <param name="attributeId">The attribute id.</param>
        /// <param name="value">The value.</param>
        public override StatusCode Write(uint attributeId, object value)
        {
            switch (attributeId)
            {
                case Attributes.IsAbstract:
                {
                    if (!typeof(bool).IsInstanceOfType(value)) return StatusCodes.BadTypeMismatch;
                    IsAbstract = (bool)value;
                    break;
                }

                case Attributes.DataTypeDefinition:
                {
                	if (!typeof(ExtensionObject).IsInstanceOfType(value)) return StatusCodes.BadTypeMismatch;
                    DataTypeDefinition = (ExtensionObject)value;
                    DataTypeDefinitionSettings = DataTypeDefinition.Body as DataTypeDefinitionSettings;
                    break;
                }
            }

            return base.Write(attributeId, value);
        }
        
        /// <summary>
        /// Gets the attributes describing the node.
        /// </summary>
        public override NodeAttributes GetAttributes()
        {
            DataTypeAttributes attributes = new DataTypeAttributes();
            GetNodeAttributes(attributes);

            attributes.IsAbstract = this.IsAbstract;
            attributes.SpecifiedAttributes |= (uint)NodeAttributesMask.IsAbstract;
            if (this.DataTypeDefinitionSettings != null)
            {
                attributes.DataTypeDefinition = this.DataTypeDefinitionSettings.ToExtensionObject(RequestEncoding.Binary);
                attributes.SpecifiedAttributes |= (uint)NodeAttributesMask.DataTypeDefinition;
            }
            return attributes;
        }
        #endregion
    }
    #endif
    #endregion
}
