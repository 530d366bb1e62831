using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    /// <summary>
    /// Vendor diagnostics of an operation: indices into the response's string table, additional
    /// text and an inner status with its own diagnostics. -1 marks an index that is not set.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class DiagnosticInfo : ICloneable
    {
        /// <summary>
        /// -1 marks each index as not set, so a new instance reports IsNullDiagnosticInfo.
        /// </summary>
        public DiagnosticInfo()
        {
            SymbolicId = -1;
            NamespaceUri = -1;
            Locale = -1;
            LocalizedText = -1;
        }

        [DataMember(Order = 1, IsRequired = false)] public int SymbolicId { get; set; }
        [DataMember(Order = 2, IsRequired = false)] public int NamespaceUri { get; set; }
        [DataMember(Order = 3, IsRequired = false)] public int Locale { get; set; }
        [DataMember(Order = 4, IsRequired = false)] public int LocalizedText { get; set; }
        [DataMember(Order = 5, IsRequired = false)] public string AdditionalInfo { get; set; }
        [DataMember(Order = 6, IsRequired = false)] public uint InnerStatusCode { get; set; }
        [DataMember(Order = 7, IsRequired = false)] public DiagnosticInfo InnerDiagnosticInfo { get; set; }

        public bool IsNullDiagnosticInfo
        {
            // Any set index, any text, a non-zero inner status or an inner DiagnosticInfo makes it
            // non-null. An empty AdditionalInfo counts as set.
            get { return SymbolicId < 0 && NamespaceUri < 0 && Locale < 0 && LocalizedText < 0 && AdditionalInfo == null && InnerStatusCode == 0 && InnerDiagnosticInfo == null; }
        }

        public override bool Equals(object obj)
        {
            DiagnosticInfo other = obj as DiagnosticInfo;
            if (other == null) return false;
            // Object.Equals walks the inner chain, comparing each level in the same way.
            return SymbolicId == other.SymbolicId && NamespaceUri == other.NamespaceUri && Locale == other.Locale && LocalizedText == other.LocalizedText
                && AdditionalInfo == other.AdditionalInfo && InnerStatusCode == other.InnerStatusCode && Object.Equals(InnerDiagnosticInfo, other.InnerDiagnosticInfo);
        }

        /// <summary>
        /// Only fields that Equals also compares are used. A new instance hashes to -1 ^ (-1
        /// &lt;&lt; 8) ^ 0 = 255.
        /// </summary>
        public override int GetHashCode() { return SymbolicId ^ (LocalizedText << 8) ^ (int)InnerStatusCode; }

        public object Clone()
        {
            DiagnosticInfo clone = (DiagnosticInfo)MemberwiseClone();
            // The inner chain is copied level by level, so changing a clone's inner info leaves
            // the original alone.
            if (InnerDiagnosticInfo != null) clone.InnerDiagnosticInfo = (DiagnosticInfo)InnerDiagnosticInfo.Clone();
            return clone;
        }
    }

    /// <summary>
    /// A collection of DiagnosticInfo objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfDiagnosticInfo", Namespace = Namespaces.OpcUaXsd, ItemName = "DiagnosticInfo")]
    public class DiagnosticInfoCollection : List<DiagnosticInfo>, ICloneable
    {
        public DiagnosticInfoCollection() { }
        public DiagnosticInfoCollection(int capacity) : base(capacity) { }
        public DiagnosticInfoCollection(IEnumerable<DiagnosticInfo> collection) : base(collection) { }

        /// <summary>
        /// A null array becomes an empty collection, never null.
        /// </summary>
        public static implicit operator DiagnosticInfoCollection(DiagnosticInfo[] values) { return values != null ? new DiagnosticInfoCollection(values) : new DiagnosticInfoCollection(); }

        public object Clone()
        {
            DiagnosticInfoCollection clone = new DiagnosticInfoCollection(Count);
            // Each element is cloned, and the capacity is the source's count.
            foreach (DiagnosticInfo element in this) clone.Add((DiagnosticInfo)TypeUtils.Clone(element));
            return clone;
        }
    }
}
