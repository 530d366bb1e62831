using System.IO;

namespace TwinCAT.Scope2.Communications
{
    /// <summary>
    /// The OPC UA server a channel reads from and how it logs on. Binary form: server URL,
    /// endpoint, security policy and user name as length-prefixed UTF-8 strings, then the identity
    /// type as Int32.
    /// </summary>
    public class OpcUaAddress
    {
        public OpcUaAddress()
        {
            ServerUrl = "";
            EndpointName = "";
            SecurityPolicyUri = "";
            UserName = "";
            IdentityType = OpcUaIdentityType.Anonymous;
        }

        public OpcUaAddress(BinaryReader reader)
        {
            ServerUrl = reader.ReadString();
            EndpointName = reader.ReadString();
            SecurityPolicyUri = reader.ReadString();
            UserName = reader.ReadString();
            IdentityType = (OpcUaIdentityType)reader.ReadInt32();
        }

        public string ServerUrl { get; set; }
        public string EndpointName { get; set; }
        public string SecurityPolicyUri { get; set; }
        public OpcUaIdentityType IdentityType { get; set; }
        public string UserName { get; set; }

        public void Write(BinaryWriter writer)
        {
            writer.Write(ServerUrl.ToByteArray());
            writer.Write(EndpointName.ToByteArray());
            writer.Write(SecurityPolicyUri.ToByteArray());
            writer.Write(UserName.ToByteArray());
            writer.Write((int)IdentityType);
        }

        public int GetBufferSize()
        {
            return ServerUrl.ToByteArray().Length + EndpointName.ToByteArray().Length
                + SecurityPolicyUri.ToByteArray().Length + UserName.ToByteArray().Length + sizeof(int);
        }

        public override bool Equals(object obj)
        {
            OpcUaAddress other = obj as OpcUaAddress;
            return other != null && ServerUrl == other.ServerUrl && EndpointName == other.EndpointName
                && SecurityPolicyUri == other.SecurityPolicyUri && IdentityType == other.IdentityType
                && UserName == other.UserName;
        }

        public override int GetHashCode()
        {
            return (ServerUrl ?? "").GetHashCode();
        }
    }

    /// <summary>
    /// The node of an OPC UA server that a channel reads. Binary form: the strings (name, path,
    /// node id, namespace, base type, node class) length-prefixed UTF-8, then bit size, array flag,
    /// array length, matrix flag and dimensions.
    /// </summary>
    public class OpcSymbol
    {
        public OpcSymbol()
        {
            Name = "";
            Path = "";
            NodeId = "";
            NamespaceName = "";
            BaseType = "";
            NodeClass = "";
        }

        public OpcSymbol(BinaryReader reader)
        {
            Name = reader.ReadString();
            Path = reader.ReadString();
            NodeId = reader.ReadString();
            NamespaceName = reader.ReadString();
            BaseType = reader.ReadString();
            NodeClass = reader.ReadString();
            BitSize = reader.ReadInt32();
            IsArray = reader.ReadBoolean();
            ArrayLength = reader.ReadInt32();
            IsMatrix = reader.ReadBoolean();
            Dimensions = reader.ReadInt32();
        }

        public string Name { get; set; }
        public string Path { get; set; }
        public string NodeId { get; set; }
        public string NamespaceName { get; set; }
        public string BaseType { get; set; }
        public string NodeClass { get; set; }
        public int BitSize { get; set; }
        public bool IsArray { get; set; }
        public int ArrayLength { get; set; }
        public bool IsMatrix { get; set; }
        public int Dimensions { get; set; }

        public void Write(BinaryWriter writer)
        {
            writer.Write(Name.ToByteArray());
            writer.Write(Path.ToByteArray());
            writer.Write(NodeId.ToByteArray());
            writer.Write(NamespaceName.ToByteArray());
            writer.Write(BaseType.ToByteArray());
            writer.Write(NodeClass.ToByteArray());
            writer.Write(BitSize);
            writer.Write(IsArray);
            writer.Write(ArrayLength);
            writer.Write(IsMatrix);
            writer.Write(Dimensions);
        }

        public int GetBufferSize()
        {
            return Name.ToByteArray().Length + Path.ToByteArray().Length + NodeId.ToByteArray().Length
                + NamespaceName.ToByteArray().Length + BaseType.ToByteArray().Length + NodeClass.ToByteArray().Length
                + 3 * sizeof(int) + 2 * sizeof(bool);
        }
    }

    /// <summary>
    /// What an OPC UA target definition holds besides the common target content.
    /// </summary>
    public class OpcTargetInfo
    {
        public OpcUaAddress OpcUaAddress { get; set; }
    }
}
