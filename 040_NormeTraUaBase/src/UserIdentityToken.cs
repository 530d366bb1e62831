using System;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    /// <summary>
    /// The base of the tokens that identify a user to a session: the id of the user token policy
    /// of the endpoint that the token follows.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class UserIdentityToken : IEncodeable
    {
        [DataMember(Name = "PolicyId", IsRequired = false, Order = 1)]
        public string PolicyId { get; set; }

        public virtual ExpandedNodeId TypeId { get { return DataTypeIds.UserIdentityToken; } }

        public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.UserIdentityToken_Encoding_DefaultBinary; } }

        public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.UserIdentityToken_Encoding_DefaultXml; } }

        public virtual void Encode(IEncoder encoder)
        {
            encoder.PushNamespace(Namespaces.OpcUaXsd);
            encoder.WriteString("PolicyId", PolicyId);
            encoder.PopNamespace();
        }

        public virtual void Decode(IDecoder decoder)
        {
            decoder.PushNamespace(Namespaces.OpcUaXsd);
            PolicyId = decoder.ReadString("PolicyId");
            decoder.PopNamespace();
        }

        public virtual bool IsEqual(IEncodeable encodeable)
        {
            UserIdentityToken value = encodeable as UserIdentityToken;
            return value != null && PolicyId == value.PolicyId;
        }

        public virtual object Clone()
        {
            return MemberwiseClone();
        }
    }

    /// <summary>
    /// A token that identifies a user by name and password.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class UserNameIdentityToken : UserIdentityToken
    {
        public override ExpandedNodeId TypeId { get { return DataTypeIds.UserNameIdentityToken; } }

        public override ExpandedNodeId BinaryEncodingId { get { return ObjectIds.UserNameIdentityToken_Encoding_DefaultBinary; } }

        public override ExpandedNodeId XmlEncodingId { get { return ObjectIds.UserNameIdentityToken_Encoding_DefaultXml; } }
    }
}
