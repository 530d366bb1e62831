/*
 * Defines OPC UA data-contract types: list wrappers for generic attributes, add-nodes requests and
 * add-nodes responses, plus the add-nodes response message itself. Each list class converts to and
 * from plain arrays and deep-copies by cloning every element through TypeUtils. AddNodesResponse
 * holds a header, a result list and a diagnostic list, and keeps both lists non-null from
 * construction, deserialization and property assignment onward. Its Encode and Decode push the
 * Types.xsd namespace, handle the three fields in the same order as their DataMember Order values,
 * then pop the namespace. Equality and cloning then work field by field.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Resources;
using System.IO.Compression;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Serialization;

namespace NormeTra.UaBase
{
    #region  class GenericAttributeValueCollection

    /// <summary>
    /// A generic collection of GenericAttributeValue Object objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfGenericAttributeValue", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "GenericAttributeValue")]
    public class GenericAttributeValueCollection : List<GenericAttributeValue>, System.ICloneable
    {
        #region Constructors

        /// <remarks />
        public GenericAttributeValueCollection() { }

        /// <remarks />
        public GenericAttributeValueCollection(int capacity) : base(capacity) { }

        /// <remarks />
        public GenericAttributeValueCollection(IEnumerable<GenericAttributeValue> collection) : base(collection) { }
        #endregion

        #region Static Operators
        /// <remarks />
        public static implicit operator GenericAttributeValueCollection(GenericAttributeValue[] values)
        {
            // A null array yields an empty collection rather than null, so callers that assign a
            // decoded array never have to null-check the result.
            if (values != null)
            {
                // The List constructor copies the elements, so later changes to the source array
                // do not reach the collection.
                return new GenericAttributeValueCollection(values);
            }

            return new GenericAttributeValueCollection();
        }

        /// <remarks />
        public static explicit operator GenericAttributeValue[](GenericAttributeValueCollection values)
        {
            // This conversion is not symmetric with the implicit one: a null collection maps back
            // to a null array, not an empty one.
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
            // Presizing to Count avoids regrowth while the loop appends exactly Count clones.
            var clone = new GenericAttributeValueCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                // Each element is cloned on its own and cast back, so the copy shares no element
                // instances with this list; a list of three items gives a new list of three new
                // items.
                clone.Add((GenericAttributeValue)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endregion


    #region  class GenericAttributesCollection

    /// <summary>
    /// A generic collection of GenericAttributes Object objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfGenericAttributes", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "GenericAttributes")]
    public class GenericAttributesCollection : List<GenericAttributes>, System.ICloneable
    {
        #region Constructors

        /// <remarks />
        public GenericAttributesCollection() { }

        /// <remarks />
        public GenericAttributesCollection(int capacity) : base(capacity) { }

        /// <remarks />
        public GenericAttributesCollection(IEnumerable<GenericAttributes> collection) : base(collection) { }
        #endregion

        #region Static Operators
        /// <remarks />
        public static implicit operator GenericAttributesCollection(GenericAttributes[] values)
        {
            // Same null-to-empty rule as the other list wrappers: a null array converts to an
            // empty GenericAttributesCollection.
            if (values != null)
            {
                return new GenericAttributesCollection(values);
            }

            return new GenericAttributesCollection();
        }

        /// <remarks />
        public static explicit operator GenericAttributes[](GenericAttributesCollection values)
        {
            // A null collection converts to a null array.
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
            var clone = new GenericAttributesCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                // Per-element clone keeps the copy independent of the source list's items.
                clone.Add((GenericAttributes)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endregion



    #region AddNodesRequestCollection Class

    /// <summary>
    /// A collection of AddNodesRequest objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfAddNodesRequest", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "AddNodesRequest")]
    public class AddNodesRequestCollection : List<AddNodesRequest>, System.ICloneable
    {
        #region Constructors
        /// <remarks />
        public AddNodesRequestCollection() { }

        /// <remarks />
        public AddNodesRequestCollection(int capacity) : base(capacity) { }

        /// <remarks />
        public AddNodesRequestCollection(IEnumerable<AddNodesRequest> collection) : base(collection) { }
        #endregion

        #region Static Operators
        /// <remarks />
        public static implicit operator AddNodesRequestCollection(AddNodesRequest[] values)
        {
            // A null request array becomes an empty AddNodesRequestCollection.
            if (values != null)
            {
                return new AddNodesRequestCollection(values);
            }

            return new AddNodesRequestCollection();
        }

        /// <remarks />
        public static explicit operator AddNodesRequest[](AddNodesRequestCollection values)
        {
            // A null collection converts to a null array.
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
            var clone = new AddNodesRequestCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                // Each AddNodesRequest is cloned separately, so the copy shares no request
                // instances with this list.
                clone.Add((AddNodesRequest)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endregion

    #region AddNodesResponse Class

    /// <summary>
    /// Creates one or more Nodes and added them as references to other nodes.
    /// </summary>
    [DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
    public class AddNodesResponse : IServiceResponse, IEncodeable, System.ICloneable
    {
        #region Constructors

        /// <summary>
        /// Initializes the object with default values.
        /// </summary>
        public AddNodesResponse()
        {
            // Puts all three fields into their default state so the list properties are never null
            // on a new instance.
            Initialize();
        }

        /// <summary>
        /// DataContractSerializer does not run constructors, so this hook runs the same
        /// initialization before members are read; fields absent from the input then keep these
        /// defaults.
        /// </summary>
        [OnDeserializing]
        private void Initialize(StreamingContext context) { Initialize(); }

        private void Initialize()
        {
            // Unlike the two lists, ResponseHeader has no null guard in its setter, so it can
            // later be set to null.
            m_responseHeader = new ResponseHeader();
            m_results = new AddNodesResultCollection();
            m_diagnosticInfos = new DiagnosticInfoCollection();
        }

        #endregion

        #region Public Properties
        /// <summary>
        /// The Order values 1 to 3 match the order used by Encode and Decode.
        /// </summary>
        [DataMember(Name = "ResponseHeader", IsRequired = false, Order = 1)]
        public ResponseHeader ResponseHeader
        {
            get { return m_responseHeader; }

            set { m_responseHeader = value; }
        }

        [DataMember(Name = "Results", IsRequired = false, Order = 2)]
        public AddNodesResultCollection Results
        {
            get { return m_results; }

            // Assigning null stores a fresh empty collection, which lets Encode call
            // Results.ToArray() without a null check.
            set
            {
                m_results = value;

                if (value == null)
                {
                    m_results = new AddNodesResultCollection();
                }
            }
        }

        [DataMember(Name = "DiagnosticInfos", IsRequired = false, Order = 3)]
        public DiagnosticInfoCollection DiagnosticInfos
        {
            get { return m_diagnosticInfos; }

            set
            {
                // Same rule as Results: null is replaced by an empty DiagnosticInfoCollection.
                m_diagnosticInfos = value;

                if (value == null)
                {
                    m_diagnosticInfos = new DiagnosticInfoCollection();
                }
            }
        }
        #endregion


        #region IEncodeable Members
        /// <summary>
        /// The identifier for the data type.
        /// </summary>
        public virtual ExpandedNodeId TypeId
        {
            // These three ids tell a decoder which type and which encoding a message body holds.
            get { return DataTypeIds.AddNodesResponse; }
        }

        /// <summary>
        /// The identifier for the type defined in the binary encoding.
        /// </summary>
        public virtual ExpandedNodeId BinaryEncodingId
        {
            get { return ObjectIds.AddNodesResponse_Encoding_DefaultBinary; }
        }

        /// <summary>
        /// The identifier for the type defined in the XML encoding.
        /// </summary>
        public virtual ExpandedNodeId XmlEncodingId
        {
            get { return ObjectIds.AddNodesResponse_Encoding_DefaultXml; }
        }

        /// <summary>
        /// Encodes the object using a UA encoder.
        /// </summary>
        public virtual void Encode(IEncoder encoder)
        {
            // Fields are written under the Types.xsd namespace; the PopNamespace call at the end
            // must pair with this push.
            encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

            // The write order header, results, diagnostics must match the read order in Decode,
            // because the binary encoding is positional.
            encoder.WriteEncodeable("ResponseHeader", ResponseHeader, typeof(ResponseHeader));
            // The collection is turned into an array because the encoder takes an array together
            // with its element type.
            encoder.WriteEncodeableArray("Results", Results.ToArray(), typeof(AddNodesResult));
            encoder.WriteDiagnosticInfoArray("DiagnosticInfos", DiagnosticInfos);

            encoder.PopNamespace();
        }

        /// <summary>
        /// Decodes the object using a UA decoder.
        /// </summary>
        public virtual void Decode(IDecoder decoder)
        {
            decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

            // Reading through the property setters means a null Results or DiagnosticInfos from
            // the decoder is turned into an empty collection.
            ResponseHeader = (ResponseHeader)decoder.ReadEncodeable("ResponseHeader", typeof(ResponseHeader));
            // The decoded array is first cast to AddNodesResult[] and then converted to the
            // collection type; a null result is replaced by an empty collection in the setter.
            Results = (AddNodesResultCollection)(AddNodesResult[])decoder.ReadEncodeableArray("Results", typeof(AddNodesResult));
            DiagnosticInfos = decoder.ReadDiagnosticInfoArray("DiagnosticInfos");

            decoder.PopNamespace();
        }

        /// <summary>
        /// Checks if two instances are equal.
        /// </summary>
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            // Comparing a response with itself returns true without looking at any field.
            if (Object.ReferenceEquals(this, encodeable))
            {
                return true;
            }

            // The as cast makes any non-AddNodesResponse, or null, compare unequal.
            AddNodesResponse value = encodeable as AddNodesResponse;

            if (value == null)
            {
                return false;
            }

            // Fields are compared through TypeUtils.IsEqual, stopping at the first field that
            // differs.
            if (!TypeUtils.IsEqual(m_responseHeader, value.m_responseHeader)) return false;
            if (!TypeUtils.IsEqual(m_results, value.m_results)) return false;
            if (!TypeUtils.IsEqual(m_diagnosticInfos, value.m_diagnosticInfos)) return false;

            return true;
        }

        /// <summary>
        /// Creates a deep copy of the object.
        /// </summary>
        public virtual object Clone()
        {
            // MemberwiseClone keeps the runtime type of a subclass, but only copies references, so
            // each field is replaced with its own clone below.
            AddNodesResponse clone = (AddNodesResponse)base.MemberwiseClone();

            // After these three steps the clone shares no header or list instances with the
            // original.
            clone.m_responseHeader = (ResponseHeader)TypeUtils.Clone(this.m_responseHeader);
            clone.m_results = (AddNodesResultCollection)TypeUtils.Clone(this.m_results);
            clone.m_diagnosticInfos = (DiagnosticInfoCollection)TypeUtils.Clone(this.m_diagnosticInfos);

            return clone;
        }
        #endregion
        
        #region Private Fields
        private ResponseHeader m_responseHeader;
        private AddNodesResultCollection m_results;
        private DiagnosticInfoCollection m_diagnosticInfos;
        #endregion
    }
    #endregion


    #region AddNodesResponseCollection Class
    /// <summary>
    /// A collection of AddNodesResponse objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfAddNodesResponse", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "AddNodesResponse")]
    public class AddNodesResponseCollection : List<AddNodesResponse>, System.ICloneable
    {
        #region Constructors
        /// <remarks />
        public AddNodesResponseCollection() { }

        /// <remarks />
        public AddNodesResponseCollection(int capacity) : base(capacity) { }

        /// <remarks />
        public AddNodesResponseCollection(IEnumerable<AddNodesResponse> collection) : base(collection) { }
        #endregion

        #region Static Operators
        /// <remarks />
        public static implicit operator AddNodesResponseCollection(AddNodesResponse[] values)
        {
            // A null response array becomes an empty AddNodesResponseCollection.
            if (values != null)
            {
                return new AddNodesResponseCollection(values);
            }

            return new AddNodesResponseCollection();
        }

        /// <remarks />
        public static explicit operator AddNodesResponse[](AddNodesResponseCollection values)
        {
            // A null collection converts to a null array.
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
            var clone = new AddNodesResponseCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                // Each response is deep-copied through its own Clone path via TypeUtils, so the
                // new list shares no headers or results with this one.
                clone.Add((AddNodesResponse)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endregion

}
