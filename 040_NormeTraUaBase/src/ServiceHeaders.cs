using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    /// <summary>
    /// The header of every service request (Part 4, 7.28).
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public partial class RequestHeader : IEncodeable
    {
        public RequestHeader()
        {
            // AuthenticationToken starts as NodeId.Null rather than null, so a header that was
            // never filled in still encodes.
            AuthenticationToken = NodeId.Null;
        }

        [DataMember(Name = "AuthenticationToken", IsRequired = false, Order = 1)] public NodeId AuthenticationToken { get; set; }
        /// <summary>
        /// An unset Timestamp keeps the default DateTime value.
        /// </summary>
        [DataMember(Name = "Timestamp", IsRequired = false, Order = 2)] public DateTime Timestamp { get; set; }
        [DataMember(Name = "RequestHandle", IsRequired = false, Order = 3)] public uint RequestHandle { get; set; }
        [DataMember(Name = "ReturnDiagnostics", IsRequired = false, Order = 4)] public uint ReturnDiagnostics { get; set; }
        [DataMember(Name = "AuditEntryId", IsRequired = false, Order = 5)] public string AuditEntryId { get; set; }
        [DataMember(Name = "TimeoutHint", IsRequired = false, Order = 6)] public uint TimeoutHint { get; set; }
        [DataMember(Name = "AdditionalHeader", IsRequired = false, Order = 7)] public ExtensionObject AdditionalHeader { get; set; }

        /// <summary>
        /// The XML id is TypeId plus one and the binary id is TypeId plus two: 389, 390, 391.
        /// </summary>
        public virtual ExpandedNodeId TypeId { get { return new NodeId(389u); } }
        public virtual ExpandedNodeId BinaryEncodingId { get { return new NodeId(391u); } }
        public virtual ExpandedNodeId XmlEncodingId { get { return new NodeId(390u); } }

        /// <summary>
        /// The write order must match Decode and the DataMember Order values. The binary encoding
        /// carries no field names, so swapping two lines misreads every later field.
        /// </summary>
        public virtual void Encode(IEncoder encoder)
        {
            encoder.PushNamespace(Namespaces.OpcUaXsd);
            encoder.WriteNodeId("AuthenticationToken", AuthenticationToken);
            encoder.WriteDateTime("Timestamp", Timestamp);
            encoder.WriteUInt32("RequestHandle", RequestHandle);
            encoder.WriteUInt32("ReturnDiagnostics", ReturnDiagnostics);
            encoder.WriteString("AuditEntryId", AuditEntryId);
            encoder.WriteUInt32("TimeoutHint", TimeoutHint);
            encoder.WriteExtensionObject("AdditionalHeader", AdditionalHeader);
            encoder.PopNamespace();
        }

        /// <summary>
        /// Fields are read in exactly the order Encode writes them.
        /// </summary>
        public virtual void Decode(IDecoder decoder)
        {
            decoder.PushNamespace(Namespaces.OpcUaXsd);
            AuthenticationToken = decoder.ReadNodeId("AuthenticationToken");
            Timestamp = decoder.ReadDateTime("Timestamp");
            RequestHandle = decoder.ReadUInt32("RequestHandle");
            ReturnDiagnostics = decoder.ReadUInt32("ReturnDiagnostics");
            AuditEntryId = decoder.ReadString("AuditEntryId");
            TimeoutHint = decoder.ReadUInt32("TimeoutHint");
            AdditionalHeader = decoder.ReadExtensionObject("AdditionalHeader");
            decoder.PopNamespace();
        }

        /// <summary>
        /// All seven members are compared, Timestamp included. Two headers built at different
        /// moments are therefore unequal.
        /// </summary>
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            RequestHeader value = encodeable as RequestHeader;
            if (value == null) return false;
            if (!TypeUtils.IsEqual(AuthenticationToken, value.AuthenticationToken)) return false;
            if (!TypeUtils.IsEqual(Timestamp, value.Timestamp)) return false;
            if (!TypeUtils.IsEqual(RequestHandle, value.RequestHandle)) return false;
            if (!TypeUtils.IsEqual(ReturnDiagnostics, value.ReturnDiagnostics)) return false;
            if (!TypeUtils.IsEqual(AuditEntryId, value.AuditEntryId)) return false;
            if (!TypeUtils.IsEqual(TimeoutHint, value.TimeoutHint)) return false;
            if (!TypeUtils.IsEqual(AdditionalHeader, value.AdditionalHeader)) return false;
            return true;
        }

        public virtual object Clone()
        {
            // MemberwiseClone copies the value members and strings. The reference members that
            // follow are replaced with their own copies.
            RequestHeader clone = (RequestHeader)MemberwiseClone();
            // AuthenticationToken and AdditionalHeader are cloned, so the copy does not share
            // these objects with this header.
            clone.AuthenticationToken = (NodeId)TypeUtils.Clone(AuthenticationToken);
            clone.AdditionalHeader = (ExtensionObject)TypeUtils.Clone(AdditionalHeader);
            return clone;
        }
    }

    /// <summary>
    /// The header of every service response (Part 4, 7.29).
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public partial class ResponseHeader : IEncodeable
    {
        /// <summary>
        /// Nothing is initialised here, so ServiceDiagnostics, StringTable and AdditionalHeader
        /// stay null until they are set or decoded.
        /// </summary>
        public ResponseHeader()
        {
        }

        [DataMember(Name = "Timestamp", IsRequired = false, Order = 1)] public DateTime Timestamp { get; set; }
        [DataMember(Name = "RequestHandle", IsRequired = false, Order = 2)] public uint RequestHandle { get; set; }
        [DataMember(Name = "ServiceResult", IsRequired = false, Order = 3)] public StatusCode ServiceResult { get; set; }
        [DataMember(Name = "ServiceDiagnostics", IsRequired = false, Order = 4)] public DiagnosticInfo ServiceDiagnostics { get; set; }
        [DataMember(Name = "StringTable", IsRequired = false, Order = 5)] public string[] StringTable { get; set; }
        [DataMember(Name = "AdditionalHeader", IsRequired = false, Order = 6)] public ExtensionObject AdditionalHeader { get; set; }

        /// <summary>
        /// The XML id is TypeId plus one and the binary id is TypeId plus two: 392, 393, 394.
        /// </summary>
        public virtual ExpandedNodeId TypeId { get { return new NodeId(392u); } }
        public virtual ExpandedNodeId BinaryEncodingId { get { return new NodeId(394u); } }
        public virtual ExpandedNodeId XmlEncodingId { get { return new NodeId(393u); } }

        /// <summary>
        /// This order must match Decode and the DataMember Order values, because the binary form is
        /// positional.
        /// </summary>
        public virtual void Encode(IEncoder encoder)
        {
            encoder.PushNamespace(Namespaces.OpcUaXsd);
            encoder.WriteDateTime("Timestamp", Timestamp);
            encoder.WriteUInt32("RequestHandle", RequestHandle);
            encoder.WriteStatusCode("ServiceResult", ServiceResult);
            encoder.WriteDiagnosticInfo("ServiceDiagnostics", ServiceDiagnostics);
            encoder.WriteStringArray("StringTable", StringTable);
            encoder.WriteExtensionObject("AdditionalHeader", AdditionalHeader);
            encoder.PopNamespace();
        }

        public virtual void Decode(IDecoder decoder)
        {
            decoder.PushNamespace(Namespaces.OpcUaXsd);
            Timestamp = decoder.ReadDateTime("Timestamp");
            RequestHandle = decoder.ReadUInt32("RequestHandle");
            ServiceResult = decoder.ReadStatusCode("ServiceResult");
            ServiceDiagnostics = decoder.ReadDiagnosticInfo("ServiceDiagnostics");
            StringTable = decoder.ReadStringArray("StringTable");
            AdditionalHeader = decoder.ReadExtensionObject("AdditionalHeader");
            decoder.PopNamespace();
        }

        public virtual bool IsEqual(IEncodeable encodeable)
        {
            ResponseHeader value = encodeable as ResponseHeader;
            if (value == null) return false;
            if (!TypeUtils.IsEqual(Timestamp, value.Timestamp)) return false;
            if (!TypeUtils.IsEqual(RequestHandle, value.RequestHandle)) return false;
            if (!TypeUtils.IsEqual(ServiceResult, value.ServiceResult)) return false;
            if (!TypeUtils.IsEqual(ServiceDiagnostics, value.ServiceDiagnostics)) return false;
            if (!TypeUtils.IsEqual(StringTable, value.StringTable)) return false;
            if (!TypeUtils.IsEqual(AdditionalHeader, value.AdditionalHeader)) return false;
            return true;
        }

        public virtual object Clone()
        {
            // ServiceResult is copied with the other value members. The three reference members
            // are cloned below so that the copy shares none of them.
            ResponseHeader clone = (ResponseHeader)MemberwiseClone();
            clone.ServiceDiagnostics = (DiagnosticInfo)TypeUtils.Clone(ServiceDiagnostics);
            clone.StringTable = (string[])TypeUtils.Clone(StringTable);
            clone.AdditionalHeader = (ExtensionObject)TypeUtils.Clone(AdditionalHeader);
            return clone;
        }
    }

    /// <summary>
    /// One step of a relative path: the reference to follow and the browse name of its target (Part 4, 7.26).
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public partial class RelativePathElement : IEncodeable
    {
        /// <summary>
        /// Both members start as Null values rather than null, so a new element encodes without
        /// setting them. IsInverse and IncludeSubtypes start as false.
        /// </summary>
        public RelativePathElement()
        {
            ReferenceTypeId = NodeId.Null;
            TargetName = QualifiedName.Null;
        }

        [DataMember(Name = "ReferenceTypeId", IsRequired = false, Order = 1)] public NodeId ReferenceTypeId { get; set; }
        [DataMember(Name = "IsInverse", IsRequired = false, Order = 2)] public bool IsInverse { get; set; }
        [DataMember(Name = "IncludeSubtypes", IsRequired = false, Order = 3)] public bool IncludeSubtypes { get; set; }
        [DataMember(Name = "TargetName", IsRequired = false, Order = 4)] public QualifiedName TargetName { get; set; }

        /// <summary>
        /// The XML id is TypeId plus one and the binary id is TypeId plus two: 537, 538, 539.
        /// </summary>
        public virtual ExpandedNodeId TypeId { get { return new NodeId(537u); } }
        public virtual ExpandedNodeId BinaryEncodingId { get { return new NodeId(539u); } }
        public virtual ExpandedNodeId XmlEncodingId { get { return new NodeId(538u); } }

        /// <summary>
        /// The write order must match Decode and the DataMember Order values.
        /// </summary>
        public virtual void Encode(IEncoder encoder)
        {
            encoder.PushNamespace(Namespaces.OpcUaXsd);
            encoder.WriteNodeId("ReferenceTypeId", ReferenceTypeId);
            encoder.WriteBoolean("IsInverse", IsInverse);
            encoder.WriteBoolean("IncludeSubtypes", IncludeSubtypes);
            encoder.WriteQualifiedName("TargetName", TargetName);
            encoder.PopNamespace();
        }

        public virtual void Decode(IDecoder decoder)
        {
            decoder.PushNamespace(Namespaces.OpcUaXsd);
            ReferenceTypeId = decoder.ReadNodeId("ReferenceTypeId");
            IsInverse = decoder.ReadBoolean("IsInverse");
            IncludeSubtypes = decoder.ReadBoolean("IncludeSubtypes");
            TargetName = decoder.ReadQualifiedName("TargetName");
            decoder.PopNamespace();
        }

        public virtual bool IsEqual(IEncodeable encodeable)
        {
            RelativePathElement value = encodeable as RelativePathElement;
            if (value == null) return false;
            if (!TypeUtils.IsEqual(ReferenceTypeId, value.ReferenceTypeId)) return false;
            if (!TypeUtils.IsEqual(IsInverse, value.IsInverse)) return false;
            if (!TypeUtils.IsEqual(IncludeSubtypes, value.IncludeSubtypes)) return false;
            if (!TypeUtils.IsEqual(TargetName, value.TargetName)) return false;
            return true;
        }

        public virtual object Clone()
        {
            // The booleans are copied by MemberwiseClone, and the node id and name are cloned
            // below.
            RelativePathElement clone = (RelativePathElement)MemberwiseClone();
            clone.ReferenceTypeId = (NodeId)TypeUtils.Clone(ReferenceTypeId);
            clone.TargetName = (QualifiedName)TypeUtils.Clone(TargetName);
            return clone;
        }
    }

    /// <summary>
    /// The description of an application: its URIs, name, type and discovery URLs (Part 4, 7.1).
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public partial class ApplicationDescription : IEncodeable
    {
        /// <summary>
        /// DiscoveryUrls starts as an empty collection rather than null.
        /// </summary>
        public ApplicationDescription()
        {
            DiscoveryUrls = new StringCollection();
        }

        [DataMember(Name = "ApplicationUri", IsRequired = false, Order = 1)] public string ApplicationUri { get; set; }
        [DataMember(Name = "ProductUri", IsRequired = false, Order = 2)] public string ProductUri { get; set; }
        [DataMember(Name = "ApplicationName", IsRequired = false, Order = 3)] public LocalizedText ApplicationName { get; set; }
        [DataMember(Name = "ApplicationType", IsRequired = false, Order = 4)] public ApplicationType ApplicationType { get; set; }
        [DataMember(Name = "GatewayServerUri", IsRequired = false, Order = 5)] public string GatewayServerUri { get; set; }
        [DataMember(Name = "DiscoveryProfileUri", IsRequired = false, Order = 6)] public string DiscoveryProfileUri { get; set; }
        [DataMember(Name = "DiscoveryUrls", IsRequired = false, Order = 7)] public StringCollection DiscoveryUrls { get; set; }

        /// <summary>
        /// The XML id is TypeId plus one and the binary id is TypeId plus two: 308, 309, 310.
        /// </summary>
        public virtual ExpandedNodeId TypeId { get { return new NodeId(308u); } }
        public virtual ExpandedNodeId BinaryEncodingId { get { return new NodeId(310u); } }
        public virtual ExpandedNodeId XmlEncodingId { get { return new NodeId(309u); } }

        /// <summary>
        /// The write order must match Decode and the DataMember Order values.
        /// </summary>
        public virtual void Encode(IEncoder encoder)
        {
            encoder.PushNamespace(Namespaces.OpcUaXsd);
            encoder.WriteString("ApplicationUri", ApplicationUri);
            encoder.WriteString("ProductUri", ProductUri);
            encoder.WriteLocalizedText("ApplicationName", ApplicationName);
            encoder.WriteEnumerated("ApplicationType", ApplicationType);
            encoder.WriteString("GatewayServerUri", GatewayServerUri);
            encoder.WriteString("DiscoveryProfileUri", DiscoveryProfileUri);
            encoder.WriteStringArray("DiscoveryUrls", DiscoveryUrls);
            encoder.PopNamespace();
        }

        public virtual void Decode(IDecoder decoder)
        {
            decoder.PushNamespace(Namespaces.OpcUaXsd);
            ApplicationUri = decoder.ReadString("ApplicationUri");
            ProductUri = decoder.ReadString("ProductUri");
            ApplicationName = decoder.ReadLocalizedText("ApplicationName");
            ApplicationType = (ApplicationType)decoder.ReadEnumerated("ApplicationType", typeof(ApplicationType));
            GatewayServerUri = decoder.ReadString("GatewayServerUri");
            DiscoveryProfileUri = decoder.ReadString("DiscoveryProfileUri");
            // The cast goes through StringCollection's implicit operator, so a null array yields
            // an empty collection.
            DiscoveryUrls = (StringCollection)decoder.ReadStringArray("DiscoveryUrls");
            decoder.PopNamespace();
        }

        public virtual bool IsEqual(IEncodeable encodeable)
        {
            ApplicationDescription value = encodeable as ApplicationDescription;
            if (value == null) return false;
            if (!TypeUtils.IsEqual(ApplicationUri, value.ApplicationUri)) return false;
            if (!TypeUtils.IsEqual(ProductUri, value.ProductUri)) return false;
            if (!TypeUtils.IsEqual(ApplicationName, value.ApplicationName)) return false;
            if (!TypeUtils.IsEqual(ApplicationType, value.ApplicationType)) return false;
            if (!TypeUtils.IsEqual(GatewayServerUri, value.GatewayServerUri)) return false;
            if (!TypeUtils.IsEqual(DiscoveryProfileUri, value.DiscoveryProfileUri)) return false;
            if (!TypeUtils.IsEqual(DiscoveryUrls, value.DiscoveryUrls)) return false;
            return true;
        }

        /// <summary>
        /// MemberwiseClone copies the strings and the enum. ApplicationName and DiscoveryUrls are
        /// cloned so that the copy shares neither with this description.
        /// </summary>
        public virtual object Clone()
        {
            ApplicationDescription clone = (ApplicationDescription)MemberwiseClone();
            clone.ApplicationName = (LocalizedText)TypeUtils.Clone(ApplicationName);
            clone.DiscoveryUrls = (StringCollection)TypeUtils.Clone(DiscoveryUrls);
            return clone;
        }
    }

    /// <summary>
    /// A kind of user identity token that an endpoint accepts (Part 4, 7.37).
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public partial class UserTokenPolicy : IEncodeable
    {
        public UserTokenPolicy()
        {
        }

        [DataMember(Name = "PolicyId", IsRequired = false, Order = 1)] public string PolicyId { get; set; }
        [DataMember(Name = "TokenType", IsRequired = false, Order = 2)] public UserTokenType TokenType { get; set; }
        [DataMember(Name = "IssuedTokenType", IsRequired = false, Order = 3)] public string IssuedTokenType { get; set; }
        [DataMember(Name = "IssuerEndpointUrl", IsRequired = false, Order = 4)] public string IssuerEndpointUrl { get; set; }
        [DataMember(Name = "SecurityPolicyUri", IsRequired = false, Order = 5)] public string SecurityPolicyUri { get; set; }

        /// <summary>
        /// The XML id is TypeId plus one and the binary id is TypeId plus two: 304, 305, 306.
        /// </summary>
        public virtual ExpandedNodeId TypeId { get { return new NodeId(304u); } }
        public virtual ExpandedNodeId BinaryEncodingId { get { return new NodeId(306u); } }
        public virtual ExpandedNodeId XmlEncodingId { get { return new NodeId(305u); } }

        /// <summary>
        /// The write order must match Decode and the DataMember Order values.
        /// </summary>
        public virtual void Encode(IEncoder encoder)
        {
            encoder.PushNamespace(Namespaces.OpcUaXsd);
            encoder.WriteString("PolicyId", PolicyId);
            encoder.WriteEnumerated("TokenType", TokenType);
            encoder.WriteString("IssuedTokenType", IssuedTokenType);
            encoder.WriteString("IssuerEndpointUrl", IssuerEndpointUrl);
            encoder.WriteString("SecurityPolicyUri", SecurityPolicyUri);
            encoder.PopNamespace();
        }

        public virtual void Decode(IDecoder decoder)
        {
            decoder.PushNamespace(Namespaces.OpcUaXsd);
            PolicyId = decoder.ReadString("PolicyId");
            TokenType = (UserTokenType)decoder.ReadEnumerated("TokenType", typeof(UserTokenType));
            IssuedTokenType = decoder.ReadString("IssuedTokenType");
            IssuerEndpointUrl = decoder.ReadString("IssuerEndpointUrl");
            SecurityPolicyUri = decoder.ReadString("SecurityPolicyUri");
            decoder.PopNamespace();
        }

        public virtual bool IsEqual(IEncodeable encodeable)
        {
            UserTokenPolicy value = encodeable as UserTokenPolicy;
            if (value == null) return false;
            if (!TypeUtils.IsEqual(PolicyId, value.PolicyId)) return false;
            if (!TypeUtils.IsEqual(TokenType, value.TokenType)) return false;
            if (!TypeUtils.IsEqual(IssuedTokenType, value.IssuedTokenType)) return false;
            if (!TypeUtils.IsEqual(IssuerEndpointUrl, value.IssuerEndpointUrl)) return false;
            if (!TypeUtils.IsEqual(SecurityPolicyUri, value.SecurityPolicyUri)) return false;
            return true;
        }

        /// <summary>
        /// MemberwiseClone is enough here, because every member is a string or an enum.
        /// </summary>
        public virtual object Clone()
        {
            UserTokenPolicy clone = (UserTokenPolicy)MemberwiseClone();
            return clone;
        }
    }

    /// <summary>
    /// An endpoint of a server: its URL, its server, its security and the user tokens it accepts (Part 4, 7.10).
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public partial class EndpointDescription : IEncodeable
    {
        /// <summary>
        /// Server and UserIdentityTokens start as non-null, which Encode relies on.
        /// </summary>
        public EndpointDescription()
        {
            Server = new ApplicationDescription();
            UserIdentityTokens = new UserTokenPolicyCollection();
        }

        [DataMember(Name = "EndpointUrl", IsRequired = false, Order = 1)] public string EndpointUrl { get; set; }
        [DataMember(Name = "Server", IsRequired = false, Order = 2)] public ApplicationDescription Server { get; set; }
        [DataMember(Name = "ServerCertificate", IsRequired = false, Order = 3)] public byte[] ServerCertificate { get; set; }
        [DataMember(Name = "SecurityMode", IsRequired = false, Order = 4)] public MessageSecurityMode SecurityMode { get; set; }
        [DataMember(Name = "SecurityPolicyUri", IsRequired = false, Order = 5)] public string SecurityPolicyUri { get; set; }
        [DataMember(Name = "UserIdentityTokens", IsRequired = false, Order = 6)] public UserTokenPolicyCollection UserIdentityTokens { get; set; }
        [DataMember(Name = "TransportProfileUri", IsRequired = false, Order = 7)] public string TransportProfileUri { get; set; }
        [DataMember(Name = "SecurityLevel", IsRequired = false, Order = 8)] public byte SecurityLevel { get; set; }

        /// <summary>
        /// The XML id is TypeId plus one and the binary id is TypeId plus two: 312, 313, 314.
        /// </summary>
        public virtual ExpandedNodeId TypeId { get { return new NodeId(312u); } }
        public virtual ExpandedNodeId BinaryEncodingId { get { return new NodeId(314u); } }
        public virtual ExpandedNodeId XmlEncodingId { get { return new NodeId(313u); } }

        /// <summary>
        /// The write order must match Decode and the DataMember Order values. UserData is never
        /// written.
        /// </summary>
        public virtual void Encode(IEncoder encoder)
        {
            encoder.PushNamespace(Namespaces.OpcUaXsd);
            encoder.WriteString("EndpointUrl", EndpointUrl);
            encoder.WriteEncodeable("Server", Server, typeof(ApplicationDescription));
            encoder.WriteByteString("ServerCertificate", ServerCertificate);
            encoder.WriteEnumerated("SecurityMode", SecurityMode);
            encoder.WriteString("SecurityPolicyUri", SecurityPolicyUri);
            // ToArray is called directly, so UserIdentityTokens must not be null when encoding.
            encoder.WriteEncodeableArray("UserIdentityTokens", UserIdentityTokens.ToArray(), typeof(UserTokenPolicy));
            encoder.WriteString("TransportProfileUri", TransportProfileUri);
            encoder.WriteByte("SecurityLevel", SecurityLevel);
            encoder.PopNamespace();
        }

        public virtual void Decode(IDecoder decoder)
        {
            decoder.PushNamespace(Namespaces.OpcUaXsd);
            EndpointUrl = decoder.ReadString("EndpointUrl");
            Server = (ApplicationDescription)decoder.ReadEncodeable("Server", typeof(ApplicationDescription));
            ServerCertificate = decoder.ReadByteString("ServerCertificate");
            SecurityMode = (MessageSecurityMode)decoder.ReadEnumerated("SecurityMode", typeof(MessageSecurityMode));
            SecurityPolicyUri = decoder.ReadString("SecurityPolicyUri");
            // The array is cast to a collection through the explicit operator, so a null array
            // leaves an empty collection.
            UserIdentityTokens = (UserTokenPolicyCollection)(UserTokenPolicy[])decoder.ReadEncodeableArray("UserIdentityTokens", typeof(UserTokenPolicy));
            TransportProfileUri = decoder.ReadString("TransportProfileUri");
            SecurityLevel = decoder.ReadByte("SecurityLevel");
            decoder.PopNamespace();
        }

        /// <summary>
        /// UserData is not compared, so two descriptions differing only in UserData count as equal.
        /// </summary>
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            EndpointDescription value = encodeable as EndpointDescription;
            if (value == null) return false;
            if (!TypeUtils.IsEqual(EndpointUrl, value.EndpointUrl)) return false;
            if (!TypeUtils.IsEqual(Server, value.Server)) return false;
            if (!TypeUtils.IsEqual(ServerCertificate, value.ServerCertificate)) return false;
            if (!TypeUtils.IsEqual(SecurityMode, value.SecurityMode)) return false;
            if (!TypeUtils.IsEqual(SecurityPolicyUri, value.SecurityPolicyUri)) return false;
            if (!TypeUtils.IsEqual(UserIdentityTokens, value.UserIdentityTokens)) return false;
            if (!TypeUtils.IsEqual(TransportProfileUri, value.TransportProfileUri)) return false;
            if (!TypeUtils.IsEqual(SecurityLevel, value.SecurityLevel)) return false;
            return true;
        }

        /// <summary>
        /// Server, ServerCertificate and UserIdentityTokens are cloned. UserData is only copied by
        /// MemberwiseClone, so the clone points to the same UserData object.
        /// </summary>
        public virtual object Clone()
        {
            EndpointDescription clone = (EndpointDescription)MemberwiseClone();
            clone.Server = (ApplicationDescription)TypeUtils.Clone(Server);
            clone.ServerCertificate = (byte[])TypeUtils.Clone(ServerCertificate);
            clone.UserIdentityTokens = (UserTokenPolicyCollection)TypeUtils.Clone(UserIdentityTokens);
            return clone;
        }
    }

    /// <summary>
    /// The offset of a time zone from UTC in minutes and whether it includes daylight saving (Part 3, 8.40).
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public partial class TimeZoneDataType : IEncodeable
    {
        public TimeZoneDataType()
        {
        }

        /// <summary>
        /// Offset is in minutes and must fit a short. For example, UTC+2 is 120 and UTC−5 is −300.
        /// </summary>
        [DataMember(Name = "Offset", IsRequired = false, Order = 1)] public short Offset { get; set; }
        [DataMember(Name = "DaylightSavingInOffset", IsRequired = false, Order = 2)] public bool DaylightSavingInOffset { get; set; }

        /// <summary>
        /// Here the binary id is not TypeId plus two (8912, 8913, 8917), so take it from this
        /// getter rather than deriving it.
        /// </summary>
        public virtual ExpandedNodeId TypeId { get { return new NodeId(8912u); } }
        public virtual ExpandedNodeId BinaryEncodingId { get { return new NodeId(8917u); } }
        public virtual ExpandedNodeId XmlEncodingId { get { return new NodeId(8913u); } }

        public virtual void Encode(IEncoder encoder)
        {
            encoder.PushNamespace(Namespaces.OpcUaXsd);
            encoder.WriteInt16("Offset", Offset);
            encoder.WriteBoolean("DaylightSavingInOffset", DaylightSavingInOffset);
            encoder.PopNamespace();
        }

        public virtual void Decode(IDecoder decoder)
        {
            decoder.PushNamespace(Namespaces.OpcUaXsd);
            Offset = decoder.ReadInt16("Offset");
            DaylightSavingInOffset = decoder.ReadBoolean("DaylightSavingInOffset");
            decoder.PopNamespace();
        }

        public virtual bool IsEqual(IEncodeable encodeable)
        {
            TimeZoneDataType value = encodeable as TimeZoneDataType;
            if (value == null) return false;
            if (!TypeUtils.IsEqual(Offset, value.Offset)) return false;
            if (!TypeUtils.IsEqual(DaylightSavingInOffset, value.DaylightSavingInOffset)) return false;
            return true;
        }

        /// <summary>
        /// MemberwiseClone is enough here, because both members are value types.
        /// </summary>
        public virtual object Clone()
        {
            TimeZoneDataType clone = (TimeZoneDataType)MemberwiseClone();
            return clone;
        }
    }

}
