namespace NormeTra.UaBase
{
    /// <summary>
    /// The ids of the Object nodes defined by the OPC UA specification (namespace 0): here the
    /// default binary and XML encodings of the data types.
    /// </summary>
    public static class ObjectIds
    {
        /// <summary>
        /// Each type has its XML id first, then its binary id. In most pairs the binary id is the
        /// XML id plus one, as with 490 and 491. These ids are fixed by the OPC UA standard for
        /// namespace 0, so each value must stay exactly as given, or peers will not recognise the
        /// encoding.
        /// </summary>
        public static readonly NodeId AddNodesResponse_Encoding_DefaultXml = new NodeId(490u);
        public static readonly NodeId AddNodesResponse_Encoding_DefaultBinary = new NodeId(491u);
        /// <summary>
        /// The fields are grouped by type name, not by id. So the numbers are not ascending, and a
        /// lookup cannot assume any order.
        /// </summary>
        public static readonly NodeId AddNodesResult_Encoding_DefaultXml = new NodeId(484u);
        public static readonly NodeId AddNodesResult_Encoding_DefaultBinary = new NodeId(485u);
        public static readonly NodeId AnonymousIdentityToken_Encoding_DefaultXml = new NodeId(320u);
        public static readonly NodeId AnonymousIdentityToken_Encoding_DefaultBinary = new NodeId(321u);
        public static readonly NodeId BrowsePath_Encoding_DefaultXml = new NodeId(544u);
        public static readonly NodeId BrowsePath_Encoding_DefaultBinary = new NodeId(545u);
        public static readonly NodeId ContentFilterElement_Encoding_DefaultXml = new NodeId(584u);
        public static readonly NodeId ContentFilterElement_Encoding_DefaultBinary = new NodeId(585u);
        public static readonly NodeId DataTypeAttributes_Encoding_DefaultXml = new NodeId(371u);
        public static readonly NodeId DataTypeAttributes_Encoding_DefaultBinary = new NodeId(372u);
        public static readonly NodeId DataTypeNode_Encoding_DefaultXml = new NodeId(283u);
        public static readonly NodeId DataTypeNode_Encoding_DefaultBinary = new NodeId(284u);
        public static readonly NodeId ElementOperand_Encoding_DefaultXml = new NodeId(593u);
        public static readonly NodeId ElementOperand_Encoding_DefaultBinary = new NodeId(594u);
        public static readonly NodeId FilterOperand_Encoding_DefaultXml = new NodeId(590u);
        public static readonly NodeId FilterOperand_Encoding_DefaultBinary = new NodeId(591u);
        public static readonly NodeId HistoryReadDetails_Encoding_DefaultXml = new NodeId(642u);
        public static readonly NodeId HistoryReadDetails_Encoding_DefaultBinary = new NodeId(643u);
        /// <summary>
        /// InstanceNode and TypeNode interleave, so they break the plus-one rule. InstanceNode uses
        /// 11887 and 11889, and TypeNode uses 11888 and 11890. Take each id from its own field
        /// rather than deriving it from its partner.
        /// </summary>
        public static readonly NodeId InstanceNode_Encoding_DefaultXml = new NodeId(11887u);
        public static readonly NodeId InstanceNode_Encoding_DefaultBinary = new NodeId(11889u);
        public static readonly NodeId LiteralOperand_Encoding_DefaultXml = new NodeId(596u);
        public static readonly NodeId LiteralOperand_Encoding_DefaultBinary = new NodeId(597u);
        public static readonly NodeId MethodAttributes_Encoding_DefaultXml = new NodeId(359u);
        public static readonly NodeId MethodAttributes_Encoding_DefaultBinary = new NodeId(360u);
        public static readonly NodeId MethodNode_Encoding_DefaultXml = new NodeId(277u);
        public static readonly NodeId MethodNode_Encoding_DefaultBinary = new NodeId(278u);
        public static readonly NodeId MonitoringFilterResult_Encoding_DefaultXml = new NodeId(732u);
        public static readonly NodeId MonitoringFilterResult_Encoding_DefaultBinary = new NodeId(733u);
        public static readonly NodeId Node_Encoding_DefaultXml = new NodeId(259u);
        public static readonly NodeId Node_Encoding_DefaultBinary = new NodeId(260u);
        public static readonly NodeId NodeAttributes_Encoding_DefaultXml = new NodeId(350u);
        public static readonly NodeId NodeAttributes_Encoding_DefaultBinary = new NodeId(351u);
        public static readonly NodeId NotificationData_Encoding_DefaultXml = new NodeId(946u);
        public static readonly NodeId NotificationData_Encoding_DefaultBinary = new NodeId(947u);
        public static readonly NodeId ObjectAttributes_Encoding_DefaultXml = new NodeId(353u);
        public static readonly NodeId ObjectAttributes_Encoding_DefaultBinary = new NodeId(354u);
        public static readonly NodeId ObjectNode_Encoding_DefaultXml = new NodeId(262u);
        public static readonly NodeId ObjectNode_Encoding_DefaultBinary = new NodeId(263u);
        public static readonly NodeId ObjectTypeAttributes_Encoding_DefaultXml = new NodeId(362u);
        public static readonly NodeId ObjectTypeAttributes_Encoding_DefaultBinary = new NodeId(363u);
        public static readonly NodeId ObjectTypeNode_Encoding_DefaultXml = new NodeId(265u);
        public static readonly NodeId ObjectTypeNode_Encoding_DefaultBinary = new NodeId(266u);
        public static readonly NodeId ReferenceNode_Encoding_DefaultXml = new NodeId(286u);
        public static readonly NodeId ReferenceNode_Encoding_DefaultBinary = new NodeId(287u);
        public static readonly NodeId ReferenceTypeAttributes_Encoding_DefaultXml = new NodeId(368u);
        public static readonly NodeId ReferenceTypeAttributes_Encoding_DefaultBinary = new NodeId(369u);
        public static readonly NodeId ReferenceTypeNode_Encoding_DefaultXml = new NodeId(274u);
        public static readonly NodeId ReferenceTypeNode_Encoding_DefaultBinary = new NodeId(275u);
        public static readonly NodeId TransferResult_Encoding_DefaultXml = new NodeId(837u);
        public static readonly NodeId TransferResult_Encoding_DefaultBinary = new NodeId(838u);
        public static readonly NodeId TransferSubscriptionsResponse_Encoding_DefaultXml = new NodeId(843u);
        public static readonly NodeId TransferSubscriptionsResponse_Encoding_DefaultBinary = new NodeId(844u);
        /// <summary>
        /// This is the other half of the interleaved pair: 11888 is the XML id and 11890 the binary
        /// id. It is not the InstanceNode id plus one.
        /// </summary>
        public static readonly NodeId TypeNode_Encoding_DefaultXml = new NodeId(11888u);
        public static readonly NodeId TypeNode_Encoding_DefaultBinary = new NodeId(11890u);
        public static readonly NodeId UserIdentityToken_Encoding_DefaultXml = new NodeId(317u);
        public static readonly NodeId UserIdentityToken_Encoding_DefaultBinary = new NodeId(318u);
        public static readonly NodeId UserNameIdentityToken_Encoding_DefaultXml = new NodeId(323u);
        public static readonly NodeId UserNameIdentityToken_Encoding_DefaultBinary = new NodeId(324u);
        public static readonly NodeId VariableAttributes_Encoding_DefaultXml = new NodeId(356u);
        public static readonly NodeId VariableAttributes_Encoding_DefaultBinary = new NodeId(357u);
        public static readonly NodeId VariableNode_Encoding_DefaultXml = new NodeId(268u);
        public static readonly NodeId VariableNode_Encoding_DefaultBinary = new NodeId(269u);
        public static readonly NodeId VariableTypeAttributes_Encoding_DefaultXml = new NodeId(365u);
        public static readonly NodeId VariableTypeAttributes_Encoding_DefaultBinary = new NodeId(366u);
        public static readonly NodeId VariableTypeNode_Encoding_DefaultXml = new NodeId(271u);
        public static readonly NodeId VariableTypeNode_Encoding_DefaultBinary = new NodeId(272u);
        public static readonly NodeId ViewAttributes_Encoding_DefaultXml = new NodeId(374u);
        public static readonly NodeId ViewAttributes_Encoding_DefaultBinary = new NodeId(375u);
        public static readonly NodeId ViewNode_Encoding_DefaultXml = new NodeId(280u);
        public static readonly NodeId ViewNode_Encoding_DefaultBinary = new NodeId(281u);
    }
}
