using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    /// <summary>
    /// The result of adding one node: its status and the id the server gave the node.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class AddNodesResult : IEncodeable
    {
        /// <summary>
        /// AddedNodeId starts as NodeId.Null, so an unset result still encodes a node id.
        /// </summary>
        public AddNodesResult() { AddedNodeId = NodeId.Null; }

        [DataMember(Order = 1, IsRequired = false)] public StatusCode StatusCode { get; set; }
        [DataMember(Order = 2, IsRequired = false)] public NodeId AddedNodeId { get; set; }

        public virtual ExpandedNodeId TypeId { get { return DataTypeIds.AddNodesResult; } }
        public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.AddNodesResult_Encoding_DefaultBinary; } }
        public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.AddNodesResult_Encoding_DefaultXml; } }

        /// <summary>
        /// The write order must match the read order in Decode and the DataMember Order values. The
        /// binary form is positional, and field names only matter to XML.
        /// </summary>
        public virtual void Encode(IEncoder encoder)
        {
            encoder.PushNamespace(Namespaces.OpcUaXsd);
            encoder.WriteStatusCode("StatusCode", StatusCode);
            encoder.WriteNodeId("AddedNodeId", AddedNodeId);
            encoder.PopNamespace();
        }

        public virtual void Decode(IDecoder decoder)
        {
            decoder.PushNamespace(Namespaces.OpcUaXsd);
            StatusCode = decoder.ReadStatusCode("StatusCode");
            AddedNodeId = decoder.ReadNodeId("AddedNodeId");
            decoder.PopNamespace();
        }

        public virtual bool IsEqual(IEncodeable encodeable)
        {
            AddNodesResult value = encodeable as AddNodesResult;
            // StatusCode is compared with ==, while AddedNodeId goes through TypeUtils.IsEqual.
            return value != null && StatusCode == value.StatusCode && TypeUtils.IsEqual(AddedNodeId, value.AddedNodeId);
        }

        /// <summary>
        /// AddedNodeId is cloned so the copy does not share the NodeId instance with this result.
        /// </summary>
        public virtual object Clone() { return new AddNodesResult() { StatusCode = StatusCode, AddedNodeId = (NodeId)TypeUtils.Clone(AddedNodeId) }; }
    }

    /// <summary>
    /// The result of transferring one subscription: its status and the sequence numbers of the
    /// notifications that can still be republished.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class TransferResult : IEncodeable
    {
        /// <summary>
        /// AvailableSequenceNumbers starts as an empty array, so a new result encodes no sequence
        /// numbers rather than a null array.
        /// </summary>
        public TransferResult() { AvailableSequenceNumbers = new uint[0]; }

        [DataMember(Order = 1, IsRequired = false)] public StatusCode StatusCode { get; set; }
        [DataMember(Order = 2, IsRequired = false)] public uint[] AvailableSequenceNumbers { get; set; }

        public virtual ExpandedNodeId TypeId { get { return DataTypeIds.TransferResult; } }
        public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.TransferResult_Encoding_DefaultBinary; } }
        public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.TransferResult_Encoding_DefaultXml; } }

        public virtual void Encode(IEncoder encoder)
        {
            encoder.PushNamespace(Namespaces.OpcUaXsd);
            encoder.WriteStatusCode("StatusCode", StatusCode);
            encoder.WriteUInt32Array("AvailableSequenceNumbers", AvailableSequenceNumbers);
            encoder.PopNamespace();
        }

        public virtual void Decode(IDecoder decoder)
        {
            decoder.PushNamespace(Namespaces.OpcUaXsd);
            StatusCode = decoder.ReadStatusCode("StatusCode");
            AvailableSequenceNumbers = decoder.ReadUInt32Array("AvailableSequenceNumbers");
            decoder.PopNamespace();
        }

        public virtual bool IsEqual(IEncodeable encodeable)
        {
            TransferResult value = encodeable as TransferResult;
            return value != null && StatusCode == value.StatusCode && TypeUtils.IsEqual(AvailableSequenceNumbers, value.AvailableSequenceNumbers);
        }

        /// <summary>
        /// The array is cloned, so changing numbers in the copy leaves this result unchanged.
        /// </summary>
        public virtual object Clone() { return new TransferResult() { StatusCode = StatusCode, AvailableSequenceNumbers = (uint[])TypeUtils.Clone(AvailableSequenceNumbers) }; }
    }

    /// <summary>A collection of AddNodesResult objects.</summary>
    [CollectionDataContract(Name = "ListOfAddNodesResult", Namespace = Namespaces.OpcUaXsd, ItemName = "AddNodesResult")]
    public class AddNodesResultCollection : List<AddNodesResult>, ICloneable
    {
        public AddNodesResultCollection() { }
        public AddNodesResultCollection(IEnumerable<AddNodesResult> collection) : base(collection) { }
        /// <summary>
        /// A null array gives an empty collection, never null. This lets decoded null arrays be
        /// cast directly.
        /// </summary>
        public static explicit operator AddNodesResultCollection(AddNodesResult[] values) { return values != null ? new AddNodesResultCollection(values) : new AddNodesResultCollection(); }
        /// <summary>
        /// Each element is cloned through TypeUtils.Clone, so the copy shares no result objects
        /// with this collection.
        /// </summary>
        public object Clone() { AddNodesResultCollection clone = new AddNodesResultCollection(); foreach (AddNodesResult e in this) clone.Add((AddNodesResult)TypeUtils.Clone(e)); return clone; }
    }

    /// <summary>A collection of TransferResult objects.</summary>
    [CollectionDataContract(Name = "ListOfTransferResult", Namespace = Namespaces.OpcUaXsd, ItemName = "TransferResult")]
    public class TransferResultCollection : List<TransferResult>, ICloneable
    {
        public TransferResultCollection() { }
        public TransferResultCollection(IEnumerable<TransferResult> collection) : base(collection) { }
        /// <summary>
        /// A null array gives an empty collection, never null.
        /// </summary>
        public static explicit operator TransferResultCollection(TransferResult[] values) { return values != null ? new TransferResultCollection(values) : new TransferResultCollection(); }
        /// <summary>
        /// Each element is cloned, so the copy shares no result objects with this collection.
        /// </summary>
        public object Clone() { TransferResultCollection clone = new TransferResultCollection(); foreach (TransferResult e in this) clone.Add((TransferResult)TypeUtils.Clone(e)); return clone; }
    }
}
