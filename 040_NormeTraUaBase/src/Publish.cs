using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Security.Cryptography.X509Certificates;

using NormeTra.UaBase;

namespace NormeTra.UaBase
{
    #region ModifySubscriptionRequestCollection Class
    #if (!OPCUA_EXCLUDE_ModifySubscriptionRequestCollection)
    /// <summary>
    /// A collection of ModifySubscriptionRequest objects.
    /// </summary>    
    [CollectionDataContract(Name="ListOfModifySubscriptionRequest", Namespace = Namespaces.OpcUaXsd, ItemName = "ModifySubscriptionRequest")]
    public class ModifySubscriptionRequestCollection : List<ModifySubscriptionRequest>, ICloneable
    {
        #region Public Members

        /// <summary>
        /// Initializes the collection with default values.
        /// </summary>
        public ModifySubscriptionRequestCollection() {}

        /// <summary>
        /// Initializes the collection with an initial capacity.
        /// </summary>
        public ModifySubscriptionRequestCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with another collection.
        /// </summary>
        public ModifySubscriptionRequestCollection(IEnumerable<ModifySubscriptionRequest> collection) : base(collection) {}

        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator ModifySubscriptionRequestCollection(ModifySubscriptionRequest[] values)
        {
            if (values != null)
            {
                return new ModifySubscriptionRequestCollection(values);
            }

            return new ModifySubscriptionRequestCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator ModifySubscriptionRequest[](ModifySubscriptionRequestCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }

        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            ModifySubscriptionRequestCollection clone = new ModifySubscriptionRequestCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((ModifySubscriptionRequest)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endif
    #endregion

    #region ModifySubscriptionResponseCollection Class
    #if (!OPCUA_EXCLUDE_ModifySubscriptionResponseCollection)
    /// <summary>
    /// A collection of ModifySubscriptionResponse objects.
    /// </summary>    
    [CollectionDataContract(Name="ListOfModifySubscriptionResponse", Namespace = Namespaces.OpcUaXsd, ItemName = "ModifySubscriptionResponse")]
    public class ModifySubscriptionResponseCollection : List<ModifySubscriptionResponse>, ICloneable
    {
        #region Public Members

        /// <summary>
        /// Initializes the collection with default values.
        /// </summary>
        public ModifySubscriptionResponseCollection() {}

        /// <summary>
        /// Initializes the collection with an initial capacity.
        /// </summary>
        public ModifySubscriptionResponseCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with another collection.
        /// </summary>
        public ModifySubscriptionResponseCollection(IEnumerable<ModifySubscriptionResponse> collection) : base(collection) {}

        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator ModifySubscriptionResponseCollection(ModifySubscriptionResponse[] values)
        {
            if (values != null)
            {
                return new ModifySubscriptionResponseCollection(values);
            }

            return new ModifySubscriptionResponseCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator ModifySubscriptionResponse[](ModifySubscriptionResponseCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }

        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            ModifySubscriptionResponseCollection clone = new ModifySubscriptionResponseCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((ModifySubscriptionResponse)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endif
    #endregion

    #region SetPublishingModeRequestCollection Class
    #if (!OPCUA_EXCLUDE_SetPublishingModeRequestCollection)
    /// <summary>
    /// A collection of SetPublishingModeRequest objects.
    /// </summary>    
    [CollectionDataContract(Name="ListOfSetPublishingModeRequest", Namespace = Namespaces.OpcUaXsd, ItemName = "SetPublishingModeRequest")]
    public class SetPublishingModeRequestCollection : List<SetPublishingModeRequest>, ICloneable
    {
        #region Public Members

        /// <summary>
        /// Initializes the collection with default values.
        /// </summary>
        public SetPublishingModeRequestCollection() {}

        /// <summary>
        /// Initializes the collection with an initial capacity.
        /// </summary>
        public SetPublishingModeRequestCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with another collection.
        /// </summary>
        public SetPublishingModeRequestCollection(IEnumerable<SetPublishingModeRequest> collection) : base(collection) {}

        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator SetPublishingModeRequestCollection(SetPublishingModeRequest[] values)
        {
            if (values != null)
            {
                return new SetPublishingModeRequestCollection(values);
            }

            return new SetPublishingModeRequestCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator SetPublishingModeRequest[](SetPublishingModeRequestCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }

        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            SetPublishingModeRequestCollection clone = new SetPublishingModeRequestCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((SetPublishingModeRequest)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endif
    #endregion

    #region SetPublishingModeResponseCollection Class
    #if (!OPCUA_EXCLUDE_SetPublishingModeResponseCollection)
    /// <summary>
    /// A collection of SetPublishingModeResponse objects.
    /// </summary>    
    [CollectionDataContract(Name="ListOfSetPublishingModeResponse", Namespace = Namespaces.OpcUaXsd, ItemName = "SetPublishingModeResponse")]
    public class SetPublishingModeResponseCollection : List<SetPublishingModeResponse>, ICloneable
    {
        #region Public Members

        /// <summary>
        /// Initializes the collection with default values.
        /// </summary>
        public SetPublishingModeResponseCollection() {}

        /// <summary>
        /// Initializes the collection with an initial capacity.
        /// </summary>
        public SetPublishingModeResponseCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with another collection.
        /// </summary>
        public SetPublishingModeResponseCollection(IEnumerable<SetPublishingModeResponse> collection) : base(collection) {}

        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator SetPublishingModeResponseCollection(SetPublishingModeResponse[] values)
        {
            if (values != null)
            {
                return new SetPublishingModeResponseCollection(values);
            }

            return new SetPublishingModeResponseCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator SetPublishingModeResponse[](SetPublishingModeResponseCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }

        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            SetPublishingModeResponseCollection clone = new SetPublishingModeResponseCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((SetPublishingModeResponse)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endif
    #endregion

    #region NotificationMessageCollection Class
    #if (!OPCUA_EXCLUDE_NotificationMessageCollection)
    /// <summary>
    /// A collection of NotificationMessage objects.
    /// </summary>    
    [CollectionDataContract(Name="ListOfNotificationMessage", Namespace = Namespaces.OpcUaXsd, ItemName = "NotificationMessage")]
    public class NotificationMessageCollection : List<NotificationMessage>, ICloneable
    {
        #region Public Members

        /// <summary>
        /// Initializes the collection with default values.
        /// </summary>
        public NotificationMessageCollection() {}

        /// <summary>
        /// Initializes the collection with an initial capacity.
        /// </summary>
        public NotificationMessageCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with another collection.
        /// </summary>
        public NotificationMessageCollection(IEnumerable<NotificationMessage> collection) : base(collection) {}

        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator NotificationMessageCollection(NotificationMessage[] values)
        {
            if (values != null)
            {
                return new NotificationMessageCollection(values);
            }

            return new NotificationMessageCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator NotificationMessage[](NotificationMessageCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }

        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            NotificationMessageCollection clone = new NotificationMessageCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((NotificationMessage)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endif
    #endregion

    #region NotificationData Class
    #if (!OPCUA_EXCLUDE_NotificationData)
    /// <summary>
    /// A notification contained in a notification message.
    /// </summary>
    [DataContract(Namespace=Namespaces.OpcUaXsd)]
    public class NotificationData : IEncodeable, ICloneable
    {
        #region Constructors
        /// <summary>
        /// The object is being created.
        /// </summary>
        public NotificationData()
        {
            Initialize();
        }
        #endregion

        #region IEncodeable member
        #region Private Members

        /// <summary>
        /// Sets private members to default values.
        /// </summary>
        [OnDeserializing()]
        private void Initialize(StreamingContext context)
        {
            Initialize();
        }
    
        /// <summary>
        /// Sets private members to default values.
        /// </summary>
        private void Initialize()
        {
        }
        #endregion
        #region Public Properties

        /// <summary>
        /// Gets the type id of the object.
        /// </summary>
        public virtual ExpandedNodeId TypeId
        {
            get { return DataTypeIds.NotificationData; }
        }

        /// <summary>
        /// Get the encoding id of the object when encoded in a binary element.
        /// </summary>
        public virtual ExpandedNodeId BinaryEncodingId
        {
            get { return ObjectIds.NotificationData_Encoding_DefaultBinary; }
        }

        /// <summary>
        /// Get the encoding id of the object when encoded in a XML element.
        /// </summary>
        public virtual ExpandedNodeId XmlEncodingId
        {
            get { return ObjectIds.NotificationData_Encoding_DefaultXml; }
        }
        #endregion
        #endregion

        #region IEncodeable Members

        /// <summary>
        /// Encodes the object or object part that belongs to this namespace.
        /// </summary>
        public virtual void Encode(IEncoder encoder)
        {	
            encoder.PushNamespace(Namespaces.OpcUaXsd);

            encoder.PopNamespace();
        }

        /// <summary>
        /// Decodes the object part that belongs to this namespace.
        /// </summary>
        public virtual void Decode(IDecoder decoder)
        {			
            decoder.PushNamespace(Namespaces.OpcUaXsd);

            decoder.PopNamespace();
        }

        /// <summary>
        /// Determines whether the specified encodeable is equal to this instance.
        /// </summary>
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            if (Object.ReferenceEquals(this, encodeable))
            {
                return true;
            }

            NotificationData value = encodeable as NotificationData;

            if (value == null)
            {
                return false;
            }

            return true;
        }
        #endregion 
        #region ICloneable Members

        /// <summary>
        /// Clones the object.
        /// </summary>
        public virtual object Clone()
        {
            NotificationData clone = (NotificationData)this.MemberwiseClone();

            return clone;
        }
        #endregion
    }
    #endif
    #endregion

    #region NotificationDataCollection Class
    #if (!OPCUA_EXCLUDE_NotificationDataCollection)
    /// <summary>
    /// A collection of NotificationData objects.
    /// </summary>    
    [CollectionDataContract(Name="ListOfNotificationData", Namespace = Namespaces.OpcUaXsd, ItemName = "NotificationData")]
    public class NotificationDataCollection : List<NotificationData>, ICloneable
    {
        #region Public Members

        /// <summary>
        /// Initializes the collection with default values.
        /// </summary>
        public NotificationDataCollection() {}

        /// <summary>
        /// Initializes the collection with an initial capacity.
        /// </summary>
        public NotificationDataCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with another collection.
        /// </summary>
        public NotificationDataCollection(IEnumerable<NotificationData> collection) : base(collection) {}

        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator NotificationDataCollection(NotificationData[] values)
        {
            if (values != null)
            {
                return new NotificationDataCollection(values);
            }

            return new NotificationDataCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator NotificationData[](NotificationDataCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }

        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            NotificationDataCollection clone = new NotificationDataCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((NotificationData)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endif
    #endregion
}
