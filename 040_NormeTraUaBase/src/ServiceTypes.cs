using System;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    /// <summary>
    /// The AddNodesRequest message of the OPC UA services. The folder only carries it in collections, so it holds none of the message's fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class AddNodesRequest : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The AddReferencesRequest message of the OPC UA services. The folder only carries it in collections, so it holds none of the message's fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class AddReferencesRequest : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The AddReferencesResponse message of the OPC UA services. The folder only carries it in collections, so it holds none of the message's fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class AddReferencesResponse : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The AggregateConfiguration structure of the OPC UA data types. The folder only carries it in collections, so it holds none of its fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class AggregateConfiguration : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The AggregateFilter structure of the OPC UA data types. The folder only carries it in collections, so it holds none of its fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class AggregateFilter : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The AggregateFilterResult structure of the OPC UA data types. The folder only carries it in collections, so it holds none of its fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class AggregateFilterResult : MonitoringFilterResult
    {
    }

    /// <summary>
    /// The AttributeOperand structure of the OPC UA data types. The folder only carries it in collections, so it holds none of its fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class AttributeOperand : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The BuildInfo structure of the OPC UA data types. The folder only carries it in collections, so it holds none of its fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class BuildInfo : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The CancelRequest message of the OPC UA services. The folder only carries it in collections, so it holds none of the message's fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class CancelRequest : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The CancelResponse message of the OPC UA services. The folder only carries it in collections, so it holds none of the message's fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class CancelResponse : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The ChannelSecurityToken structure of the OPC UA data types. The folder only carries it in collections, so it holds none of its fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class ChannelSecurityToken : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The CloseSecureChannelRequest message of the OPC UA services. The folder only carries it in collections, so it holds none of the message's fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class CloseSecureChannelRequest : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The CloseSecureChannelResponse message of the OPC UA services. The folder only carries it in collections, so it holds none of the message's fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class CloseSecureChannelResponse : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The CloseSessionResponse message of the OPC UA services. The folder only carries it in collections, so it holds none of the message's fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class CloseSessionResponse : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The ComplexNumberType structure of the OPC UA data types. The folder only carries it in collections, so it holds none of its fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class ComplexNumberType : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The ContentFilter structure of the OPC UA data types. The folder only carries it in collections, so it holds none of its fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class ContentFilter : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The ContentFilterResult structure of the OPC UA data types. The folder only carries it in collections, so it holds none of its fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class ContentFilterResult : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The CreateMonitoredItemsRequest message of the OPC UA services. The folder only carries it in collections, so it holds none of the message's fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class CreateMonitoredItemsRequest : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The CreateSessionRequest message of the OPC UA services. The folder only carries it in collections, so it holds none of the message's fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class CreateSessionRequest : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The CreateSessionResponse message of the OPC UA services. The folder only carries it in collections, so it holds none of the message's fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class CreateSessionResponse : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The CreateSubscriptionRequest message of the OPC UA services. The folder only carries it in collections, so it holds none of the message's fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class CreateSubscriptionRequest : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The CreateSubscriptionResponse message of the OPC UA services. The folder only carries it in collections, so it holds none of the message's fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class CreateSubscriptionResponse : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The DataChangeNotification structure of the OPC UA data types. The folder only carries it in collections, so it holds none of its fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class DataChangeNotification : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The DeleteMonitoredItemsRequest message of the OPC UA services. The folder only carries it in collections, so it holds none of the message's fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class DeleteMonitoredItemsRequest : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The DeleteMonitoredItemsResponse message of the OPC UA services. The folder only carries it in collections, so it holds none of the message's fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class DeleteMonitoredItemsResponse : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The DeleteNodesRequest message of the OPC UA services. The folder only carries it in collections, so it holds none of the message's fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class DeleteNodesRequest : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The DeleteNodesResponse message of the OPC UA services. The folder only carries it in collections, so it holds none of the message's fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class DeleteNodesResponse : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The DeleteReferencesRequest message of the OPC UA services. The folder only carries it in collections, so it holds none of the message's fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class DeleteReferencesRequest : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The DeleteReferencesResponse message of the OPC UA services. The folder only carries it in collections, so it holds none of the message's fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class DeleteReferencesResponse : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The DeleteSubscriptionsRequest message of the OPC UA services. The folder only carries it in collections, so it holds none of the message's fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class DeleteSubscriptionsRequest : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The DeleteSubscriptionsResponse message of the OPC UA services. The folder only carries it in collections, so it holds none of the message's fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class DeleteSubscriptionsResponse : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The DoubleComplexNumberType structure of the OPC UA data types. The folder only carries it in collections, so it holds none of its fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class DoubleComplexNumberType : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The EUInformation structure of the OPC UA data types. The folder only carries it in collections, so it holds none of its fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class EUInformation : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The EndpointUrlListDataType structure of the OPC UA data types. The folder only carries it in collections, so it holds none of its fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class EndpointUrlListDataType : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The EnumDefinitionDataType structure of the OPC UA data types. The folder only carries it in collections, so it holds none of its fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class EnumDefinitionDataType : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The EventFieldList structure of the OPC UA data types. The folder only carries it in collections, so it holds none of its fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class EventFieldList : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The EventFilter structure of the OPC UA data types. The folder only carries it in collections, so it holds none of its fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class EventFilter : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The EventFilterResult structure of the OPC UA data types. The folder only carries it in collections, so it holds none of its fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class EventFilterResult : MonitoringFilterResult
    {
    }

    /// <summary>
    /// The EventNotificationList structure of the OPC UA data types. The folder only carries it in collections, so it holds none of its fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class EventNotificationList : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The FindServersOnNetworkRequest message of the OPC UA services. The folder only carries it in collections, so it holds none of the message's fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class FindServersOnNetworkRequest : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The FindServersOnNetworkResponse message of the OPC UA services. The folder only carries it in collections, so it holds none of the message's fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class FindServersOnNetworkResponse : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The FindServersRequest message of the OPC UA services. The folder only carries it in collections, so it holds none of the message's fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class FindServersRequest : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The FindServersResponse message of the OPC UA services. The folder only carries it in collections, so it holds none of the message's fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class FindServersResponse : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The GenericAttributeValue structure of the OPC UA data types. The folder only carries it in collections, so it holds none of its fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class GenericAttributeValue : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The GenericAttributes structure of the OPC UA data types. The folder only carries it in collections, so it holds none of its fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class GenericAttributes : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The HistoryEventFieldList structure of the OPC UA data types. The folder only carries it in collections, so it holds none of its fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class HistoryEventFieldList : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The HistoryUpdateDetails structure of the OPC UA data types. The folder only carries it in collections, so it holds none of its fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class HistoryUpdateDetails : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The MdnsDiscoveryConfiguration structure of the OPC UA data types. The folder only carries it in collections, so it holds none of its fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class MdnsDiscoveryConfiguration : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The ModelChangeStructureDataType structure of the OPC UA data types. The folder only carries it in collections, so it holds none of its fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class ModelChangeStructureDataType : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The ModifySubscriptionRequest message of the OPC UA services. The folder only carries it in collections, so it holds none of the message's fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class ModifySubscriptionRequest : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The ModifySubscriptionResponse message of the OPC UA services. The folder only carries it in collections, so it holds none of the message's fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class ModifySubscriptionResponse : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The MonitoredItemNotification structure of the OPC UA data types. The folder only carries it in collections, so it holds none of its fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class MonitoredItemNotification : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The MonitoringParameters structure of the OPC UA data types. The folder only carries it in collections, so it holds none of its fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class MonitoringParameters : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The NetworkGroupDataType structure of the OPC UA data types. The folder only carries it in collections, so it holds none of its fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class NetworkGroupDataType : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The NodeReference structure of the OPC UA data types. The folder only carries it in collections, so it holds none of its fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class NodeReference : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The NotificationMessage structure of the OPC UA data types. The folder only carries it in collections, so it holds none of its fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class NotificationMessage : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The OpenSecureChannelRequest message of the OPC UA services. The folder only carries it in collections, so it holds none of the message's fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class OpenSecureChannelRequest : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The OpenSecureChannelResponse message of the OPC UA services. The folder only carries it in collections, so it holds none of the message's fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class OpenSecureChannelResponse : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The ProgramDiagnostic2DataType structure of the OPC UA data types. The folder only carries it in collections, so it holds none of its fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class ProgramDiagnostic2DataType : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The ProgramDiagnosticDataType structure of the OPC UA data types. The folder only carries it in collections, so it holds none of its fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class ProgramDiagnosticDataType : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The PublishRequest message of the OPC UA services. The folder only carries it in collections, so it holds none of the message's fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class PublishRequest : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The PublishResponse message of the OPC UA services. The folder only carries it in collections, so it holds none of the message's fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class PublishResponse : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The QueryFirstRequest message of the OPC UA services. The folder only carries it in collections, so it holds none of the message's fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class QueryFirstRequest : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The QueryFirstResponse message of the OPC UA services. The folder only carries it in collections, so it holds none of the message's fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class QueryFirstResponse : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The QueryNextRequest message of the OPC UA services. The folder only carries it in collections, so it holds none of the message's fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class QueryNextRequest : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The QueryNextResponse message of the OPC UA services. The folder only carries it in collections, so it holds none of the message's fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class QueryNextResponse : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The Range structure of the OPC UA data types. The folder only carries it in collections, so it holds none of its fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class Range : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The ReadRequest message of the OPC UA services. The folder only carries it in collections, so it holds none of the message's fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class ReadRequest : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The ReadResponse message of the OPC UA services. The folder only carries it in collections, so it holds none of the message's fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class ReadResponse : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The RedundantServerDataType structure of the OPC UA data types. The folder only carries it in collections, so it holds none of its fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class RedundantServerDataType : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The RegisterNodesRequest message of the OPC UA services. The folder only carries it in collections, so it holds none of the message's fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class RegisterNodesRequest : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The RegisterNodesResponse message of the OPC UA services. The folder only carries it in collections, so it holds none of the message's fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class RegisterNodesResponse : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The RegisterServer2Request message of the OPC UA services. The folder only carries it in collections, so it holds none of the message's fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class RegisterServer2Request : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The RegisterServer2Response message of the OPC UA services. The folder only carries it in collections, so it holds none of the message's fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class RegisterServer2Response : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The RepublishRequest message of the OPC UA services. The folder only carries it in collections, so it holds none of the message's fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class RepublishRequest : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The RepublishResponse message of the OPC UA services. The folder only carries it in collections, so it holds none of the message's fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class RepublishResponse : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The SamplingIntervalDiagnosticsDataType structure of the OPC UA data types. The folder only carries it in collections, so it holds none of its fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class SamplingIntervalDiagnosticsDataType : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The SemanticChangeStructureDataType structure of the OPC UA data types. The folder only carries it in collections, so it holds none of its fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class SemanticChangeStructureDataType : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The ServerDiagnosticsSummaryDataType structure of the OPC UA data types. The folder only carries it in collections, so it holds none of its fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class ServerDiagnosticsSummaryDataType : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The ServerStatusDataType structure of the OPC UA data types. The folder only carries it in collections, so it holds none of its fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class ServerStatusDataType : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The ServiceCounterDataType structure of the OPC UA data types. The folder only carries it in collections, so it holds none of its fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class ServiceCounterDataType : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The ServiceFault structure of the OPC UA data types. The folder only carries it in collections, so it holds none of its fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class ServiceFault : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The SessionDiagnosticsDataType structure of the OPC UA data types. The folder only carries it in collections, so it holds none of its fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class SessionDiagnosticsDataType : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The SessionSecurityDiagnosticsDataType structure of the OPC UA data types. The folder only carries it in collections, so it holds none of its fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class SessionSecurityDiagnosticsDataType : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The SessionlessInvokeRequestType structure of the OPC UA data types. The folder only carries it in collections, so it holds none of its fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class SessionlessInvokeRequestType : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The SessionlessInvokeResponseType structure of the OPC UA data types. The folder only carries it in collections, so it holds none of its fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class SessionlessInvokeResponseType : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The SetMonitoringModeRequest message of the OPC UA services. The folder only carries it in collections, so it holds none of the message's fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class SetMonitoringModeRequest : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The SetMonitoringModeResponse message of the OPC UA services. The folder only carries it in collections, so it holds none of the message's fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class SetMonitoringModeResponse : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The SetPublishingModeRequest message of the OPC UA services. The folder only carries it in collections, so it holds none of the message's fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class SetPublishingModeRequest : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The SetPublishingModeResponse message of the OPC UA services. The folder only carries it in collections, so it holds none of the message's fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class SetPublishingModeResponse : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The SetTriggeringRequest message of the OPC UA services. The folder only carries it in collections, so it holds none of the message's fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class SetTriggeringRequest : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The SetTriggeringResponse message of the OPC UA services. The folder only carries it in collections, so it holds none of the message's fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class SetTriggeringResponse : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The SimpleAttributeOperand structure of the OPC UA data types. The folder only carries it in collections, so it holds none of its fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class SimpleAttributeOperand : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The StatusChangeNotification structure of the OPC UA data types. The folder only carries it in collections, so it holds none of its fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class StatusChangeNotification : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The StatusResult structure of the OPC UA data types. The folder only carries it in collections, so it holds none of its fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class StatusResult : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The TransferSubscriptionsRequest message of the OPC UA services. The folder only carries it in collections, so it holds none of the message's fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class TransferSubscriptionsRequest : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The TranslateBrowsePathsToNodeIdsRequest message of the OPC UA services. The folder only carries it in collections, so it holds none of the message's fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class TranslateBrowsePathsToNodeIdsRequest : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The TranslateBrowsePathsToNodeIdsResponse message of the OPC UA services. The folder only carries it in collections, so it holds none of the message's fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class TranslateBrowsePathsToNodeIdsResponse : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The UnregisterNodesRequest message of the OPC UA services. The folder only carries it in collections, so it holds none of the message's fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class UnregisterNodesRequest : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The UnregisterNodesResponse message of the OPC UA services. The folder only carries it in collections, so it holds none of the message's fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class UnregisterNodesResponse : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The UpdateDataDetails structure of the OPC UA data types. The folder only carries it in collections, so it holds none of its fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class UpdateDataDetails : HistoryUpdateDetails
    {
    }

    /// <summary>
    /// The UpdateEventDetails structure of the OPC UA data types. The folder only carries it in collections, so it holds none of its fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class UpdateEventDetails : HistoryUpdateDetails
    {
    }

    /// <summary>
    /// The UpdateStructureDataDetails structure of the OPC UA data types. The folder only carries it in collections, so it holds none of its fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class UpdateStructureDataDetails : HistoryUpdateDetails
    {
    }

    /// <summary>
    /// The ViewDescription structure of the OPC UA data types. The folder only carries it in collections, so it holds none of its fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class ViewDescription : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The WriteRequest message of the OPC UA services. The folder only carries it in collections, so it holds none of the message's fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class WriteRequest : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }

    /// <summary>
    /// The WriteResponse message of the OPC UA services. The folder only carries it in collections, so it holds none of the message's fields.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class WriteResponse : ICloneable
    {
        public virtual object Clone() { return MemberwiseClone(); }
    }
}
