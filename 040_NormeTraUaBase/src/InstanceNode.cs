using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Runtime.Serialization;

using NormeTra.UaBase;

namespace NormeTra.UaBase
{
    #region InstanceNode Class
    /// <summary>
    /// Describes InstanceNode.
    /// </summary>
    [DataContract(Namespace = NormeTra.UaBase.Namespaces.OpcUaXsd)]
    public class InstanceNode : Node
    {      
        #region Constructors
        /// <summary>
        /// The default constructor.
        /// </summary>
        public InstanceNode()
        {
            Initialize();
        } 

        /// <summary>
        /// The data contract serializer does not run constructors, so this callback repeats the
        /// constructor's initialization for deserialized instances.
        /// </summary>
        [OnDeserializing()]
        private void Initialize(StreamingContext context)
        {
            Initialize();
        }          
        #endregion
        
        #region Private Methods
        private void Initialize()
        {
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// The NodeId for the DataType that identifies the encoded object.
        /// </summary>
        public override ExpandedNodeId TypeId
        {
            // Overridden so encoders and decoders identify this object as an InstanceNode rather
            // than as its base Node.
            get { return DataTypeIds.InstanceNode; }
        }
               
        /// <summary>
        /// The NodeId for the DataType when encoded in a binary file or stream.
        /// </summary>
        public override ExpandedNodeId BinaryEncodingId
        {
            get { return ObjectIds.InstanceNode_Encoding_DefaultBinary; }
        }
        
        /// <summary>
        /// The NodeId for the DataType when encoded in an XML file or stream.
        /// </summary>
        public override ExpandedNodeId XmlEncodingId
        {
            get { return ObjectIds.InstanceNode_Encoding_DefaultXml; }
        }
        #endregion

        #region IEncodeable Members
        /// <summary>
        /// Encodes the object (DATA only) using the encoder.
        /// </summary>
        public override void Encode(IEncoder encoder)
        {
            // Base fields are written first, and Decode must read them in the same order.
            base.Encode(encoder);

            // Push and pop must stay paired so the caller's namespace stack is unchanged once
            // encoding returns.
            encoder.PushNamespace(Namespaces.OpcUaXsd);
            
            encoder.PopNamespace();
        }

        /// <summary>
        /// Decodes the object (DATA only) using the decoder.
        /// </summary>
        public override void Decode(IDecoder decoder)
        {
            // Reads base fields first, mirroring the order in which Encode writes them.
            base.Decode(decoder);

            decoder.PushNamespace(Namespaces.OpcUaXsd);
            
            decoder.PopNamespace();
        }

        /// <summary>
        /// Returns true if the objects are equal, note this method must be virtual to ensure derived classes are compared correctly.
        /// </summary>
        public override bool IsEqual(IEncodeable encodeable)
        {
            // check for reference equals.
            if (Object.ReferenceEquals(this, encodeable))
            {
                return true;
            }

            InstanceNode value = encodeable as InstanceNode;

            // Rejects null and any object that is neither an InstanceNode nor derived from one,
            // before the base comparison runs.
            if (value == null)
            {                
                return false;
            }

            if (!base.IsEqual(encodeable)) return false;

            return true;
        }

        /// <summary>
        /// Makes a copy of the object.
        /// </summary>
        public override object Clone()
        {
            // The cast throws InvalidCastException if the base copy is not an InstanceNode.
            InstanceNode clone = (InstanceNode)base.Clone();

            return clone;
        }
        #endregion
        
        #region Public Fields
        /// <summary>
        /// The ParentNodeId.
        /// </summary>
        public NodeId ParentNodeId { get; set; }

        /// <summary>
        /// The TypeDefinitionId.
        /// </summary>
        public NodeId TypeDefinitionId { get; set; }

        /// <summary>
        /// The ModellingRuleId.
        /// </summary>
        public NodeId ModellingRuleId { get; set; }
         
        #endregion
    }
    #endregion
    
    #region InstanceNodeCollection Class
    /// <summary>
    /// A collection of InstanceNode objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfInstanceNode", Namespace = Namespaces.OpcUaXsd, ItemName = "InstanceNode")]
    public class InstanceNodeCollection : List<InstanceNode>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public InstanceNodeCollection() {}

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public InstanceNodeCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with the values from the enumerator (performs a shallow copy).
        /// </summary>
        /// <param name="collection">A collection to copy into the new collection.</param>
        public InstanceNodeCollection(IEnumerable<InstanceNode> collection) : base(collection) {}
        #endregion

        #region Static Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator InstanceNodeCollection(InstanceNode[] values)
        {
            if (values != null)
            {
                return new InstanceNodeCollection(values);
            }

            // A null array yields an empty collection rather than null, so the implicit conversion
            // never returns null.
            return new InstanceNodeCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator InstanceNode[](InstanceNodeCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            // Null maps to null here, so a null array converted to a collection and back comes out
            // as an empty array of length 0, not null.
            return null;
        }
        #endregion

        #region ICloneable Members
        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            // Capacity is preset to Count so adding the copies never regrows the list.
            InstanceNodeCollection clone = new InstanceNodeCollection(Count);

            for (int ii = 0; ii < Count; ii++)
            {
                // The cast throws InvalidCastException if the copy is not an InstanceNode.
                clone.Add((InstanceNode)NormeTra.UaBase.TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endregion
}
