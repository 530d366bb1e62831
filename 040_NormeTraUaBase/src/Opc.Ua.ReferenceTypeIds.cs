using System.CodeDom.Compiler;

namespace NormeTra.UaBase
{
    #region ReferenceTypeIds Class
    /// <summary>
    /// A class that declares constants for all ReferenceTypes in the Ids.ReferenceTypes namespace.
    /// </summary>
    /// <exclude />
    [GeneratedCodeAttribute("Opc.Ua.ModelCompiler", "1.0.0.0")]
    public static class ReferenceTypeIds
    {
        /// <summary>
        /// The identifier for the <code>References</code> ReferenceType.	/// </summary>
        public static readonly NodeId References = new NodeId(31u);
        /// <summary>
        /// The identifier for the <code>NonHierarchicalReferences</code> ReferenceType.	/// </summary>
        public static readonly NodeId NonHierarchicalReferences = new NodeId(32u);
        /// <summary>
        /// The identifier for the <code>HierarchicalReferences</code> ReferenceType.	/// </summary>
        public static readonly NodeId HierarchicalReferences = new NodeId(33u);
        /// <summary>
        /// The identifier for the <code>HasChild</code> ReferenceType.	/// </summary>
        public static readonly NodeId HasChild = new NodeId(34u);
        /// <summary>
        /// The identifier for the <code>Organizes</code> ReferenceType.	/// </summary>
        public static readonly NodeId Organizes = new NodeId(35u);
        /// <summary>
        /// The identifier for the <code>HasEventSource</code> ReferenceType.	/// </summary>
        public static readonly NodeId HasEventSource = new NodeId(36u);
        /// <summary>
        /// The identifier for the <code>HasModellingRule</code> ReferenceType.	/// </summary>
        public static readonly NodeId HasModellingRule = new NodeId(37u);
        /// <summary>
        /// The identifier for the <code>HasEncoding</code> ReferenceType.	/// </summary>
        public static readonly NodeId HasEncoding = new NodeId(38u);
        /// <summary>
        /// The identifier for the <code>HasDescription</code> ReferenceType.	/// </summary>
        public static readonly NodeId HasDescription = new NodeId(39u);
        /// <summary>
        /// The identifier for the <code>HasTypeDefinition</code> ReferenceType.	/// </summary>
        public static readonly NodeId HasTypeDefinition = new NodeId(40u);
        /// <summary>
        /// The identifier for the <code>GeneratesEvent</code> ReferenceType.	/// </summary>
        public static readonly NodeId GeneratesEvent = new NodeId(41u);
        /// <summary>
        /// The identifier for the <code>AlwaysGeneratesEvent</code> ReferenceType.	/// </summary>
        public static readonly NodeId AlwaysGeneratesEvent = new NodeId(3065u);
        /// <summary>
        /// The identifier for the <code>Aggregates</code> ReferenceType.	/// </summary>
        public static readonly NodeId Aggregates = new NodeId(44u);
        /// <summary>
        /// The identifier for the <code>HasSubtype</code> ReferenceType.	/// </summary>
        public static readonly NodeId HasSubtype = new NodeId(45u);
        /// <summary>
        /// The identifier for the <code>HasProperty</code> ReferenceType.	/// </summary>
        public static readonly NodeId HasProperty = new NodeId(46u);
        /// <summary>
        /// The identifier for the <code>HasComponent</code> ReferenceType.	/// </summary>
        public static readonly NodeId HasComponent = new NodeId(47u);
        /// <summary>
        /// The identifier for the <code>HasNotifier</code> ReferenceType.	/// </summary>
        public static readonly NodeId HasNotifier = new NodeId(48u);
        /// <summary>
        /// The identifier for the <code>HasOrderedComponent</code> ReferenceType.	/// </summary>
        public static readonly NodeId HasOrderedComponent = new NodeId(49u);
        /// <summary>
        /// The identifier for the <code>FromState</code> ReferenceType.	/// </summary>
        public static readonly NodeId FromState = new NodeId(51u);
        /// <summary>
        /// The identifier for the <code>ToState</code> ReferenceType.	/// </summary>
        public static readonly NodeId ToState = new NodeId(52u);
        /// <summary>
        /// The identifier for the <code>HasCause</code> ReferenceType.	/// </summary>
        public static readonly NodeId HasCause = new NodeId(53u);
        /// <summary>
        /// The identifier for the <code>HasEffect</code> ReferenceType.	/// </summary>
        public static readonly NodeId HasEffect = new NodeId(54u);
        /// <summary>
        /// The identifier for the <code>HasSubStateMachine</code> ReferenceType.	/// </summary>
        public static readonly NodeId HasSubStateMachine = new NodeId(117u);
        /// <summary>
        /// The identifier for the <code>HasHistoricalConfiguration</code> ReferenceType.	/// </summary>
        public static readonly NodeId HasHistoricalConfiguration = new NodeId(56u);
        /// <summary>
        /// The identifier for the <code>HasTrueSubState</code> ReferenceType.	/// </summary>
        public static readonly NodeId HasTrueSubState = new NodeId(9004u);
        /// <summary>
        /// The identifier for the <code>HasFalseSubState</code> ReferenceType.	/// </summary>
        public static readonly NodeId HasFalseSubState = new NodeId(9005u);
        /// <summary>
        /// The identifier for the <code>HasAlarmSuppressionGroup</code> ReferenceType.	/// </summary>
        public static readonly NodeId HasAlarmSuppressionGroup = new NodeId(16361u);
        /// <summary>
        /// The identifier for the <code>AlarmGroupMember</code> ReferenceType.	/// </summary>
        public static readonly NodeId AlarmGroupMember = new NodeId(16362u);
        /// <summary>
        /// The identifier for the <code>HasCondition</code> ReferenceType.	/// </summary>
        public static readonly NodeId HasCondition = new NodeId(9006u);
        /// <summary>
        /// The identifier for the <code>HasEffectDisable</code> ReferenceType.	/// </summary>
        public static readonly NodeId HasEffectDisable = new NodeId(17276u);
        /// <summary>
        /// The identifier for the <code>HasEffectEnable</code> ReferenceType.	/// </summary>
        public static readonly NodeId HasEffectEnable = new NodeId(17983u);
        /// <summary>
        /// The identifier for the <code>HasEffectSuppressed</code> ReferenceType.	/// </summary>
        public static readonly NodeId HasEffectSuppressed = new NodeId(17984u);
        /// <summary>
        /// The identifier for the <code>HasEffectUnsuppressed</code> ReferenceType.	/// </summary>
        public static readonly NodeId HasEffectUnsuppressed = new NodeId(17985u);
        /// <summary>
        /// The identifier for the <code>HasPubSubConnection</code> ReferenceType.	/// </summary>
        public static readonly NodeId HasPubSubConnection = new NodeId(14476u);
        /// <summary>
        /// The identifier for the <code>DataSetToWriter</code> ReferenceType.	/// </summary>
        public static readonly NodeId DataSetToWriter = new NodeId(14936u);
        /// <summary>
        /// The identifier for the <code>HasDataSetWriter</code> ReferenceType.	/// </summary>
        public static readonly NodeId HasDataSetWriter = new NodeId(15296u);
        /// <summary>
        /// The identifier for the <code>HasDataSetReader</code> ReferenceType.	/// </summary>
        public static readonly NodeId HasDataSetReader = new NodeId(15297u);
    }
    #endregion
}
