using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A path of references from a starting node to a target (Part 4, 7.26).
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class RelativePath : IEncodeable
    {
        /// <summary>
        /// Elements starts as an empty list, so a new path encodes as an empty array. Encode relies
        /// on Elements being set.
        /// </summary>
        public RelativePath() { Elements = new List<RelativePathElement>(); }

        [DataMember(Name = "Elements", IsRequired = false, Order = 1)]
        public List<RelativePathElement> Elements { get; set; }

        /// <summary>
        /// Here the XML id is TypeId plus one and the binary id is TypeId plus two: 540, 541, 542.
        /// </summary>
        public virtual ExpandedNodeId TypeId { get { return new NodeId(540u); } }
        public virtual ExpandedNodeId BinaryEncodingId { get { return new NodeId(542u); } }
        public virtual ExpandedNodeId XmlEncodingId { get { return new NodeId(541u); } }

        public virtual void Encode(IEncoder encoder)
        {
            encoder.PushNamespace(Namespaces.OpcUaXsd);
            // ToArray is called directly, so Elements must not be null when encoding.
            encoder.WriteEncodeableArray("Elements", Elements.ToArray(), typeof(RelativePathElement));
            encoder.PopNamespace();
        }

        public virtual void Decode(IDecoder decoder)
        {
            decoder.PushNamespace(Namespaces.OpcUaXsd);
            RelativePathElement[] elements = (RelativePathElement[])decoder.ReadEncodeableArray("Elements", typeof(RelativePathElement));
            // A null array from the decoder becomes an empty list, so Elements is never null after
            // Decode.
            Elements = elements != null ? new List<RelativePathElement>(elements) : new List<RelativePathElement>();
            decoder.PopNamespace();
        }

        public virtual bool IsEqual(IEncodeable encodeable)
        {
            RelativePath value = encodeable as RelativePath;
            return value != null && TypeUtils.IsEqual(Elements, value.Elements);
        }

        public virtual object Clone()
        {
            RelativePath clone = new RelativePath();
            // Each element is cloned, so editing the clone's steps never touches this path. Every
            // element must be non-null here.
            foreach (RelativePathElement element in Elements) clone.Elements.Add((RelativePathElement)element.Clone());
            return clone;
        }
    }
}
