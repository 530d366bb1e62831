namespace NormeTra.UaSchema
{
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://normetra.com/schemas/2011/12/Application.xsd")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://normetra.com/schemas/2011/12/Application.xsd", IsNullable=false)]
    public partial class SubscriptionSettings {
        
        private uint minPublishingIntervalField;
        
        private uint maxPublishingIntervalField;
        
        private uint maxKeepAliveIntervalField;
        
        private uint minKeepAliveIntervalField;
        
        private uint minLifetimeField;
        
        private uint maxLifetimeField;
        
        private uint publishingIntervalResolutionField;
        
        private uint maxPublishRequestCountField;
        
        private uint maxSubscriptionCountField;
        
        private uint maxSubscriptionsPerSessionField;
        
        private uint maxNotificationsPerPublishField;
        
        private uint maxMessageQueueSizeField;
        
        private uint maxDataValueQueueSizeField;
        
        private uint minEventQueueSizeField;
        
        private uint maxEventQueueSizeField;

        public SubscriptionSettings() {
            this.minPublishingIntervalField = 0;
            this.maxPublishingIntervalField = 0;
            this.maxKeepAliveIntervalField = 0;
            this.minKeepAliveIntervalField = 0;
            this.minLifetimeField = 0;
            this.maxLifetimeField = 0;
            this.publishingIntervalResolutionField = 0;
            this.maxPublishRequestCountField = 0;
            this.maxSubscriptionCountField = 0;
            this.maxSubscriptionsPerSessionField = 0;
            this.maxNotificationsPerPublishField = 0;
            this.maxMessageQueueSizeField = 0;
            this.maxDataValueQueueSizeField = 0;
            this.minEventQueueSizeField = 0;
            this.maxEventQueueSizeField = 0;
        }

        [System.ComponentModel.DefaultValueAttribute(typeof(uint), "0")]
        public uint MinPublishingInterval {
            get {
                return this.minPublishingIntervalField;
            }
            set {
                this.minPublishingIntervalField = value;
            }
        }

        [System.ComponentModel.DefaultValueAttribute(typeof(uint), "0")]
        public uint MaxPublishingInterval {
            get {
                return this.maxPublishingIntervalField;
            }
            set {
                this.maxPublishingIntervalField = value;
            }
        }

        [System.ComponentModel.DefaultValueAttribute(typeof(uint), "0")]
        public uint MaxKeepAliveInterval {
            get {
                return this.maxKeepAliveIntervalField;
            }
            set {
                this.maxKeepAliveIntervalField = value;
            }
        }

        [System.ComponentModel.DefaultValueAttribute(typeof(uint), "0")]
        public uint MinKeepAliveInterval {
            get {
                return this.minKeepAliveIntervalField;
            }
            set {
                this.minKeepAliveIntervalField = value;
            }
        }

        [System.ComponentModel.DefaultValueAttribute(typeof(uint), "0")]
        public uint MinLifetime {
            get {
                return this.minLifetimeField;
            }
            set {
                this.minLifetimeField = value;
            }
        }

        [System.ComponentModel.DefaultValueAttribute(typeof(uint), "0")]
        public uint MaxLifetime {
            get {
                return this.maxLifetimeField;
            }
            set {
                this.maxLifetimeField = value;
            }
        }

        [System.ComponentModel.DefaultValueAttribute(typeof(uint), "0")]
        public uint PublishingIntervalResolution {
            get {
                return this.publishingIntervalResolutionField;
            }
            set {
                this.publishingIntervalResolutionField = value;
            }
        }

        [System.ComponentModel.DefaultValueAttribute(typeof(uint), "0")]
        public uint MaxPublishRequestCount {
            get {
                return this.maxPublishRequestCountField;
            }
            set {
                this.maxPublishRequestCountField = value;
            }
        }

        [System.ComponentModel.DefaultValueAttribute(typeof(uint), "0")]
        public uint MaxSubscriptionCount {
            get {
                return this.maxSubscriptionCountField;
            }
            set {
                this.maxSubscriptionCountField = value;
            }
        }

        [System.ComponentModel.DefaultValueAttribute(typeof(uint), "0")]
        public uint MaxSubscriptionsPerSession {
            get {
                return this.maxSubscriptionsPerSessionField;
            }
            set {
                this.maxSubscriptionsPerSessionField = value;
            }
        }

        [System.ComponentModel.DefaultValueAttribute(typeof(uint), "0")]
        public uint MaxNotificationsPerPublish {
            get {
                return this.maxNotificationsPerPublishField;
            }
            set {
                this.maxNotificationsPerPublishField = value;
            }
        }

        [System.ComponentModel.DefaultValueAttribute(typeof(uint), "0")]
        public uint MaxMessageQueueSize {
            get {
                return this.maxMessageQueueSizeField;
            }
            set {
                this.maxMessageQueueSizeField = value;
            }
        }

        [System.ComponentModel.DefaultValueAttribute(typeof(uint), "0")]
        public uint MaxDataValueQueueSize {
            get {
                return this.maxDataValueQueueSizeField;
            }
            set {
                this.maxDataValueQueueSizeField = value;
            }
        }

        [System.ComponentModel.DefaultValueAttribute(typeof(uint), "0")]
        public uint MinEventQueueSize {
            get {
                return this.minEventQueueSizeField;
            }
            set {
                this.minEventQueueSizeField = value;
            }
        }

        [System.ComponentModel.DefaultValueAttribute(typeof(uint), "0")]
        public uint MaxEventQueueSize {
            get {
                return this.maxEventQueueSizeField;
            }
            set {
                this.maxEventQueueSizeField = value;
            }
        }
    }
}
