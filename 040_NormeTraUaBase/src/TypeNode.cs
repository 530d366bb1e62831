using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Runtime.Serialization;

using NormeTra.UaBase;

namespace NormeTra.UaBase
{
    #region TypeNode Class
    /// <summary>
    /// Describes TypeNode.
    /// </summary>
    [DataContract(Namespace = NormeTra.UaBase.Namespaces.OpcUaXsd)]
    public class TypeNode : Node, IFormattable
    {      
        #region Constructors
        /// <summary>
        /// The default constructor.
        /// </summary>
        public TypeNode()
        {
            Initialize();
        } 

        /// <summary>
        /// The data contract serializer does not run constructors, so this callback gives
        /// deserialized instances the same initialization as constructed ones.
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
            // Overridden so encoders and decoders identify this object as a TypeNode rather than
            // as its base Node.
            get { return DataTypeIds.TypeNode; }
        }
               
        /// <summary>
        /// The NodeId for the DataType when encoded in a binary file or stream.
        /// </summary>
        public override ExpandedNodeId BinaryEncodingId
        {
            get { return ObjectIds.TypeNode_Encoding_DefaultBinary; }
        }
        
        /// <summary>
        /// The NodeId for the DataType when encoded in an XML file or stream.
        /// </summary>
        public override ExpandedNodeId XmlEncodingId
        {
            get { return ObjectIds.TypeNode_Encoding_DefaultXml; }
        }
        #endregion

        #region IEncodeable Members
        /// <summary>
        /// Encodes the object (DATA only) using the encoder.
        /// </summary>
        public override void Encode(IEncoder encoder)
        {
            // Base fields come first, and Decode must read them in this same order.
            base.Encode(encoder);

            // Push and pop must stay paired so the caller's namespace stack is restored after
            // encoding.
            encoder.PushNamespace(Namespaces.OpcUaXsd);
            
            encoder.PopNamespace();
        }

        /// <summary>
        /// Decodes the object (DATA only) using the decoder.
        /// </summary>
        public override void Decode(IDecoder decoder)
        {
            // Reads base fields first, matching the order Encode writes them.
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

            TypeNode value = encodeable as TypeNode;

            // Null and any object that is not a TypeNode or derived from it compare unequal
            // without reaching the base comparison.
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
            // The cast throws InvalidCastException if the base copy is not a TypeNode.
            TypeNode clone = (TypeNode)base.Clone();

            return clone;
        }
        #endregion
        
        #region Public Fields
        /// <summary>
        /// The SuperTypeId.
        /// </summary>
        public NodeId SuperTypeId { get; set; }
         
        #endregion
    }
    #endregion
    
    #region TypeNodeCollection Class
    /// <summary>
    /// A collection of TypeNode objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfTypeNode", Namespace = Namespaces.OpcUaXsd, ItemName = "TypeNode")]
    public class TypeNodeCollection : List<TypeNode>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public TypeNodeCollection() {}

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public TypeNodeCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with the values from the enumerator (performs a shallow copy).
        /// </summary>
        /// <param name="collection">A collection to copy into the new collection.</param>
        public TypeNodeCollection(IEnumerable<TypeNode> collection) : base(collection) {}
        #endregion

        #region Static Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator TypeNodeCollection(TypeNode[] values)
        {
            if (values != null)
            {
                return new TypeNodeCollection(values);
            }

            // A null array yields an empty collection, never null.
            return new TypeNodeCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator TypeNode[](TypeNodeCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            // Null maps to null here, so a null array round-tripped through a collection returns
            // as an empty array, not null.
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
            TypeNodeCollection clone = new TypeNodeCollection(Count);

            for (int ii = 0; ii < Count; ii++)
            {
                // The cast throws InvalidCastException if the copy is not a TypeNode.
                clone.Add((TypeNode)NormeTra.UaBase.TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endregion
}
