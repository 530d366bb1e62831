using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A list of strings (the ListOfString type).
    /// </summary>
    [CollectionDataContract(Name = "ListOfString", Namespace = Namespaces.OpcUaXsd, ItemName = "String")]
    public class StringCollection : List<string>, ICloneable
    {
        public StringCollection() { }
        /// <summary>
        /// A null sequence is treated as empty, so the collection is never built from null.
        /// </summary>
        public StringCollection(IEnumerable<string> collection) : base(collection ?? new string[0]) { }
        /// <summary>
        /// ApplicationDescription.Decode casts through this operator, so a null string array
        /// becomes an empty collection.
        /// </summary>
        public static implicit operator StringCollection(string[] values) { return new StringCollection(values); }
        /// <summary>
        /// A plain copy of the list is enough here because strings are immutable.
        /// </summary>
        public object Clone() { return new StringCollection(this); }
    }

    /// <summary>A collection of UserTokenPolicy objects.</summary>
    [CollectionDataContract(Name = "ListOfUserTokenPolicy", Namespace = Namespaces.OpcUaXsd, ItemName = "UserTokenPolicy")]
    public class UserTokenPolicyCollection : List<UserTokenPolicy>, ICloneable
    {
        public UserTokenPolicyCollection() { }
        /// <summary>
        /// A null sequence is treated as empty.
        /// </summary>
        public UserTokenPolicyCollection(IEnumerable<UserTokenPolicy> collection) : base(collection ?? new UserTokenPolicy[0]) { }
        /// <summary>
        /// EndpointDescription.Decode casts through this operator. Since the constructor maps null
        /// to empty, the result is never null.
        /// </summary>
        public static explicit operator UserTokenPolicyCollection(UserTokenPolicy[] values) { return new UserTokenPolicyCollection(values); }
        public object Clone() { UserTokenPolicyCollection clone = new UserTokenPolicyCollection(); foreach (UserTokenPolicy e in this) clone.Add((UserTokenPolicy)TypeUtils.Clone(e)); return clone; }
    }

    /// <summary>A collection of EndpointDescription objects.</summary>
    [CollectionDataContract(Name = "ListOfEndpointDescription", Namespace = Namespaces.OpcUaXsd, ItemName = "EndpointDescription")]
    public class EndpointDescriptionCollection : List<EndpointDescription>, ICloneable
    {
        public EndpointDescriptionCollection() { }
        public EndpointDescriptionCollection(IEnumerable<EndpointDescription> collection) : base(collection ?? new EndpointDescription[0]) { }
        /// <summary>
        /// Each description is cloned. The UserData of each clone still points to the same object.
        /// </summary>
        public object Clone() { EndpointDescriptionCollection clone = new EndpointDescriptionCollection(); foreach (EndpointDescription e in this) clone.Add((EndpointDescription)TypeUtils.Clone(e)); return clone; }
    }

    public partial class EndpointDescription
    {
        /// <summary>What the application keeps with the endpoint (its EndpointConfiguration); not encoded.</summary>
        public object UserData { get; set; }
    }

    /// <summary>
    /// The failures of certificate validation that a certificate or store lets pass.
    /// </summary>
    [Flags]
    public enum CertificateValidationOptions
    {
        /// <summary>
        /// The values are single bits, so they combine with |. Default (0) sets none of them.
        /// </summary>
        Default = 0x0,
        SuppressCertificateExpired = 0x1,
        SuppressHostNameInvalid = 0x2,
        SuppressRevocationStatusUnknown = 0x8,
        CheckRevocationStatusOnline = 0x10,
        CheckRevocationStatusOffine = 0x20,
        TreatAsInvalid = 0x40
    }
}
