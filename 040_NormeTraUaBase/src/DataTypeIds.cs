namespace NormeTra.UaBase
{
    /// <summary>
    /// The ids of the DataType nodes defined by the OPC UA specification (namespace 0).
    /// </summary>
    public static class DataTypeIds
    {
        /// <summary>
        /// Each id is the numeric identifier the specification assigns, and peers resolve the type
        /// by that number. static readonly fixes only the field's reference.
        /// </summary>
        public static readonly NodeId AddNodesResponse = new NodeId(489u);
        public static readonly NodeId AddNodesResult = new NodeId(483u);
        public static readonly NodeId AnonymousIdentityToken = new NodeId(319u);
        public static readonly NodeId BrowsePath = new NodeId(543u);
        public static readonly NodeId ContentFilterElement = new NodeId(583u);
        public static readonly NodeId DataTypeAttributes = new NodeId(370u);
        public static readonly NodeId DataTypeNode = new NodeId(282u);
        public static readonly NodeId ElementOperand = new NodeId(592u);
        public static readonly NodeId FilterOperand = new NodeId(589u);
        public static readonly NodeId HistoryReadDetails = new NodeId(641u);
        /// <summary>
        /// InstanceNode 11879 and TypeNode 11880 lie far from the other ids. The fields are ordered
        /// by name, not by number.
        /// </summary>
        public static readonly NodeId InstanceNode = new NodeId(11879u);
        public static readonly NodeId LiteralOperand = new NodeId(595u);
        public static readonly NodeId MethodAttributes = new NodeId(358u);
        public static readonly NodeId MethodNode = new NodeId(276u);
        public static readonly NodeId MonitoringFilterResult = new NodeId(731u);
        public static readonly NodeId Node = new NodeId(258u);
        public static readonly NodeId NodeAttributes = new NodeId(349u);
        public static readonly NodeId NotificationData = new NodeId(945u);
        public static readonly NodeId ObjectAttributes = new NodeId(352u);
        public static readonly NodeId ObjectNode = new NodeId(261u);
        public static readonly NodeId ObjectTypeAttributes = new NodeId(361u);
        public static readonly NodeId ObjectTypeNode = new NodeId(264u);
        public static readonly NodeId ReferenceNode = new NodeId(285u);
        public static readonly NodeId ReferenceTypeAttributes = new NodeId(367u);
        public static readonly NodeId ReferenceTypeNode = new NodeId(273u);
        public static readonly NodeId TransferResult = new NodeId(836u);
        public static readonly NodeId TransferSubscriptionsResponse = new NodeId(842u);
        public static readonly NodeId TypeNode = new NodeId(11880u);
        public static readonly NodeId UserIdentityToken = new NodeId(316u);
        public static readonly NodeId UserNameIdentityToken = new NodeId(322u);
        public static readonly NodeId VariableAttributes = new NodeId(355u);
        public static readonly NodeId VariableNode = new NodeId(267u);
        public static readonly NodeId VariableTypeAttributes = new NodeId(364u);
        public static readonly NodeId VariableTypeNode = new NodeId(270u);
        public static readonly NodeId ViewAttributes = new NodeId(373u);
        public static readonly NodeId ViewNode = new NodeId(279u);
    }
}
