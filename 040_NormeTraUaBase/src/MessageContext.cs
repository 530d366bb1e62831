using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml;

namespace NormeTra.UaBase
{
    /// <summary>
    /// What encoders and decoders share: the namespace and server tables, the factory of known
    /// structure types and the limits of a message.
    /// </summary>
    public class MessageContext
    {
        public MessageContext()
        {
            NamespaceUris = new NamespaceTable();
            ServerUris = new StringTable();
            Factory = EncodeableFactory.GlobalFactory;
            MaxStringLength = 0;
            MaxByteStringLength = 0;
            MaxArrayLength = 0;
            MaxMessageSize = 0;
        }

        public NamespaceTable NamespaceUris { get; set; }

        public StringTable ServerUris { get; set; }

        public EncodeableFactory Factory { get; set; }

        /// <summary>The longest string accepted (0 = no limit).</summary>
        public int MaxStringLength { get; set; }

        public int MaxByteStringLength { get; set; }

        public int MaxArrayLength { get; set; }

        public int MaxMessageSize { get; set; }
    }

    /// <summary>
    /// The message context of the current thread, used where no context is handed in.
    /// </summary>
    public static class MessageContextExtension
    {
        [ThreadStatic]
        private static MessageContext s_current;

        private static readonly MessageContext s_default = new MessageContext();

        public static MessageContext CurrentContext
        {
            get { return s_current ?? s_default; }
            set { s_current = value; }
        }
    }

    /// <summary>
    /// The structure types known to the decoders, found by their type and encoding ids.
    /// </summary>
    public class EncodeableFactory
    {
        public EncodeableFactory() { }

        public EncodeableFactory(EncodeableFactory factory)
        {
            if (factory != null)
            {
                lock (factory.m_types)
                {
                    foreach (KeyValuePair<ExpandedNodeId, Type> entry in factory.m_types) m_types[entry.Key] = entry.Value;
                }
            }
        }

        public static EncodeableFactory GlobalFactory { get { return s_globalFactory; } }

        /// <summary>
        /// Registers a type that implements IEncodeable and has a default constructor under its
        /// type id and its encoding ids.
        /// </summary>
        public void AddEncodeableType(Type systemType)
        {
            if (systemType == null || systemType.IsAbstract || !typeof(IEncodeable).IsAssignableFrom(systemType)) return;
            if (systemType.GetConstructor(Type.EmptyTypes) == null) return;

            IEncodeable instance = (IEncodeable)Activator.CreateInstance(systemType);

            lock (m_types)
            {
                foreach (ExpandedNodeId id in new ExpandedNodeId[] { instance.TypeId, instance.BinaryEncodingId, instance.XmlEncodingId })
                {
                    if (!NodeId.IsNull(id)) m_types[id] = systemType;
                }
            }
        }

        public void AddEncodeableType(ExpandedNodeId encodingId, Type systemType)
        {
            if (NodeId.IsNull(encodingId) || systemType == null) return;
            lock (m_types) m_types[encodingId] = systemType;
        }

        /// <summary>Registers every encodeable type of an assembly.</summary>
        public void AddEncodeableTypes(Assembly assembly)
        {
            foreach (Type type in assembly.GetExportedTypes()) AddEncodeableType(type);
        }

        /// <summary>Returns the type registered for the id, or null.</summary>
        public Type GetSystemType(ExpandedNodeId typeId)
        {
            if (NodeId.IsNull(typeId)) return null;

            Type type;
            lock (m_types) return m_types.TryGetValue(typeId, out type) ? type : null;
        }

        /// <summary>
        /// Returns the XML name of a type: from its DataContract attribute, else its own name in the
        /// UA types namespace.
        /// </summary>
        public static XmlQualifiedName GetXmlName(Type systemType)
        {
            if (systemType == null) return null;

            object[] attributes = systemType.GetCustomAttributes(typeof(DataContractAttribute), true);

            if (attributes.Length > 0)
            {
                DataContractAttribute contract = (DataContractAttribute)attributes[0];
                return new XmlQualifiedName(String.IsNullOrEmpty(contract.Name) ? systemType.Name : contract.Name, contract.Namespace ?? Namespaces.OpcUaXsd);
            }

            attributes = systemType.GetCustomAttributes(typeof(CollectionDataContractAttribute), true);

            if (attributes.Length > 0)
            {
                CollectionDataContractAttribute contract = (CollectionDataContractAttribute)attributes[0];
                return new XmlQualifiedName(String.IsNullOrEmpty(contract.Name) ? systemType.Name : contract.Name, contract.Namespace ?? Namespaces.OpcUaXsd);
            }

            return new XmlQualifiedName(systemType.Name, Namespaces.OpcUaXsd);
        }

        private readonly Dictionary<ExpandedNodeId, Type> m_types = new Dictionary<ExpandedNodeId, Type>();
        private static readonly EncodeableFactory s_globalFactory = new EncodeableFactory();
    }
}
